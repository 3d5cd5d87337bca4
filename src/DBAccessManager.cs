/*
 * Talks to the game server: each public coroutine builds a form, sends it through Post to
 * serverUrl plus the call name, and on success writes the response into the static GameData
 * fields, either replacing an object or overwriting the existing one in place. Most requests read
 * the user id, prefecture and other values from GameData, so GameData.UserData must be loaded (by
 * GetUserData or InsertNewUser) before user-scoped calls run. Post clears ErrFlg at the start of
 * each call and sets it on failure, so callers check it right after yielding each call. Item and
 * character lists travel as comma-joined strings and are converted here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// サーバー(DB)との通信。各処理はコルーチンで、失敗するとErrFlgを立ててメッセージを出す。
/// リスト型の項目はカンマ区切りの文字列(...Str)でやり取りする。
/// </summary>
public class DBAccessManager : SingletonMonoBehaviour<DBAccessManager>
{
    // チケットの枠数 (0～46:各都道府県 47:再戦チケット)
    private const int TICKET_NUM = 48;

    /// <summary>
    /// Base address set in the Inspector; each call posts to this plus "/" and the call name, so a
    /// trailing slash here would produce a double slash.
    /// </summary>
    [SerializeField] private string serverUrl;

    // 直前の通信でエラーが起きたか
    public bool ErrFlg { get; private set; }

    //==================== アプリ・開催回 ====================

    public IEnumerator GetAppInfoData()
    {
        yield return Post("GetAppInfoData", new WWWForm(), text => GameData.AppInfoData = JsonUtility.FromJson<AppInfoData>(text));
    }

    public IEnumerator GetCurrentPeriodData()
    {
        // Each of the three period calls replaces its GameData object wholesale, so references
        // held elsewhere keep pointing at the old data.
        yield return Post("GetCurrentPeriodData", new WWWForm(), text => GameData.CurrentPeriodData = JsonUtility.FromJson<PeriodData>(text));
    }

    public IEnumerator GetPrevPeriodData()
    {
        yield return Post("GetPrevPeriodData", new WWWForm(), text => GameData.PrevPeriodData = JsonUtility.FromJson<PeriodData>(text));
    }

    public IEnumerator GetNextPeriodData()
    {
        yield return Post("GetNextPeriodData", new WWWForm(), text => GameData.NextPeriodData = JsonUtility.FromJson<PeriodData>(text));
    }

    //==================== ユーザー ====================

    // ログイン日時の更新(日付が変わっていればサーバー側でLoginFlgが0に戻る)
    public IEnumerator UpdateLoginDate()
    {
        // The response is ignored; only ErrFlg tells the caller whether the update went through.
        yield return Post("UpdateLoginDate", UserForm(), null);
    }

    public IEnumerator GetUserData(int userId)
    {
        var form = new WWWForm();
        form.AddField("UserId", userId);
        yield return Post("GetUserData", form, text =>
        {
            // FromJsonOverwrite keeps the same UserData instance, so fields missing from the
            // response keep their current values.
            JsonUtility.FromJsonOverwrite(text, GameData.UserData);
            // Splits the server's comma string into the list; a null or empty string gives an
            // empty list rather than one empty entry.
            GameData.UserData.MyCharacterDataList = ToStringList(GameData.UserData.MyCharacterDataListStr);
        });
    }

    // 新規登録。発行されたUserIdは端末にも保存する
    public IEnumerator InsertNewUser(string userName, int regionId, int prefecturesId, int characterId)
    {
        var form = new WWWForm();
        form.AddField("UserName", userName);
        form.AddField("RegionId", regionId);
        form.AddField("PrefecturesId", prefecturesId);
        form.AddField("CharacterId", characterId);
        yield return Post("InsertNewUser", form, text =>
        {
            JsonUtility.FromJsonOverwrite(text, GameData.UserData);
            // Stores the issued id under the key "UserId" and flushes PlayerPrefs at once instead
            // of waiting for the app to quit.
            SaveData.SetInt("UserId", GameData.UserData.UserId);
            SaveData.Save();
        });
    }

    public IEnumerator UpdateUserData()
    {
        var user = GameData.UserData;
        // Sends only the fields listed here; LoginFlg, the character list and items go through
        // their own calls.
        var form = UserForm();
        form.AddField("UserName", user.UserName);
        form.AddField("RegionId", user.RegionId);
        form.AddField("PrefecturesId", user.PrefecturesId);
        form.AddField("CharacterId", user.CharacterId);
        form.AddField("UserLevel", user.UserLevel);
        form.AddField("WinCount", user.WinCount);
        form.AddField("LoseCount", user.LoseCount);
        form.AddField("Point", user.Point);
        form.AddField("Money", user.Money);
        form.AddField("StarCount", user.StarCount);
        yield return Post("UpdateUserData", form, null);
    }

    public IEnumerator UpdateLoginFlg()
    {
        var form = UserForm();
        form.AddField("LoginFlg", GameData.UserData.LoginFlg);
        yield return Post("UpdateLoginFlg", form, null);
    }

    //==================== キャラクター ====================

    // 配信されていないキャラクターの場合はnull
    public IEnumerator GetCharacterData(string uniqId)
    {
        var form = new WWWForm();
        form.AddField("UniqId", uniqId);
        // An empty response becomes null, so callers must null-check MyCharacterData before use.
        yield return Post("GetCharacterData", form,
            text => GameData.UserData.MyCharacterData = string.IsNullOrEmpty(text) ? null : JsonUtility.FromJson<CharacterData>(text));
    }

    // regionId 0:全地方
    public IEnumerator GetCharacterData_All(int regionId = 0)
    {
        var form = new WWWForm();
        form.AddField("RegionId", regionId);
        // Replaces the whole CharacterDataList; GetCharacterData_PrefecturesId writes the same
        // field, so whichever call finished last is what it holds.
        yield return Post("GetCharacterData_All", form, text => GameData.CharacterDataList = Utility.ListFromJson<CharacterData>(text));
    }

    public IEnumerator GetCharacterData_PrefecturesId(int prefecturesId)
    {
        var form = new WWWForm();
        form.AddField("PrefecturesId", prefecturesId);
        yield return Post("GetCharacterData_PrefecturesId", form, text => GameData.CharacterDataList = Utility.ListFromJson<CharacterData>(text));
    }

    public IEnumerator GetMyCharacterData()
    {
        // Same in-place overwrite and list split as GetUserData.
        yield return Post("GetMyCharacterData", UserForm(), text =>
        {
            JsonUtility.FromJsonOverwrite(text, GameData.UserData);
            GameData.UserData.MyCharacterDataList = ToStringList(GameData.UserData.MyCharacterDataListStr);
        });
    }

    public IEnumerator InsertMyCharacterData()
    {
        // MyCharacterForm also writes the joined string back into UserData before sending.
        yield return Post("InsertMyCharacterData", MyCharacterForm(), null);
    }

    // 選び直したキャラクターもリストと一緒に保存する
    public IEnumerator UpdateMyCharacterData()
    {
        var form = MyCharacterForm();
        form.AddField("RegionId", GameData.UserData.RegionId);
        form.AddField("PrefecturesId", GameData.UserData.PrefecturesId);
        form.AddField("CharacterId", GameData.UserData.CharacterId);
        yield return Post("UpdateMyCharacterData", form, null);
    }

    //==================== アイテム ====================

    public IEnumerator GetItemData()
    {
        yield return Post("GetItemData", new WWWForm(), text => GameData.ItemDataList = Utility.ListFromJson<ItemData>(text));
    }

    public IEnumerator GetMyItemData()
    {
        yield return Post("GetMyItemData", UserForm(), text =>
        {
            // Overwrites the existing MyItemData in place, then ConvertItemList with false parses
            // each PossessionItemListStr_ field into its matching list and pads tickets to 48
            // slots.
            JsonUtility.FromJsonOverwrite(text, GameData.UserData.MyItemData);
            ConvertItemList(GameData.UserData.MyItemData, false);
        });
    }

    public IEnumerator InsertMyItemData()
    {
        // MyItemForm converts the lists to strings first, so the lists must be current when this
        // runs.
        yield return Post("InsertMyItemData", MyItemForm(), null);
    }

    public IEnumerator UpdateMyItemData()
    {
        yield return Post("UpdateMyItemData", MyItemForm(), null);
    }

    public IEnumerator GetRewardsItemData()
    {
        yield return Post("GetRewardsItemData", new WWWForm(), text => GameData.RewardsItemDataList = Utility.ListFromJson<RewardsItemData>(text));
    }

    public IEnumerator GetRankingItemData()
    {
        yield return Post("GetRankingItemData", new WWWForm(), text => GameData.RankingItemDataList = Utility.ListFromJson<RankingItemData>(text));
    }

    //==================== 出場データ・対戦相手 ====================

    // 開催中の回に出場登録する(開催中でなければ何もしない)
    public IEnumerator InsertEntryData()
    {
        // EntryForm carries over point and record only if GameData.EntryData is for this same
        // period, so GetEntryData should have run first.
        yield return Post("InsertEntryData", EntryForm(GameData.CurrentPeriodData.Period), null);
    }

    // 開催中の回、なければ最後の回の自分の出場データ(出場していなければPeriodが0)
    public IEnumerator GetEntryData()
    {
        // Replaces EntryData with a new object, unlike GetMyRank which overwrites it in place.
        yield return Post("GetEntryData", UserForm(), text => GameData.EntryData = JsonUtility.FromJson<EntryData>(text));
    }

    public IEnumerator UpdateEntryData(int period)
    {
        yield return Post("UpdateEntryData", EntryForm(period), null);
    }

    public IEnumerator GetRandomPare()
    {
        // The opponent goes into EntryData_Enemy so the player's own EntryData is left untouched.
        yield return Post("GetRandomPare", UserForm(), text => GameData.EntryData_Enemy = JsonUtility.FromJson<EntryData>(text));
    }

    // 順位戦用：自分の段位に近い相手
    public IEnumerator GetRandomPare_Limit()
    {
        var form = UserForm();
        form.AddField("UserLevel", GameData.UserData.UserLevel);
        yield return Post("GetRandomPare_Limit", form, text => GameData.EntryData_Enemy = JsonUtility.FromJson<EntryData>(text));
    }

    //==================== ランキング ====================

    public IEnumerator GetRanking()
    {
        // Both ranking calls share EntryDataList, so it holds whichever result arrived last.
        yield return Post("GetRanking", new WWWForm(), text => GameData.EntryDataList = Utility.ListFromJson<EntryData>(text));
    }

    public IEnumerator GetRanking_PrefecturesId()
    {
        yield return Post("GetRanking_PrefecturesId", PrefecturesForm(), text => GameData.EntryDataList = Utility.ListFromJson<EntryData>(text));
    }

    public IEnumerator GetMyRank()
    {
        // Overwrites EntryData in place; fields missing from the response keep their values.
        yield return Post("GetMyRank", UserForm(), text => JsonUtility.FromJsonOverwrite(text, GameData.EntryData));
    }

    public IEnumerator GetMyRank_PrefecturesId()
    {
        var form = PrefecturesForm();
        form.AddField("UserId", GameData.UserData.UserId);
        yield return Post("GetMyRank_PrefecturesId", form, text => JsonUtility.FromJsonOverwrite(text, GameData.EntryData));
    }

    public IEnumerator GetPrefecturesRanking()
    {
        yield return Post("GetPrefecturesRanking", new WWWForm(), text => GameData.PrefecturesRecordDataList = Utility.ListFromJson<PrefecturesRecordData>(text));
    }

    public IEnumerator GetPrefecturesRecordData()
    {
        yield return Post("GetPrefecturesRecordData", PrefecturesForm(), text => GameData.PrefecturesRecordData = JsonUtility.FromJson<PrefecturesRecordData>(text));
    }

    public IEnumerator GetMyPrefecturesRank()
    {
        // Overwrites PrefecturesRecordData in place, so fields missing from the response keep the
        // values loaded by GetPrefecturesRecordData.
        yield return Post("GetMyPrefecturesRank", PrefecturesForm(), text => JsonUtility.FromJsonOverwrite(text, GameData.PrefecturesRecordData));
    }

    // 今回の対戦で増減したポイントを自県に加える
    public IEnumerator UpdatePrefecturesRecordData()
    {
        var form = PrefecturesForm();
        // PointIncrement is read at call time, so it must already hold the finished battle's
        // value.
        form.AddField("Point", GameData.PointIncrement);
        yield return Post("UpdatePrefecturesRecordData", form, null);
    }

    //==================== その他 ====================

    // 使用できない名前の一覧。最後に List<DirtyWordData> を返す(呼び出し側はCurrentで受け取る)
    public IEnumerator GetDirtyWord()
    {
        // Starts empty so a failed request still yields an empty list; the callback swaps in the
        // parsed list through the closure.
        var list = new List<DirtyWordData>();
        yield return Post("GetDirtyWord", new WWWForm(), text => list = Utility.ListFromJson<DirtyWordData>(text));
        // Handed out as Current only after Post has finished, so the caller reads it after waiting
        // on this coroutine.
        yield return list;
    }

    //==================== 共通処理 ====================

    // POSTして応答テキストを渡す。通信エラーやサーバーエラーの時はErrFlgを立ててメッセージを出す
    private IEnumerator Post(string callName, WWWForm form, Action<string> onSuccess)
    {
        // Cleared first so the flag reflects only this request.
        ErrFlg = false;
        // using disposes the request after success and also on yield break.
        using (var request = UnityWebRequest.Post(serverUrl + "/" + callName, form))
        {
            yield return request.SendWebRequest();

            // Any result other than Success counts as failure, covering connection, HTTP-status
            // (ProtocolError) and data-processing errors.
            if (request.result != UnityWebRequest.Result.Success)
            {
                ErrFlg = true;
                Debug.LogError(callName + " 通信エラー: " + request.error);
                // Loads and shows the MessageBox prefab with no OK action, leaving the caller to
                // react through ErrFlg.
                Instantiate(Resources.Load<GameObject>("Prefabs/MessageBox")).GetComponent<MessageBoxManager>()
                    .Initialize_OK("通信エラーが発生しました。\n通信環境の良い所で\n再度お試しください。");
                yield break;
            }
            // onSuccess is null for calls that only send data and ignore the reply.
            if (onSuccess != null) onSuccess(request.downloadHandler.text);
        }
    }

    /// <summary>
    /// Every user-scoped form starts from here, so UserData.UserId must already be set.
    /// </summary>
    private WWWForm UserForm()
    {
        var form = new WWWForm();
        form.AddField("UserId", GameData.UserData.UserId);
        return form;
    }

    private WWWForm PrefecturesForm()
    {
        var form = new WWWForm();
        form.AddField("PrefecturesId", GameData.UserData.PrefecturesId);
        return form;
    }

    private WWWForm MyCharacterForm()
    {
        var form = UserForm();
        // Updates MyCharacterDataListStr as a side effect; for example the list ["a","b"] becomes
        // "a,b".
        GameData.UserData.MyCharacterDataListStr = string.Join(",", GameData.UserData.MyCharacterDataList);
        form.AddField("MyCharacterDataListStr", GameData.UserData.MyCharacterDataListStr);
        return form;
    }

    private WWWForm MyItemForm()
    {
        var form = UserForm();
        // Refreshes every PossessionItemListStr_ field from its list first, so the strings sent
        // match the lists.
        ConvertItemList(GameData.UserData.MyItemData, true);
        // Reflection picks public fields by name prefix, so each such field is sent under its own
        // name; a ticket list padded with zeros goes out as 48 comma-separated values.
        foreach (var field in typeof(ItemData).GetFields().Where(f => f.Name.StartsWith("PossessionItemListStr_")))
        {
            form.AddField(field.Name, (string)field.GetValue(GameData.UserData.MyItemData));
        }
        return form;
    }

    // 出場データ：見た目は現在のユーザーデータ、戦績は同じ回の出場データから引き継ぐ
    private WWWForm EntryForm(int period)
    {
        var entry = new EntryData();
        var hue = GameData.UserData.EquipData.HairHueParam;
        // Hair colour is sent as "h/s/v" with invariant culture so decimals keep a '.' on any
        // device locale, the same form ConvertStringToHue reads.
        entry.HairColorStr = string.Join("/", hue.hue.ToString(CultureInfo.InvariantCulture), hue.saturation.ToString(CultureInfo.InvariantCulture), hue.value.ToString(CultureInfo.InvariantCulture));
        entry.UserId = GameData.UserData.UserId;
        entry.Period = period;
        // Record values are copied only when the stored entry is for the same period; for example
        // stored Period 3 and period 4 leave them at whatever a new EntryData holds.
        if (GameData.EntryData.Period == period)
        {
            entry.Point = GameData.EntryData.Point;
            entry.Win = GameData.EntryData.Win;
            entry.Lose = GameData.EntryData.Lose;
            entry.BattleType = GameData.EntryData.BattleType;
            entry.RewardFlg = GameData.EntryData.RewardFlg;
        }
        var form = new WWWForm();
        // Every public int and string field of EntryData becomes a form field of the same name;
        // fields of any other type are not sent.
        foreach (var field in typeof(EntryData).GetFields().Where(f => f.FieldType == typeof(int) || f.FieldType == typeof(string)))
        {
            // Invariant formatting keeps numbers free of locale-specific separators.
            form.AddField(field.Name, Convert.ToString(field.GetValue(entry), CultureInfo.InvariantCulture));
        }
        return form;
    }

    // 所持アイテムのリスト(PossessionItemList_*)と文字列(PossessionItemListStr_*)の変換。チケットは48枠にそろえる
    private static void ConvertItemList(ItemData data, bool toString)
    {
        // Pads before converting so that, when toString is true, the ticket string already has all
        // 48 slots.
        FillTicket(data);
        foreach (var listField in typeof(ItemData).GetFields().Where(f => f.FieldType == typeof(List<int>)))
        {
            // The partner field is found by name, for example PossessionItemList_Ticket maps to
            // PossessionItemListStr_Ticket.
            var strField = typeof(ItemData).GetField(listField.Name.Replace("List_", "ListStr_"));
            if (toString)
            {
                strField.SetValue(data, string.Join(",", (List<int>)listField.GetValue(data)));
            }
            else
            {
                // Parsing assigns a new list object, so the padding done before the loop is lost
                // here; an empty string gives an empty list, and a non-number entry makes
                // int.Parse throw.
                listField.SetValue(data, ToStringList((string)strField.GetValue(data)).ConvertAll(int.Parse));
            }
        }
        // Pads again after parsing; for example a server string of 10 values ends as those 10 plus
        // 38 zeros.
        FillTicket(data);
    }

    private static void FillTicket(ItemData data)
    {
        // Only grows the list; one longer than 48 is left as is.
        while (data.PossessionItemList_Ticket.Count < TICKET_NUM)
        {
            data.PossessionItemList_Ticket.Add(0);
        }
    }

    private static List<string> ToStringList(string str)
    {
        // Entries are split on commas without trimming.
        return string.IsNullOrEmpty(str) ? new List<string>() : str.Split(',').ToList();
    }
}
