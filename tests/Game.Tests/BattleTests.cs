// The battle and the rank battle, played through the host's scenes, and the battle's rules.
using System.Globalization;
using System.Text.Json.Nodes;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

/// <summary>
/// Each test owns the session in s. Start creates it and StartRankBattle replaces it, so Dispose
/// releases whichever session is current before the base class deletes the folder.
/// UnityEngine.Random is reseeded after every launch so critical hits and CPU choices repeat from
/// run to run.
/// </summary>
public class BattleTests : HostTest
{
    Session s;

    public override void Dispose()
    {
        s?.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// Overrides the HostTest name, so Register types this name for the battle player instead of
    /// the base default.
    /// </summary>
    protected override string Name => "はかた";

    // 練習相手を一人 (岐阜県のうながっぱ、段位 level) にしたサーバーで登録してホームへ (千葉県のチーバくん、二段)
    void Start(int opponentLevel, bool noPeriod = false)
    {
        EditServer(t =>
        {
            // Keeps only a deep clone of the first entry, leaving a single practice opponent.
            // DeepClone is needed because a JsonNode that already has a parent cannot be added to
            // a new JsonArray.
            t["Entries"] = new JsonArray(t["Entries"][0].DeepClone());
            t["Entries"][0]["UserLevel"] = opponentLevel;
        }, noPeriod);
        s = NewPlayer(wait: 2);
        // Seeding after the launch keeps any random draws made during launch and registration from
        // shifting the sequence the battle sees.
        UnityEngine.Random.InitState(1);
    }

    // ランクバトル: バトル5回済みのセーブで再起動し、お知らせを OK する
    void StartRankBattle()
    {
        SaveData.SetInt("BattleCount", 5);
        // Save writes the count before the old session is disposed, so the relaunched session
        // loads a count of 5.
        SaveData.Save();
        s.Dispose();
        s = Returning(wait: 2);
        UnityEngine.Random.InitState(1);
        Assert.Contains("BattleButton/RankText  \"ランクバトル\"", Screen());
        Do("click SceneButtonCanvas/BattleButton");
        // The screen dump shows newlines as a backslash followed by n, so the expected text
        // escapes them.
        Assert.Contains("\"ランクバトルを始めます。\\n2人連勝すると\\nランクがアップします。\"", Screen());
        Do("click MessageBox(Clone)/OKButton");
    }

    void Do(params string[] commands) => Do(s, commands);
    string Screen() => Screen(s);
    void Shows(params string[] lines) => Shows(Screen(), lines);
    /// <summary>
    /// Takes the text between `path  "` and the next quote and parses it. For example,
    /// `Panel_Ranking/TimeBonus  "37"` yields 37. It throws if the path is not on screen.
    /// </summary>
    int Number(string path) => int.Parse(Screen().Split(path + "  \"")[1].Split('"')[0]);
    (int, int, int) User(string a, string b, string c) { var u = User(); return ((int)u[a], (int)u[b], (int)u[c]); }

    enum Play { Idle, Attack, Dodge }
    /// <summary>
    /// Both properties are looked up again on every call. Cpu is null whenever no GameObject named
    /// CPU exists, and Fight relies on that to hold input.
    /// </summary>
    static HUM Hum => GameData.PlayerObjct.GetComponent<HUM>();
    static CPU Cpu => GameObject.Find("CPU")?.GetComponent<CPU>();
    /// <summary>
    /// Checks only animator layer 0.
    /// </summary>
    static bool Is(Player p, string state) => p.animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    /// <summary>
    /// Invokes onClick directly, without any pointer input.
    /// </summary>
    static void Press(string button) => Find<Button>("Canvas_UI/SafeArea/BattleUI/" + button).onClick.Invoke();
    /// <summary>
    /// A battle counts as over as soon as any one of these four objects exists.
    /// </summary>
    static bool Over() => new[] { "Canvas_UI/SafeArea/Result", "MessageBox(Clone)", "ContinueMessageBox", "LoseMessageBox" }.Any(p => GameObject.Find(p) != null);

    // バトルボタンから決着まで、プレイヤーとして毎フレーム操作する (つっぱり連打 / 何もしない / 相手の攻撃をかわす)
    void Fight(Play play, bool fromHome = true)
    {
        if (fromHome) Do("click SceneButtonCanvas/BattleButton");
        // The 12000-frame cap stops a battle that never ends, so the assertion after the loop
        // fails instead of the test hanging.
        for (int f = 0; f < 60 * 200 && !Over(); f++)
        {
            // Input is given only while the player may act and stands in Idle, so presses never
            // land mid-animation. Dodge presses only while the CPU is in its Attack state.
            if (Cpu != null && Hum.action && Is(Hum, "Idle"))
            {
                if (play == Play.Attack) Press("AttackButton");
                if (play == Play.Dodge && Is(Cpu, "Attack")) Press("AvoidanceButton");
            }
            // The frame advances whether or not a button was pressed.
            StubPlayer.Frame();
        }
        Assert.True(Over());
    }

    [Fact]
    public void RankingBattleWonByPushingAgainstAWeakOpponent()
    {
        Start(opponentLevel: -10);
        Do("click SceneButtonCanvas/BattleButton", "wait 1");
        Shows("MatchingUI/HUMInfo/CharacterName  \"チーバくん\"", "MatchingUI/CPUInfo/UserName  \"れんしゅうたろう\"",
            "MatchingUI/CPUInfo/Rank  \"十級\"", "BackGround/Background  (battle_BG_000000)");

        // 最初の一突き: 20 (クリティカルなら 23..35) 減り、1秒に1ずつ戻る
        while (!Hum.action) StubPlayer.Frame();
        Press("AttackButton");
        StubPlayer.Run(0.5f);
        float hit = Cpu.hp;
        // The window allows for either a normal or a critical first strike, plus half a second of
        // recovery.
        Assert.InRange(hit, 65f, 81f);
        StubPlayer.Run(3f);
        // Three seconds at one point per second regain at most 3, and the lower bound of 2
        // tolerates frame timing.
        Assert.InRange(Cpu.hp - hit, 2f, 3f);

        // Continues the battle already on screen, so the battle button is not clicked again.
        Fight(Play.Attack, fromHome: false);
        Assert.Equal((2, 0), (Hum.wins, Cpu.wins));
        // Only the player's two stars may be in the Got state; the CPU's first star must not be.
        Assert.All(new[] { "RoundStarPlayer/star1", "RoundStarPlayer/star2", "RoundStarCPU/star1" }, p =>
            Assert.Equal(p.StartsWith("RoundStarPlayer"), Find<Animator>("BattleUI/" + p).GetCurrentAnimatorStateInfo(0).IsName("Got")));
        // 通常は攻撃力30、クリティカルは 30×1.1..1.5
        var log = s.Log.ToList();
        // The log writes a hit kind on one line and its damage on the next. For example, the lines
        // "通常", "30" give [30]. InvariantCulture reads the decimal point the same in any culture.
        List<float> Hits(string kind) => log.Select((l, i) => (l, i)).Where(p => p.l == kind).Select(p => float.Parse(log[p.i + 1], CultureInfo.InvariantCulture)).ToList();
        Assert.All(Hits("通常"), v => Assert.Equal(30f, v));
        Assert.NotEmpty(Hits("クリティカル"));
        // The range 33 to 45 is 30×1.1 to 30×1.5.
        Assert.All(Hits("クリティカル"), v => Assert.InRange(v, 33f, 45f));

        s.Run("wait 7");
        // The points are the basic 50 plus the time bonus plus the rank bonus of 20. For example,
        // a time bonus of 37 gives 107.
        int time = Number("Panel_Ranking/TimeBonus"), points = 50 + time + 20;   // 二段: 段位ボーナス 20
        Assert.InRange(time, 2, 60);
        Shows("Panel_Ranking/ResultText  \"勝ち\"", "Panel_Ranking/KOs  \"戦績:1勝0敗\"", "Panel_Ranking/Basic  \"50\"",
            "Panel_Ranking/RankBonus  \"20\"", "Panel_Ranking/Money  \"" + points + "\"", "Panel_Ranking/TicketImage  (list_ticket21)",
            "Panel_Ranking/Ticket  \"×1\"", "Result/CharacterIntroduction/WinCharacterName  \"チーバくん\"");
        // Point and Money both start at zero, so after this single win each equals the result's
        // total.
        Assert.Equal((1, points, points), User("WinCount", "Point", "Money"));
        Assert.Equal(1, Ticket(20));
        var entry = Entry();
        Assert.Equal((1, 0, points), ((int)entry["Win"], (int)entry["Lose"], (int)entry["Point"]));
        // The prefecture record with id 12 gains the same points as the player.
        Assert.Equal(points, (int)Tables()["PrefecturesRecords"].AsArray().Single(r => (int)r["PrefecturesId"] == 12)["Point"]);

        // ChangeButton toggles the shown character between the opponent and the player, and its
        // label always names the other choice.
        Do("click Result/ChangeButton");
        Shows("WinCharacterName  \"うながっぱ\"", "Result/ChangeButton  \"自分情報\"");
        Do("click Result/ChangeButton");
        Shows("WinCharacterName  \"チーバくん\"", "Result/ChangeButton  \"相手情報\"");
        Do("click Result/HomeButton", "wait 1");
        Assert.Equal("06_Home", s.ActiveScene);
    }

    [Fact]
    public void RankingBattleLostByBeingDodgedTwice()
    {
        // Against a level 9 opponent, every push in this run is dodged, so no hit message ever
        // appears in the log.
        Start(opponentLevel: 9);
        Fight(Play.Attack);
        Assert.Equal(2, Cpu.wins);
        Assert.True(s.Log.Count(l => l == "避けられました。") >= 4);
        Assert.DoesNotContain("攻撃が通りました。", s.Log);
        s.Run("wait 7");
        // A loss pays 10 points and 10 money and no ticket, and it offers no character switch.
        Shows("Panel_Ranking/ResultText  \"負け\"", "Panel_Ranking/KOs  \"戦績:0勝1敗\"", "Panel_Ranking/Money  \"10\"",
            "Panel_Ranking/Ticket  \"獲得ならず\"");
        Assert.DoesNotContain("ChangeButton", Screen());
        Assert.Equal((1, 10, 10), User("LoseCount", "Point", "Money"));
        Assert.Equal(1, (int)Entry()["Lose"]);
    }

    [Fact]
    public void NoRankingBattlesPayMoneyAndTicketsButNoPoints()
    {
        // With no running period the result uses the NoRanking panel.
        Start(opponentLevel: 9, noPeriod: true);
        GameData.UserData.UserLevel = 10;   // 十一段: 段位ボーナスは表の最後の 100
        Fight(Play.Dodge);
        Assert.Equal(2, Hum.wins);
        s.Run("wait 7");
        int time = Number("Panel_NoRanking/TimeBonus");
        Shows("Panel_NoRanking/ResultText  \"勝ち\"", "Panel_NoRanking/KOs  \"累計戦績:1勝0敗\"", "Panel_NoRanking/RankBonus  \"100\"",
            "Panel_NoRanking/Money  \"" + (150 + time) + "\"");
        // Money is 50 + the time bonus + the rank bonus of 100, and Point stays 0 because
        // NoRanking battles give no points.
        Assert.Equal((1, 0, 150 + time), User("WinCount", "Point", "Money"));
        Assert.Equal(1, Ticket(20));

        Do("click Result/HomeButton", "wait 2");
        Fight(Play.Idle);
        s.Run("wait 7");
        Shows("Panel_NoRanking/KOs  \"累計戦績:1勝1敗\"");
        // The idle loss adds 10 money to the earlier total and still no points.
        Assert.Equal((1, 0, 160 + time), User("LoseCount", "Point", "Money"));
        // NoRanking battles record no win or loss on any entry of user 1.
        Assert.DoesNotContain(Tables()["Entries"].AsArray(), e => (int)e["UserId"] == 1 && (int)e["Win"] + (int)e["Lose"] > 0);
    }

    [Fact]
    public void TwoTimeOutDrawsEndTwoAllAndCountAsALoss()
    {
        Start(opponentLevel: 9);
        // With no hits possible, every round runs out of time.
        GameData.invincibleMode = true;   // どちらの攻撃も当たらない
        Fight(Play.Idle);
        // Each timed-out round counts as a win for both sides, so the match ends 2 to 2 with both
        // still standing. The result is then scored as a loss worth 10 points.
        Assert.Equal((2, 2), (Hum.wins, Cpu.wins));
        Assert.True(Hum.hp > 0 && Cpu.hp > 0);
        s.Run("wait 7");
        Shows("Panel_Ranking/ResultText  \"負け\"");
        Assert.Equal((1, 0, 10), User("LoseCount", "WinCount", "Point"));
    }

    [Fact]
    public void RankBattleNoticeThenAWinAndALossKeepTheRank()
    {
        Start(opponentLevel: 9);
        StartRankBattle();
        Fight(Play.Dodge, fromHome: false);
        // The rank battle uses a different background, and after one win it asks for one more.
        Shows("BackGround/Background  (battle_BG_100000)", "MessageBox(Clone)/Message  \"ランクバトル1勝目!\\nあと1人\"");
        Do("click MessageBox(Clone)/OKButton");
        Fight(Play.Idle, fromHome: false);
        Shows("MessageBox(Clone)/Message  \"ランクはそのままです\"");
        Do("click MessageBox(Clone)/OKButton", "wait 2");
        Shows("LevelFrame/Level  \"二段\"");
        Assert.DoesNotContain("RankText", Screen());
        // After the rank battle, BattleCount goes back to 0 and the home screen no longer shows
        // the rank-battle label.
        Assert.Equal(0, SaveData.GetInt("BattleCount", -1));
    }

    [Fact]
    public void RankBattleContinuedWithATicketThenTwoWinsRanksUp()
    {
        Start(opponentLevel: 9);
        Do("click SecretButton", "click DebugPanel/Ticket");   // 継続チケット (47) も 1 枚
        StartRankBattle();
        // With one continue ticket, the idle loss opens the continue box instead of the lose box.
        Fight(Play.Idle, fromHome: false);
        Shows("ContinueMessageBox/Message/Num  \"×1\"");
        Do("click ContinueMessageBox/Message/YesButton", "wait 1");
        // Answering Yes spends the continue ticket.
        Assert.Equal(0, Ticket(47));
        Fight(Play.Dodge, fromHome: false);
        Do("click MessageBox(Clone)/OKButton");
        Fight(Play.Dodge, fromHome: false);
        Shows("MessageBox(Clone)/Message  \"<color=\"red\">やったね!</color>\\n三段になりました。\"");
        Do("click MessageBox(Clone)/OKButton", "wait 2");
        Assert.Equal("06_Home", s.ActiveScene);
        Shows("LevelFrame/Level  \"三段\"");
        // UserLevel 2 is displayed as 三段.
        Assert.Equal(2, (int)User()["UserLevel"]);
    }

    [Fact]
    public void RankBattleLostWithoutATicketOrGivenUpTwiceRanksDown()
    {
        // 継続チケットがなければ「ざんねん」の箱から次の相手へ、二敗で降格
        Start(opponentLevel: 9);
        StartRankBattle();
        Fight(Play.Idle, fromHome: false);
        Shows("LoseMessageBox/Message/Text  \"<color=\"red\">ざんねん、負けました</color>\\n次負けると\\nランクが下がります。\"",
            "LoseMessageBox/Message/Num  \"×0\"");
        // Yes moves on to the next opponent even without a ticket; the second loss then lowers the
        // rank.
        Do("click LoseMessageBox/Message/YesButton", "wait 1");
        Fight(Play.Idle, fromHome: false);
        Shows("MessageBox(Clone)/Message  \"<color=\"red\">残念</color>\\n\\n初段に落ちました。\"");
        Do("click MessageBox(Clone)/OKButton", "wait 2");
        Shows("LevelFrame/Level  \"初段\"");

        // チケットがあっても、あきらめれば次の相手へ、二度目で降格
        Do("click SecretButton", "click DebugPanel/Ticket");
        StartRankBattle();
        Fight(Play.Idle, fromHome: false);
        // Answering No also moves on to the next opponent within 07_Battle.
        Do("click ContinueMessageBox/Message/NoButton", "wait 1");
        Assert.Equal("07_Battle", s.ActiveScene);
        Fight(Play.Idle, fromHome: false);
        Do("click ContinueMessageBox/Message/NoButton");
        Shows("\\n一級に落ちました。\"");
        Do("click MessageBox(Clone)/OKButton", "wait 2");
        Shows("LevelFrame/Level  \"一級\"");
        // Giving up never spends the ticket, so the one from the debug panel remains.
        Assert.Equal(1, Ticket(47));
    }

    [Theory]
    [InlineData(0, 0.95f, 0.45f)]
    [InlineData(16, 1f, 1f)]
    public void CpuActsAndCheatsMoreAsItsLevelRises(int level, float action, float cheat)
    {
        // The CPU component is built on a bare GameObject with no battle scene loaded.
        var cpu = new GameObject("CPU").AddComponent<CPU>();
        GameData.EntryData_Enemy = new EntryData { UserLevel = level };
        // SetActionRate reads the level from GameData.EntryData_Enemy, so that entry must be set
        // first.
        cpu.SetActionRate();
        // The rates are private instance fields, so they are read through reflection.
        float Field(string name) => (float)typeof(CPU).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cpu);
        // The last argument compares to 4 decimal places.
        Assert.Equal(action, Field("actionRate"), 4);
        Assert.Equal(cheat, Field("cheatRate"), 4);
    }
}
