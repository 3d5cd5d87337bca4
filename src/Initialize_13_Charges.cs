using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Initialize_13_Charges : MonoBehaviour {

	// Use this for initialization
	void Start () {

		// Shows the player; scale and position keep their previous values.
		GameData.SetPlayerActive(true);
	}

}
