/*
 * Records the counters of one decoding stream as a serializable value: its state, its id, elapsed
 * time, and totals for bits, frames, packets, dropped packets, incomplete frames and late frames.
 * Equals compares every member with ==, and GetHashCode mixes the same nine members in a fixed
 * order, so equal instances hash alike. The IEqualityComparer members hand off to the instance
 * Equals and GetHashCode. DeepClone copies each member by assignment into a new instance.
 */
using ProtoBuf;
using Matrox.Utilities;
using System;
using System.Collections.Generic;

namespace Garvevik.Types
{
    [Serializable]
    [ProtoContract]
    public class DecodingStreamStatistics : IEqualityComparer<DecodingStreamStatistics>, IEquatable<DecodingStreamStatistics>, IDeepCloneable
    {
        /// <summary>
        /// Protobuf tags 1 to 9 follow declaration order and are how serialized data is matched
        /// back to these members.
        /// </summary>
        [ProtoMember(1)]
        public DecoderState CurrentState { get; set; }

        [ProtoMember(2)]
        public DecodeStreamId StreamId { get; set; }

        [ProtoMember(3)]
        public long ElapsedTime { get; set; }

        [ProtoMember(4)]
        public long TotalBitCount { get; set; }

        [ProtoMember(5)]
        public long TotalFrameCount { get; set; }

        [ProtoMember(6)]
        public long TotalPacketCount { get; set; }

        [ProtoMember(7)]
        public long DroppedPacketCount { get; set; }


        [ProtoMember(8)]
        public long IncompleteFrameCount { get; set; }


        [ProtoMember(9)]
        public long LateFrameCount { get; set; }

        #region Operators, Equality and HashCode
        public static bool operator ==(DecodingStreamStatistics left, DecodingStreamStatistics right)
        {
            // ReferenceEquals avoids calling this operator recursively while checking for null.
            if (Object.ReferenceEquals(left, null))
            {
                return Object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(DecodingStreamStatistics left, DecodingStreamStatistics right)
        {
            return !(left == right);
        }


        public override bool Equals(Object obj)
        {
            return Equals(obj as DecodingStreamStatistics);
        }

        public bool Equals(DecodingStreamStatistics other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }
            // Only the exact same runtime type can be equal, so Equals gives the same answer in
            // both directions.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // All nine members must match; the && chain stops at the first difference.
            bool equal = CurrentState == other.CurrentState
                && StreamId == other.StreamId
                && ElapsedTime == other.ElapsedTime
                && TotalBitCount == other.TotalBitCount
                && TotalFrameCount == other.TotalFrameCount
                && TotalPacketCount == other.TotalPacketCount
                && DroppedPacketCount == other.DroppedPacketCount
                && IncompleteFrameCount == other.IncompleteFrameCount
                && LateFrameCount == other.LateFrameCount;

            return equal;
        }

        public override int GetHashCode()
        {
            // Each step computes hash * 23 + member hash, starting from 17. If CurrentState hashes
            // to 2, the first step gives 17 * 23 + 2 = 393, and that value is multiplied by 23
            // before StreamId's hash is added; int overflow wraps.
            int hashCode = 17;

            hashCode = hashCode * 23 + CurrentState.GetHashCode();
            hashCode = hashCode * 23 + StreamId.GetHashCode();
            hashCode = hashCode * 23 + ElapsedTime.GetHashCode();
            hashCode = hashCode * 23 + TotalBitCount.GetHashCode();
            hashCode = hashCode * 23 + TotalFrameCount.GetHashCode();
            hashCode = hashCode * 23 + TotalPacketCount.GetHashCode();
            hashCode = hashCode * 23 + DroppedPacketCount.GetHashCode();
            hashCode = hashCode * 23 + IncompleteFrameCount.GetHashCode();
            hashCode = hashCode * 23 + LateFrameCount.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// The first argument must be non-null, since its Equals is called directly.
        /// </summary>
        public bool Equals(DecodingStreamStatistics decodingStreamStatistics1, DecodingStreamStatistics decodingStreamStatistics2)
        {
            return decodingStreamStatistics1.Equals(decodingStreamStatistics2);
        }

        public int GetHashCode(DecodingStreamStatistics decodingStreamStatistics)
        {
            return decodingStreamStatistics.GetHashCode();
        }
        #endregion

        #region IDeepCloneable
        /// <summary>
        /// Not virtual, so it always produces an instance of this class.
        /// </summary>
        public object DeepClone()
        {
            return DeepClone(new DecodingStreamStatistics());
        }

        /// <summary>
        /// Returns null when passed null; otherwise it overwrites every member of obj and returns
        /// it.
        /// </summary>
        protected DecodingStreamStatistics DeepClone(DecodingStreamStatistics obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.CurrentState = CurrentState;
            obj.StreamId = StreamId;
            obj.ElapsedTime = ElapsedTime;
            obj.TotalBitCount = TotalBitCount;
            obj.TotalFrameCount = TotalFrameCount;
            obj.TotalPacketCount = TotalPacketCount;
            obj.DroppedPacketCount = DroppedPacketCount;
            obj.IncompleteFrameCount = IncompleteFrameCount;
            obj.LateFrameCount = LateFrameCount;

            return obj;
        }
        #endregion
    }
}
