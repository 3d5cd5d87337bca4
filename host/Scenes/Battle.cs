// 07_Battle: GameManager and its references, the CPU fighter, matching and battle UI, the result production and the
// rank-battle message boxes; Fighter() gives a fighter (the CPU and the shared player) its hit boxes, controllers and effects.
using Anima2D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class BattleScene
    {
        static readonly string[] sides = { "HUM", "CPU" };

        public static void Build()
        {
            HitStandIn.Install();
            Make.Add<Initialize_07_Battle>();
            var gm = Make.Add<GameManager>();
            void Set(string field, object value) => Make.Set(gm, field, value);

            var places = Make.Go("Positions");
            Set("humTransform", Place(places, "HUMPos", -1.6f, -2f));
            Set("cpuTransform", Place(places, "CPUPos", 1.6f, -2f));
            Set("losePos_front", Place(places, "LosePos_front", 0f, -4f));
            Set("HUMLosePos_back", Place(places, "HUMLosePos_back", -3f, 0f));
            Set("CPULosePos_back", Place(places, "CPULosePos_back", 3f, 0f));
            Set("HUMMatchingPos", Place(places, "HUMMatchingPos", -2.5f, -2f));
            Set("CPUMatchingPos", Place(places, "CPUMatchingPos", 2.5f, -2f));

            // CPU: 相手の装備を着せるメッシュ (EquipManager のタグごとに一つ)
            var cpu = Make.Go("CPU");
            cpu.AddComponent<Animator>();
            var mesh = Make.Go("mesh", cpu);
            foreach (var tag in ManagerScene.parts)
            {
                var part = Make.Add<SpriteMeshInstance>(mesh, tag);
                part.gameObject.tag = tag;
                part.sharedMaterial = new Material { name = tag };
            }
            Fighter(cpu.AddComponent<CPU>(), Animators.Basic(), Animators.Battle());
            Set("cpuMesh", mesh);

            var back = Make.Go("BackGround");
            Set("background", Make.Image(back, "Background"));
            Set("backObj1", Make.Image(back, "BackObj1"));
            Set("backObj2", Make.Image(back, "BackObj2"));
            Set("battleBackGround", Make.Go("BattleBackGround", back, false));
            Set("backItem", Make.Go("BackItem", back, false));

            var canvas = Make.Go("Canvas_UI");
            Set("UICanvas", canvas.AddComponent<Canvas>());
            var safe = Make.Go("SafeArea", canvas);
            var log = Make.Add<LogDisplay>(safe);
            Set("logDisp", log);
            log.Name = new TextMeshProUGUI[2];
            log.Prefecture = new TextMeshProUGUI[2];
            log.CharaName = new TextMeshProUGUI[2];
            log.Rank = new TextMeshProUGUI[2];
            log.Win = Make.Text(log.gameObject, "Win", "WIN", false).gameObject;
            log.Lose = Make.Text(log.gameObject, "Lose", "LOSE", false).gameObject;
            log.Draw = Make.Text(log.gameObject, "Draw", "DRAW", false).gameObject;

            // マッチング: 両者のパネルが左右から入ってくる
            var matching = Make.Go("MatchingUI", safe);
            var slide = matching.AddComponent<MatchingUIAnim>();
            Set("matchingUI", matching);

            // バトル: ラウンドの星、タイマー、両者の表示、吹き出し、ボタン
            var battleUI = Make.Go("BattleUI", safe);
            Set("battleUI", battleUI);
            var star = new RuntimeAnimatorController("RoundStar").AddState("Empty", 1f, loop: true)
                .AddState("Got", 1f, loop: true).AddTrigger("Empty", "GetRound", "Got");
            var timer = Make.Add<Timer>(battleUI);
            Make.Set(timer, "timeText", Make.Text(timer.gameObject, "TimeText", "30"));
            Set("timer", timer);
            var nameTexts = new TextMeshProUGUI[2];
            var yells = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                var s = sides[i];
                var panel = Make.Go(s + "Info", matching);
                Make.Set(slide, s + "UI", panel.transform);
                Set(s + "MatchingCharacterImg", Make.Image(panel, "CharacterImage"));
                log.CharaName[i] = Make.Tmp(panel, "CharacterName");
                log.Name[i] = Make.Tmp(panel, "UserName");
                log.Prefecture[i] = Make.Tmp(panel, "Prefecture");
                log.Rank[i] = Make.Tmp(panel, "Rank");

                var stars = Make.Go(i == 0 ? "RoundStarPlayer" : "RoundStarCPU", battleUI);
                for (int k = 1; k <= 2; k++)
                    Make.Image(stars, "star" + k).gameObject.AddComponent<Animator>().runtimeAnimatorController = star;

                var status = Make.Go(s + "Status", battleUI);
                var image = Make.Image(status, "CharacterImage");
                Set(s + "BattleCharacterImg", image);
                nameTexts[i] = Make.Tmp(image.gameObject, "CharacterName");
                Set(s + "BattlePrefectureName", Make.Text(status, "PrefectureName"));
                Set(s + "Name", Make.Text(status, "UserName"));
                Set(s + "Rank", Make.Text(status, "Rank"));
                yells[i] = Make.Image(status, "Yell", null, false).gameObject;
                Make.Tmp(yells[i], "Text");
            }
            Set("characterImageNameText", nameTexts);
            Set("yellObj", yells);
            var attack = Make.Button(battleUI, "AttackButton", "つっぱり");
            var avoid = Make.Button(battleUI, "AvoidanceButton", "かわす");
            Set("AttackButton", attack);
            Set("AvoidanceButton", avoid);

            Set("roundNotation", Banner(safe, "RoundNotation", ""));
            Set("fightText", Banner(safe, "FightText", "はっけよい"));

            // 決着後: 勝者の紹介とモード別の結果パネル
            var tips = Make.Go("Result", safe, false);
            var intro = Make.Go("CharacterIntroduction", tips);
            // ResultProduction は原点から元の位置へ戻す: 原点に置くと出てこない
            intro.transform.localPosition = new Vector3(0f, 300f, 0f);
            Set("animObject", intro.transform);
            Set("tips_img", Make.Image(intro, "CharacterImage").gameObject);
            log.WinCharacterName = Make.Text(intro, "WinCharacterName");
            var balloon = Make.Image(intro, "Balloon");
            Set("balloon", balloon);
            log.WinMessage = Make.Text(balloon.gameObject, "WinMessage");
            var change = Make.Button(tips, "ChangeButton", null, gm.ChangeButtonOnClick, false);
            Set("changeButtonText", Make.Tmp(change.gameObject, "Text", "相手情報"));
            var home = Make.Button(tips, "HomeButton", "ホームへ", active: false);
            var production = tips.AddComponent<ResultProduction>();
            foreach (var name in new[] { "Panel_Ranking", "Panel_NoRanking" })
            {
                var p = Make.Go(name, tips, false);
                var r = p.AddComponent<ResultPanel>();
                Make.Set(r, "ResultText", Make.Text(p, "ResultText"));
                Make.Set(r, "KOsText", Make.Text(p, "KOs"));
                Make.Set(r, "BasicNumText", Make.Text(p, "Basic"));
                Make.Set(r, "TimeBonusNumText", Make.Text(p, "TimeBonus"));
                Make.Set(r, "RankBonusNumText", Make.Text(p, "RankBonus"));
                Make.Set(r, "MoneyText", Make.Text(p, "Money"));
                Make.Set(r, "TicketImage", Make.Image(p, "TicketImage"));
                Make.Set(r, "TicketText", Make.Text(p, "Ticket"));
                Make.Set(r, "homeButton", home.gameObject);
                Make.Set(r, "changeButton", change.gameObject);
                Make.Set(r, "attackButton", attack.gameObject);
                Make.Set(r, "avoidanceButton", avoid.gameObject);
                Make.Set(production, name, p);
            }
            Set("tips", tips);

            // ランクバトルで負けたとき: 継続チケットで続けるか、あきらめるか
            var cont = ExamBox(safe, "ContinueMessageBox", "継続チケットを使って\nもう一度戦いますか？");
            Make.Button(cont, "YesButton", "つかう", gm.Continue);
            Make.Button(cont, "NoButton", "あきらめる", gm.GiveUp);
            Set("continueMessageBox", cont.transform.parent.gameObject);
            var lose = ExamBox(safe, "LoseMessageBox", "");
            Make.Button(lose, "YesButton", "OK");
            Set("loseMessageBox", lose.transform.parent.gameObject);
        }

        // 戦う者: ヒットボックス・ハートボックス、立ち・戦闘・負けのコントローラー、エフェクト
        public static void Fighter(Player fighter, RuntimeAnimatorController standing, RuntimeAnimatorController battle)
        {
            fighter.StandingAnimCtrl = standing;
            fighter.BattleAnimCtrl = battle;
            Make.Set(fighter, "LoseAnimCtrl_Back", new RuntimeAnimatorController("LoseBack").AddState("LoseBack", 1f, loop: true));
            Make.Set(fighter, "LoseAnimCtrl_Front", new RuntimeAnimatorController("LoseFront").AddState("LoseFront", 1f, loop: true));
            Make.Set(fighter, "damageEffectPrefab", Make.Prefab(() => Make.Go("DamageEffect")));
            Make.Set(fighter, "loseEffectPrefab", Make.Prefab(() => Make.Go("LoseEffect")));
            var hit = Make.Go("HitBox", fighter.gameObject);
            hit.AddComponent<Collider2D>().isTrigger = true;
            hit.AddComponent<HitBox>().parent = fighter.gameObject;
            var hurt = Make.Go("HurtBox", fighter.gameObject);
            hurt.AddComponent<Collider2D>().isTrigger = true;
            hurt.AddComponent<HurtBox>().parent = fighter.gameObject;
            // 足元寄りの重心 (CenterOfMass が有効になるたびに Rigidbody2D へ入れる)
            fighter.gameObject.AddComponent<Rigidbody2D>();
            var com = Make.Go("CenterOfMass", fighter.gameObject).transform;
            com.localPosition = new Vector3(0f, -0.5f, 0f);
            fighter.gameObject.AddComponent<CenterOfMass>().com = com;
        }

        static Transform Place(GameObject parent, string name, float x, float y)
        {
            var t = Make.Go(name, parent).transform;
            t.position = new Vector3(x, y, 0f);
            return t;
        }

        // 横から入って出ていく帯
        static GameObject Banner(GameObject parent, string name, string text)
        {
            var go = Make.Go(name, parent, false);
            go.AddComponent<TextMeshProUGUI>().text = text;
            Make.Set(go.AddComponent<RoundAnimation>(), "secondEndPosX", -1500f);
            return go;
        }

        // 箱の "Message" (Text, Num とボタンを持つ) を返す
        static GameObject ExamBox(GameObject parent, string name, string text)
        {
            var box = Make.Go(name, parent, false);
            var message = Make.Go("Message", box);
            Make.Tmp(message, "Text", text);
            Make.Tmp(message, "Num");
            return message;
        }
    }
}
