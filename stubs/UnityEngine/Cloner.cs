// Instantiate for the stand-in: a deep copy of a GameObject hierarchy with its components' serialized
// fields, where references into the copied hierarchy point into the copy, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly Engine = typeof(Object).Assembly;

        public static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent, bool worldSpace)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var comp = original as Component;
            if (go == null && comp == null) return CloneAsset(original);
            GameObject source = go ?? comp.gameObject;
            var map = new Dictionary<object, object>(new ReferenceComparer());
            Player.suspendAwake++;
            GameObject copy;
            try
            {
                copy = CopyHierarchy(source, map);
                foreach (KeyValuePair<object, object> pair in map.ToArray())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldSpace);
                if (pos.HasValue) copy.transform.position = pos.Value;
                if (rot.HasValue) copy.transform.rotation = rot.Value;
                if (parent != null && !pos.HasValue && !worldSpace)
                {
                    copy.transform.localPosition = source.transform.localPosition;
                    copy.transform.localRotation = source.transform.localRotation;
                }
            }
            finally { Player.suspendAwake--; }
            if (copy.inScene && copy.activeInHierarchy) Player.Activate(copy);
            return go != null ? (Object)copy : (Object)map[comp];
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)FormatterServices.GetUninitializedObject(original.GetType());
            // Every instance field is copied as it stands, serialized or not, so arrays, lists and
            // nested objects stay shared with the original. Unity instead copies only serialized
            // fields and gives the clone its own copies of them.
            for (Type t = original.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, f.GetValue(original));
            copy.ResetId();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name);
            map[src] = dst;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            dst.SetActiveSilently(src.activeSelf);
            if (src.transform is RectTransform) dst.AddComponent<RectTransform>();
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.Live())
            {
                if (c is Transform) continue;
                var n = Component.Construct(c.GetType());
                n.gameObject = dst;
                dst.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyHierarchy(child.gameObject, map);
                cc.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        static bool IsEngine(Type t) { return t.Assembly == Engine; }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (IsEngine(t)) { if (!f.IsInitOnly) yield return f; continue; }
                    if (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    if (UnitySerializable(f.FieldType)) yield return f;
                }
        }

        /// <summary>The field types Unity's serializer keeps.</summary>
        internal static bool UnitySerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && UnitySerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return UnitySerializable(t.GetGenericArguments()[0]);
            if (IsEngine(t)) return t.IsValueType || t.IsSerializable;
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(IEnumerable).IsAssignableFrom(t)) return false;
            return t.IsSerializable;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                if (f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(RectTransform)) continue;
                if (f.IsInitOnly) continue;
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
            }
            if (depth == 0) FillSerializedDefaults(dst);
        }

        /// <summary>
        /// As Unity's serializer does, a serialized field of the game's that is null gets an empty
        /// array, list, string or [Serializable] object.
        /// </summary>
        internal static void FillSerializedDefaults(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (IsEngine(f.DeclaringType) || typeof(Object).IsAssignableFrom(t) || t.IsValueType || f.GetValue(target) != null) continue;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    f.SetValue(target, Activator.CreateInstance(t, true));
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            Type t = v.GetType();
            var o = v as Object;
            if (o != null) { object m; return map.TryGetValue(o, out m) ? m : o; }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsValueType) return v;
            if (depth > 10) return null;
            object done;
            if (map.TryGetValue(v, out done)) return done;
            var array = v as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(CloneValue(e, map, depth + 1));
                return list;
            }
            var dict = v as IDictionary;
            if (dict != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[CloneValue(e.Key, map, depth + 1)] = CloneValue(e.Value, map, depth + 1);
                return copy;
            }
            if (!t.IsSerializable) return v;
            object result = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
            // A plain [Serializable] object reached twice gets one shared copy here. Unity's
            // serializer stores such objects by value, so there each field would get a copy of its
            // own.
            map[v] = result;
            CopyFields(v, result, map, depth + 1);
            return result;
        }

        class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
