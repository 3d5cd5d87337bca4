// Stands in for Debug, Application, Input, Screen, SystemInfo, WWW.EscapeURL and the state-only components (Camera, Renderer, colliders, Rigidbody2D, Animation, Physics).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        // ログを受け取る（ホストが表示し、テストが読む）
        public static event Action<string> Logged;
        static void Write(string level, object message) => Logged?.Invoke(level + message);
        public static void Log(object message) => Write("", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public static class Application
    {
        // スタブ専用: 設定できる版と、開いた URL の記録
        public static string version { get; set; } = "1.0.0";
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static int targetFrameRate { get; set; }
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }
        internal static void Reset() { version = "1.0.0"; OpenedUrls.Clear(); }
    }

    public enum KeyCode { Space, Mouse0 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        // スタブ専用: ホストが設定する
        public static Vector3 mousePosition { get; set; }
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) down.Add(key); else down.Remove(key); }

        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key) && !previous.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !down.Contains(key) && previous.Contains(key);
        // Test.cs だけが呼ぶ（どのシーンにもない）
        public static bool GetKeyDown(string name) => false;

        internal static void EndFrame() { previous.Clear(); previous.UnionWith(down); }
        internal static void Reset() { down.Clear(); previous.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        // スタブ専用: ホストが設定できる
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
        internal static void Reset() { width = 750; height = 1334; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always this fixed text, while Unity reports the real device model.
        /// </summary>
        public static string deviceModel => "Stub Device";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public class WWW
    {
        public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
    }

    public sealed class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        // 描画はしない
        public void Render() { }

        public static Camera main => StubPlayer.AllActive().Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled && c.tag == "MainCamera");

        // ScreenPointToRay、Physics、Ray、RaycastHit、Renderer は TestButton だけが使う（どのシーンにもない）
        public Ray ScreenPointToRay(Vector3 position) => default;
    }

    public struct Ray { }

    public struct RaycastHit
    {
        public Collider collider { get; }
        public Transform transform { get; }
        public Vector2 textureCoord { get; }
    }

    public static class Physics
    {
        // 3D の物理はない: 当たるものはない
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Has no setter and is always null here, while Unity's getter gives the renderer's own
        /// material instance.
        /// </summary>
        public Material material { get; }
    }

    public class Collider : Component { }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 centerOfMass { get; set; }
    }

    // 旧式アニメーション: 再生は見えないので何もしない
    public sealed class Animation : Behaviour
    {
        public void Play() { }
    }
}
