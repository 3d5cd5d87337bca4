/*
 * Places the player from inspector values, shows the scene buttons, then fetches item data.
 * Equipment setup starts only if that request succeeds, and it is not awaited.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Initialize_08_Avatar : MonoBehaviour {

	[SerializeField] private Vector3 pos;
	[SerializeField] private Vector3 scale;

	IEnumerator Start () {

		GameData.SetPlayerActive(true);
		GameData.SetPlayerScale(scale);
		GameData.SetPlayerPosition(pos);
		SingletonMonoBehaviour<SceneButtonCanvas>.Instance.Enable(true);

		yield return StartCoroutine(DBAccessManager.Instance.GetMyItemData());
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		StartCoroutine(EquipManager.Instance.InitEquipData());
	}

}
