/*
 * Holds app-wide state as static fields: DBAccessManager writes server responses here and other
 * code reads and changes them. It also wraps the shared player object, which must be assigned
 * before the player helpers are called, and converts colours or hair HSV to and from
 * slash-separated strings using the invariant culture. CheckBattleMode sets BattleMode from the
 * user's battle count and whether the current period is enabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// ゲーム中に共有するデータ
/// </summary>
public static class GameData
{
    // 順位戦(ランクバトル)になるまでのバトル数
    public const int EXAM_BATTLE_NUM = 5;

    // ユーザーデータ(EntryDataの初期化で読むので最初に作る)
    public static UserData UserData = new UserData();
    public static AppInfoData AppInfoData = new AppInfoData();
    public static List<CharacterData> CharacterDataList = new List<CharacterData>();

    // 開催期間
    public static PeriodData CurrentPeriodData = new PeriodData();
    public static PeriodData PrevPeriodData = new PeriodData();
    public static PeriodData NextPeriodData = new PeriodData();

    // 出場データ
    public static EntryData EntryData = new EntryData();
    public static EntryData EntryData_Enemy = new EntryData();
    public static List<EntryData> EntryDataList = new List<EntryData>();

    // 報酬・アイテム
    public static List<RankingItemData> RankingItemDataList = new List<RankingItemData>();
    public static List<RewardsItemData> RewardsItemDataList = new List<RewardsItemData>();
    public static List<ItemData> ItemDataList = new List<ItemData>();

    // 県の記録
    public static PrefecturesRecordData PrefecturesRecordData = new PrefecturesRecordData();
    public static List<PrefecturesRecordData> PrefecturesRecordDataList = new List<PrefecturesRecordData>();

    // 今回のバトルで増減したポイント
    public static int PointIncrement = 0;
    /// <summary>
    /// Stays Ranking until CheckBattleMode runs.
    /// </summary>
    public static BattleMode BattleMode = BattleMode.Ranking;
    public static bool invincibleMode = false;

    // 共有のプレイヤー
    public static GameObject PlayerObjct;
    public static GameObject PlayerMeshObject;
    /// <summary>
    /// Controllers that SetAnimatorController puts on the shared player's Animator; they must be
    /// assigned first or the Animator receives null.
    /// </summary>
    public static RuntimeAnimatorController BasicAnimCtrl;
    public static RuntimeAnimatorController BattleAnimCtrl;

    /// <summary>
    /// All player helpers dereference PlayerObjct, so they throw if it has not been assigned.
    /// </summary>
    public static void SetPlayerActive(bool flag)
    {
        PlayerObjct.SetActive(flag);
    }

    public static void SetPlayerScale(Vector3 scale)
    {
        PlayerObjct.transform.localScale = scale;
    }

    public static void SetPlayerPosition(Vector3 pos)
    {
        PlayerObjct.transform.position = pos;
    }

    /// <summary>
    /// 共有プレイヤーのアニメーターコントローラーを切り替える
    /// </summary>
    public static void SetAnimatorController(AnimatorControllerType type)
    {
        // Assumes the player object has an Animator; None, Standing and Lose fall through the
        // switch and leave the current controller.
        Animator animator = PlayerObjct.GetComponent<Animator>();
        switch (type)
        {
            case AnimatorControllerType.Basic:
                animator.runtimeAnimatorController = BasicAnimCtrl;
                break;
            case AnimatorControllerType.Battle:
                animator.runtimeAnimatorController = BattleAnimCtrl;
                break;
        }
    }

    /// <summary>
    /// バトルモードの判定
    /// 規定のバトル数に達したら順位戦、それ以外はランキング開催中かどうかで決まる
    /// </summary>
    public static void CheckBattleMode()
    {
        // Battle count takes priority over the period: battleCount 5 gives Exam even while a
        // period is enabled, while 4 with Enable 1 gives Ranking and 4 with any other Enable gives
        // NoRanking.
        if (UserData.battleCount >= EXAM_BATTLE_NUM)
        {
            BattleMode = BattleMode.Exam;
        }
        else if (CurrentPeriodData.Enable == 1)
        {
            BattleMode = BattleMode.Ranking;
        }
        else
        {
            BattleMode = BattleMode.NoRanking;
        }
    }

    // ランク名(段・級)
    public static string GetRankName(int level)
    {
        return Ranking.GetLevel(level);
    }

    /// <summary>
    /// 期間の表示用テキスト(日付が読めない場合は「未定」)
    /// </summary>
    public static string GetPeriodText(string from, string to)
    {
        DateTime fromDate;
        DateTime toDate;
        // Both dates must parse or the text falls back; parsing is culture-invariant so server
        // strings read the same on any device locale.
        if (!DateTime.TryParse(from, CultureInfo.InvariantCulture, DateTimeStyles.None, out fromDate)
            || !DateTime.TryParse(to, CultureInfo.InvariantCulture, DateTimeStyles.None, out toDate))
        {
            return "未定";
        }
        // Only month and day appear, without leading zeros; the year and time are dropped.
        return fromDate.ToString("M月d日") + "～" + toDate.ToString("M月d日");
    }

    // 色を"r/g/b"の文字列に変換
    public static string ConvertColorToString(Color color)
    {
        // Alpha is not written, so a round trip through ConvertStringToColor always gives alpha 1.
        return string.Join("/", color.r.ToString(CultureInfo.InvariantCulture), color.g.ToString(CultureInfo.InvariantCulture), color.b.ToString(CultureInfo.InvariantCulture));
    }

    // "r/g/b"の文字列を色に変換
    public static Color ConvertStringToColor(string str)
    {
        float[] v = SplitFloat(str);
        // Needs at least three parts; any extra parts are ignored.
        return new Color(v[0], v[1], v[2]);
    }

    // "h/s/v"の文字列を髪色のHSVに変換
    public static HueParam ConvertStringToHue(string str)
    {
        float[] v = SplitFloat(str);
        return new HueParam(v[0], v[1], v[2]);
    }

    private static float[] SplitFloat(string str)
    {
        // Invariant parsing accepts '.' as the decimal point on any locale; a non-number part
        // throws FormatException.
        return Array.ConvertAll(str.Split('/'), s => float.Parse(s, CultureInfo.InvariantCulture));
    }
}
