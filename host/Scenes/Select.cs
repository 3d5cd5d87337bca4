// 04_SelectArea, 05_Select (prefecture and character) and 15_EquipSelect: the new player's choices.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds three scenes for a new player's choices: area buttons that each load a scene by
    /// index, the prefecture and character picker, and the outfit-number picker. The picker comes
    /// with its templates, cursors and character card. Each builder creates the scene's initializer
    /// first and then the UI it hands to the picker component.
    /// </summary>
    public static class SelectScenes
    {
        /// <summary>
        /// The index of each area is the argument LoadScene receives, so reordering the array
        /// changes what each button loads.
        /// </summary>
        static readonly string[] areas = { "北海道", "東北", "関東", "中部", "近畿", "中国", "四国", "九州" };

        public static void SelectArea()
        {
            var init = Make.Go("SelectArea").AddComponent<Initialize_04_SelectArea>();
            var safeArea = Make.Go("SafeArea", Make.Go("Canvas"));
            var load = safeArea.AddComponent<LoadSelect>();
            var buttons = Make.Go("Areas", safeArea);
            for (int i = 0; i < areas.Length; i++)
                Make.Button<int>(buttons, "Area" + i, areas[i], load.LoadScene, i);
            // Initialize_04_SelectArea.ReturnButtonOnClick は private なのでつながない
            init.returnButton = Make.Button(safeArea, "ReturnButton", "もどる", active: false).gameObject;
        }

        public static void Select()
        {
            Make.Go("Select").AddComponent<Initialize_05_Select>();
            var safeArea = Make.Go("SafeArea", Make.Go("Canvas"));
            var select = safeArea.AddComponent<CharacterSelect>();

            // 都道府県ボタンとキャラクターのノード (コードが複製して並べる)
            var prefectureButton = Make.Prefab(() => Make.Button(null, "PrefectureButton", "").gameObject);
            var characterNode = Make.Prefab(() => Make.Button(null, "CharacterNode", null).gameObject);
            Make.Set(select, "buttonPrefab", prefectureButton);
            Make.Set(select, "nodePrefab", characterNode);
            Make.Set(select, "buttonParent", Make.Go("PrefectureButtons", safeArea));
            var content = Make.Go("Content", Make.Go("Viewport", Make.Go("CharacterScrollView", safeArea)));
            Make.Set(select, "nodeParent", content);
            // The same Content object is handed over under two field names: once as the parent for
            // new nodes and once as the scroll content.
            Make.Set(select, "CharacterScrollContent", content);
            Make.Set(select, "SelectPrefectureButtonImage", Make.Blank("prefecture_button_on"));
            Make.Set(select, "DontSelectPrefectureButtonImage", Make.Blank("prefecture_button_off"));
            select.Cursor = Make.Image(safeArea, "Cursor", Make.Blank("cursor")).transform;
            select.SelectCursor = Make.Image(safeArea, "SelectCursor", Make.Blank("select_cursor")).transform;

            // キャラクターのカード
            var disp = Make.Go("CharaDisp", safeArea);
            var card = Make.Go("base", disp);
            var image = Make.Image(card, "Image");
            // Here the three marks are children of the character image, while the picture book
            // puts them on the card root.
            foreach (var mark in new[] { "una", "ieyasu", "naotora" }) Make.Image(image.gameObject, mark, Make.Blank(mark));
            Make.Tmp(Make.Go("NameBack", card), "NameText");
            Make.Tmp(card, "InfoText");
            Make.Text(card, "ApprovalNumberText");
            select.charaDisp = disp;
            // decisionButton and text are stored as GameObjects with no listeners added here.
            select.decisionButton = Make.Button(safeArea, "DecisionButton", "けってい").gameObject;
            select.text = Make.Text(safeArea, "Text", "キャラクターをえらんでね").gameObject;
            Make.Button(safeArea, "ReturnButton", "もどる", select.ReturnButtonOnClick);
        }

        public static void EquipSelect()
        {
            Make.Go("EquipSelect").AddComponent<Initialize_15_EquipSelect>();
            var safeArea = Make.Go("SafeArea", Make.Go("Canvas"));
            var select = safeArea.AddComponent<global::EquipSelect>();
            for (int n = 1; n <= 3; n++)
                Make.Button<int>(safeArea, "Equip" + n, "衣装" + n, select.OnClickNumButton, n);
        }
    }
}
