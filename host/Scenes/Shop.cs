// 12_Shop: the category tabs, the item and ticket nodes, purchase and return (Initialize_12_Shop, Shop).
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the 12_Shop scene: a marker for the player's position and scale, an EventSystem, and
    /// the Shop with its tab sprites and one button per category tab. It then adds a scroll list
    /// with item and ticket node prefabs, the money counters, and the buy and back buttons. The
    /// tabs come from the tabs table, and the nodes come from Node, whose child names are what Shop
    /// looks up.
    /// </summary>
    public static class ShopScene
    {
        /// <summary>
        /// Each entry gives the Shop field that stores the button, the GameObject name and the
        /// label. The field names are only strings, so they must match Shop's fields exactly.
        /// </summary>
        static readonly (string field, string name, string label)[] tabs =
        {
            ("TopsButton", "Tops", "トップス"), ("FaceAccButton", "FaceAcc", "かおアクセ"), ("HairAccButton", "HairAcc", "かみアクセ"),
            ("FrontHairButton", "FrontHair", "まえがみ"), ("BackHairButton", "BackHair", "うしろがみ"), ("EyeButton", "Eye", "め"),
            ("MouthButton", "Mouth", "くち"), ("BottomsButton", "Bottoms", "ボトムス"), ("ShoesButton", "Shoes", "くつ"),
            ("SocksButton", "Socks", "くつした"), ("TicketButton", "Ticket", "チケット"),
        };

        public static void Build()
        {
            // プレイヤーの置き場所 (位置と大きさだけを使う)
            var marker = Make.Go("PlayerPosition");
            marker.transform.position = new Vector3(0, -1, 0);
            marker.transform.localScale = new Vector3(0.6f, 0.6f, 1);
            Make.Set(Make.Go("Shop_Initialize").AddComponent<Initialize_12_Shop>(), "playerTransform", marker.transform);

            // Shop.Start がタブをクリックする (ExecuteEvents)
            Make.Add<EventSystem>();

            var safeArea = Make.Go("SafeArea", Make.Go("Canvas"));
            var shop = Make.Add<Shop>(safeArea);
            Make.Set(shop, "onSprite", Make.Blank("bt_tab_on"));
            Make.Set(shop, "offSprite", Make.Blank("bt_tab_off"));
            var tabBar = Make.Go("Tabs", safeArea);
            foreach (var (field, name, label) in tabs) Make.Set(shop, field, Make.Button(tabBar, name, label));

            var scroll = Make.Go("ScrollView", safeArea);
            scroll.AddComponent<ScrollRect>();
            Make.Set(shop, "nodeParent", Make.Go("Content", Make.Go("Viewport", scroll)));
            Make.Set(shop, "nodePrefab", Make.Prefab(() => Node("ItemNode", true)));
            // Ticket nodes are built with soldOut false, so they have no SoldOutImage child.
            Make.Set(shop, "nodePrefab_ticket", Make.Prefab(() => Node("TicketNode", false)));

            // 所持金・スター (買うと数え下がる)
            Make.Counters(safeArea);

            Make.Button(safeArea, "PurchaseButton", "かう", shop.OnClickPurchaseButton);
            Make.Button(safeArea, "BackButton", "もどる", shop.OnClickReturnButton);
        }

        // Shop が探す子: icon, Price/Text, Price/Image, SoldOutImage, FittingImage/Text (TMP)
        static GameObject Node(string name, bool soldOut)
        {
            // The node's root is a Button with no label, so a click on the node reaches that
            // Button.
            var node = Make.Button(null, name, null).gameObject;
            Make.Image(node, "icon");
            var price = Make.Go("Price", node);
            Make.Text(price, "Text");
            Make.Image(price, "Image");
            if (soldOut) Make.Image(node, "SoldOutImage", Make.Blank("soldout"));
            var fitting = Make.Image(node, "FittingImage", Make.Blank("fitting"));
            // The fitting badge carries its own TMP text, named "Text (TMP)".
            Make.Tmp(fitting.gameObject, "Text (TMP)", "試着中");
            return node;
        }
    }
}
