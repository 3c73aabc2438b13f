// Stand-in for the Foundation data-binding library (outside code): ObservableList<T> and IObservableCollection, a list that tells list binders about every change.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Foundation.Databinding
{
    public interface IObservableCollection : IEnumerable
    {
        event Action<object> OnObjectAdd;
        event Action<int, object> OnObjectInsert;
        event Action<object> OnObjectRemove;
        event Action OnClear;
        IEnumerable<object> GetObjects();
    }

    [Serializable]
    public class ObservableList<T> : IObservableCollection, IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        [field: NonSerialized]
        public event Action<object> OnObjectAdd;
        [field: NonSerialized]
        public event Action<int, object> OnObjectInsert;
        [field: NonSerialized]
        public event Action<object> OnObjectRemove;
        [field: NonSerialized]
        public event Action OnClear;

        public int Count
        {
            get { return _items.Count; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
        }

        public void Add(T item)
        {
            _items.Add(item);
            OnObjectAdd?.Invoke(item);
        }

        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
            OnObjectInsert?.Invoke(index, item);
        }

        public bool Remove(T item)
        {
            if (!_items.Remove(item))
            {
                return false;
            }
            OnObjectRemove?.Invoke(item);
            return true;
        }

        public void Clear()
        {
            _items.Clear();
            OnClear?.Invoke();
        }

        public bool Contains(T item)
        {
            return _items.Contains(item);
        }

        /// <summary>
        /// A copy, so the list may change while a binder walks it.
        /// </summary>
        public IEnumerable<object> GetObjects()
        {
            var copy = new object[_items.Count];
            for (int i = 0; i < copy.Length; i++)
            {
                copy[i] = _items[i];
            }
            return copy;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
