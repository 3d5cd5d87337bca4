/*
 * Shows or hides a panel listing ticket counts by prefecture. Opening the panel rewrites the text
 * with one line per entry in the possession list. GetTicket adds one ticket at the given
 * prefecture index and rewrites the text.
 */
using UnityEngine;
using UnityEngine.UI;

//チケット所持数の表示
public class Ticket : MonoBehaviour
{
    public Text text;

    void Start()
    {

    }

    //表示・非表示の切り替え
    public void SetTicketVolume()
    {
        if (isActiveAndEnabled)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        WriteTicketVolume();
    }

    public void GetTicket(int PrefectureNum)
    {
        GameData.UserData.MyItemData.PossessionItemList_Ticket[PrefectureNum]++;
        WriteTicketVolume();
    }

    //都道府県名と所持数を書き出す
    private void WriteTicketVolume()
    {
        text.text = "";
        int index = 0;
        foreach (int volume in GameData.UserData.MyItemData.PossessionItemList_Ticket)
        {
            // Names and counts are paired by position, so the count list must not be longer than
            // Prefecture_names.
            text.text = text.text + Database.Prefecture_names[index] + volume.ToString() + "\n";
            index++;
        }
    }
}
