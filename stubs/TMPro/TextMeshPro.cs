// Stand-in for TextMesh Pro (TMPro): UI text that holds its string, color and font asset.
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : Object
    {
        // Resources.Load(path, typeof(TMP_FontAsset)) finds "<path>.asset" under Assets/Resources.
#pragma warning disable CA2255 // registers the loader before any Resources.Load
        [ModuleInitializer]
        internal static void RegisterLoader() =>
            Resources.Loaders[typeof(TMP_FontAsset)] = path =>
                File.Exists(path + ".asset") ? new TMP_FontAsset { name = Path.GetFileName(path) } : null;
    }

    public class TMP_Text : Graphic
    {
        public string text = "";
        public TMP_FontAsset font;

        // Nothing is drawn, so there is no glyph data or mesh to refresh.
        public void UpdateFontAsset() { }
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
