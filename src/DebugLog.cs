/*
 * Debug panel whose public methods are wired to buttons: they edit GameData.UserData directly,
 * push the change through DBAccessManager or UserDataManager, and move between scenes through the
 * SceneFadeManager singleton with a 0.3 fade. Showing the panel freezes game time by setting
 * Time.timeScale to 0. Hiding it sets the scale back to 1 and also hides the first child of the
 * object named DontDestroy. Start hides the panel at once, so it only appears through
 * DebugButtonOnClick. GetAll awaits each DB call and stops when DBAccessManager.ErrFlg is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// デバッグ用
/// </summary>
public class DebugLog : MonoBehaviour
{
    private void Start()
    {
        // Hiding on Start also puts Time.timeScale at 1, and it needs the DontDestroy object
        // described in DebugLogOff to exist already.
        DebugLogOff();
    }

    /// <summary>
    /// セーブデータのクリア
    /// </summary>
    public void ClearSaveData()
    {
        SaveData.Clear();
    }

    /// <summary>
    /// タイトルへ戻る
    /// </summary>
    public void ReturnToTitle()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("01_Splash", 0.3f);
    }

    /// <summary>
    /// ホームへ戻る
    /// </summary>
    public void ReturnToHome()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f);
    }

    /// <summary>
    /// デバッグボタンを押した時の挙動
    /// </summary>
    public void DebugButtonOnClick()
    {
        // The panel's own active state is the toggle; no separate flag is kept.
        if (gameObject.activeSelf)
        {
            DebugLogOff();
        }
        else
        {
            DebugLogOn();
        }
    }

    /// <summary>
    /// キャラクター情報とキャラクターの衣装情報を一気に取得する処理
    /// </summary>
    public void GetAllButtonOnClick()
    {
        // GetAll runs as a coroutine on this component, so this method returns before the
        // downloads finish.
        StartCoroutine(GetAll());
    }

    /// <summary>
    /// ログインボーナスの取得フラグリセット
    /// </summary>
    public void RedoLoginBonusOnClick()
    {
        // Only the in-memory flag is cleared. Reloading Home lets LoginBonusSystem.Start see
        // LoginFlg 0 and show its bonus button again.
        GameData.UserData.LoginFlg = 0;
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f);
    }

    /// <summary>
    /// 無敵モードのオンオフ切り替え
    /// </summary>
    public void OnClickInvincibleMode()
    {
        GameData.invincibleMode = !GameData.invincibleMode;
    }

    /// <summary>
    /// お金を稼ぐ処理
    /// </summary>
    public void GetMoney()
    {
        GameData.UserData.Money += 10000;
        // The write is started but not awaited. GameMoneyController also starts its own
        // UpdateUserData when it sees Money change.
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateUserData());
    }

    /// <summary>
    /// スターを稼ぐ処理
    /// </summary>
    public void GetStar()
    {
        GameData.UserData.StarCount += 100;
        SingletonMonoBehaviour<UserDataManager>.Instance.UpdateUserData();
    }

    /// <summary>
    /// ランクアップする処理
    /// </summary>
    public void DebugRankUp()
    {
        GameData.UserData.UserLevel += 1;
        // Needs an active object named Canvas_PlayerInfo with a PlayerInfoCanvas, so the rank
        // display is redrawn from the new level.
        GameObject.Find("Canvas_PlayerInfo").GetComponent<PlayerInfoCanvas>().SetRank();
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateUserData());

        int period;

        // Enable 1 keeps the current Period and any other value uses Period + 1. For Period 3 with
        // Enable 0, the entry is written for period 4.
        if (GameData.CurrentPeriodData.Enable == 1)
        {
            period = GameData.CurrentPeriodData.Period;
        }
        else
        {
            period = GameData.CurrentPeriodData.Period + 1;
        }
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateEntryData(period));
    }

    /// <summary>
    /// ランクダウンする処理
    /// </summary>
    public void DebugRankDown()
    {
        GameData.UserData.UserLevel -= 1;
        // The level is floored at -10: from -10 the decrement gives -11, and Mathf.Max brings it
        // back to -10. DebugRankUp has no upper bound.
        GameData.UserData.UserLevel              = Mathf.Max(-10, GameData.UserData.UserLevel);
        GameObject.Find("Canvas_PlayerInfo").GetComponent<PlayerInfoCanvas>().SetRank();
        SingletonMonoBehaviour<UserDataManager>.Instance.UpdateUserData();

        int period;

        // Same period choice as in DebugRankUp.
        if (GameData.CurrentPeriodData.Enable == 1)
        {
            period = GameData.CurrentPeriodData.Period;
        }
        else
        {
            period = GameData.CurrentPeriodData.Period + 1;
        }
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateEntryData(period));
    }

    /// <summary>
    /// チケット一種類ゲットする処理
    /// </summary>
    public void GetTicket()
    {
        // Adds one to every entry of the ticket count list, then saves the item data once after
        // the loop.
        for (int i = 0; i < GameData.UserData.MyItemData.PossessionItemList_Ticket.Count; i++)
        {
            GameData.UserData.MyItemData.PossessionItemList_Ticket[i] += 1;
        }
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateMyItemData());
    }

    /// <summary>
    /// 全キャラクターを取得して所持キャラクターに加える処理
    /// </summary>
    private IEnumerator GetAll()
    {
        yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetCharacterData_All());

        // A failed download ends the coroutine before the owned list is touched.
        if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;

        foreach (var data in GameData.CharacterDataList)
        {
            // まだ所持していないidだけを加える
            if (!GameData.UserData.MyCharacterDataList.Contains(data.UniqId))
                GameData.UserData.MyCharacterDataList.Add(data.UniqId);
        }

        // The merged list is written back before the reload. A write error stops here and the
        // scene is not reloaded.
        yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateMyCharacterData());

        if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;
        Scene nowScene = SceneManager.GetActiveScene();
        // Reloading the active scene by name rebuilds its objects from the updated GameData.
        SceneManager.LoadScene(nowScene.name);
    }

    public void LoadAreaSelectScene()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("04_SelectArea", 0.3f);
        // Hiding right after the fade starts sets Time.timeScale back to 1, undoing the freeze
        // from DebugLogOn.
        DebugLogOff();
    }

    /// <summary>
    /// デバッグログのオン
    /// </summary>
    private void DebugLogOn()
    {
        gameObject.SetActive(true);
        Time.timeScale = 0;//時を止める
    }

    /// <summary>
    /// デバッグログのオフ
    /// </summary>
    private void DebugLogOff()
    {
        gameObject.SetActive(false);
        GameObject dontDestroy = GameObject.Find("DontDestroy");
        // Needs an active object named DontDestroy with at least one child; that first child is
        // hidden along with this panel.
        dontDestroy.transform.GetChild(0).gameObject.SetActive(false);
        Time.timeScale = 1;//時を進める
    }
}
