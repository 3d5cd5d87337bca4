/*
 * Fills the player status panel's name, rank and prefecture texts from GameData.UserData, once on
 * Start and again whenever SetStatus or SetRank is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatusManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        SetStatus();
    }

    public void SetStatus()
    {
        transform.Find("PlayerName" + "/" + "NameText").GetComponent<Text>().text = GameData.UserData.UserName;
        transform.Find("LevelFrame" + "/" + "Level").GetComponent<Text>().text = GameData.GetRankName(GameData.UserData.UserLevel);
        // PrefecturesId is 1-based, so ID 1 reads Prefecture_names[0], and the ID must be at least
        // 1.
        transform.Find("PrefectureName").GetComponent<Text>().text = Database.Prefecture_names[GameData.UserData.PrefecturesId - 1];
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void SetRank()
    {
        transform.Find("LevelFrame" + "/" + "Level").GetComponent<Text>().text = GameData.GetRankName(GameData.UserData.UserLevel);
    }
}
