/*
 * Serializable user profile combining identity, region, level, equipment, owned items, the current
 * character, battle statistics, currency and exam progress. Characters are held both as a string
 * and as a list of strings. GetCharacterUniqId builds a character key from the region, prefecture
 * and character ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserData
{
    public int UserId = 0;
    public string UserName = string.Empty;
    public int RegionId = 0;
    public int PrefecturesId = 0;
    public int UserLevel = 1;
    public EquipData EquipData = new EquipData();
    public int CharacterId = 0;
    public ItemData MyItemData = new ItemData();
    public CharacterData MyCharacterData = new CharacterData();
    public int WinCount = 0;
    public int LoseCount = 0;
    public int Point = 0;
    public int Money = 0;
    public int StarCount = 0;
    public string MyCharacterDataListStr = string.Empty;
    /// <summary>
    /// List form of the characters; MyCharacterDataListStr above holds the string form.
    /// </summary>
    public List<string> MyCharacterDataList = new List<string>();
    public int LoginFlg = 0;
    public int Entered = 0;
    public int battleCount = 0;
    public List<int> examResult = new List<int>();  // 合格済み問題
    public int examGameNum = 0;

    /// <summary>
    /// Each id is zero-padded to at least two digits and joined by underscores. For example, region
    /// 3, prefecture 12 and character 5 give 03_12_05, while an id of 100 or more keeps all three
    /// digits.
    /// </summary>
    public string GetCharacterUniqId(){
        return $"{RegionId:00}" + "_" + $"{PrefecturesId:00}" + "_" + $"{CharacterId:00}";
    }
}
