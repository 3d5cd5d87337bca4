/*
 * Shows the player's money as a counter that rolls toward GameData.UserData.Money one step per
 * frame instead of jumping. workMoney is the shown value. Update clamps both values at zero, picks
 * a step size from the gap and stops at the target without overshooting. MoneyBuckup and two flags
 * start one UpdateUserData coroutine per new target value, including when the target changes
 * mid-roll. Any exception in Update is shown in a message box with its stack trace.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// 所持金の表示を管理する処理
/// </summary>
public class GameMoneyController : MonoBehaviour
{
    TextMeshProUGUI GameMoneyTextMeshProUGUI;
    int workMoney;//表示中の金額
    int upSpeed = 10;
    int downSpeed = 100;//金額表示の更新速度

    private int MoneyBuckup;
    private bool MoneyBuckupFlg = true;
    bool updateFlg;

    private void Start()
    {
        workMoney = GameData.UserData.Money;
        GameMoneyTextMeshProUGUI = transform.Find("MoneyText").GetComponent<TextMeshProUGUI>();
        // The format "#,0" groups thousands, so 12345 shows as 12,345.
        GameMoneyTextMeshProUGUI.text = string.Format("{0:#,0}", workMoney);
    }

    private void Update()
    {
        try
        {
            // Returns without drawing while no user data is loaded.
            if (GameData.UserData == null) return;
            if (workMoney < 0) workMoney = 0;
            if (GameData.UserData.Money < 0) GameData.UserData.Money = 0;

            if (GameData.UserData.Money == workMoney)
            {
                updateFlg = false;
                MoneyBuckupFlg = true;
                return;
            }

            // The first frame of a new gap records the target. If Money changes again later, the
            // mismatch clears updateFlg so another DB write starts, and the record is refreshed on
            // the next frame.
            if(MoneyBuckupFlg) 
            {
                MoneyBuckup = GameData.UserData.Money;
                MoneyBuckupFlg = false;
            }

            if(MoneyBuckup != GameData.UserData.Money)
            {
                updateFlg = false;
                MoneyBuckupFlg = true;
            }

            if(!updateFlg)
            {
                updateFlg = true;
                StartCoroutine("UpdateMoney");
            }


            if(GameData.UserData.Money > workMoney)
            {
                // The step grows with the gap: over 10000 gives 1000, over 1000 gives 100, over
                // 100 gives 50, and anything else gives 10. Rolling from 0 to 5000 climbs 100 per
                // frame until the gap drops below 1001.
                upSpeed = (GameData.UserData.Money - workMoney)>  100? 50 : 10;
                upSpeed = (GameData.UserData.Money - workMoney) > 1000 ? 100 : upSpeed;
                upSpeed = (GameData.UserData.Money - workMoney) > 10000 ? 1000 : upSpeed;
                workMoney += upSpeed;

                if(workMoney > GameData.UserData.Money)
                {
                    workMoney = GameData.UserData.Money;
                }
            }
            else
            {
                // Going down uses 1000 while the gap exceeds 10000, and 100 otherwise. The clamp
                // below stops the counter landing under the target.
                downSpeed = (GameData.UserData.Money - workMoney) < -10000 ? 1000 : 100;
                workMoney -= downSpeed;
                
                if(workMoney < GameData.UserData.Money)
                {
                    workMoney = GameData.UserData.Money;
                }
            }
            GameMoneyTextMeshProUGUI.text = string.Format("{0:#,0}", workMoney);
        }
        catch  (System.Exception e)
        {
            GameObject msgBoxObj = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
            msgBoxObj.GetComponent<MessageBoxManager>().Initialize_OK("マネー処理でエラーが発生しました。" + '\n' + e.Message + '\n' + e.StackTrace);
        }
        
    }

    private IEnumerator UpdateMoney()
    {
        yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateUserData());
    }
}
