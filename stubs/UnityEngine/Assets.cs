// Stand-in for Unity's asset types. Art holds no pixels or samples: a blank placeholder with a name
// and the sizes the game reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public Texture() { width = 100; height = 100; }
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;
        public Texture2D() : this(100, 100) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; _pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
        public Color GetPixel(int x, int y) { return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])_pixels.Clone(); }
        public void SetPixels(Color[] colors) { _pixels = (Color[])colors.Clone(); }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { width = w; height = h; _pixels = new Color[w * h]; return true; }
        /// <summary>A blank PNG of the texture's size: the header and size only.</summary>
        public byte[] EncodeToPNG()
        {
            var b = new List<byte> { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            b.AddRange(BitConverter.GetBytes(width));
            b.AddRange(BitConverter.GetBytes(height));
            return b.ToArray();
        }
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public int antiAliasing { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
        public void DiscardContents() { }
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depth) { return new RenderTexture(width, height, depth); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Sprite : Object
    {
        Texture2D _texture;
        Rect _rect = new Rect(0, 0, 100, 100);
        Vector2 _pivot = new Vector2(50, 50);
        float _pixelsPerUnit = 100f;
        public Rect rect { get { return _rect; } }
        public Rect textureRect { get { return _rect; } }
        public Vector2 pivot { get { return _pivot; } }
        public float pixelsPerUnit { get { return _pixelsPerUnit; } }
        public Texture2D texture { get { return _texture ?? (_texture = new Texture2D((int)_rect.width, (int)_rect.height)); } }
        public Bounds bounds
        {
            get
            {
                Vector2 size = _rect.size / _pixelsPerUnit;
                Vector2 center = (_rect.size * 0.5f - _pivot) / _pixelsPerUnit;
                return new Bounds(center, size);
            }
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { _texture = texture, _rect = rect, _pivot = Vector2.Scale(pivot, rect.size), _pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return Create(texture, rect, pivot, pixelsPerUnit);
        }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public bool dynamic { get { return true; } }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
        public int samples { get { return (int)(length * frequency); } }
        public int frequency { get { return 44100; } }
        public int channels { get { return 2; } }
        public bool LoadAudioData() { return true; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Material() { shader = new Shader(); }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; _props = new Dictionary<string, object>(source._props); }
        public Shader shader { get; set; }
        public int renderQueue { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; }
        T Get<T>(string name, T fallback) { object v; return _props.TryGetValue(name, out v) && v is T ? (T)v : fallback; }
        public bool HasProperty(string name) { return true; }
        public void SetColor(string name, Color value) { _props[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { _props[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { _props[name] = value; }
        public int GetInt(string name) { return Get(name, 0); }
        public void SetTexture(string name, Texture value) { _props[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetVector(string name, Vector4 value) { _props[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTextureOffset(string name, Vector2 value) { _props[name + "_ST_offset"] = value; }
        public void EnableKeyword(string keyword) { _props["kw:" + keyword] = true; }
        public void DisableKeyword(string keyword) { _props.Remove("kw:" + keyword); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public float frameRate = 60f;
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness { get; set; }
        public float friction { get; set; }
    }

    public struct LayerMask
    {
        static List<string> _layers;
        int _mask;
        public int value { get { return _mask; } set { _mask = value; } }
        public static implicit operator int(LayerMask m) { return m._mask; }
        public static implicit operator LayerMask(int v) { return new LayerMask { _mask = v }; }

        /// <summary>The layer names of the project settings (Resources/ProjectSettings.json, "layers").</summary>
        static List<string> Layers
        {
            get
            {
                if (_layers == null)
                {
                    _layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
                    string file = System.IO.Path.Combine(Resources.Root, "ProjectSettings.json");
                    if (System.IO.File.Exists(file))
                        _layers = JObject.Parse(System.IO.File.ReadAllText(file))["layers"].Select(t => (string)t).ToList();
                }
                return _layers;
            }
        }
        public static int NameToLayer(string layerName) { return Layers.IndexOf(layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < Layers.Count ? Layers[layer] : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    /// <summary>Groups and exposed parameters from a ".mixer" JSON file: {"groups": [...], "parameters": {...}}.</summary>
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        internal static AudioMixer FromJson(string name, string json)
        {
            var mixer = new AudioMixer { name = name };
            JObject o = JObject.Parse(json);
            foreach (JToken g in o["groups"] ?? new JArray()) mixer._groups.Add(new AudioMixerGroup { name = (string)g, audioMixer = mixer });
            foreach (JProperty p in ((JObject)o["parameters"] ?? new JObject()).Properties()) mixer._parameters[p.Name] = (float)p.Value;
            return mixer;
        }
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return _groups.Where(g => g.name.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }
        public bool SetFloat(string name, float value)
        {
            if (!_parameters.ContainsKey(name)) return false;
            _parameters[name] = value;
            return true;
        }
        public bool GetFloat(string name, out float value) { return _parameters.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return _parameters.ContainsKey(name); }
    }
}
