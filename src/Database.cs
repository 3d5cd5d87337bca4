/*
 * Singleton that holds session data: per-region prefecture counts, prefecture names read from a
 * text asset, floor draw flags and the list of obtained character IDs. Start sets every floor
 * flag, then loads the saved ID list and the names. GetCharacter ignores duplicate IDs, and Save
 * writes the list under GetCharData before persisting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


//ゲーム中の必要データ保存
public class Database : SingletonMonoBehaviour<Database> {
    
	private int now_prefecture_num;
    private const int VOLUME_HOKKAIDOU = 1;
    private const int VOLUME_TOUHOKU = 6;
    private const int VOLUME_KANTOU = 7;
    private const int VOLUME_TYUBU = 9;
    private const int VOLUME_KINKI = 7;
    private const int VOLUME_TYUGOKU = 5;
    private const int VOLUME_SHIKOKU = 4;
    private const int VOLUME_KYUSH = 8;
	
	//エリア
	public static int area_num = 1;

	//都道府県名
	public static string[] Prefecture_names = new string[47];
	
	
	
	public static bool[] Floor_Flg_Table = new bool[47];

	//選択したキャラクター
	public System.Collections.Generic.List<CharacterData>[] Prefecturedata = new System.Collections.Generic.List<CharacterData>[PrefectureDataSize];//選択した県のキャラクターData
	
	void Start()
    {
		
		for(int i = 0; i < Floor_Flg_Table.Length; i++)
        {
			Floor_Flg_Table[i] = true; // 床の描画フラグ初期化（残像などを防ぐため）
		}

		Load ();
		LoadPrefectureNameByText();
	}
	
	void Update () {

    }
	
	
	//=====================================================
	
	
	public static int AREA_VOLUME = 8 ;
	/// <summary>
	/// The eight region counts in AreaLenth add up to 47, which matches this size.
	/// </summary>
	public static int PrefectureDataSize = 47 ;//全都道府県の都道府県データ(全員分含める)のサイズ
	public static int MaxAreaLenth = 8;
	
		//エリア毎のIDのオフセット用
    public static int[] AreaLenth = { VOLUME_HOKKAIDOU, VOLUME_TOUHOKU, VOLUME_KANTOU, VOLUME_TYUBU, VOLUME_KINKI, VOLUME_TYUGOKU, VOLUME_SHIKOKU, VOLUME_KYUSH };
    /// <summary>
    /// regionId is 1-based, so 1 reads AreaLenth[0]. Values outside 1 to 8 throw
    /// IndexOutOfRangeException.
    /// </summary>
    public int GetPrefectureVolume(int regionId)
    {
        return AreaLenth[regionId - 1];
    }

    /// <summary>
    /// Sums the counts of every region before AreaNum to give the first prefecture index of that
    /// region. For example, AreaNum 3 gives 1 + 6 = 7, and AreaNum 1 gives 0.
    /// </summary>
    public int GetOffSet(int AreaNum)
    {
        int num = 0;
        for (int i = 0; i < AreaNum - 1; ++i)
        {
            num += AreaLenth[i];
        }
        return num;
    }

    //テキストからリストへ都道府県名を格納
    public void LoadPrefectureNameByText()
    {
        string data = (Resources.Load("PrefectureName") as TextAsset).text;

        // Replaces the 47-slot array with one entry per line of the file, so its length follows
        // the file.
        Prefecture_names = data.Split('\n');
    }
	
	//捕獲したときにリストに保存する
    private List<string> GetCharcterDataID = new List<string>();

	

    public void GetCharacter (string id) {
		if (GetCharcterDataID.Contains(id))
			return;

		GetCharcterDataID.Add (id);
	}

	public void Save()
    {
		SaveData.SetList ("GetCharData", GetCharcterDataID);
        SaveData.Save();
	}

    public void Load()
    {
        // If nothing has been saved yet, this falls back to an empty list.
        GetCharcterDataID = SaveData.GetList("GetCharData", new List<string>());
    }

    private static GameObject obj = null;
}
