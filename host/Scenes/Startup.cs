// 01_Splash, 02_DataCheck and 03_Title.
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the first three scenes. The splash holds only its initializer, and the data check
    /// hands its percent text to Initialize_02_DataCheck by field name. The title wires the touch
    /// button to TouchScreen, gives DotweenAnimation its rainbow and mountain images, and passes
    /// the version text to Initialize_03_Title.
    /// </summary>
    public static class StartupScenes
    {
        public static void Splash()
        {
            Make.Go("Splash").AddComponent<Initialize_01_Splash>();
        }

        public static void DataCheck()
        {
            var canvas = Make.Go("Canvas");
            // The percent text starts empty.
            var percent = Make.Text(canvas, "PercentText", "", false);
            Make.Set(Make.Go("DataCheck").AddComponent<Initialize_02_DataCheck>(), "percent", percent);
        }

        public static void Title()
        {
            // TouchScreen は "Canvas_Title/SafeArea" に名前入力を出す
            var safeArea = Make.Go("SafeArea", Make.Go("Canvas_Title"));
            var touch = Make.Add<TouchScreen>();
            Make.Button(safeArea, "TouchButton", "タッチしてね", touch.Screen_OnTouch);
            // 虹と山が順に起き上がる (DotweenAnimation)
            var rise = safeArea.AddComponent<DotweenAnimation>();
            Make.Set(rise, "Rainbow", Make.Image(safeArea, "Rainbow").rectTransform);
            Make.Set(rise, "Mountains", Make.Image(safeArea, "Mountains").rectTransform);
            var version = Make.Text(safeArea, "VersionText");
            Make.Set(Make.Go("Title").AddComponent<Initialize_03_Title>(), "versionText", version);
        }
    }
}
