/*
 * Sets up the home scene by placing and showing the player, then running a fixed sequence of
 * server requests while the scene buttons stay inactive. Start awaits equipment setup and then
 * CheckEntry, which refreshes period and entry data and may grant a ranking reward through
 * RankingReward. It then fetches the chosen character and item data. Alongside this, LoadCharacter
 * fills the portrait, name and prefecture label from asset bundles. The scene buttons come back
 * only when every request in Start succeeds, because each ErrFlg check ends the coroutine first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using AutoyaFramework;
using AutoyaFramework.AssetBundles;
using System;

public class Initialize_06_Home : MonoBehaviour {

	[SerializeField] private Image characterImage;
	[SerializeField] private Text characterInfoText;
	[SerializeField] private Text characterName;

	[SerializeField] private GameObject TV;

	IEnumerator Start () {

		// Equipment data is awaited before the player is placed and shown.
		yield return StartCoroutine(EquipManager.Instance.InitEquipData());
		
		GameData.SetPlayerScale(new Vector3(0.7f,0.7f,1));
		GameData.SetPlayerPosition(new Vector3(-1,-2,0));

		GameData.SetPlayerActive(true);
		GameData.SetAnimatorController(AnimatorControllerType.Basic);
		SingletonMonoBehaviour<PlayerInfoCanvas>.Instance.Enable(true);
		SingletonMonoBehaviour<PlayerInfoCanvas>.Instance.SetPlayerInfo();

		// Buttons are deactivated here and re-enabled only at the very end of Start.
		SingletonMonoBehaviour<SceneButtonCanvas>.Instance.ButtonActive(false);
		SingletonMonoBehaviour<SceneButtonCanvas>.Instance.Enable(true);

		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("Title");
		

		// CheckEntry is awaited so period and entry values are refreshed before the battle mode,
		// TV state and battle button color are set.
		yield return StartCoroutine(CheckEntry());

		GameData.CheckBattleMode();

		TV.GetComponent<TVController>().SetState();

		SingletonMonoBehaviour<SceneButtonCanvas>.Instance.SetBattleButtonColor();

		// Character asset loading starts without being awaited and runs alongside the requests
		// below.
		StartCoroutine(LoadCharacter());

		yield return StartCoroutine(DBAccessManager.Instance.GetCharacterData(GameData.UserData.GetCharacterUniqId()));
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		// A null MyCharacterData shows a box whose OK returns to the 04_SelectArea scene, while
		// Start still goes on to the item request.
		if(GameData.UserData.MyCharacterData == null) {
			Instantiate((GameObject)Resources.Load("Prefabs/MessageBox"))
				.GetComponent<MessageBoxManager>().Initialize_OK("あなたのキャラクターは\n使用出来なくなりました。",() => {
					SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("04_SelectArea",0.3f);
				});
		}

		yield return StartCoroutine(DBAccessManager.Instance.GetMyItemData());
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		// Reached only when every request above succeeded.
		SingletonMonoBehaviour<SceneButtonCanvas>.Instance.ButtonActive(true);
	}

	/// <summary>
	/// Polls MaioManager every frame while the home scene is active.
	/// </summary>
	void Update() {
		SingletonMonoBehaviour<MaioManager>.Instance.CheckPopUp();
	}

	/// <summary>
	/// Refreshes period data, inserts and then reads the entry record, and offers the ranking
	/// reward when the current period has Enable 0, the entry has a non-zero Period and its
	/// RewardFlg is still 0.
	/// </summary>
	IEnumerator CheckEntry() {

		GameData.CurrentPeriodData = new PeriodData();

		yield return StartCoroutine(DBAccessManager.Instance.GetCurrentPeriodData());
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		yield return StartCoroutine(DBAccessManager.Instance.GetPrevPeriodData());
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		yield return StartCoroutine(DBAccessManager.Instance.GetNextPeriodData());
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		yield return StartCoroutine(DBAccessManager.Instance.InsertEntryData());
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		yield return StartCoroutine(DBAccessManager.Instance.GetEntryData());
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		if(GameData.CurrentPeriodData.Enable == 0 && GameData.EntryData.Period != 0 && GameData.EntryData.RewardFlg == 0) 
		{
			Instantiate((GameObject)Resources.Load("Prefabs/MessageBox"))
				.GetComponent<MessageBoxManager>().Initialize_OK("ランキングのプレゼントを\nゲットしました。",() => {
					// RankingReward runs only after the user confirms the box.
					StartCoroutine(RankingReward());
				});
		}
	}

	/// <summary>
	/// Refreshes ranking items and rank, grants the items of the tier matching
	/// GameData.EntryData.Rank, marks the reward as taken and saves user, item and entry data.
	/// </summary>
	IEnumerator RankingReward() {

		yield return StartCoroutine(DBAccessManager.Instance.GetRankingItemData());
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		yield return StartCoroutine(DBAccessManager.Instance.GetMyRank());
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		var rewardItemList = new List<RankingItemData>();

		// Tiers are checked from the top: ranks 51 and above use tier 51, ranks 4 to 50 use tier
		// 4, 3 and 2 use their own tiers, and anything lower uses tier 1. For example, rank 12
		// takes the items whose Rank is 4.
		if(GameData.EntryData.Rank >= 51) {
			rewardItemList = GameData.RankingItemDataList.FindAll(item => item.Rank == 51);
		}else if(GameData.EntryData.Rank >= 4) {
			rewardItemList = GameData.RankingItemDataList.FindAll(item => item.Rank == 4);
		}else if(GameData.EntryData.Rank >= 3) {
			rewardItemList = GameData.RankingItemDataList.FindAll(item => item.Rank == 3);
		}else if(GameData.EntryData.Rank >= 2) {
			rewardItemList = GameData.RankingItemDataList.FindAll(item => item.Rank == 2);
		}else{
			rewardItemList = GameData.RankingItemDataList.FindAll(item => item.Rank == 1);
		}

		foreach(var item in rewardItemList) {
			// Only coin and continueticket items change data; any other ItemType is ignored.
			switch(item.ItemType) {
				case "coin" :
					GameData.UserData.Money += item.Amount;
					break;

				case "continueticket" :
					GameData.UserData.MyItemData.PossessionItemList_Ticket[47] += item.Amount;
					break;
			}
		}

		// The flag is set before the saves so the entry update below stores the reward as claimed.
		GameData.EntryData.RewardFlg = 1;

		// The three saves start together and are not awaited, so their ErrFlg is not checked here;
		// the entry update is keyed by the previous period.
		StartCoroutine(DBAccessManager.Instance.UpdateUserData());
		StartCoroutine(DBAccessManager.Instance.UpdateMyItemData());
		StartCoroutine(DBAccessManager.Instance.UpdateEntryData(GameData.PrevPeriodData.Period));


	}

	//キャラクターの読み込み
	IEnumerator LoadCharacter() {

		// Each of these coroutines returns right after issuing its load, so the results arrive
		// later through callbacks.
		yield return StartCoroutine(LoadCharacterImage());
		yield return StartCoroutine(LoadCharacterInfo());

		yield break;
	}

	//キャラクター画像の読み込み
	IEnumerator LoadCharacterImage() {

        Autoya.AssetBundle_LoadAsset<Sprite>(
            "Assets/AssetBundleMaterials/CharacterTexture/" + GameData.UserData.GetCharacterUniqId() + ".png",
            (name, sprite) => {
                Debug.Log("アセットの読み込み 成功");
                // The sprite is set only in the success callback; on failure the image keeps its
                // current sprite.
                characterImage.sprite = sprite;
            },
            (name, err, reason, status) => {
                Debug.LogFormat("アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
            }
        );

		yield break;
	}

	//キャラクター情報の読み込み
	IEnumerator LoadCharacterInfo() {

        var textFileName = GameData.UserData.GetCharacterUniqId();
		var ncd = new NeedCharacterData();

        Autoya.AssetBundle_LoadAsset<TextAsset>(
            "Assets/AssetBundleMaterials/Descriptions/" + textFileName + "_descriptions.txt",
			(name, orgText) => {
				Debug.Log(name + "アセットの読み込み 成功");

				// Blank lines and lines containing "(" are dropped and the rest is joined with no
				// separator into one JSON string.
				var lines = orgText.text.Split('\n');
				var result = "";

				foreach(var l in lines) {

					if(l == "") {
						continue;
					}

					if(l.Contains("(")) {
						continue;
					}

					// Lines are concatenated without separators, e.g. the lines {, (note) and
					// "name":"A"} join into {"name":"A"}.
					result += l;
				}

				ncd = JsonUtility.FromJson<NeedCharacterData>(result);
				// The parsed name fills the name label, and the prefecture name is shown after a
				// fixed prefix.
				characterName.text = ncd.name;
				characterInfoText.text = "ご当地キャラ　" + ncd.prefecture_name;
			},
			(name, err, reason, status) => {
				Debug.LogFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
			}
        );




		yield break;
	}
}
