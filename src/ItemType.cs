// アイテム(装備)の種類
public enum ItemType
{
    /// <summary>
    /// Members take the default values 0 through 9 in listed order.
    /// </summary>
    Tops,
    FaceAcc,
    HairAcc,
    FrontHair,
    BackHair,
    Eye,
    Mouth,
    Bottoms,
    Shoes,
    Socks
}
