/*
 * Checks GameData conversions and rule checks, SaveData, the message box prefab and the Android
 * version code directly, without a host session. xUnit builds one instance per test, so each test
 * gets its own temporary data folder through StubPlayer.DataPath, along with fresh UserData and
 * PeriodData. Dispose resets the stub, those statics and BattleMode and deletes the folder, so no
 * static state reaches later tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// ゲームのルール: GameData の変換と判定、SaveData、メッセージボックス、バージョンコード
public class GameRulesTests : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, making the folder name unique per
    /// instance.
    /// </summary>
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
        // CheckBattleMode_ExamAfterEnoughBattlesElseByPeriod changes BattleMode, so it is put back
        // to Ranking.
        GameData.BattleMode = BattleMode.Ranking;
        if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
    }

    // ---- 色の文字列 "a/b/c" ----

    [Fact]
    public void ColourStrings_UseSlashesAndDotsWhateverTheCulture()
    {
        CultureInfo prev = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so a culture-dependent conversion would break these
        // strings. The finally block restores the culture even when an assertion fails.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // 小数点がカンマの環境
        try
        {
            Assert.Equal("1/0.5/0.25", GameData.ConvertColorToString(new Color(1f, 0.5f, 0.25f)));

            Color color = GameData.ConvertStringToColor("0.2/0.4/0.6");
            // A three-part string yields an alpha of 1.
            Assert.Equal((0.2f, 0.4f, 0.6f, 1f), (color.r, color.g, color.b, color.a));

            HueParam hue = GameData.ConvertStringToHue("0.3/1/0.8");
            Assert.Equal((0.3f, 1f, 0.8f), (hue.hue, hue.saturation, hue.value));
        }
        finally
        {
            CultureInfo.CurrentCulture = prev;
        }
    }

    // ---- バトルモード ----

    [Theory]
    [InlineData(GameData.EXAM_BATTLE_NUM, 1, BattleMode.Exam)]
    [InlineData(GameData.EXAM_BATTLE_NUM - 1, 1, BattleMode.Ranking)]
    [InlineData(0, 0, BattleMode.NoRanking)]
    public void CheckBattleMode_ExamAfterEnoughBattlesElseByPeriod(int battleCount, int enable, BattleMode expected)
    {
        GameData.UserData.battleCount = battleCount;
        // Enable 1 means a running period, and Enable 0 means none.
        GameData.CurrentPeriodData.Enable = enable;

        GameData.CheckBattleMode();

        Assert.Equal(expected, GameData.BattleMode);
    }

    // ---- 期間の表示 ----

    [Theory]
    [InlineData("2024-04-01 00:00:00", "2024-04-30 23:59:59", "4月1日～4月30日")]
    [InlineData("2024-04-01", "", "未定")]
    public void GetPeriodText_ShowsMonthAndDayOrUndecided(string from, string to, string expected)
    {
        Assert.Equal(expected, GameData.GetPeriodText(from, to));
    }

    // ---- 保存データ ----

    [Fact]
    public void SaveData_DefaultsUntilStoredAndAfterClear()
    {
        List<int> list = new List<int>();
        EquipData equip = new EquipData();
        void Defaults()
        {
            Assert.Equal(2, SaveData.GetInt("BGMSetting", 2));
            // Assert.Same shows that a missing key returns the default instance itself, not a
            // copy.
            Assert.Same(list, SaveData.GetList("ExamResult", list));
            Assert.Same(equip, SaveData.GetClass("EquipData", equip));
        }
        Defaults();

        SaveData.SetInt("BGMSetting", 1);
        SaveData.SetList("ExamResult", new List<int> { 1, 0 });
        SaveData.SetClass("EquipData", new EquipData { Tops = 3 });
        SaveData.Save();
        Assert.Equal(1, SaveData.GetInt("BGMSetting", 2));
        Assert.Equal(new List<int> { 1, 0 }, SaveData.GetList("ExamResult", list));
        Assert.Equal(3, SaveData.GetClass("EquipData", equip).Tops);

        // After Clear, every getter falls back to its default again.
        SaveData.Clear();
        Defaults();
    }

    // ---- メッセージボックス (ホストのプレハブ) ----

    [Fact]
    public void MessageBox_NullActionsJustClose()
    {
        // The host prefabs must be registered before Prefabs.MessageBox can be instantiated.
        Host.Prefabs.Register();
        MessageBoxManager okBox = UnityEngine.Object.Instantiate(Host.Prefabs.MessageBox).GetComponent<MessageBoxManager>();
        MessageBoxManager yesNoBox = UnityEngine.Object.Instantiate(Host.Prefabs.MessageBox).GetComponent<MessageBoxManager>();
        okBox.Initialize_OK("その名前は使えません。");
        yesNoBox.Initialize_YesNo("動画を見て\nプレゼントをゲットしますか？", () => { }, null);

        okBox.transform.Find("OKButton").GetComponent<Button>().onClick.Invoke();
        yesNoBox.transform.Find("NoButton").GetComponent<Button>().onClick.Invoke();
        // Unity destroys objects at the end of a frame, so one frame must pass before the check.
        // After that, Unity's overloaded == reports the destroyed boxes as null.
        StubPlayer.Frame();

        Assert.True(okBox == null);
        Assert.True(yesNoBox == null);
    }

    // ---- バージョンコード ----

    [Fact]
    public void VersionCode_IsMajorMinorPatch()
    {
        Application.version = "2.10.0";

        // The result 21000 matches major×10000 + minor×100 + patch: 2×10000 + 10×100 + 0.
        Assert.Equal(21000, AppVersionCheck_Android.GetVersionCode_Android());
    }
}
