/*
 * Wraps the Maio video-ad SDK as a scene singleton and turns finished ads into rewards. Init
 * starts the SDK and subscribes the handlers, and ShowAd records the ad type and either asks for
 * consent or plays at once. HandleOnFinishedAd records whether the viewer skipped and clears
 * popupChecked. CheckPopUp, called later, then shows the reward or warning for that recorded type
 * once. The static flags are shared by every instance, and showed makes CanShowAd false once any
 * ad has finished.
 */
using UnityEngine;
using UnityEngine.UI;

// ※外部アセットに登録されている　Maio.Scripts.MaioScript　から引用
using Maio;

public class MaioManager : SingletonMonoBehaviour<MaioManager>
{
    /// <summary>
    /// Set only by HandleOnInitialized. Init clears it first, so CanShowAd is false until the SDK
    /// reports ready.
    /// </summary>
    public static bool initialized;
    /// <summary>
    /// True means no result is waiting. It starts true, so CheckPopUp does nothing before the first
    /// finished ad.
    /// </summary>
    public static bool popupChecked = true;
    /// <summary>
    /// Set after any finished ad, skipped or not, and never cleared in this class, so CanShowAd is
    /// false from then on.
    /// </summary>
    public static bool showed = false;

    /// <summary>
    /// adType and skipFlag carry the last ad's context from ShowAd and HandleOnFinishedAd to
    /// CheckPopUp.
    /// </summary>
    private AdType adType;
    private bool skipFlag;

    // 初期化処理
    public void Init() {
        // Each call subscribes every handler again, so calling Init twice would run each handler
        // twice per event.
        Debug.Log("Maio初期化");
        MaioManager.initialized = false;

        // 初期化処理
        Maio.Maio.Start("YOUR_MAIO_MEDIA_ID");

        // ※5.3以降のバージョンはイベントハンドラのみ使用
        // 初期化完了通知
        Maio.Maio.OnInitialized += HandleOnInitialized;
        // 広告在庫のON/OFF通知
        Maio.Maio.OnChangedCanShow += HandleOnChangedCanShow;
        // 広告再生開始通知
        Maio.Maio.OnStartAd += HandleOnStartAd;
        // 広告クリック通知
        Maio.Maio.OnClickedAd += HandleOnClickedAd;
        // 広告プレーヤー終了通知
        Maio.Maio.OnClosedAd += HandleOnClosedAd;
        // 失敗通知
        Maio.Maio.OnFailed += HandleOnFailed;
        // 広告視聴完了通知
        Maio.Maio.OnFinishedAd += HandleOnFinishedAd;        
    }
    
    // 広告在庫の確認
    public bool CanShowAd() {
        // All three must hold: the zone has stock, the SDK has finished initializing, and no ad
        // has finished yet.
        return Maio.Maio.CanShow("YOUR_MAIO_ZONE_ID") && MaioManager.initialized && !MaioManager.showed;
    }

    // 動画広告
    public void ShowAd(AdType type) {
        Debug.Log("ShowAd()");
        adType = type;
        // The box is created for every type, and LoginBonus destroys it at once because that path
        // plays without asking.
        GameObject messageBoxPrefab = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;

        if (type == AdType.Home)
        {
            // The No answer has no callback, so nothing more happens here. Yes plays the ad, and
            // its outcome arrives later in HandleOnFinishedAd.
            messageBoxPrefab.GetComponent<MessageBoxManager>().Initialize_YesNo(
                "動画を見て\nプレゼントをゲットしますか？",
                () => Maio.Maio.Show("YOUR_MAIO_ZONE_ID"),
                null);
            return;
        }
        if (type == AdType.BattleContinue)
        {
            messageBoxPrefab.GetComponent<MessageBoxManager>().Initialize_YesNo(
                "動画を見て\nコンティニューしますか？",
                () => Maio.Maio.Show("YOUR_MAIO_ZONE_ID"),
                null);
            return;
        }
        if (type == AdType.LoginBonus)
        {
            Destroy(messageBoxPrefab);
            Maio.Maio.Show("YOUR_MAIO_ZONE_ID");
        }
    }
    
    // ( 広告やアプリの ) 初期化完了通知
    private void HandleOnInitialized() {
        Debug.Log("Maio.OnInitialized()");
        MaioManager.initialized = true;
    }

    // 広告の在庫切り替え通知
    private void HandleOnChangedCanShow(string zoneId, bool newValue) {
        Debug.LogFormat("Maio.OnChangedCanShow('{0}', {1})", zoneId, newValue);
    }

    // 広告の再生開始通知
    private void HandleOnStartAd(string zoneId) {
        Debug.LogFormat("Maio.OnStartAd('{0}')", zoneId);
    }

    // 広告クリックの通知
    private void HandleOnClickedAd(string zoneId) {
        Debug.LogFormat("Maio.OnClickedAd('{0}')", zoneId);
    }

    // 広告プレーヤー終了の通知 ( 成果確定前に呼ばれます。 )
    private void HandleOnClosedAd(string zoneId) {
        Debug.LogFormat("Maio.OnClosedAd('{0}')", zoneId);
    }

    // 失敗通知
    private void HandleOnFailed(string zoneId, Maio.Maio.FailReason reason) {
        Debug.LogFormat("Maio.OnFailed({0}, {1})", zoneId == null ? "null" : "'" + zoneId + "'", reason);
    }

    // 広告の視聴完了通知 ( BEST: この通知をもって「成果確定」と判定してください。 )
    private void HandleOnFinishedAd(string zoneId, int playtime, bool skipped, string rewardParam) {
        Debug.LogFormat("Maio.OnFinishedAd('{0}', {1}, {2}, '{3}' )", zoneId, playtime, skipped, rewardParam);
        // Set even for a skipped view, so skipping also makes CanShowAd false.
        MaioManager.showed = true;
        skipFlag = skipped;
        if(!skipped)
        {
            // Only a completed continue ad acts here, reloading the battle scene. The other types
            // leave their reward to CheckPopUp.
            switch(adType)
            {
                case AdType.Home:
                    break;
                case AdType.BattleContinue:
                    //シーン"07_Battle"へ遷移→復活
                    SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("07_Battle", 0.3f);
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch(adType)
            {
                case AdType.Home:
                    break;
                case AdType.BattleContinue:
                    // A skipped continue resets the battle count here. The return to Home happens
                    // when the OK in CheckPopUp's message box is pressed.
                    GameData.UserData.battleCount = 0;
                    break;
                default:
                    break;
            }
        }
        // Marks a result as pending so the next CheckPopUp call shows it.
        popupChecked = false;
    }

    // ポップアップ表示
    public void CheckPopUp()
    {
        if(!MaioManager.popupChecked)
        {
            // Cleared before any UI is built, so the same result is not shown twice.
            MaioManager.popupChecked = true;
            if(!skipFlag)
            {
                switch(adType)
                {
                    case AdType.Home:
                        GameObject.Find("RewardsSystem").GetComponent<RewardsSystem>().StartRoulette();
                        break;
                    case AdType.BattleContinue:
                        break;
                    case AdType.LoginBonus:
                        // The completed path calls UpDateData before ConfirmLoginBonusItem, while
                        // the skipped path below calls only ConfirmLoginBonusItem.
                        GameObject.Find("LoginBonusSystem").GetComponent<LoginBonusSystem>().UpDateData();
                        GameObject.Find("LoginBonusSystem").GetComponent<LoginBonusSystem>().ConfirmLoginBonusItem();
                        GameObject messageBoxPrefab = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBoxPrefab.GetComponent<MessageBoxManager>().Initialize_OK(
                                "２倍でゲットしました",
                                null);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch(adType)
                {
                    case AdType.Home:
                        GameObject messageBoxPrefabk = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBoxPrefabk.GetComponent<MessageBoxManager>().Initialize_OK(
                                "最後まで見てね",
                                null);
                        break;
                    case AdType.BattleContinue:
                        GameObject messageBoxPrefabn = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBoxPrefabn.GetComponent<MessageBoxManager>().Initialize_OK(
                                "次は最後まで見てね",
                                () => SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f));
                        break;
                    case AdType.LoginBonus:
                        GameObject.Find("LoginBonusSystem").GetComponent<LoginBonusSystem>().ConfirmLoginBonusItem();
                        GameObject messageBoxPrefabm = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBoxPrefabm.GetComponent<MessageBoxManager>().Initialize_OK(
                                "最後まで見ないと\n２倍にならないよ。",
                                null);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
