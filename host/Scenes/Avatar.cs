// 08_Avatar: the dress-up screen (Initialize_08_Avatar, EquipTest, SelectType, TypeButtonController, MenuObjects, ColorButton, GoToScene).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class AvatarScene
    {
        // EquipTest のボタン (SelectType.TypeNames の順)
        static readonly string[] fields =
        {
            "TopsButton", "FaceAccButton", "HairAccButton", "FrontHairButton", "BackHairButton", "EyeButton",
            "MouthButton", "BottomsButton", "ShoesButton", "SocksButton", "HairColorButton", "SkinColorButton",
        };
        static readonly string[] typeNames =
        {
            "トップス", "かおアクセ", "かみアクセ", "まえがみ", "うしろがみ", "め", "くち", "ボトムス", "くつ", "くつした", "かみのいろ", "はだのいろ",
        };
        static readonly HueParam[] hairColors = { new HueParam(0f), new HueParam(0.1f), new HueParam(0.3f), new HueParam(0.6f), new HueParam(0.8f, 0.5f) };
        static readonly Color[] skinColors = { new Color(1f, 1f, 1f), new Color(1f, 0.9f, 0.8f), new Color(0.9f, 0.75f, 0.6f), new Color(0.7f, 0.5f, 0.35f) };

        public static void Build()
        {
            var init = Make.Go("Avatar").AddComponent<Initialize_08_Avatar>();
            Make.Set(init, "pos", new Vector3(0, -1.5f, 0));
            Make.Set(init, "scale", new Vector3(0.8f, 0.8f, 1));

            var safeArea = Make.Go("SafeArea", Make.Go("Canvas"));
            var equip = safeArea.AddComponent<EquipTest>();
            Make.Set(equip, "onSprite", Make.Blank("bt_type_on"));
            Make.Set(equip, "offSprite", Make.Blank("bt_type_off"));

            // 持っているアイテムのアイコン一覧 (ノードは EquipTest が複製して並べる)
            var scroll = Make.Go("MenuScrollView", safeArea);
            scroll.AddComponent<ScrollRect>();
            Make.Set(equip, "nodeParent", Make.Go("Content", Make.Go("Viewport", scroll)));
            Make.Set(equip, "nodePrefab", Make.Prefab(() =>
            {
                var node = Make.Button(null, "EquipNode", null).gameObject;
                Make.Image(node, "icon");
                return node;
            }));

            // 髪色・肌色のパレット (MenuObjects の子: 0 髪色, 1 肌色)
            var menu = Make.Add<MenuObjects>(safeArea);
            var hair = Make.Go("HairColor", menu.gameObject, false);
            for (int i = 0; i < hairColors.Length; i++)
            {
                var color = Make.Go("Color" + i, hair).AddComponent<ColorButton>();
                Make.Set(color, "m_param", hairColors[i]);
                Make.Button(color.gameObject, "Button", null, color.ChangeHairColor);
            }
            var skin = Make.Go("SkinColor", menu.gameObject, false);
            for (int i = 0; i < skinColors.Length; i++)
                Make.Button<ColorButton>(skin, "Color" + i, null, c => c.ChangeSkinColor).GetComponent<Image>().color = skinColors[i];

            // 部位を選ぶボタン (開く・閉じる)
            var type = safeArea.AddComponent<SelectType>();
            type.Text_Type = Make.Text(safeArea, "TypeText", typeNames[0]);
            type.TypeNames = typeNames;
            var typeButtons = Make.Go("TypeButtons", safeArea, false);
            var typeController = safeArea.AddComponent<TypeButtonController>();
            Make.Set(typeController, "typeButtons", typeButtons);
            Make.Button(safeArea, "TypeButton", "ぶいをえらぶ", typeController.EnableTypeButtons);
            for (int i = 0; i < fields.Length; i++)
            {
                var button = Make.Button<int>(typeButtons, fields[i].Replace("Button", ""), typeNames[i], type.PushTypeButton, i);
                if (i < 10) button.onClick.AddPersistentListener(menu.OnCategoryButton);
                else button.onClick.AddPersistentListener(menu.MenuButtonOnclick, i - 10);
                Make.Set(equip, fields[i], button);
            }
            Make.Button(typeButtons, "CloseButton", "とじる", typeController.DisableTypeButtons);

            Make.Button(safeArea, "ShopButton", "ショップ", safeArea.AddComponent<GoToScene>().GoToShopScene);
        }
    }
}
