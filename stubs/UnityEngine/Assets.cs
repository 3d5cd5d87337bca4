// Stands in for UnityEngine.Resources and the asset objects (TextAsset, Texture2D, Sprite, RenderTexture, Material): sizes and pixels kept, nothing drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        // ほかのスタブが足す型ごとの読み込み方（引数は拡張子なしのファイルパス、なければ null を返す）
        internal static Dictionary<Type, Func<string, Object>> Loaders { get; } = new Dictionary<Type, Func<string, Object>>();

        // スタブ専用: コードで作ったプレハブを Resources のパスに置く
        public static void RegisterPrefab(string path, GameObject prefab) => prefabs[path] = prefab;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (prefabs.TryGetValue(path, out var prefab))
            {
                if (systemTypeInstance.IsAssignableFrom(typeof(GameObject))) return prefab;
                if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
            }
            if (cache.TryGetValue((path, systemTypeInstance), out var hit) && hit) return hit;
            var obj = LoadFile(Path.Combine(StubPlayer.AssetsRoot, "Assets", "Resources", path), systemTypeInstance);
            if (obj != null) cache[(path, systemTypeInstance)] = obj;
            return obj;
        }

        // 拡張子なしのパスから、型に合うファイルを読む（Autoya などほかのスタブも使う）
        internal static Object LoadFile(string pathWithoutExtension, Type type)
        {
            foreach (var loader in Loaders)
                if (type.IsAssignableFrom(loader.Key) || loader.Key == type)
                {
                    var o = loader.Value(pathWithoutExtension);
                    if (o != null) return o;
                }
            // Only these extensions are tried, so a Resources text file in .xml, .yaml, .html or
            // .fnt form, which Unity loads as a TextAsset, is not found.
            foreach (var ext in new[] { ".txt", ".json", ".bytes", ".csv", ".png", ".jpg" })
            {
                var file = pathWithoutExtension + ext;
                if (!File.Exists(file)) continue;
                var o = LoadAsset(file, type);
                if (o != null) return o;
            }
            return null;
        }

        internal static Object LoadAsset(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            bool image = file.EndsWith(".png") || file.EndsWith(".jpg");
            if (!image)
                return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(File.ReadAllBytes(file)) { objName = name } : null;
            var tex = Texture2D.FromFile(file);
            if (type == typeof(Sprite))
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            return type.IsAssignableFrom(typeof(Texture2D)) ? tex : null;
        }

        /// <summary>
        /// Frees nothing: every loaded asset stays in the cache until Reset, whereas Unity unloads
        /// assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        internal static void Reset() { prefabs.Clear(); cache.Clear(); }
    }

    public class TextAsset : Object
    {
        /// <summary>
        /// Unity's TextAsset also exposes these as bytes; here only text reads them.
        /// </summary>
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public enum TextureFormat { RGB24, RGBA32, ARGB32 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // PNG: 大きさは IHDR から、画素は読まれたときに展開する（8 ビット、インターレースなしのみ）
        internal static Texture2D FromFile(string file)
        {
            var head = new byte[24];
            using (var f = File.OpenRead(file)) f.ReadAtLeast(head, head.Length, false);
            // Anything but a PNG, a JPEG included, gets size 0 by 0 and no file, so reading its
            // pixels throws UnityException; Unity decodes JPEG too.
            bool png = head[1] == 'P' && head[2] == 'N' && head[3] == 'G';
            return new Texture2D(0, 0, TextureFormat.RGBA32, false)
            {
                width = png ? BigEndian(head, 16) : 0, height = png ? BigEndian(head, 20) : 0,
                objName = Path.GetFileNameWithoutExtension(file), pixels = null, file = png ? file : null,
            };
        }
        string file;
        static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

        static Color[] DecodePng(string file, int w, int h)
        {
            var b = File.ReadAllBytes(file);
            int depth = b[24], type = b[25], interlace = b[28];
            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (depth != 8 || interlace != 0 || channels == 0) return null;
            var idat = new MemoryStream();
            byte[] palette = null, alpha = null;
            for (int i = 8; i + 8 <= b.Length;)
            {
                int len = BigEndian(b, i);
                string kind = Encoding.ASCII.GetString(b, i + 4, 4);
                if (kind == "IDAT") idat.Write(b, i + 8, len);
                else if (kind == "PLTE") palette = b.AsSpan(i + 8, len).ToArray();
                else if (kind == "tRNS") alpha = b.AsSpan(i + 8, len).ToArray();
                i += 12 + len;
            }
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionMode.Decompress)) z.CopyTo(raw);
            var data = raw.ToArray();
            int stride = w * channels;
            var prev = new byte[stride];
            var result = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                int filter = data[y * (stride + 1)];
                var row = data.AsSpan(y * (stride + 1) + 1, stride).ToArray();
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= channels ? row[x - channels] : 0, up = prev[x], c = x >= channels ? prev[x - channels] : 0;
                    int p = a + up - c, pa = Math.Abs(p - a), pb = Math.Abs(p - up), pc = Math.Abs(p - c);
                    row[x] += (byte)(filter switch
                    {
                        1 => a, 2 => up, 3 => (a + up) / 2,
                        4 => pa <= pb && pa <= pc ? a : pb <= pc ? up : c,
                        _ => 0,
                    });
                }
                for (int x = 0; x < w; x++)
                {
                    var px = row.AsSpan(x * channels, channels);
                    Color col = type switch
                    {
                        0 => new Color(px[0] / 255f, px[0] / 255f, px[0] / 255f),
                        2 => new Color(px[0] / 255f, px[1] / 255f, px[2] / 255f),
                        3 => new Color(palette[px[0] * 3] / 255f, palette[px[0] * 3 + 1] / 255f, palette[px[0] * 3 + 2] / 255f, alpha != null && px[0] < alpha.Length ? alpha[px[0]] / 255f : 1f),
                        4 => new Color(px[0] / 255f, px[0] / 255f, px[0] / 255f, px[1] / 255f),
                        _ => new Color(px[0] / 255f, px[1] / 255f, px[2] / 255f, px[3] / 255f),
                    };
                    result[(h - 1 - y) * w + x] = col;
                }
                prev = row;
            }
            return result;
        }

        Color[] Readable => pixels ??= (file != null ? DecodePng(file, width, height) : null) ?? throw new UnityException("no pixels to read in texture " + name);
        public Color GetPixel(int x, int y)
        {
            var p = Readable;
            if (p.Length == 0) return Color.clear;
            // Out-of-range coordinates are always clamped; Unity clamps or repeats them by the
            // texture's wrap mode, which this stub lacks.
            return p[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) Readable[y * width + x] = color;
        }
        // 何も描かれないので、読み取るものもない
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Unity's Apply uploads the pixels to the GPU; here there is no GPU copy, and GetPixel
        /// already sees SetPixel writes.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector4 border { get; }
        /// <summary>
        /// The pivot is dropped and there is no pixelsPerUnit; Unity's Sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, objName = texture.name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>
        /// Always null here; Unity's mainTexture can also be set.
        /// </summary>
        public Texture mainTexture { get; }
        public Material() { }
        // 複製 (Renderer.material が使う)
        public Material(Material source)
        {
            objName = source.objName;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
        }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }
}
