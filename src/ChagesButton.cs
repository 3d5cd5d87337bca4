/*
 * Moves to 13_Charges from any other scene after playing the OK sound. If EquipManager reports
 * that the equipment differs from the saved data, a Yes/No box asks whether to keep the outfit.
 * Yes confirms the equipment and then loads the scene, and No loads it without confirming. With no
 * difference, the scene loads straight away.
 */
using UnityEngine;
using DG.Tweening;

public class ChagesButton : MonoBehaviour
{

    public void OnClickChagesButton()
    {
        // Pressing the button while already in the charges scene does nothing, not even the sound.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "13_Charges")
        {
            CheckEquip("13_Charges");
        }
    }

    //装備しているものが前のセーブデータから変更された場合
    private void CheckEquip(string sceneName)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");

        if (SingletonMonoBehaviour<EquipManager>.Instance.CheckEquipDifference())
        {
            GameObject messageBoxPrefab = (GameObject)Resources.Load("Prefabs/MessageBox");
            Instantiate(messageBoxPrefab).GetComponent<MessageBoxManager>().Initialize_YesNo("この衣装で\nいいですか？", () =>
            {
                ConfirmAndGoToScene(sceneName);
            }, () => { SingletonMonoBehaviour<SceneFadeManager>.Instance.Load(sceneName, 0.3f, false); });
        }
        else
        {
            SingletonMonoBehaviour<SceneFadeManager>.Instance.Load(sceneName, 0.3f, false);
        }
    }

    private void ConfirmAndGoToScene(string sceneName)
    {
        SingletonMonoBehaviour<EquipManager>.Instance.ConfirmEquip();
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load(sceneName, 0.3f, false);
    }
}
