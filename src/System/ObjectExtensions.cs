using System.Collections.Generic;
using System.ArrayExtensions;
using System.Reflection;

namespace System
{
    public static class ObjectExtensions
    {
        private static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// A deep copy made by reflection: every object reached through fields and array elements is
        /// copied once, so shared references and cycles are kept within the copy. Strings, primitives,
        /// enums, delegates and types are shared with the original.
        /// </summary>
        public static T Copy<T>(this T original)
        {
            return (T)DeepCopy(original, new Dictionary<object, object>(new ReferenceEqualityComparer()));
        }

        private static bool IsShared(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Delegate).IsAssignableFrom(type) || typeof(Type).IsAssignableFrom(type);
        }

        private static object DeepCopy(object original, IDictionary<object, object> copies)
        {
            if (original == null)
            {
                return null;
            }
            Type type = original.GetType();
            if (IsShared(type))
            {
                return original;
            }
            object copy;
            if (copies.TryGetValue(original, out copy))
            {
                return copy;
            }
            copy = CloneMethod.Invoke(original, null);
            copies.Add(original, copy);

            Array array = copy as Array;
            if (array != null)
            {
                if (!IsShared(type.GetElementType()))
                {
                    array.ForEach((a, indices) => a.SetValue(DeepCopy(a.GetValue(indices), copies), indices));
                }
                return copy;
            }

            // Private fields of base classes are only listed on the class that declares them.
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsShared(field.FieldType))
                    {
                        continue;
                    }
                    field.SetValue(copy, DeepCopy(field.GetValue(original), copies));
                }
            }
            return copy;
        }
    }
}
