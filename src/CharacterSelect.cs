/*
 * Lets the player pick a character. It builds one button per prefecture of the user's region, asks
 * the server for the characters of the pressed prefecture, and makes one node per character. Each
 * node's sprite and description then load asynchronously into a SelectCharacterData held in
 * scdHashTable under its CharacterId. Picking a node shows the detail panel from that entry, and
 * the decision button either registers a new user or adds the character to the existing user's
 * list, then changes scene. buildNum ensures only the latest prefecture request builds nodes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using AutoyaFramework;
using AutoyaFramework.AssetBundles; //AB通信
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class SelectCharacterData
{
	public Sprite sprite = null;
	public string permission_no = "";
	public string name = "";
    public string text = "";
}

public class CharacterSelect : MonoBehaviour
{
	[SerializeField]
	private GameObject buttonPrefab;
	[SerializeField]
	private GameObject nodePrefab;
	[SerializeField]
	private GameObject buttonParent;
	[SerializeField]
	private GameObject nodeParent;
    /// <summary>
    /// Static, so it outlives this component; filled from user data only while empty and updated by
    /// ExecuteProcess, it marks which node gets SelectCursor.
    /// </summary>
    private static string CurrentChatacterUniqId = string.Empty;

	private const int buttonVolume = 3; //	地方区分ボタンの数を定義

	private GameObject[] nodeArray; //こくちょうボタンの数を代入する配列
	/// <summary>
	/// Keys are CharacterId values, not list indexes; LoadAsset stores one entry per character and
	/// SetCharacterOnDisp polls it.
	/// </summary>
	private Hashtable scdHashTable = new Hashtable();
	public GameObject charaDisp;
	public GameObject decisionButton;
	public GameObject text;

	private SelectCharacterData[] scdArray;
	/// <summary>
	/// Each InstantiateNode call increments it and keeps its own copy; a run whose copy no longer
	/// matches after the server wait stops.
	/// </summary>
	private int buildNum; //キャラクター生成の回数(後から押された都道府県の生成だけを残す)
	public Transform Cursor;
	public Transform SelectCursor;


	[SerializeField]
	private Sprite SelectPrefectureButtonImage;
	[SerializeField]
	private Sprite DontSelectPrefectureButtonImage;

	[SerializeField]
	private GameObject CharacterScrollContent;

	/// <summary>
	/// These three are written by SetCharacterIdAll and compared in SearchSelectCharacter to
	/// restore the cursor.
	/// </summary>
	[SerializeField]
	private int SelectCharacterRegionId;
	[SerializeField]
	private int SelectCharacterPrefectureId;
	[SerializeField]
	private int SelectCharacterCharacterId;

	void Start()
	{
        if (CurrentChatacterUniqId == string.Empty)
        {
            CurrentChatacterUniqId = GameData.UserData.GetCharacterUniqId();
        }

		InstantiatePrefectureButton(GameData.UserData.RegionId); //都道府県ボタン生成	

		StartCoroutine(SetFirstCharacter()); //最初のキャラクターを表示

		SingletonMonoBehaviour<Database>.Instance.GetOffSet(GameData.UserData.RegionId); //ローカルDBから都道府県オフセット値を取ってくる(都道府県ソート時の値が不正確防止)

		ObjectEnebleInit();
	}

	IEnumerator SetFirstCharacter()
	{
		// Matches the ID that InstantiatePrefectureButton gives button 0 (0 + offset + 1).
		var tmpPrefectureId = SingletonMonoBehaviour<Database>.Instance.GetOffSet(GameData.UserData.RegionId) + 1;
		// Waits for the whole node build, so hashtable entries exist before the first character is
		// shown.
		yield return SetPrefectureButton(tmpPrefectureId, 0); //初期値の都道府県ボタンを押す状態にして、キャラ生成

		// CharacterId 1, which CursurOnEnable maps to the first child (index 0).
		StartCoroutine(SetCharacterOnDisp(1)); //0番目のキャラを表示
	}

	private void ObjectEnebleInit()
	{
		charaDisp.SetActive(false);
		decisionButton.SetActive(false);
	}


	/// <summary>
	/// 都道府県ボタン生成
	/// </summary>
	/// <param name="regionId">地方ID</param>
	private void InstantiatePrefectureButton(int regionId)
	{
		/*
		ローカルDBから都道府県数、都道府県オフセット値をもらい、必要なキャラクターを表示
		*/
		var prefectureVolume = SingletonMonoBehaviour<Database>.Instance.GetPrefectureVolume(regionId); //都道府県数を外部ローカルDBからもらう
		UnityEngine.Debug.Log ("volume"+prefectureVolume);

		var tmpPrefectureOffSet = SingletonMonoBehaviour<Database>.Instance.GetOffSet(regionId); //Prefecturesの都道府県オフセット値(先頭の都道府県のID)をもらう
		UnityEngine.Debug.Log ("offset"+tmpPrefectureOffSet);
		
		for(var i = 0; i < prefectureVolume; i++)
		{
			var instButton = Instantiate(buttonPrefab);	//都道府県ボタンを複製
			instButton.transform.SetParent(buttonParent.transform, false); //親オブジェクトをつける
			// Example: offset 7, i 0 gives ID 8 and the name at Prefecture_names[7].
			var prefectureId = i + tmpPrefectureOffSet + 1; //prefectureIdはオフセットを足して求める

			//デバッグ用
			Debug.Log ("prefectureIdは" + prefectureId);

			//都道府県名をテキストに当てはめる
			instButton.transform.Find("Text").gameObject.GetComponent<Text>().text = Database.Prefecture_names[prefectureId - 1];

			// The for variable i is one variable shared by all iterations, so the lambda needs
			// this per-iteration copy.
			int ii = i;
			instButton.GetComponent<Button>().onClick.AddListener(() => PrefectureButtonOnClick(prefectureId, ii)); //ボタンを押したときに都道府県Idを送る
		}
	}


	// クリックイベント：都道府県ボタンクリック
	public void PrefectureButtonOnClick(int prefectureId, int buttonNum)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");

		// buttonNum is the child index among buttonParent's children.
		ChangePrefectureButtonColor(buttonNum); //選んだ都道府県のボタンを赤色にする

		GameData.UserData.PrefecturesId = prefectureId; //Unityローカルに都道府県Idを保存(この数値は描画用データベースから取ってくる)
		Debug.Log (prefectureId);
		scdArray = null;
		// Not awaited, so quick presses start several runs; buildNum lets only the newest one
		// build nodes.
		StartCoroutine(InstantiateNode(prefectureId)); //その都道府県のキャラクターを生成(DBアクセスのため処理が遅い→コルーチンで)
	}

	/// <summary>
	/// 最初に表示する都道府県のボタンを押し状態に変更する。合わせて、キャラクターを生成する
	/// </summary>
	/// <returns></returns>
	IEnumerator SetPrefectureButton(int prefectureId, int buttonNum)
	{
		ChangePrefectureButtonColor(buttonNum); //選んだ都道府県のボタンを赤色にする
		GameData.UserData.PrefecturesId = prefectureId; //Unityローカルに都道府県Idを保存(この数値は描画用データベースと合っていなければならない)
		scdArray = null;
		yield return InstantiateNode(prefectureId); //その都道府県のキャラクターを生成(DBアクセスのため処理が遅い→コルーチンで)
	}


	IEnumerator SetCharacterOnDisp(int num)
	{
		CursurOnEnable(num);
		Debug.Log(num);
		GameData.UserData.CharacterId = num;

        SetCharacterIdAll();

        SelectCharacterData data = new  SelectCharacterData();
        // data starts as an empty non-null entry so the loop runs at least once; it ends when the
        // description fills text, when the failure handler sets text to null, or when no entry
        // exists for num and the Hashtable returns null.
        while (data != null && data.text == "")
        {
			data = (SelectCharacterData)scdHashTable[num];
            yield return null;
        }
        if (data == null) yield break; //このIdのキャラクターがいない

        SetCharaDispData(data, num);
	}


    /// <summary>
    /// 選択中のキャラクターIDを保持する
    /// </summary>
    private void SetCharacterIdAll()
    {
		SelectCharacterRegionId = GameData.UserData.RegionId;
		SelectCharacterPrefectureId = GameData.UserData.PrefecturesId;
		SelectCharacterCharacterId = GameData.UserData.CharacterId;
    }

    private void SetCharaDispData(SelectCharacterData data, int num)
    {
        //ボタンをアクティブにする
        charaDisp.SetActive(true);
        decisionButton.SetActive(true);

        //キャラ設定//
        charaDisp.transform.Find("base/Image").GetComponent<Image>().preserveAspect = true;
        charaDisp.transform.Find("base/Image").GetComponent<Image>().sprite = data.sprite;
        charaDisp.transform.Find("base/NameBack/NameText").GetComponent<TextMeshProUGUI>().text = "名前：" + data.name;
        charaDisp.transform.Find("base/InfoText").GetComponent<TextMeshProUGUI>().text = "ご当地：" + data.text;
        charaDisp.transform.Find("base/ApprovalNumberText").GetComponent<Text>().text = data.permission_no;

		// All three overlays are hidden first so that, when switching characters, only the one for
		// the exact current name stays on.
		charaDisp.transform.Find("base/Image/una").gameObject.SetActive(false);
		charaDisp.transform.Find("base/Image/ieyasu").gameObject.SetActive(false);
		charaDisp.transform.Find("base/Image/naotora").gameObject.SetActive(false);

        if(data.name == "うながっぱ")
            charaDisp.transform.Find("base/Image/una").gameObject.SetActive(true);
        else if(data.name == "出世大名家康くん")
            charaDisp.transform.Find("base/Image/ieyasu").gameObject.SetActive(true);
        else if(data.name == "出世法師直虎ちゃん")
            charaDisp.transform.Find("base/Image/naotora").gameObject.SetActive(true);

        ChackCurrentSelectCharacter(ConvertUniqId(num));

        // 決定ボタン//
        decisionButton.GetComponent<Button>().onClick.RemoveAllListeners();
        decisionButton.GetComponent<Button>().onClick.AddListener(() => DecisionButtonOnClick());
    }


    /// <summary>
    /// 都道府県ボタンをそれぞれ色を変える
    /// </summary>
    /// <param name="buttonNum">押されたデータベースの都道府県のIndex</param>
	private void ChangePrefectureButtonColor(int buttonNum)
	{
		var i = 0;
		foreach(Transform child in buttonParent.transform)
		{
			// Only the child at buttonNum gets the selected image; all others get the unselected
			// one.
			child.GetComponent<Image>().sprite = ( i == buttonNum ) ? SelectPrefectureButtonImage : DontSelectPrefectureButtonImage;
			i++;
		}
	}

	//　クリックイベント：キャラクターボタンクリック
	public void CharacterButtonOnClick(int num)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");

		Debug.Log(num);
		CursurOnEnable(num);
		GameData.UserData.CharacterId = num; //Unityローカルにキャラ番号を保存
        SetCharacterIdAll();

		// Reads the entry once without waiting, so the panel shows whatever the loads have filled
		// so far.
		SelectCharacterData data = (SelectCharacterData)scdHashTable[num];
        SetCharaDispData(data, num);
	}


	private void SearchSelectCharacter()
	{
		UserData user = GameData.UserData;

		// The cursor is restored only when the user's region and prefecture still match those of
		// the last selected character.
		if(user.RegionId != SelectCharacterRegionId)
			return;
		
		if(user.PrefecturesId != SelectCharacterPrefectureId)
			return;

        // Checks IDs 1 through Count, e.g. Count 5 and stored ID 3 calls CursurOnEnable(3) and
        // moves the cursor to child index 2.
        for (int i = 1; i < GameData.CharacterDataList.Count + 1; i++)
        {
            if (i == SelectCharacterCharacterId)
            {
                CursurOnEnable(i);
                return;
            }
        }
	}


    private void ChackCurrentSelectCharacter(string id)
    {
    }


    /// <summary>
    /// キャラクターUniqIdに変更する
    /// </summary>
    /// <param name="characterId">キャラクターID</param>
    private string ConvertUniqId(int characterId)
    {
        // {0:00} pads to two digits, e.g. region 3, prefecture 12, character 5 gives "03_12_05".
        return string.Format("{0:00}", GameData.UserData.RegionId) + "_" + string.Format("{0:00}", GameData.UserData.PrefecturesId) + "_" + string.Format("{0:00}", characterId);
    }

	/// <summary>
	/// カーソル移動（選択中のキャラクター）
	/// </summary>
	/// <param name="num"> キャラクターのId </param>
	private void CursurOnEnable(int num)
	{

		var i = 0;
		foreach( Transform parent in CharacterScrollContent.transform )
			{
				// Zeroing position and setting scale one centers the cursor on the node; if num is
				// out of range, the cursor is not moved.
				if(num - 1 == i)
				{
					Cursor.parent = parent;
					Cursor.localPosition = Vector3.zero;
                    Cursor.localScale = Vector3.one;
					return;
				}
				i++;
			}
	}

	// クリックイベント：決定ボタン
	public void DecisionButtonOnClick()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");

		// Only the yes callback acts: it starts ExecuteProcess, and the no handler is null.
		var prefab = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox"));
		prefab.GetComponent<MessageBoxManager>().Initialize_YesNo("このキャラクターで\nいいですか？",
			()=> {
				StartCoroutine(ExecuteProcess());
			},
			null
		);
	}

	// クリックイベント：戻るボタン
	public void ReturnButtonOnClick()
	{
		SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("04_SelectArea" , 0.3f, true); //「ちいきさがし」に戻る
	}


	/// <summary>
	/// 初回での設定 or 初回以外での機種変想定
	/// 最初からデータがあったかもしれないのでサーバに確認する感じ
	/// </summary>
	/// <returns></returns>
	IEnumerator ExecuteProcess()
	{
		// StartCoroutine by name is not awaited here, so for a new user the line after the if/else
		// runs at once.
		if(GameData.UserData.UserId == 0)
		{
			// ほんとに新規ならInsertしてあげる
			StartCoroutine("InsertUserData");
		}
		else
		{
			//もしクリックしたキャラクターがマイキャラリストにいなかったら
			if(!GameData.UserData.MyCharacterDataList.Contains(GameData.UserData.GetCharacterUniqId()))
				GameData.UserData.MyCharacterDataList.Add(GameData.UserData.GetCharacterUniqId());

			yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateMyCharacterData());
			// On a server error the coroutine stops before the scene change and before the static
			// uniqId is updated.
			if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg)
				yield break;
			//ホーム画面へ
			SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f, false);
		}
        CurrentChatacterUniqId = GameData.UserData.GetCharacterUniqId();
	}

	IEnumerator InsertUserData()
	{
		//入会
		yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.InsertNewUser(GameData.UserData.UserName, GameData.UserData.RegionId, GameData.UserData.PrefecturesId, GameData.UserData.CharacterId));
		// Each server step stops the sequence on ErrFlg, so the local save and scene change happen
		// only after all three calls succeed.
		if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg)
			yield break;

		//入会したので、ユーザー情報の取得
		yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetUserData(GameData.UserData.UserId));
		if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg)
			yield break;

		//もしクリックしたキャラクターがマイキャラリストにいなかったら
		GameData.UserData.MyCharacterDataList.Add(GameData.UserData.GetCharacterUniqId());

		//マイキャラ情報の登録
		yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.InsertMyCharacterData());
		if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg)
			yield break;

		// ユーザー情報を保存する
		SaveData.SetClass<UserData>("PlayerUserData", GameData.UserData);
		SaveData.Save();

		// 角丸の設定へ遷移
		SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("15_EquipSelect", 0.3f, false);
	}

	/// <summary>
	/// キャラクター生成
	/// </summary>
	/// <param name="prefectureId"></param>
	IEnumerator InstantiateNode(int prefectureId)
	{
		var build = ++buildNum;

		// Cursors may be children of old nodes; unparenting them first keeps them from being
		// destroyed along with those nodes.
		ReleaseParent();

		//もし前に生成したキャラボタンのオブジェクトがあったら(都道府県を切り替えたとき用)
		if(nodeArray != null)
		{
			for(var i = 0; i < nodeArray.Length; i++)
			{
				Destroy(nodeArray[i]);
			}
		}

        //キャラクターリストの初期化
        GameData.CharacterDataList = new List<CharacterData>();
        UnityEngine.Debug.Log("初期化しました。リストの数は" + GameData.CharacterDataList.Count);


		//サーバからCHARACTERテーブル取る
		yield return SingletonMonoBehaviour<DBAccessManager>.Instance.GetCharacterData_PrefecturesId(prefectureId);
		if (SingletonMonoBehaviour<DBAccessManager>.Instance.ErrFlg)
			yield break;
		//問い合わせ中に別の生成が始まっていたら、そちらに任せる
		if (build != buildNum)
			yield break;

        UnityEngine.Debug.Log("リストの数は" + GameData.CharacterDataList.Count);

		//	こくちょうボタンの数を代入する配列作る
		nodeArray = new GameObject[GameData.CharacterDataList.Count]; //キャラクターの数だけ生成
		scdArray = new SelectCharacterData[GameData.CharacterDataList.Count]; //キャラクターの数

		// CHARACTERテーブルの数(リスト)だけForeachする
		{
			var i = 0;
			foreach (CharacterData element in GameData.CharacterDataList)
			{
				//ボタンのプレハブを複製
				var node = Instantiate(nodePrefab);

				node.GetComponent<Image>().preserveAspect = true;
				
				//親オブジェクトをつける
				node.transform.SetParent(nodeParent.transform, false);
				// foreach gives each iteration its own element, so each button sends its own
				// CharacterId.
				node.GetComponent<Button>().onClick.AddListener(() => CharacterButtonOnClick(element.CharacterId)); //ボタンを押したときにキャラクターIdを送る
				nodeArray[i] = node;

				string charId = GameData.CharacterDataList[i].UniqId;

				//引数にidを与える
				StartCoroutine(LoadAsset(i, charId, element.CharacterId)); //外を変えられないのでコルーチン

				// SelectCursor marks the character last confirmed, while Cursor marks the one
				// being viewed.
				if(GameData.CharacterDataList[i].UniqId == CurrentChatacterUniqId)
				{
					SelectCursor.parent = node.transform;
					SelectCursor.localPosition = Vector3.zero;
                	SelectCursor.localScale = Vector3.one;
				}
				i++;
			}
		}
		SearchSelectCharacter(); //保存データに基づく選択中キャラクター
	}

	private void ReleaseParent()
	{
		Cursor.parent = null;
		SelectCursor.parent = null;
	}

	IEnumerator LoadAsset(int cnt, string str, int key)
	{
		Stopwatch sw = new Stopwatch();
		//時間計測開始
		sw.Start();


		SelectCharacterData scd = new SelectCharacterData();
		// Unity's destroyed objects compare equal to null, so a sprite arriving after a prefecture
		// switch is not applied to a destroyed node.
		var node = nodeArray[cnt]; //読み込み中に都道府県が替わっても、このボタンにだけ設定する
		//キャラクター画像を読み取る
		string pictureStr = "Assets/AssetBundleMaterials/CharacterTexture/"+ str + ".png"; //テクスチャ画像管理場所
		Autoya.AssetBundle_LoadAsset<Sprite>(pictureStr, (name, sprite) =>
		{
			//読み込み成功
			Debug.Log(name + "アセットの読み込み 成功");
			if (node != null) node.GetComponent<Image>().sprite = sprite;
			// scd is the same object stored in the hashtable, so values written by late callbacks
			// still reach SetCharacterOnDisp.
			scd.sprite = sprite;
		},
		(name, err, reason, status) =>
		{
			//読み込み失敗
			Debug.LogFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
		});


		//キャラクター名前と地方を読みとる
		string descriptionStr = "Assets/AssetBundleMaterials/Descriptions/"+ str + "_descriptions.txt";
		Autoya.AssetBundle_LoadAsset<TextAsset>(descriptionStr, (name, orgText) =>
		{

			Debug.Log(name + "アセットの読み込み 成功");

			//文字列をjsonに変換
			string[] data = orgText.text.Split('\n');
			string json = "";

			foreach( string line in data )
			{
				// Empty lines and lines containing "(" are dropped; the rest are joined and parsed
				// as NeedCharacterData JSON.
				if(line == "") continue;
				if(line.Contains("(")) continue;
				json += line;
			}
			
			NeedCharacterData ncd = JsonUtility.FromJson<NeedCharacterData>(json);


			scd.name = ncd.name;
			scd.text = ncd.city_name;
			scd.permission_no = ncd.permission_no;

            //時間を止める
		    sw.Stop();

		    UnityEngine.Debug.Log("処理時間は" + sw.Elapsed.TotalMilliseconds + "ms");

		},
		(name, err, reason, status) =>
		{
			Debug.LogFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
			// null differs from "", so this ends the wait loop in SetCharacterOnDisp.
			scd.text = null; //失敗でも表示待ちを終わらせる
		});

        // Stored right away, before either callback may have filled it.
        scdHashTable[key] = scd; //ハッシュテーブルへキャラクター情報一時保存(キーは大きい値をとるので注意)

		yield break;
	}
}
