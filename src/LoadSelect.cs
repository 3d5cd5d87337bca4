using UnityEngine;
using UnityEngine.UI;


//エリア選択ボタン
public class LoadSelect : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// num is zero-based and RegionId is one-based, so area 0 is stored as region 1.
    /// </summary>
    public void LoadScene(int num)
    {
        Database.area_num = num;
        GameData.UserData.RegionId = num + 1;
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("05_Select", 0.3f, true);
    }
}
