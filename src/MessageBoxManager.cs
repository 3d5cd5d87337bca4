/*
 * Fills a message box with text and shows either the OK button alone or Yes and No, wiring each
 * visible button to destroy the whole box before running its optional callback. Listeners are
 * added, never replaced, so a second Initialize on the same box would run both sets of callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// メッセージボックス(Prefabs/MessageBox)
/// ボタンを押すと閉じてから、そのボタンの処理を行う
/// </summary>
public class MessageBoxManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI messageText;
    [SerializeField] private Button okButton;
    [SerializeField] private Button yesButton;
    [SerializeField] private Button noButton;

    // OKボタンだけのメッセージ
    public void Initialize_OK(string message, UnityAction onOk = null)
    {
        messageText.text = message;
        okButton.gameObject.SetActive(true);
        yesButton.gameObject.SetActive(false);
        noButton.gameObject.SetActive(false);
        // A null onOk still closes the box.
        SetAction(okButton, onOk);
    }

    // はい・いいえのメッセージ
    public void Initialize_YesNo(string message, UnityAction onYes, UnityAction onNo)
    {
        messageText.text = message;
        okButton.gameObject.SetActive(false);
        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(true);
        SetAction(yesButton, onYes);
        SetAction(noButton, onNo);
    }

    private void SetAction(Button button, UnityAction action)
    {
        button.onClick.AddListener(() =>
        {
            // 閉じる
            Destroy(gameObject);
            // Destroy takes effect at the end of the frame, so the callback still runs and can
            // open another box.
            if (action != null)
            {
                action();
            }
        });
    }
}
