/*
 * A HashSet that serializes its contents as one list named 'setaslist' and rebuilds itself from it
 * with UnionWith, which drops duplicates. The comparer is not stored, so the default one applies
 * after loading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Utils
{
    [Serializable]
    public class SerializableSet<T> : HashSet<T>, ISerializable
    {
        public SerializableSet()
            : base()
        {
        }

        public SerializableSet(SerializationInfo info, StreamingContext context)
        {
            List<T> l = (List<T>)info.GetValue("setaslist", typeof(List<T>));
            this.UnionWith(l);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("setaslist", new List<T>(this), typeof(List<T>));
        }
    }
}
