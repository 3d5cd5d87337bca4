/*
 * Holds the string keys for saved data as constants, used as SaveKey.Name without needing the
 * singleton instance.
 */
using UnityEngine;

public class SaveKey : SingletonMonoBehaviour<SaveKey>
{
    public const string UserId = "UserId";                      // ユーザーID
    public const string EquipData = "EquipData";                // 装備データ
    public const string UserCharacter = "UserCharacter";        // プレイヤーデータ
    public const string GetCharData = "GetCharData";            // 入手キャラクターデータ
    /// <summary>
    /// The constant's name differs from its value; the stored key is the string value
    /// PlayerUserData.
    /// </summary>
    public const string PlayerUsetData = "PlayerUserData";      // プレイヤーユーザーデータ
    public const string BGMSetting = "BGMSetting";              // BGM設定
    public const string SESetting = "SESetting";                // SE設定
    /// <summary>
    /// Code that reads or writes through these constants uses their string values, so editing a
    /// value changes which key it refers to, while renaming a constant does not.
    /// </summary>
    public const string Entered = "Entered";
    public const string Period = "Period";

    public const string BattleCount = "BattleCount";            // バトル実施回数
    public const string ExamResult = "ExamResult";              // 試験合格結果
}
