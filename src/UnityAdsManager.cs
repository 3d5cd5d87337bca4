/*
 * Shows Unity Ads rewarded videos as a scene singleton and grants the result directly in the ad
 * callback. ShowAd does nothing unless an ad is ready. Otherwise it records the ad type and either
 * asks for consent or plays at once, attaching HandleShowResult. That callback sets showed, then
 * starts the roulette, reloads the battle or doubles the login bonus on a finished view, or warns
 * on a skip.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UnityAdsManager : SingletonMonoBehaviour<UnityAdsManager>
{
    /// <summary>
    /// Static and never cleared in this class, so once any result arrives, even Failed, CanShowAd
    /// stays false.
    /// </summary>
    public static bool showed;
    private AdType adType;
    
    // 初期化処理 ( Android 版 )
    public void Init() {
        Debug.Log("UnityAds初期化");
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
    }
    
    // 動画広告
    public void ShowAd(AdType type) {

        // When no ad is ready, the call returns silently without a message box.
        if (Advertisement.IsReady()) {
            Debug.Log("ShowAd()");
            adType = type;
            GameObject messageBoxPrefab = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
            ShowOptions options = new ShowOptions();
            // HandleShowResult reads adType as stored here, so a later ShowAd call before the ad
            // ends would change which reward it gives.
            options.resultCallback = HandleShowResult;

            switch (type)
            {
                case AdType.Home:
                    messageBoxPrefab.GetComponent<MessageBoxManager>().Initialize_YesNo(
                        "動画を見て\nプレゼントをゲットしますか？",
                        () => Advertisement.Show(options),
                        null);
                    break;
                case AdType.BattleContinue:
                    // Declining a continue sends the player to the Home scene instead of the
                    // battle.
                    messageBoxPrefab.GetComponent<MessageBoxManager>().Initialize_YesNo(
                        "動画を見て\nコンティニューしますか？",
                        () => Advertisement.Show(options),
                        () => SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f));
                    break;
                case AdType.LoginBonus:
                    // Login bonus skips the consent box and destroys the one just made.
                    Destroy(messageBoxPrefab);
                    Advertisement.Show(options);
                    break;
            }
        }
    }
    
    // 動画広告を視聴開始可能かどうか判定
    public bool CanShowAd()
    {
        return (Advertisement.IsReady() && !showed);
    }
    
    // 動画広告終了時に実行
    private void HandleShowResult(ShowResult result) {
        // Set before the switch, so a failed show also blocks further ads.
        showed = true;
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                switch (adType)
                {
                    case AdType.Home:
                        var rewardSystem = GameObject.Find("RewardsSystem").GetComponent<RewardsSystem>();
                        rewardSystem.StartRoulette();
                        break;
                    case AdType.BattleContinue:
                        //シーン"07_Battle"へ遷移→復活
                        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("07_Battle", 0.3f);
                        break;
                    case AdType.LoginBonus:
                        // A full view refreshes the bonus data before confirming it and shows the
                        // doubled-reward message.
                        GameObject.Find("LoginBonusSystem").GetComponent<LoginBonusSystem>().UpDateData();
                        GameObject.Find("LoginBonusSystem").GetComponent<LoginBonusSystem>().ConfirmLoginBonusItem();
                        GameObject messageBoxPrefab = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBoxPrefab.GetComponent<MessageBoxManager>().Initialize_OK(
                                    "２倍でもらえました。",
                                    null);
                        break;
                }
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                switch (adType)
                {
                    case AdType.Home:
                        GameObject messageBoxPrefabk = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBoxPrefabk.GetComponent<MessageBoxManager>().Initialize_OK(
                                    "最後まで見ないと\nプレゼントがもらえないよ。",
                                    null);
                        break;
                    case AdType.BattleContinue:
                        // A skipped continue resets the battle count and returns to Home after the
                        // OK.
                        GameData.UserData.battleCount = 0;
                        GameObject messageBoxPrefabn = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBoxPrefabn.GetComponent<MessageBoxManager>().Initialize_OK(
                                    "次は最後まで見てね。",
                                    () => SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f));
                        break;
                    case AdType.LoginBonus:
                        // A skipped login bonus still confirms the item, but without calling
                        // UpDateData.
                        GameObject.Find("LoginBonusSystem").GetComponent<LoginBonusSystem>().ConfirmLoginBonusItem();
                        GameObject messageBoxPrefabm = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBoxPrefabm.GetComponent<MessageBoxManager>().Initialize_OK(
                                    "最後まで見ないと\n２倍にならないよ。",
                                    null);
                        break;
                }
                break;
            case ShowResult.Failed:
                // Failed only logs, and no UI appears for any ad type.
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
