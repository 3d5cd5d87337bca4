/*
 * Runs the boot-time checks that decide whether the player may reach the title scene. Start
 * deactivates the player through GameData and fetches app info. It stops on a request error or on
 * maintenance. Otherwise it either prompts for a store update, or loads saved settings and server
 * data through CheckData and then starts CheckAssetBundles. CheckAssetBundles waits for
 * authentication, refreshes the asset bundle list, preloads every listed bundle while showing
 * progress, and ends in GoToTitle. Each DBAccessManager request is awaited and then followed by an
 * ErrFlg check, so GameData is filled in a fixed order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using AutoyaFramework;
using AutoyaFramework.AssetBundles;
using System.Linq;

public class Initialize_02_DataCheck : MonoBehaviour {
	/// <summary>
	/// Progress label; its object is switched on at the first preload progress report and then
	/// shows a one-decimal percentage.
	/// </summary>
	[SerializeField] private Text percent;

	IEnumerator Start () {
		GameData.SetPlayerActive(false);
		
		// App info must arrive first because the maintenance and version decisions below read
		// GameData.AppInfoData.
		yield return StartCoroutine(DBAccessManager.Instance.GetAppInfoData());
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		// A maintenance value of 0 lets boot continue; any other value shows maintenanceInfo with
		// no OK callback, so the flow ends at that box.
		if(GameData.AppInfoData.maintenance == 0) {

			// When the version check returns true, boot stops at a message box whose OK opens the
			// store page; data and bundle checks run only on the false branch.
			if(AppVersionCheck.CheckLatestVersion()) {
				Instantiate((GameObject)Resources.Load("Prefabs/MessageBox"))
					.GetComponent<MessageBoxManager>().Initialize_OK("最新バージョンにしてください。",() => GoToStore());
			}else{
				// CheckData is awaited so user and period data are in GameData before the bundle
				// step, while CheckAssetBundles is started without being awaited.
				yield return StartCoroutine(CheckData());
				StartCoroutine(CheckAssetBundles());
			}
		}else{
			Instantiate((GameObject)Resources.Load("Prefabs/MessageBox"))
				.GetComponent<MessageBoxManager>().Initialize_OK(GameData.AppInfoData.maintenanceInfo,null);
		}
	}

	void GoToStore() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=jp.co.Caltetix.HandPush");
	}

	/// <summary>
	/// Builds a fresh UserData from local save data and server responses; an ErrFlg after any
	/// request ends it early and skips the requests after it.
	/// </summary>
	IEnumerator CheckData() {

		GameData.UserData = new UserData();
		// A UserId of 0, the default when nothing is saved, skips the login update and the user
		// fetch below.
		GameData.UserData.UserId = SaveData.GetInt("UserId",0);

		// Both sound settings default to 2 when no value has been saved.
		SingletonMonoBehaviour<AudioManager>.Instance.SetBGMFlag(SaveData.GetInt("BGMSetting",2));
		SingletonMonoBehaviour<AudioManager>.Instance.SetSEFlag(SaveData.GetInt("SESetting",2));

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

		if(GameData.UserData.UserId != 0) {

			yield return StartCoroutine(DBAccessManager.Instance.UpdateLoginDate());
			if(DBAccessManager.Instance.ErrFlg) {
				yield break;
			}

			yield return StartCoroutine(DBAccessManager.Instance.GetUserData(GameData.UserData.UserId));
			if(DBAccessManager.Instance.ErrFlg) {
				yield break;
			}

			// These counters and exam results are read from local save data after the server user
			// data, defaulting to 0 and an empty list.
			GameData.UserData.Entered = SaveData.GetInt("Entered",0);
			GameData.UserData.battleCount = SaveData.GetInt("BattleCount",0);
			GameData.UserData.examResult = SaveData.GetList<int>("ExamResult",new List<int>());
		}
	}

	IEnumerator CheckAssetBundles() {
		// An error here ends the coroutine before authentication is awaited.
		yield return StartCoroutine(DBAccessManager.Instance.GetCharacterData_All(0));
		if(DBAccessManager.Instance.ErrFlg) {
			yield break;
		}

		// Polls once per frame; the bundle list calls below are not made until authentication
		// reports true.
		while (!Autoya.Auth_IsAuthenticated()) 
		{
			yield return null;
		}

		// Readiness is seen through the polling loop below; a failed list download shows the
		// network error and ends it. The list download uses a 10 second timeout.
		Autoya.AssetBundle_DiscardAssetBundleList(
			() => {},
			(code, reason) => {}
		);

		bool listFailed = false;
		Autoya.AssetBundle_DownloadAssetBundleListsIfNeed(
			(status) => {},
	        (code, reason, autoyaStatus) => { listFailed = true; },
	        10.0d
		);

		while (!Autoya.AssetBundle_IsAssetBundleFeatureReady()) 
		{
			// 一覧が取れなければ通信エラーを出して止める
			if(listFailed) {
				Instantiate((GameObject)Resources.Load("Prefabs/MessageBox"))
					.GetComponent<MessageBoxManager>().Initialize_OK("通信エラーが発生しました。\n通信環境の良い所で\n再度お試しください。",null);
				yield break;
			}
			yield return null;
		}

		// Flattens the bundle names of all downloaded lists into one sequence, which becomes the
		// preload list.
		var allAssets = Autoya.AssetBundle_AssetBundleLists()
			.SelectMany(list => list.assetBundles)
			.Select(abInfo => abInfo.bundleName);

		//list pre-download/preload contents.
		var customPreloadList = new PreloadList(
			preloadListName:"samplePreloadList",
			assetNames:allAssets.ToArray()
	    );

		Autoya.AssetBundle_PreloadByList(
			customPreloadList, 
			(willLoadBundleNames, proceed, cancel) => {
				// Only the weight of bundles still to load decides the branch: above 0 the
				// download proceeds, and at 0 nothing is fetched and the scene goes straight to
				// the title.
				var totalSize = Autoya.AssetBundle_GetAssetBundlesWeight(willLoadBundleNames);
				Debug.Log("start downloading bundles. total weight:" + totalSize);

				if(totalSize > 0) {
					proceed();
				}else{
					GoToTitle();
				}
			},
			(progress) => {
				Debug.Log("progress:" + progress);
				Debug.Log(((progress) * 100) + "%");
				percent.gameObject.SetActive(true);
				// Progress is a fraction scaled to a percentage, e.g. 0.4567 becomes 45.67 and is
				// shown as 45.7%.
				percent.text = ((progress) * 100).ToString("F1") + "%";
			},
			() => {
				Debug.Log("preloading all listed assetBundles is finished.");

				// The label is forced to 100% on completion, and the title is loaded only after
				// the user confirms the message box.
				percent.text = 100 + "%";

				Instantiate((GameObject)Resources.Load("Prefabs/MessageBox"))
					.GetComponent<MessageBoxManager>().Initialize_OK("最新データにしました。",() => GoToTitle());
			},
			(code, reason, autoyaStatus) => {
				// Both failure callbacks show the same network error box with no OK callback, so
				// the flow stops there without reaching the title.
				Debug.LogError("preload failed. code:" + code + " reason:" + reason);
				Instantiate((GameObject)Resources.Load("Prefabs/MessageBox"))
					.GetComponent<MessageBoxManager>().Initialize_OK("通信エラーが発生しました。\n通信環境の良い所で\n再度お試しください。",null);
			},
			(downloadFailedAssetBundleName, code, reason, autoyaStatus) => {
				Debug.LogError("failed to preload assetBundle:" + downloadFailedAssetBundleName + ". code:" + code + " reason:" + reason);
				Instantiate((GameObject)Resources.Load("Prefabs/MessageBox"))
					.GetComponent<MessageBoxManager>().Initialize_OK("通信エラーが発生しました。\n通信環境の良い所で\n再度お試しください。",null);
			}
		);

	}

	/// <summary>
	/// Starts the fade to the title scene, then issues one sprite load and one description text
	/// load per entry in GameData.CharacterDataList, keyed by UniqId.
	/// </summary>
	void GoToTitle() {

		SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("03_Title",0.3f);

		foreach(var cd in GameData.CharacterDataList) {
			var textureFileName = cd.UniqId;
        	// Load results are only logged; the fade and these loads do not wait for each other.
        	Autoya.AssetBundle_LoadAsset<Sprite>(
	            "Assets/AssetBundleMaterials/CharacterTexture/" + textureFileName + ".png",
	            (name, sprite) => {
	                Debug.Log(name + "アセットの読み込み 成功");
	            },
	            (name, err, reason, status) => {
	                Debug.LogFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
	            }
	        );

			var textFileName = cd.UniqId;
        	Autoya.AssetBundle_LoadAsset<TextAsset>(
	            "Assets/AssetBundleMaterials/Descriptions/" + textFileName + "_descriptions.txt",
	            (name, orgText) => {
	                Debug.Log(name + "アセットの読み込み 成功");
	            },
	            (name, err, reason, status) => {
	                Debug.LogFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
	            }
	        );
		}
	}
}
