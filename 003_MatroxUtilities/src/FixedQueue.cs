/*
 * A queue bounded by a capacity: Enqueue drops the oldest item once the count reaches the
 * capacity, and lowering Capacity trims the oldest items at once. Enqueue and TrimExcess hide the
 * Queue<T> members with new, so calls made through a Queue<T> reference bypass the limit.
 */
using System;
using System.Collections.Generic;

namespace Matrox.Utilities
{
    [Serializable]
    public class FixedQueue<T> : Queue<T>
    {
        private int capacity;

        public FixedQueue()
            : this(100)
        {
        }
        private object syncLock = new object();
        /// <summary>
        /// The capacity becomes the number of items copied in, so an empty collection gives
        /// capacity 0, and Enqueue then keeps a single item.
        /// </summary>
        public FixedQueue(IEnumerable<T> collection)
            : base(collection)
        {
            this.capacity = base.Count;
        }

        public FixedQueue(int capacity)
        {
            this.capacity = capacity;
        }

        public int Capacity
        {
            get { return capacity; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Capacity must be a positive integer value");
                }

                if (base.Count > value)
                {
                    int trimCount = base.Count - value;
                    for (int i = 0; i < trimCount; i++)
                    {
                        base.Dequeue();
                    }
                }

                capacity = value;
            }
        }

        /// <summary>
        /// Enqueue and Capacity take no lock themselves; callers sharing the queue across threads
        /// lock on this object.
        /// </summary>
        public object SyncLock
        {
            get { return syncLock; }
        }

        public new void Enqueue(T item)
        {
            if (base.Count > 0 && base.Count >= capacity)
            {
                base.Dequeue();
            }

            base.Enqueue(item);
        }

        public new void TrimExcess()
        {
            base.TrimExcess();
            capacity = base.Count;
        }
    }
}
