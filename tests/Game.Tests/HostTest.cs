// Shared by the tests that play through the host: temp data folder, launch, commands, registration, the server file.
using System.Text.Json.Nodes;
using Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// <summary>
/// Each test instance gets its own temporary folder holding the session data and the server file.
/// </summary>
public abstract class HostTest : IDisposable
{
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));

    public virtual void Dispose()
    {
        GameData.invincibleMode = false;   // デバッグパネルで切り替えたものを後のテストへ残さない
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }

    // 起動して、スプラッシュからデータチェックが一段落するまで進める
    protected Session Launch(string version = null)
    {
        var s = new Session(dir, null, version);
        // The session is advanced one second of frames before it is returned.
        StubPlayer.Run(1f);
        return s;
    }

    // コマンドを順に打ち、どれも相手が見つかったことを確かめる。最後の応答を返す
    protected static string Steps(Session s, params string[] commands)
    {
        var result = "";
        // Each command's reply is checked for the host's "no active" answer. With no commands the
        // method returns an empty string.
        foreach (var c in commands) Assert.DoesNotContain("no active", result = s.Run(c));
        return result;
    }

    protected virtual string Do(Session s, params string[] commands) => Steps(s, commands);

    protected static string Screen(Session s) => s.Run("screen");
    // 画面にこれらの行 (パスの末尾と中身) がすべてある
    protected static void Shows(string screen, params string[] lines) => Array.ForEach(lines, line => Assert.Contains(line, screen));

    // ボタンでシーンを移り、読み込みが済むまで待つ
    protected void Go(Session s, string button, string scene = null, int wait = 1)
    {
        Do(s, "click " + button);
        s.Run("wait " + wait);
        // The scene is checked only when one is given.
        if (scene != null) Assert.Equal(scene, s.ActiveScene);
    }

    // 新規登録で付ける名前
    protected virtual string Name => "はなこ";

    // 初回: 最新データにしました → タイトル → 名前 → ちいき → 千葉県 → チーバくん → 衣装2 (装備はすべて 2、アクセサリーは 0) → ホーム
    protected void Register(Session s, string name, int wait = 1)
    {
        // Runs the whole first-launch registration as one chain of commands; any step whose target
        // is missing fails the test in Steps.
        Do(s, "click MessageBox(Clone)/OKButton", "wait 1", "click Canvas_Title/SafeArea/TouchButton",
            "type NameInput(Clone)/InputField " + name, "click NameInput(Clone)/OKButton", "click MessageBox(Clone)/YesButton", "wait 1",
            "click Areas/Area2", "click PrefectureButton(Clone)[4]", "click CharacterNode(Clone)", "click DecisionButton",
            "click MessageBox(Clone)/YesButton", "wait 1");
        // Confirms the equipment scene is open before Equip2 is clicked.
        Assert.Equal("15_EquipSelect", s.ActiveScene);
        Do(s, "click Equip2", "click MessageBox(Clone)/YesButton", "wait " + wait);
        Assert.Equal("06_Home", s.ActiveScene);
    }

    protected Session NewPlayer(int wait = 1)
    {
        var s = Launch();
        Register(s, Name, wait);
        return s;
    }

    // 登録済みのプレイヤーで起動し、タイトルからホームへ
    protected Session Returning(int wait = 1)
    {
        var s = Launch();
        Go(s, "Canvas_Title/SafeArea/TouchButton", "06_Home", wait);
        return s;
    }

    // 登録したあと、サーバーを止めた状態で保存ファイルを書き換えて再起動する
    protected Session ReturningWith(Action<JsonNode> edit)
    {
        // Registers a player, then disposes the session right away so the server is stopped before
        // its file is edited.
        using (NewPlayer()) { }
        EditServer(edit);
        return Returning();
    }

    // サーバーの保存ファイル (server/server.json)。ユーザー1 の行
    protected string ServerFile => Path.Combine(dir, "server", "server.json");
    /// <summary>
    /// Every call rereads the file, so each value reflects the latest save.
    /// </summary>
    protected JsonNode Tables() => JsonNode.Parse(File.ReadAllText(ServerFile));
    protected JsonNode User() => Tables()["Users"][0];
    protected JsonNode Items() => Tables()["MyItems"][0];
    /// <summary>
    /// Single throws unless user 1 has exactly one entry.
    /// </summary>
    protected JsonNode Entry() => Tables()["Entries"].AsArray().Single(e => (int)e["UserId"] == 1);
    // チケットの枠 slot の枚数 (47 は再戦チケット)
    protected int Ticket(int slot) => int.Parse(((string)Items()["PossessionItemListStr_Ticket"]).Split(',')[slot]);

    // サーバーを止めた状態で保存ファイルを書き換える (まだなければサーバーに作らせる)
    protected void EditServer(Action<JsonNode> edit, bool noPeriod = false)
    {
        // The first call starts and stops a server once so that it writes the file.
        if (!File.Exists(ServerFile)) GameServer.Server.Start(Path.Combine(dir, "server"), 0, noPeriod).Stop();
        Edit(ServerFile, edit);
    }

    public static void Edit(string file, Action<JsonNode> edit)
    {
        var json = JsonNode.Parse(File.ReadAllText(file));
        edit(json);
        // The whole file is rewritten from the edited tree.
        File.WriteAllText(file, json.ToJsonString());
    }

    /// <summary>
    /// A missing path makes GameObject.Find return null, and GetComponent then throws.
    /// </summary>
    protected static T Find<T>(string path) => GameObject.Find(path).GetComponent<T>();
    protected static string Text(string path) => Find<TMP_Text>(path).text;
}
