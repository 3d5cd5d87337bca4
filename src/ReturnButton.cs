/*
 * Singleton return button whose click action is replaced rather than added to. SetEvent activates
 * the object, clears the runtime listeners and attaches the given action.
 */
using UnityEngine;
using UnityEngine.UI;

//シングルトン
public class ReturnButton : SingletonMonoBehaviour<ReturnButton>
{
    private UnityEngine.UI.Button Bt_Return;
    // Start より前に SetEvent が呼ばれても使えるよう、有効になったときに取得する
    void OnEnable()
    {
        Bt_Return = GetComponent<UnityEngine.UI.Button>();
    }

    public void ReturnButtonRemoveAllListeners()
    {
        Bt_Return.onClick.RemoveAllListeners();
    }

    public void ReturnButtonSetListeners(UnityEngine.Events.UnityAction action)
    {
        ReturnButtonRemoveAllListeners();
        Bt_Return.onClick.AddListener(action);
    }

    public void Eneble(bool flg)
    {
        gameObject.SetActive(flg);
    }

    public void SetEvent(UnityEngine.Events.UnityAction action)
    {
        // Activating the object first runs OnEnable, which fetches the Button before the listener
        // calls use it.
        Eneble(true);
        ReturnButtonRemoveAllListeners();
        ReturnButtonSetListeners(action);
    }

}
