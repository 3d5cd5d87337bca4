// 00_Manager: the managers, the shared player and the canvases that stay across every scene.
using Anima2D;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class ManagerScene
    {
        // EquipManager のタグ: 部位ごとに子が一つ
        internal static readonly string[] parts =
        {
            EquipManager.tag_tops_body, EquipManager.tag_tops_L, EquipManager.tag_tops_R, EquipManager.tag_tops_body_opt,
            EquipManager.tag_hair_acc, EquipManager.tag_hair_acc_opt, EquipManager.tag_face_acc, EquipManager.tag_eye,
            EquipManager.tag_mouth, EquipManager.tag_bottoms_skirt, EquipManager.tag_bottoms_L, EquipManager.tag_bottoms_R,
            EquipManager.tag_shoes_L, EquipManager.tag_shoes_R, EquipManager.tag_socks_L, EquipManager.tag_socks_R,
            EquipManager.tag_skin, EquipManager.tag_hair_front, EquipManager.tag_hair_front_opt,
            EquipManager.tag_hair_back_01, EquipManager.tag_hair_back_02, EquipManager.tag_hair_back_opt,
        };

        public static void Build(string serverUrl)
        {
            var basic = Animators.Basic();
            var battle = Animators.Battle();

            // 最初の子はデバッグパネル (DebugLog, SecretButton が GetChild(0) で開閉する)
            var root = Make.Kept("DontDestroy");
            DebugPanel(root);

            var fade = Make.Go("SceneFadeManager", root).AddComponent<SceneFadeManager>();
            var fadeImage = Make.Image(fade.gameObject, "FadeImage");
            fadeImage.color = new Color(0, 0, 0, 0);
            Make.Set(fade, "fadeImage", fadeImage);
            Make.Go("DBAccessManager", root).AddComponent<DBAccessManager>().ServerUrl = serverUrl;
            Make.Go("AudioManager", root).AddComponent<AudioManager>();
            Make.Go("Database", root).AddComponent<Database>();
            var equip = Make.Go("EquipManager", root).AddComponent<EquipManager>();
            equip.Basic = basic;
            equip.Battle = battle;
            var users = Make.Go("UserDataManager", root).AddComponent<UserDataManager>();
            Make.Set(users, "inputPrefab", Prefabs.NameInput);
            Make.Set(users, "messageBoxPrefab", Prefabs.MessageBox);
            Make.Go("MaioManager", root).AddComponent<MaioManager>();
            Make.Go("UnityAdsManager", root).AddComponent<UnityAdsManager>();
            Make.Go("AutoyaManager", root).AddComponent<AutoyaManager>();

            var player = Player(root);
            BattleScene.Fighter(player.GetComponent<HUM>(), basic, battle);
            var init = Make.Go("Initialize_00_Manager", root).AddComponent<Initialize_00_Manager>();
            init.playerObject = player;
            init.basicAnimCtrl = basic;
            init.battleAnimCtrl = battle;

            // プレイヤー情報 (ホームで表示)。ChangeRank が探す "PlayerCanvas/SafeArea/Status" はその中身:
            // Canvas_PlayerInfo の panel が PlayerCanvas、PlayerCanvasController の panel が SafeArea (表示のまま)
            var info = Make.Kept("Canvas_PlayerInfo").AddComponent<PlayerInfoCanvas>();
            var playerCanvas = Make.Go("PlayerCanvas", info.gameObject, false).AddComponent<PlayerCanvasController>();
            var safeArea = Make.Go("SafeArea", playerCanvas.gameObject);
            Make.Set(info, "panel", playerCanvas.gameObject);
            Make.Set(playerCanvas, "panel", safeArea);
            Make.Set(info, "playerStatus", Status(safeArea));
            // 課金画面へ (ChagesButton: きせかえ中なら衣装を確かめてから)
            var charges = Make.Button(safeArea, "ChagesButton", "コイン購入");
            charges.onClick.AddPersistentListener(charges.gameObject.AddComponent<ChagesButton>().OnClickChagesButton);

            Make.Button(Make.Kept("ReturnButtonCanvas"), "ReturnButton", "もどる").gameObject.AddComponent<ReturnButton>();
        }

        static GameObject Player(GameObject parent)
        {
            var player = Make.Go("Player", parent);
            player.AddComponent<Animator>();
            player.AddComponent<HUM>();
            var mesh = Make.Go("mesh", player);
            foreach (var tag in parts)
            {
                var part = Make.Add<SpriteMeshInstance>(mesh, tag);
                part.gameObject.tag = tag;
                part.sharedMaterial = new Material { name = tag };
            }
            return player;
        }

        // PlayerStatusManager が探す子: PlayerName/NameText, LevelFrame/Level, PrefectureName
        static PlayerStatusManager Status(GameObject parent)
        {
            var status = Make.Go("Status", parent);
            Make.Text(Make.Go("PlayerName", status), "NameText");
            Make.Text(Make.Go("LevelFrame", status), "Level");
            Make.Text(status, "PrefectureName");
            return status.AddComponent<PlayerStatusManager>();
        }

        static void DebugPanel(GameObject root)
        {
            var panel = Make.Go("DebugPanel", root);
            var log = panel.AddComponent<DebugLog>();
            Make.Button(panel, "ClearSaveData", "セーブデータ消去", log.ClearSaveData);
            Make.Button(panel, "Title", "タイトル", log.ReturnToTitle);
            Make.Button(panel, "Home", "ホーム", log.ReturnToHome);
            Make.Button(panel, "AreaSelect", "エリア選択", log.LoadAreaSelectScene);
            Make.Button(panel, "Money", "コイン+10000", log.GetMoney);
            Make.Button(panel, "Star", "スター+100", log.GetStar);
            Make.Button(panel, "Ticket", "チケット+1", log.GetTicket);
            Make.Button(panel, "RankUp", "ランクアップ", log.DebugRankUp);
            Make.Button(panel, "RankDown", "ランクダウン", log.DebugRankDown);
            Make.Button(panel, "Invincible", "無敵モード", log.OnClickInvincibleMode);
            Make.Button(panel, "LoginBonus", "ログインボーナス再取得", log.RedoLoginBonusOnClick);
            Make.Button(panel, "GetAll", "全キャラ取得", log.GetAllButtonOnClick);
            Make.Button(panel, "Close", "とじる", log.DebugButtonOnClick);
            // ボタンの OnClick に当てはめるデバッグ部品
            Make.Button(panel, "Jewel", "コイン+1000", panel.AddComponent<DebugGetJewel>().GetMoney);
            var rank = panel.AddComponent<ChangeRank>();
            Make.Button(panel, "ChangeRankUp", "ランク+1", rank.DebugRankUp);
            Make.Button(panel, "ChangeRankDown", "ランク-1", rank.DebugRankDown);
        }
    }
}
