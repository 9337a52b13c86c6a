using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Matrox.Utilities
{
    /// <summary>Asynchronous log queue.</summary>
    public sealed class LogQueue<T> : IDisposable
    {
        /// <summary>
        /// Sentinel that tells the writer thread to stop. Any entry written with timestamp -1 ends
        /// the writer instead of being stored.
        /// </summary>
        private const long StopTimestamp = -1;

        private MemoryDataRing<T> memoryDataRing;
        private Thread writerThread;
        /// <summary>
        /// No bounded capacity is given, so Add never waits for room.
        /// </summary>
        private BlockingCollection<Tuple<long, T>> logCollection = new BlockingCollection<Tuple<long, T>>();
        private long lastSavedTimestamp;
        private object syncCloseTimeout = new object();
        /// <summary>
        /// Timeout waiting for the LogQueue to flush and finish execution.
        /// </summary>
        private TimeSpan closeTimeout = TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// Initializes a new instance of the <see cref="LogQueue{T}"/> class.
        /// </summary>
        public LogQueue()
        {
        }

        /// <summary>
        /// Gets or sets the close timeout.
        /// </summary>
        /// <value>The close timeout.</value>
        public TimeSpan CloseTimeout
        {
            get
            {
                lock (syncCloseTimeout)
                {
                    return closeTimeout;
                }
            }

            set
            {
                lock (syncCloseTimeout)
                {
                    closeTimeout = value;
                }
            }
        }

        /// <summary>
        /// Gets the latest timestamp for which data has been saved/buffered and is ready for read.
        /// </summary>
        public long LastTimestamp
        {
            get
            {
                // Reads the 64-bit value atomically; a plain long read can tear on 32-bit
                // processes. The exchange changes nothing, since it only replaces 0 with 0.
                return Interlocked.CompareExchange(ref lastSavedTimestamp, 0, 0);
            }
        }

        public bool IsAlive
        {
            get
            {
                // Only valid after Start, since writerThread is assigned there.
                return (writerThread.IsAlive && !logCollection.IsAddingCompleted);
            }
        }

        /// <summary>
        /// Asynchrounously writes an entry in the in-memory log.
        /// </summary>
        /// <param name="timestamp">The entry timestamp.</param>
        /// <param name="data">The entry data.</param>
        public void WriteEntry(long timestamp, T data)
        {
            // Non blocking Add tuple.
            logCollection.Add(new Tuple<long, T>(timestamp, data));
        }

        /// <summary>
        /// Reads all entries in the log since the specified timestamp.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns>The entries data</returns>
        public T[] GetEntriesSince(long timestamp)
        {
            // A timestamp newer than anything stored yields an empty array without touching the
            // ring.
            if (timestamp > Interlocked.CompareExchange(ref lastSavedTimestamp, 0, 0))
            {
                return new T[0];
            }

            return memoryDataRing.GetDataSince(timestamp);
        }

        /// <summary>
        /// Gets all entries between the timestamps specified.
        /// </summary>
        /// <param name="timestampBegin">Timestamp begin of the interval, inclusive.</param>
        /// <param name="timestampEnd">Timestamp end of the interval, exclusive.</param>
        /// <returns>The entries data</returns>
        public T[] GetEntriesFromInterval(long timestampBegin, long timestampEnd)
        {
            // An empty or reversed interval yields an empty array.
            if (timestampBegin >= timestampEnd)
            {
                return new T[0];
            }

            return memoryDataRing.GetDataFromInterval(timestampBegin, timestampEnd);
        }

        /// <summary>
        /// Returns latest log items, up to the specified size.
        /// Tries to get results as large as possible already saved in the circular buffer.
        /// </summary>
        /// <param name="size">The maximum size.</param>
        /// <returns>Latest datas</returns>
        public T[] GetLatestData(long size)
        {
            // For example, LastTimestamp 500 and size 100 give entries since 400. Sizes larger
            // than LastTimestamp clamp the start to 0.
            long timestampBegin = Math.Max(LastTimestamp - size, 0);
            return memoryDataRing.GetDataSince(timestampBegin);
        }

        /// <summary>
        /// Gets the latest data.
        /// </summary>
        /// <returns>Latest data.</returns>
        public T GetLatestData()
        {
            return memoryDataRing.RetrieveLastData();
        }

        /// <summary>
        /// Starts writing entries to memory.
        /// </summary>
        public void Start()
        {
            // Start thread for logging timestamp.
            memoryDataRing = new MemoryDataRing<T>(120);

            // The ring is assigned before the thread starts, so WriterThreadProc sees it.
            writerThread = new Thread(WriterThreadProc);
            writerThread.Name = "MemoryDataRingWriterThread";
            writerThread.Start();
        }

        /// <summary>
        /// Ends the write thread and complete adding entries to the log.
        /// </summary>
        public void Stop()
        {
            // Makes repeated Stop calls, and Dispose after Stop, skip the sentinel.
            if (logCollection != null && !logCollection.IsAddingCompleted)
            {
                // Another thread can complete adding between the check above and the Add below.
                // The Add then throws InvalidOperationException, which is caught.
                try
                {
                    // WriterThreadProc will take this and close the BlockingCollection when it gets here.
                    // Non blocking Add for this.
                    WriteEntry(StopTimestamp, default(T));

                    // Now block until it is done by checking logCollection.IsAddingCompleted.
                    // Wait maximum the thread shuold finish writing all he's left.                    
                    if (writerThread != null)
                    {
                        // Waits at most CloseTimeout for queued entries to be stored. Stop returns
                        // after that even if some entries were never written.
                        writerThread.Join(CloseTimeout);
                    }
                }
                catch (InvalidOperationException)
                {
                    // If we already add the stop (so bidirectionnal deadlock), thread will complete. 
                    // do nothing silently.
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        ///  Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        ///  Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        ///  <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only 
        ///                                     unmanaged resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();

                if (logCollection != null && (writerThread == null || !writerThread.IsAlive))
                {
                    logCollection.Dispose();
                    // Cleared so that a later Dispose or Stop skips the disposed collection.
                    logCollection = null;
                }
            }
        }

        /// <summary>
        /// Threading proc that takes in-memory log messages and stores them in the ring buffer.
        /// </summary>
        private void WriterThreadProc()
        {
            if (memoryDataRing != null)
            {
                // Blocks while the queue is empty and ends only once adding is completed and the
                // queue is drained.
                foreach (Tuple<long, T> tuple in logCollection.GetConsumingEnumerable())
                {
                    if (tuple.Item1 != StopTimestamp)
                    {
                        // Update timestamp first, then add to memory ring buffer.
                        Interlocked.Exchange(ref lastSavedTimestamp, tuple.Item1);

                        // Add to ring buffer, use as index the log timestamp (not wrapping).
                        // We leave the MemoryDataRing deal with the wrapping.
                        // This is possible only because we are using 64-bit values.
                        memoryDataRing.InsertData(tuple.Item1, tuple.Item2);
                    }
                    else
                    {
                        // After this, the consuming loop still drains entries already queued, then
                        // exits. Any later Add throws InvalidOperationException.
                        logCollection.CompleteAdding();
                    }
                }
            }
        }
    }
}
