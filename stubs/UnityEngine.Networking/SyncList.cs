// Stands in for UNET's SyncList<T> and SyncListStruct<T>: a list that writes/reads its items with
// SerializeItem/DeserializeItem.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    internal interface ISyncList
    {
        void WriteAll(NetworkWriter writer);
        void ReadAll(NetworkReader reader);
    }

    public abstract class SyncList<T> : IList<T>, ISyncList
    {
        readonly List<T> _items = new List<T>();

        public abstract void SerializeItem(NetworkWriter writer, T item);
        public abstract T DeserializeItem(NetworkReader reader);

        public int Count { get { return _items.Count; } }
        public bool IsReadOnly { get { return false; } }
        /// <summary>
        /// The indexer's setter and Add, Clear, Insert, Remove and RemoveAt only change the local
        /// list here; UNET's SyncList also sends each change as a message and calls its callback.
        /// </summary>
        public T this[int i]
        {
            get { return _items[i]; }
            set { _items[i] = value; }
        }

        public void Add(T item) { _items.Add(item); }
        public void Clear() { _items.Clear(); }
        public bool Contains(T item) { return _items.Contains(item); }
        public void CopyTo(T[] array, int index) { _items.CopyTo(array, index); }
        public int IndexOf(T item) { return _items.IndexOf(item); }
        public void Insert(int index, T item) { _items.Insert(index, item); }
        public bool Remove(T item) { return _items.Remove(item); }
        public void RemoveAt(int index) { _items.RemoveAt(index); }

        public IEnumerator<T> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }

        /// <summary>The whole list: the item count, then each item through SerializeItem.</summary>
        void ISyncList.WriteAll(NetworkWriter writer)
        {
            writer.Write((ushort)_items.Count);
            foreach (T item in _items) SerializeItem(writer, item);
        }
        void ISyncList.ReadAll(NetworkReader reader)
        {
            _items.Clear();
            int count = reader.ReadUInt16();
            for (int i = 0; i < count; i++) _items.Add(DeserializeItem(reader));
        }
    }

    public class SyncListStruct<T> : SyncList<T> where T : struct
    {
        public override void SerializeItem(NetworkWriter writer, T item) { }
        public override T DeserializeItem(NetworkReader reader) { return new T(); }
    }
}
