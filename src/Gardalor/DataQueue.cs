/*
 * Keeps items in a first-in-first-out Queue<T> and supplies the storage hooks that DataQueueBase
 * calls while it holds SyncObj. The base class decides when to add, remove, trim or clear, and
 * this class only acts on Items. Items that implement IReferencedData are disposed when they leave
 * by clearing or trimming rather than by being dequeued. After disposal Items is null, and the
 * count members report zero instead of failing.
 */
using System;
using System.Collections.Generic;

namespace Gardalor
{
    public class DataQueue<T> : DataQueueBase<T>
    {
        protected Queue<T> Items;

        public DataQueue(int maxItemsSize, bool needFullDecode = false, bool isVisualizatorQueue = false)
            : this(maxItemsSize, null, needFullDecode, isVisualizatorQueue)
        {
        }

        public DataQueue(int maxItemsSize, string groupName, bool needFullDecode = false, bool isVisualizatorQueue = false)
            : this(maxItemsSize, int.MaxValue, groupName, needFullDecode, isVisualizatorQueue)
        {
        }

        public DataQueue(int maxItemsSize, int denyToEnqueueSize, string groupName, bool needFullDecode = false, bool isVisualizatorQueue = false)
            : base(maxItemsSize, denyToEnqueueSize, groupName, needFullDecode, isVisualizatorQueue)
        {
            // Initial capacity is twice the limit, so the one-item overshoot that Enqueue allows
            // before trimming fits without the queue growing.
            Items = new Queue<T>(maxItemsSize * 2);
        }

        protected override void _Clear()
        {
            // Only items that implement IReferencedData are disposed; other items are simply
            // dropped by Items.Clear.
            foreach (var o in Items)
            {
                var data = o as IReferencedData;
                if (data != null)
                    data.Dispose();
            }
            Items.Clear();
        }

        protected override bool _Shrink()
        {
            bool cleared = false;

            // Removes the oldest items until Count is at most MaxItemsSize: with a limit of 10 and
            // 12 items, two are removed and true is returned, while a queue already within the
            // limit returns false.
            while (Items.Count > MaxItemsSize)
            {
                var data = Items.Dequeue() as IReferencedData;
                if (data != null)
                    data.Dispose();
                cleared = true;
            }

            return cleared;
        }

        protected override bool _TryEnqueue(T data)
        {
            Items.Enqueue(data);
            return true;
        }
        
        protected override T _Dequeue()
        {
            return Items.Dequeue();
        }

        protected override int _Count
        {
            get
            {
                // Reads the field once because _Dispose sets Items to null, and a disposed queue
                // then counts as empty.
                var queue = Items;
                return queue != null ? queue.Count : 0;
            }
        }

        protected override void _Dispose()
        {
            if (Items != null)
            {
                _Clear();
                Items = null;
            }
        }

        /// <summary>
        /// Counts the matching items under SyncObj, so the predicate runs while the lock is held;
        /// gives 0 once the queue is disposed.
        /// </summary>
        public int PositiveConditionCount(Func<T, bool> predicate)
        {
            lock (SyncObj)
            {
                int count = 0;
                if (Items != null)
                {
                    foreach (var element in Items)
                    {
                        if (predicate(element))
                            count++;
                    }
                }
                return count;
            }
        }
    }
}
