// Start-up, the new player and the returning player, played through the host's scenes, as typed commands.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

public class StartupTests : HostTest
{
    [Fact]
    public void FirstLaunchPreloadsBundlesThenShowsTheTitleWithTheVersion()
    {
        using var s = Launch("1.2.3");
        Assert.Contains(s.Log, l => l.StartsWith("start downloading bundles. total weight:") && !l.EndsWith(":0"));
        Assert.Contains(s.Log, l => l.EndsWith("%"));
        var screen = Screen(s);
        Shows(screen, "Canvas/PercentText  \"100%\"", "\"最新データにしました。\"");

        Go(s, "MessageBox(Clone)/OKButton", "03_Title");
        Assert.Contains("VersionText  \"1.2.3\"", Screen(s));
    }

    [Fact]
    public void LaterLaunchGoesStraightToTheTitle()
    {
        using (var first = Launch()) Do(first, "click MessageBox(Clone)/OKButton");
        using var s = Launch();
        Assert.Contains("start downloading bundles. total weight:0", s.Log);
        Assert.Equal("03_Title", s.ActiveScene);
        Assert.DoesNotContain("MessageBox", Screen(s));
    }

    [Fact]
    public void MaintenanceShowsItsTextAndNoTitle()
    {
        EditServer(t =>
        {
            t["AppInfo"]["maintenance"] = 1;
            t["AppInfo"]["maintenanceInfo"] = "メンテナンス中です。";
        });
        using var s = Launch();
        Assert.Contains("MessageBox(Clone)/Message  \"メンテナンス中です。\"", Screen(s));
        Do(s, "click MessageBox(Clone)/OKButton");
        s.Run("wait 3");
        Assert.Equal("02_DataCheck", s.ActiveScene);
        Assert.DoesNotContain("MessageBox", Screen(s));
        Assert.DoesNotContain(s.Log, l => l.StartsWith("start downloading bundles"));
    }

    [Fact]
    public void NewerStoreVersionAsksToUpdateAndOkOpensTheStore()
    {
        EditServer(t => t["AppInfo"]["appVersion"] = "1.1.0");
        using var s = Launch("1.0.9");
        Assert.Contains("\"最新バージョンにしてください。\"", Screen(s));
        Do(s, "click MessageBox(Clone)/OKButton");
        Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=jp.co.Caltetix.HandPush" }, Application.OpenedUrls);
        s.Run("wait 2");
        Assert.Equal("02_DataCheck", s.ActiveScene);
    }

    [Fact]
    public void StoreVersionNewerOnlyInPatchGoesOn()
    {
        EditServer(t => t["AppInfo"]["appVersion"] = "1.0.9");
        using var s = Launch("1.0.0");
        Assert.Contains("\"最新データにしました。\"", Screen(s));
    }

    [Fact]
    public void NameInputRefusesAnEmptyNameAndADirtyWord()
    {
        using var s = Launch();
        Do(s, "click MessageBox(Clone)/OKButton");
        s.Run("wait 1");
        Do(s, "click Canvas_Title/SafeArea/TouchButton");
        Assert.Contains("NameInput(Clone)/InputField  [input \"\"]", Screen(s));

        Do(s, "click NameInput(Clone)/OKButton");
        Assert.Contains("MessageBox(Clone)/Message  \"名前が入力されていません。\"", Screen(s));
        Do(s, "click MessageBox(Clone)/OKButton");

        Do(s, "type NameInput(Clone)/InputField おおばかもの");
        Do(s, "click NameInput(Clone)/OKButton");
        var screen = Screen(s);
        Shows(screen, "MessageBox(Clone)/Message  \"その名前は使えません。\"", "NameInput(Clone)/InputField  [input \"\"]");
        Do(s, "click MessageBox(Clone)/OKButton");

        Do(s, "type NameInput(Clone)/InputField はなこ");
        Do(s, "click NameInput(Clone)/OKButton");
        Assert.Contains("\"はなこ\\n\\nこの名前でいいですか?\"", Screen(s));
        Go(s, "MessageBox(Clone)/NoButton", "03_Title");
    }

    [Fact]
    public void NewPlayerRegistersAndReachesHome()
    {
        using (var s = Launch())
        {
            Register(s, "たろう");
            Assert.Equal("06_Home", s.ActiveScene);
            var screen = Screen(s);
            Shows(screen, "NameText  \"たろう\"", "PrefectureName  \"千葉県\"", "CharacterName  \"チーバくん\"", "CharacterInfo  \"ご当地キャラ　千葉県\"",
                "SceneButtonCanvas/HomeButton  \"ホーム\" [button]");
            Assert.Equal(1, PlayerPrefs.GetInt("UserId"));
        }
        var t = Tables();
        var user = t["Users"].AsArray().Single();
        Assert.Equal("たろう", (string)user["UserName"]);
        Assert.Equal(12, (int)user["PrefecturesId"]);
        Assert.Equal("03_12_01", (string)user["MyCharacterDataListStr"]);
        var items = t["MyItems"].AsArray().Single(i => (int)i["UserId"] == (int)user["UserId"]);
        Assert.Equal("2", (string)items["PossessionItemListStr_Tops"]);
        Assert.Equal("0", (string)items["PossessionItemListStr_Face_Acc"]);
    }

    // 問い合わせが終わる前に (同じフレームで) 茨城県、千葉県と押すと、千葉県のキャラクターだけが並ぶ
    [Fact]
    public void QuickPrefectureClicksListOnlyTheLastPrefecturesCharacters()
    {
        using var s = Launch();
        Do(s, "click MessageBox(Clone)/OKButton", "wait 1", "click Canvas_Title/SafeArea/TouchButton", "type NameInput(Clone)/InputField たろう",
            "click NameInput(Clone)/OKButton", "click MessageBox(Clone)/YesButton", "wait 1", "click Areas/Area2");
        var buttons = GameObject.Find("PrefectureButtons").transform;
        buttons.GetChild(0).GetComponent<Button>().onClick.Invoke();
        buttons.GetChild(4).GetComponent<Button>().onClick.Invoke();
        s.Run("wait 1");
        var screen = Screen(s);
        Assert.Contains("Content/CharacterNode(Clone)  (03_12_01)", screen);
        Assert.DoesNotContain("CharacterNode(Clone)[", screen);
    }

    // 衣装の登録が通信エラーになったあと選び直しても、持ち物は選び直した衣装だけ
    [Fact]
    public void OutfitChosenAgainAfterAFailedSaveIsOwnedOnce()
    {
        using var s = Launch();
        Do(s, "click MessageBox(Clone)/OKButton", "wait 1", "click Canvas_Title/SafeArea/TouchButton", "type NameInput(Clone)/InputField たろう",
            "click NameInput(Clone)/OKButton", "click MessageBox(Clone)/YesButton", "wait 1", "click Areas/Area2", "click PrefectureButton(Clone)[4]",
            "click CharacterNode(Clone)", "click DecisionButton", "click MessageBox(Clone)/YesButton", "wait 1");
        s.Server.Stop();
        Do(s, "click Equip3", "click MessageBox(Clone)/YesButton");
        Assert.Contains("\"通信エラーが発生しました。", Screen(s));
        var server = GameServer.Server.Start(Path.Combine(dir, "server"), new Uri(s.Server.Url).Port);
        try
        {
            Do(s, "click MessageBox(Clone)/OKButton", "click Equip2", "click MessageBox(Clone)/YesButton", "wait 1");
            Assert.Equal("06_Home", s.ActiveScene);
        }
        finally { server.Stop(); }
        Assert.Equal("2", (string)Items()["PossessionItemListStr_Tops"]);
        Assert.Equal("0", (string)Items()["PossessionItemListStr_Face_Acc"]);
    }

    [Fact]
    public void ReturningPlayerGoesFromTheTitleToHome()
    {
        using (var first = Launch()) Register(first, "じろう");
        using var s = Launch();
        Assert.Equal("03_Title", s.ActiveScene);
        Go(s, "Canvas_Title/SafeArea/TouchButton", "06_Home");
        var screen = Screen(s);
        Shows(screen, "NameText  \"じろう\"", "CharacterName  \"チーバくん\"");
        Assert.DoesNotContain("NameInput", screen);
    }

    // バンドルの一覧が取れなければ、通信エラーの箱が出る (待ち続けない)
    [Fact]
    public void BundleListDownloadFailingShowsTheNetworkError()
    {
        using var s = new Host.Session(dir);
        AutoyaFramework.Autoya.StubOffline = true;
        StubPlayer.Run(1f);
        Assert.Contains("MessageBox(Clone)/Message  \"通信エラーが発生しました。", Screen(s));
    }

    // 事前読み込みの途中で通信が切れても、通信エラーの箱が出る
    [Fact]
    public void BundlePreloadFailingShowsTheNetworkError()
    {
        using var s = new Host.Session(dir);
        while (!s.Log.Any(l => l.StartsWith("progress:"))) StubPlayer.Frame();
        AutoyaFramework.Autoya.StubOffline = true;
        StubPlayer.Run(1f);
        Assert.Contains("MessageBox(Clone)/Message  \"通信エラーが発生しました。", Screen(s));
        Assert.DoesNotContain("最新データにしました。", Screen(s));
    }

    // 5桁のバージョンコード (1.2.3 → 10203) からも版の文字列を返す
    [Fact]
    public void VersionTextFromAFiveDigitVersionCode()
    {
        using var s = Launch("1.2.3");
        Assert.Equal("1.2.3", AppVersionCheck.IntToString());
    }
}
