/*
 * Each call takes the lock on the inner set, so Add, Contains and Remove never overlap.
 */
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>A HashSet whose operations are serialized on one lock.</summary>
    internal class SynchronizedHashSet<T>
    {
        /// <summary>
        /// This private set is also the lock object, so no outside code can take the lock.
        /// </summary>
        private readonly HashSet<T> set = new HashSet<T>();

        public bool Add(T item)
        {
            lock (set) return set.Add(item);
        }

        public bool Contains(T item)
        {
            lock (set) return set.Contains(item);
        }

        public bool Remove(T item)
        {
            lock (set) return set.Remove(item);
        }
    }
}
