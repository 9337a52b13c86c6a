/*
 * Keeps the latest timestamped values in a fixed array used as a ring: InsertData overwrites the
 * oldest slot and advances the write index, wrapping to 0 at the end. Queries scan the written
 * slots from newest to oldest through the ranges built by GetBackwardScanRanges and return matches
 * oldest first. The ring also remembers the slot holding the largest timestamp seen, which
 * RetrieveLastData returns.
 */
using System;
using System.Collections.Generic;

namespace Matrox.Utilities
{
    public sealed class MemoryDataRing<T>
    {
        public MemoryDataRing(int capacity)
        {
            elements = new RingElement<T>[capacity];
            for (int i = 0; i < capacity; i++)
            {
                elements[i] = new RingElement<T>();
            }
        }

        internal MemoryDataRing() : this(0){ }

        public void InsertData(long timestamp, T data)
        {
            RingElement<T> ringElement = elements[nextWriteIndex];
            ringElement.TimeStamp = timestamp;
            ringElement.Data = data;
            // Only a strictly larger timestamp moves the latest index, so with equal timestamps
            // the earlier slot stays the latest.
            if (latestTimestamp < ringElement.TimeStamp)
            {
                latestTimestamp = ringElement.TimeStamp;
                latestTimestampIndex = nextWriteIndex;
            }

            nextWriteIndex++;
            if (nextWriteIndex >= elements.Length)
            {
                nextWriteIndex = 0;
                isWrappedAround = true;
            }

            isEmpty = false;
        }

        public T[] GetDataSince(long timestamp)
        {
            return GetDataFromInterval(timestamp, Int64.MaxValue);
        }

        public T[] GetDataFromInterval(long timestampBegin, long timestampEnd)
        {
            // The arguments may come in either order; the interval is [tsBegin, tsEnd) with tsEnd
            // excluded, so GetDataSince leaves out an element stamped Int64.MaxValue.
            long tsEnd = Math.Max(timestampBegin, timestampEnd);
            long tsBegin = Math.Min(timestampBegin, timestampEnd);

            List<T> data = new List<T>();
            IndexRange[] indexRanges = GetBackwardScanRanges();
            bool finished = false;

            // We look for 10 (arbitrary) elements past tsBegin in case we find temporally unordered values within the  
            // scan ranges. The search totally breaks down if we have an unordered group of value larger than 10.
            int outOfRangeCount = 10;
            for (int i = 0; (!finished) && (i < indexRanges.Length); i++)
            {
                for (int j = indexRanges[i].End; (!finished) && (j >= indexRanges[i].Start); j--)
                {
                    RingElement<T> ringElement = elements[j];
                    if (ringElement.TimeStamp < tsEnd)
                    {
                        if (ringElement.TimeStamp >= tsBegin)
                        {
                            // Inserting at the front turns the newest-first scan into an
                            // oldest-first result.
                            data.Insert(0, ringElement.Data);
                        }
                        else
                        {
                            // Only elements older than tsBegin count toward the stop; elements at
                            // or after tsEnd are skipped without counting.
                            if (--outOfRangeCount == 0)
                            {
                                finished = true;
                            }
                        }
                    }
                }
            }

            return data.ToArray();
        }

        public T RetrieveLastData()
        {
            if (latestTimestampIndex >= 0)
            {
                RingElement<T> ringElement = elements[latestTimestampIndex];
                return ringElement.Data;
            }
            else
                return default(T);
        }

        /// <summary>
        /// For capacity 5 after 7 inserts, nextWriteIndex is 2 and the ranges are [0,1] then [2,4],
        /// scanned as slots 1,0,4,3,2, newest to oldest. When the write index has just wrapped to
        /// 0, the first range is [0,-1] and is skipped.
        /// </summary>
        private IndexRange[] GetBackwardScanRanges()
        {
            List<IndexRange> ranges = new List<IndexRange>();
            if (!isEmpty)
            {
                ranges.Add(new IndexRange(0, nextWriteIndex - 1));
                if (isWrappedAround)
                {
                    ranges.Add(new IndexRange(nextWriteIndex, elements.Length - 1));
                }
            }

            return ranges.ToArray();
        }

        private struct IndexRange
        {
            public IndexRange(int start, int end)
            {
                this.Start = start;
                this.End = end;
            }

            public int Start;
            public int End;
        }

        private class RingElement<U>
        {
            public long TimeStamp { get; set; }
            public U Data { get; set; }
        }

        private RingElement<T>[] elements;
        private int nextWriteIndex;
        private bool isWrappedAround;
        
        /// <summary>
        /// Stays -1 until the first insert, so RetrieveLastData returns default(T) on an empty
        /// ring.
        /// </summary>
        private int latestTimestampIndex = -1;
        private long latestTimestamp = long.MinValue;
        private bool isEmpty = true;
    }
}
