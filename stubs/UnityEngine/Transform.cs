// Stands in for UnityEngine.Transform, RectTransform and RectTransformUtility (values only, no matrices).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;

        public Vector3 localPosition { get => localPositionField; set => localPositionField = value; }
        public Vector3 localScale { get => localScaleField; set => localScaleField = value; }
        public Vector3 position
        {
            // World position is the parent's world position plus the local position. The parent's
            // rotation and scale are ignored, unlike Unity, which applies both.
            get => parentField == null ? localPositionField : parentField.position + localPositionField;
            set => localPositionField = parentField == null ? value : value - parentField.position;
        }
        public Quaternion rotation
        {
            get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
            set => localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotationField.eulerAngles; set => localRotationField = Quaternion.Euler(value); }

        public Transform parent { get => parentField; set => SetParent(value, true); }
        internal Transform root => parentField == null ? this : parentField.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            for (var t = p; t != null; t = t.parentField) if (t == this) return;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            var oldRoot = root.gameObject;
            Vector3 wpos = position;
            Quaternion wrot = rotation;
            if (parentField != null) parentField.children.Remove(this);
            else go.sceneData?.roots.Remove(go);
            go.sceneData = null;
            parentField = p;
            if (p != null) p.children.Add(this);
            else
            {
                go.isAsset = oldRoot.isAsset;
                if (!go.isAsset) go.MoveToScene(oldRoot.sceneData ?? SceneManagement.SceneManager.ActiveData);
            }
            if (worldPositionStays) { position = wpos; rotation = wrot; }
            if (was != go.activeInHierarchy) StubPlayer.Refresh(go);
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.objName == part);
                if (t == null) return null;
            }
            return t;
        }

        internal void MoveStateTo(Transform t)
        {
            t.localPositionField = localPositionField;
            t.localRotationField = localRotationField;
            t.localScaleField = localScaleField;
            t.parentField = parentField;
            t.children = children;
            foreach (var c in children) c.parentField = t;
            if (parentField != null) parentField.children[parentField.children.IndexOf(this)] = t;
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        // 矩形の中心（ゲームもホストも変えない）
        public Vector2 pivot => new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            // Read and written as localPosition, whereas Unity measures anchoredPosition from the
            // anchors.
            get => localPositionField;
            set => localPositionField = new Vector3(value.x, value.y, localPositionField.z);
        }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera and the rectangle's rotation and scale are ignored, and the result is
            // always true. Unity projects through the camera and can return false.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
