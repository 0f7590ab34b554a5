// Stands in for UNET's SyncList<T> and SyncListStruct<T>: a list that reports its changes through
// Callback and writes/reads its items with SerializeItem/DeserializeItem.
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
        public enum Operation { OP_ADD, OP_CLEAR, OP_INSERT, OP_REMOVE, OP_REMOVEAT, OP_SET, OP_DIRTY }
        public delegate void SyncListChanged(Operation op, int itemIndex);

        readonly List<T> _items = new List<T>();

        public SyncListChanged Callback { get; set; }

        public abstract void SerializeItem(NetworkWriter writer, T item);
        public abstract T DeserializeItem(NetworkReader reader);

        void Changed(Operation op, int index) { if (Callback != null) Callback(op, index); }

        public int Count { get { return _items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public T this[int i]
        {
            get { return _items[i]; }
            set
            {
                bool changed = !EqualityComparer<T>.Default.Equals(_items[i], value);
                _items[i] = value;
                if (changed) Changed(Operation.OP_SET, i);
            }
        }

        public void Add(T item) { _items.Add(item); Changed(Operation.OP_ADD, _items.Count - 1); }
        public void Clear() { _items.Clear(); Changed(Operation.OP_CLEAR, 0); }
        public bool Contains(T item) { return _items.Contains(item); }
        public void CopyTo(T[] array, int index) { _items.CopyTo(array, index); }
        public int IndexOf(T item) { return _items.IndexOf(item); }
        public void Insert(int index, T item) { _items.Insert(index, item); Changed(Operation.OP_INSERT, index); }
        public bool Remove(T item)
        {
            int index = _items.IndexOf(item);
            if (index < 0) return false;
            _items.RemoveAt(index);
            Changed(Operation.OP_REMOVE, index);
            return true;
        }
        public void RemoveAt(int index) { _items.RemoveAt(index); Changed(Operation.OP_REMOVEAT, index); }
        public void Dirty(int index) { Changed(Operation.OP_DIRTY, index); }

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
        public T GetItem(int i) { return this[i]; }
        public new ushort Count { get { return (ushort)base.Count; } }
    }
}
