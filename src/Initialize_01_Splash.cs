/*
 * Hides the player and asks the fade manager to load scene 02_DataCheck.
 */
using UnityEngine;

public class Initialize_01_Splash : MonoBehaviour
{
    void Start()
    {
        GameData.SetPlayerActive(false);
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("02_DataCheck",0.3f,false);  
    }
}
