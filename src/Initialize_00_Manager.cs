/*
 * Startup component that caps the frame rate at 60, initializes both ad managers, then hands the
 * inspector-assigned player, its mesh child and both animator controllers to GameData before
 * hiding the player.
 */
using UnityEngine;

public class Initialize_00_Manager : MonoBehaviour
{
    public GameObject playerObject;
    public RuntimeAnimatorController basicAnimCtrl;
    public RuntimeAnimatorController battleAnimCtrl;

    void Start()
    {
        Application.targetFrameRate = 60;

        // 広告マネージャー初期化
        SingletonMonoBehaviour<MaioManager>.Instance.Init();
        SingletonMonoBehaviour<UnityAdsManager>.Instance.Init();

        // 各種オブジェクトSet
        GameData.PlayerObjct = playerObject;
        // Needs a direct child named mesh under playerObject; if there is none, Find returns null
        // and .gameObject throws.
        GameData.PlayerMeshObject = playerObject.transform.Find("mesh").gameObject;
        GameData.BasicAnimCtrl = basicAnimCtrl;
        GameData.BattleAnimCtrl = battleAnimCtrl;
        GameData.SetPlayerActive(false);
    }
}
