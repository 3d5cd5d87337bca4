/*
 * When clicked, passes a fixed recommendation message and link to SocialConnector.Share.
 */
using SocialConnector;
using UnityEngine;
using UnityEngine.UI;

public class ShareButton : MonoBehaviour
{

    /// <summary>
    /// SNSで共有ボタンが押された際に実行するメソッド
    /// </summary>
    public void ShareButtonOnClick()
    {
         SocialConnector.SocialConnector.Share("おすすめアプリ！","https://share.example/app");
    }
    
    
}
