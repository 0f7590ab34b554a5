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
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public Texture() { width = 100; height = 100; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() : this(100, 100) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipmap flag are ignored here.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>
        /// Both are empty here: unlike Unity, ReadPixels copies nothing from RenderTexture.active
        /// and Apply uploads nothing.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>A blank PNG of the texture's size: the header and size only.</summary>
        public byte[] EncodeToPNG()
        {
            var b = new List<byte> { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            b.AddRange(BitConverter.GetBytes(width));
            b.AddRange(BitConverter.GetBytes(height));
            return b.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        /// <summary>
        /// Always answers true and allocates nothing, while Unity's Create makes the texture on the
        /// GPU.
        /// </summary>
        public bool Create() { return true; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Every sprite here is 100 by 100 pixels with a centred pivot at 100 pixels per unit, and
        /// nothing can change that, so bounds is always a 1 by 1 box at the origin; Unity's come
        /// from the imported art.
        /// </summary>
        Rect _rect = new Rect(0, 0, 100, 100);
        Vector2 _pivot = new Vector2(50, 50);
        float _pixelsPerUnit = 100f;
        public Rect rect { get { return _rect; } }
        public float pixelsPerUnit { get { return _pixelsPerUnit; } }
        public Bounds bounds
        {
            get
            {
                Vector2 size = _rect.size / _pixelsPerUnit;
                Vector2 center = (_rect.size * 0.5f - _pivot) / _pixelsPerUnit;
                return new Bounds(center, size);
            }
        }
    }

    public class Font : Object
    {
        public Font() { }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity's Find returns null for a shader it can't
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Material() { shader = new Shader(); }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; _props = new Dictionary<string, object>(source._props); }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        T Get<T>(string name, T fallback) { object v; return _props.TryGetValue(name, out v) && v is T ? (T)v : fallback; }
        public void SetColor(string name, Color value) { _props[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetTexture(string name, Texture value) { _props[name] = value; }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public struct LayerMask
    {
        static List<string> _layers;
        int _mask;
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
        public static int NameToLayer(string layerName)
        {
            if (Component.constructing)
                throw new UnityException("NameToLayer is not allowed to be called from a MonoBehaviour constructor (or instance field initializer), call it in Awake or Start instead.");
            return Layers.IndexOf(layerName);
        }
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
    }
}
