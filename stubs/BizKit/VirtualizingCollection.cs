// Replaces the outside library BizKit (not served by any package registry): a list whose items are created on demand.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BizKit.Data.Tools
{
    public class VirtualizingCollection<TItem, TSource> : IList<TItem>, IList
    {
        private readonly IList<TSource> _source;
        private readonly Func<TSource, TItem> _create;
        private readonly Dictionary<int, TItem> _items = new Dictionary<int, TItem>();

        public VirtualizingCollection(IList<TSource> source, Func<TSource, TItem> create)
        {
            _source = source;
            _create = create;
        }

        public int Count
        {
            get { return _source.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        bool IList.IsFixedSize
        {
            get { return true; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        public TItem this[int index]
        {
            get
            {
                if (!_items.TryGetValue(index, out var item))
                    _items[index] = item = _create(_source[index]);
                return item;
            }
            set { throw ReadOnly(); }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw ReadOnly(); }
        }

        public int IndexOf(TItem item)
        {
            return _items.Where(pair => Equals(pair.Value, item)).Select(pair => pair.Key).DefaultIfEmpty(-1).First();
        }

        int IList.IndexOf(object value)
        {
            return value is TItem item ? IndexOf(item) : -1;
        }

        public bool Contains(TItem item)
        {
            return IndexOf(item) >= 0;
        }

        bool IList.Contains(object value)
        {
            return ((IList)this).IndexOf(value) >= 0;
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            ((ICollection)this).CopyTo(array, arrayIndex);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            for (var i = 0; i < Count; i++)
                array.SetValue(this[i], index + i);
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ICollection<TItem>.Add(TItem item)
        {
            throw ReadOnly();
        }

        int IList.Add(object value)
        {
            throw ReadOnly();
        }

        void IList<TItem>.Insert(int index, TItem item)
        {
            throw ReadOnly();
        }

        void IList.Insert(int index, object value)
        {
            throw ReadOnly();
        }

        bool ICollection<TItem>.Remove(TItem item)
        {
            throw ReadOnly();
        }

        void IList.Remove(object value)
        {
            throw ReadOnly();
        }

        void IList<TItem>.RemoveAt(int index)
        {
            throw ReadOnly();
        }

        void IList.RemoveAt(int index)
        {
            throw ReadOnly();
        }

        void ICollection<TItem>.Clear()
        {
            throw ReadOnly();
        }

        void IList.Clear()
        {
            throw ReadOnly();
        }

        private static NotSupportedException ReadOnly()
        {
            return new NotSupportedException("The collection is read-only.");
        }
    }
}
