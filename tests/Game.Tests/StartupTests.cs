// Jobs 1-3 (start-up, new player, returning player) played through the host's scenes, as typed commands.
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class StartupTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "hh-startup-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }

    // 起動して、スプラッシュからデータチェックが一段落するまで進める
    Session Launch(string version = null)
    {
        var s = new Session(dir, null, version);
        StubPlayer.Run(1f);
        return s;
    }

    static void Do(Session s, string command) =>
        Assert.DoesNotContain("no active", s.Run(command));

    static string Screen(Session s) => s.Run("screen");

    // サーバーの保存ファイル (server/server.json) を書き換えておく
    void EditServer(Action<JsonNode> edit)
    {
        var server = Path.Combine(dir, "server");
        GameServer.Server.Start(server).Stop();
        var file = Path.Combine(server, "server.json");
        var json = JsonNode.Parse(File.ReadAllText(file));
        edit(json);
        File.WriteAllText(file, json.ToJsonString());
    }

    JsonNode ServerTables() => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "server", "server.json")));

    // 初回: 最新データにしました → タイトル → 名前 → ちいき → 千葉県 → チーバくん → 衣装2 → ホーム
    static void Register(Session s, string name)
    {
        Do(s, "click MessageBox(Clone)/OKButton");
        s.Run("wait 1");
        Do(s, "click Canvas_Title/SafeArea/TouchButton");
        Do(s, "type NameInput(Clone)/InputField " + name);
        Do(s, "click NameInput(Clone)/OKButton");
        Do(s, "click MessageBox(Clone)/YesButton");
        s.Run("wait 1");
        Do(s, "click Areas/Area2");
        Do(s, "click PrefectureButton(Clone)[4]");
        Do(s, "click CharacterNode(Clone)");
        Do(s, "click DecisionButton");
        Do(s, "click MessageBox(Clone)/YesButton");
        s.Run("wait 1");
        Assert.Equal("15_EquipSelect", s.ActiveScene);
        Do(s, "click Equip2");
        Do(s, "click MessageBox(Clone)/YesButton");
        s.Run("wait 1");
    }

    [Fact]
    public void FirstLaunchPreloadsBundlesThenShowsTheTitleWithTheVersion()
    {
        using var s = Launch("1.2.3");
        Assert.Contains(s.Log, l => l.StartsWith("start downloading bundles. total weight:") && !l.EndsWith(":0"));
        Assert.Contains(s.Log, l => l.EndsWith("%"));
        var screen = Screen(s);
        Assert.Contains("Canvas/PercentText  \"100%\"", screen);
        Assert.Contains("\"最新データにしました。\"", screen);

        Do(s, "click MessageBox(Clone)/OKButton");
        s.Run("wait 1");
        Assert.Equal("03_Title", s.ActiveScene);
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
        Assert.Contains("MessageBox(Clone)/Message  \"その名前は使えません。\"", screen);
        Assert.Contains("NameInput(Clone)/InputField  [input \"\"]", screen);
        Do(s, "click MessageBox(Clone)/OKButton");

        Do(s, "type NameInput(Clone)/InputField はなこ");
        Do(s, "click NameInput(Clone)/OKButton");
        Assert.Contains("\"はなこ\\n\\nこの名前でいいですか?\"", Screen(s));
        Do(s, "click MessageBox(Clone)/NoButton");
        s.Run("wait 1");
        Assert.Equal("03_Title", s.ActiveScene);
    }

    [Fact]
    public void NewPlayerRegistersAndReachesHome()
    {
        using (var s = Launch())
        {
            Register(s, "たろう");
            Assert.Equal("06_Home", s.ActiveScene);
            var screen = Screen(s);
            Assert.Contains("NameText  \"たろう\"", screen);
            Assert.Contains("PrefectureName  \"千葉県\"", screen);
            Assert.Contains("CharacterName  \"チーバくん\"", screen);
            Assert.Contains("CharacterInfo  \"ご当地キャラ　千葉県\"", screen);
            Assert.Contains("SceneButtonCanvas/HomeButton  \"ホーム\" [button]", screen);
            Assert.Equal(1, PlayerPrefs.GetInt("UserId"));
        }
        var t = ServerTables();
        var user = t["Users"].AsArray().Single();
        Assert.Equal("たろう", (string)user["UserName"]);
        Assert.Equal(12, (int)user["PrefecturesId"]);
        Assert.Equal("03_12_01", (string)user["MyCharacterDataListStr"]);
        var items = t["MyItems"].AsArray().Single(i => (int)i["UserId"] == (int)user["UserId"]);
        Assert.Equal("2", (string)items["PossessionItemListStr_Tops"]);
        Assert.Equal("0", (string)items["PossessionItemListStr_Face_Acc"]);
    }

    [Fact]
    public void ReturningPlayerGoesFromTheTitleToHome()
    {
        using (var first = Launch()) Register(first, "じろう");
        using var s = Launch();
        Assert.Equal("03_Title", s.ActiveScene);
        Do(s, "click Canvas_Title/SafeArea/TouchButton");
        s.Run("wait 1");
        Assert.Equal("06_Home", s.ActiveScene);
        var screen = Screen(s);
        Assert.Contains("NameText  \"じろう\"", screen);
        Assert.Contains("CharacterName  \"チーバくん\"", screen);
        Assert.DoesNotContain("NameInput", screen);
    }
}
