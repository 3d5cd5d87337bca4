/*
 * Adds 1000 money to the user and starts a server update.
 */
using UnityEngine;

public class DebugGetJewel : MonoBehaviour //ボタンのOnclickに当てはめる
{
	public void GetMoney()
	{
		//所持金
		GameData.UserData.Money += 1000;
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateUserData());
	}
}
