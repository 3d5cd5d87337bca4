/*
 * Deactivates the player through GameData when the selection scene starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Initialize_05_Select : MonoBehaviour {

	void Start () {

		GameData.SetPlayerActive(false);
		
	}

}
