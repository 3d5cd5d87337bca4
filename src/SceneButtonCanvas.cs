/*
 * Keeps one button bar alive across scenes and sends each button's scene name through
 * OnClickSceneButton. That method ignores clicks for the scene already shown and stops the ranking
 * screen's coroutines when leaving it. It then picks one path: leaving the avatar scene asks about
 * unconfirmed equipment, going to battle in Exam mode shows a notice first, and anything else
 * fades to the scene in 0.3 s. ButtonActive and Enable let other scenes lock or hide the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneButtonCanvas : SingletonMonoBehaviour<SceneButtonCanvas>
{
    [SerializeField] Button homeButton;
    [SerializeField] Button avaterButton;
    [SerializeField] Button battleButton;
    [SerializeField] Button rankingButton;
    [SerializeField] Button pictureBookButton;

    private void Start()
    {
        // Marks the canvas to survive scene loads, so the listeners below are added once for the
        // object's life.
        DontDestroyOnLoad(this.gameObject);
        
        homeButton.onClick.AddListener(() => OnClickSceneButton("06_Home"));
        avaterButton.onClick.AddListener(() => OnClickSceneButton("08_Avatar"));
        battleButton.onClick.AddListener(() => OnClickSceneButton("07_Battle"));
        rankingButton.onClick.AddListener(() => OnClickSceneButton("10_Ranking"));
        pictureBookButton.onClick.AddListener(() => OnClickSceneButton("09_PictureBook"));
    }

    public void Enable(bool flag)
    {
        this.gameObject.SetActive(flag);
    }

    // シーン遷移を制限したい場合、buttonの操作をなくす
    public void ButtonActive(bool flag)
    {
        homeButton.interactable = flag;
        avaterButton.interactable = flag;
        battleButton.interactable = flag;
        rankingButton.interactable = flag;
        pictureBookButton.interactable = flag;
    }

    /// <summary>
    /// Public, so code outside the bar can also call it with a scene name.
    /// </summary>
    public void OnClickSceneButton(string sceneName)
    {
        var nowScene = SceneManager.GetActiveScene();

        // 現在のシーンと別のシーンだった場合は処理をする。
        if(nowScene.name != sceneName)
        {
            if(nowScene.name == "10_Ranking")
            {
                // Finds the object by name, so the ranking scene must contain an object called
                // "Ranking" with that component.
                GameObject.Find("Ranking").GetComponent<Ranking>().StopCoroutines();
            }

            // This check runs before the battle check, so going from the avatar scene to battle
            // takes the equipment path and skips the Exam notice.
            if(nowScene.name == "08_Avatar")
            {
                CheckEquip(sceneName);
            }
            else if(sceneName == "07_Battle")
            {
                CheckBattleMode();
            }
            else
            {
                SingletonMonoBehaviour<SceneFadeManager>.Instance.Load(sceneName, 0.3f);
            }
        }
    }

    // バトルモードにより色を変える処理
    public void SetBattleButtonColor()
    {
        // Exam mode swaps in the second button sprite and the rank icon and shows RankText; every
        // other mode restores the default sprites and hides RankText.
        if(GameData.BattleMode == BattleMode.Exam)
        {
            battleButton.gameObject.GetComponent<Image>().sprite = Resources.Load("UI/06_Home/bt_battele_02", typeof(Sprite)) as Sprite;
            battleButton.gameObject.transform.Find("icon").GetComponent<Image>().sprite = Resources.Load("UI/06_Home/icon_rank", typeof(Sprite)) as Sprite;
            battleButton.gameObject.transform.Find("RankText").gameObject.SetActive(true);
        }
        else
        {
            battleButton.gameObject.GetComponent<Image>().sprite = Resources.Load("UI/06_Home/bt_battele_01", typeof(Sprite)) as Sprite;
            battleButton.gameObject.transform.Find("icon").GetComponent<Image>().sprite = Resources.Load("UI/06_Home/icon_battele", typeof(Sprite)) as Sprite;
            battleButton.gameObject.transform.Find("RankText").gameObject.SetActive(false);
        }
    }


    void CheckEquip(string sceneName)
    {
        // Plays the confirm sound first, then prompts only when EquipManager reports a difference;
        // otherwise it fades straight to the target.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");

        var currentScene = SceneManager.GetActiveScene();

        // MessageBoxを表示後、はいを押した場合ConfirmAndGoToSceneを実行
        // いいえを押した場合はMessageBoxを閉じてそのままシーン遷移をする
        if (SingletonMonoBehaviour<EquipManager>.Instance.CheckEquipDifference())
        {
            // Yes confirms the equipment before loading; No loads the same scene without
            // confirming it.
            Instantiate(Resources.Load("Prefabs/MessageBox") as GameObject).GetComponent<MessageBoxManager>().Initialize_YesNo("この衣装で\nいいですか？",
                () => ConfirmAndGoToScene(sceneName),
                () => SingletonMonoBehaviour<SceneFadeManager>.Instance.Load(sceneName, 0.3f)
            );
        }
        else
        {
            SingletonMonoBehaviour<SceneFadeManager>.Instance.Load(sceneName, 0.3f);
        }
    }

    void ConfirmAndGoToScene(string sceneName)
    {
        SingletonMonoBehaviour<EquipManager>.Instance.ConfirmEquip();
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load(sceneName, 0.3f);
    }

    void CheckBattleMode()
    {
        // In Exam mode the load waits until the player presses OK on the notice.
        if (GameData.BattleMode == BattleMode.Exam)
        {
            Instantiate(Resources.Load("Prefabs/MessageBox") as GameObject).GetComponent<MessageBoxManager>()
                    .Initialize_OK("ランクバトルを始めます。\n" + 2 + "人連勝すると\nランクがアップします。", () => SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("07_Battle", 0.3f));
        }
        else
        {
            SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("07_Battle", 0.3f);
        }
    }
}
