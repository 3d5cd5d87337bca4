/*
 * Each frame, shows the ad button only when the UnityAdsManager singleton reports an ad can be
 * shown and LoginFlg is 1, and hides it otherwise. A click asks the same manager for a Home ad.
 */
using UnityEngine;

public class AdButton_UnityAds : MonoBehaviour
{
    [SerializeField] private GameObject adButton;
    void Update()
    {
        // 広告が有効な場合
        if (SingletonMonoBehaviour<UnityAdsManager>.Instance.CanShowAd() && GameData.UserData.LoginFlg == 1)
        {
            // 非表示の場合
            if (!adButton.activeSelf)
            {
                // The activeSelf checks mean SetActive runs only when the state actually changes.
                adButton.SetActive(true);
            }
        }
        // 広告が無効な場合
        else
        {
            // 表示の場合
            if (adButton.activeSelf)
            {
                adButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 広告表示用のボタンが押された際に実行するメソッド
    /// </summary>
    public void OnClickAdButton()
    {
        Debug.Log("AdButtonOnClick()");
        SingletonMonoBehaviour<UnityAdsManager>.Instance.ShowAd(AdType.Home);
    }
}
