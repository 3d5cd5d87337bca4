/*
 * Copies a placed transform's scale and position to the player, leaving its active state
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Initialize_12_Shop : MonoBehaviour {

	[SerializeField] private Transform playerTransform;

	// Use this for initialization
	void Start () {

		GameData.SetPlayerScale(playerTransform.localScale);
		GameData.SetPlayerPosition(playerTransform.position);
	}
}
