/*
 * Deactivates the player and enables the scene button canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Initialize_10_Ranking : MonoBehaviour {

	// Use this for initialization
	void Start () {

		GameData.SetPlayerActive(false);

		SingletonMonoBehaviour<SceneButtonCanvas>.Instance.Enable(true);
	}
}
