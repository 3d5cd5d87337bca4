/*
 * Drives an equipment screen: each category button rebuilds a grid with one node per item ID the
 * player owns, and clicking a node starts an EquipManager coroutine that applies that item to
 * GameData.PlayerMeshObject. InstantiateNode is the shared path: it destroys the old nodes, moves
 * the highlight sprite through onButton, picks the category's list, handler and file name, then
 * loads each icon from an asset bundle through Autoya without waiting. Start has to run first
 * because it wires the listeners and gives onButton its first value. ReturnHome asks for
 * confirmation in a message box when the equipment changed, then loads the home scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AutoyaFramework;
using AutoyaFramework.AssetBundles;

public class EquipTest : MonoBehaviour
{
    [SerializeField]
    private GameObject nodePrefab;

    [SerializeField]
    private GameObject nodeParent;

    /// <summary>
    /// Nodes built for the current category, in sorted ID order; InstantiateNode destroys every
    /// entry before it builds the next set.
    /// </summary>
    private GameObject[] nodeArray;

    [SerializeField]
    private Sprite onSprite;

    [SerializeField]
    private Sprite offSprite;

    /// <summary>
    /// The button that currently shows onSprite. Each switch first gives the old button offSprite,
    /// then reassigns this field and lights the new one. Start seeds it with TopsButton, and
    /// InstantiateNode and the colour handlers dereference it, so none of them may run before
    /// Start.
    /// </summary>
    private Button onButton;

    [SerializeField]
    private Button TopsButton;

    [SerializeField]
    private Button FaceAccButton;

    [SerializeField]
    private Button HairAccButton;

    [SerializeField]
    private Button FrontHairButton;

    [SerializeField]
    private Button BackHairButton;

    [SerializeField]
    private Button EyeButton;

    [SerializeField]
    private Button MouthButton;

    [SerializeField]
    private Button BottomsButton;

    [SerializeField]
    private Button ShoesButton;

    [SerializeField]
    private Button SocksButton;

    [SerializeField]
    private Button HairColorButton;

    [SerializeField]
    private Button SkinColorButton;

    /// <summary>
    /// Signature shared by the per-category handlers below, so InstantiateNode can pick one and
    /// call it with an item ID.
    /// </summary>
    private delegate void OnClickEquipButton(int num);

    private void Start()
    {
        // Each lambda fixes its own ItemType, so one InstantiateNode serves all ten item
        // categories.
        TopsButton.onClick.AddListener(() => {
            InstantiateNode(ItemType.Tops);
        });

        FaceAccButton.onClick.AddListener(() => {
            InstantiateNode(ItemType.FaceAcc);
        });

        HairAccButton.onClick.AddListener(() => {
            InstantiateNode(ItemType.HairAcc);
        });

        FrontHairButton.onClick.AddListener(() => {
            InstantiateNode(ItemType.FrontHair);
        });

        BackHairButton.onClick.AddListener(() => {
            InstantiateNode(ItemType.BackHair);
        });

        EyeButton.onClick.AddListener(() => {
            InstantiateNode(ItemType.Eye);
        });

        MouthButton.onClick.AddListener(() => {
            InstantiateNode(ItemType.Mouth);
        });

        BottomsButton.onClick.AddListener(() => {
            InstantiateNode(ItemType.Bottoms);
        });

        ShoesButton.onClick.AddListener(() => {
            InstantiateNode(ItemType.Shoes);
        });

        SocksButton.onClick.AddListener(() => {
            InstantiateNode(ItemType.Socks);
        });

        // The colour buttons only move the highlight, so the nodes of the last item category stay
        // on screen.
        HairColorButton.onClick.AddListener(OnClickHairColorCategoryButton);
        SkinColorButton.onClick.AddListener(OnClickSkinColorCategoryButton);

        /* 初期化 */
        onButton = TopsButton;
    }

    /// <summary>
    /// Rebuilds the grid for one category. The switch sets the list, handler, path segment and
    /// button together, so all four always refer to the same category.
    /// </summary>
    private void InstantiateNode(ItemType type)
    {
        /* 生成したものを削除 */
        if(nodeArray != null)
        {
            // Unity defers Destroy to the end of the frame, so the old nodes still exist while the
            // new ones are created.
            for(int i = 0; i < nodeArray.Length; i++)
            {
                Destroy(nodeArray[i]);
            }
        }

        /* リストにアイテムIDを追加 */
        List<int> ItemList = new List<int>();
        // These defaults apply to an ItemType with no case below: the empty list survives, the old
        // nodes are cleared, nodeArray becomes empty and the previously highlighted button is lit
        // again.
        OnClickEquipButton act = null;
        string name = string.Empty;
        // This has to happen before the switch reassigns onButton, otherwise the old button keeps
        // onSprite.
        onButton.gameObject.GetComponent<Image>().sprite = offSprite;
        switch(type)
        {
            case ItemType.Tops:
                ItemList = GameData.UserData.MyItemData.PossessionItemList_Tops;
                act = OnClickTopsButton;
                name = "tops";
                onButton = TopsButton;
                break;
            case ItemType.FaceAcc:
                ItemList = GameData.UserData.MyItemData.PossessionItemList_Face_Acc;
                act = OnClickFaceAccButton;
                name = "face_acc";
                onButton = FaceAccButton;
                break;
            case ItemType.HairAcc:
                ItemList = GameData.UserData.MyItemData.PossessionItemList_Hair_Acc;
                act = OnClickHairAccButton;
                name = "hair_acc";
                onButton = HairAccButton;
                break;
            case ItemType.FrontHair:
                ItemList = GameData.UserData.MyItemData.PossessionItemList_Hair_Front;
                act = OnClickHairFrontButton;
                name = "hair_front";
                onButton = FrontHairButton;
                break;
            case ItemType.BackHair:
                ItemList = GameData.UserData.MyItemData.PossessionItemList_Hair_Back;
                act = OnClickHairBackButton;
                name = "hair_back";
                onButton = BackHairButton;
                break;
            case ItemType.Eye:
                ItemList = GameData.UserData.MyItemData.PossessionItemList_Eye;
                act = OnClickEyeButton;
                name = "eye";
                onButton = EyeButton;
                break;
            case ItemType.Mouth:
                ItemList = GameData.UserData.MyItemData.PossessionItemList_Mouth;
                act = OnClickMouthButton;
                name = "mouth";
                onButton = MouthButton;
                break;
            case ItemType.Bottoms:
                ItemList = GameData.UserData.MyItemData.PossessionItemList_Bottoms;
                act = OnClickBottomsButton;
                name = "bottoms";
                onButton = BottomsButton;
                break;
            case ItemType.Shoes:
                ItemList = GameData.UserData.MyItemData.PossessionItemList_Shoes;
                act = OnClickShoesButton;
                name = "shoes";
                onButton = ShoesButton;
                break;
            case ItemType.Socks:
                ItemList = GameData.UserData.MyItemData.PossessionItemList_Socks;
                act = OnClickSocksButton;
                name = "socks";
                onButton = SocksButton;
                break;
        }
        onButton.gameObject.GetComponent<Image>().sprite = onSprite;
        if(ItemList != null)
        {
            // Sorts the list held in GameData in place, so its order changes there too; nodes
            // appear in ascending ID order.
            ItemList.Sort();
            nodeArray = new GameObject[ItemList.Count];
            int i = 0;
            // Each foreach iteration gets its own num, so every node's listener and icon callback
            // see that node's ID and not the last one.
            foreach(var num in ItemList)
            {
                /* 生成 */
                GameObject node = Instantiate(nodePrefab, nodeParent.transform);

                /* ボタンにデリゲートメソッドを登録 */
                node.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // Calls the category handler chosen by the switch with this node's item
                        // ID.
                        act(num);
                    });

                /* アイコン画像読み込み */
                Autoya.AssetBundle_LoadAsset<Sprite>
                (
                    "Assets/AssetBundleMaterials/EquipData/Icon/" + name + "/" + string.Format("{0:0000}", num) + "_" + name + "_icon.png",
                    (assetBundleName, asset) =>
                    {
                        // Runs when the icon arrives. For name "tops" and num 7 the path built
                        // above is
                        // Assets/AssetBundleMaterials/EquipData/Icon/tops/0007_tops_icon.png,
                        // because {0:0000} pads the ID to four digits.
                        Debug.Log("アセットの読み込み 成功");
                        // カテゴリ切り替えで既に削除されたノードには何もしない
                        if (node == null) return;
                        // The node prefab needs a child named icon with an Image. The null check
                        // above works because Unity's == treats a destroyed node as null.
                        node.transform.Find("icon").GetComponent<Image>().sprite = asset;
                    },
                    (assetBundleName, error, reason, status) =>
                    {
                        // On failure the error is only logged; the node stays clickable and shows
                        // the prefab's own icon.
                        Debug.LogFormat("アセットの読み込み 失敗\n\n{0}\n\n{1}\n\n{2}", error, reason, status);
                    }
                );

                // Stored at the same index as its sorted ID, so the next call can destroy the
                // whole set.
                nodeArray[i] = node;
                i++;
            }
        }
    }

    /// <summary>
    /// Moves the highlight to HairColorButton, turning the old button off before the new one on, as
    /// InstantiateNode does.
    /// </summary>
    public void OnClickHairColorCategoryButton()
    {
        onButton.gameObject.GetComponent<Image>().sprite = offSprite;
        onButton = HairColorButton;
        onButton.gameObject.GetComponent<Image>().sprite = onSprite;
        return;
    }
    /// <summary>
    /// Same as the hair colour handler, but for SkinColorButton.
    /// </summary>
    public void OnClickSkinColorCategoryButton()
    {
        onButton.gameObject.GetComponent<Image>().sprite = offSprite;
        onButton = SkinColorButton;
        onButton.gameObject.GetComponent<Image>().sprite = onSprite;
        return;
    }

    /// <summary>
    /// Each handler runs the matching EquipManager change as a coroutine on this component, so it
    /// stops if this GameObject is destroyed or deactivated.
    /// </summary>
    public void OnClickTopsButton(int num)
    {
        StartCoroutine(SingletonMonoBehaviour<EquipManager>.Instance.ChangeTops(GameData.PlayerMeshObject, num, null, true));
    }

    public void OnClickFaceAccButton(int num)
    {
        StartCoroutine(SingletonMonoBehaviour<EquipManager>.Instance.ChangeFaceAcc(GameData.PlayerMeshObject, num, null, true));
    }

    public void OnClickHairAccButton(int num)
    {
        StartCoroutine(SingletonMonoBehaviour<EquipManager>.Instance.ChangeHairAcc(GameData.PlayerMeshObject, num, null, true));
    }

    public void OnClickHairFrontButton(int num)
    {
        StartCoroutine(SingletonMonoBehaviour<EquipManager>.Instance.ChangeHairFront(GameData.PlayerMeshObject, num, null, true));
    }

    public void OnClickHairBackButton(int num)
    {
        StartCoroutine(SingletonMonoBehaviour<EquipManager>.Instance.ChangeHairBack(GameData.PlayerMeshObject, num, null, true));
    }

    public void OnClickEyeButton(int num)
    {
        StartCoroutine(SingletonMonoBehaviour<EquipManager>.Instance.ChangeEye(GameData.PlayerMeshObject, num, null, true));
    }

    public void OnClickMouthButton(int num)
    {
        StartCoroutine(SingletonMonoBehaviour<EquipManager>.Instance.ChangeMouth(GameData.PlayerMeshObject, num, null, true));
    }

    public void OnClickBottomsButton(int num)
    {
        StartCoroutine(SingletonMonoBehaviour<EquipManager>.Instance.ChangeBottoms(GameData.PlayerMeshObject, num, null, true));
    }

    public void OnClickShoesButton(int num)
    {
        StartCoroutine(SingletonMonoBehaviour<EquipManager>.Instance.ChangeShoes(GameData.PlayerMeshObject, num, null, true));
    }

    public void OnClickSocksButton(int num)
    {
        StartCoroutine(SingletonMonoBehaviour<EquipManager>.Instance.ChangeSocks(GameData.PlayerMeshObject, num, null, true));
    }

    /// <summary>
    /// Plays the OK sound. The yes/no box appears only when EquipManager reports a difference;
    /// otherwise the player goes straight home.
    /// </summary>
    private void ReturnHome()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("OkSe");
        if (SingletonMonoBehaviour<EquipManager>.Instance.CheckEquipDifference())
        {
            // Loads the MessageBox prefab from Resources on each call and takes its
            // MessageBoxManager.
            MessageBoxManager manager = Instantiate(Resources.Load("Prefabs/MessageBox") as GameObject).GetComponent<MessageBoxManager>();
            // Yes confirms the equipment before leaving; No leaves without calling ConfirmEquip.
            manager.Initialize_YesNo(
                "この衣装で\nいいですか？",
                () => { ConfirmAndGoToHome(); },
                () => { GoToHome(); }
                );
        }
        else
        {
            GoToHome();
        }
    }

    private void ConfirmAndGoToHome()
    {
        SingletonMonoBehaviour<EquipManager>.Instance.ConfirmEquip();
        GoToHome();
    }

    private void GoToHome()
    {
        // Scene changes go through SceneFadeManager, using the scene named 06_Home.
        SingletonMonoBehaviour<SceneFadeManager>.Instance.Load("06_Home");
    }
}
