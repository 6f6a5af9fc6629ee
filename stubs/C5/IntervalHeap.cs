// Stand-in for the C5 collections library (not served by NuGet): the priority queue
// members that SOLRELIO calls (Add with a handle, Count, DeleteMin, Find, Delete, enumeration).
// Items are ordered by their IComparable<T>; equal items leave in the order they came.
namespace C5
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Identifies one item held in a priority queue.
    /// </summary>
    public interface IPriorityQueueHandle<T>
    {
    }

    /// <summary>
    /// A priority queue whose items can be found and deleted through their handles.
    /// </summary>
    public interface IPriorityQueue<T> : IEnumerable<T>
    {
        int Count { get; }
        bool Add(ref IPriorityQueueHandle<T> handle, T item);
        T DeleteMin();
        bool Find(IPriorityQueueHandle<T> handle, out T item);
        T Delete(IPriorityQueueHandle<T> handle);
    }

    /// <summary>
    /// Priority queue kept as a list of handles; the least item is taken first.
    /// </summary>
    public class IntervalHeap<T> : IPriorityQueue<T>
    {
        private sealed class Handle : IPriorityQueueHandle<T>
        {
            public T Item;
        }

        private readonly List<Handle> _Items = new List<Handle>();
        private readonly IComparer<T> _Comparer = Comparer<T>.Default;

        public int Count
        {
            get { return _Items.Count; }
        }

        public bool Add(ref IPriorityQueueHandle<T> handle, T item)
        {
            Handle entry = new Handle { Item = item };
            _Items.Add(entry);
            handle = entry;
            return true;
        }

        public T DeleteMin()
        {
            if (_Items.Count == 0)
                throw new InvalidOperationException("Priority queue is empty");
            int least = 0;
            for (int index = 1; index < _Items.Count; index++)
            {
                if (_Comparer.Compare(_Items[index].Item, _Items[least].Item) < 0)
                    least = index;
            }
            T item = _Items[least].Item;
            _Items.RemoveAt(least);
            return item;
        }

        public bool Find(IPriorityQueueHandle<T> handle, out T item)
        {
            Handle entry = handle as Handle;
            if (entry != null && _Items.Contains(entry))
            {
                item = entry.Item;
                return true;
            }
            item = default(T);
            return false;
        }

        public T Delete(IPriorityQueueHandle<T> handle)
        {
            Handle entry = handle as Handle;
            if (entry == null || !_Items.Remove(entry))
                throw new InvalidOperationException("Invalid handle");
            return entry.Item;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (Handle entry in _Items.ToArray())
                yield return entry.Item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
