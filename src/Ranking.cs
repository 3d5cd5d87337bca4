/*
 * Builds the ranking screen. Three tab buttons each select one RankingType, and each selection
 * restarts a single CreateRanking run. That run first fetches the player's entry, dresses the
 * shared mesh with it and renders captchaCamera into the player's icon. It then fetches the chosen
 * list and rebuilds the rows under nodeParent through InstantiateNode or
 * InstantiateNode_Prefecture. Player rows get their icons the same way, one row at a time, by
 * re-dressing the same mesh and rendering it again. Every icon texture is kept in icons until a
 * newer screen's icon exists or the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using AutoyaFramework;
using AutoyaFramework.AssetBundles;
using DG.Tweening;
using Debug = UnityEngine.Debug;

//ランキング画面のへんこうすくりぷと

public class Ranking : MonoBehaviour
{
	[SerializeField] ScrollRect scrollRect = default;
	[SerializeField] Button entiretyButton = default;
	[SerializeField] Button interiorButton = default;
	[SerializeField] Button prefecturesButton = default;
	[SerializeField] GameObject nodePrefab = default;
	[SerializeField] GameObject nodePrefab_Prefectures = default;
	[SerializeField] GameObject nodeParent = default;
	/// <summary>
	/// The rows built for the list on show. The next rebuild destroys every element here before it
	/// makes new rows.
	/// </summary>
	GameObject[] nodeArray;
	//作ったアイコンのテクスチャ（次の表示に替わったら破棄する）
	List<Texture2D> icons = new List<Texture2D>();
	[SerializeField] GameObject myRankObj = default;
	[SerializeField] GameObject myPrefecturesRankObj = default;
	/// <summary>
	/// Renders the dressed mesh for icon capture. CreateIconSprite points it at a temporary render
	/// texture for a single Render call and then restores its previous target.
	/// </summary>
	[SerializeField] Camera captchaCamera = default;
	[SerializeField] GameObject mesh = default;
	[SerializeField] GameObject periodText = default;

	[SerializeField] Sprite onSprite = default;
	[SerializeField] Sprite offSprite = default;
	[SerializeField] Sprite normalSprite = default;
	[SerializeField] Sprite oneSprite = default;
	[SerializeField] Sprite twoSprite = default;
	[SerializeField] Sprite threeSprite = default;
	[SerializeField] Sprite myPanelSprite = default;

	/// <summary>
	/// Wires the tabs, starts loading the overall list, and fills the period label. The label shows
	/// the current period when one is enabled, and otherwise the previous period, which must be
	/// fetched first.
	/// </summary>
	IEnumerator Start()
	{
		//ボタン押した時の処理
		entiretyButton.onClick.AddListener(() => RankingButtonOnClick(RankingType.Ranking));
		interiorButton.onClick.AddListener(() => RankingButtonOnClick(RankingType.Ranking_PrefecturesId));
		prefecturesButton.onClick.AddListener(() => RankingButtonOnClick(RankingType.PrefecturesRanking));

		// A second listener on each button plays the confirm sound, so every tab click runs both
		// the load and the sound.
		entiretyButton.onClick.AddListener(() => SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe"));
		interiorButton.onClick.AddListener(() => SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe"));
		prefecturesButton.onClick.AddListener(() => SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe"));

		// This is not awaited, so the list loads while the period data below is read or fetched.
		StartCoroutine(CreateRanking(RankingType.Ranking));

		if (GameData.CurrentPeriodData.Enable == 1)
			periodText.GetComponent<Text>().text = "【期間】" + GameData.GetPeriodText(GameData.CurrentPeriodData.PeriodFrom, GameData.CurrentPeriodData.PeriodTo);
		else
		{
			yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetPrevPeriodData());
			// On a fetch error the period label keeps whatever text the scene gave it.
			if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;
			periodText.GetComponent<Text>().text = "【終了】" + GameData.GetPeriodText(GameData.PrevPeriodData.PeriodFrom, GameData.PrevPeriodData.PeriodTo);
		}
	}

	//ボタン制御
	private void RankingButtonOnClick(RankingType type)
	{
		// StopAllCoroutines halts any earlier CreateRanking or InstantiateNode run before the new
		// one starts. Without it, two lists could fill nodeArray and the shared mesh at the same
		// time.
		Button[] tabButtons = { entiretyButton, interiorButton, prefecturesButton };
		StopAllCoroutines();
		StartCoroutine(CreateRanking(type));
		// Every tab is reset to offSprite, so only the tab matching the chosen type ends up with
		// onSprite.
		for (int i = 0; i < tabButtons.Length; i++)
		{
			tabButtons[i].gameObject.GetComponent<Image>().sprite = offSprite;
		}
		switch (type)
		{
			case RankingType.Ranking:
				entiretyButton.gameObject.GetComponent<Image>().sprite = onSprite;
				break;
			case RankingType.Ranking_PrefecturesId:
				interiorButton.gameObject.GetComponent<Image>().sprite = onSprite;
				break;
			case RankingType.PrefecturesRanking:
				prefecturesButton.gameObject.GetComponent<Image>().sprite = onSprite;
				break;
		}
	}

	/// <summary>
	/// Loads one ranking type and fills both the row list and the player's own summary panel. It
	/// stops silently at the first fetch that sets ErrFlg, and then leaves the old rows and old
	/// textures in place.
	/// </summary>
	private IEnumerator CreateRanking(RankingType type)
	{
		yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetEntryData());
		if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;

		// The mesh is dressed with the player's entry, and one frame is waited so the change is
		// visible before the camera renders it.
		yield return SingletonMonoBehaviour<EquipManager>.Instance.SetEntryDataEquip_Ranking(mesh, GameData.EntryData);
		yield return null;

		// The player's icon is captured here, before the list fetches begin re-dressing the mesh
		// for each row.
		Sprite mySprite = CreateIconSprite();
		switch (type)
		{
			case RankingType.Ranking:
				yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetRanking());
				if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;
				yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetMyRank());
				if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;
				// Row building runs as its own coroutine and is not awaited, so the summary panel
				// below is filled while the rows are still appearing.
				StartCoroutine(InstantiateNode());
				break;
			case RankingType.Ranking_PrefecturesId:
				yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetRanking_PrefecturesId());
				if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;
				yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetMyRank_PrefecturesId());
				if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;

				StartCoroutine(InstantiateNode());
				break;
			case RankingType.PrefecturesRanking:
				yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetPrefecturesRanking());
				if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;
				// The prefecture ranking needs three fetches: the list, the prefecture record, and
				// the player's prefecture rank.
				yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetPrefecturesRecordData());
				if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;
				yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetMyPrefecturesRank());
				if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg) yield break;

				InstantiateNode_Prefecture();
				break;
		}
		//前の表示で作ったアイコンのテクスチャを破棄する
		int oldIcons = icons.IndexOf(mySprite.texture);
		// Frees every texture recorded before this run's icon. For example, if icons holds [a, b,
		// c] from the last screen and this run adds d, IndexOf returns 3, so a, b and c are
		// destroyed and only d remains.
		for (int i = 0; i < oldIcons; i++) Destroy(icons[i]);
		icons.RemoveRange(0, oldIcons);
		if (type == RankingType.PrefecturesRanking)
		{
			myRankObj.SetActive(false);
			myPrefecturesRankObj.SetActive(true);
			myPrefecturesRankObj.transform.Find("Num/Text").GetComponent<Text>().text = GameData.PrefecturesRecordData.Rank.ToString();
			// Prefecture ids are 1-based, so id 1 maps to Prefecture_names[0].
			myPrefecturesRankObj.transform.Find("PrefectureName/Text").GetComponent<Text>().text = Database.Prefecture_names[GameData.PrefecturesRecordData.PrefecturesId - 1];
			myPrefecturesRankObj.transform.Find("Point/Text").GetComponent<Text>().text = GameData.PrefecturesRecordData.Point.ToString();
		}
		else
		{
			//マイデータを表示
			myRankObj.SetActive(true);
			myPrefecturesRankObj.SetActive(false);
			myRankObj.transform.Find("Rank/Text").GetComponent<Text>().text = GameData.EntryData.Rank.ToString();
			myRankObj.transform.Find("Name/Text").GetComponent<Text>().text = GameData.UserData.UserName;
			myRankObj.transform.Find("Level/Text").GetComponent<Text>().text = GetLevel(GameData.UserData.UserLevel);
			myRankObj.transform.Find("Win/Text").GetComponent<Text>().text = GameData.EntryData.Win.ToString() + "勝";
			myRankObj.transform.Find("Lose/Text").GetComponent<Text>().text = GameData.EntryData.Lose.ToString() + "敗";
			myRankObj.transform.Find("Point/Text").GetComponent<Text>().text = GameData.EntryData.Point.ToString();
			myRankObj.transform.Find("PrefectureName/Text").GetComponent<Text>().text = Database.Prefecture_names[GameData.EntryData.PrefecturesId - 1];
			myRankObj.transform.Find("PlayerIcon/Image").GetComponent<Image>().preserveAspect = true;
			myRankObj.transform.Find("PlayerIcon/Image").GetComponent<Image>().sprite = mySprite;
			myRankObj.transform.Find("Character/Image").GetComponent<Image>().preserveAspect = true;

			// The character picture loads asynchronously. It is assigned only if the load
			// succeeds; a failure just logs an error and leaves the old sprite.
			Autoya.AssetBundle_LoadAsset<Sprite>("Assets/AssetBundleMaterials/CharacterTexture/" + GameData.EntryData.GetCharacterUniqId() + ".png",
		(name, sprite) => { Debug.Log(name + "アセットの読み込み 成功"); myRankObj.transform.Find("Character/Image").GetComponent<Image>().sprite = sprite; },
		(name, err, reason, status) => { Debug.LogErrorFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status); });

			// Resets the badge to normalSprite first, so a rank outside 1 to 3 never keeps a medal
			// sprite from an earlier view.
			myRankObj.transform.Find("Rank").GetComponent<Image>().sprite = normalSprite;
			switch (GameData.EntryData.Rank)
			{
				case 1:
					myRankObj.transform.Find("Rank").GetComponent<Image>().sprite = oneSprite;
					break;
				case 2:
					myRankObj.transform.Find("Rank").GetComponent<Image>().sprite = twoSprite;
					break;
				case 3:
					myRankObj.transform.Find("Rank").GetComponent<Image>().sprite = threeSprite;
					break;
			}

			// An entry with Period 0 has its rank badge hidden.
			if (GameData.EntryData.Period == 0) myRankObj.transform.Find("Rank").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Rebuilds the player rows from GameData.EntryDataList. Each row's fields are filled at once,
	/// but its icon only after the mesh has been dressed for that entry and a frame has passed. The
	/// stopwatch therefore measures wall time including those frame waits.
	/// </summary>
	private IEnumerator InstantiateNode()
	{
		Stopwatch sw = new Stopwatch();
		sw.Start();
		if (nodeArray != null)
		{
			//前回読み込んだリストを削除
			for (int i = 0; i < nodeArray.Length; i++) Destroy(nodeArray[i]);
		}
		nodeArray = new GameObject[GameData.EntryDataList.Count];
		// Scrolls back to the top of the new list.
		scrollRect.verticalNormalizedPosition = 1;
		int num = 0;
		foreach (EntryData entryData in GameData.EntryDataList)
		{
			GameObject nodeObj = Instantiate(nodePrefab);
			nodeObj.transform.SetParent(nodeParent.transform, false);
			int c = 0;
			// Children are matched by position in the prefab, not by name. Positions 1 to 7 take
			// rank, prefecture, level, name, wins, losses and points, position 9 takes the
			// character picture, and the remaining children are left as the prefab made them.
			foreach (Transform child in nodeObj.transform)
			{
				c++;
				// Rows belonging to the logged-in user get the highlighted panel sprite.
				if (entryData.UserId == GameData.UserData.UserId)
				{
					nodeObj.GetComponent<Image>().sprite = myPanelSprite;
				}
				switch (c)
				{
					case 1:
						child.GetComponentInChildren<Text>().text = entryData.Rank.ToString();
						switch (entryData.Rank)
						{
							case 1:
								nodeObj.transform.Find("Num").GetComponent<Image>().sprite = oneSprite;
								break;
							case 2:
								nodeObj.transform.Find("Num").GetComponent<Image>().sprite = twoSprite;
								break;
							case 3:
								nodeObj.transform.Find("Num").GetComponent<Image>().sprite = threeSprite;
								break;
						}
						break;
					case 2:
						child.GetComponentInChildren<Text>().text = Database.Prefecture_names[entryData.PrefecturesId - 1];
						break;
					case 3:
						child.GetComponentInChildren<Text>().text = GetLevel(entryData.UserLevel);
						break;
					case 4:
						child.GetComponentInChildren<Text>().text = entryData.UserName;
						break;
					case 5:
						child.GetComponentInChildren<Text>().text = entryData.Win.ToString() + "勝";
						break;
					case 6:
						child.GetComponentInChildren<Text>().text = entryData.Lose.ToString() + "敗";
						break;
					case 7:
						child.GetComponentInChildren<Text>().text = entryData.Point.ToString();
						break;
					case 9:
						// The callback checks child because the row may already be destroyed by a
						// newer rebuild when the asset arrives; a destroyed Unity object compares
						// equal to null.
						Autoya.AssetBundle_LoadAsset<Sprite>("Assets/AssetBundleMaterials/CharacterTexture/" + entryData.GetCharacterUniqId() + ".png",
							(name, sprite) => { Debug.Log(name + "アセットの読み込み 成功"); if (child != null) child.GetChild(0).GetComponent<Image>().sprite = sprite; },
							(name, err, reason, status) => { Debug.LogErrorFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status); });
						break;
					case 10:
						break;
				}
			}
			nodeArray[num] = nodeObj;
			// Dresses the mesh with this row's entry and waits a frame before CreateIcon renders
			// it, so each icon shows its own entry's equipment.
			yield return SingletonMonoBehaviour<EquipManager>.Instance.SetEntryDataEquip_Ranking(mesh, entryData);
			yield return null;
			// CreateIcon does its work before its first yield, so row num has its icon as soon as
			// this returns.
			StartCoroutine(CreateIcon(num));

			num++;
		}
		sw.Stop();
		Debug.Log("トータル処理時間は" + sw.Elapsed.TotalMilliseconds + "ms");
	}

	/// <summary>
	/// Rebuilds the prefecture rows in a single frame. No icons are rendered, so there are no
	/// per-row waits. Children are filled by position: rank, prefecture name, then points.
	/// </summary>
	private void InstantiateNode_Prefecture()
	{
		if (nodeArray != null)
		{
			//前回読み込んだリストを削除
			for (int i = 0; i < nodeArray.Length; i++) Destroy(nodeArray[i]);
		}
		nodeArray = new GameObject[GameData.PrefecturesRecordDataList.Count];
		scrollRect.verticalNormalizedPosition = 1;
		int num = 0;
		foreach (PrefecturesRecordData recordData in GameData.PrefecturesRecordDataList)
		{
			GameObject nodeObj = Instantiate(nodePrefab_Prefectures);
			nodeObj.transform.SetParent(nodeParent.transform, false);
			int c = 0;
			foreach (Transform child in nodeObj.transform)
			{
				c++;
				// The row for the user's own prefecture gets the highlighted panel sprite.
				if (recordData.PrefecturesId == GameData.UserData.PrefecturesId)
				{
					nodeObj.GetComponent<Image>().sprite = myPanelSprite;
				}
				switch (c)
				{
					case 1:
						child.GetComponentInChildren<Text>().text = recordData.Rank.ToString();
						switch (recordData.Rank)
						{
							case 1:
								nodeObj.transform.Find("Num").GetComponent<Image>().sprite = oneSprite;
								break;
							case 2:
								nodeObj.transform.Find("Num").GetComponent<Image>().sprite = twoSprite;
								break;
							case 3:
								nodeObj.transform.Find("Num").GetComponent<Image>().sprite = threeSprite;
								break;
						}
						break;
					case 2:
						child.GetComponentInChildren<Text>().text = Database.Prefecture_names[recordData.PrefecturesId - 1];
						break;
					case 3:
						child.GetComponentInChildren<Text>().text = recordData.Point.ToString();
						break;
					case 4:
						break;
				}
			}
			nodeArray[num] = nodeObj;
			num++;
		}
	}

	private Sprite CreateIconSprite()
	{
		// A fresh 256x256 texture and render texture are made on every call; only the render texture
		// is released here. The camera's previous target is put back straight after rendering.
		Texture2D icon = new Texture2D(256, 256, TextureFormat.ARGB32, false);
		// Recorded before rendering so that CreateRanking can find it with IndexOf and free every
		// older texture.
		icons.Add(icon);
		RenderTexture rendTex = new RenderTexture(icon.width, icon.height, 24);
		RenderTexture formarRT = captchaCamera.targetTexture;
		captchaCamera.targetTexture = rendTex;
		captchaCamera.Render();
		captchaCamera.targetTexture = formarRT;
		// ReadPixels reads from RenderTexture.active, so the render texture has to be made active
		// first.
		RenderTexture.active = rendTex;
		icon.ReadPixels(new Rect(0, 0, icon.width, icon.height), 0, 0);
		icon.Apply();
		RenderTexture.active = null;
		Destroy(rendTex);
		// The sprite covers the whole 256x256 texture with its pivot at the centre.
		Sprite mySprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f));
		return mySprite;
	}

	/// <summary>
	/// Renders the mesh as it is dressed right now and puts the result into row num's
	/// PlayerIcon/Image. The caller must have dressed the mesh for that row first.
	/// </summary>
	private IEnumerator CreateIcon(int num)
	{
		var mySprite = CreateIconSprite();
		//対象GameObject内にページのスクリーンショットを添付する処理
		Image image = nodeArray[num].transform.Find("PlayerIcon/Image").GetComponent<Image>();
		image.preserveAspect = true;
		image.sprite = mySprite;
		yield break;
	}

	/// <summary>
	/// Destroys every icon texture still tracked, then asks Unity to unload assets nothing refers
	/// to any more.
	/// </summary>
	private void OnDestroy()
	{
		Debug.Log("OnDestroy()");
		foreach (Texture2D icon in icons) Destroy(icon);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Lets other objects halt loading and row building on this screen.
	/// </summary>
	public void StopCoroutines()
	{
		StopAllCoroutines();
	}
	/// <summary>
	/// Turns a level number into a rank label: 0 gives 初段, a negative level n gives the kanji for
	/// |n| plus 級, and a positive level n gives n + 1 plus 段. For example, -3 gives 三級 and 1 gives
	/// 二段.
	/// </summary>
	public static string GetLevel(int level)
	{
		string levelTxt = "";

		if (level == 0) return "初段";
		else if (level < 0)
		{
			levelTxt = "級";
			level = Mathf.Abs(level);
		}
		else if (level > 0)
		{
			level = level + 1;
			levelTxt = "段";
		}
		string result = toKansuji(level) + levelTxt;
		return result;

	}

	/// <summary>
	/// Writes a positive int in kanji numerals, reading digits from the lowest up. Here cnt is the
	/// digit position, cnt % 4 picks 十, 百 or 千, and cnt / 4 picks the 万 or 億 group. Zero digits are
	/// left out.
	/// </summary>
	static string toKansuji(int number)
	{
		if (number == 0)
		{
			return "〇";
		}

		string[] units = { "", "十", "百", "千" };
		string[] daiKurai = { "", "万", "億", "兆", "京" };
		string[] kansuji = { "", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

		string result = "";
		int cnt = 0;

		for (; number > 0; number /= 10)
		{
			int unit = cnt % 4;
			int digit = number % 10;
			// A group marker such as 万 is added only when that four-digit group is not all zero.
			// For example, 10001 gives 一万一.
			if (unit == 0 && (number % 10000) > 0)
			{
				result = daiKurai[cnt / 4] + result;
			}
			// A 1 in the tens, hundreds or thousands place writes only the unit, so 12 gives 十二
			// rather than 一十二.
			if (unit != 0 && digit == 1)
			{
				result = units[unit] + result;
			}
			else if (digit != 0)
			{
				result = kansuji[digit] + units[unit] + result;
			}
			++cnt;
		}
		return result;
	}
}
