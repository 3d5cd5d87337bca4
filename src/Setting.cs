/*
 * Drives the settings screen: at Start it reads the BGM and SE flags from AudioManager to pick
 * which button of each on/off pair shows the on sprite, wires the web view close button, hides the
 * mail popup and character list, and fills the user ID and name labels. The sound handlers write 2
 * for on or 1 for off to SaveData under "BGMSetting" or "SESetting", swap the sprites and push the
 * same flag to AudioManager. In this class, SaveData.Save is called only when SettingButtonOnClick
 * closes the screen. Renaming hands OkAction to UserDataManager, which then updates server data
 * and reloads the current scene. The web view is hidden by sliding its margins off screen rather
 * than by destroying it.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class Setting : MonoBehaviour
{
    [SerializeField] private GameObject        BGMOnButton;
    [SerializeField] private GameObject        BGMOffButton;
    [SerializeField] private GameObject        SEOnButton;
    [SerializeField] private GameObject        SEOffButton;
    [SerializeField] private Sprite            onSprite;
    [SerializeField] private Sprite            offSprite;
    [SerializeField] private GameObject        characterList;

    private GameObject CharacterListContent;

    private const string MAILTITLE_FAILER   = " 不具合";
    private const string MAILTITLE_REQUEST  = " 要望";
    private const string MAILTITLE_ETC = " その他";
    private const string ANNOUNCE_FAILER     = " 不具合の内容をご記入ください";
    private const string ANNOUNCE_REQUEST    = " ご意見・ご要望の内容をご記入ください";
    private const string ANNOUNCE_ETC = " その他の内容をご記入ください";
    public GameObject MailPopUp;
    [SerializeField] private TextMeshProUGUI userIDText;
    [SerializeField] private TextMeshProUGUI userNameText;

    void Start()
    {
        // Only flag 2 counts as on; any other value shows the off state on both pairs.
        if (SingletonMonoBehaviour<AudioManager>.Instance.GetBGMFlag() == 2)
        {
            BGMOnButton.GetComponent<Image>().sprite = onSprite;
            BGMOffButton.GetComponent<Image>().sprite = offSprite;
        }
        else
        {
            BGMOnButton.GetComponent<Image>().sprite = offSprite;
            BGMOffButton.GetComponent<Image>().sprite = onSprite;
        }
        if (SingletonMonoBehaviour<AudioManager>.Instance.GetSEFlag() == 2)
        {
            SEOnButton.GetComponent<Image>().sprite = onSprite;
            SEOffButton.GetComponent<Image>().sprite = offSprite;
        }
        else
        {
            SEOnButton.GetComponent<Image>().sprite = offSprite;
            SEOffButton.GetComponent<Image>().sprite = onSprite;
        }
        InitButton();
        SetUserInfo();
    }

    void InitButton()
    {
        // The close button starts hidden and is shown only when SetWebViewDisplay brings the web
        // view on screen.
        SupportPopUpEnable(false);
        CloseButton.onClick.AddListener(CloseWebView);
        CloseButton.gameObject.SetActive(false);
        //キャラクター一覧
        CharacterListContent = GameObject.Find("Canvas_UI/SafeArea/CharacterList/Scroll View/Viewport/Content").gameObject;
        // GameObject.Find skips inactive objects, so if characterList is an ancestor of the
        // content path, the lookup above has to run before this deactivation.
        characterList.SetActive(false);
    }

    private void SetUserInfo(){
        // The ID is wrapped in fixed prefix and suffix text. OkAction reruns this method after a
        // rename so the labels show the new name.
        userIDText.text    = "XZ" + GameData.UserData.UserId + "HP";
        userNameText.text  = GameData.UserData.UserName;
    }

    //更新
    void Update()
    {

    }

    public void BGMOnButtonOnClick()
    {

        // 2 means on and 1 means off, matching the comparison in Start; SaveData.Save is called
        // later, when the screen is closed through SettingButtonOnClick.
        SaveData.SetInt("BGMSetting", 2);
        BGMOnButton.GetComponent<Image>().sprite = onSprite;
        BGMOffButton.GetComponent<Image>().sprite = offSprite;
        SingletonMonoBehaviour<AudioManager>.Instance.SetBGMFlag(2);
        // Turning BGM back on restarts whatever key AudioManager holds as current.
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(SingletonMonoBehaviour<AudioManager>.Instance.currentBGMKey);
    }

    public void BGMOffButtonOnClick()
    {
        SaveData.SetInt("BGMSetting", 1);
        BGMOnButton.GetComponent<Image>().sprite = offSprite;
        BGMOffButton.GetComponent<Image>().sprite = onSprite;
        SingletonMonoBehaviour<AudioManager>.Instance.SetBGMFlag(1);
    }

    public void SEOnButtonOnClick()
    {
        SaveData.SetInt("SESetting", 2);
        SEOnButton.GetComponent<Image>().sprite = onSprite;
        SEOffButton.GetComponent<Image>().sprite = offSprite;
        SingletonMonoBehaviour<AudioManager>.Instance.SetSEFlag(2);
    }

    public void SEOffButtonOnClick()
    {
        SaveData.SetInt("SESetting", 1);
        SEOnButton.GetComponent<Image>().sprite = offSprite;
        SEOffButton.GetComponent<Image>().sprite = onSprite;
        SingletonMonoBehaviour<AudioManager>.Instance.SetSEFlag(1);
    }

    public void LegalButtonOnClick()
    {
        Application.OpenURL("http://publisher.example/transaction/handpush_legal.html");
    }

    public void ReviewButtonOnClick()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
    }

    public void SupportFaliureButtonOnClick()
    {
        // The three support buttons differ only in the subject and body prompt pair they pass to
        // OpenMailer.
        OpenMailer.OpenSupportMail(MAILTITLE_FAILER, ANNOUNCE_FAILER);
    }

    public void SupportRequestButtonOnClick()
    {
        OpenMailer.OpenSupportMail(MAILTITLE_REQUEST, ANNOUNCE_REQUEST);
    }

    public void SupportEtcButtonOnClick()
    {
        OpenMailer.OpenSupportMail(MAILTITLE_ETC, ANNOUNCE_ETC);
    }

    public void SupportPopUpEnable(bool flg)
    {
        MailPopUp.SetActive(flg);
    }

    public void ReNameButtonOnClick()
    {
        GameObject safeArea = GameObject.Find("Canvas_UI/SafeArea");
        // OkAction is passed as the callback that UserDataManager runs once a new name is
        // confirmed.
        SingletonMonoBehaviour<UserDataManager>.Instance.SetUserName(OkAction, safeArea);
    }
    // キャラクター一覧
    public void JoinCharacterListonClick()
    {
        characterList.SetActive(true);
    }

    public void CloseCharacterListonClick()
    {
        //スクロールバナーをはじめに戻す
        characterList.SetActive(false);
        // Resetting the content's local position scrolls the list back to its start, so it reopens
        // from the beginning.
        CharacterListContent.GetComponent<RectTransform>().localPosition = Vector3.zero;
    }

    //プライバシーポリシー
    private const string URL = "http://publisher.example/transaction/privacy.html";

    public void PrivacyPolicyOnClick()
    {
        Application.OpenURL(URL);
    }

    //取引法
    public void TradeLawButton_OnClick()
    {
        Application.OpenURL("http://publisher.example/transaction/agreement.html");
    }

    // タイトルへ戻る
    public void ReturnTitleOnClick()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("01_Splash", 0.3f);
    }

    /// <summary>
    /// Both margins are computed once from the screen size with integer division; on a 1080x1920
    /// screen MARGIN_X is 120 and MARGIN_Y is 384, so the view covers the middle seven ninths of
    /// the width and three fifths of the height.
    /// </summary>
    private int MARGIN_X = Screen.width / 9;
    private int MARGIN_Y = Screen.height / 5;
    /// <summary>
    /// Adding this to the left margin and subtracting it from the right keeps the width but slides
    /// the view 2000 pixels right; with MARGIN_X 120 the margins become 2120 and -1880.
    /// </summary>
    private int OUT_MARGIN_AJUST = 2000;
    private void SetWebViewDisplay()
    {
        CloseButton.gameObject.SetActive(true);
        // Restores the unshifted margins, moving the view back into the centre.
        m_webViewObject.SetMargins(MARGIN_X, MARGIN_Y, MARGIN_X, MARGIN_Y);
    }

    // WebView表示
    private WebViewObject m_webViewObject;
    [SerializeField] private Button CloseButton;

    void LoadWebView(string url)
    {
        // Any earlier web view component is destroyed before a new GameObject and component are
        // created and initialised.
        Destroy(m_webViewObject);
        GameObject gameObj = new GameObject("WebViewObject");
        m_webViewObject = gameObj.AddComponent<WebViewObject>();
        // ネイティブプラグインを初期化。
        m_webViewObject.Init((msg) =>
        {
            Debug.LogFormat("HTML からメッセージを取得しました: {0}", msg);
        }
        , err: (msg) =>
        {
            Debug.LogFormat("エラーが発生しました: {0}", msg);
        }
        , ld: (msg) =>
        {
            Debug.LogFormat("ページの読み込みが完了しました: {0}", msg);
        }, enableWKWebView: true, started: (msg) =>
        {
            Debug.LogFormat("ページの読み込みを開始しました: {0}", msg);
        });

        // The page is set visible and loaded while still shifted off screen; it appears only once
        // SetWebViewDisplay removes the offset.
        m_webViewObject.SetMargins(MARGIN_X + OUT_MARGIN_AJUST, MARGIN_Y,
            MARGIN_X - OUT_MARGIN_AJUST, MARGIN_Y);

        // プラグインを利用する画面を設定（可視状態に）。
        m_webViewObject.SetVisibility(true);
        m_webViewObject.LoadURL(url);
    }

    public void CloseWebView()
    {
        // Closing reapplies the same off-screen offset instead of destroying the view, so the
        // loaded page stays in place for the next display.
        m_webViewObject.SetMargins(MARGIN_X + OUT_MARGIN_AJUST, MARGIN_Y,
            MARGIN_X - OUT_MARGIN_AJUST, MARGIN_Y);
        CloseButton.gameObject.SetActive(false);
    }

    private void OkAction()
    {
        // ユーザー情報を更新する
        SingletonMonoBehaviour<UserDataManager>.Instance.DestroyInputObj();
        // Both updates are coroutines started on this component, and the scene reload below does
        // not wait for them.
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateUserData());

        var period = 0;
        // Entry data targets the current period while it is enabled and otherwise the next one:
        // with Period 3 and Enable 0, UpdateEntryData receives 4.
        if (GameData.CurrentPeriodData.Enable == 1)
        {
            period = GameData.CurrentPeriodData.Period;
        }
        else
        {
            period = GameData.CurrentPeriodData.Period + 1;
        }
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateEntryData(period));

        SingletonMonoBehaviour<PlayerInfoCanvas>.Instance.SetPlayerInfo();
        SetUserInfo();
        
        // Reloading the active scene with a 0.3 second fade rebuilds the screen with the new name.
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load(
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 0.3f);
    }


    #region 設定画面ON OFF

    // 設定ボタン タップ時
    public void SettingButtonOnClick()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");

        // The same button toggles the screen. When it is visible, settings are saved and any name
        // input object is removed before it is hidden.
        if (this.gameObject.activeSelf)
        {
            // 設定をバックアップする
            SaveData.Save();
            SettingOff();
            SingletonMonoBehaviour<UserDataManager>.Instance.DestroyInputObj();
        }
        else
        {
            SettingOn();
        }
    }

    // 設定画面表示
    public void SettingOn()
    {
        this.gameObject.SetActive(true);
    }

    // 設定画面非表示
    public void SettingOff()
    {
        this.gameObject.SetActive(false);
    }

    #endregion 設定画面ON OFF
}
