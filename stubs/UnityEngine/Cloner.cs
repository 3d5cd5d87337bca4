// Stands in for Unity's Object.Instantiate: a deep copy of a hierarchy whose serialized fields are copied and whose inner references are remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly stubAssembly = typeof(Object).Assembly;
        static readonly Type[] bases = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object) };

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject src = original is Component oc ? oc.gameObject : original as GameObject;
            if (src == null)
            {
                // Objects outside a hierarchy, such as a Material, are copied with
                // MemberwiseClone, so reference fields like its float table stay shared with the
                // original, whereas Unity's Instantiate gives an independent copy.
                var copy = (T)CloneMemberwise(original);
                copy.objName = original.objName + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(src, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            root.objName = src.objName + "(Clone)";
            root.isAsset = StubPlayer.prefabDepth > 0;
            var t = root.transform;
            if (parent != null)
            {
                t.parentField = parent;
                parent.children.Add(t);
            }
            else if (!root.isAsset) root.MoveToScene(SceneManagement.SceneManager.Building ?? SceneManagement.SceneManager.ActiveData);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            StubPlayer.Refresh(root);
            return original is Component ? (T)map[original] : root as T;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.objName, src.transform.GetType(), true)
            {
                activeSelfField = src.activeSelfField, tag = src.tag
            };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.comps.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).enabledField = b.enabledField;
                go.comps.Add(copy);
                StubPlayer.Register(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map).transform;
                cc.parentField = go.transform;
                go.transform.children.Add(cc);
            }
            return go;
        }

        // スタブの型はすべてのフィールド、ゲームの型は public と [SerializeField] のフィールドを写す（Unity の直列化と同じ）
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); !bases.Contains(t); t = t.BaseType)
            {
                bool stub = t.Assembly == stubAssembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEvent).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly) return false;
            // Any value type passes, though Unity serializes a custom struct only when it is
            // marked [Serializable].
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                // A null field stays null in the copy; Unity's serializer gives a null field of a
                // [Serializable] class a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return v;
                case UnityEvent e: return e.CloneRemapped(x => x != null && map.TryGetValue(x, out var y) ? y : x);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map), i);
                    return arr;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || typeof(Delegate).IsAssignableFrom(t)) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) list.Add(CloneValue(x, map));
                return list;
            }
            if (t.Assembly == typeof(object).Assembly || !(t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false))) return v;
            var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map);
            return copy;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object CloneMemberwise(object o) => memberwise.Invoke(o, null);
    }
}
