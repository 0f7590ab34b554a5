/*
 * A Dictionary that serializes itself through ISerializable as two parallel lists, 'keys' and
 * 'values', written in enumeration order. The deserialization constructor reads both lists back
 * and adds entry i as keys[i] to values[i].
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Utils
{
    [Serializable]
    public class SerializableDictionary<TKey,TValue> : Dictionary<TKey, TValue>, ISerializable
    {
        public SerializableDictionary()
            : base()
        {
        }

        public SerializableDictionary(SerializationInfo info, StreamingContext context)
        {
            List<TKey> k = (List<TKey>)info.GetValue("keys", typeof(List<TKey>));
            List<TValue> vs = (List<TValue>)info.GetValue("values", typeof(List<TValue>));
            // Different counts mean the pairing is lost, so the whole object is rejected with an
            // exception.
            if (k.Count != vs.Count)
            {
                throw new Exception(string.Format("Found {0} keys and {1} values in deserialized dictinoary", k.Count, vs.Count));
            }
            for (int i = 0; i < k.Count; i++) {
                // Add throws on a duplicate key. Entries are rebuilt with the default key
                // comparer, because no comparer is saved.
                this.Add(k[i], vs[i]);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            List<TKey> k = new List<TKey>();
            List<TValue> v = new List<TValue>();
            foreach (KeyValuePair<TKey, TValue> e in this)
            {
                k.Add(e.Key);
                v.Add(e.Value);
            }
            info.AddValue("keys", k, typeof(List<TKey>));
            info.AddValue("values", v, typeof(List<TValue>));
        }
    }
}
