/*
 * Moves to 12_Shop unless that scene is already active. If EquipManager finds that the equipment
 * differs from the saved data, a Yes/No box asks whether to keep the outfit. Yes confirms the
 * equipment before loading, and No loads without confirming. With no difference, the scene loads
 * at once.
 */
using UnityEngine;

//同じところのボタンを押したら、表示しない。
public class GoToScene : MonoBehaviour
  {
    public void GoToShopScene()
    {
        if (CheckSameScene("12_Shop")) return;
        if (SingletonMonoBehaviour<EquipManager>.Instance.CheckEquipDifference())
        {
            GameObject messageBoxPrefab = (GameObject)Resources.Load("Prefabs/MessageBox");
            Instantiate(messageBoxPrefab).GetComponent<MessageBoxManager>().Initialize_YesNo("この衣装で\nいいですか？", () =>
            {
                ConfirmAndGoToScene("12_Shop");
            }, () => { SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("12_Shop", 0.3f, false); });
        }
        else
        {
            SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("12_Shop", 0.3f, false);
        }
    }

    /// <summary>
    /// ConfirmEquip runs before the fade load starts.
    /// </summary>
    private void ConfirmAndGoToScene(string sceneName)
    {
        SingletonMonoBehaviour<EquipManager>.Instance.ConfirmEquip();
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load(sceneName, 0.3f, false);
    }

    /// <summary>
    /// Builds the same Yes/No outfit box from the MessageBox prefab and attaches the given actions.
    /// </summary>
    private void SetMessageBox(UnityEngine.Events.UnityAction Yes_action,UnityEngine.Events.UnityAction No_action)
    {
        GameObject messageBoxPrefab = (GameObject)Resources.Load("Prefabs/MessageBox");
        Instantiate(messageBoxPrefab).GetComponent<MessageBoxManager>().Initialize_YesNo("この衣装で\nいいですか？", Yes_action, No_action);
    }

    /// <summary>
    /// Shows the outfit box and returns true only when the active scene is 08_Avatar. In any other
    /// scene it returns false and shows nothing.
    /// </summary>
    private bool CheckAvatarScene(UnityEngine.Events.UnityAction Yes_action, UnityEngine.Events.UnityAction No_action)
    {
        if(!CheckSameScene("08_Avatar"))return false;
        SetMessageBox(Yes_action, No_action);
        return true;
    }

    /// <summary>
    /// Compares the active scene's name with the given name exactly.
    /// </summary>
    private bool CheckSameScene(string scenename)
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scenename)//既に同じシーンにいたら
        {
            return true;
        }
        return false;
    }
}
