/*
 * Runs one battle scene between the player's character and a CPU opponent, from opponent matching
 * through rounds to the final result popup. Start fetches an opponent through DBAccessManager,
 * links the two Player components to each other and to the attack and avoid buttons, requests the
 * sprites and character descriptions, and then launches GameLoop. Each GameLoop pass plays one
 * round: the matching screen on the first pass only, the start animation, play until a knockout or
 * timeout, then the ending. It starts a fresh pass until a side reaches numRoundsToWin.
 * RoundEnding calls UpdateData, which settles points, money, tickets or exam results into
 * GameData, local saves and the server, and GameLoop then calls GameFnishPopup. Rank exams spread
 * over several battles are tracked in GameData.UserData.examResult and judged by CheckRank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;
using AutoyaFramework;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Base reward for a game; HUMGameWin adds the time and rank bonuses to basicPoint_Win, while a
    /// lost or drawn game grants basicPoint_Lose with no bonus.
    /// </summary>
    public const int basicPoint_Win = 50;
    public const int basicPoint_Lose = 10;
    /// <summary>
    /// Round wins needed to take the game; a round draw gives a win to both sides, so both can
    /// reach this together, and that is treated as a drawn game.
    /// </summary>
    private const int numRoundsToWin = 2;

    /// <summary>
    /// Rank bonus indexed by UserLevel + 10; CheckRank keeps UserLevel between -10 and 9, which
    /// maps onto indices 0 to 19 of these 20 entries. Example: level 3 gives index 13 and a bonus
    /// of 40.
    /// </summary>
    private static int[] levelBonus = new int[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };

    /// <summary>
    /// Index 0 is the human player and index 1 the CPU; the winner, loser and game-winner lookups
    /// scan in this order, so hum is always checked first.
    /// </summary>
    private Player[] players = new Player[2];
    private Player hum;
    private Player cpu;
    public float endDelay = 3f;
    /// <summary>
    /// Static, so it outlives this instance; RoundEnding reassigns it from GetGameWinner every
    /// round, so a value left from an earlier battle is replaced before GameLoop reads it.
    /// </summary>
    public static Player gameWinner = null;

    /// <summary>
    /// Sound effect name chosen by HUMGameWin, CPUGameWin or GameDraw and played by GameFnishPopup
    /// in exam mode.
    /// </summary>
    public static string resultSE = string.Empty;

    private Player roundWinner;
    private Player roundLoser;
    /// <summary>
    /// Rounds started so far; RoundStarting increments it before the start animation, so the first
    /// round is labelled Round1, and Macthing acts only while it is still zero.
    /// </summary>
    private int roundNum;
    [SerializeField]
    private GameObject roundNotation;
    [SerializeField]
    private GameObject fightText;
    [SerializeField]
    Timer timer;
    [SerializeField]
    private GameObject finishEffect;

    [SerializeField]
    LogDisplay logDisp;

    NeedCharacterData HUMCharacterData = new NeedCharacterData();
    NeedCharacterData CPUCharacterData = new NeedCharacterData();

    /// <summary>
    /// Round-win stars per side, [0,*] for the player and [1,*] for the CPU, found by scene path in
    /// Start; StarAnim triggers one per round win.
    /// </summary>
    private GameObject[,] starObject = new GameObject[2, 2];

    /// <summary>
    /// Remaining timer seconds summed over rounds the player wins and rounds drawn; HUMGameWin
    /// turns it into the time bonus.
    /// </summary>
    private int winTime;

    [SerializeField]
    private Transform humTransform;
    [SerializeField]
    private Transform cpuTransform;
    [SerializeField]
    private Transform losePos_front;
    [SerializeField]
    private Transform HUMLosePos_back;
    [SerializeField]
    private Transform CPULosePos_back;

    [SerializeField]
    private Transform HUMMatchingPos;
    [SerializeField]
    private Transform CPUMatchingPos;
    [SerializeField]
    private GameObject matchingUI;
    [SerializeField]
    private GameObject battleUI;
    [SerializeField]
    private GameObject backItem;
    [SerializeField]
    private GameObject battleBackGround;
    [SerializeField]
    private Image HUMMatchingCharacterImg;
    [SerializeField]
    private Image CPUMatchingCharacterImg;
    [SerializeField]
    private Image HUMBattleCharacterImg;
    [SerializeField]
    private Image CPUBattleCharacterImg;
    [SerializeField]
    private GameObject cpuMesh;
    [SerializeField]
    private GameObject tips;
    [SerializeField]
    private GameObject tips_img;
    [SerializeField]
    private GameObject tips_text;
    [SerializeField]
    private GameObject ticket;
    [SerializeField]
    private Image balloon;

    [SerializeField]
    private Button AttackButton;
    [SerializeField]
    private Button AvoidanceButton;
    [SerializeField]
    private Text HUMBattlePrefectureName;
    [SerializeField]
    private Text CPUBattlePrefectureName;
    [SerializeField]
    private Text HUMName;
    [SerializeField]
    private Text CPUName;
    [SerializeField]
    private Text HUMRank;
    [SerializeField]
    private Text CPURank;

    [SerializeField]
    private Canvas UICanvas;

    /// <summary>
    /// Set by CheckRank once an exam series has been judged; GameFnishPopup and GiveUp then show
    /// the rank result instead of sending the player to another battle.
    /// </summary>
    private bool examFinished;
    private ExamResult examResult;
    [SerializeField]
    private GameObject continueMessageBox;
    [SerializeField]
    private GameObject loseMessageBox;

    private int tmpBattleCount;
    private int tmpWin_exam;

    [SerializeField]
    private Image background;
    [SerializeField]
    private Image backObj1;
    [SerializeField]
    private Image backObj2;

    /// <summary>
    /// Counts presses in ChangeButtonOnClick; odd counts show the opponent's details and even
    /// counts the player's.
    /// </summary>
    private int changeCount;
    [SerializeField]
    private TextMeshProUGUI changeButtonText;

    [SerializeField]
    private GameObject spotLight;

    [SerializeField]
    private RectTransform animObject;

    // 各ポイントの増減値を一時保存する変数
    public static int pointIncrement = 0;
    /// <summary>
    /// They are overwritten per mode when a game ends, e.g. NoRanking sets pointIncrement to 0
    /// while moneyIncrement keeps the reward; being static, they stay readable after this scene is
    /// left.
    /// </summary>
    public static int moneyIncrement = 0;
    public static int timeBonusIncrement = 0;
    public static int rankBonusIncrement = 0;
    public static int ticketIncrement = 0;
    public static int basicIncrement = 0;

    [SerializeField]
    TextMeshProUGUI[] characterImageNameText = new TextMeshProUGUI[2];

    [SerializeField]
    private GameObject[] yellObj = new GameObject[2];

    /// <summary>
    /// Effect object assigned outside this class; RoundEnding destroys it and clears the field 0.2
    /// seconds after the loser switches to the Lose controller.
    /// </summary>
    public static GameObject loseEffect = null;

    // Start is called before the first frame update
    // バトルのメインシステム
    IEnumerator Start()
    {
        // Exam mode picks the opponent with GetRandomPare_Limit, other modes with GetRandomPare;
        // if either call sets ErrFlg, Start stops here and nothing below, including GameLoop,
        // runs.
        if (GameData.BattleMode == BattleMode.Exam)
        {
            // 順位戦の場合練習相手を考慮してCPUを決定する
            yield return StartCoroutine(DBAccessManager.Instance.GetRandomPare_Limit());
            if (DBAccessManager.Instance.ErrFlg) yield break;
        }
        else
        {
            // 通常の場合
            yield return StartCoroutine(DBAccessManager.Instance.GetRandomPare());
            if (DBAccessManager.Instance.ErrFlg) yield break;
        }

        // Backgrounds are set once the opponent is known and before its equipment is applied to
        // cpuMesh.
        SetBackGround();

        // 敵の装備を設定する
        yield return StartCoroutine(EquipManager.Instance.SetEntryDataEquip(cpuMesh, GameData.EntryData_Enemy));

        // HUMの初期化処理
        hum = GameData.PlayerObjct.GetComponent<Player>();
        // Each side gets its own start, back-lose and matching anchors and shares losePos_front;
        // wins start at zero for the new game.
        hum.initTransform = humTransform;
        hum.losePos_back = HUMLosePos_back;
        hum.losePos_front = losePos_front;
        hum.matchingPos = HUMMatchingPos;
        hum.wins = 0;
        hum.animator.speed = 0f;

        // cpuの初期化処理
        cpu = GameObject.Find("CPU").GetComponent<Player>();
        cpu.initTransform = cpuTransform;
        cpu.losePos_back = CPULosePos_back;
        cpu.losePos_front = losePos_front;
        cpu.matchingPos = CPUMatchingPos;
        cpu.wins = 0;
        cpu.animator.speed = 0f;

        // Looks up the object named CPU again for its CPU component, which must sit on the same
        // object as the Player fetched above.
        GameObject.Find("CPU").GetComponent<CPU>().SetActionRate();

        // 相互参照
        hum.enemy = cpu;
        cpu.enemy = hum;

        // hummanのアクション
        AttackButton.onClick.AddListener(hum.Attack);
        // Button presses go straight to hum's Attack and Avoidance; these listeners are not
        // removed anywhere in this class.
        AvoidanceButton.onClick.AddListener(hum.Avoidance);


        //HUM, CPU データの順に格納する
        players[0] = hum;
        // The players array must be filled before GameLoop, since every round step iterates it.
        players[1] = cpu;

        // ゲーム開始までの値等の初期化処理
        starObject[0, 0] = GameObject.Find("Canvas_UI/SafeArea/BattleUI/RoundStarPlayer/star1");
        starObject[0, 1] = GameObject.Find("Canvas_UI/SafeArea/BattleUI/RoundStarPlayer/star2");
        starObject[1, 0] = GameObject.Find("Canvas_UI/SafeArea/BattleUI/RoundStarCPU/star1");
        starObject[1, 1] = GameObject.Find("Canvas_UI/SafeArea/BattleUI/RoundStarCPU/star2");

        // 画像の読み込み
        Autoya.AssetBundle_LoadAsset<Sprite>(
            "Assets/AssetBundleMaterials/CharacterTexture/" + GameData.UserData.GetCharacterUniqId() + ".png",
            (name, sprite) =>
            {
                Debug.Log("アセットの読み込み 成功");
                // Each sprite goes to both the matching and the battle image; on failure only a
                // log is written and the images keep whatever sprite the scene gave them.
                HUMMatchingCharacterImg.sprite = sprite;
                HUMBattleCharacterImg.sprite = sprite;
            },
            (name, err, reason, status) =>
            {
                Debug.LogFormat("アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
            }
        );
        Autoya.AssetBundle_LoadAsset<Sprite>(
            "Assets/AssetBundleMaterials/CharacterTexture/" + GameData.EntryData_Enemy.GetCharacterUniqId() + ".png",
            (name, sprite) =>
            {
                Debug.Log("アセットの読み込み 成功");
                CPUMatchingCharacterImg.sprite = sprite;
                CPUBattleCharacterImg.sprite = sprite;
            },
            (name, err, reason, status) =>
            {
                Debug.LogFormat("アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
            }
        );

        // テキスト(キャラクターデータ)を先読みで読み込んでおくことで、バトル時の動作を軽くします
        StartCoroutine(LoadTextAssetandWrite(GameData.UserData.GetCharacterUniqId(), 0));
        StartCoroutine(LoadTextAssetandWrite(GameData.EntryData_Enemy.GetCharacterUniqId(), 1));

        // InitMatch fills the name, prefecture and rank labels straight from GameData, without
        // waiting for the assets requested above.
        InitMatch();

        // バトル開始
        GameData.PointIncrement = 0;
        // GameData.PointIncrement is cleared before the loop; HUMGameWin, CPUGameWin and GameDraw
        // set it again, except a NoRanking win, which leaves it at 0.
        StartCoroutine(GameLoop());
    }

    private void Update()
    {
        MaioManager.Instance.CheckPopUp();
    }

    /// <summary>
    /// PrefecturesId is 1-based, hence the -1 when indexing Prefecture_names, so it must be at
    /// least 1; the log display and the battle header receive the same texts.
    /// </summary>
    void InitMatch()
    {
        // 表示データの作成
        logDisp.Prefecture[0].text = Database.Prefecture_names[GameData.UserData.PrefecturesId - 1];
        logDisp.Prefecture[1].text = Database.Prefecture_names[GameData.EntryData_Enemy.PrefecturesId - 1];

        HUMBattlePrefectureName.text = Database.Prefecture_names[GameData.UserData.PrefecturesId - 1];
        CPUBattlePrefectureName.text = Database.Prefecture_names[GameData.EntryData_Enemy.PrefecturesId - 1];

        logDisp.Name[0].text = GameData.UserData.UserName;
        logDisp.Name[1].text = GameData.EntryData_Enemy.UserName;

        HUMName.text = GameData.UserData.UserName;
        CPUName.text = GameData.EntryData_Enemy.UserName;

        logDisp.Rank[0].text = GameData.GetRankName(GameData.UserData.UserLevel);
        logDisp.Rank[1].text = GameData.GetRankName(GameData.EntryData_Enemy.UserLevel);

        HUMRank.text = GameData.GetRankName(GameData.UserData.UserLevel);
        CPURank.text = GameData.GetRankName(GameData.EntryData_Enemy.UserLevel);
    }

    // 背景を指定する.
    private void SetBackGround()
    {
        // 武術教練の場合は背景を武術教練のものにする
        if (GameData.BattleMode == BattleMode.Exam)
        {
            background.sprite = Resources.Load("UI/07_Battle/battle_BG_100000", typeof(Sprite)) as Sprite;
            backObj1.sprite = Resources.Load("UI/07_Battle/battle_obj1_100000", typeof(Sprite)) as Sprite;
            backObj2.sprite = Resources.Load("UI/07_Battle/battle_obj2_100000", typeof(Sprite)) as Sprite;

            // In exam mode the second back object is loaded but made fully transparent, and the
            // early return skips the normal sprite set.
            backObj2.color = new Color(1f, 1f, 1f, 0f);
            return;
        }

        background.sprite = Resources.Load("UI/07_Battle/battle_BG_000000", typeof(Sprite)) as Sprite;
        backObj1.sprite = Resources.Load("UI/07_Battle/battle_obj1_000000", typeof(Sprite)) as Sprite;
        backObj2.sprite = Resources.Load("UI/07_Battle/battle_obj2_000000", typeof(Sprite)) as Sprite;
    }

    // バトルのメインループ部分
    private IEnumerator GameLoop()
    {
        // ゲームの開始マッチング
        yield return StartCoroutine(Macthing());

        // ラウンド開始
        yield return StartCoroutine(RoundStarting());

        // ラウンド中
        yield return StartCoroutine(RoundPlaying());

        // ラウンド終了
        yield return StartCoroutine(RoundEnding());

        // The draw test must come first: with both sides at numRoundsToWin, GetGameWinner returns
        // hum because hum is checked first, so testing gameWinner alone would report a player win.
        if (hum.wins == numRoundsToWin && cpu.wins == numRoundsToWin)
        {
            GameFnishPopup(false);
        }
        
        // ゲーム終了確認
        else if (gameWinner != null)
        {
            if (gameWinner == hum)
            {
                GameFnishPopup(true);
            }
            else
            {
                GameFnishPopup(false);
            }
        }
        else
        {
            // 次のラウンドを行うためゲームループを呼ぶ
            StartCoroutine(GameLoop());
        }
    }

    /// <summary>
    /// Requests the description text and returns at once; the success callback later replaces
    /// HUMCharacterData (PrefabNum 0) or CPUCharacterData (1), which until then hold the empty
    /// instances created with the fields. Any other PrefabNum is parsed into nothing and discarded.
    /// </summary>
    IEnumerator LoadTextAssetandWrite(string str, int PrefabNum)
    {
        // 第2引数に「読み込みに成功した時」のコールバック
        Autoya.AssetBundle_LoadAsset<TextAsset>(
            "Assets/AssetBundleMaterials/Descriptions/" + str + "_descriptions.txt",
            (name, orgText) =>
            {
                Debug.Log(name + "アセットの読み込み 成功");

                // Example: the lines "{", "\"name\":\"A\"", "(memo)", "" and "}" are joined into
                // "{\"name\":\"A\"}" before JsonUtility parses them.
                string[] splitStr = orgText.text.Split('\n');
                string formatted = "";

                foreach (string s in splitStr)
                {
                    // 空行と「(」を含む行を飛ばし、残りを区切りなしで一つのJSON文字列につなぐ
                    if (s != "" && !s.Contains("("))
                        formatted += s;
                }
                // 値を格納する
                if (PrefabNum == 0)
                {
                    HUMCharacterData = JsonUtility.FromJson<NeedCharacterData>(formatted);

                    HUMCharacterData.SetMessage();
                    SetCharacterName(PrefabNum, HUMCharacterData.name);
                    logDisp.CharaName[0].text = HUMCharacterData.name;
                }
                else if (PrefabNum == 1)
                {
                    CPUCharacterData = JsonUtility.FromJson<NeedCharacterData>(formatted);
                    CPUCharacterData.SetMessage();

                    SetCharacterName(PrefabNum, CPUCharacterData.name);
                    logDisp.CharaName[1].text = CPUCharacterData.name;
                }
            },

            // 第3引数に「読み込みに失敗した時」のコールバック
            (name, err, reason, status) =>
            {
                Debug.LogFormat(name + "アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", err, reason, status);
            }
        );
        

        yield break;
    }

    // キャラクターの名前を表示する
    private void SetCharacterName(int PrefabNum, string Name)
    {
        // PrefabNum 0 is the player's label and 1 the opponent's, matching the order of players.
        characterImageNameText[PrefabNum].text = Name;
    }

    // マッチング画面
    private IEnumerator Macthing()
    {
        // Only the first GameLoop pass shows the matching screen; later rounds skip straight on.
        // Each player switches to the standing controller and half a second later moves to its
        // matching spot, then a 2 second pause comes before the UI canvas moves to the UI sorting
        // layer.
        if (roundNum == 0)
        {
            continueMessageBox.SetActive(false);
            loseMessageBox.SetActive(false);

            for (int i = 0; i < players.Length; i++)
            {
                players[i].SetAnimatorController(AnimatorControllerType.Standing);

                yield return new WaitForSeconds(0.5f);
                players[i].transform.position = players[i].matchingPos.position;
            }

            yield return new WaitForSeconds(2f);
            UICanvas.sortingLayerName = "UI";
        }
    }

    // ラウンド開始準備
    IEnumerator RoundStarting()
    {
        // プレイヤーたちを初期化...
        ResetPlayers();
        // Switches from the matching screen to the battle screen and hides any Win, Lose or Draw
        // banner left from the previous round.
        matchingUI.SetActive(false);
        battleUI.SetActive(true);
        backItem.SetActive(true);
        battleBackGround.SetActive(true);
        logDisp.GetComponent<LogDisplay>().Win.SetActive(false);
        logDisp.GetComponent<LogDisplay>().Lose.SetActive(false);
        logDisp.GetComponent<LogDisplay>().Draw.SetActive(false);

        // ラウンド番号を加算...
        roundNum++;

        // ラウンドTime! の開始
        yield return StartCoroutine(StartAnim());
    }

    // ラウンド開始
    IEnumerator RoundPlaying()
    {
        // タイマーの設定...
        timer.ResetTime();
        // The timer is reset and started before the yell texts are written, because YellProduction
        // compares timer.GetTime() with its tables from its first frame.
        timer.GameStart();
        

        // 吹き出しのテキストを設定する
        WriteYellText(HUMCharacterData.yell_message, 0);
        WriteYellText(CPUCharacterData.yell_message, 1);

        // Enabling action hands the round to the Player components; this coroutine then only polls
        // once per frame until OneCharacterLeft or timer.TimeOut is true.
        for (int i = 0; i < players.Length; i++)
        {
            players[i].SetAnimatorController(AnimatorControllerType.Battle);
            players[i].action = true;
        }

        // ラウンド終了の条件を満たすまでループ処理する
        while (!OneCharacterLeft() && !timer.TimeOut())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Counts players with hp above 0 and returns true for one or none, so a double knockout ends
    /// the round just like a single one.
    /// </summary>
    private bool OneCharacterLeft()
    {
        int numCharactersLeft = 0;

        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].hp > 0)
            {
                numCharactersLeft++;
            }
        }

        return numCharactersLeft <= 1;
    }

    IEnumerator RoundEnding()
    {
        roundWinner = null;
        roundLoser = null;

        // The timer is stopped and both players lose action before judging, so hp and remaining
        // time no longer change during the ending.
        timer.Stop();

        for (int i = 0; i < players.Length; i++)
        {
            players[i].action = false;
        }

        // Draw cases are a timeout, whatever the hp, or a knockout that leaves nobody with hp
        // above 0; RoundDraw then gives both sides a round win.
        if (!timer.TimeOut())
        {
            // 両者のHPが同時に0になる拮抗ラウンド
            roundWinner = GetRoundWinner();
            if (roundWinner == null)
            {
                RoundDraw();
            }
        }
        else
        {
            // 時間切れでラウンド終了
            RoundDraw();
        }

        // ラウンドの勝者・敗者を取得
        roundWinner = GetRoundWinner();
        // Recomputed after the draw handling; the extra win below needs both a player with hp
        // above 0 and one at 0 or less. After a double knockout GetRoundWinner returns null, so
        // RoundDraw's wins are the only ones given. Example: hum at 1 hp and cpu at 0 hp gives hum
        // one more win.
        roundLoser = GetRoundLoser();

        if (roundWinner != null && roundLoser != null)
        {
            roundWinner.wins++;
        }

        // ゲームの勝者を取得
        gameWinner = GetGameWinner();

        // HUMの勝利時に残り時間をウィンタイムに
        if (roundWinner == hum)
        {
            winTime += timer.GetTime();
        }

        // データの更新
        UpdateData();
		

        // UpdateData has already saved and sent the result before these animations run. The
        // loser's lose animation must finish before it is moved to its lose position and switched
        // to the Lose controller.
        if (roundWinner != null && roundLoser != null)
        {
			
			roundWinner.SetAnimatorController(AnimatorControllerType.Standing);

			while (!roundLoser.FinishedLoseAnim())
            {
                yield return null;
            }

			roundLoser.SetAnimatorController(AnimatorControllerType.Standing);
			roundLoser.SetLosePosition();

			roundLoser.SetAnimatorController(AnimatorControllerType.Lose);


			yield return new WaitForSeconds(0.2f);

			if (loseEffect != null)
			{
				GameObject.Destroy(loseEffect);
				loseEffect = null;
			}

            // どちらが勝ったか編集
            if (roundWinner == hum)
            {
                AudioManager.Instance.PlaySE("RoundWin");
                logDisp.Win.SetActive(true);
                logDisp.Lose.SetActive(false);
                logDisp.Draw.SetActive(false);
            }
            else
            {
                AudioManager.Instance.PlaySE("RoundLose");
                logDisp.Win.SetActive(false);
                logDisp.Lose.SetActive(true);
                logDisp.Draw.SetActive(false);
            }
            
        }
        // Plays the star triggers for every round win so far and holds the banner for a second;
        // the extra endDelay pause is only taken while the game continues.
        StarAnim();
		yield return new WaitForSeconds(1f);

        logDisp.GetComponent<LogDisplay>().Win.SetActive(false);
        logDisp.GetComponent<LogDisplay>().Lose.SetActive(false);
        logDisp.GetComponent<LogDisplay>().Draw.SetActive(false);

        if (gameWinner == null)
        {
            yield return new WaitForSeconds(endDelay);
        }
    }

    IEnumerator StartAnim()
    {
        
        // Shows the round label and fight text for twice RoundAnimation.AnimTime plus
        // RoundAnimation.waitTime, then hides both.
        roundNotation.SetActive(true);
        fightText.SetActive(true);
        roundNotation.GetComponent<TextMeshProUGUI>().text = "Round" + roundNum.ToString();

        yield return new WaitForSeconds(RoundAnimation.AnimTime * 2f + RoundAnimation.waitTime);
        roundNotation.SetActive(false);
        fightText.SetActive(false);
    }

    /// <summary>
    /// Returns the first player with hp above 0, scanning hum before cpu, so when both are alive,
    /// as after a timeout, it returns hum; null when both are down.
    /// </summary>
    private Player GetRoundWinner()
    {
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].hp > 0)
            {
                return players[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first player with hp at or below 0, or null when both are still alive.
    /// </summary>
    private Player GetRoundLoser()
    {
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].hp <= 0)
            {
                return players[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first player at exactly numRoundsToWin wins; hum is checked first, so a 2-2 draw
    /// yields hum here, which GameLoop, UpdateData and IsWin handle by testing the draw separately.
    /// </summary>
    private Player GetGameWinner()
    {
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].wins == numRoundsToWin)
            {
                return players[i];
            }
        }

        return null;
    }

    private void ResetPlayers()
    {
        for (int i = 0; i < players.Length; i++)
        {
            players[i].ResetPlayer();
        }
    }

    // 勝利時のメッセージを出す
    private void Write_Win_Message(string [] message, int AvatarNumber)
    {
        // Joins the message lines with newlines, e.g. {"a","b"} gives "a\nb". An empty first line
        // becomes a placeholder, and any exception, such as a null array or an empty yell list,
        // replaces the text with a no-data notice. The balloon sprite then depends on whether the
        // speaker's first yell line is empty.
        logDisp.WinMessage.text = string.Empty;
        try
        {
            // 検査する
            if (message[0] == "")
            {
                message[0] = "何もありません。";
            }
            // 表示する
            for (int i = 0; i < message.Length; i++)
            {
                logDisp.WinMessage.text += message[i];
                if (i < message.Length - 1)
                {
                    logDisp.WinMessage.text += "\n";
                }
            }

            string Yell = string.Empty;

            // AvatarNumber 0 reads the player's yell list and 1 the opponent's; any other value
            // leaves Yell empty and selects appeal_speech01.
            if (AvatarNumber == 0)
            {
                Yell = HUMCharacterData.yell_message[0];

            }
            else if (AvatarNumber == 1)
            {
                Yell = CPUCharacterData.yell_message[0];
            }

            if (Yell == string.Empty)
            {
                balloon.sprite = Resources.Load("UI/07_Battle/appeal_speech01", typeof(Sprite)) as Sprite;
            }
            else
            {
                balloon.sprite = Resources.Load("UI/07_Battle/appeal_speech02", typeof(Sprite)) as Sprite;
            }

        }
        catch { logDisp.WinMessage.text = "データがありません。"; }
    }

    /// <summary>
    /// Concatenates every yell line, with no separator, into the first child label of
    /// yellObj[AvatarNumber]; message needs at least one entry. A null or empty first line is
    /// normalised to an empty string, and then no YellProduction starts, so that side shows no
    /// balloon this round.
    /// </summary>
    void WriteYellText(string[] message, int AvatarNumber)
    {
        yellObj[AvatarNumber].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text ="";
        // 検査する
        if (message[0] == null || message[0] == "")
        {
            message[0] = "";
        }
        foreach (string text in message)
        {
            yellObj[AvatarNumber].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text += text;
        }
        if (message[0] != "")
        {
            StartCoroutine(YellProduction(AvatarNumber));
        }

    }

    // 吹き出しフキダシ
    IEnumerator YellProduction(int AvatarNumber)
    {
        // 残り時間が表の値になったときに吹き出しを表示する
        int[] ctA = { 28, 22, 18, 5 };
        int[] ctB = { 25, 10 };
        int[] UseTimeTable;

        // The player uses ctA and the opponent ctB. Entries are matched in order against whole
        // remaining seconds, so they must descend; if the countdown never equals the next entry,
        // no later entry fires.
        if (AvatarNumber == 0)
        {
            UseTimeTable = ctA;
        }
        else
        {
            UseTimeTable = ctB;
        }

        int count = 0;

        while (!OneCharacterLeft() && !timer.TimeOut())
        {

            // count advances before the wait, so the same second cannot fire twice. Each balloon
            // stays opaque for 2 seconds, then fades over 0.25 seconds with alpha = time / 0.25
            // (0.1 s left gives 0.4) and is hidden. A balloon already showing finishes its cycle
            // even if the round ends meanwhile.
            if (count != UseTimeTable.Length && timer.GetTime() == UseTimeTable[count])
            {
                count++;
                yellObj[AvatarNumber].SetActive(true);

                float alpha = 1f;
                float initTime = 0.25f;
                float time = initTime;
                Color color = yellObj[AvatarNumber].GetComponent<Image>().color;
                color.a = alpha;
                yellObj[AvatarNumber].GetComponent<Image>().color = color;

                yield return new WaitForSeconds(2f);

                while (time > 0)
                {
                    time -= Time.deltaTime;
                    alpha = time / initTime;

                    color.a = alpha;

                    yellObj[AvatarNumber].GetComponent<Image>().color = color;
                    yield return null;
                }
                yellObj[AvatarNumber].SetActive(false);
            }
            yield return null;
        }
    }

    /// ゲーム終了ポップアップ
    void GameFnishPopup(bool win)
    {
        // Exam mode only; other modes just open the tips panel. UpdateData has already appended
        // this battle to examResult, so winCount includes it. Example: losing the first exam
        // battle while holding one ticket at index 47 gives winCount 0, and the continue box
        // offers Continue or GiveUp.
        if (GameData.BattleMode == BattleMode.Exam)
        {
            AudioManager.Instance.PlaySE(resultSE);

            int winCount = GameData.UserData.examResult.FindAll(n => n == 1).Count;
            if (GameData.UserData.MyItemData.PossessionItemList_Ticket[47] > 0 && winCount == 0)
            {
                continueMessageBox.transform.Find("Message/Num")
                    .GetComponent<TextMeshProUGUI>().text = "×" + GameData.UserData.MyItemData.PossessionItemList_Ticket[47].ToString();
                continueMessageBox.SetActive(true);
            }
            else
            {
                // Two or more recorded exam battles complete a series and CheckRank judges it,
                // setting examFinished; with fewer, the player moves on to the next exam battle.
                if (GameData.UserData.examResult.Count >= 2)
                {
                    CheckRank();
                }

                if (examFinished)
                {
                    switch (examResult)
                    {
                        case ExamResult.Up:
                            {
                                MessageBoxManager messageBox = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox")).GetComponent<MessageBoxManager>();
                                messageBox.Initialize_OK("<color=\"red\">やったね!</color>\n" + GameData.GetRankName(GameData.UserData.UserLevel) + "になりました。", () =>
                                {
                                    SceneFadeManager.Instance.Load("06_Home", 0.3f, false);
                                });

                                break;
                            }
                        case ExamResult.Down:
                            {
                                MessageBoxManager messageBox = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox")).GetComponent<MessageBoxManager>();
                                messageBox.Initialize_OK("<color=\"red\">残念</color>\n\n" + GameData.GetRankName(GameData.UserData.UserLevel) + "に落ちました。", () =>
                                {
                                    SceneFadeManager.Instance.Load("06_Home", 0.3f, false);
                                });

                                break;
                            }
                        default:
                            {
                                MessageBoxManager messageBox = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox")).GetComponent<MessageBoxManager>();
                                messageBox.Initialize_OK("ランクはそのままです", () =>
                                {
                                    SceneFadeManager.Instance.Load("06_Home", 0.3f, false);
                                });

                                break;
                            }
                    }
                }
                else
                {
                    if (win)
                    {
                        //勝利ポップアップ
                        MessageBoxManager messageBox = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox")).GetComponent<MessageBoxManager>();
                        // examResult.Count counts losses as well as wins, so both numbers come
                        // from battles recorded, e.g. after one recorded win it reads 1 and 1
                        // remaining.
                        messageBox.Initialize_OK("ランクバトル" + GameData.UserData.examResult.Count + "勝目!\nあと" + (2 - GameData.UserData.examResult.Count) + "人", () =>
                        {
                            SceneFadeManager.Instance.Load("07_Battle", 0.3f, false);
                        });
                    }
                    else
                    {
                        //敗北（継続券未所持）ポップアップ
                        loseMessageBox.transform.Find("Message/Num")
                            .GetComponent<TextMeshProUGUI>().text = "×" + GameData.UserData.MyItemData.PossessionItemList_Ticket[47].ToString();

                        loseMessageBox.transform.Find("Message/Text")
                            .GetComponent<TextMeshProUGUI>().text = "<color=\"red\">ざんねん、負けました</color>\n次負けると\nランクが下がります。";

                        // Yes reloads the battle scene for the next exam battle, keeping the loss
                        // already recorded.
                        loseMessageBox.transform.Find("Message/YesButton").GetComponent<Button>().onClick.AddListener(() =>
                        {
                            SceneFadeManager.Instance.Load("07_Battle", 0.3f, false);
                        });
                        loseMessageBox.SetActive(true);

                    }
                }
            }
        }
        else
        {
            tips.SetActive(true);       
            
        }
    }

    /// データの更新処理
    void UpdateData()
    {
        // 引き分け
        if (hum.wins == numRoundsToWin && cpu.wins == numRoundsToWin)
        {
            // A game draw with both at numRoundsToWin is settled by GameDraw; a decided game goes
            // to HUMGameWin or CPUGameWin, and a game still in progress changes nothing. Both
            // settled branches then save BattleCount locally and send user and item data to the
            // server.
            GameDraw();
            // スコアの加算
            SaveData.SetInt("BattleCount", GameData.UserData.battleCount);
            SaveData.Save();

            // データベースに保存
            StartCoroutine(DBAccessManager.Instance.UpdateUserData());
            StartCoroutine(DBAccessManager.Instance.UpdateMyItemData());

            int currentYear = 0;
            // Period is passed as the year to UpdateEntryData; with Enable other than 1 no entry
            // or prefecture record is sent.
            if (GameData.CurrentPeriodData.Enable == 1)
            {
                currentYear = GameData.CurrentPeriodData.Period;
                StartCoroutine(DBAccessManager.Instance.UpdateEntryData(currentYear));
                StartCoroutine(DBAccessManager.Instance.UpdatePrefecturesRecordData());
            }
        }
        
        else if (gameWinner != null )
        {
            if (gameWinner == hum)
            {
                HUMGameWin();
            }
            else if (gameWinner == cpu)
            {
                CPUGameWin();
            }

            // スコアの加算
            SaveData.SetInt("BattleCount", GameData.UserData.battleCount);
            SaveData.Save();

            // データベースに保存
            StartCoroutine(DBAccessManager.Instance.UpdateUserData());
            StartCoroutine(DBAccessManager.Instance.UpdateMyItemData());

            int currentYear = 0;
            if(GameData.CurrentPeriodData.Enable == 1)
            {
                currentYear = GameData.CurrentPeriodData.Period;
                StartCoroutine(DBAccessManager.Instance.UpdateEntryData(currentYear));
                StartCoroutine(DBAccessManager.Instance.UpdatePrefecturesRecordData());
            }
        }
    }

    // HUMの勝利でゲーム決着
    void HUMGameWin()
    {
        // Sets the result sound and shows the player's name, sprite and a random win message,
        // whose index lies in 0 to MESSAGE_MAX - 1 because integer Random.Range excludes the upper
        // bound; the reward is computed below.
        resultSE = "BattleWinSe";

        logDisp.WinCharacterName.text = HUMCharacterData.name;
        tips_img.GetComponent<Image>().preserveAspect = true;
        tips_img.GetComponent<Image>().sprite = HUMMatchingCharacterImg.sprite;
        Write_Win_Message(HUMCharacterData.win_message[UnityEngine.Random.Range(0, NeedCharacterData.MESSAGE_MAX)], 0);

        // レーティングが19超えてたらそれ以上は上がらないに設定
        int levelTmp = GameData.UserData.UserLevel + 10;
        if(levelTmp > 19)
        {
            levelTmp = 19;
        }

        //ポイント増減量の通達
        int pointTmp = 0;
        // Example: UserLevel 3 and 12 seconds of winTime give 50 + 12 + levelBonus[13] = 50 + 12 +
        // 40 = 102 points.
        pointTmp = basicPoint_Win + winTime + levelBonus[levelTmp];
        pointIncrement = pointTmp;
        moneyIncrement = pointTmp;


        timeBonusIncrement = winTime;
        rankBonusIncrement = levelBonus[levelTmp];
        basicIncrement = basicPoint_Win;

        // Ranking adds the reward to points, money and the entry record and grants one ticket for
        // the opponent's prefecture; NoRanking gives money and the ticket with pointIncrement 0;
        // Exam records a 1 in examResult and stores winTime * 2 in GameData.PointIncrement,
        // leaving the static increments set above untouched.
        switch (GameData.BattleMode)
        {
            case BattleMode.Ranking:
                // HUM側のスコア計算
                GameData.UserData.WinCount += 1;
                GameData.UserData.Point += pointTmp;
                GameData.UserData.Money += pointTmp;

                // デフォルトのスコア加算、敵側は下記の計算をたせばいい
                GameData.EntryData.Win += 1;
                GameData.EntryData.Point += pointTmp;

                // ポイント増減量の一時保存
                GameData.PointIncrement = pointTmp;

                // PrefecturesId is 1-based, so the ticket slot for the opponent's prefecture is
                // PrefecturesId - 1.
                GameData.UserData.MyItemData.PossessionItemList_Ticket[GameData.EntryData_Enemy.PrefecturesId - 1] += 1;
                GameData.UserData.battleCount += 1;

                //ポイント増減量の通達
                pointIncrement = pointTmp;
                moneyIncrement = pointTmp;
                ticketIncrement = 1;
                break;

            case BattleMode.NoRanking:
                // HUM側のスコア計算
                GameData.UserData.Money += pointTmp;
                GameData.UserData.WinCount += 1;
                GameData.UserData.MyItemData.PossessionItemList_Ticket[GameData.EntryData_Enemy.PrefecturesId - 1] += 1;
                GameData.UserData.battleCount += 1;

                //ポイント増減量の通達
                pointIncrement = 0;
                moneyIncrement = pointTmp;
                ticketIncrement = 1;
                break;

            case BattleMode.Exam:
                // 時間ボーナスのみ加算
                pointTmp = winTime * 2;
                GameData.PointIncrement = pointTmp;

                // examResultを記録用
                // 1が勝ち0が負け
                GameData.UserData.examResult.Add(1);

                SaveData.SetList<int>("ExamResult", GameData.UserData.examResult);
                SaveData.Save();

                break;

            default:
                break;
        }
    }

    // CPUの勝利でゲーム決着
    void CPUGameWin()
    {
        // Mirrors HUMGameWin for a loss: the opponent's name, sprite and win message are shown.
        // Ranking and NoRanking grant basicPoint_Lose with no bonus, and Exam appends a 0 to
        // examResult and saves it.
        resultSE = "BattleLoseSe";

        logDisp.WinCharacterName.text = CPUCharacterData.name;
        tips_img.GetComponent<Image>().preserveAspect = true;
        tips_img.GetComponent<Image>().sprite = CPUMatchingCharacterImg.sprite;

        Write_Win_Message(CPUCharacterData.win_message[UnityEngine.Random.Range(0, NeedCharacterData.MESSAGE_MAX)], 1);

        switch (GameData.BattleMode)
        {
            case BattleMode.Ranking:
                // HUM側のスコア計算
                GameData.UserData.LoseCount += 1;
                GameData.UserData.Point += basicPoint_Lose;
                GameData.UserData.Money += basicPoint_Lose;

                // デフォルトのスコア加算、敵側は下記の計算をたせばいい
                GameData.EntryData.Lose += 1;
                GameData.EntryData.Point += basicPoint_Lose;

                // ポイント増減量の一時保存
                GameData.PointIncrement = basicPoint_Lose;

                GameData.UserData.battleCount += 1;
                //ポイント増減量の通達
                pointIncrement = basicPoint_Lose;
                moneyIncrement = basicPoint_Lose;
                ticketIncrement = 0;
                timeBonusIncrement = 0;
                rankBonusIncrement = 0;
                basicIncrement = basicPoint_Lose;

                break;

            case BattleMode.NoRanking:
                // HUM側のスコア計算
                GameData.UserData.battleCount += 1;
                GameData.UserData.Money += basicPoint_Lose;

                GameData.UserData.LoseCount += 1;

                //ポイント増減量の通達
                pointIncrement = 0;
                moneyIncrement = basicPoint_Lose;
                ticketIncrement = 0;
                timeBonusIncrement = 0;
                rankBonusIncrement = 0;
                basicIncrement = basicPoint_Lose;
                break;

            case BattleMode.Exam:
                GameData.PointIncrement = basicPoint_Lose;

                // examResultを記録用
                // 1が勝ち0が負け
                GameData.UserData.examResult.Add(0);

                SaveData.SetList<int>("ExamResult", GameData.UserData.examResult);
                SaveData.Save();

                break;

            default:
                break;
        }
    }

    // 同時撃破の場合の引き分け
    void GameDraw()
    {
        // A drawn game is settled exactly like CPUGameWin: the opponent's details are shown and
        // the player is charged a loss in every mode, including a 0 in examResult.
        resultSE = "BattleLoseSe";

        logDisp.WinCharacterName.text = CPUCharacterData.name;
        tips_img.GetComponent<Image>().preserveAspect = true;
        tips_img.GetComponent<Image>().sprite = CPUMatchingCharacterImg.sprite;

        Write_Win_Message(CPUCharacterData.win_message[UnityEngine.Random.Range(0, NeedCharacterData.MESSAGE_MAX)], 1);

        switch (GameData.BattleMode)
        {
            case BattleMode.Ranking:
                // HUM側のスコア計算
                GameData.UserData.LoseCount += 1;
                GameData.UserData.Point += basicPoint_Lose;
                GameData.UserData.Money += basicPoint_Lose;

                // デフォルトのスコア加算、敵側は下記の計算をたせばいい
                GameData.EntryData.Lose += 1;
                GameData.EntryData.Point += basicPoint_Lose;

                // ポイント増減量の一時保存
                GameData.PointIncrement =  basicPoint_Lose;

                GameData.UserData.battleCount += 1;
                //ポイント増減量の通達
                pointIncrement = basicPoint_Lose;
                moneyIncrement = basicPoint_Lose;
                ticketIncrement = 0;
                timeBonusIncrement = 0;
                rankBonusIncrement = 0;
                basicIncrement = basicPoint_Lose;

                break;

            case BattleMode.NoRanking:
                // HUM側のスコア計算
                GameData.UserData.battleCount += 1;
                GameData.UserData.Money += basicPoint_Lose;

                GameData.UserData.LoseCount += 1;

                //ポイント増減量の通達
                pointIncrement = 0;
                moneyIncrement = basicPoint_Lose;
                ticketIncrement = 0;
                timeBonusIncrement = 0;
                rankBonusIncrement = 0;
                basicIncrement = basicPoint_Lose;
                break;

            case BattleMode.Exam:
                GameData.PointIncrement = basicPoint_Lose;

                // examResultを記録用
                // 1が勝ち0が負け
                GameData.UserData.examResult.Add(0);

                SaveData.SetList<int>("ExamResult", GameData.UserData.examResult);
                SaveData.Save();

                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Judges a series from examResult: two or more wins raise UserLevel by one up to 9, no wins
    /// lower it by one down to -10, and one win keeps it. Example: {1,0} gives Same, {0,0} gives
    /// Down. The series counters are then cleared and saved so the next exam starts empty.
    /// </summary>
    void CheckRank()
    {
        examFinished = true;
        int winCount = GameData.UserData.examResult.FindAll(n => n == 1).Count;
        if (winCount >= 2)
        {
            if (GameData.UserData.UserLevel < 9)
            {
                GameData.UserData.UserLevel++;
            }
            examResult = ExamResult.Up;
        }
        else if (winCount <= 0)
        {
            if (GameData.UserData.UserLevel > -10)
            {
                GameData.UserData.UserLevel--;
            }
            examResult = ExamResult.Down;
        }
        else
        {
            examResult = ExamResult.Same;
        }

        GameData.UserData.battleCount = 0;
        GameData.UserData.examResult.Clear();

        SaveData.SetInt("BattleCount", GameData.UserData.battleCount);
        SaveData.SetList<int>("ExamResult", GameData.UserData.examResult);
        SaveData.Save();

        // 変わった段位をサーバーに保存する(UpdateDataの送信はこの判定より前に済んでいる)
        StartCoroutine(DBAccessManager.Instance.UpdateUserData());
    }

    /// <summary>
    /// Spends one ticket at index 47 and removes the loss just recorded, so the retried battle
    /// takes its place; examResult must not be empty here. The battle scene is then reloaded.
    /// </summary>
    public void Continue()
    {
        GameData.UserData.MyItemData.PossessionItemList_Ticket[47]--;
        StartCoroutine(DBAccessManager.Instance.UpdateMyItemData());
        GameData.UserData.examResult.RemoveAt(GameData.UserData.examResult.Count - 1);

        SaveData.SetList<int>("ExamResult", GameData.UserData.examResult);
        SaveData.Save();

        SceneFadeManager.Instance.Load("07_Battle", 0.3f, false);
    }

    /// <summary>
    /// Keeps the recorded loss. With two or more recorded battles the series is judged now;
    /// otherwise the next exam battle starts.
    /// </summary>
    public void GiveUp()
    {
        if (GameData.UserData.examResult.Count >= 2)
        {
            CheckRank();
        }

        continueMessageBox.SetActive(false);

        if (examFinished)
        {
            // Up has no branch because, when reached from the continue box opened by
            // GameFnishPopup, no exam win is recorded and CheckRank yields Down; the default
            // branch covers any other result.
            switch (examResult)
            {
                case ExamResult.Down:
                    {
                        MessageBoxManager messageBox = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox")).GetComponent<MessageBoxManager>();
                        messageBox.Initialize_OK("<color=\"red\">残念</color>\n\n" + GameData.GetRankName(GameData.UserData.UserLevel) + "に落ちました。", () =>
                        {
                            SceneFadeManager.Instance.Load("06_Home", 0.3f, false);
                        });

                        break;
                    }
                default:
                    {
                        MessageBoxManager messageBox = Instantiate((GameObject)Resources.Load("Prefabs/MessageBox")).GetComponent<MessageBoxManager>();
                        messageBox.Initialize_OK("ランクはそのままです", () =>
                        {
                            SceneFadeManager.Instance.Load("06_Home", 0.3f, false);
                        });

                        break;
                    }
            }
        }
        else
        {
            SceneFadeManager.Instance.Load("07_Battle", 0.3f, false);
        }
    }

    // 両方の体力が0になった場合
    void RoundDraw()
    {
        // Shows the Draw banner and gives both sides a round win, so a draw at one win each ends
        // the game as a draw, while a draw at 1-0 gives the leader the game. The remaining time is
        // added to winTime as well.
        logDisp.Win.SetActive(false);
        logDisp.Lose.SetActive(false);
        logDisp.Draw.SetActive(true);
        for (int i = 0; i < players.Length; i++)
        {
            players[i].wins++;
            players[i].SetAnimatorController(AnimatorControllerType.Standing);
        }
        AudioManager.Instance.PlaySE("RoundLose");
        winTime += timer.GetTime();

        StarAnim();
    }

    /// <summary>
    /// Fires GetRound on each star up to the current win count, so stars already earned are
    /// triggered again each time this runs.
    /// </summary>
    void StarAnim()
    {
        for (int i = 0; i < hum.wins; i++)
        {
            starObject[0, i].GetComponent<Animator>().SetTrigger("GetRound");
        }
        for (int i = 0; i < cpu.wins; i++)
        {
            starObject[1, i].GetComponent<Animator>().SetTrigger("GetRound");
        }
    }

    /// <summary>
    /// Works only after a player game win; each press plays a quick shrink-and-grow on animObject
    /// and flips the panel. HUMGameWin shows the player first, so press 1 (odd count) shows the
    /// opponent and press 2 returns to the player; the button label names what the next press
    /// shows.
    /// </summary>
    public void ChangeButtonOnClick()
    {
        if (IsWin())
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(animObject.DOScale(Vector3.zero, 0.1f));
            sequence.Append(animObject.DOScale(Vector3.one, 0.1f));

            changeCount++;
            if (changeCount % 2 == 0)
            {
                logDisp.WinCharacterName.text = HUMCharacterData.name;
                tips_img.GetComponent<Image>().preserveAspect = true;
                tips_img.GetComponent<Image>().sprite = HUMMatchingCharacterImg.sprite;
                Write_Win_Message(HUMCharacterData.win_message[UnityEngine.Random.Range(0, NeedCharacterData.MESSAGE_MAX)], 0);
                changeButtonText.text = "相手情報";
            }
            else
            {
                logDisp.WinCharacterName.text = CPUCharacterData.name;
                tips_img.GetComponent<Image>().preserveAspect = true;
                tips_img.GetComponent<Image>().sprite = CPUMatchingCharacterImg.sprite;
                Write_Win_Message(CPUCharacterData.win_message[UnityEngine.Random.Range(0, NeedCharacterData.MESSAGE_MAX)], 1);
                changeButtonText.text = "自分情報";
            }
        }
    }

    /// <summary>
    /// True only when the player won the game and it was not a 2-2 draw, which GetGameWinner would
    /// otherwise report as a player win.
    /// </summary>
    public bool IsWin()
    {
        if (gameWinner == hum)
        {
            if (hum.wins == numRoundsToWin && cpu.wins == numRoundsToWin) return false;
            return true;
        }

        return false;
    }
}
