// Stand-in for Unity's render assets (Material, Shader globals, Texture, RenderTexture,
// RenderTextureFormat, Sprite, Mesh, MeshFilter, Font, TextMesh): nothing is drawn; they keep
// what is set. Missing art is a blank placeholder: a blank material holds only a white "_Color",
// a blank texture is 1x1.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private const string ColorName = "_Color";
        private const string MainTexName = "_MainTex";
        private const string MainTexTransformName = "_MainTex_ST";

        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private int queue = GeometryQueue;

        // The renderer whose own instance this is (see Renderer.material), if any.
        internal Renderer owner;

        // The placeholder queue of a missing shader (Unity's "Geometry").
        private const int GeometryQueue = 2000;

        internal Material()
        {
            name = "Default-Material";
            colors[ColorName] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            queue = source.queue;
        }

        public Color color
        {
            get { return GetColor(ColorName); }
            set { SetColor(ColorName, value); }
        }

        public Texture mainTexture
        {
            get { return textures.TryGetValue(MainTexName, out Texture t) ? t : null; }
            set { textures[MainTexName] = value; }
        }

        public Vector2 mainTextureScale
        {
            get { Vector4 st = MainTextureTransform(); return new Vector2(st.x, st.y); }
            set { Vector4 st = MainTextureTransform(); vectors[MainTexTransformName] = new Vector4(value.x, value.y, st.z, st.w); }
        }

        public Vector2 mainTextureOffset
        {
            get { Vector4 st = MainTextureTransform(); return new Vector2(st.z, st.w); }
            set { Vector4 st = MainTextureTransform(); vectors[MainTexTransformName] = new Vector4(st.x, st.y, value.x, value.y); }
        }

        private Vector4 MainTextureTransform()
        {
            return vectors.TryGetValue(MainTexTransformName, out Vector4 st) ? st : new Vector4(1f, 1f, 0f, 0f);
        }

        // Setting -1 goes back to the shader's queue.
        public int renderQueue
        {
            get { return queue; }
            set { queue = value < 0 ? GeometryQueue : value; }
        }

        /// <summary>
        /// Unlike Unity, whose HasProperty asks what the material's shader declares, this stub
        /// answers true only for names that have been set, plus the preset "_Color". On a blank
        /// material, "_MainTex" gives false until mainTexture or its scale or offset is assigned.
        /// </summary>
        public bool HasProperty(string name)
        {
            return floats.ContainsKey(name) || colors.ContainsKey(name) || textures.ContainsKey(name) || vectors.ContainsKey(name);
        }

        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : new Color(0f, 0f, 0f, 0f); }

        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
        private static readonly Dictionary<string, int> globalInts = new Dictionary<string, int>();
        private static readonly Dictionary<string, Texture> globalTextures = new Dictionary<string, Texture>();

        /// <summary>
        /// Every Engine.onReset clears all three global tables, so values set before a reset read
        /// back as 0 or null afterwards. Unity has no such reset: global shader values stay until
        /// they are set again.
        /// </summary>
        static Shader()
        {
            Engine.onReset += () =>
            {
                globalFloats.Clear();
                globalInts.Clear();
                globalTextures.Clear();
            };
        }

        private Shader()
        {
        }

        public static void SetGlobalFloat(string name, float value) { globalFloats[name] = value; }

        public static void SetGlobalInt(string name, int value) { globalInts[name] = value; }

        public static void SetGlobalTexture(string name, Texture value) { globalTextures[name] = value; }

        // Test-facing: read back what was set (0 / null when never set).
        public static float GetGlobalFloat(string name) { return globalFloats.TryGetValue(name, out float f) ? f : 0f; }

        public static int GetGlobalInt(string name) { return globalInts.TryGetValue(name, out int i) ? i : 0; }

        public static Texture GetGlobalTexture(string name) { return globalTextures.TryGetValue(name, out Texture t) ? t : null; }
    }

    public class Texture : Object
    {
        protected internal Texture()
        {
            width = 1;
            height = 1;
        }

        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        public int antiAliasing { get; set; } = 1;
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }
    }

    public sealed class Mesh : Object
    {
        public Mesh()
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class Font : Object
    {
        public Font()
        {
            material = new Material { name = "Font Material" };
            material.mainTexture = new Texture { name = "Font Texture" };
        }

        public Material material { get; set; }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;

        public Font font { get; set; }

        public float lineSpacing { get; set; } = 1f;
    }
}
