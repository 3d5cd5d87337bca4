/*
 * When the object starts, fills the scroll view's text with the character list text loaded from an
 * asset bundle through Autoya.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using AutoyaFramework;
using AutoyaFramework.AssetBundles; //AB通信

public class CharacterList : MonoBehaviour
{
    //	テキスト設定用
	TMPro.TextMeshProUGUI ListText = null;

	// Start is called before the first frame update
	void Start()
	{	
		//テキストオブジェクト取得
		ListText = transform.Find("Scroll View/Viewport/Content/Text").GetComponent<TMPro.TextMeshProUGUI>();
		//キャラクターリストテキストを読み取る
		StartCoroutine(LoadCharacterText());
	}
	void LoadCharacterList()
	{
		//テキスト表示
		TextAsset csvFile = Resources.Load("CharacterList") as TextAsset;
		this.ListText.text = csvFile.text;
	}

	IEnumerator LoadCharacterText()
	{
		var uniqId = GameData.UserData.GetCharacterUniqId();
		NeedCharacterData ncd = new NeedCharacterData();


		//キャラクターリストテキストを読み取る
		string jsonText = "Assets/AssetBundleMaterials/Descriptions/CharacterList.txt";
		// Results arrive through callbacks: success writes the asset text into ListText, and
		// failure only logs, leaving the text as it was.
		Autoya.AssetBundle_LoadAsset<TextAsset>(jsonText, (name, orgText) =>
		{

			Debug.Log(name + "アセットの読み込み 成功");

			this.ListText.text = orgText.text;
		},
		(name, err, reason, status) =>
		{
			Debug.LogFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
		});

		// Ends at once, without waiting for either load callback.
		yield break;
	}
}
