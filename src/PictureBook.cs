/*
 * Builds a collection screen for characters and prefecture tickets. It creates one grid node per
 * character in GameData.CharacterDataList and loads each node's sprite and description from asset
 * bundles. Characters not in the owned list are dimmed. Tapping an owned character opens a detail
 * panel, and tapping an unowned one offers to trade five tickets for it. Start kicks off the
 * node-building coroutines before the owned list arrives, and the character grid waits on that
 * list. The arrays nodeArray and pbcdArray share an index with GameData.CharacterDataList, and
 * currentCharacterNum and movingID carry the selected character from the detail panel to the link
 * and move actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using DG.Tweening;
using AutoyaFramework;
using System;

public class PictureBook : MonoBehaviour
{
    [SerializeField]
    private GameObject scrollView_Character;
    [SerializeField]
    private GameObject scrollView_Ticket;

    [SerializeField]
    private GameObject nodePrefab_Character;
    [SerializeField]
    private GameObject nodePrefab_Ticket;

    [SerializeField]
    private GameObject nodeParent_Character;

    [SerializeField]
    private GameObject nodeParent_Ticket;

    /// <summary>
    /// One grid node per character, at the same index as GameData.CharacterDataList and pbcdArray.
    /// </summary>
    private GameObject[] nodeArray;
    private GameObject[] nodeArray_Ticket;

    public ScrollRect scrollRect;

    /// <summary>
    /// Each entry is created by LoadAsset and then filled in later by its asset callbacks, so
    /// fields stay empty or null until the loads finish.
    /// </summary>
    private PictureBookCharacterData[] pbcdArray;

    public GameObject charaDisp;

    /// <summary>
    /// Stays null until Start finishes fetching owned character ids; InstantiateNode_Character
    /// waits on that before building nodes.
    /// </summary>
    private List<string> getCharaList;
    /// <summary>
    /// Index of the character shown in the detail panel. TurnThePage, MovingButtonOnClick and
    /// LinkButtonOnClick read it.
    /// </summary>
    private int currentCharacterNum;

    public Sprite GetCharaBack;
    public Sprite RegionFreamHokkaido;
    public Sprite RegionFreamTouhoku;
    public Sprite RegionFreamKantou;
    public Sprite RegionFreamTyubu;
    public Sprite RegionFreamKansai;
    public Sprite RegionFreamTyugoku;
    public Sprite RegionFreamShikoku;
    public Sprite RegionFreamKyushu;

    /// <summary>
    /// Detail panel backgrounds, indexed by RegionId - 1 like RegionFream.
    /// </summary>
    public Sprite[] InfoRegionFream = new Sprite[8];

    [SerializeField]
    private Image BackGroundBookImage;

    /// <summary>
    /// mask_color dims unowned character images; clear_color (white) shows a sprite with its own
    /// colours.
    /// </summary>
    private Color mask_color = new Color(0.3f,0.3f,0.3f);
    private Color clear_color = new Color(1.0f,1.0f,1.0f);

    /// <summary>
    /// Index 0..7 holds the frame for RegionId 1..8, filled by IntoFreamAll.
    /// </summary>
    private Sprite[] RegionFream = new Sprite[8];

    /// <summary>
    /// Height of one grid row; RegionButtonOnClick assumes four nodes per row.
    /// </summary>
    private const int ROWSPACE = 230;

    /// <summary>
    /// Region, prefecture and character ids parsed from the displayed character's uniq id, later
    /// written to user data by ConfirmMoving.
    /// </summary>
    private int[] movingID = new int[3];


    [SerializeField]private Button movingButton;

    /// <summary>
    /// IntoFreamAll must run first, because InstantiateNode_Character reads RegionFream for every
    /// node frame.
    /// </summary>
    IEnumerator Start()
    {
        IntoFreamAll();

        // Started before getCharaList is set; the coroutine waits for it internally.
        StartCoroutine(InstantiateNode_Character());
        StartCoroutine(InstantiateNode_Ticket());

        this.charaDisp.SetActive(false);

        movingButton.onClick.AddListener(()=>{
            StartCoroutine(MovingButtonOnClick());
        });

        yield return StartCoroutine(DBAccessManager.Instance.GetMyCharacterData());
        if(DBAccessManager.Instance.ErrFlg){yield break;}
        // Setting this list lets the waiting InstantiateNode_Character continue. On a fetch error
        // it stays null.
        this.getCharaList = GameData.UserData.MyCharacterDataList;
    }

    //各地方フレームをすべて入れる
    private void IntoFreamAll()
    {
        RegionFream[0] = RegionFreamHokkaido;
        RegionFream[1] = RegionFreamTouhoku;
        RegionFream[2] = RegionFreamKantou;
        RegionFream[3] = RegionFreamTyubu;
        RegionFream[4] = RegionFreamKansai;
        RegionFream[5] = RegionFreamTyugoku;
        RegionFream[6] = RegionFreamShikoku;
        RegionFream[7] = RegionFreamKyushu;
    }

    //ページをめくる処理
    public void TurnThePage(int direction)
    {
        PictureBookCharacterData pbcd;
        int cnt = 0;
        //取得したキャラクターが現れるまで。
        do
        {
            int serchIndex;
            // Offset already walked. With direction -1 and cnt 2 this is -2, so the candidate is
            // current - 3.
            int temp = cnt * direction;

            if (this.currentCharacterNum + temp + direction < 0)
            {
                // Wraps below zero. With Length 10, current 0 and direction -1, the first
                // candidate is 10 + 0 + 0 - 1 = 9. One added Length is enough because |temp +
                // direction| never exceeds Length when direction is 1 or -1.
                serchIndex = pbcdArray.Length + this.currentCharacterNum + temp + direction;
            }
            else
            {
                // Wraps past the end. With Length 10, current 9 and direction 1, the candidate is
                // 10 % 10 = 0.
                serchIndex = (this.currentCharacterNum + temp + direction) % pbcdArray.Length;
            }

            pbcd = this.pbcdArray[serchIndex];

            // CharacterButtonOnClick updates currentCharacterNum, but the loop keeps its start
            // point because the condition below ends the loop on this hit.
            if (pbcd.getflg)
            {
                CharacterButtonOnClick(serchIndex);
            }
            cnt++;

        } while (pbcd.getflg == false && cnt < this.pbcdArray.Length);
    }

    //全部取得
    private IEnumerator GetAll()
    {   
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");
        yield return StartCoroutine(DBAccessManager.Instance.GetCharacterData_All(0));    
        if(DBAccessManager.Instance.ErrFlg){yield break;}

        // Every character id not yet owned is appended to the owned list, then the scene reloads so
        // the book is rebuilt from saved data.
        foreach(CharacterData cd in GameData.CharacterDataList)
        {
            // Skips ids already owned, so the list gets no duplicates.
            if(GameData.UserData.MyCharacterDataList.Contains(cd.UniqId)){continue;}
            GameData.UserData.MyCharacterDataList.Add(cd.UniqId);
        }

        yield return StartCoroutine(DBAccessManager.Instance.UpdateMyCharacterData());
        if(DBAccessManager.Instance.ErrFlg){yield break;}
        // Reloading the active scene re-runs Start, which refetches data and recreates all nodes.
        var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        UnityEngine.SceneManagement.SceneManager.LoadScene( scene.name );

    }

    //キャラクタの読み込みリストに追加
    private IEnumerator InstantiateNode_Character()
    {
        // The list is cleared before the fetch. The arrays below are sized from whatever it holds
        // once the fetch and the owned-list wait are done.
        GameData.CharacterDataList = new List<CharacterData>();
        Debug.Log("初期化しました。リストの数は"+GameData.CharacterDataList.Count);
        yield return DBAccessManager.Instance.GetCharacterData_All();
        if(DBAccessManager.Instance.ErrFlg){yield break;}
        //所持キャラクターのリストが届くまで待つ（読み込みのコールバックとボタンが使う）
        yield return new WaitUntil(() => getCharaList != null);
        Debug.Log("リストの数は"+GameData.CharacterDataList.Count);

        nodeArray = new GameObject[GameData.CharacterDataList.Count];
        pbcdArray = new PictureBookCharacterData[GameData.CharacterDataList.Count];
        for (int i = 0; i < GameData.CharacterDataList.Count; i++)
        {
            GameObject node = Instantiate(this.nodePrefab_Character, nodeParent_Character.transform);
            node.GetComponent<Image>().preserveAspect = true;
            // RegionId 1..8 selects frame 0..7. Any other value is out of range and throws.
            node.transform.Find("Fream").GetComponent<Image>().sprite = RegionFream[GameData.CharacterDataList[i].RegionId - 1];
            string uniqID = GameData.CharacterDataList[i].UniqId;
            // A per-iteration copy, so each listener captures its own index instead of the shared
            // loop variable.
            int tmp = i;

            node.GetComponent<Button>().onClick.AddListener(() =>
            {
                CharacterButtonOnClick(tmp);
            });

            nodeArray[i] = node;
            // Loads this node's sprite and description; the callbacks fill nodeArray[i] and
            // pbcdArray[i].
            StartCoroutine(LoadAsset(uniqID,i));
        }
    }

    /// <summary>
    /// Rebuilds the ticket grid, one node per prefecture. ExecuteProcess calls it again after
    /// spending tickets.
    /// </summary>
    private IEnumerator InstantiateNode_Ticket(){
        // Destroys nodes from an earlier build first, so counts are not shown twice.
        if(nodeArray_Ticket != null){
            for(int i = 0; i < nodeArray_Ticket.Length; i++){
                Destroy(nodeArray_Ticket[i]);
            }
        }

        nodeArray_Ticket = new GameObject[Database.PrefectureDataSize];
        for(int i = 0; i < Database.PrefectureDataSize; i++){
            GameObject node = Instantiate(this.nodePrefab_Ticket, nodeParent_Ticket.transform);
            // The ":00" format pads to two digits, so i = 0 loads list_ticket01 and i = 11 loads
            // list_ticket12.
            node.transform.Find("TicketImage").GetComponent<Image>().sprite
            = Resources.Load("UI/09_PictureBook/list_ticket" + $"{i + 1:00}", typeof(Sprite)) as Sprite;
            node.transform.Find("Text").GetComponent<TextMeshProUGUI>().text
            = "×" + GameData.UserData.MyItemData.PossessionItemList_Ticket[i].ToString();
            this.nodeArray_Ticket[i] = node;
        }
        // Has no waiting step, so the whole build runs during the StartCoroutine call.
        yield break;
    }

    //「すべて取得」を押した時
    public void GetAllButtonOnClick()
    {
        StartCoroutine(GetAll());
        
    }

    //地方ボタンを押した時
    public void RegionButtonOnClick(int num)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");
        this.scrollView_Character.SetActive(true);
        this.scrollView_Ticket.SetActive(false);
        this.charaDisp.SetActive(false);
        for (int i = 0; i < GameData.CharacterDataList.Count; i++)
        {
            if (GameData.CharacterDataList[i].RegionId == num+1)
            {
                RectTransform content = this.nodeParent_Character.GetComponent<RectTransform>();
                // Integer division gives the row. Character index 9 is row 2, so the content moves
                // to y = 460.
                int yPos = ROWSPACE * (i / 4);
                content.anchoredPosition = new Vector3(content.anchoredPosition.x, yPos);

                // Removes leftover inertia so the scroll stays at the position set here.
                StartCoroutine(ScrollStop(scrollRect));
                return;
            }
        }

    }

    //チケットボタンを押した時
    public void TicketButtonOnClick()
    {
        this.scrollView_Character.SetActive(false);
        this.scrollView_Ticket.SetActive(true);
        this.charaDisp.SetActive(false);
    }

    //左ボタンを押した時
    public void CharacterButtonOnClick(int num)
    {
        // For an unowned id this offers the ticket trade. For an owned one it fills the detail
        // panel from pbcdArray[num], which may still be partly empty if its loads have not
        // finished.
        var uniqId = GameData.CharacterDataList[num].UniqId;
        //取得済みキャラクターかどうか
        if (getCharaList.Contains(uniqId) == false)
        {
            //未取得のキャラクターを押した場合キャラ取得
            var messageBox = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox")).
            GetComponent<MessageBoxManager>();
            messageBox.Initialize_YesNo("この県のチケットを\n"+"5枚使用して\nこのキャラクターを\n取得しますか？", () =>
            {
                // Runs only if the player confirms; the ticket check happens there.
                ExecuteProcess(num, uniqId);
            }, null);
        }
        else
        {
            //既に撮ったキャラクターの図鑑を開いた場合
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");
            currentCharacterNum = num;
            charaDisp.SetActive(true);
            charaDisp.transform.Find("Image").GetComponent<Image>().preserveAspect = true;
            charaDisp.transform.Find("Image").GetComponent<Image>().sprite = pbcdArray[num].img;
            charaDisp.transform.Find("NameText").GetComponent<TextMeshProUGUI>().text = pbcdArray[num].name;
            charaDisp.transform.Find("PrefectureText").GetComponent<TextMeshProUGUI>().text = pbcdArray[num].prefecture_name;
            charaDisp.transform.Find("CityText").GetComponent<TextMeshProUGUI>().text = pbcdArray[num].city_name;
            charaDisp.transform.Find("ApprovalNumberText").GetComponent<TextMeshProUGUI>().text = pbcdArray[num].permission_no;
            TextMeshProUGUI s = charaDisp.transform.Find("Scroll View/Viewport/Content").GetComponent<TextMeshProUGUI>();
            s.text = pbcdArray[num].description;
            // Moves the description back to its top for each newly opened character.
            s.gameObject.transform.localPosition = Vector2.zero;
            charaDisp.GetComponent<Image>().sprite
             = InfoRegionFream[GameData.CharacterDataList[num].RegionId - 1];
             BackGroundBookImage.enabled = false;

            StartCoroutine(ScrollStop(charaDisp.transform.Find("Scroll View").GetComponent<ScrollRect>()));
            // All three marks are hidden first, so a mark from the previous character does not
            // stay visible.
            charaDisp.transform.Find("una").gameObject.SetActive(false);
            charaDisp.transform.Find("ieyasu").gameObject.SetActive(false);
            charaDisp.transform.Find("naotora").gameObject.SetActive(false);
            if(pbcdArray[num].mark_Info == "ieyasu"){
                charaDisp.transform.Find("ieyasu").gameObject.SetActive(true);
            }else if(pbcdArray[num].mark_Info == "naotora"){
                charaDisp.transform.Find("naotora").gameObject.SetActive(true);
            }else if(pbcdArray[num].mark_Info == "una"){
                charaDisp.transform.Find("una").gameObject.SetActive(true);
            }



            // Expects three integers joined by underscores. For example, "3_12_5" gives movingID
            // {3, 12, 5}; another shape makes int.Parse or the index throw.
            var strs = uniqId.Split('_');
            movingID = new int[3]{int.Parse(strs[0]),int.Parse(strs[1]),int.Parse(strs[2])};
            Debug.Log(currentCharacterNum);
        }
    }


    //図鑑から出現場所に移動する
    public IEnumerator MovingButtonOnClick()
    {
        // Lets the player switch their own character to the displayed one, but only when the
        // fetched period's Enable is 0. Otherwise it shows a "can't change" message.
        GameData.CurrentPeriodData = new PeriodData();
        yield return StartCoroutine(DBAccessManager.Instance.GetCurrentPeriodData());
        if(DBAccessManager.Instance.ErrFlg){yield break;}
        if(GameData.CurrentPeriodData.Enable == 0){
            // Reads the player's current character id so its description file can be loaded for
            // its display name.
            var myCharacterId = GameData.UserData.GetCharacterUniqId();
            NeedCharacterData ncd = new NeedCharacterData();
            string myCharacterName = string.Empty;
            // Set by either callback; the loop below polls it every frame.
            bool loaded = false;

            Autoya.AssetBundle_LoadAsset<TextAsset>("Assets/AssetBundleMaterials/Descriptions/"+myCharacterId+"_descriptions.txt",
            (name, orgText) =>{
                Debug.Log(name + "アセットの読み込み 成功");
                var datas = orgText.text.Split('\n');
                //JSON形式にフォーマット
                string json = "";
                foreach (var data in datas)
                {
                    if (data == "") { continue; }
                    // LoadAsset と同じく「(」を含む行を飛ばす
                    if(data.Contains("(")){continue;}
                    json += data;
                    
                }

                ncd = JsonUtility.FromJson<NeedCharacterData>(json);
                

                myCharacterName = ncd.name;
                loaded = true;
            },
            (name, err, reason, status) =>
            {
                Debug.LogFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
                //失敗しても確認は出す（名前は空のまま）
                loaded = true;
            });

            // Waits for the load to succeed or fail; a failed load leaves the name empty.
            while(!loaded){
                yield return null;
            }
            var messageBox = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox")).
                GetComponent<MessageBoxManager>();
            // The target name comes from the last opened character, the same one whose ids are in
            // movingID. ConfirmMoving runs only on yes.
            messageBox.Initialize_YesNo("【"+myCharacterName+"】\nから\n【"+pbcdArray[currentCharacterNum].name+"】\nに変更しますか？",
                ConfirmMoving,null
            );
        }else{
            var messageBox = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox")).
                GetComponent<MessageBoxManager>();
            messageBox.Initialize_OK("ランキング開催中は\n変更できません。",null
            );
        }
    }

    /// <summary>
    /// Spends five tickets of the character's prefecture to own it. strs[1] picks the ticket slot,
    /// so prefecture 12 uses index 11.
    /// </summary>
    private void ExecuteProcess(int num, string id)
    {
        //ユニークID
        var strs = id.Split('_');
        var ticketNum = int.Parse(strs[1]);
        if(GameData.UserData.MyItemData.PossessionItemList_Ticket[ticketNum-1] >= 5)
        {
            // Where getCharaList still refers to this same list object, as set in Start, the
            // character also counts as owned for CharacterButtonOnClick.
            GameData.UserData.MyCharacterDataList.Add(id);
            // The save is started without waiting, and the steps below run on at once.
            StartCoroutine(DBAccessManager.Instance.UpdateMyCharacterData());
            //取得済みリストに追加
            pbcdArray[num].getflg = true;
            //取得画像に差し替え
            nodeArray[num].transform.Find("Image").GetComponent<Image>().color = this.clear_color;

            //取得画像に差し替え
            nodeArray[num].transform.Find("Back").GetComponent<Image>().sprite = this.GetCharaBack;

            //チケットの枚数を取得し５枚以上の場合処理
            GameData.UserData.MyItemData.PossessionItemList_Ticket[ticketNum-1] -= 5;
            // Saves the lowered ticket count. The grid rebuild below shows the new value.
            StartCoroutine(DBAccessManager.Instance.UpdateMyItemData());
            //チケット画像呼び出し
            StartCoroutine(InstantiateNode_Ticket());
        }else{
            var messageBox = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox")).
            GetComponent<MessageBoxManager>();
            messageBox.Initialize_OK("チケットが不足しています。",null);
        }
    }

    /// <summary>
    /// Copies the ids parsed in CharacterButtonOnClick into user data, then starts both saves
    /// without waiting for either.
    /// </summary>
    private void ConfirmMoving()
    {
        GameData.UserData.RegionId = movingID[0];
        GameData.UserData.PrefecturesId = movingID[1];
        GameData.UserData.CharacterId = movingID[2];
        //ユーザーデータを修正して保存
        StartCoroutine(DBAccessManager.Instance.UpdateUserData());

        //ランキングにも反映
        StartCoroutine(DBAccessManager.Instance.UpdateEntryData(GameData.NextPeriodData.Period));
    }

    //ボタンを押した時のスクロール移動をスムースにする。
    private IEnumerator ScrollStop(ScrollRect scrollrect)
    {
        scrollrect.decelerationRate = 0;
        yield return null;
        scrollrect.decelerationRate = 0.135f;
    }

    /// <summary>
    /// Hides the detail panel, shows the book background again, and points the shared return button
    /// back to the home scene.
    /// </summary>
    public void CloseCharacterButtonOnClick()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");
        this.charaDisp.SetActive(false);
        this.BackGroundBookImage.enabled = true;
        SingletonMonoBehaviour<ReturnButton>.Instance.SetEvent(ReturnButtonOnClick);
    }

    void ReturnButtonOnClick()
    {
         // ローディングしてシーンを読み込む
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home", 0.3f);
    }

    public void LinkButtonOnClick()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");
        // Opens the url of the character last shown in the detail panel.
        Application.OpenURL(this.pbcdArray[currentCharacterNum].url);
    }

    /// <summary>
    /// Starts two asset loads for character id str and grid slot cnt. Both callbacks write into the
    /// same pbcd object.
    /// </summary>
    IEnumerator LoadAsset(string str, int cnt) {
        var pbcd = new PictureBookCharacterData();
        Autoya.AssetBundle_LoadAsset<Sprite>("Assets/AssetBundleMaterials/CharacterTexture/"+str+".png",
        (name, sprite) =>{
            Debug.Log(name + "アセットの読み込み 成功");
            // Reads getCharaList, so it depends on InstantiateNode_Character having waited for the
            // owned list.
            pbcd.img = sprite;
                
            var material_color = mask_color;

            //キャラクター取得してたらカバーを消す
            if (getCharaList.Contains(str) == true) {
                pbcd.getflg = true;
                material_color = clear_color;
                //取得画像（図鑑風に）に差し替え
                nodeArray[cnt].transform.Find("Back").GetComponent<Image>().sprite = this.GetCharaBack;
            }
            nodeArray[cnt].transform.Find("Image").GetComponent<Image>().preserveAspect = true;

            //キャラクターのカバーを設定
            nodeArray[cnt].transform.Find("Image").GetComponent<Image>().color = material_color;
            //キャラクターの画面を設定
            nodeArray[cnt].transform.Find("Image").GetComponent<Image>().sprite = sprite;

        },
        (name, err, reason, status) => {
            Debug.LogErrorFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
        });
        
        Autoya.AssetBundle_LoadAsset<TextAsset>("Assets/AssetBundleMaterials/Descriptions/"+str+"_descriptions.txt",
        (name, orgText) =>{
            Debug.Log(name + "アセットの読み込み 成功");

            // Non-empty lines without "(" are joined into one string before JSON parsing, so only
            // lines that form the JSON object may remain.
            var datas = orgText.text.Split('\n');

            //JSON形式にフォーマット
            string json = "";
            foreach (var data in datas)
            {
                if (data == "") { continue; }
                // 「(」を含む行は JSON に入れない
                if(data.Contains("(")){continue;}
                json += data;
                
            }

            NeedCharacterData ncd = JsonUtility.FromJson<NeedCharacterData>(json);
            
            var text = "";
            // Each description line gets a trailing newline, so two entries become "a\nb\n".
            foreach(var mes in ncd.text){
                text += mes + "\n";
            }

            pbcd.prefecture_name = ncd.prefecture_name;
            pbcd.city_name = ncd.city_name;
            pbcd.name = ncd.name;
            pbcd.url = ncd.url;
            pbcd.mark_Info = ncd.mark_Info;
            pbcd.permission_no = ncd.permission_no;
            nodeArray[cnt].transform.Find("Text").GetComponent<TextMeshProUGUI>().text = ncd.prefecture_name;
            pbcd.description = text;

        },
        (name, err, reason, status) => {
            Debug.LogErrorFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
        });

        // Stored right away, before the loads may have finished. Later callbacks update this same
        // object, so the array entry fills in later.
        pbcdArray[cnt] = pbcd;
        yield break;
    }


}

/// <summary>
/// The shape of the description JSON that JsonUtility fills, matched by its public field names.
/// </summary>
public class NeedCharacterData
{
    public string id;
    public string name;
    public string prefecture_name;
    public string city_name;
    public string permission_no;
    public string url;
    public string mark_Info;
    public string[] text;
    public string[] yell_message;
    public string[] win_message_1;
    public string[] win_message_2;
    public string[] win_message_3;

    /// <summary>
    /// Appends the three win message arrays to win_message. Calling it again appends them again.
    /// </summary>
    public void SetMessage()
    {
        win_message.Add(this.win_message_1);
        this.win_message.Add(this.win_message_2);
        this.win_message.Add(this.win_message_3);
    }

    /// <summary>
    /// Number of win message sets, matching win_message_1 to win_message_3.
    /// </summary>
    public static int MESSAGE_MAX = 3;
    public List<string[]> win_message = new List<string[]>();
}
