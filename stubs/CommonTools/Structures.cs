// Stand-in for the outside CommonTools library (namespace CommonTools.Structures): only what src/ uses.
using System.Collections.Generic;

namespace CommonTools.Structures
{
    /// <summary>
    /// A thread-safe queue that is walked round and round: TryGetNextItem hands out the item at the
    /// head and puts it back at the tail, so every item comes up in turn until it is removed.
    /// </summary>
    public class CircularConcurrentQueue<T>
    {
        private readonly LinkedList<T> _items = new LinkedList<T>();
        private readonly object _sync = new object();

        public void Enqueue(T item)
        {
            lock (_sync)
            {
                _items.AddLast(item);
            }
        }

        /// <summary>
        /// Takes the next item in turn; false when the queue is empty.
        /// </summary>
        public bool TryGetNextItem(out T item)
        {
            lock (_sync)
            {
                var first = _items.First;
                if (first == null)
                {
                    item = default(T);
                    return false;
                }

                _items.RemoveFirst();
                _items.AddLast(first);
                item = first.Value;
                return true;
            }
        }

        /// <summary>
        /// Removes every occurrence of the item; false when there was none.
        /// </summary>
        public bool RemoveItem(T item)
        {
            var comparer = EqualityComparer<T>.Default;
            var removed = false;
            lock (_sync)
            {
                var node = _items.First;
                while (node != null)
                {
                    var next = node.Next;
                    if (comparer.Equals(node.Value, item))
                    {
                        _items.Remove(node);
                        removed = true;
                    }
                    node = next;
                }
            }
            return removed;
        }
    }
}
