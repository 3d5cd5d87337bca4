// アバター画面の種類名
public enum TypeName
{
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
