// 00_Manager: the managers, the shared player and the canvases that stay across every scene.
using Anima2D;
using UnityEngine;
using UnityEngine.Events;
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

            var fade = Make.Add<SceneFadeManager>(root);
            var fadeImage = Make.Image(fade.gameObject, "FadeImage");
            fadeImage.color = new Color(0, 0, 0, 0);
            Make.Set(fade, "fadeImage", fadeImage);
            Make.Set(Make.Add<DBAccessManager>(root), "serverUrl", serverUrl);
            Make.Add<AudioManager>(root);
            Make.Add<Database>(root);
            var equip = Make.Add<EquipManager>(root);
            equip.Basic = basic;
            equip.Battle = battle;
            var users = Make.Add<UserDataManager>(root);
            Make.Set(users, "inputPrefab", Prefabs.NameInput);
            Make.Set(users, "messageBoxPrefab", Prefabs.MessageBox);
            Make.Add<MaioManager>(root);
            Make.Add<UnityAdsManager>(root);
            Make.Add<AutoyaManager>(root);

            var player = Player(root);
            BattleScene.Fighter(player.GetComponent<HUM>(), basic, battle);
            var init = Make.Add<Initialize_00_Manager>(root);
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
            Make.Button<ChagesButton>(safeArea, "ChagesButton", "コイン購入", b => b.OnClickChagesButton);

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
            // ボタンの OnClick に当てはめるデバッグ部品
            var jewel = panel.AddComponent<DebugGetJewel>();
            var rank = panel.AddComponent<ChangeRank>();
            foreach (var (name, label, click) in new (string, string, UnityAction)[]
            {
                ("ClearSaveData", "セーブデータ消去", log.ClearSaveData), ("Title", "タイトル", log.ReturnToTitle), ("Home", "ホーム", log.ReturnToHome),
                ("AreaSelect", "エリア選択", log.LoadAreaSelectScene), ("Money", "コイン+10000", log.GetMoney), ("Star", "スター+100", log.GetStar),
                ("Ticket", "チケット+1", log.GetTicket), ("RankUp", "ランクアップ", log.DebugRankUp), ("RankDown", "ランクダウン", log.DebugRankDown),
                ("Invincible", "無敵モード", log.OnClickInvincibleMode), ("LoginBonus", "ログインボーナス再取得", log.RedoLoginBonusOnClick),
                ("GetAll", "全キャラ取得", log.GetAllButtonOnClick), ("Close", "とじる", log.DebugButtonOnClick), ("Jewel", "コイン+1000", jewel.GetMoney),
                ("ChangeRankUp", "ランク+1", rank.DebugRankUp), ("ChangeRankDown", "ランク-1", rank.DebugRankDown),
            })
                Make.Button(panel, name, label, click);
        }
    }
}
