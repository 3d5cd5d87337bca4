// DBAccessManager against the GameServer stand-in, started in-process on a free loopback port.
using System.Collections;
using GameServer;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests;

public class ServerFixture : IDisposable
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "hs-server-" + Guid.NewGuid().ToString("N"));
    public readonly Server Server;
    public ServerFixture() : this(false) { }
    protected ServerFixture(bool noPeriod) { Server = Server.Start(Dir, 0, noPeriod); }
    public void Dispose() { Server.Stop(); Directory.Delete(Dir, true); }
}

public class NoPeriodFixture : ServerFixture { public NoPeriodFixture() : base(true) { } }

public abstract class DbTestBase
{
    protected readonly ServerFixture fixture;
    protected readonly DBAccessManager db;

    protected DbTestBase(ServerFixture fixture)
    {
        this.fixture = fixture;
        StubPlayer.Reset();
        StubPlayer.DataPath = fixture.Dir;
        Host.Prefabs.Register();
        db = new GameObject("DBAccessManager").AddComponent<DBAccessManager>();
        Url(fixture.Server.Url);
        GameData.UserData = new UserData();
        GameData.EntryData = new EntryData();
        GameData.PointIncrement = 0;
    }

    // ホストと同じく、インスペクターの serverUrl に入れる
    protected void Url(string url) => Host.Make.Set(db, "serverUrl", url);

    // 呼び出し側と同じく StartCoroutine で待ち、フレームを回す
    protected void Run(IEnumerator call)
    {
        var done = false;
        db.StartCoroutine(Wait(call, () => done = true));
        for (var i = 0; i < 300 && !done; i++) StubPlayer.Frame();
        Assert.True(done, "coroutine did not finish");
    }

    IEnumerator Wait(IEnumerator call, Action end)
    {
        yield return db.StartCoroutine(call);
        end();
    }

    protected int Register(string name, int region, int prefecture, int character)
    {
        GameData.UserData = new UserData { UserName = name, RegionId = region, PrefecturesId = prefecture, CharacterId = character };
        Run(db.InsertNewUser(name, region, prefecture, character));
        Assert.False(db.ErrFlg);
        return GameData.UserData.UserId;
    }

    // 今回・前回・次回の開催回
    protected void Periods() { Run(db.GetCurrentPeriodData()); Run(db.GetPrevPeriodData()); Run(db.GetNextPeriodData()); }

    // ホーム画面と同じ順に開催回と出場データを取る
    protected void Enter()
    {
        Run(db.GetCurrentPeriodData());
        Run(db.InsertEntryData());
        Run(db.GetEntryData());
    }
}

public class ServerTests : DbTestBase, IClassFixture<ServerFixture>
{
    public ServerTests(ServerFixture fixture) : base(fixture) { }

    [Fact]
    public void Registration_RoundTripsUserCharactersAndItems()
    {
        var id = Register("たろう", 4, 22, 1);
        Assert.True(id > 0);
        Assert.Equal(id, SaveData.GetInt("UserId", 0));
        Run(db.GetCharacterData("04_22_01"));
        Assert.Equal("04_22_01", GameData.UserData.MyCharacterData.UniqId);
        Run(db.GetCharacterData("01_01_09")); // 配信されていないキャラクター
        Assert.False(db.ErrFlg);
        Assert.Null(GameData.UserData.MyCharacterData);

        Run(db.GetUserData(id));
        GameData.UserData.MyCharacterDataList.Add(GameData.UserData.GetCharacterUniqId());
        Run(db.InsertMyCharacterData());
        GameData.UserData.MyItemData.PossessionItemList_Tops.Add(2);
        GameData.UserData.MyItemData.PossessionItemList_Face_Acc.Add(0);
        Run(db.InsertMyItemData());
        GameData.UserData.Money = 1234;
        GameData.UserData.UserLevel = 3;
        Run(db.UpdateUserData());
        Assert.False(db.ErrFlg);

        // 端末側を消してサーバーから読み直す
        GameData.UserData = new UserData();
        Run(db.GetUserData(id));
        Assert.Equal("たろう", GameData.UserData.UserName);
        Assert.Equal((4, 22, 1), (GameData.UserData.RegionId, GameData.UserData.PrefecturesId, GameData.UserData.CharacterId));
        Assert.Equal((1234, 3), (GameData.UserData.Money, GameData.UserData.UserLevel));
        Assert.Equal(new List<string> { "04_22_01" }, GameData.UserData.MyCharacterDataList);

        GameData.UserData.MyCharacterDataList.Clear();
        Run(db.GetMyCharacterData());
        Assert.Equal(new List<string> { "04_22_01" }, GameData.UserData.MyCharacterDataList);

        Run(db.GetMyItemData());
        var items = GameData.UserData.MyItemData;
        Assert.Equal(new List<int> { 2 }, items.PossessionItemList_Tops);
        Assert.Equal(new List<int> { 0 }, items.PossessionItemList_Face_Acc);
        Assert.Equal(48, items.PossessionItemList_Ticket.Count);

        items.PossessionItemList_Ticket[47] += 2;
        items.PossessionItemList_Ticket[21] += 5;
        Run(db.UpdateMyItemData());
        GameData.UserData.MyItemData = new ItemData();
        Run(db.GetMyItemData());
        Assert.Equal(2, GameData.UserData.MyItemData.PossessionItemList_Ticket[47]);
        Assert.Equal(5, GameData.UserData.MyItemData.PossessionItemList_Ticket[21]);
    }

    [Fact]
    public void Periods_OneEndedOneRunningOneNext()
    {
        Periods();
        Assert.Equal(1, GameData.CurrentPeriodData.Enable);
        Assert.Equal(GameData.CurrentPeriodData.Period - 1, GameData.PrevPeriodData.Period);
        Assert.Equal(GameData.CurrentPeriodData.Period + 1, GameData.NextPeriodData.Period);
        var from = DateTime.Parse(GameData.CurrentPeriodData.PeriodFrom);
        var to = DateTime.Parse(GameData.CurrentPeriodData.PeriodTo);
        Assert.InRange(DateTime.Now, from, to);
        Assert.True(DateTime.Parse(GameData.PrevPeriodData.PeriodTo) < from);
    }

    [Fact]
    public void Entry_RankingAndMyRank()
    {
        var a = Register("あいこ", 8, 43, 1);
        Enter();
        Assert.Equal(GameData.CurrentPeriodData.Period, GameData.EntryData.Period);
        Assert.Equal(a, GameData.EntryData.UserId);
        GameData.EntryData.Point += 300;
        GameData.EntryData.Win += 2;
        Run(db.UpdateEntryData(GameData.CurrentPeriodData.Period));

        var b = Register("べにお", 8, 43, 1);
        Enter();
        GameData.EntryData.Point += 500;
        Run(db.UpdateEntryData(GameData.CurrentPeriodData.Period));
        Run(db.GetMyRank());
        var bRank = GameData.EntryData.Rank;

        var c = Register("ちよ", 3, 12, 1);
        Enter();
        GameData.EntryData.Point += 400;
        Run(db.UpdateEntryData(GameData.CurrentPeriodData.Period));

        Run(db.GetRanking());
        var ranking = GameData.EntryDataList;
        Assert.Equal(ranking.OrderByDescending(e => e.Point).Select(e => e.UserId), ranking.Select(e => e.UserId));
        Assert.True(ranking.Zip(ranking.Skip(1)).All(p => p.First.Rank <= p.Second.Rank));
        Assert.Equal(new[] { b, c, a }, ranking.Select(e => e.UserId));
        Assert.Equal(new[] { 1, 2, 3 }, ranking.Select(e => e.Rank));
        Assert.Equal(1, bRank);
        Run(db.GetMyRank());
        Assert.Equal(ranking.Find(e => e.UserId == c).Rank, GameData.EntryData.Rank);

        // 県内ランキング: 43 のユーザーのみ、b が a より上
        GameData.UserData.PrefecturesId = 43;
        GameData.UserData.UserId = a;
        Run(db.GetRanking_PrefecturesId());
        Assert.All(GameData.EntryDataList, e => Assert.Equal(43, e.PrefecturesId));
        Assert.True(GameData.EntryDataList.FindIndex(e => e.UserId == b) < GameData.EntryDataList.FindIndex(e => e.UserId == a));
        Run(db.GetEntryData());
        Assert.Equal((300, 2), (GameData.EntryData.Point, GameData.EntryData.Win));
        Run(db.GetMyRank_PrefecturesId());
        Assert.Equal(GameData.EntryDataList.Find(e => e.UserId == a).Rank, GameData.EntryData.Rank);
    }

    [Fact]
    public void PrefectureRecord_AddsThePointIncrement()
    {
        Register("ひこ", 5, 25, 1);
        GameData.PointIncrement = 70;
        Run(db.UpdatePrefecturesRecordData());
        Run(db.UpdatePrefecturesRecordData());
        Run(db.GetPrefecturesRecordData());
        Assert.Equal((25, 140), (GameData.PrefecturesRecordData.PrefecturesId, GameData.PrefecturesRecordData.Point));
        Run(db.GetPrefecturesRanking());
        var row = GameData.PrefecturesRecordDataList.Find(r => r.PrefecturesId == 25);
        Assert.Equal(140, row.Point);
        GameData.PrefecturesRecordData.Rank = 0;
        Run(db.GetMyPrefecturesRank());
        Assert.Equal(row.Rank, GameData.PrefecturesRecordData.Rank);
        Assert.True(row.Rank >= 1);
    }

    [Fact]
    public void Opponents_AreOthersAndNearTheLevelForRankBattles()
    {
        var id = Register("よしお", 7, 38, 1);
        for (var i = 0; i < 10; i++)
        {
            Run(db.GetRandomPare());
            Assert.NotEqual(id, GameData.EntryData_Enemy.UserId);
            Assert.False(string.IsNullOrEmpty(GameData.EntryData_Enemy.UserName));
            Assert.InRange(GameData.EntryData_Enemy.PrefecturesId, 1, 47);
        }
        GameData.UserData.UserLevel = 16;
        for (var i = 0; i < 10; i++)
        {
            Run(db.GetRandomPare_Limit());
            Assert.InRange(GameData.EntryData_Enemy.UserLevel, 14, 18);
        }
    }

    [Fact]
    public void DirtyWords_AreTheLastValue()
    {
        var call = db.GetDirtyWord();
        Run(call);
        var words = Assert.IsType<List<DirtyWordData>>(call.Current);
        Assert.NotEmpty(words);
    }

    [Fact]
    public void LoginFlag_ClearsOnANewDay()
    {
        var dir = Path.Combine(Path.GetTempPath(), "hs-login-" + Guid.NewGuid().ToString("N"));
        var server = Server.Start(dir);
        Url(server.Url);
        var id = Register("きのう", 4, 21, 1);
        GameData.UserData.LoginFlg = 1;
        Run(db.UpdateLoginFlg());
        Run(db.UpdateLoginDate());
        Run(db.GetUserData(id));
        Assert.Equal(1, GameData.UserData.LoginFlg);
        server.Stop();

        // 最終ログインを昨日にして、同じデータで起動し直す
        HostTest.Edit(Path.Combine(dir, "server.json"), t => t["Users"][0]["LastLoginDate"] = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"));
        server = Server.Start(dir);
        Url(server.Url);
        Run(db.UpdateLoginDate());
        Run(db.GetUserData(id));
        Assert.Equal(0, GameData.UserData.LoginFlg);
        Assert.Equal("きのう", GameData.UserData.UserName);
        server.Stop();
        Directory.Delete(dir, true);
    }

    [Fact]
    public void StoppedServer_SetsErrFlgAndShowsAMessageBox()
    {
        var dir = Path.Combine(Path.GetTempPath(), "hs-stopped-" + Guid.NewGuid().ToString("N"));
        var server = Server.Start(dir);
        server.Stop();
        Url(server.Url);
        Run(db.GetAppInfoData());
        Assert.True(db.ErrFlg);
        var box = Object.FindObjectOfType<MessageBoxManager>();
        Assert.NotNull(box);
        Assert.Contains("通信エラー", box.transform.Find("Message").GetComponent<TextMeshProUGUI>().text);

        // 次の呼び出しが成功すれば ErrFlg は下りる
        Url(fixture.Server.Url);
        Run(db.GetAppInfoData());
        Assert.False(db.ErrFlg);
        Run(db.GetUserData(99999)); // 存在しないユーザーもエラー
        Assert.True(db.ErrFlg);
        Directory.Delete(dir, true);
    }
}

public class NoPeriodServerTests : DbTestBase, IClassFixture<NoPeriodFixture>
{
    public NoPeriodServerTests(NoPeriodFixture fixture) : base(fixture) { }

    [Fact]
    public void Periods_NoneRunning()
    {
        Periods();
        Assert.Equal(0, GameData.CurrentPeriodData.Enable);
        Assert.Equal(GameData.PrevPeriodData.Period, GameData.CurrentPeriodData.Period);
        Assert.Equal(GameData.CurrentPeriodData.Period + 1, GameData.NextPeriodData.Period);
        Assert.True(DateTime.Parse(GameData.NextPeriodData.PeriodFrom) > DateTime.Now);
    }

    [Fact]
    public void Entry_IsPeriodZeroAndNotInserted()
    {
        Register("まつ", 4, 22, 2);
        Enter();
        Assert.False(db.ErrFlg);
        Assert.Equal(0, GameData.EntryData.Period);
        Run(db.GetRanking());
        Assert.Empty(GameData.EntryDataList);
    }
}
