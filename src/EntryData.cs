/*
 * Serializable entry record for a user. The name, level, region, prefecture, character, skin color
 * and equipment parts are copied from GameData.UserData when the object is created. Period, user
 * ID, points, wins, losses, battle type, reward flag and rank start at zero.
 */
using System;

[System.Serializable]
public class EntryData{
	public string UserName = GameData.UserData.UserName ;
	public int UserLevel = GameData.UserData.UserLevel ;
	public int RegionId = GameData.UserData.RegionId;
    public int PrefecturesId = GameData.UserData.PrefecturesId;
    public int CharacterId = GameData.UserData.CharacterId ;
	public int Period ; //任期
	public int UserId ; //ユーザーID
	public int Point ; //ポイント
	public int Win;
	public int Lose;
    public int BattleType ; //対戦タイプ
	public int RewardFlg ; //報酬受け取っているかフラグ
	public int Rank ; //順位
	public string HairColorStr; //髪の色
	public string SkinColorStr = GameData.ConvertColorToString(GameData.UserData.EquipData.SkinColor);//肌の色
	public int Hair_Front = GameData.UserData.EquipData.Hair_Front;
	public int Hair_Back = GameData.UserData.EquipData.Hair_Back;
	public int Eye = GameData.UserData.EquipData.Eye;
	public int Mouth = GameData.UserData.EquipData.Mouth;
	public int Hair_Acc = GameData.UserData.EquipData.Hair_Acc;
	public int Face_Acc = GameData.UserData.EquipData.Face_Acc;
	public int Tops = GameData.UserData.EquipData.Tops;
	public int Bottoms = GameData.UserData.EquipData.Bottoms;
	public int Socks = GameData.UserData.EquipData.Socks;
	public int Shoes = GameData.UserData.EquipData.Shoes;

    public EntryData()
    {
        // Hair color always starts as the fixed string 0/1/1 and is not taken from the user's
        // equipment, unlike skin color.
        HairColorStr = "0/1/1";
    }

    //今はこのクラスに所属させているが、他のクラスに移すことも考えている
    public string GetCharacterUniqId()
    {
        // Pads each ID to at least two digits and joins them with underscores. For example, region
        // 3, prefecture 12 and character 5 give 03_12_05.
        return String.Format("{0:00}",RegionId) + "_" + String.Format("{0:00}",PrefecturesId) + "_" + String.Format("{0:00}", CharacterId);
    }

}
