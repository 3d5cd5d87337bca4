// 06_Home: what Initialize_06_Home uses (my character's picture, name and prefecture, the TV).
using UnityEngine;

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

            // 下のナビ (最初のホームで作られ、自分で DontDestroyOnLoad する。二つ目は SingletonMonoBehaviour が消す)
            var nav = Make.Go("SceneButtonCanvas").AddComponent<SceneButtonCanvas>();
            Make.Set(nav, "homeButton", Make.Button(nav.gameObject, "HomeButton", "ホーム"));
            Make.Set(nav, "avaterButton", Make.Button(nav.gameObject, "AvatarButton", "きせかえ"));
            var battleButton = Make.Button(nav.gameObject, "BattleButton", "バトル");
            Make.Image(battleButton.gameObject, "icon");
            Make.Text(battleButton.gameObject, "RankText", "ランクバトル", false);
            Make.Set(nav, "battleButton", battleButton);
            Make.Set(nav, "rankingButton", Make.Button(nav.gameObject, "RankingButton", "ランキング"));
            Make.Set(nav, "pictureBookButton", Make.Button(nav.gameObject, "PictureBookButton", "ずかん"));
        }
    }
}
