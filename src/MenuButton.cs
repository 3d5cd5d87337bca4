/*
 * Loads the 14_Setting scene through SceneFadeManager with a 0.3 fade.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour
{
    public void OnClickMenuButton()
    {
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("14_Setting", 0.3f, false);
    }
}
