/*
 * Deactivates the player through GameData on area selection; the return handler restores three
 * saved ids and fades back to home.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class Initialize_04_SelectArea : MonoBehaviour {

	public GameObject returnButton;
	
	/// <summary>
	/// Region, prefecture and character ids, in that order, copied back into UserData by
	/// ReturnButtonOnClick.
	/// </summary>
	public static int[] tmpId = new int[3];
	public static bool onceflg = false;

	// Use this for initialization
	void Start () {

		GameData.SetPlayerActive(false);


		// When onceflg is set, the player and scene button canvases are also disabled.
		if(onceflg) {

			SingletonMonoBehaviour<PlayerCanvasController>.Instance.Enable(false);
			SingletonMonoBehaviour<SceneButtonCanvas>.Instance.Enable(false);
		}
	}

	void ReturnButtonOnClick() {
		
		GameData.UserData.RegionId = tmpId[0];
		GameData.UserData.PrefecturesId = tmpId[1];
		GameData.UserData.CharacterId = tmpId[2];

		SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home",0.3f, true);
	}
}
