//ヘアーカラーのHSV
[System.Serializable]
public class HueParam
{
    public float hue;
    public float saturation;
    public float value;

    /// <summary>
    /// With no arguments this gives hue 0, saturation 1 and value 1, so new HueParam() equals new
    /// HueParam(0, 1, 1).
    /// </summary>
    public HueParam(float _hue = 0f, float _saturation = 1f, float _value = 1f)
    {
        hue = _hue;
        saturation = _saturation;
        value = _value;
    }
}
