/*
 * Deactivates the player when the settings scene starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Initialize_14_Setting : MonoBehaviour {

	void Start () {

		GameData.SetPlayerActive(false);
	}

}
