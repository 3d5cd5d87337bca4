// Home, the login bonus, the video present, share and the debug panel, played through the host's scenes.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// <summary>
/// Each test launches its own session through HostTest, then reads the server file to check what
/// was saved.
/// </summary>
public class HomeTests : HostTest
{
    // 広告の static な状態は前のテストから残る (ゲームでは 07_Battle の初期化が showed を戻す)
    public HomeTests() => (MaioManager.showed, UnityAdsManager.showed, MaioManager.popupChecked) = (false, false, true);

    /// <summary>
    /// Reads the saved server value, not the on-screen counter.
    /// </summary>
    int Money() => (int)User()["Money"];

    /// <summary>
    /// Gives midnight of a day relative to today in invariant culture. For example, Day(-1) is
    /// yesterday at 00:00:00.
    /// </summary>
    static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    // 開催中だった回 (2) を昨日で終え、次の回を明日からにする
    static void EndRunningPeriod(JsonNode t) => (t["Periods"][1]["PeriodTo"], t["Periods"][2]["PeriodFrom"]) = (Day(-1), Day(1));

    [Fact]
    public void HomeShowsThePlayerTheCountersAndTheRunningPeriod()
    {
        using var s = NewPlayer();
        var screen = s.Run("screen");
        Shows(screen, "Status/PlayerName/NameText  \"はなこ\"", "Status/PrefectureName  \"千葉県\"", "Character/CharacterName  \"チーバくん\"",
            "Character/CharacterInfo  \"ご当地キャラ　千葉県\"", "Character/CharacterImage  (03_12_01)", "Money/MoneyText  \"0\"", "Star/StarText  \"0\"",
            "SceneButtonCanvas/BattleButton  \"バトル\" (bt_battele_01) [button]");
        // In the regex the doubled backslashes match the literal backslash and n that the screen
        // dump prints for a newline.
        Assert.Matches("TVscreen  \"ランキング開催中\\\\n【期間】\\d+月\\d+日～\\d+月\\d+日 \" \\[button\\]", screen);
        // 着せ替えた姿: 各部位にメッシュ
        Assert.True(GameData.PlayerObjct.activeInHierarchy);
        // The check passes when at least one dressed part has a mesh assigned.
        Assert.Contains(GameData.PlayerMeshObject.GetComponentsInChildren<Anima2D.SpriteMeshInstance>(), p => p.spriteMesh != null);

        // チケットパネルは同じボタンで開閉
        Assert.Contains("TicketPanel/Text  \"北海道0\\n", Do(s, "click TicketButton") + s.Run("screen"));
        Assert.DoesNotContain("TicketPanel", Do(s, "click TicketButton") + s.Run("screen"));

        // スターが続く二つのフレームで変わっても、表示はあとの値に追いつく
        GameData.UserData.StarCount = 5;
        StubPlayer.Frame();
        GameData.UserData.StarCount = 7;
        StubPlayer.Run(0.1f);
        // Within 0.1 seconds the display shows 7 and does not stop at 5.
        Assert.Equal("7", Text("Star/StarText"));
    }

    [Fact]
    public void WithNoRunningPeriodTheTvTellsTheNextOne()
    {
        Directory.CreateDirectory(Path.Combine(dir, "server"));
        // Starting and stopping the server once creates its file with no running period before the
        // player launches.
        GameServer.Server.Start(Path.Combine(dir, "server"), noPeriod: true).Stop();
        using var s = NewPlayer();
        Assert.Matches("TVscreen  \"ランキング休止中です\\\\n次回は\\\\n\\d+月\\d+日～\\d+月\\d+日\"", s.Run("screen"));
        Assert.DoesNotContain("MessageBox", s.Run("screen"));
    }

    // 順位の帯: 1, 2, 3, 4-50, 51 以下 (サーバーの報酬表: コインと再戦チケット)
    [Theory]
    [InlineData(1, 10000, 5)]
    [InlineData(2, 5000, 3)]
    [InlineData(3, 3000, 2)]
    [InlineData(4, 1000, 1)]
    [InlineData(51, 300, 0)]
    public void AnEndedPeriodGrantsTheRankingRewardOfMyRankOnce(int rank, int coins, int tickets)
    {
        using (var s = ReturningWith(t =>
        {
            EndRunningPeriod(t);
            // Adds rank − 1 other entries for period 2, each with 10 + i points, and the assertion
            // below confirms the player then sits at the given rank. For example, rank 4 adds
            // entries worth 11, 12 and 13.
            for (int i = 1; i < rank; i++)
                t["Entries"].AsArray().Add(new JsonObject { ["UserId"] = 100 + i, ["Period"] = 2, ["Point"] = 10 + i, ["PrefecturesId"] = 1 });
        }))
        {
            Assert.Contains("\"ランキングのプレゼントを\\nゲットしました。\"", s.Run("screen"));
            Do(s, "click MessageBox(Clone)/OKButton", "wait 2");
            Assert.Equal(rank, GameData.EntryData.Rank);
            Assert.Equal((coins, tickets), (Money(), Ticket(47)));
            // RewardFlg marks the reward as taken.
            Assert.Equal(1, (int)Entry()["RewardFlg"]);
        }
        // The relaunch shows no message and the money is unchanged, so the reward is granted only
        // once.
        using (var again = Returning()) Assert.DoesNotContain("MessageBox", again.Run("screen"));
        Assert.Equal(coins, Money());
    }

    [Fact]
    public void ACharacterNoLongerOfferedLeadsBackToAreaSelect()
    {
        using var s = ReturningWith(t =>
        {
            // The character disappears from Characters but stays in the user's owned list, which
            // triggers the notice.
            t["Characters"].AsArray().Remove(t["Characters"].AsArray().First(c => (string)c["UniqId"] == "03_12_01"));
            t["Users"][0]["MyCharacterDataListStr"] = "03_12_01,03_08_01";
        });
        Assert.Contains("\"あなたのキャラクターは\\n使用出来なくなりました。\"", s.Run("screen"));
        Do(s, "click MessageBox(Clone)/OKButton", "wait 1");
        Assert.Equal("04_SelectArea", s.ActiveScene);
        // 選び直したキャラクター (茨城県のねば～る君) がサーバーに残る
        Do(s, "click Areas/Area2", "click CharacterNode(Clone)", "click DecisionButton", "click MessageBox(Clone)/YesButton", "wait 1");
        Assert.Equal("06_Home", s.ActiveScene);
        Assert.Equal((3, 8, 1), ((int)User()["RegionId"], (int)User()["PrefecturesId"], (int)User()["CharacterId"]));
        // もう持っているキャラクターを選び直しても、二つ目は加わらない
        Assert.Equal("03_12_01,03_08_01", (string)User()["MyCharacterDataListStr"]);
    }

    // ルーレットを回してタッチし、止まるまで待つ。出た賞品が所持金か再戦チケットに加わって保存されたか
    (string item, int amount) Spin(Session s, string panel)
    {
        // Counts are taken before the touch, so Granted can check the difference.
        int money = Money(), tickets = Ticket(47);
        // Twelve seconds is allowed for the roulette to stop.
        Do(s, "click " + panel + "/TouchButton", "wait 12");
        // The panel text must read exactly "コイン+N" or "再戦チケット+N" on one line and "ゲット！" on the
        // next.
        var m = Regex.Match(Text(panel + "/PanelText"), "^(コイン|再戦チケット)\\+(\\d+)\nゲット！$");
        Assert.True(m.Success, Text(panel + "/PanelText"));
        var prize = (m.Groups[1].Value, int.Parse(m.Groups[2].Value));
        Granted(prize, money, tickets, 1);
        return prize;
    }

    void Granted((string item, int amount) prize, int money, int tickets, int times)
    {
        Assert.Equal(money + (prize.item == "コイン" ? times * prize.amount : 0), Money());
        // Only the counter matching the prize grows, by times × amount. A times of 0 asserts that
        // nothing changed.
        Assert.Equal(tickets + (prize.item == "コイン" ? 0 : times * prize.amount), Ticket(47));
    }

    [Fact]
    public void TheLoginBonusSpinsSavesItsPrizeAndDoublesOnlyWhenTheAdIsWatched()
    {
        using var s = NewPlayer();
        // The ad button appears only after a spin.
        Assert.DoesNotContain("AdButton", s.Run("screen"));
        Do(s, "click LoginBonusButton");
        Assert.Contains("LoginBonusPanel/PanelText  \"ログインボーナス\\nタッチしてね!!\"", s.Run("screen"));
        var prize = Spin(s, "LoginBonusPanel");
        Assert.Equal(1, (int)User()["LoginFlg"]);
        Do(s, "click LoginBonusPanel/AdButton");
        Assert.Contains("MessageBox(Clone)/Message  \"２倍でゲットしました\"", s.Run("screen"));
        // A new player starts at zero coins and zero tickets, so watching the ad leaves twice the
        // prize amount.
        Granted(prize, 0, 0, 2);
        Do(s, "click MessageBox(Clone)/OKButton");
        Assert.DoesNotContain("LoginBonus", s.Run("screen"));

        // デバッグパネルでやり直し、広告を飛ばすと 1 倍のまま
        MaioManager.showed = false;
        Do(s, "click SecretButton", "click DebugPanel/LoginBonus", "wait 1", "click LoginBonusButton");
        prize = Spin(s, "LoginBonusPanel");
        int money = Money(), tickets = Ticket(47);
        // "ad skip" makes the next ad end early.
        Do(s, "ad skip", "click LoginBonusPanel/AdButton");
        Assert.Contains("MessageBox(Clone)/Message  \"最後まで見ないと\\n２倍にならないよ。\"", s.Run("screen"));
        Granted(prize, money, tickets, 0);
    }

    [Fact]
    public void TheVideoPresentGrantsItsPrizeOnlyWhenTheAdIsWatched()
    {
        using var s = NewPlayer();
        Do(s, "click LoginBonusButton");
        Spin(s, "LoginBonusPanel");
        Do(s, "click LoginBonusPanel/OKButton");

        // maio: 飛ばすと「最後まで見てね」
        Do(s, "ad skip", "click AdButton_Maio/AdButton");
        Assert.Contains("\"動画を見て\\nプレゼントをゲットしますか？\"", s.Run("screen"));
        Do(s, "click MessageBox(Clone)/YesButton");
        Assert.Contains("MessageBox(Clone)/Message  \"最後まで見てね\"", s.Run("screen"));
        Do(s, "click MessageBox(Clone)/OKButton");
        // After a skipped ad, this ad button is gone from home.
        Assert.DoesNotContain("AdButton_Maio", s.Run("screen"));

        // Unity Ads: 最後まで見るとルーレット
        Do(s, "ad finish", "click AdButton_UnityAds/AdButton", "click MessageBox(Clone)/YesButton");
        Assert.Contains("RewardsPanel/PanelText  \"タッチしてね!\"", s.Run("screen"));
        Spin(s, "RewardsPanel");
        Do(s, "click RewardsPanel/OKButton");
        Assert.DoesNotContain("RewardsPanel", s.Run("screen"));
    }

    [Fact]
    public void ShareSendsTheTextAndTheUrl()
    {
        using var s = NewPlayer();
        Assert.Contains("[SocialConnector] Share: おすすめアプリ！ https://share.example/app", Do(s, "click ShareButton"));
    }

    [Fact]
    public void TheSecretButtonOpensTheDebugPanelWhoseButtonsReachTheServer()
    {
        using var s = NewPlayer();
        Assert.DoesNotContain("DebugPanel", s.Run("screen"));
        Do(s, "click SecretButton");
        // ChangeRankUp is clicked twice on purpose, as the level sum below counts it.
        foreach (var b in new[] { "Money", "Star", "Ticket", "RankUp", "ChangeRankUp", "ChangeRankUp", "RankDown", "Jewel", "Invincible" })
            Do(s, "click DebugPanel/" + b);
        Do(s, "click DebugPanel/Close");
        var screen = s.Run("screen");
        Assert.DoesNotContain("DebugPanel", screen);
        Shows(screen, "LevelFrame/Level  \"四段\"", "Money/MoneyText  \"11,000\"");
        Assert.True(GameData.invincibleMode);
        // 1 段から +1 +1 +1 -1、所持金 +10000 +1000、スター +100、チケット各 +1、今回の出場データにも
        var (user, entry) = (User(), Entry());
        Assert.Equal((11000, 100, 3, 3, 1), ((int)user["Money"], (int)user["StarCount"], (int)user["UserLevel"], (int)entry["UserLevel"], Ticket(47)));

        Do(s, "click SecretButton", "click DebugPanel/GetAll", "wait 1");
        var owned = ((string)User()["MyCharacterDataListStr"]).Split(',');
        // GetAll leaves every character in the server table in the owned list.
        Assert.All(Tables()["Characters"].AsArray(), c => Assert.Contains((string)c["UniqId"], owned));

        Do(s, "click DebugPanel/AreaSelect", "wait 1");
        Assert.Equal("04_SelectArea", s.ActiveScene);
        Assert.DoesNotContain("DebugPanel", s.Run("screen"));

        // ナビでホームへ戻り、セーブデータを消してタイトルへ
        Do(s, "click SceneButtonCanvas/HomeButton", "wait 1", "click SecretButton", "click DebugPanel/Home", "wait 1");
        Assert.Equal("06_Home", s.ActiveScene);
        Do(s, "click DebugPanel/ClearSaveData");
        // ClearSaveData deletes the stored UserId from PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey("UserId"));
        Do(s, "click DebugPanel/Title", "wait 2");
        Assert.Equal("03_Title", s.ActiveScene);
    }

    [Fact]
    public void TheMoneyCounterStepsByTheGapAndSavesTheTarget()
    {
        using var s = NewPlayer();
        // Sets the target money, then records the counter text after each of the given number of
        // frames.
        List<string> Count(int money, int frames)
        {
            GameData.UserData.Money = money;
            return Enumerable.Range(0, frames).Select(_ => { StubPlayer.Frame(); return Text("Money/MoneyText"); }).ToList();
        }
        // 0 → 11000: 差が 10000 を超える間は 1000、1000 を超える間は 100、100 を超える間は 50、あとは 10
        var up = Count(11000, 130);
        Assert.Equal(new[] { "1,000", "1,100", "1,200" }, up.Take(3));
        Assert.Equal(new[] { "9,900", "10,000", "10,050" }, up.Skip(89).Take(3));
        Assert.Equal(new[] { "10,850", "10,900", "10,910" }, up.Skip(107).Take(3));
        Assert.All(up.Skip(118), t => Assert.Equal("11,000", t));
        s.Run("wait 0.1");
        // The target, not the shown value, is what gets saved.
        Assert.Equal(11000, Money());

        // 下がるときは 100 ずつ (差が 10000 を超えると 1000)、最後はぴったり止まる
        Assert.Equal(new[] { "10,900", "10,800", "10,750", "10,750" }, Count(10750, 4));
        // A gap of 10750 is above 10000, so the first step down is 1000.
        Assert.Equal("9,750", Count(0, 1)[0]);
    }
}
