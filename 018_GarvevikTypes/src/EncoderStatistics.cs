/*
 * Extends device statistics with the statistics of one encoding stream, giving the pair
 * serializable member-wise equality and deep cloning. Every equality path narrows to the typed
 * Equals, including the override that takes a DeviceStatistics. The typed Equals asks the base
 * class to compare the inherited part, then compares StreamStatistics. Cloning lets the base class
 * copy its part into the new object before the stream statistics are cloned in.
 */
using ProtoBuf;
using Matrox.Utilities;
using System;
using System.Collections.Generic;

namespace Garvevik.Types
{
    [Serializable]
    [ProtoContract]
    public class EncoderStatistics : DeviceStatistics, IEqualityComparer<EncoderStatistics>, IEquatable<EncoderStatistics>
    {
        [ProtoMember(1)]
        public EncodingStreamStatistics StreamStatistics { get; set; }

        #region Operators, Equality and HashCode
        public static bool operator ==(EncoderStatistics left, EncoderStatistics right)
        {
            if (Object.ReferenceEquals(left, null))
            {
                return Object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(EncoderStatistics left, EncoderStatistics right)
        {
            return !(left == right);
        }


        public override bool Equals(Object obj)
        {
            return Equals(obj as EncoderStatistics);
        }

        /// <summary>
        /// Overrides the base overload so that a comparison made through a DeviceStatistics
        /// reference still checks StreamStatistics. Anything that is not an EncoderStatistics gives
        /// false.
        /// </summary>
        public override bool Equals(DeviceStatistics other)
        {
            return Equals(other as EncoderStatistics);
        }

        public bool Equals(EncoderStatistics other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // StreamStatistics is compared with its == operator, which treats two nulls as equal
            // and otherwise calls EncodingStreamStatistics.Equals.
            bool equal = base.Equals(other)
                && StreamStatistics == other.StreamStatistics;

            return equal;
        }

        public override int GetHashCode()
        {
            // Builds on the base hash; a null StreamStatistics adds nothing.
            int hashCode = base.GetHashCode();

            if (StreamStatistics != null)
            {
                hashCode = hashCode * 23 + StreamStatistics.GetHashCode();
            }
            return hashCode;
        }

        /// <summary>
        /// This comparer accepts nulls: two nulls are equal, and a null never equals a non-null
        /// instance.
        /// </summary>
        public bool Equals(EncoderStatistics encoderStatistics1, EncoderStatistics encoderStatistics2)
        {
            if (encoderStatistics1 != null)
            {
                return encoderStatistics1.Equals(encoderStatistics2);
            }

            return encoderStatistics2 == null;
        }

        public int GetHashCode(EncoderStatistics encoderStatistics)
        {
            if (encoderStatistics != null)
            {
                return encoderStatistics.GetHashCode();
            }
            // A null instance hashes to 0.
            return 0;
        }
        #endregion

        #region ICloneable
        public override object DeepClone()
        {
            return DeepClone(new EncoderStatistics());
        }

        protected EncoderStatistics DeepClone(EncoderStatistics obj)
        {
            if (obj == null)
            {
                return null;
            }
            // Lets the base class copy the inherited members into obj before the stream statistics
            // are set.
            base.DeepClone(obj);
            if (StreamStatistics != null)
            {
                obj.StreamStatistics = StreamStatistics.DeepClone() as EncodingStreamStatistics;
            }
            else
            {
                obj.StreamStatistics = null;
            }
            return obj;
        }
        #endregion
    }
}
