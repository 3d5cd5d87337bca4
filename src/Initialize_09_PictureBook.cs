/*
 * Deactivates the player and shows the scene buttons; the return handler fades back to the home
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Initialize_09_PictureBook : MonoBehaviour {

	// Use this for initialization
	void Start () {

		GameData.SetPlayerActive(false);

		SingletonMonoBehaviour<SceneButtonCanvas>.Instance.Enable(true);
	}

	void ReturnButtonOnClick() {
		SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home",0.3f, true);
	}
}
