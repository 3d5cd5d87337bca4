/*
 * Saves the picked region number, then fades into the prefecture selection test scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestSelectArea : MonoBehaviour
{
    public void SelectedArea(int num)
    {
        GameData.UserData.RegionId = num;
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("TestSelectPrefecture", 0.3f, false);
    }
}
