// Stand-in for the game's server: answers each DBAccessManager call from tables kept in memory and saved to <data>/server.json.
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Web;

namespace GameServer;

public class AppInfo { public int maintenance; public string os = "", appVersion = "", maintenanceInfo = ""; }
public class PeriodRow { public int Period, Enable; public string PeriodFrom, PeriodTo; }
public class CharacterRow { public string UniqId = "", CharacterName = ""; public int RegionId, PrefecturesId, CharacterId; }
public class ItemRow { public int ItemId, Price, PaymentType, Priority; public string ItemType = ""; }
public class RewardRow { public int ItemId, Amount; public string ItemType = ""; }
public class RankingRewardRow { public int Id, Rank, Amount; public string ItemType = ""; }
public class WordRow { public string Keyword = ""; }
public class PrefectureRow { public int Period, PrefecturesId, Rank, Point; public string PrefecturesName = ""; }

public class UserRow
{
    public int UserId, RegionId, PrefecturesId, CharacterId, WinCount, LoseCount, Point, Money, StarCount, LoginFlg;
    public int UserLevel = 1;
    public string UserName = "", MyCharacterDataListStr = "", LastLoginDate = "";
}

public class MyItemRow
{
    public int UserId;
    public string PossessionItemListStr_Tops = "", PossessionItemListStr_Face_Acc = "", PossessionItemListStr_Hair_Acc = "",
        PossessionItemListStr_Hair_Front = "", PossessionItemListStr_Hair_Back = "", PossessionItemListStr_Eye = "",
        PossessionItemListStr_Mouth = "", PossessionItemListStr_Bottoms = "", PossessionItemListStr_Shoes = "",
        PossessionItemListStr_Socks = "", PossessionItemListStr_Ticket = "";
}

public class EntryRow
{
    public string UserName = "", HairColorStr = "0/1/1", SkinColorStr = "1/1/1";
    public int UserLevel, RegionId, PrefecturesId, CharacterId, Period, UserId, Point, Win, Lose, BattleType, RewardFlg, Rank;
    public int Hair_Front = 1, Hair_Back = 1, Eye = 1, Mouth = 1, Hair_Acc, Face_Acc, Tops = 1, Bottoms = 1, Socks = 1, Shoes = 1;
    public EntryRow With(int rank) { var e = (EntryRow)MemberwiseClone(); e.Rank = rank; return e; }
}

public class Tables
{
    public int PeriodDays = 7;
    public AppInfo AppInfo = new();
    public List<PeriodRow> Periods = new();
    public List<CharacterRow> Characters = new();
    public List<ItemRow> Items = new();
    public List<RewardRow> RewardsItems = new();
    public List<RankingRewardRow> RankingItems = new();
    public List<WordRow> DirtyWords = new();
    public List<EntryRow> Entries = new();   // Period 0: practice opponents
    public List<UserRow> Users = new();
    public List<MyItemRow> MyItems = new();
    public List<PrefectureRow> PrefecturesRecords = new();
}

public sealed class Server
{
    static readonly JsonSerializerOptions Opts = new() { IncludeFields = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonSerializerOptions FileOpts = new(Opts) { WriteIndented = true };
    const string DateFormat = "yyyy-MM-dd HH:mm:ss";
    readonly HttpListener listener = new();
    readonly string file;
    readonly Tables t;
    public string Url { get; }

    /// <summary>Starts on 127.0.0.1 (port 0: a free one). A new data folder is seeded from seed.json; noPeriod seeds no running period.</summary>
    public static Server Start(string dataDir, int port = 0, bool noPeriod = false) => new Server(dataDir, port, noPeriod);

    Server(string dataDir, int port, bool noPeriod)
    {
        Directory.CreateDirectory(dataDir);
        file = Path.Combine(dataDir, "server.json");
        if (File.Exists(file))
            t = JsonSerializer.Deserialize<Tables>(File.ReadAllText(file), Opts);
        else
        {
            t = JsonSerializer.Deserialize<Tables>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), Opts);
            // 今日を中心に開催回を作る: 終了・開催中・次回 (noPeriod: 昨日終了した回と明日からの回)
            var today = DateTime.Today;
            var days = t.PeriodDays;
            var starts = noPeriod ? new[] { today.AddDays(-days), today.AddDays(1) }
                                  : new[] { today.AddDays(-3 - days), today.AddDays(-3), today.AddDays(days - 3) };
            t.Periods = starts.Select((s, i) => new PeriodRow { Period = i + 1, PeriodFrom = Fmt(s), PeriodTo = Fmt(s.AddDays(days).AddSeconds(-1)) }).ToList();
            Save();
        }
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Url = $"http://127.0.0.1:{port}";
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        new Thread(Loop) { IsBackground = true }.Start();
    }

    public void Stop() => listener.Close();

    public static void Main(string[] args)
    {
        string Arg(string name, string def) { var i = Array.IndexOf(args, name); return i >= 0 && i + 1 < args.Length ? args[i + 1] : def; }
        var server = Start(Arg("--data", "server-data"), int.Parse(Arg("--port", "0")), args.Contains("--no-period"));
        Console.WriteLine("GameServer listening on " + server.Url);
        Thread.Sleep(Timeout.Infinite);
    }

    void Loop()
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = listener.GetContext(); } catch { return; }
            var code = 200;
            string body;
            try
            {
                using var reader = new StreamReader(c.Request.InputStream, Encoding.UTF8);
                body = Answer(c.Request.Url.AbsolutePath.Trim('/'), HttpUtility.ParseQueryString(reader.ReadToEnd()));
                if (body == null) { code = 404; body = "unknown call"; }
            }
            catch (KeyNotFoundException e) { code = 404; body = e.Message; }
            catch (Exception e) { code = 500; body = e.Message; }
            if (code != 200) Console.Error.WriteLine($"GameServer {c.Request.Url.AbsolutePath} -> {code} {body}");
            try
            {
                c.Response.StatusCode = code;
                c.Response.ContentType = "application/json; charset=utf-8";
                c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                c.Response.Close();
            }
            catch (Exception e) { Console.Error.WriteLine("GameServer: " + e.Message); }
        }
    }

    static string Fmt(DateTime d) => d.ToString(DateFormat, CultureInfo.InvariantCulture);
    static DateTime Date(string s) => DateTime.ParseExact(s, DateFormat, CultureInfo.InvariantCulture);
    static string Json(object o) => JsonSerializer.Serialize(o, Opts);
    void Save() => File.WriteAllText(file, JsonSerializer.Serialize(t, FileOpts));

    // フォームの値を同名のフィールドへ書き込む
    static void Fill(object row, NameValueCollection form)
    {
        foreach (var f in row.GetType().GetFields())
            if (form[f.Name] is string s) f.SetValue(row, f.FieldType == typeof(int) ? int.Parse(s) : s);
    }

    // ポイント順に並べて順位を付ける (同点は同順位)
    static List<EntryRow> Ranked(IEnumerable<EntryRow> entries)
    {
        var list = entries.ToList();
        return list.OrderByDescending(e => e.Point).Select(e => e.With(1 + list.Count(o => o.Point > e.Point))).ToList();
    }

    static int RankOf<T>(IEnumerable<T> rows, T mine, Func<T, int> point) => mine == null ? 0 : 1 + rows.Count(r => point(r) > point(mine));

    string Answer(string call, NameValueCollection f)
    {
        int I(string key) => int.Parse(f[key] ?? "0");
        var now = DateTime.Now;
        var running = t.Periods.FirstOrDefault(p => Date(p.PeriodFrom) <= now && now <= Date(p.PeriodTo));
        var last = t.Periods.Where(p => Date(p.PeriodFrom) <= now).MaxBy(p => p.Period);
        // ランキング対象: 開催中の回、なければ最後の回 (0: まだ無い)
        var rankPeriod = last?.Period ?? 0;
        var found = t.Users.Find(u => u.UserId == I("UserId"));
        UserRow User() => found ?? throw new KeyNotFoundException("no user " + f["UserId"]);
        var periodEntries = t.Entries.Where(e => rankPeriod > 0 && e.Period == rankPeriod).ToList();
        var myEntry = periodEntries.Find(e => e.UserId == I("UserId"));
        var prefEntries = periodEntries.Where(e => e.PrefecturesId == (myEntry?.PrefecturesId ?? I("PrefecturesId"))).ToList();
        var records = t.PrefecturesRecords.Where(r => rankPeriod > 0 && r.Period == rankPeriod).ToList();
        var myRecord = records.Find(r => r.PrefecturesId == I("PrefecturesId"));

        string answer;
        switch (call)
        {
            case "GetAppInfoData": return Json(t.AppInfo);
            case "GetCurrentPeriodData":
                var cur = running ?? last;
                return Json(new PeriodRow { Period = cur?.Period ?? 0, Enable = running != null ? 1 : 0, PeriodFrom = cur?.PeriodFrom, PeriodTo = cur?.PeriodTo });
            case "GetPrevPeriodData": return Json(t.Periods.Where(p => Date(p.PeriodTo) < now).MaxBy(p => p.Period) ?? new PeriodRow());
            case "GetNextPeriodData":
                return Json(t.Periods.Where(p => Date(p.PeriodFrom) > now).MinBy(p => p.Period) ?? new PeriodRow { Period = t.Periods.Select(p => p.Period).DefaultIfEmpty().Max() + 1 });

            case "InsertNewUser":
                var user = new UserRow { UserId = t.Users.Select(u => u.UserId).DefaultIfEmpty().Max() + 1, LastLoginDate = Fmt(now) };
                Fill(user, f);
                t.Users.Add(user);
                answer = Json(new { user.UserId });
                break;
            case "GetUserData": return Json(User());
            case "UpdateUserData": Fill(User(), f); answer = ""; break;
            case "UpdateLoginFlg": User().LoginFlg = I("LoginFlg"); answer = ""; break;
            case "UpdateLoginDate":
                // 日付が変わっていたらログインボーナスを受け取れるようにする
                if (Date(User().LastLoginDate).Date != now.Date) User().LoginFlg = 0;
                User().LastLoginDate = Fmt(now);
                answer = "";
                break;
            case "GetMyCharacterData": return Json(new { User().MyCharacterDataListStr });
            case "InsertMyCharacterData":
            case "UpdateMyCharacterData": Fill(User(), f); answer = ""; break;

            case "GetCharacterData":
                var chara = t.Characters.Find(c => c.UniqId == f["UniqId"]);
                return chara == null ? "" : Json(chara);
            case "GetCharacterData_All": return Json(t.Characters.Where(c => I("RegionId") == 0 || c.RegionId == I("RegionId")).OrderBy(c => c.UniqId));
            case "GetCharacterData_PrefecturesId": return Json(t.Characters.Where(c => c.PrefecturesId == I("PrefecturesId")).OrderBy(c => c.UniqId));

            case "GetItemData": return Json(t.Items.OrderBy(i => i.Priority).ThenBy(i => i.ItemId));
            case "GetMyItemData": return Json(t.MyItems.Find(m => m.UserId == User().UserId) ?? new MyItemRow { UserId = User().UserId });
            case "InsertMyItemData":
            case "UpdateMyItemData":
                var mine = t.MyItems.Find(m => m.UserId == User().UserId);
                if (mine == null) t.MyItems.Add(mine = new MyItemRow());
                Fill(mine, f);
                answer = "";
                break;

            case "InsertEntryData":
                // 開催中の回に未出場なら出場データを作る (戦績は0から)
                if (running != null && !t.Entries.Exists(e => e.UserId == User().UserId && e.Period == running.Period))
                {
                    var entry = new EntryRow();
                    Fill(entry, f);
                    entry.Period = running.Period;
                    entry.Point = entry.Win = entry.Lose = entry.RewardFlg = 0;
                    t.Entries.Add(entry);
                }
                answer = "";
                break;
            case "GetEntryData": return myEntry == null ? "{}" : Json(myEntry.With(RankOf(periodEntries, myEntry, e => e.Point)));
            case "UpdateEntryData":
                // 指定の回の出場データを更新 (なければ作る)
                if (I("Period") > 0)
                {
                    var target = t.Entries.Find(e => e.UserId == User().UserId && e.Period == I("Period"));
                    if (target == null) t.Entries.Add(target = new EntryRow());
                    Fill(target, f);
                }
                answer = "";
                break;
            case "GetRandomPare":
            case "GetRandomPare_Limit":
                var candidates = t.Entries.Where(e => e.UserId != I("UserId") && (e.Period == 0 || e.Period == rankPeriod)).ToList();
                if (call == "GetRandomPare_Limit" && candidates.Count > 0)
                {
                    // 順位戦: 実力の近い相手 (2段以内、いなければ最も近い段)
                    var gap = Math.Max(2, candidates.Min(e => Math.Abs(e.UserLevel - I("UserLevel"))));
                    candidates = candidates.FindAll(e => Math.Abs(e.UserLevel - I("UserLevel")) <= gap);
                }
                if (candidates.Count == 0) throw new KeyNotFoundException("no opponent");
                return Json(candidates[Random.Shared.Next(candidates.Count)]);

            case "GetRanking": return Json(Ranked(periodEntries));
            case "GetRanking_PrefecturesId": return Json(Ranked(prefEntries));
            case "GetMyRank": return Json(new { Rank = RankOf(periodEntries, myEntry, e => e.Point) });
            case "GetMyRank_PrefecturesId": return Json(new { Rank = RankOf(prefEntries, myEntry, e => e.Point) });
            case "GetPrefecturesRanking":
                return Json(records.OrderByDescending(r => r.Point).Select(r => new PrefectureRow { Period = r.Period, PrefecturesId = r.PrefecturesId, PrefecturesName = r.PrefecturesName, Point = r.Point, Rank = RankOf(records, r, x => x.Point) }));
            case "GetPrefecturesRecordData":
                return Json(new PrefectureRow { Period = rankPeriod, PrefecturesId = I("PrefecturesId"), Point = myRecord?.Point ?? 0, Rank = RankOf(records, myRecord, r => r.Point) });
            case "GetMyPrefecturesRank": return Json(new { Rank = RankOf(records, myRecord, r => r.Point) });
            case "UpdatePrefecturesRecordData":
                // 開催中の回の自県にポイントを加える
                if (running != null)
                {
                    var record = t.PrefecturesRecords.Find(r => r.Period == running.Period && r.PrefecturesId == I("PrefecturesId"));
                    if (record == null) t.PrefecturesRecords.Add(record = new PrefectureRow { Period = running.Period, PrefecturesId = I("PrefecturesId") });
                    record.Point += I("Point");
                }
                answer = "";
                break;

            case "GetRewardsItemData": return Json(t.RewardsItems);
            case "GetRankingItemData": return Json(t.RankingItems);
            case "GetDirtyWord": return Json(t.DirtyWords);
            default: return null;
        }
        Save();
        return answer;
    }
}
