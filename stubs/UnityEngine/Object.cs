// Stands in for UnityEngine.Object, Component, Behaviour, MonoBehaviour and GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal string objName;
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject?.objName : objName;
            set { if (this is Component c) c.gameObject.objName = value; else objName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Instantiate(original, null, position, rotation);

        // フレームの終わりに消す
        public static void Destroy(Object obj)
        {
            if (obj) StubPlayer.destroyQueue.Add(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : target as GameObject;
            if (go) go.transform.root.gameObject.MoveToScene(SceneManager.DontDestroyScene);
        }

        public static Object FindObjectOfType(Type type) =>
            StubPlayer.AllActive().SelectMany(g => g.comps).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public string tag => gameObject.tag;
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (gameObject != null) StubPlayer.RefreshComponent(this);
            }
        }
        public bool isActiveAndEnabled => enabledField && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableSent, started, startQueued;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine on inactive " + name);
                return null;
            }
            var co = new Coroutine(this, routine);
            StubPlayer.coroutines.Add(co);
            co.Resume();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)StubPlayer.FindMethod(GetType(), methodName).Invoke(this, null));
        public void StopAllCoroutines()
        {
            foreach (var c in StubPlayer.coroutines.Where(c => c.owner == this).ToList()) c.Stop();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelfField = true, isAsset;
        internal SceneData sceneData;

        /// <summary>
        /// Any string is accepted and a new GameObject starts with a null tag, while Unity throws
        /// for tags not defined in the project and starts every object as Untagged.
        /// </summary>
        public string tag { get; set; }
        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfField) return false;
                var p = transform.parentField;
                if (p != null) return p.gameObject.activeInHierarchy;
                return !isAsset && sceneData != null && sceneData.activated;
            }
        }

        public GameObject(string name, params Type[] components) : this(name, typeof(Transform))
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, Type transformType, bool detached = false)
        {
            objName = name;
            var tr = (Transform)Activator.CreateInstance(transformType, true);
            tr.gameObject = this;
            comps.Add(tr);
            if (detached || StubPlayer.prefabDepth > 0) { isAsset = true; return; }
            MoveToScene(SceneManager.Building ?? SceneManager.ActiveData);
        }

        internal void MoveToScene(SceneData s)
        {
            sceneData?.roots.Remove(this);
            sceneData = s;
            s.roots.Add(this);
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) StubPlayer.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rt0) return rt0;
                var rt = new RectTransform { gameObject = this };
                transform.MoveStateTo(rt);
                comps[0] = rt;
                return rt;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            comps.Add(c);
            StubPlayer.Register(c);
            StubPlayer.RefreshComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default;
        }
        internal Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>()
        {
            var a = GetComponentsInChildren<T>();
            return a.Length > 0 ? a[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeSelfField) return;
                list.AddRange(g.comps.OfType<T>());
                foreach (var ch in g.transform.children) Walk(ch.gameObject);
            }
            Walk(this);
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool anchored = name.StartsWith("/");
            if (anchored) parts = parts.Skip(1).ToArray();
            foreach (var g in StubPlayer.AllActive())
            {
                var t = g.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.gameObject.objName == parts[i]) { t = t.parentField; i--; }
                if (i < 0 && (!anchored || t == null)) return g;
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
    public enum RuntimeInitializeLoadType { BeforeSceneLoad }
    // 最初のシーンを読み込む前に呼ばれる（ゲームは BeforeSceneLoad でしか使わない）
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }
}
