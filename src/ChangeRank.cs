/*
 * Debug handlers that move the user's level up or down by one, refresh the rank shown by the
 * PlayerStatusManager on the Status object, and start coroutines that push the user data and the
 * entry for a period to the server; those server updates are started, not awaited.
 */
using UnityEngine;

public class ChangeRank : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void DebugRankUp()
    {
        GameData.UserData.UserLevel+=1;
        GameObject.Find("PlayerCanvas/SafeArea/Status").GetComponent<PlayerStatusManager>().SetRank();
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateUserData());

        int period = 0;
        // Enable == 1 targets the current period and any other value the next one, e.g. Period 4
        // with Enable 0 sends 5.
        if(GameData.CurrentPeriodData.Enable == 1)
            period = GameData.CurrentPeriodData.Period;
        else
            period = GameData.CurrentPeriodData.Period + 1;

        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateEntryData(period));
    }

    public void DebugRankDown()
    {
        GameData.UserData.UserLevel-=1;
        // Floors the level at -10, so lowering it at -10 leaves it at -10.
        GameData.UserData.UserLevel = Mathf.Max(-10,GameData.UserData.UserLevel);
        GameObject.Find("PlayerCanvas/SafeArea/Status").GetComponent<PlayerStatusManager>().SetRank();
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateUserData());

        int period = 0;
        if(GameData.CurrentPeriodData.Enable == 1)
            period = GameData.CurrentPeriodData.Period;
        else
            period = GameData.CurrentPeriodData.Period + 1;
        
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateEntryData(period));
    }
}
