/*
 * Gives each key its own first-come, first-served QueuedLock, created on the first Enter and kept
 * in the dictionary from then on. The dictionary lock is held only to find or add the entry and is
 * released before waiting. A thread blocked on one key therefore doesn't hold up Enter or Exit on
 * other keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Matrox.Utilities
{
    public sealed class QueuedLockDictionary<TKey>
    {
        private object dictSyncLock = new object();        
        private Dictionary<TKey, QueuedLock> locksByKey = new Dictionary<TKey, QueuedLock>();

        #region Public methods
        public void Enter(TKey key)
        {
            QueuedLock queuedLock;
            lock (dictSyncLock)
            {
                if (!locksByKey.TryGetValue(key, out queuedLock))
                {
                    queuedLock = new QueuedLock();
                    locksByKey.Add(key, queuedLock);
                }
            }
            queuedLock.Enter();
        }

        public void Exit(TKey key)
        {
            QueuedLock queuedLock;
            lock (dictSyncLock)
            {
                if (!locksByKey.TryGetValue(key, out queuedLock))
                {
                    // Exit on a key that never had an Enter throws SynchronizationLockException.
                    throw new SynchronizationLockException(String.Format(CultureInfo.InvariantCulture, "Lock key {0} not present in the QueuedLockDictionary", key));
                }

            }

            queuedLock.Exit();
        }
        #endregion
    }
}
