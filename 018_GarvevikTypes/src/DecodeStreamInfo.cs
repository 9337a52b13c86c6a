/*
 * Holds the settings of one decode stream (frame size, frame rate, audio switch and address) as a
 * value that can be serialized with protobuf-net or .NET serialization, compared member by member,
 * hashed and deep-cloned. The == operator, Equals(object) and the IEqualityComparer members all
 * lead into the typed Equals. GetHashCode mixes the same four members, so equal objects hash
 * alike. DeepClone builds a new instance and fills it through the protected overload, which clones
 * FrameSize and copies the other members by assignment.
 */
using ProtoBuf;
using Matrox.Utilities;
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvevik.Types
{
    [Serializable]
    [ProtoContract]
    public class DecodeStreamInfo : IEquatable<DecodeStreamInfo>, IEqualityComparer<DecodeStreamInfo>, IDeepCloneable
    {
        /// <summary>
        /// Protobuf tags 1, 2, 3 and 5 identify these members in serialized data; no member of this
        /// class uses tag 4.
        /// </summary>
        [ProtoMember(1)]
        public Size FrameSize { get; set; }

        [ProtoMember(2)]
        public bool AudioOn { get; set; }

        [ProtoMember(3)]
        public string Address { get; set; }

        [ProtoMember(5)]
        public double FrameRate { get; set; }

        #region Constructor
        /// <summary>
        /// Starts with a fresh Size and an empty Address, so a default instance carries no null
        /// members.
        /// </summary>
        public DecodeStreamInfo()
        {
            FrameSize = new Size();
            Address = string.Empty;
        }
        #endregion

        #region Operators, Equality and HashCode
        public static bool operator ==(DecodeStreamInfo left, DecodeStreamInfo right)
        {
            // Uses ReferenceEquals rather than == so that the null test does not call this
            // operator again and recurse.
            if (Object.ReferenceEquals(left, null))
            {
                return Object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(DecodeStreamInfo left, DecodeStreamInfo right)
        {
            return !(left == right);
        }


        public override bool Equals(Object obj)
        {
            return Equals(obj as DecodeStreamInfo);
        }

        public bool Equals(DecodeStreamInfo other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance and the answer is the same whichever side is asked first.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // FrameRate is a double compared exactly, so rates that differ only by rounding count
            // as different.
            bool equal = FrameSize == other.FrameSize
                && FrameRate == other.FrameRate
                && AudioOn == other.AudioOn
                && Address == other.Address;

            return equal;
        }

        public override int GetHashCode()
        {
            // Multiply-and-add hash with seed 17 and factor 23. If FrameRate hashes to h, the
            // first step gives 17 * 23 + h = 391 + h, and each later member multiplies the running
            // value by 23 before adding its own hash. In the default unchecked context, int
            // overflow wraps silently.
            int hashCode = 17;
            hashCode = hashCode * 23 + FrameRate.GetHashCode();
            hashCode = hashCode * 23 + AudioOn.GetHashCode();

            if (FrameSize != null)
            {
                hashCode = hashCode * 23 + FrameSize.GetHashCode();
            }
            // A null Address and an empty Address both add nothing, so they give the same hash.
            if (!string.IsNullOrEmpty(Address))
            {
                hashCode = hashCode * 23 + Address.GetHashCode();
            }
            return hashCode;
        }

        /// <summary>
        /// The first argument must not be null, since its own Equals is called.
        /// </summary>
        public bool Equals(DecodeStreamInfo decoderStreamInfo1, DecodeStreamInfo decoderStreamInfo2)
        {
            return decoderStreamInfo1.Equals(decoderStreamInfo2);
        }

        public int GetHashCode(DecodeStreamInfo decoderStreamInfo)
        {
            return decoderStreamInfo.GetHashCode();
        }
        #endregion

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            string nullString = "null";

            builder.Append("FrameSize: ").Append(FrameSize != null ? FrameSize.ToString() : nullString);
            builder.Append("FrameRate: ").AppendLine(FrameRate.ToString());
            builder.Append("AudioOn: ").AppendLine(AudioOn.ToString());
            builder.Append("Address: ").AppendLine(Address != null ? Address : nullString);

            return builder.ToString();
        }

        public virtual object DeepClone()
        {
            return DeepClone(new DecodeStreamInfo());
        }

        /// <summary>
        /// Returns null when given null; otherwise it fills obj and returns it, which lets a
        /// subclass pass in an instance of its own type.
        /// </summary>
        protected DecodeStreamInfo DeepClone(DecodeStreamInfo obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.FrameSize = FrameSize != null ? FrameSize.DeepClone() as Size : null;
            obj.FrameRate = FrameRate;
            obj.AudioOn = AudioOn;
            // Strings are immutable, so sharing the Address reference is enough for a deep copy.
            obj.Address = Address;

            return obj;
        }
    }
}
