/*
 * Runs a reward roulette. StartRoulette rebuilds one node per loaded reward entry and shows the
 * panel, then Update moves a highlight from node to node on a timer. A touch sets stop, which
 * makes the interval grow until the highlight halts, and Rewards then grants the entry under it.
 * The node index doubles as the index into GameData.RewardsItemDataList, because the nodes are
 * created in list order. Start first waits for the reward data to load, since InstantiateNode and
 * Rewards both read it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class RewardsSystem : MonoBehaviour
{
    [SerializeField] GameObject panel;
    // UI用のPrefab
    [SerializeField] GameObject nodePrefab;
    // Prefabを置く親のTransform
    [SerializeField] GameObject nodeParent;
    // 並んでいる親となるGameObject（1～n）
    GameObject[] nodes;

    // 点滅処理の初期速度 
    float initMoveTime = 0.05f;
    /// <summary>
    /// Time gathered since the highlight last moved; it goes back to zero on each move.
    /// </summary>
    float totalTime;
    // 点滅している時間の幅
    float moveTime;
    /// <summary>
    /// True while the highlight is cycling. It is cleared once the slowdown ends, so Rewards starts
    /// only once.
    /// </summary>
    bool isMove;
    /// <summary>
    /// Set by OnClickTouchButton; from then on each frame lengthens moveTime.
    /// </summary>
    bool stop;
    // いま表示されているPrefab
    GameObject currentNode;
    // Prefab表示をループさせて止まるまでの数値
    int moveCount;
    // 最終的に獲得する場所の配列番号
    int getItemValue;

    // パネルの表示
    [SerializeField] TextMeshProUGUI panelText;
    // OKボタンのオブジェクト
    [SerializeField] GameObject okButton;

    
    /// <summary>
    /// Runs the data fetch as a nested coroutine, so the reward list is filled before the roulette
    /// can be built.
    /// </summary>
    IEnumerator Start()
    {
        yield return StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.GetRewardsItemData());
    }
    void Update()
    {
        if(isMove)
        {
            totalTime += Time.deltaTime;

            if (totalTime >= moveTime)
            {
                totalTime = 0;

                // The modulo wraps the count onto the node array: with 5 nodes, a moveCount of 7
                // highlights index 2. On the first move this gives index 0, which is the node
                // already current.
                getItemValue = moveCount % nodes.Length;
                currentNode.transform.Find("SelectImage").GetComponent<Image>().enabled = false;
                currentNode = nodes[getItemValue];
                currentNode.transform.Find("SelectImage").GetComponent<Image>().enabled = true;

                moveCount++;
            }
            // After stop is set, each frame adds deltaTime times 0.1 to 0.3 to moveTime. At about
            // 60 fps the interval climbs from 0.05 s to 1 s over several seconds, so the steps
            // visibly slow.
            if(stop)
            {
                if(moveTime < 1)
                {
                    var value = Random.Range(0.1f, 0.3f);
                    moveTime += Time.deltaTime * value;
                }
                else
                {
                    // Clearing isMove first keeps later frames from starting Rewards again.
                    isMove = false;
                    StartCoroutine(Rewards(getItemValue));
                }
            }
        }
    }

    public void OnClickTouchButton()
    {
        stop = true;
    }

    public void StartRoulette()
    {
        // リセット処理
        ResetRoulette();

        PanelEnable(true);

        isMove = true;
    }

    IEnumerator Rewards(int value)
    {
        // 配列のindexに存在する名前を持ってくる
        var itemData = GameData.RewardsItemDataList[value];
        string itemName = string.Empty;

        // Only "coin" and "continueticket" grant anything; any other type leaves itemName empty.
        switch(itemData.ItemType)
        {
            case "coin":
                GameData.UserData.Money += itemData.Amount;
                itemName = "コイン+" + itemData.Amount;
                break;
            case "continueticket":
                GameData.UserData.MyItemData.PossessionItemList_Ticket[47] += itemData.Amount;
                itemName = "再戦チケット+" + itemData.Amount;
                break;
            default:break;
        }

        // Both saves start without being waited on and run alongside the 1.5 s delay before the
        // result shows.
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateUserData());
        StartCoroutine(SingletonMonoBehaviour<DBAccessManager>.Instance.UpdateMyItemData());
            
        yield return new WaitForSeconds(1.5f);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("BattleWinSe");
        // パネルに表示
        panelText.text = itemName + "\nゲット！";
        okButton.SetActive(true);
    }

    /// <summary>
    /// Replaces the previous node set so that repeated spins don't stack nodes. It needs at least
    /// one reward entry, because the first node becomes current.
    /// </summary>
    void InstantiateNode()
    {
        // nodesに中身があった場合、要素をDestrooy。中身を削除しない場合予期せぬ問題が発生。
        if (nodes != null)
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                Destroy(nodes[i]);
            }
        }

        nodes = new GameObject[GameData.RewardsItemDataList.Count];

        int count = 0;

        // ここにあるのはResources.LoadのパスだけResourcesフォルダにない場合読み込めない。

        foreach (RewardsItemData itemData in GameData.RewardsItemDataList)
        {
            GameObject node = Instantiate(nodePrefab, nodeParent.transform);

            switch(itemData.ItemType)
            {
                case "coin":
                    node.transform.Find("ItemImage").GetComponent<Image>().sprite = Resources.Load("UI/06_Home/icon_coin_01", typeof(Sprite)) as Sprite;
                    break;
                case "continueticket":
                    node.transform.Find("ItemImage").GetComponent<Image>().sprite = Resources.Load("UI/06_Home/list_ticket_return", typeof(Sprite)) as Sprite;
                    // Types without a case keep the prefab's own sprite.
                    break;
            }
            
            node.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>().text = itemData.Amount.ToString();
            
            nodes[count] = node;
            count++;
        }

        // 最初のnetsは0でいい。
        currentNode = nodes[0];
    }

    // パネルの表示非表示
    public void PanelEnable(bool flag)
    {
        if(panel != null) panel.SetActive(flag);
    }

    // 各値をリセットする処理
    void ResetRoulette()
    {
        panelText.text = "タッチしてね!";
        // Nodes are rebuilt here, before isMove is set, so Update never indexes an old array.
        InstantiateNode();
        isMove = false;
        stop = false;
        moveCount = 0;
        getItemValue = 0;
        moveTime = initMoveTime;
        okButton.SetActive(false);
    }
}
