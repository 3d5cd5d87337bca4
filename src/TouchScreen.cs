/*
 * Handles a tap on the title screen. It plays the title BGM and the OK sound, then either sends a
 * user with a nonzero UserId to 06_Home or, for a new user, clears saved data and starts name
 * entry whose OK action loads 04_SelectArea.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.Events;

//タイトル画面でのタッチ情報を保存し、処理を行うClass
public class TouchScreen : MonoBehaviour
{

    private GameObject messageBoxPrefab;

    private bool DontTouchFlg;//Touched連続して押させないようにするためのflg

    // Use this for initialization
    void Start()
    {
        DontTouchFlg = false;
        messageBoxPrefab = (GameObject)Resources.Load("Prefabs/MessageBox");
    }

    //タイトル画面で画面をタッチしたときの処理
    public void Screen_OnTouch()
    {
        //　SEの再生
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("Title");
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");
        if (GameData.UserData.UserId != 0)
        {
            // The flag is set after the first Home load and is never reset here, so later taps
            // only replay the sounds.
            if (!DontTouchFlg)
            {
                GoToHome();
                DontTouchFlg = true;
            }
        }

        else
        {
            //初めて遊ぶとき
            SaveData.Clear();//保存したデータを破棄
            GameObject savedataPanel = GameObject.Find("Canvas_Title/SafeArea");
            // The SafeArea object under Canvas_Title is handed over as the panel used for name
            // entry.
            SingletonMonoBehaviour<UserDataManager>.Instance.SetUserName(OkAction, savedataPanel);

        }


    }

    private void OkAction()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("04_SelectArea", 0.3f, true);
    }


    //ホーム画面へ
    public void GoToHome()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f, false);
    }

}
