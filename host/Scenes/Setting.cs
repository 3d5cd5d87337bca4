// 14_Setting: sound switches, id and name, rename, support mails, links, the character list, back to the title.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the 14_Setting scene: a camera fitted to the portrait artwork, the Setting component
    /// with its on and off sprites, the user info texts and a menu of buttons wired straight to
    /// Setting's handlers. It also adds the support mail popup, the character list and a close
    /// button for the web view. Opening and closing the mail popup also disables and re-enables the
    /// menu, so the two listeners on each of those buttons must stay paired. The public helpers
    /// below build the camera, the background, the rounded-font text and the round sprite.
    /// </summary>
    public static class SettingScene
    {
        public static void Build()
        {
            MainCamera();
            Make.Go("Setting").AddComponent<Initialize_14_Setting>();

            var canvas = Make.Go("Canvas_UI");
            Background(canvas, "Background");
            // Setting.ReNameButtonOnClick は "Canvas_UI/SafeArea" に名前入力を出す
            var safeArea = Make.Go("SafeArea", canvas);
            var title = Make.Text(safeArea, "Title", "設定");
            var gradation = title.gameObject.AddComponent<GradationController>();
            gradation.colorTop = new Color(1f, 0.9f, 0.3f);
            gradation.colorBottom = new Color(1f, 0.5f, 0f);

            var setting = Make.Go("SettingPanel", safeArea).AddComponent<Setting>();
            Make.Set(setting, "onSprite", Make.Blank("bt_on"));
            Make.Set(setting, "offSprite", Make.Blank("bt_off"));

            var user = Make.Go("UserInfo", safeArea);
            Make.Set(setting, "userIDText", Tmp(user, "UserID"));
            Make.Set(setting, "userNameText", Tmp(user, "UserName"));

            // メールの窓が開いている間は下のボタンを押せない (Buttons.Disable / Enable)
            var menu = Make.Go("Menu", safeArea).AddComponent<Buttons>();
            // The four sound buttons are both wired and stored, so Setting also holds a reference
            // to each button's GameObject.
            Make.Set(setting, "BGMOnButton", Make.Button(menu.gameObject, "BGMOnButton", "BGM ON", setting.BGMOnButtonOnClick).gameObject);
            Make.Set(setting, "BGMOffButton", Make.Button(menu.gameObject, "BGMOffButton", "BGM OFF", setting.BGMOffButtonOnClick).gameObject);
            Make.Set(setting, "SEOnButton", Make.Button(menu.gameObject, "SEOnButton", "SE ON", setting.SEOnButtonOnClick).gameObject);
            Make.Set(setting, "SEOffButton", Make.Button(menu.gameObject, "SEOffButton", "SE OFF", setting.SEOffButtonOnClick).gameObject);
            Make.Button(menu.gameObject, "ReNameButton", "名前変更", setting.ReNameButtonOnClick);
            // This button gets two persistent listeners, in order: SupportPopUpEnable(true), then
            // menu.Disable. The close button below reverses both.
            var support = Make.Button<bool>(menu.gameObject, "SupportButton", "お問い合わせ", setting.SupportPopUpEnable, true);
            support.onClick.AddPersistentListener(menu.Disable);
            Make.Button(menu.gameObject, "LegalButton", "利用規約", setting.LegalButtonOnClick);
            Make.Button(menu.gameObject, "ReviewButton", "レビュー", setting.ReviewButtonOnClick);
            Make.Button(menu.gameObject, "PrivacyPolicyButton", "プライバシーポリシー", setting.PrivacyPolicyOnClick);
            Make.Button(menu.gameObject, "TradeLawButton", "特定商取引法に基づく表記", setting.TradeLawButton_OnClick);
            Make.Button(menu.gameObject, "CharacterListButton", "キャラクター一覧", setting.JoinCharacterListonClick);
            Make.Button(menu.gameObject, "ReturnTitleButton", "タイトルへ", setting.ReturnTitleOnClick);

            var mail = Make.Go("MailPopUp", safeArea);
            setting.MailPopUp = mail;
            Make.Button(mail, "FailureButton", "不具合", setting.SupportFaliureButtonOnClick);
            Make.Button(mail, "RequestButton", "要望", setting.SupportRequestButtonOnClick);
            Make.Button(mail, "EtcButton", "その他", setting.SupportEtcButtonOnClick);
            var mailClose = Make.Button<bool>(mail, "CloseButton", "とじる", setting.SupportPopUpEnable, false);
            // Without this Enable, the menu would stay disabled after the popup closes.
            mailClose.onClick.AddPersistentListener(menu.Enable);

            // Setting.Start が全パスで探すので最初は表示しておく (Start が閉じる)
            var list = Make.Go("CharacterList", safeArea);
            Make.Set(setting, "characterList", list);
            var content = Make.Go("Content", Make.Go("Viewport", Make.Go("Scroll View", list)));
            Make.Tmp(content, "Text");
            list.AddComponent<CharacterList>();
            // 丸い「×」ボタン: 絵の透明なところは押せない
            var close = Make.Button(list, "CloseButton", null, setting.CloseCharacterListonClick);
            // The sprite and the 64x64 size match, so the circle drawn by Round fills the button
            // exactly.
            close.GetComponent<Image>().sprite = Round("bt_close", 64);
            close.GetComponent<RectTransform>().sizeDelta = new Vector2(64, 64);
            close.gameObject.AddComponent<RaycastMask>();

            // Web ビューを閉じるボタン (Setting が自分で配線して隠す)
            Make.Set(setting, "CloseButton", Make.Button(safeArea, "WebViewCloseButton", "とじる"));
        }

        // 1080x1920 の絵に合わせてカメラの表示幅を決める
        public static Camera MainCamera()
        {
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            var camera = go.AddComponent<Camera>();
            go.AddComponent<SetAspect>();
            return camera;
        }

        // 縦画面の背景: 画面の高さに合わせて拡大する
        public static GameObject Background(GameObject parent, string name)
        {
            var bg = Make.Image(parent, name).gameObject;
            // The size is fixed to the 1080x1920 artwork, and the scaler with isPortrait set works
            // from there.
            bg.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
            Make.Set(bg.AddComponent<BackGroundScaler>(), "isPortrait", true);
            return bg;
        }

        // 丸ゴシックのフォントに差し替える TMP テキスト
        public static TMPro.TextMeshProUGUI Tmp(GameObject parent, string name)
        {
            var text = Make.Tmp(parent, name);
            // SetTextMeshPro is only added as a component here; the text itself is created
            // unchanged.
            text.gameObject.AddComponent<SetTextMeshPro>();
            return text;
        }

        // 円の中だけ不透明な絵
        static Sprite Round(string name, int size)
        {
            // Works pixel by pixel. A pixel is white when its centre (x + 0.5, y + 0.5) lies
            // within radius size/2 of the middle, and fully transparent otherwise. With size 64
            // and r = 32, pixel (0,0) gives 31.5² + 31.5² = 1984.5 > 1024, so it is clear, while
            // pixel (31,31) gives 0.5, so it is white.
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            float r = size / 2f;
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    texture.SetPixel(x, y, (x + 0.5f - r) * (x + 0.5f - r) + (y + 0.5f - r) * (y + 0.5f - r) <= r * r ? Color.white : Color.clear);
            // Apply uploads the SetPixel changes; without it the sprite would use the texture
            // without them.
            texture.Apply();
            var sprite = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
