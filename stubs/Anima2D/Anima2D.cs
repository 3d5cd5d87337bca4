// Stand-in for Anima2D: the sprite-mesh asset and the component that shows one on a skinned part.
using UnityEngine;

namespace Anima2D
{
    public class SpriteMesh : Object { }

    public class SpriteMeshInstance : MonoBehaviour
    {
        public SpriteMesh spriteMesh;
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Material sharedMaterial;

        // Renderer.material と同じ: 初めて読んだときに共有マテリアルを複製し、この部位だけのものにする
        [System.NonSerialized] Material instance;
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial != instance) sharedMaterial = instance = new Material(sharedMaterial);
                return sharedMaterial;
            }
        }
    }
}
