// 06_Home: what Initialize_06_Home uses (my character's picture, name and prefecture, the TV), the counters, clock and
// ticket panel, the login bonus and video present roulettes with their ad buttons, share and the secret button.
using UnityEngine;
using UnityEngine.Events;

namespace Host
{
    public static class HomeScene
    {
        public static void Build()
        {
            var safeArea = Make.Go("SafeArea", Make.Go("Canvas"));
            var init = Make.Go("Home").AddComponent<Initialize_06_Home>();
            var character = Make.Go("Character", safeArea);
            Make.Set(init, "characterImage", Make.Image(character, "CharacterImage"));
            Make.Set(init, "characterName", Make.Text(character, "CharacterName"));
            Make.Set(init, "characterInfoText", Make.Text(character, "CharacterInfo"));

            var tv = Make.Go("TV", safeArea);
            var screen = Make.Button(tv, "TVscreen", "");
            Make.Set(tv.AddComponent<TVController>(), "TVscreen", screen.gameObject);
            Make.Set(init, "TV", tv);
            Counters(safeArea);
            Rewards(safeArea);

            // 設定画面へ (MenuButton)
            Make.Button<MenuButton>(safeArea, "MenuButton", "設定", m => m.OnClickMenuButton);

            // 下のナビ (最初のホームで作られ、自分で DontDestroyOnLoad する。二つ目は SingletonMonoBehaviour が消す)
            var nav = Make.Add<SceneButtonCanvas>();
            Make.Set(nav, "homeButton", Make.Button(nav.gameObject, "HomeButton", "ホーム"));
            Make.Set(nav, "avaterButton", Make.Button(nav.gameObject, "AvatarButton", "きせかえ"));
            var battleButton = Make.Button(nav.gameObject, "BattleButton", "バトル");
            Make.Image(battleButton.gameObject, "icon");
            Make.Text(battleButton.gameObject, "RankText", "ランクバトル", false);
            Make.Set(nav, "battleButton", battleButton);
            Make.Set(nav, "rankingButton", Make.Button(nav.gameObject, "RankingButton", "ランキング"));
            Make.Set(nav, "pictureBookButton", Make.Button(nav.gameObject, "PictureBookButton", "ずかん"));
        }

        // 所持金・スター・時計・チケット・シェア・隠しボタン
        static void Counters(GameObject safeArea)
        {
            Make.Counters(safeArea);

            var clock = Make.Go("Clock", safeArea);
            Make.Image(clock, "hour", Make.Blank("clock_hour"));
            Make.Image(clock, "minite", Make.Blank("clock_minite"));
            clock.AddComponent<Clock>();

            // パネル自身の表示でトグルするので、ボタンはパネルの外に置く
            var ticketPanel = Make.Go("TicketPanel", safeArea, false);
            var ticket = ticketPanel.AddComponent<Ticket>();
            ticket.text = Make.Text(ticketPanel, "Text");
            Make.Button(safeArea, "TicketButton", "チケット", ticket.SetTicketVolume);

            Make.Button<ShareButton>(safeArea, "ShareButton", "シェア", b => b.ShareButtonOnClick);

            // DontDestroy の最初の子 (デバッグパネル) を開く
            Make.Button<SecretButton>(safeArea, "SecretButton", null, b => b.SecretButtonOnClick);
        }

        // ログインボーナスと動画プレゼントのルーレット (MaioManager / UnityAdsManager が名前で探す)
        static void Rewards(GameObject safeArea)
        {
            var node = Make.Prefab(() =>
            {
                var root = Make.Go("RewardNode");
                Make.Image(root, "SelectImage", Make.Blank("list_reward_select")).enabled = false;
                Make.Image(root, "ItemImage");
                Make.Tmp(root, "Text (TMP)");
                return root;
            });

            var login = Make.Add<LoginBonusSystem>();
            var panel = Roulette(safeArea, "LoginBonusPanel", login, node, login.OnClickTouchButton);
            Make.Set(login, "okButton", Make.Button(panel, "OKButton", "OK", login.ConfirmLoginBonusItem, false).gameObject);
            Make.Set(login, "adButton", Make.Button(panel, "AdButton", "動画を見て2倍", login.DoubleLoginBonusItem, false).gameObject);
            Make.Set(login, "loginBonusButton", Make.Button(safeArea, "LoginBonusButton", "ログインボーナス", login.StartRoulette, false).gameObject);

            var present = Make.Add<RewardsSystem>();
            panel = Roulette(safeArea, "RewardsPanel", present, node, present.OnClickTouchButton);
            var ok = Make.Button<bool>(panel, "OKButton", "OK", present.PanelEnable, false);
            ok.gameObject.SetActive(false);
            Make.Set(present, "okButton", ok.gameObject);

            // 広告が見られてログインボーナス受け取り済みのときだけボタンを出す
            var maio = Make.Add<AdButton_Maio>(safeArea);
            Make.Set(maio, "adButton", Make.Button(maio.gameObject, "AdButton", "動画でプレゼント", maio.OnClickAdButton, false).gameObject);
            var ads = Make.Add<AdButton_UnityAds>(safeArea);
            Make.Set(ads, "adButton", Make.Button(ads.gameObject, "AdButton", "動画でプレゼント", ads.OnClickAdButton, false).gameObject);
        }

        // 全面のタッチボタン、ノードの並び、案内テキスト
        static GameObject Roulette(GameObject safeArea, string name, MonoBehaviour system, GameObject node, UnityAction touch)
        {
            var panel = Make.Go(name, safeArea, false);
            Make.Button(panel, "TouchButton", null, touch);
            Make.Set(system, "panel", panel);
            Make.Set(system, "nodeParent", Make.Go("Nodes", panel));
            Make.Set(system, "nodePrefab", node);
            Make.Set(system, "panelText", Make.Tmp(panel, "PanelText"));
            return panel;
        }
    }
}
