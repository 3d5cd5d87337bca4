// Stand-in for uGUI graphics (UnityEngine.UI): Graphic, Image, Text, mesh effects and their vertices.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public RectTransform rectTransform => transform as RectTransform;

        // Builds the quad of the rect (corners bottom-left, top-left, top-right, bottom-right in the
        // graphic's color), lets each mesh effect on this object modify it, and returns the triangle stream.
        public List<UIVertex> RebuildMesh()
        {
            var r = rectTransform.rect;
            var vh = new VertexHelper();
            vh.AddVert(new Vector3(r.x, r.y, 0f), color);
            vh.AddVert(new Vector3(r.x, r.y + r.height, 0f), color);
            vh.AddVert(new Vector3(r.x + r.width, r.y + r.height, 0f), color);
            vh.AddVert(new Vector3(r.x + r.width, r.y, 0f), color);
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
            foreach (var effect in GetComponents<BaseMeshEffect>()) effect.ModifyMesh(vh);
            var stream = new List<UIVertex>();
            vh.GetUIVertexStream(stream);
            return stream;
        }
    }

    public class Image : Graphic
    {
        /// <summary>
        /// Only Simple and Sliced exist here; Unity's Image.Type also has Tiled and Filled.
        /// </summary>
        public enum Type { Simple, Sliced }

        public Sprite sprite;
        public Type type;
        public bool preserveAspect;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        /// <summary>
        /// Internal here, while Unity's AddVert and AddTriangle are public, so a game mesh effect
        /// can add vertices only through AddUIVertexTriangleStream.
        /// </summary>
        internal void AddVert(Vector3 position, Color color) => vertices.Add(new UIVertex { position = position, color = color });

        internal void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }

        public void Clear() { vertices.Clear(); indices.Clear(); }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (var i in indices) stream.Add(vertices[i]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> stream)
        {
            foreach (var v in stream) { indices.Add(vertices.Count); vertices.Add(v); }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
