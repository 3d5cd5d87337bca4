// Stands in for Unity's player loop: frames, lifecycle messages, coroutines, deferred destroys and start-up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StubPlayer
    {
        // 毎フレームの Update とコルーチンの後に呼ばれる（tween、アセット読み込み、広告など）
        public static event Action OnUpdate;
        // Reset() の最後に呼ばれる（ほかのスタブが自分の状態を消す）
        public static event Action OnReset;
        static string assetsRoot;
        public static string AssetsRoot { get => assetsRoot ??= FindAssetsRoot(); set => assetsRoot = value; }
        public static string DataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-stub-data");
        // スクリプトの実行順（小さいほうが先、既定 0）
        public static Dictionary<Type, int> ExecutionOrder { get; } = new Dictionary<Type, int>();

        internal static int prefabDepth;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static string FindAssetsRoot()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return d.FullName;
            return Directory.GetCurrentDirectory();
        }

        // 中で作られた GameObject はシーンに属さないプレハブ（ライフサイクルなし）になる
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            prefabDepth++;
            try { return build(); }
            finally { prefabDepth--; }
        }

        // [RuntimeInitializeOnLoadMethod] を実行し、最初のシーンを読み込む
        public static void Start(string firstScene, params Assembly[] assemblies)
        {
            // Every method carrying RuntimeInitializeOnLoadMethod runs here, before the first
            // scene loads, whatever load type the attribute names. Unity runs each one at the
            // point its load type names, by default after the first scene has loaded and had
            // Awake.
            foreach (var m in assemblies.SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))).ToList())
                m.Invoke(null, null);
            SceneManager.LoadNow(SceneManager.Queue(firstScene, LoadSceneMode.Single));
            SceneManager.ProcessQueue();
        }

        public static void Frame()
        {
            Time.Advance();
            RunStarts();
            // Only Update is sent each frame. This stub never sends FixedUpdate or LateUpdate,
            // which Unity also calls on active behaviours.
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) CallIf(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Ready()) c.Resume();
            coroutines.RemoveAll(c => c.done);
            Animator.TickAll();
            OnUpdate?.Invoke();
            ProcessDestroys();
            SceneManager.ProcessQueue();
            ProcessDestroys();
            Input.EndFrame();
        }

        static void ProcessDestroys()
        {
            var due = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in due) DestroyNow(o);
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds * 60f - 1e-4);
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Reset()
        {
            foreach (var g in SceneManager.scenes.SelectMany(s => s.roots).ToList()) MarkDestroyed(g);
            behaviours.Clear(); startQueue.Clear(); coroutines.Clear(); destroyQueue.Clear();
            ExecutionOrder.Clear();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Random.Reset();
            Application.Reset();
            Animator.all.Clear();
            OnReset?.Invoke();
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.comps) c.destroyed = true;
            foreach (var t in g.transform.children) MarkDestroyed(t.gameObject);
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var batch = startQueue.OrderBy(Order).ToList();
                startQueue.Clear();
                foreach (var b in batch)
                {
                    b.startQueued = false;
                    if (b.started || !b.isActiveAndEnabled || b.destroyed) continue;
                    b.started = true;
                    var m = FindMethod(b.GetType(), "Start");
                    if (m != null && Call(b, m, null) is IEnumerator e) b.StartCoroutine(e);
                }
            }
        }

        internal static int Order(MonoBehaviour b) => ExecutionOrder.TryGetValue(b.GetType(), out int o) ? o : 0;

        internal static void Register(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            int o = Order(b), i = behaviours.Count;
            while (i > 0 && Order(behaviours[i - 1]) > o) i--;
            behaviours.Insert(i, b);
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && m == null && k != typeof(MonoBehaviour); k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(t, name)] = m;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static void CallIf(MonoBehaviour b, string name)
        {
            var m = FindMethod(b.GetType(), name);
            if (m != null) Call(b, m, null);
        }

        // GameObject の状態に合わせて Awake / OnEnable / OnDisable を送る（何度呼んでもよい）
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.comps.ToArray()) RefreshComponent(c);
            foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            if (!(c is MonoBehaviour b) || b.destroyed || b.gameObject.destroyed) return;
            bool goActive = b.gameObject.activeInHierarchy;
            if (goActive && !b.awoken) { b.awoken = true; CallIf(b, "Awake"); }
            bool want = b.gameObject.activeInHierarchy && b.enabled && !b.destroyed;
            if (want && !b.enableSent)
            {
                b.enableSent = true;
                CallIf(b, "OnEnable");
                if (!b.started && !b.startQueued) { b.startQueued = true; startQueue.Add(b); }
            }
            else if (!want && b.enableSent)
            {
                b.enableSent = false;
                CallIf(b, "OnDisable");
            }
            if (!b.gameObject.activeInHierarchy) b.StopAllCoroutines();
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var all = go.GetComponentsInChildren<MonoBehaviour>(true);
                foreach (var b in all) if (b.enableSent) { b.enableSent = false; CallIf(b, "OnDisable"); }
                foreach (var b in all) { b.StopAllCoroutines(); if (b.awoken) CallIf(b, "OnDestroy"); }
                var p = go.transform.parentField;
                if (p != null) p.children.Remove(go.transform);
                else go.sceneData?.roots.Remove(go);
                MarkDestroyed(go);
                behaviours.RemoveAll(b => b.destroyed);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here, whereas Unity refuses it with a
                // logged error.
                if (c is Transform) return;
                if (c is MonoBehaviour b)
                {
                    if (b.enableSent) { b.enableSent = false; CallIf(b, "OnDisable"); }
                    b.StopAllCoroutines();
                    if (b.awoken) CallIf(b, "OnDestroy");
                    behaviours.Remove(b);
                }
                c.gameObject.comps.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // スタブ専用: 読み込まれたシーン（DontDestroyOnLoad を含む）のルートの GameObject
        public static IEnumerable<GameObject> RootObjects() => SceneManager.scenes.SelectMany(s => s.roots).ToList();

        // 読み込まれたシーンの中でアクティブな GameObject（深さ優先）
        internal static IEnumerable<GameObject> AllActive()
        {
            IEnumerable<GameObject> Walk(GameObject g)
            {
                if (!g.activeInHierarchy) yield break;
                yield return g;
                foreach (var t in g.transform.children.ToArray())
                    foreach (var x in Walk(t.gameObject)) yield return x;
            }
            foreach (var s in SceneManager.scenes.ToArray())
                foreach (var r in s.roots.ToArray())
                    foreach (var g in Walk(r)) yield return g;
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        internal static float time { get; private set; }
        internal static int frameCount { get; private set; }
        internal static void Advance()
        {
            frameCount++;
            // Every frame lasts exactly 1/60 s in this stub, so Run(1f) gives ceil(60 − 0.0001) =
            // 60 frames. Unity instead measures real elapsed time for deltaTime.
            unscaledDeltaTime = 1f / 60f;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { timeScale = 1f; deltaTime = unscaledDeltaTime = time = 0f; frameCount = 0; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // 入れ子のコルーチンとして、条件が満たされるまで毎フレーム待つ
    public sealed class WaitUntil : IEnumerator
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public object Current => null;
        public bool MoveNext() => !predicate();
        public void Reset() { }
    }

    // 作られたときには終わっている: 待つのは次のフレームまで
    public class AsyncOperation : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        object waitingFor;
        int waitFrame;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool Ready() => waitingFor switch
        {
            WaitForSeconds _ => Time.time >= waitUntil - 1e-5f,
            Coroutine _ => false,
            _ => Time.frameCount > waitFrame,
        };

        internal void Resume()
        {
            waitingFor = null;
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case Coroutine c when c.done: continue;
                    case Coroutine c: waitingFor = c; c.waiters.Add(this); return;
                    case WaitForSeconds w: waitingFor = w; waitUntil = Time.time + w.seconds; return;
                    default: waitingFor = top.Current; waitFrame = Time.frameCount; return;
                }
            }
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            stack.Clear();
            foreach (var w in waiters.ToArray()) if (!w.done && w.waitingFor == this) w.Resume();
            waiters.Clear();
        }
    }
}
