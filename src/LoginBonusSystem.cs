/*
 * Runs the login bonus roulette. Start fetches the reward list and shows the bonus button only
 * while LoginFlg is 0. StartRoulette resets state, builds one node per reward and sets isMove.
 * Update then steps a highlight from node to node every moveTime seconds. After a touch sets stop,
 * Update stretches moveTime until it reaches 1 second and hands the lit index to Rewards. Rewards
 * grants the item, marks the bonus as taken, shows the result and offers an ad button when an ad
 * can be shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ログインボーナスシステム
/// </summary>
public class LoginBonusSystem : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private GameObject nodePrefab;
    [SerializeField] private GameObject nodeParent;
    /// <summary>
    /// Nodes are built in the order of GameData.RewardsItemDataList, so a node index is also an
    /// index into that list.
    /// </summary>
    private GameObject[] nodes;
    private float initMoveTime = 0.05f;

    private float totalTime;
    private float moveTime;

    private bool isMove;
    private bool stop;

    private GameObject currentNode;

    private int moveCount;

    private int getItemValue;

    /// <summary>
    /// Static, so the last granted reward stays readable from other classes. ResetRoulette replaces
    /// it with an empty item.
    /// </summary>
    public static RewardsItemData loginBonusItem = new RewardsItemData();

    [SerializeField] private TextMeshProUGUI panelText;

    [SerializeField] private GameObject loginBonusButton;

    [SerializeField] private GameObject okButton;
    [SerializeField] private GameObject adButton;

    Vector3 okButtonInitPos;

    /// <summary>
    /// 初期化。取得条件を満たしていた場合はボタンを出す。
    /// </summary>
    private IEnumerator Start()
    {
        yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetRewardsItemData());
        if (GameData.UserData.LoginFlg == 0)
        {
            loginBonusButton.SetActive(true);
        }
        else
        {
            loginBonusButton.SetActive(false);
        }
        // Remembered so ResetRoulette can undo the centring that Rewards applies when no ad is
        // offered.
        okButtonInitPos = okButton.transform.localPosition;
    }

    private void Update()
    {
        if (isMove)
        {
            totalTime += Time.deltaTime;

            if (totalTime >= moveTime)
            {
                //移動カウント更新
                totalTime = 0;
                // The index is taken before the highlight moves, so getItemValue always names the
                // lit node. Since moveCount starts at 0, the first tick relights node 0.
                getItemValue = moveCount % nodes.Length;

                //現在のノードを消して、次のノードを赤色にする
                currentNode.transform.Find("SelectImage").GetComponent<Image>().enabled = false;
                currentNode = nodes[getItemValue];
                currentNode.transform.Find("SelectImage").GetComponent<Image>().enabled = true;

                moveCount++;
            }

            if (stop)
            {
                //処理停止を食らった時徐々に処理を遅くしていく
                if (moveTime < 1)
                {
                    // Each frame adds deltaTime times 0.1 to 0.3. At about 60 fps, moveTime grows
                    // by roughly 0.0033 per frame, so the slowdown from 0.05 to 1 takes several
                    // seconds.
                    float addValue = UnityEngine.Random.Range(0.1f, 0.3f);
                    moveTime += Time.deltaTime * addValue;
                }
                else
                {
                    // isMove is cleared first so Rewards is started only once.
                    isMove = false;
                    StartCoroutine(Rewards(getItemValue));
                }
            }
        }
    }


    /// <summary>
    /// 画面タッチで処理を止める
    /// </summary>
    public void OnClickTouchButton()
    {
        stop = true;
    }

    /// <summary>
    /// ログインボーナス使用開始
    /// </summary>
    public void StartRoulette()
    {
        ResetRoulette();
        PanelEnable(true);
        isMove = true;
        loginBonusButton.SetActive(false);
    }


    /// <summary>
    /// 報酬処理
    /// </summary>
    /// <param name="value">停止した時に赤色になっていたノードの番号</param>
    private IEnumerator Rewards(int value)
    {
        loginBonusItem =GameData.RewardsItemDataList[value];

        string str = string.Empty;
        // Only "coin" and "continueticket" produce a label; any other type leaves just the suffix
        // in the panel text.
        switch (loginBonusItem.ItemType)
        {
            case "coin":
                str = "コイン+" + loginBonusItem.Amount;
                break;
            case "continueticket":
                str = "再戦チケット+" + loginBonusItem.Amount;
                break;
        }
        

        // The reward is applied before the 1.5 second wait, and the three DB writes it starts are
        // not awaited.
        UpDateData();
        yield return new WaitForSeconds(1.5f);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("BattleWinSe");
        panelText.text = str + "\nゲット！";

        if (SingletonMonoBehaviour<MaioManager>.Instance.CanShowAd())
        {
            okButton.SetActive(true);
            adButton.SetActive(true);
        }
        else
        {
            // With no ad available only the OK button shows, moved to x 0 within its parent.
            okButton.transform.localPosition = new Vector3(0, okButton.transform.localPosition.y, okButton.transform.localPosition.z);
            okButton.SetActive(true);
        }
    }


    /// <summary>
    /// ユーザーデータ・該当アイテムデータの更新
    /// </summary>
    public void UpDateData()
    {
        switch (loginBonusItem.ItemType)
        {
            case "coin":
                GameData.UserData.Money += loginBonusItem.Amount;
                break;
            case "continueticket":
                // Every continueticket reward goes to entry 47 of the ticket list, so that list
                // must hold more than 47 entries.
                GameData.UserData.MyItemData.PossessionItemList_Ticket[47] += loginBonusItem.Amount;
                break;
        }

        // Setting LoginFlg to 1 keeps the bonus button hidden on later Start calls.
        GameData.UserData.LoginFlg = 1;
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateUserData());
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateMyItemData());
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateLoginFlg());
    }

    /// <summary>
    /// 2倍ログインボーナス想定関数
    /// </summary>
    public void DoubleLoginBonusItem()
    {
        // Only requests an ad of type LoginBonus; nothing in this class changes the granted reward
        // afterwards.
        SingletonMonoBehaviour<MaioManager>.Instance.ShowAd(AdType.LoginBonus);
    }

    /// <summary>
    /// 案内終了時の処理
    /// </summary>
    public void ConfirmLoginBonusItem()
    {
        PanelEnable(false);
    }

    private void InstantiateNode()
    {
        // Old nodes are destroyed so a restarted roulette does not leave stale nodes under
        // nodeParent.
        if (nodes != null)
        {
            for (var i = 0; i < nodes.Length; i++)
            {
                Destroy(nodes[i]);
            }
        }

        //リストと同じ数生成する
        nodes = new GameObject[GameData.RewardsItemDataList.Count];
        int counter = 0;
        foreach (RewardsItemData data in GameData.RewardsItemDataList)
        {
            GameObject obj = Instantiate(nodePrefab, nodeParent.transform);

            switch (data.ItemType)
            {
                case "coin":
                    obj.transform.Find("ItemImage").GetComponent<Image>().sprite = Resources.Load("UI/06_Home/icon_coin_01", typeof(Sprite)) as Sprite;
                    break;
                case "continueticket":
                    obj.transform.Find("ItemImage").GetComponent<Image>().sprite = Resources.Load("UI/06_Home/list_ticket_return", typeof(Sprite)) as Sprite;
                    break;
            }

            obj.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>().text = data.Amount.ToString();

            nodes[counter] = obj;
            counter++;
        }
        // Needs at least one reward, since with an empty list nodes[0] is out of range.
        currentNode = nodes[0];
    }

    public void PanelEnable(bool flag)
    {
        if (panel != null)
        {
            panel.SetActive(flag);
        }
    }

    /// <summary>
    /// ログインボーナスリセット
    /// </summary>
    private void ResetRoulette()
    {
        panelText.text = "ログインボーナス\nタッチしてね!!";
        InstantiateNode();
        isMove = false;
        stop = false;
        moveCount = 0;
        getItemValue = 0;
        moveTime = initMoveTime;
        okButton.SetActive(false);
        adButton.SetActive(false);
        okButton.transform.localPosition = okButtonInitPos;
        loginBonusItem = new RewardsItemData();
    }
}
