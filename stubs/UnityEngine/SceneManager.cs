// Stands in for UnityEngine.SceneManagement: scenes that the host registers as code builders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded, activated;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool IsValid() => data != null && SceneManager.scenes.Contains(data);
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<(SceneData s, LoadSceneMode mode)> queue = new List<(SceneData, LoadSceneMode)>();
        static SceneData active, ddol;
        internal static SceneData Building { get; private set; }

        // スタブ専用: シーン名とその GameObject を作る関数を登録する
        public static void RegisterScene(string name, Action build)
        {
            registered.RemoveAll(r => r.name == name);
            registered.Add((name, build));
        }

        internal static SceneData ActiveData
        {
            get
            {
                if (active == null)
                {
                    active = new SceneData { name = "Untitled", loaded = true, activated = true };
                    scenes.Insert(0, active);
                }
                return active;
            }
        }

        internal static SceneData DontDestroyScene
        {
            get
            {
                if (ddol == null) { ddol = new SceneData { name = "DontDestroyOnLoad", loaded = true, activated = true }; scenes.Add(ddol); }
                return ddol;
            }
        }

        public static Scene GetActiveScene() => new Scene(ActiveData);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name && s != ddol));

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, mode);

        internal static SceneData Queue(string name, LoadSceneMode mode)
        {
            int index = registered.FindIndex(r => r.name == name);
            if (index < 0)
            {
                Debug.LogError("no scene registered as " + name);
                return null;
            }
            var s = new SceneData { name = name };
            scenes.Add(s);
            queue.Add((s, mode));
            return s;
        }

        internal static void ProcessQueue()
        {
            while (queue.Count > 0)
            {
                var q = queue[0];
                queue.RemoveAt(0);
                Load(q.s, q.mode);
            }
        }

        internal static void LoadNow(SceneData s)
        {
            int i = queue.FindIndex(q => q.s == s);
            var q = queue[i];
            queue.RemoveAt(i);
            Load(s, q.mode);
        }

        static void Load(SceneData s, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var old in scenes.Where(x => x != s && x != ddol && x.loaded).ToList()) Unload(old);
            Building = s;
            // The scene is made by calling the builder registered under its name in this stub,
            // whereas Unity reads the scene from the build.
            try { registered.First(r => r.name == s.name).build(); }
            finally { Building = null; }
            s.loaded = true;
            if (mode == LoadSceneMode.Single || active == null) active = s;
            s.activated = true;
            // Awake と OnEnable もスクリプトの実行順に送る
            foreach (var b in s.roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).OrderBy(StubPlayer.Order).ToList())
                StubPlayer.RefreshComponent(b);
            foreach (var r in s.roots.ToArray()) StubPlayer.Refresh(r);
        }

        static void Unload(SceneData s)
        {
            foreach (var r in s.roots.ToArray()) StubPlayer.DestroyNow(r);
            scenes.Remove(s);
            if (active == s) active = scenes.FirstOrDefault(x => x != ddol && x.loaded);
        }

        internal static void Reset()
        {
            registered.Clear(); scenes.Clear(); queue.Clear();
            active = ddol = null;
        }
    }
}
