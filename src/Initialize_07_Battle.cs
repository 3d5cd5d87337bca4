/*
 * Shows the player enlarged at its battle position, starts battle music, and resets the showed
 * flags of both ad managers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Initialize_07_Battle : MonoBehaviour {

	void Start () {

		//キャラクターの呼び出し位置
		GameData.SetPlayerActive(true);
		GameData.SetPlayerScale(new Vector3(1.2f,1.2f,1));
		GameData.SetPlayerPosition(new Vector3(-1.6f,-7f,0));
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("Battle");

		UnityAdsManager.showed = false;
		MaioManager.showed = false;
		
	}
}
