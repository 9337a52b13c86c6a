/*
 * Records the counters of one encoding stream as a serializable value: its state, elapsed time,
 * bit and frame counts for the last second, and running totals. Equals compares every member with
 * ==, and GetHashCode mixes all of them in, so equal instances hash alike. The == operator,
 * Equals(object) and the IEqualityComparer members all route to the typed Equals. DeepClone copies
 * all six members by assignment into a new instance.
 */
using ProtoBuf;
using Matrox.Utilities;
using System;
using System.Collections.Generic;

namespace Garvevik.Types
{
    [Serializable]
    [ProtoContract]
    public class EncodingStreamStatistics : IEqualityComparer<EncodingStreamStatistics>, IEquatable<EncodingStreamStatistics>,IDeepCloneable
    {
        /// <summary>
        /// Protobuf tags 1 to 6 follow declaration order and are how serialized data is matched
        /// back to these members.
        /// </summary>
        [ProtoMember(1)]
        public EncoderState CurrentState { get; set; }

        [ProtoMember(2)]
        public long ElapsedTime { get; set; }

        /// <summary>
        /// The last-second counts and the running totals are separate members; nothing in this
        /// class derives one from the other.
        /// </summary>
        [ProtoMember(3)]
        public long BitCountInLastSecond { get; set; }

        [ProtoMember(4)]
        public long FrameCountInLastSecond { get; set; }

        [ProtoMember(5)]
        public long TotalBitCount { get; set; }

        [ProtoMember(6)]
        public long TotalFrameCount { get; set; }


        #region Operators, Equality and HashCode
        public static bool operator ==(EncodingStreamStatistics left, EncodingStreamStatistics right)
        {
            // ReferenceEquals keeps the null test from recursing into this operator; two nulls
            // compare equal.
            if (Object.ReferenceEquals(left, null))
            {
                return Object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(EncodingStreamStatistics left, EncodingStreamStatistics right)
        {
            return !(left == right);
        }


        public override bool Equals(Object obj)
        {
            return Equals(obj as EncodingStreamStatistics);
        }

        public bool Equals(EncodingStreamStatistics other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Only the exact same runtime type can be equal, which keeps the result the same in
            // both directions.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // All six members must match; the chain stops at the first difference.
            bool equal = this.CurrentState == other.CurrentState
                && this.ElapsedTime == other.ElapsedTime
                && this.TotalBitCount == other.TotalBitCount
                && this.TotalFrameCount == other.TotalFrameCount
                && this.BitCountInLastSecond == other.BitCountInLastSecond
                && this.FrameCountInLastSecond == other.FrameCountInLastSecond;

            return equal;
        }

        public override int GetHashCode()
        {
            // Seed 17, factor 23. If every counter is 0 and CurrentState hashes to s, each later
            // step only multiplies by 23, giving (17 * 23 + s) * 23^5 = (391 + s) * 23^5 in
            // wrapping int arithmetic.
            int hashCode = 17;

            hashCode = hashCode * 23 + CurrentState.GetHashCode();
            hashCode = hashCode * 23 + ElapsedTime.GetHashCode();
            hashCode = hashCode * 23 + TotalBitCount.GetHashCode();
            hashCode = hashCode * 23 + TotalFrameCount.GetHashCode();
            hashCode = hashCode * 23 + BitCountInLastSecond.GetHashCode();
            hashCode = hashCode * 23 + FrameCountInLastSecond.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// encodingStreamStatistics1 must be non-null, since its own Equals is called.
        /// </summary>
        public bool Equals(EncodingStreamStatistics encodingStreamStatistics1, EncodingStreamStatistics encodingStreamStatistics2)
        {
            return encodingStreamStatistics1.Equals(encodingStreamStatistics2);
        }

        public int GetHashCode(EncodingStreamStatistics encodingStreamStatistics)
        {
            return encodingStreamStatistics.GetHashCode();
        }
        #endregion

        #region IDeepCloneable
        /// <summary>
        /// Not virtual, so it always produces an instance of this class.
        /// </summary>
        public object DeepClone()
        {
            return DeepClone(new EncodingStreamStatistics());
        }

        /// <summary>
        /// Returns null for null input; otherwise it overwrites all six members of obj and returns
        /// it.
        /// </summary>
        protected EncodingStreamStatistics DeepClone(EncodingStreamStatistics obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.CurrentState = this.CurrentState;
            obj.ElapsedTime = this.ElapsedTime;
            obj.TotalBitCount = this.TotalBitCount;
            obj.TotalFrameCount = this.TotalFrameCount;
            obj.BitCountInLastSecond = this.BitCountInLastSecond;
            obj.FrameCountInLastSecond = this.FrameCountInLastSecond;

            return obj;
        }
        #endregion
    }
}
