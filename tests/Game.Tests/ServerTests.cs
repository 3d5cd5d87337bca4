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
    public ServerFixture() { Server = Server.Start(Dir); }
    public void Dispose() { Server.Stop(); Directory.Delete(Dir, true); }
}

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
    public void DirtyWords_AreTheLastValue()
    {
        var call = db.GetDirtyWord();
        Run(call);
        var words = Assert.IsType<List<DirtyWordData>>(call.Current);
        Assert.NotEmpty(words);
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
