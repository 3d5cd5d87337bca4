/*
 * Opens the device's mail handler with a prefilled support message. OpenSupportMail joins a fixed
 * title prefix with the subtitle. The body holds a note about where replies come from, the
 * caller's text, and a block with the user id, user name, device model, OS and app version. Title
 * and body are percent-encoded and passed to Application.OpenURL as a mailto link.
 */
using UnityEngine;

/// <summary>
/// メールで問い合わせる内容を作る
/// </summary>
public class OpenMailer : MonoBehaviour
{
    // メールタイトルに入れる文
    private const string TITLE = "【ておしずもう】";
    // メール本文を改行させるための文字
    private const string NEW_LINE_STRING = "\n";
    // 問い合わせ先
    private const string ADRESS_IOS = "support_ios@support.example";
    private const string ADRESS_ANDROID = "support.android@support.example";

    // アドレス解除に必要な文
    private const string UNLOCK_ADRESS_START = "返信のメールは｢";
    private const string UNLOCK_ADRESS_END = "｣から届きます。迷惑メール設定をしないようお願い致します。\n\n";
    // 重要
    private const string CAUTION_STATEMENT = "----以下の内容は変更しないで下さい----";

    private static string MAIL_ADRESS = "";

    public static void OpenSupportMail(string subtitle, string announce)
    {
        string title = TITLE + subtitle;
        // MAIL_ADRESS is set to the Android constant on each call, and that value fills both the
        // body note and the mailto recipient.
        MAIL_ADRESS = ADRESS_ANDROID;

        // 端末の機種
        string device = SystemInfo.deviceModel;


        // メール本文の習作
        string body = UNLOCK_ADRESS_START + MAIL_ADRESS + UNLOCK_ADRESS_END + announce + "\n\n";
        body += "\n\n\n" + CAUTION_STATEMENT + NEW_LINE_STRING;
        body += "お客様ID : XZ" + GameData.UserData.UserId + "HP" + NEW_LINE_STRING;
        body += "お名前   : " + GameData.UserData.UserName + NEW_LINE_STRING;
        body += "Device   : " + device + NEW_LINE_STRING;
        body += "OS       : " + SystemInfo.operatingSystem + NEW_LINE_STRING;
        body += "Ver      : " + Application.version + NEW_LINE_STRING;

        body = EscapeStr(body);
        title = EscapeStr(title);
        Application.OpenURL("mailto:" + MAIL_ADRESS 
                + "?subject=" + title 
                + "&body=" + body);
    }

    /// <summary>
    /// 改行の文字コード処理
    /// </summary>
    private static string EscapeStr(string str)
    {
        return WWW.EscapeURL(str).Replace("+", "%20");
    }
}
