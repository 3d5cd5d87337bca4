using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// ゲームのルール: GameData の変換と判定、SaveData、メッセージボックス、バージョンコード
public class GameRulesTests : IDisposable
{
    private readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-rules-" + Guid.NewGuid().ToString("N"));

    public GameRulesTests()
    {
        StubPlayer.Reset();
        StubPlayer.DataPath = dataDir;
        GameData.UserData = new UserData();
        GameData.CurrentPeriodData = new PeriodData();
    }

    public void Dispose()
    {
        StubPlayer.Reset();
        GameData.UserData = new UserData();
        GameData.CurrentPeriodData = new PeriodData();
        GameData.BattleMode = BattleMode.Ranking;
        if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
    }

    // ---- 色の文字列 "a/b/c" ----

    [Fact]
    public void ColourStrings_UseSlashesAndDotsWhateverTheCulture()
    {
        CultureInfo prev = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // 小数点がカンマの環境
        try
        {
            Assert.Equal("1/0.5/0.25", GameData.ConvertColorToString(new Color(1f, 0.5f, 0.25f)));

            Color color = GameData.ConvertStringToColor("0.2/0.4/0.6");
            Assert.Equal((0.2f, 0.4f, 0.6f, 1f), (color.r, color.g, color.b, color.a));

            HueParam hue = GameData.ConvertStringToHue("0.3/1/0.8");
            Assert.Equal((0.3f, 1f, 0.8f), (hue.hue, hue.saturation, hue.value));
        }
        finally
        {
            CultureInfo.CurrentCulture = prev;
        }
    }

    [Fact]
    public void ColourStrings_NewEntryCarriesTheUsersSkinAndDefaultHair()
    {
        GameData.UserData.EquipData.SkinColor = new Color(0.9f, 0.75f, 0.5f);
        EntryData entry = new EntryData();

        Color skin = GameData.ConvertStringToColor(entry.SkinColorStr);
        Assert.Equal((0.9f, 0.75f, 0.5f), (skin.r, skin.g, skin.b));

        HueParam hair = GameData.ConvertStringToHue(entry.HairColorStr);
        Assert.Equal((0f, 1f, 1f), (hair.hue, hair.saturation, hair.value));
    }

    // ---- ランク名 ----

    [Theory]
    [InlineData(0, "初段")]
    [InlineData(1, "二段")]
    [InlineData(9, "十段")]
    [InlineData(-1, "一級")]
    [InlineData(-10, "十級")]
    public void GetRankName_IsTheRankingLevelText(int level, string expected)
    {
        Assert.Equal(expected, GameData.GetRankName(level));
    }

    // ---- バトルモード ----

    [Theory]
    [InlineData(GameData.EXAM_BATTLE_NUM, 1, BattleMode.Exam)]
    [InlineData(GameData.EXAM_BATTLE_NUM + 1, 0, BattleMode.Exam)]
    [InlineData(GameData.EXAM_BATTLE_NUM - 1, 1, BattleMode.Ranking)]
    [InlineData(0, 0, BattleMode.NoRanking)]
    public void CheckBattleMode_ExamAfterEnoughBattlesElseByPeriod(int battleCount, int enable, BattleMode expected)
    {
        GameData.UserData.battleCount = battleCount;
        GameData.CurrentPeriodData.Enable = enable;

        GameData.CheckBattleMode();

        Assert.Equal(expected, GameData.BattleMode);
    }

    // ---- 期間の表示 ----

    [Theory]
    [InlineData("2024-04-01 00:00:00", "2024-04-30 23:59:59", "4月1日～4月30日")]
    [InlineData("2024/12/20", "2025/01/10", "12月20日～1月10日")]
    [InlineData(null, null, "未定")]
    [InlineData("2024-04-01", "", "未定")]
    public void GetPeriodText_ShowsMonthAndDayOrUndecided(string from, string to, string expected)
    {
        Assert.Equal(expected, GameData.GetPeriodText(from, to));
    }

    // ---- 保存データ ----

    [Fact]
    public void SaveData_IntRoundTripAndDefault()
    {
        Assert.Equal(2, SaveData.GetInt("BGMSetting", 2));

        SaveData.SetInt("BGMSetting", 1);
        SaveData.Save();

        Assert.Equal(1, SaveData.GetInt("BGMSetting", 2));
    }

    [Fact]
    public void SaveData_ListRoundTripAndDefault()
    {
        List<int> fallback = new List<int>();
        Assert.Same(fallback, SaveData.GetList("ExamResult", fallback));

        SaveData.SetList("ExamResult", new List<int> { 1, 0 });
        SaveData.SetList("GetCharData", new List<string> { "01_01_01", "13_13_02" });
        SaveData.SetList("Empty", new List<int>());

        Assert.Equal(new List<int> { 1, 0 }, SaveData.GetList("ExamResult", fallback));
        Assert.Equal(new List<string> { "01_01_01", "13_13_02" }, SaveData.GetList("GetCharData", new List<string>()));
        Assert.Empty(SaveData.GetList("Empty", new List<int> { 9 }));
    }

    [Fact]
    public void SaveData_ClassRoundTripAndDefault()
    {
        EquipData fallback = new EquipData();
        Assert.Same(fallback, SaveData.GetClass("EquipData", fallback));

        EquipData equip = new EquipData { Tops = 3, Hair_Acc = 2, SkinColor = new Color(0.5f, 0.25f, 1f) };
        equip.HairHueParam.hue = 0.75f;
        SaveData.SetClass("EquipData", equip);

        EquipData loaded = SaveData.GetClass("EquipData", fallback);
        Assert.NotSame(equip, loaded);
        Assert.Equal((3, 2, 1), (loaded.Tops, loaded.Hair_Acc, loaded.Shoes));
        Assert.Equal((0.5f, 0.25f, 1f), (loaded.SkinColor.r, loaded.SkinColor.g, loaded.SkinColor.b));
        Assert.Equal(0.75f, loaded.HairHueParam.hue);
    }

    [Fact]
    public void SaveData_ClearForgetsEverything()
    {
        SaveData.SetInt("UserId", 12);
        SaveData.SetList("ExamResult", new List<int> { 1 });
        SaveData.SetClass("EquipData", new EquipData { Tops = 5 });
        SaveData.Save();

        SaveData.Clear();

        Assert.Equal(0, SaveData.GetInt("UserId", 0));
        Assert.Empty(SaveData.GetList("ExamResult", new List<int>()));
        Assert.Equal(1, SaveData.GetClass("EquipData", new EquipData()).Tops);
    }

    // ---- メッセージボックス ----

    [Fact]
    public void MessageBox_OkShowsOnlyOkAndAClickClosesAndRunsTheAction()
    {
        MessageBoxManager box = MakeMessageBox();
        int runs = 0;

        box.Initialize_OK("購入済みです。", () => runs++);

        Assert.Equal("購入済みです。", Field<TextMeshProUGUI>(box, "messageText").text);
        Assert.True(Field<Button>(box, "okButton").gameObject.activeSelf);
        Assert.False(Field<Button>(box, "yesButton").gameObject.activeSelf);
        Assert.False(Field<Button>(box, "noButton").gameObject.activeSelf);

        Field<Button>(box, "okButton").onClick.Invoke();
        StubPlayer.Frame();

        Assert.Equal(1, runs);
        Assert.True(box == null);
    }

    [Fact]
    public void MessageBox_YesRunsOnlyYes()
    {
        MessageBoxManager box = MakeMessageBox();
        string answer = "";

        box.Initialize_YesNo("この衣装で\nいいですか？", () => answer += "yes", () => answer += "no");
        Assert.False(Field<Button>(box, "okButton").gameObject.activeSelf);
        Field<Button>(box, "yesButton").onClick.Invoke();
        StubPlayer.Frame();

        Assert.Equal("yes", answer);
        Assert.True(box == null);
    }

    [Fact]
    public void MessageBox_NullActionsJustClose()
    {
        MessageBoxManager okBox = MakeMessageBox();
        MessageBoxManager yesNoBox = MakeMessageBox();
        okBox.Initialize_OK("その名前は使えません。");
        yesNoBox.Initialize_YesNo("動画を見て\nプレゼントをゲットしますか？", () => { }, null);

        Field<Button>(okBox, "okButton").onClick.Invoke();
        Field<Button>(yesNoBox, "noButton").onClick.Invoke();
        StubPlayer.Frame();

        Assert.True(okBox == null);
        Assert.True(yesNoBox == null);
    }

    // ---- バージョンコード ----

    [Theory]
    [InlineData("1.2.3", 10203)]
    [InlineData("2.10.0", 21000)]
    public void VersionCode_IsMajorMinorPatch(string version, int expected)
    {
        Application.version = version;

        Assert.Equal(expected, AppVersionCheck_Android.GetVersionCode_Android());
    }

    [Theory]
    [InlineData("1.2.3", "1.3", true)]
    [InlineData("1.2.3", "1.2", false)]
    public void VersionCode_ComparedWithTheStoreVersion(string version, string store, bool expected)
    {
        Application.version = version;
        GameData.AppInfoData = new AppInfoData { appVersion = store };

        Assert.Equal(expected, AppVersionCheck.CheckLatestVersion());
    }

    // テスト用: プレハブと同じ参照を持つメッセージボックスを作る
    private static MessageBoxManager MakeMessageBox()
    {
        GameObject root = new GameObject("MessageBox");
        MessageBoxManager box = root.AddComponent<MessageBoxManager>();
        SetField(box, "messageText", Child(root, "Text", typeof(TextMeshProUGUI)));
        SetField(box, "okButton", Child(root, "OKButton", typeof(Button)));
        SetField(box, "yesButton", Child(root, "YesButton", typeof(Button)));
        SetField(box, "noButton", Child(root, "NoButton", typeof(Button)));
        return box;
    }

    private static Component Child(GameObject root, string name, Type type)
    {
        GameObject child = new GameObject(name, type);
        child.transform.SetParent(root.transform);
        return child.GetComponent(type);
    }

    private static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    private static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }
}
