//dresData


[System.Serializable]
public class EquipData
{

    public UnityEngine.Color HairColor = new UnityEngine.Color(0, 1, 1);//ヘアーカラー

    /// <summary>
    /// Hue 0, saturation 1 and value 1, the same as HueParam's defaults.
    /// </summary>
    public HueParam HairHueParam = new HueParam(0, 1, 1);//ヘアーカラーHSV
    public int Hair_Front = 1;
    public int Hair_Back = 1;

    /// <summary>
    /// All channels are 1, with alpha also defaulting to 1.
    /// </summary>
    public UnityEngine.Color SkinColor = new UnityEngine.Color(1, 1, 1);//スキンカラー
    public int Eye = 1;
    public int Mouth = 1;
    /// <summary>
    /// Accessory slots default to 0, while the other parts default to 1.
    /// </summary>
    public int Hair_Acc = 0;
    public int Face_Acc = 0;
    public int Tops = 1;
    public int Bottoms = 1;
    public int Socks = 1;
    public int Shoes = 1;
}
