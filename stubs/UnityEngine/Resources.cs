// Stand-in for UnityEngine.Resources: reads the Resources folder copied next to the game assembly.
// Prefabs are ".prefab" files holding JSON; text assets are .txt/.json/.bytes; an audio mixer is a
// ".mixer" JSON file; art with no file is a blank placeholder named after its path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public static class Resources
    {
        static string _root;
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        /// <summary>The Resources folder; defaults to the one next to the running assembly.</summary>
        public static string Root
        {
            get { return _root ?? (_root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources")); }
        }

        static readonly Type[] ArtTypes =
        {
            typeof(Sprite), typeof(Texture), typeof(Texture2D), typeof(AudioClip), typeof(Font), typeof(Material),
            typeof(RuntimeAnimatorController), typeof(Shader), typeof(PhysicsMaterial2D)
        };

        static Type TypeForExtension(string ext, Type wanted)
        {
            switch (ext.ToLowerInvariant())
            {
                case ".prefab": return typeof(GameObject);
                case ".txt": case ".json": case ".bytes": case ".csv": case ".xml": return typeof(TextAsset);
                case ".mixer": return typeof(AudioMixer);
                case ".controller": return typeof(RuntimeAnimatorController);
                case ".png": case ".jpg": case ".psd": return wanted == typeof(Texture) || wanted == typeof(Texture2D) ? typeof(Texture2D) : typeof(Sprite);
                case ".wav": case ".ogg": case ".mp3": return typeof(AudioClip);
                case ".ttf": case ".otf": return typeof(Font);
                case ".mat": return typeof(Material);
                case ".shader": return typeof(Shader);
                default: return null;
            }
        }

        static bool Fits(Type assetType, Type wanted)
        {
            if (assetType == null) return false;
            if (wanted.IsAssignableFrom(assetType)) return true;
            return assetType == typeof(GameObject) && typeof(Component).IsAssignableFrom(wanted);
        }

        static Object Load(string file, string path, Type wanted)
        {
            Type assetType = TypeForExtension(Path.GetExtension(file), wanted);
            if (!Fits(assetType, wanted)) return null;
            string key = path.ToLowerInvariant() + "|" + assetType.FullName;
            Object asset;
            if (!_cache.TryGetValue(key, out asset) || asset == null)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (assetType == typeof(GameObject)) asset = PrefabLoader.Load(file, name, _cache, key);
                else if (assetType == typeof(TextAsset)) asset = new TextAsset(File.ReadAllBytes(file)) { name = name };
                else if (assetType == typeof(AudioMixer)) asset = AudioMixer.FromJson(name, File.ReadAllText(file));
                else asset = Placeholder(assetType, name);
                _cache[key] = asset;
            }
            if (asset is GameObject && wanted != typeof(GameObject) && wanted != typeof(Object) && typeof(Component).IsAssignableFrom(wanted))
                return ((GameObject)asset).GetComponent(wanted);
            return asset;
        }

        /// <summary>
        /// Art that does have a file gets the same kind of blank object, made through a non-public
        /// constructor if need be, and the file's contents are never read; Unity gives the imported
        /// texture, clip, font or material.
        /// </summary>
        static Object Placeholder(Type type, string name)
        {
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        static IEnumerable<string> FilesFor(string path)
        {
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string file in FilesFor(path))
            {
                Object o = Load(file, path, systemTypeInstance);
                if (o != null) return o;
            }
            // When no matching file is found, a request for any of the art types still gets a
            // blank object named after the last part of the path, and repeated requests get the
            // same cached one; Unity's Resources.Load returns null for a missing asset.
            if (ArtTypes.Contains(systemTypeInstance))
            {
                string key = path.ToLowerInvariant() + "|" + systemTypeInstance.FullName;
                Object asset;
                if (!_cache.TryGetValue(key, out asset)) _cache[key] = asset = Placeholder(systemTypeInstance, Path.GetFileName(path));
                return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            string rootFull = Path.GetFullPath(Root);
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f =>
                {
                    string rel = Path.GetFullPath(f).Substring(rootFull.Length).TrimStart('/', '\\');
                    rel = Path.Combine(Path.GetDirectoryName(rel), Path.GetFileNameWithoutExtension(rel)).Replace('\\', '/');
                    return Load(f, rel, systemTypeInstance);
                })
                .Where(o => o != null).ToArray();
        }

        /// <summary>
        /// Gives a new blank object named after the file name on every call, never the engine's
        /// built-in asset and never null, as Unity's GetBuiltinResource would give.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object { return (T)Placeholder(typeof(T), Path.GetFileNameWithoutExtension(path)); }
    }

    /// <summary>
    /// Builds a prefab from its JSON: {"name", "tag", "layer", "active", "position", "rotation", "scale",
    /// "components": [{"type": "Name", field: value, ...}], "children": [...]}; a child may instead be
    /// {"prefab": "Resources/path", ...overrides}. A reference field takes "@path/inside/prefab" ("@" is
    /// the root) or a Resources path.
    /// </summary>
    internal static class PrefabLoader
    {
        class Pending { public object target; public JObject data; }

        public static GameObject Load(string file, string name, Dictionary<string, Object> cache, string key)
        {
            JObject root = JObject.Parse(File.ReadAllText(file));
            var pending = new List<Pending>();
            bool was = Player.buildingPrefab;
            Player.buildingPrefab = true;
            Player.suspendAwake++;
            try
            {
                GameObject go = Build(root, null, pending);
                if (root["name"] == null) go.name = name;
                cache[key] = go;
                foreach (Pending p in pending) Fill(p.target, p.data, go);
                return go;
            }
            finally { Player.buildingPrefab = was; Player.suspendAwake--; }
        }

        static GameObject Build(JObject node, Transform parent, List<Pending> pending)
        {
            GameObject go;
            if (node["prefab"] != null)
            {
                var source = Resources.Load<GameObject>((string)node["prefab"]);
                if (source == null) throw new FileNotFoundException("Prefab not found: " + node["prefab"]);
                go = Object.Instantiate(source);
                go.name = source.name;
            }
            else go = new GameObject((string)node["name"] ?? "GameObject");
            if (node["name"] != null) go.name = (string)node["name"];
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["layer"] != null) go.layer = node["layer"].Type == JTokenType.Integer ? (int)node["layer"] : LayerMask.NameToLayer((string)node["layer"]);
            if (node["active"] != null) go.SetActiveSilently((bool)node["active"]);
            if (node["rect"] != null) go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            if (node["position"] != null) go.transform.localPosition = (Vector3)Convert(node["position"], typeof(Vector3), null);
            if (node["rotation"] != null)
                go.transform.localRotation = node["rotation"].Type == JTokenType.Array
                    ? Quaternion.Euler((Vector3)Convert(node["rotation"], typeof(Vector3), null))
                    : Quaternion.Euler(0f, 0f, (float)node["rotation"]);
            if (node["scale"] != null) go.transform.localScale = (Vector3)Convert(node["scale"], typeof(Vector3), null);
            if (node["rect"] != null) pending.Add(new Pending { target = go.transform, data = (JObject)node["rect"] });
            var listed = new HashSet<Component>();
            foreach (JObject c in (node["components"] as JArray ?? new JArray()).Cast<JObject>())
            {
                Type type = FindType((string)c["type"]);
                // An unknown component name stops the whole prefab load with an exception, whereas
                // Unity keeps the object with a missing-script component and goes on.
                if (type == null) throw new TypeLoadException("Unknown component type in prefab: " + c["type"]);
                // A component that RequireComponent added, or the Transform, is the one listed.
                Component comp = go.GetComponents(type).FirstOrDefault(x => !listed.Contains(x));
                if (comp == null) comp = go.AddComponent(type);
                listed.Add(comp);
                pending.Add(new Pending { target = comp, data = c });
            }
            foreach (JObject child in (node["children"] as JArray ?? new JArray()).Cast<JObject>())
                Build(child, go.transform, pending);
            return go;
        }

        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            Type found;
            if (_types.TryGetValue(name, out found)) return found;
            LoadGameAssemblies();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            found = assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                ?? assemblies.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .Where(t => t.Name == name && typeof(Object).IsAssignableFrom(t)).OrderBy(t => t.Namespace == null ? 0 : 1).FirstOrDefault();
            _types[name] = found;
            return found;
        }

        static bool _assembliesLoaded;

        /// <summary>The game's scripts live beside the engine, as Unity loads them; the host may not have touched them yet.</summary>
        static void LoadGameAssemblies()
        {
            if (_assembliesLoaded) return;
            _assembliesLoaded = true;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Assembly-CSharp*.dll"))
                if (!loaded.Contains(Path.GetFileNameWithoutExtension(file))) Assembly.LoadFrom(file);
        }

        static void Fill(object target, JObject data, GameObject root)
        {
            foreach (JProperty p in data.Properties())
            {
                if (p.Name == "type") continue;
                Set(target, p.Name, p.Value, root);
            }
            Cloner.FillSerializedDefaults(target);
        }

        internal static void Set(object target, string member, JToken value, GameObject root)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, all | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
                PropertyInfo p = t.GetProperty(member, all | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root), null); return; }
            }
            // A JSON key that matches no field or writable property on the type or its base types
            // throws, whereas Unity's serializer silently drops data for fields it does not find.
            throw new MissingMemberException(target.GetType().Name, member);
        }

        static float[] Floats(JToken v) { return v.Select(x => (float)x).ToArray(); }

        internal static object Convert(JToken v, Type type, GameObject root)
        {
            if (v == null || v.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return Reference((string)v, type, root);
            if (type == typeof(Vector2)) { var f = Floats(v); return new Vector2(f[0], f[1]); }
            if (type == typeof(Vector3)) { var f = Floats(v); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f); }
            if (type == typeof(Vector4)) { var f = Floats(v); return new Vector4(f[0], f[1], f[2], f[3]); }
            if (type == typeof(Quaternion)) { var f = Floats(v); return f.Length == 1 ? Quaternion.Euler(0, 0, f[0]) : Quaternion.Euler(f[0], f[1], f[2]); }
            if (type == typeof(Color)) { var f = Floats(v); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f); }
            if (type == typeof(Color32)) { var f = Floats(v); return (Color32)new Color(f[0] / 255f, f[1] / 255f, f[2] / 255f, f.Length > 3 ? f[3] / 255f : 1f); }
            if (type == typeof(Rect)) { var f = Floats(v); return new Rect(f[0], f[1], f[2], f[3]); }
            if (type == typeof(LayerMask))
                return v.Type == JTokenType.Array ? (LayerMask)LayerMask.GetMask(v.Select(x => (string)x).ToArray()) : (LayerMask)(int)v;
            if (type.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(type, (string)v) : Enum.ToObject(type, (int)v);
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type) && v.Type == JTokenType.Array)
            {
                var e = (Events.UnityEventBase)Activator.CreateInstance(type, true);
                foreach (JObject call in v.Cast<JObject>())
                    e.persistentCalls.Add(new Events.PersistentCall
                    {
                        target = (Object)Convert(call["target"], typeof(Object), root),
                        method = (string)call["method"],
                        argument = call["argument"] == null ? null : ((JValue)call["argument"]).Value
                    });
                return e;
            }
            if (type.IsArray && v.Type == JTokenType.Array)
            {
                Type et = type.GetElementType();
                Array a = Array.CreateInstance(et, v.Count());
                int i = 0;
                foreach (JToken item in v) a.SetValue(Convert(item, et, root), i++);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && v.Type == JTokenType.Array)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in v) list.Add(Convert(item, type.GetGenericArguments()[0], root));
                return list;
            }
            if (v.Type == JTokenType.Object && !type.IsPrimitive && type != typeof(string) && !typeof(IDictionary).IsAssignableFrom(type))
            {
                object o = Activator.CreateInstance(type, true);
                foreach (JProperty p in ((JObject)v).Properties()) Set(o, p.Name, p.Value, root);
                return o;
            }
            return v.ToObject(type);
        }

        static Object Reference(string path, Type type, GameObject root)
        {
            if (path.StartsWith("@"))
            {
                string inner = path.Substring(1).Trim('/');
                Transform t = inner.Length == 0 ? root.transform : root.transform.Find(inner);
                if (t == null) throw new ArgumentException("No object at " + path + " in prefab " + root.name);
                if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
                if (typeof(Component).IsAssignableFrom(type)) return t.gameObject.GetComponent(type);
                return null;
            }
            return Resources.Load(path, type);
        }
    }
}
