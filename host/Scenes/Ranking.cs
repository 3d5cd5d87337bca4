// 10_Ranking: the three tabs, the list and its row prefabs, my row, the period text, and the model and camera that draw row icons.
using Anima2D;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the 10_Ranking scene: the Ranking component with its tab, rank and panel sprites,
    /// three tab buttons, and a scroll list with prefabs for player rows and prefecture rows. It
    /// also adds fixed rows for the player and the player's prefecture, plus a model with a camera
    /// used to draw row icons. References reach Ranking mostly through string field names. The
    /// model's mesh holds one SpriteMeshInstance per entry in parts, each tagged with its part
    /// constant.
    /// </summary>
    public static class RankingScene
    {
        // SetEntryDataEquip_Ranking が着せ替える部位 (トップス・アクセ・髪・目・口) と肌
        static readonly string[] parts =
        {
            EquipManager.tag_tops_body, EquipManager.tag_tops_L, EquipManager.tag_tops_R, EquipManager.tag_tops_body_opt,
            EquipManager.tag_face_acc, EquipManager.tag_hair_acc, EquipManager.tag_hair_acc_opt,
            EquipManager.tag_hair_front, EquipManager.tag_hair_front_opt,
            EquipManager.tag_hair_back_01, EquipManager.tag_hair_back_02, EquipManager.tag_hair_back_opt,
            EquipManager.tag_eye, EquipManager.tag_mouth, EquipManager.tag_skin,
        };

        public static void Build()
        {
            Make.Go("Initialize").AddComponent<Initialize_10_Ranking>();
            // SceneButtonCanvas は "Ranking" という名前で探して止める
            var ranking = Make.Add<Ranking>();
            var safeArea = Make.Go("SafeArea", Make.Go("Canvas"));

            // The same on, off and normal sprite objects are reused below for the starting tab
            // images and the rank badges. A tab's first image is therefore the very sprite object
            // that Ranking holds as onSprite or offSprite.
            Sprite on = Make.Blank("tab_on"), off = Make.Blank("tab_off"), normal = Make.Blank("rank_normal");
            Make.Set(ranking, "onSprite", on);
            Make.Set(ranking, "offSprite", off);
            Make.Set(ranking, "normalSprite", normal);
            Make.Set(ranking, "oneSprite", Make.Blank("rank_1"));
            Make.Set(ranking, "twoSprite", Make.Blank("rank_2"));
            Make.Set(ranking, "threeSprite", Make.Blank("rank_3"));
            Make.Set(ranking, "myPanelSprite", Make.Blank("panel_my"));

            // タブ (クリックはコードがつなぐ)
            var tabs = Make.Go("Tabs", safeArea);
            // Only the first tab starts with the on sprite, and the other two start off.
            Make.Set(ranking, "entiretyButton", Tab(tabs, "EntiretyButton", "全国", on));
            Make.Set(ranking, "interiorButton", Tab(tabs, "InteriorButton", "県内", off));
            Make.Set(ranking, "prefecturesButton", Tab(tabs, "PrefecturesButton", "都道府県", off));
            Make.Set(ranking, "periodText", Make.Text(safeArea, "PeriodText").gameObject);

            var view = Make.Go("ScrollView", safeArea);
            Make.Set(ranking, "scrollRect", view.AddComponent<ScrollRect>());
            Make.Set(ranking, "nodeParent", Make.Go("Content", Make.Go("Viewport", view)));

            // 行は子の順番で埋められる: 順位, 県名, 段位, 名前, 勝, 敗, ポイント, アイコン, キャラクター
            Make.Set(ranking, "nodePrefab", Make.Prefab(() =>
            {
                var node = Make.Image(null, "RankingNode", Make.Blank("panel_normal")).gameObject;
                // The rank badge is an Image that starts with the normal sprite, with its number
                // in a child Text.
                Make.Text(Make.Image(node, "Num", normal).gameObject, "Text");
                foreach (var name in new[] { "PrefectureName", "Level", "Name", "Win", "Lose", "Point" }) Make.Text(Make.Go(name, node), "Text");
                Make.Image(Make.Go("PlayerIcon", node), "Image");
                Make.Image(Make.Go("Character", node), "Image");
                return node;
            }));
            Make.Set(ranking, "nodePrefab_Prefectures", Make.Prefab(() =>
            {
                var node = Make.Image(null, "PrefecturesNode", Make.Blank("panel_normal")).gameObject;
                Make.Text(Make.Image(node, "Num", normal).gameObject, "Text");
                Make.Text(Make.Go("PrefectureName", node), "Text");
                Make.Text(Make.Go("Point", node), "Text");
                return node;
            }));

            // 自分の行 (全国・県内) と自県の行 (都道府県別)
            var mine = Make.Image(safeArea, "MyRank", Make.Blank("panel_my")).gameObject;
            Make.Text(Make.Image(mine, "Rank", normal).gameObject, "Text");
            // The player's row lists its children in a different order from the list row, with
            // Name before Level and PrefectureName last.
            foreach (var name in new[] { "Name", "Level", "Win", "Lose", "Point", "PrefectureName" }) Make.Text(Make.Go(name, mine), "Text");
            Make.Image(Make.Go("PlayerIcon", mine), "Image");
            Make.Image(Make.Go("Character", mine), "Image");
            Make.Set(ranking, "myRankObj", mine);
            var myPrefecture = Make.Image(safeArea, "MyPrefecturesRank", Make.Blank("panel_my"), false).gameObject;
            foreach (var name in new[] { "Num", "PrefectureName", "Point" }) Make.Text(Make.Go(name, myPrefecture), "Text");
            Make.Set(ranking, "myPrefecturesRankObj", myPrefecture);

            // アイコン撮影用のモデルとカメラ
            var model = Make.Go("IconModel");
            var mesh = Make.Go("mesh", model);
            foreach (var tag in parts)
            {
                // Each part becomes a child named and tagged after its tag constant. It gets a
                // material of its own named after the tag, so a material setting on one part does
                // not touch the others.
                var part = Make.Add<SpriteMeshInstance>(mesh, tag);
                part.gameObject.tag = tag;
                part.sharedMaterial = new Material { name = tag };
            }
            Make.Set(ranking, "mesh", mesh);
            // The capture camera sits on the same model root as the mesh.
            Make.Set(ranking, "captchaCamera", Make.Add<Camera>(model, "CaptchaCamera"));
        }

        /// <summary>
        /// Creates a labelled button and replaces its Image sprite, which gives the tab its
        /// starting on or off look.
        /// </summary>
        static Button Tab(GameObject parent, string name, string label, Sprite sprite)
        {
            var b = Make.Button(parent, name, label);
            b.GetComponent<Image>().sprite = sprite;
            return b;
        }
    }
}
