// Plays the Unity player's part for one run of the game: registers the scenes and prefabs, starts from 01_Splash,
// runs simulated frames and carries out the typed commands (the console and the tests drive it the same way).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Stands in for the Unity player for one run. The constructor prepares the data folders,
    /// starts a local game server if no URL is given, resets the stub player, registers every scene
    /// builder and starts at 01_Splash. Run parses one command, acts on the active scene graph,
    /// then advances simulated time and returns new log output. Screen and Find share the same
    /// depth-first walk and the PathOf format, so a path copied from the screen printout works for
    /// click and type. Log entries arrive through Debug.Logged and are read out once each through
    /// the printed cursor.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public const string FirstScene = "01_Splash";
        // コマンドのあとに進める時間 (秒)
        public const float Settle = 0.5f;

        readonly List<string> log = new List<string>();
        int printed;

        /// <summary>
        /// Null when a serverUrl was passed to the constructor, in which case Dispose stops
        /// nothing.
        /// </summary>
        public GameServer.Server Server { get; }
        public string DataDir { get; }
        public IReadOnlyList<string> Log => log;
        public bool Quit { get; private set; }

        // dataDir: PlayerPrefs and the asset cache (player/), the server's file (server/) unless serverUrl is given
        public Session(string dataDir, string serverUrl = null, string appVersion = null)
        {
            DataDir = Path.GetFullPath(dataDir);
            if (serverUrl == null)
            {
                // Only a server started here belongs to the session and is stopped in Dispose.
                Server = GameServer.Server.Start(Path.Combine(DataDir, "server"));
                serverUrl = Server.Url;
            }
            // Reset comes before the paths are set and before RepoRoot runs, because RepoRoot
            // falls back to the freshly reset AssetsRoot.
            StubPlayer.Reset();
            StubPlayer.DataPath = Path.Combine(DataDir, "player");
            StubPlayer.AssetsRoot = RepoRoot();
            if (appVersion != null) Application.version = appVersion;
            // Both ad stubs start with skipping off, so ads are watched to the end until an "ad
            // skip" command.
            Maio.Maio.StubSkip = UnityEngine.Advertisements.Advertisement.StubSkip = false;
            Debug.Logged += OnLogged;

            // プロジェクト設定のスクリプト実行順: Splash の Start が使うプレイヤーを先に設定する
            StubPlayer.ExecutionOrder[typeof(Initialize_00_Manager)] = -100;
            Prefabs.Register();
            // The lambda captures serverUrl, so 00_Manager is built against the started or given
            // server each time it is built.
            SceneManager.RegisterScene("00_Manager", () => ManagerScene.Build(serverUrl));
            SceneManager.RegisterScene("01_Splash", StartupScenes.Splash);
            SceneManager.RegisterScene("02_DataCheck", StartupScenes.DataCheck);
            SceneManager.RegisterScene("03_Title", StartupScenes.Title);
            SceneManager.RegisterScene("04_SelectArea", SelectScenes.SelectArea);
            SceneManager.RegisterScene("05_Select", SelectScenes.Select);
            SceneManager.RegisterScene("06_Home", HomeScene.Build);
            SceneManager.RegisterScene("07_Battle", BattleScene.Build);
            SceneManager.RegisterScene("08_Avatar", AvatarScene.Build);
            SceneManager.RegisterScene("09_PictureBook", PictureBookScene.Build);
            SceneManager.RegisterScene("10_Ranking", RankingScene.Build);
            SceneManager.RegisterScene("12_Shop", ShopScene.Build);
            SceneManager.RegisterScene("13_Charges", ChargesScene.Build);
            SceneManager.RegisterScene("14_Setting", SettingScene.Build);
            SceneManager.RegisterScene("15_EquipSelect", SelectScenes.EquipSelect);
            StubPlayer.Start(FirstScene, typeof(Initialize_00_Manager).Assembly);
        }

        void OnLogged(string line) => log.Add(line);

        public void Dispose()
        {
            Debug.Logged -= OnLogged;
            Server?.Stop();
        }

        static string RepoRoot()
        {
            var meta = typeof(Session).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "RepoRoot");
            // Uses the RepoRoot metadata only when it names a folder with an Assets subfolder;
            // otherwise it keeps StubPlayer's current AssetsRoot.
            return meta != null && Directory.Exists(Path.Combine(meta.Value, "Assets")) ? meta.Value : StubPlayer.AssetsRoot;
        }

        public string ActiveScene => SceneManager.GetActiveScene().name;

        // Runs one typed command and returns what it printed: the screen, or what the game logged meanwhile
        public string Run(string line)
        {
            // Splits into at most two parts. "type Name hello world" gives cmd "type" and arg
            // "Name hello world", which the type case then splits into path "Name" and text "hello
            // world".
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            string cmd = words[0], arg = words.Length > 1 ? words[1].Trim() : "";
            string result = "";
            switch (cmd)
            {
                case "screen": return Screen();
                case "click": result = Click(arg); break;
                case "type":
                    var pt = arg.Split(' ', 2);
                    result = Type(pt[0], pt.Length > 1 ? pt[1] : "");
                    break;
                case "wait":
                    // wait advances exactly the given seconds, parsed with the invariant culture,
                    // and skips the Settle step below.
                    StubPlayer.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    return NewLog();
                case "swipe":
                    var v = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray();
                    if (v.Length != 4) return "usage: swipe X1 Y1 X2 Y2";
                    Swipe(new Vector3(v[0], v[1]), new Vector3(v[2], v[3]));
                    break;
                case "key":
                    // Key names are matched case-insensitively, and the key is held for exactly
                    // one frame.
                    if (!Enum.TryParse<KeyCode>(arg, true, out var key)) return "unknown key: " + arg;
                    Input.SetKey(key, true);
                    StubPlayer.Frame();
                    Input.SetKey(key, false);
                    break;
                case "ad":
                    if (arg != "finish" && arg != "skip") return "usage: ad finish|skip";
                    Maio.Maio.StubSkip = UnityEngine.Advertisements.Advertisement.StubSkip = arg == "skip";
                    return "ads will be " + (arg == "skip" ? "skipped" : "watched to the end");
                case "quit":
                    Quit = true;
                    return "";
                default:
                    return "commands: screen | click PATH | type PATH TEXT | wait SECONDS | swipe X1 Y1 X2 Y2 | key NAME | ad finish|skip | quit";
            }
            // click, type, swipe and key fall through to here. Time advances by Settle, and
            // anything the game logged meanwhile is appended to the command's own message.
            StubPlayer.Run(Settle);
            return result + NewLog();
        }

        // What the game logged since the last call (an exception shows its first lines)
        public string NewLog()
        {
            var sb = new StringBuilder();
            for (; printed < log.Count; printed++)
            {
                var lines = log[printed].Split('\n');
                // An entry whose first line starts with "Exception: " is cut to 4 lines, so a
                // 20-line exception prints only its first 4. Other entries print in full, with
                // each line prefixed by "log: ".
                foreach (var l in lines.Take(lines[0].StartsWith("Exception: ") ? 4 : lines.Length)) sb.Append("log: ").AppendLine(l.TrimEnd());
            }
            return sb.ToString();
        }

        // A path as the screen prints it (siblings of the same name get [i]); a tail of it is enough
        static GameObject Find(string path) =>
            Active().FirstOrDefault(t => { var p = PathOf(t); return p == path || p.EndsWith("/" + path); })?.gameObject;

        string Click(string path)
        {
            // Find matches the whole path or a tail that starts at a segment boundary. "OKButton"
            // finds "Canvas/Box/OKButton" but "Button" does not, and the first match in walk order
            // wins.
            var go = Find(path);
            if (go == null) return "no active object at " + path + "\n";
            // タッチ位置 (RectTransform の中心) がフィルターで弾かれるか
            Vector2 point = go.transform.position;
            // Walks from the object up to the root. Any active, enabled ICanvasRaycastFilter that
            // rejects the object's centre stops the click before any event is sent.
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var filter in t.GetComponents<ICanvasRaycastFilter>())
                    if (filter is Behaviour b && b.isActiveAndEnabled && !filter.IsRaycastLocationValid(point, null))
                        return "the touch at " + path + " does not hit (" + filter.GetType().Name + ")\n";
            var button = go.GetComponent<Selectable>();
            // A Selectable that is not interactable only adds a note; the click is still sent.
            string note = button != null && !button.IsInteractable() ? path + " is not interactable\n" : "";
            try
            {
                // 受け手が見つかるまで親へさかのぼる
                var data = new PointerEventData(EventSystem.current);
                // Execute returns whether a handler took the event, so the loop stops at the
                // nearest object that handles a click.
                for (var t = go.transform; t != null; t = t.parent)
                    if (ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerClickHandler)) break;
            }
            catch (Exception e) { Debug.LogException(e); }
            return note;
        }

        string Type(string path, string text)
        {
            var field = Find(path)?.GetComponent<InputField>();
            if (field == null) return "no active input field at " + path + "\n";
            field.text = text;
            return "";
        }

        void Swipe(Vector3 from, Vector3 to)
        {
            const int steps = 10;
            Input.mousePosition = from;
            Input.SetKey(KeyCode.Mouse0, true);
            StubPlayer.Frame();
            // Presses at from for one frame, then steps linearly over ten frames: from (0,0) to
            // (100,0) the pointer visits x = 10, 20, ..., 100. The release gets its frame from
            // Run's Settle step.
            for (int i = 1; i <= steps; i++)
            {
                Input.mousePosition = from + (to - from) * (i / (float)steps);
                StubPlayer.Frame();
            }
            Input.SetKey(KeyCode.Mouse0, false);
        }

        // The active objects with their texts, input fields, buttons and sprites, by path
        public string Screen()
        {
            var sb = new StringBuilder("scene: " + ActiveScene + "\n");
            foreach (var t in Active())
            {
                var go = t.gameObject;
                // ボタンのラベルはボタンの行に出す
                if (go.name == "Text" && t.parent != null && t.parent.GetComponent<Button>() != null) continue;
                var parts = new List<string>();
                var button = go.GetComponent<Button>();
                var input = go.GetComponent<InputField>();
                if (input != null) parts.Add("[input \"" + input.text + "\"]");
                // A button with no text of its own borrows the label of its child named "Text".
                string text = TextOf(go) ?? (button != null ? TextOf(t.Find("Text")?.gameObject) : null);
                if (!string.IsNullOrEmpty(text)) parts.Add("\"" + text.Replace("\n", "\\n") + "\"");
                var image = go.GetComponent<Image>();
                if (image != null && image.enabled && image.sprite != null) parts.Add("(" + image.sprite.name + ")");
                // 着せ替えの部位: メッシュ名、肌の色、髪の色相
                var mesh = go.GetComponent<Anima2D.SpriteMeshInstance>();
                // A mesh part is listed only when it has a mesh or a colour other than white, and
                // the hue is added only when the material's _Hue is not zero.
                if (mesh != null && (mesh.spriteMesh != null || mesh.color != Color.white))
                    parts.Add("<" + (mesh.spriteMesh?.name ?? "") + (mesh.color != Color.white ? " color " + mesh.color : "")
                        + (mesh.sharedMaterial?.GetFloat("_Hue") is float hue && hue != 0 ? " hue " + hue : "") + ">");
                if (button != null) parts.Add(button.IsInteractable() ? "[button]" : "[button, off]");
                if (parts.Count > 0) sb.Append(PathOf(t)).Append("  ").AppendLine(string.Join(" ", parts));
            }
            return sb.ToString();
        }

        // 読み込まれたシーンのアクティブなオブジェクト (深さ優先)
        static IEnumerable<Transform> Active()
        {
            IEnumerable<Transform> Walk(Transform t)
            {
                // An inactive object ends the walk for its whole subtree, even where its children
                // are active themselves.
                if (!t.gameObject.activeSelf) yield break;
                yield return t;
                for (int i = 0; i < t.childCount; i++)
                    foreach (var c in Walk(t.GetChild(i))) yield return c;
            }
            return StubPlayer.RootObjects().SelectMany(r => Walk(r.transform));
        }

        static string TextOf(GameObject go)
        {
            if (go == null) return null;
            var text = go.GetComponent<Text>();
            // A legacy Text wins over a TMP_Text, and a disabled component counts as absent.
            if (text != null && text.enabled) return text.text;
            var tmp = go.GetComponent<TMP_Text>();
            return tmp != null && tmp.enabled ? tmp.text : null;
        }

        public static string PathOf(Transform t)
        {
            string name = t.name;
            if (t.parent != null)
            {
                var same = Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild)
                    .Where(c => c.gameObject.activeSelf && c.name == name).ToList();
                // Only active siblings with the same name count. Two active "Text" children under
                // "Price" become "Price/Text[0]" and "Price/Text[1]", while a lone one stays
                // "Price/Text". The indexes can shift as siblings show or hide.
                if (same.Count > 1) name += "[" + same.IndexOf(t) + "]";
            }
            return t.parent == null ? name : PathOf(t.parent) + "/" + name;
        }
    }
}
