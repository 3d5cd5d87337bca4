/*
 * Runs an avatar-parts shop screen. Start waits for the item master data, copies the saved
 * equipment IDs into per-part fields, wires each category button and then fakes a click on the
 * front-hair button. Each category click destroys the previous item nodes and builds new ones from
 * GameData.ItemDataList, keyed by ItemId in nodes. Clicking a node previews the item through
 * EquipManager, moves the fitting badge and sets currentItemData. The purchase button asks for
 * confirmation, then ExecuteProcess checks the balance, adds the item, saves item data and then
 * user data, and marks the node as sold out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using AutoyaFramework;

/// <summary>
/// ショップクラス
/// </summary>
public class Shop : MonoBehaviour
{
    // 部位ボタン
    [SerializeField] private Button TopsButton;
    [SerializeField] private Button FaceAccButton;
    [SerializeField] private Button HairAccButton;
    [SerializeField] private Button FrontHairButton;
    [SerializeField] private Button BackHairButton;
    [SerializeField] private Button EyeButton;
    [SerializeField] private Button MouthButton;
    [SerializeField] private Button BottomsButton;
    [SerializeField] private Button ShoesButton;
    [SerializeField] private Button SocksButton;
    [SerializeField] private Button TicketButton;

    //IDを管理しておく
    private int currentEquip_Tops;
    /// <summary>
    /// Per-part IDs of the item being previewed. They start from the saved equipment and follow
    /// node clicks, and this class never writes them back to GameData; 0 is treated as "nothing
    /// equipped" by the node builder and ChangeFittingIcon.
    /// </summary>
    private int currentEquip_FaceAcc;
    private int currentEquip_HairAcc;
    private int currentEquip_FrontHair;
    private int currentEquip_BackHair;
    private int currentEquip_Eye;
    private int currentEquip_Mouth;
    private int currentEquip_Bottoms;
    private int currentEquip_Shoes;
    private int currentEquip_Socks;
    /// <summary>
    /// The ticket selection is kept separately from the avatar parts and starts at 1 in Start.
    /// </summary>
    private int currentTicket;

    //購入物のアイテムデータ
    private ItemData currentItemData;

    //スプライト
    [SerializeField] private Sprite onSprite = null;
    /// <summary>
    /// Swapped onto the category buttons so that only the open tab shows onSprite.
    /// </summary>
    [SerializeField] private Sprite offSprite = null;

    //一つ前にONになっていたボタン
    private Button onButton;

    /// <summary>
    /// Every node click handler shares this signature, so one node-building loop can bind whichever
    /// handler the category picked.
    /// </summary>
    delegate void OnClickButton(int num, string type);
    /// <summary>
    /// Holds only the current category's nodes, keyed by ItemId; ChangeFittingIcon and
    /// ExecuteProcess index it directly, so an ID outside the open category raises
    /// KeyNotFoundException, and Dictionary.Add throws if one type lists the same ItemId twice.
    /// </summary>
    private Dictionary<int, GameObject> nodes = new Dictionary<int, GameObject>();

    /// <summary>
    /// アイテムノードのプレハブ
    /// </summary>
    [SerializeField] GameObject nodePrefab;

    /// <summary>
    /// 加護ノードのプレハブ
    /// </summary>
    [SerializeField] GameObject nodePrefab_ticket;

    /// <summary>
    /// アイテムノードの親
    /// </summary>
    [SerializeField] GameObject nodeParent;

    // Use this for initialization
    IEnumerator Start()
    {
        // Start is a coroutine, so the screen waits for the item list; on a load error it stops
        // before any listener is added, and every category button is then left inert.
        yield return StartCoroutine(DBAccessManager.Instance.GetItemData());
        if(DBAccessManager.Instance.ErrFlg)
        {
            yield break;
        }

        //現在装備しているアイテムに対応したIDを保持しておく
        currentEquip_Tops = GameData.UserData.EquipData.Tops;
        currentEquip_FaceAcc = GameData.UserData.EquipData.Face_Acc;
        currentEquip_HairAcc = GameData.UserData.EquipData.Hair_Acc;
        currentEquip_FrontHair = GameData.UserData.EquipData.Hair_Front;
        currentEquip_BackHair = GameData.UserData.EquipData.Hair_Back;
        currentEquip_Eye = GameData.UserData.EquipData.Eye;
        currentEquip_Mouth = GameData.UserData.EquipData.Mouth;
        currentEquip_Bottoms = GameData.UserData.EquipData.Bottoms;
        currentEquip_Shoes = GameData.UserData.EquipData.Shoes;
        currentEquip_Socks = GameData.UserData.EquipData.Socks;
        // Ticket 1 begins as the selected ticket, so its node shows the fitting badge when the
        // ticket tab first opens.
        currentTicket = 1;

        //////////アバター操作////////////////
        // ボタンクリック時の処理
        //Topsボタン
        TopsButton.onClick.AddListener(delegate () {
            // Each listener passes its own part to the shared builder; the ticket button below
            // uses a separate builder because tickets have no owned list or sold-out state.
            InstantiateNode(ItemType.Tops);
        });

        //FaceAccボタン
        FaceAccButton.onClick.AddListener(delegate () {
            InstantiateNode(ItemType.FaceAcc);
        });

        //HairAccボタン
        HairAccButton.onClick.AddListener(delegate () {
            InstantiateNode(ItemType.HairAcc);
        });

        //FrontHairボタン
        FrontHairButton.onClick.AddListener(delegate () {
            InstantiateNode(ItemType.FrontHair);
        });

        //BackHairボタン
        BackHairButton.onClick.AddListener(delegate () {
            InstantiateNode(ItemType.BackHair);
        });

        //Eyeボタン
        EyeButton.onClick.AddListener(delegate () {
            InstantiateNode(ItemType.Eye);
        });

        //Mouthボタン
        MouthButton.onClick.AddListener(delegate () {
            InstantiateNode(ItemType.Mouth);
        });

        //Bottomsボタン
        BottomsButton.onClick.AddListener(delegate () {
            InstantiateNode(ItemType.Bottoms);
        });

        //Shoesボタン
        ShoesButton.onClick.AddListener(delegate () {
            InstantiateNode(ItemType.Shoes);
        });

        //Socksボタン
        SocksButton.onClick.AddListener(delegate () {
            InstantiateNode(ItemType.Socks);
        });

        //Ticketボタン
        TicketButton.onClick.AddListener(delegate () {
            // Tickets use their own prefab and handler but share nodes, onButton and
            // currentItemData with the part tabs.
            InstantiateNode_Ticket();
        });

        // Seeds onButton so the first build has a button to switch off; without it the builder
        // would dereference null.
        onButton = FrontHairButton;
        // Sends a synthetic pointer click so the Button's own onClick listeners run, which opens
        // the front-hair tab as the starting view exactly as a user click would.
        ExecuteEvents.Execute(FrontHairButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// 商品購入ボタンのクリックイベント
    /// </summary>
    public void OnClickPurchaseButton()
    {
        // ItemId 0 is never offered for purchase, matching its use as "nothing equipped"
        // elsewhere.
        if(currentItemData != null && currentItemData.ItemId != 0)
        {
            var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
            // The confirm callback reads the field when Yes is chosen, so the item bought is
            // whatever currentItemData holds at that moment; choosing No (null callback) does
            // nothing.
            messageBox.GetComponent<MessageBoxManager>().Initialize_YesNo("このアイテムを\n購入しますか？", () => {
                StartCoroutine(ExecuteProcess(currentItemData));
            }, null);
        }
    }

    /// <summary>
    /// 購入処理
    /// </summary>
    private IEnumerator ExecuteProcess(ItemData itemData)
    {
        //所持金の取得
        var money = 0;
        var paymentTypeName = string.Empty;

        // PaymentType 1 spends coins (Money) and 2 spends stars (StarCount); any other value
        // leaves money at 0 and the name empty, so only a price of 0 or less passes the check.
        // Example: Money 500 and Price 300 passes, and Money later becomes 200.
        switch(itemData.PaymentType)
        {
            case 1:
                money = GameData.UserData.Money;
                paymentTypeName = "コイン";
                break;
            case 2:
                money = GameData.UserData.StarCount;
                paymentTypeName = "スター";
                break;
        }

        //所持金 >= 価格なら購入処理実行
        if(money >= itemData.Price)
        {
            //データを更新
            switch (itemData.ItemType)
            {
                // For each part type an item already in the owned list shows an OK message and
                // ends the coroutine before anything is saved or charged; otherwise the ID is
                // added to the in-memory list.
                case "tops":
                    if (GameData.UserData.MyItemData.PossessionItemList_Tops.Contains(itemData.ItemId))
                    {
                        var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBox.GetComponent<MessageBoxManager>().Initialize_OK("購入済みです。");
                        yield break;
                    }
                    else
                    {
                        GameData.UserData.MyItemData.PossessionItemList_Tops.Add(itemData.ItemId);
                    }
                    break;
                case "face_acc":
                    if (GameData.UserData.MyItemData.PossessionItemList_Face_Acc.Contains(itemData.ItemId))
                    {
                        var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBox.GetComponent<MessageBoxManager>().Initialize_OK("購入済みです。");
                        yield break;
                    }
                    else
                    {
                        GameData.UserData.MyItemData.PossessionItemList_Face_Acc.Add(itemData.ItemId);
                    }
                    break;
                case "hair_acc":
                    if (GameData.UserData.MyItemData.PossessionItemList_Hair_Acc.Contains(itemData.ItemId))
                    {
                        var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBox.GetComponent<MessageBoxManager>().Initialize_OK("購入済みです。");
                        yield break;
                    }
                    else
                    {
                        GameData.UserData.MyItemData.PossessionItemList_Hair_Acc.Add(itemData.ItemId);
                    }
                    break;
                case "hair_front":
                    if (GameData.UserData.MyItemData.PossessionItemList_Hair_Front.Contains(itemData.ItemId))
                    {
                        var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBox.GetComponent<MessageBoxManager>().Initialize_OK("購入済みです。");
                        yield break;
                    }
                    else
                    {
                        GameData.UserData.MyItemData.PossessionItemList_Hair_Front.Add(itemData.ItemId);
                    }
                    break;
                case "hair_back":
                    if (GameData.UserData.MyItemData.PossessionItemList_Hair_Back.Contains(itemData.ItemId))
                    {
                        var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBox.GetComponent<MessageBoxManager>().Initialize_OK("購入済みです。");
                        yield break;
                    }
                    else
                    {
                        GameData.UserData.MyItemData.PossessionItemList_Hair_Back.Add(itemData.ItemId);
                    }
                    break;
                case "eye":
                    if (GameData.UserData.MyItemData.PossessionItemList_Eye.Contains(itemData.ItemId))
                    {
                        var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBox.GetComponent<MessageBoxManager>().Initialize_OK("購入済みです。");
                        yield break;
                    }
                    else
                    {
                        GameData.UserData.MyItemData.PossessionItemList_Eye.Add(itemData.ItemId);
                    }
                    break;
                case "mouth":
                    if (GameData.UserData.MyItemData.PossessionItemList_Mouth.Contains(itemData.ItemId))
                    {
                        var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBox.GetComponent<MessageBoxManager>().Initialize_OK("購入済みです。");
                        yield break;
                    }
                    else
                    {
                        GameData.UserData.MyItemData.PossessionItemList_Mouth.Add(itemData.ItemId);
                    }
                    break;
                case "bottoms":
                    if (GameData.UserData.MyItemData.PossessionItemList_Bottoms.Contains(itemData.ItemId))
                    {
                        var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBox.GetComponent<MessageBoxManager>().Initialize_OK("購入済みです。");
                        yield break;
                    }
                    else
                    {
                        GameData.UserData.MyItemData.PossessionItemList_Bottoms.Add(itemData.ItemId);
                    }
                    break;
                case "shoes":
                    if (GameData.UserData.MyItemData.PossessionItemList_Shoes.Contains(itemData.ItemId))
                    {
                        var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBox.GetComponent<MessageBoxManager>().Initialize_OK("購入済みです。");
                        yield break;
                    }
                    else
                    {
                        GameData.UserData.MyItemData.PossessionItemList_Shoes.Add(itemData.ItemId);
                    }
                    break;
                case "socks":
                    if (GameData.UserData.MyItemData.PossessionItemList_Socks.Contains(itemData.ItemId))
                    {
                        var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
                        messageBox.GetComponent<MessageBoxManager>().Initialize_OK("購入済みです。");
                        yield break;
                    }
                    else
                    {
                        GameData.UserData.MyItemData.PossessionItemList_Socks.Add(itemData.ItemId);
                    }
                    break;
                // Tickets are counted rather than owned once, so they can be bought again and
                // again without the already-bought check.
                case "ticket":
                    // The count list is indexed by ItemId - 1, so ticket 1 maps to index 0; the
                    // ItemId must be at least 1 and within the list length, or the indexer throws
                    // ArgumentOutOfRangeException.
                    GameData.UserData.MyItemData.PossessionItemList_Ticket[itemData.ItemId - 1]++;
                    break;
            }

            // Item data is saved before the price is taken; on an error flag the coroutine ends
            // with the in-memory owned list already changed and the balance not yet reduced.
            yield return StartCoroutine(DBAccessManager.Instance.UpdateMyItemData());
            if (DBAccessManager.Instance.ErrFlg)
            {
                yield break;
            }
            
            // The balance is reduced only after the item save succeeded, using the same
            // PaymentType mapping as the check above.
            switch(itemData.PaymentType)
            {
                case 1:
                    GameData.UserData.Money -= itemData.Price;
                    break;
                case 2:
                    GameData.UserData.StarCount -= itemData.Price;
                    break;
            }
            // Persists the reduced balance; on error the coroutine ends before the node is marked.
            yield return StartCoroutine(DBAccessManager.Instance.UpdateUserData());
            if (DBAccessManager.Instance.ErrFlg)
            {
                yield break;
            }

            //購入後のテクスチャをノードに表示
            if(itemData.ItemType != "ticket")
            {
                // Marks the bought node by ItemId, which needs nodes to still hold the purchased
                // item's category; tickets have no sold-out overlay, so they are skipped.
                nodes[itemData.ItemId].transform.Find("SoldOutImage").GetComponent<Image>().enabled = true;
            }
        }
        else
        {
            //不足している際の処理
            var messageBox = Instantiate(Resources.Load("Prefabs/MessageBox")) as GameObject;
            // The shortage message is built from the currency name chosen in the first switch.
            messageBox.GetComponent<MessageBoxManager>().Initialize_OK(paymentTypeName + "が不足しています。");
        }
    }

    /// <summary>
    /// アイテムノードの生成
    /// </summary>
    private void InstantiateNode(ItemType type)
    {
        //一度生成済みのノードを全削除する
        if (nodes != null)
        {
            // Destroy takes effect at the end of the frame; the dictionary itself is replaced
            // further down, so the stale entries are never read again.
            foreach (var node in nodes.Values)
            {
                Destroy(node);
            }
        }

        //切り替える部位のアイテムデータ一覧
        var possessionItems = new List<ItemData>();

        //プレイヤーが現在所持しているアイテムのID一覧
        var possessionItemIdList = new List<int>();

        OnClickButton action = null;
        var partname = string.Empty;

        //現在装備しているアイテムのデータ
        var currentEquip = 0;
        

        //ONになっている部位を切り替える
        onButton.gameObject.GetComponent<Image>().sprite = offSprite;

        //切り替えるアクションメソッドを登録
        switch (type)
        {
            // Each case sets the owned ID list, the click handler, the type string, the previewed
            // ID and the tab button together; partname must match ItemData.ItemType values and the
            // icon folder names, or the part shows no items or icons.
            case ItemType.Tops:
                possessionItemIdList = GameData.UserData.MyItemData.PossessionItemList_Tops;
                action = OnClickTopsButton;
                partname = "tops";
                currentEquip = currentEquip_Tops;
                onButton = TopsButton;
                break;
            case ItemType.FaceAcc:
                possessionItemIdList = GameData.UserData.MyItemData.PossessionItemList_Face_Acc;
                action = OnClickFaceAccButton;
                partname = "face_acc";
                currentEquip = currentEquip_FaceAcc;
                onButton = FaceAccButton;
                break;
            case ItemType.HairAcc:
                possessionItemIdList = GameData.UserData.MyItemData.PossessionItemList_Hair_Acc;
                action = OnClickHairAccButton;
                partname = "hair_acc";
                currentEquip = currentEquip_HairAcc;
                onButton = HairAccButton;
                break;
            case ItemType.FrontHair:
                possessionItemIdList = GameData.UserData.MyItemData.PossessionItemList_Hair_Front;
                action = OnClickHairFrontButton;
                partname = "hair_front";
                currentEquip = currentEquip_FrontHair;
                onButton = FrontHairButton;
                break;
            case ItemType.BackHair:
                possessionItemIdList = GameData.UserData.MyItemData.PossessionItemList_Hair_Back;
                action = OnClickHairBackButton;
                partname = "hair_back";
                currentEquip = currentEquip_BackHair;
                onButton = BackHairButton;
                break;
            case ItemType.Eye:
                possessionItemIdList = GameData.UserData.MyItemData.PossessionItemList_Eye;
                action = OnClickEyeButton;
                partname = "eye";
                currentEquip = currentEquip_Eye;
                onButton = EyeButton;
                break;
            case ItemType.Mouth:
                possessionItemIdList = GameData.UserData.MyItemData.PossessionItemList_Mouth;
                action = OnClickMouthButton;
                partname = "mouth";
                currentEquip = currentEquip_Mouth;
                onButton = MouthButton;
                break;
            case ItemType.Bottoms:
                possessionItemIdList = GameData.UserData.MyItemData.PossessionItemList_Bottoms;
                action = OnClickBottomsButton;
                partname = "bottoms";
                currentEquip = currentEquip_Bottoms;
                onButton = BottomsButton;
                break;
            case ItemType.Shoes:
                possessionItemIdList = GameData.UserData.MyItemData.PossessionItemList_Shoes;
                action = OnClickShoesButton;
                partname = "shoes";
                currentEquip = currentEquip_Shoes;
                onButton = ShoesButton;
                break;
            case ItemType.Socks:
                possessionItemIdList = GameData.UserData.MyItemData.PossessionItemList_Socks;
                action = OnClickSocksButton;
                partname = "socks";
                currentEquip = currentEquip_Socks;
                onButton = SocksButton;
                break;
        }

        // The old tab was switched off before this, so clicking the already-open tab turns it off
        // and straight back on.
        onButton.gameObject.GetComponent<Image>().sprite = onSprite;

        // Resets the purchase target to the previewed item of this part; if that ID has no record
        // (for example 0), currentItemData becomes null and the purchase button is ignored until a
        // node is clicked.
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == currentEquip);

        //切り替える部位のデータ一覧取得
        possessionItems = GameData.ItemDataList.FindAll(x => x.ItemType == partname);

        // FindAll returns an empty list rather than null, so this block always runs; with no
        // matching items nodes ends up empty.
        if (possessionItems != null)
        {
            //Dictionary<int, GameObject>初期化
            nodes = new Dictionary<int, GameObject>();

            //アイテム分、ノードを生成する
            foreach (var element in possessionItems)
            {
                // Nodes are created under nodeParent in ItemDataList order.
                var node = Instantiate(nodePrefab, nodeParent.transform);

                //delegateにidを引数で渡す
                node.GetComponent<Button>().onClick.AddListener(delegate () {
                    // A foreach variable is a fresh variable for each pass, so every node's
                    // closure passes its own ItemId and the part string to the handler.
                    action(element.ItemId, partname);
                });

                //icon
                //DLしたアイコンを生成したNodeに与える
                var url = "Assets/AssetBundleMaterials/EquipData/Icon/" + partname + "/" + string.Format("{0:0000}", element.ItemId) + "_" + partname + "_icon.png";
                // The path pads the ID to four digits with {0:0000}; for partname "eye" and ItemId
                // 7 it is .../Icon/eye/0007_eye_icon.png. The load is asynchronous, so the
                // callback can arrive after this node has been destroyed.
                Autoya.AssetBundle_LoadAsset<Sprite>(url, (name, sprite) => {
                    Debug.Log("アセットの読み込み 成功");
                    //タブ切り替えで既に削除されたノードには何もしない
                    if (node == null) return;
                    // The null check above works on destroyed nodes because Unity's == reports a
                    // destroyed object as null.
                    node.transform.Find("icon").GetComponent<Image>().sprite = sprite;
                },
                (name, error, reason, afStatus) => {
                    // On failure only a log is written and the node keeps the prefab's default
                    // icon.
                    Debug.LogFormat("アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", error, reason, afStatus);
                });

                //Price/Text
                node.transform.Find("Price/Text").GetComponent<Text>().text = element.Price.ToString();

                //Price/Image
                switch (element.PaymentType)
                {
                    // Coin and star icons are loaded from Resources for each node; any other
                    // PaymentType keeps the prefab's default image.
                    case 1:
                        node.transform.Find("Price/Image").GetComponent<Image>().sprite = Resources.Load("UI/12_Shop/icon_coin_01", typeof(Sprite)) as Sprite;
                        break;
                    case 2:
                        node.transform.Find("Price/Image").GetComponent<Image>().sprite = Resources.Load("UI/12_Shop/icon_coin_02", typeof(Sprite)) as Sprite;
                        break;
                }

                //SoldOutImage
                if (possessionItemIdList.Contains(element.ItemId) && element.ItemId != 0)
                {
                    // An owned item shows the sold-out overlay, except ID 0, which never does even
                    // when it is in the list.
                    node.transform.Find("SoldOutImage").GetComponent<Image>().enabled = true;

                }
                else
                {
                    node.transform.Find("SoldOutImage").GetComponent<Image>().enabled = false;
                }

                //FittingImage
                if (currentEquip == element.ItemId && currentEquip != 0)
                {
                    // The fitting badge marks the previewed item; with a previewed ID of 0 no node
                    // gets it.
                    node.transform.Find("FittingImage").GetComponent<Image>().enabled = true;
                    node.transform.Find("FittingImage/Text (TMP)").GetComponent<TextMeshProUGUI>().enabled = true;
                }
                else
                {
                    node.transform.Find("FittingImage").GetComponent<Image>().enabled = false;
                    node.transform.Find("FittingImage/Text (TMP)").GetComponent<TextMeshProUGUI>().enabled = false;
                }    

                //Dictionary型で保持しておく
                nodes.Add(element.ItemId, node);
            }
        }
    }

    /// <summary>
    /// アイテムノードの生成
    /// </summary>
    private void InstantiateNode_Ticket()
    {
        //一度生成済みのノードを全削除する
        if (nodes != null)
        {
            // Same teardown as the part builder, since both builders share the nodes dictionary.
            foreach (var node in nodes.Values)
            {
                Destroy(node);
            }
        }

        //切り替える部位のアイテムデータ一覧
        var possessionItems = new List<ItemData>();

        OnClickButton action = null;
        var partname = "ticket";

        // The ticket handler only moves the badge and the purchase target; it does not change the
        // avatar model.
        action = OnClickTicketButton;
        //ONになっている部位を切り替える
        onButton.gameObject.GetComponent<Image>().sprite = offSprite;
        onButton = TicketButton;
        onButton.gameObject.GetComponent<Image>().sprite = onSprite;

        // currentTicket survives tab switches, so reopening the tab selects the last clicked
        // ticket.
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == currentTicket);

        //切り替える部位のデータ一覧取得
        possessionItems = GameData.ItemDataList.FindAll(x => x.ItemType == partname);

        if (possessionItems != null)
        {
            //Dictionary<int, GameObject>初期化
            nodes = new Dictionary<int, GameObject>();

            //アイテム分、ノードを生成する
            foreach (var element in possessionItems)
            {
                // The ticket prefab is used, and no sold-out state is set because tickets can be
                // bought again.
                var node = Instantiate(nodePrefab_ticket, nodeParent.transform);

                //delegateにidを引数で渡す
                node.GetComponent<Button>().onClick.AddListener(delegate () {
                    action(element.ItemId, partname);
                });

                //icon
                //DLしたアイコンを生成したNodeに与える
                var url = "Assets/AssetBundleMaterials/EquipData/Icon/" + partname + "/" + string.Format("{0:0000}", element.ItemId) + "_" + partname + "_icon.png";
                Autoya.AssetBundle_LoadAsset<Sprite>(url, (name, sprite) => {
                    Debug.Log("アセットの読み込み 成功");
                    //タブ切り替えで既に削除されたノードには何もしない
                    if (node == null) return;
                    node.transform.Find("icon").GetComponent<Image>().sprite = sprite;
                },
                (name, error, reason, afStatus) => {
                    Debug.LogFormat("アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", error, reason, afStatus);
                });

                //Price/Text
                node.transform.Find("Price/Text").GetComponent<Text>().text = element.Price.ToString();

                //Price/Image
                switch (element.PaymentType)
                {
                    case 1:
                        node.transform.Find("Price/Image").GetComponent<Image>().sprite = Resources.Load("UI/12_Shop/icon_coin_01", typeof(Sprite)) as Sprite;
                        break;
                    case 2:
                        node.transform.Find("Price/Image").GetComponent<Image>().sprite = Resources.Load("UI/12_Shop/icon_coin_02", typeof(Sprite)) as Sprite;
                        break;
                }

                //FittingImage
                if (currentTicket == element.ItemId)
                {
                    // Unlike the part builder there is no 0 test here; currentTicket starts at 1,
                    // so ticket 1 carries the badge at first.
                    node.transform.Find("FittingImage").GetComponent<Image>().enabled = true;
                    node.transform.Find("FittingImage/Text (TMP)").GetComponent<TextMeshProUGUI>().enabled = true;
                }
                else
                {
                    node.transform.Find("FittingImage").GetComponent<Image>().enabled = false;
                    node.transform.Find("FittingImage/Text (TMP)").GetComponent<TextMeshProUGUI>().enabled = false;
                }

                //Dictionary型で保持しておく
                nodes.Add(element.ItemId, node);
            }
        }
    }

    #region 部位変更ボタンのクリックイベントを登録

    /// <summary>
    /// The steps run in order: set the purchase target, start the model change as a coroutine (the
    /// handler does not wait for it), move the badge from the old ID, then store the new ID; the
    /// store must come last because ChangeFittingIcon needs the old value. Example: Tops 3
    /// previewed, node 5 clicked, so the badge leaves node 3, appears on node 5, and
    /// currentEquip_Tops becomes 5.
    /// </summary>
    public void OnClickTopsButton(int num,string partname)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == num);
        StartCoroutine(EquipManager.Instance.ChangeTops(GameData.PlayerMeshObject, num, null));
        ChangeFittingIcon(currentEquip_Tops, num);
        currentEquip_Tops = num;
    }

    /// <summary>
    /// Same four steps as the tops handler, for the face accessory.
    /// </summary>
    public void OnClickFaceAccButton(int num, string partname)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == num);
        StartCoroutine(EquipManager.Instance.ChangeFaceAcc(GameData.PlayerMeshObject, num, null));
        ChangeFittingIcon(currentEquip_FaceAcc, num);
        currentEquip_FaceAcc = num;
    }

    /// <summary>
    /// Same pattern for the hair accessory; EquipManager receives the clicked ID.
    /// </summary>
    public void OnClickHairAccButton(int num, string partname)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == num);
        StartCoroutine(EquipManager.Instance.ChangeHairAcc(GameData.PlayerMeshObject, num, null));
        ChangeFittingIcon(currentEquip_HairAcc, num);
        currentEquip_HairAcc = num;

    }

    /// <summary>
    /// Same pattern for front hair, the tab opened at start.
    /// </summary>
    public void OnClickHairFrontButton(int num, string partname)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == num);
        StartCoroutine(EquipManager.Instance.ChangeHairFront(GameData.PlayerMeshObject, num, null));
        ChangeFittingIcon(currentEquip_FrontHair, num);
        currentEquip_FrontHair = num;
    }

    /// <summary>
    /// Same pattern for back hair.
    /// </summary>
    public void OnClickHairBackButton(int num, string partname)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == num);
        StartCoroutine(EquipManager.Instance.ChangeHairBack(GameData.PlayerMeshObject, num, null));
        ChangeFittingIcon(currentEquip_BackHair, num);
        currentEquip_BackHair = num;
    }

    /// <summary>
    /// Same pattern for the eyes.
    /// </summary>
    public void OnClickEyeButton(int num, string partname)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == num);
        StartCoroutine(EquipManager.Instance.ChangeEye(GameData.PlayerMeshObject, num, null));
        ChangeFittingIcon(currentEquip_Eye, num);
        currentEquip_Eye = num;
    }

    /// <summary>
    /// Same pattern for the mouth.
    /// </summary>
    public void OnClickMouthButton(int num, string partname)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == num);
        StartCoroutine(EquipManager.Instance.ChangeMouth(GameData.PlayerMeshObject, num, null));
        ChangeFittingIcon(currentEquip_Mouth, num);
        currentEquip_Mouth = num;
    }

    /// <summary>
    /// Same pattern for the bottoms.
    /// </summary>
    public void OnClickBottomsButton(int num, string partname)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == num);
        StartCoroutine(EquipManager.Instance.ChangeBottoms(GameData.PlayerMeshObject, num, null));
        ChangeFittingIcon(currentEquip_Bottoms, num);
        currentEquip_Bottoms = num;
    }

    /// <summary>
    /// Same pattern for the shoes.
    /// </summary>
    public void OnClickShoesButton(int num, string partname)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == num);
        StartCoroutine(EquipManager.Instance.ChangeShoes(GameData.PlayerMeshObject, num, null));
        ChangeFittingIcon(currentEquip_Shoes, num);
        currentEquip_Shoes = num;
    }

    /// <summary>
    /// Same pattern for the socks.
    /// </summary>
    public void OnClickSocksButton(int num, string partname)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == partname && x.ItemId == num);
        StartCoroutine(EquipManager.Instance.ChangeSocks(GameData.PlayerMeshObject, num, null));
        ChangeFittingIcon(currentEquip_Socks, num);
        currentEquip_Socks = num;
    }

    /// <summary>
    /// Clicking a ticket changes no model and only moves the selection, the badge and the purchase
    /// target.
    /// </summary>
    public void OnClickTicketButton(int num, string type)
    {
        currentItemData = GameData.ItemDataList.Find(x => x.ItemType == type && x.ItemId == num);
        ChangeFittingIcon(currentTicket, num);
        currentTicket = num;
    }

    #endregion

    /// <summary>
    /// Fitting表示を移す
    /// </summary>
    private void ChangeFittingIcon(int currentNum, int nextNum)
    {
        // 0 means "no previous item", so nothing is switched off; any other ID must be a key in
        // the current nodes, or the indexer throws KeyNotFoundException.
        if(currentNum != 0)
        {
            nodes[currentNum].transform.Find("FittingImage").GetComponent<Image>().enabled = false;
            nodes[currentNum].transform.Find("FittingImage/Text (TMP)").GetComponent<TextMeshProUGUI>().enabled = false;
        }

        // 0 as the new ID removes the badge without placing a new one; clicking the
        // already-previewed node turns its badge off and on again, so it stays shown.
        if(nextNum != 0)
        {
            nodes[nextNum].transform.Find("FittingImage").GetComponent<Image>().enabled = true;
            nodes[nextNum].transform.Find("FittingImage/Text (TMP)").GetComponent<TextMeshProUGUI>().enabled = true;
        }   
    }

    /// <summary>
    /// ロビーへ戻る
    /// </summary>
    public void OnClickReturnButton()
    {
        // Leaves through the SceneFadeManager singleton; previewed-only selections held in this
        // class's fields are not saved here and are lost with the scene.
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("08_Avatar", 0.3f);
    }
}
