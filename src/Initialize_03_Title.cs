/*
 * Deactivates the player through GameData and shows the application version on the title screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class Initialize_03_Title : MonoBehaviour {

	[SerializeField] private Text versionText;

	// Use this for initialization
	void Start () {

		GameData.SetPlayerActive(false);

		versionText.text = Application.version;
		
	}

}
