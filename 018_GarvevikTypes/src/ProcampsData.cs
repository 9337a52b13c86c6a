/*
 * Holds four integer picture-adjustment values with value semantics. Equality, hashing, text
 * output and cloning each use all four values. The hash and the text follow the order Brightness,
 * Contrast, Saturation, Hue, while the protobuf tags number Hue first. The declaration and tag
 * order can therefore be changed without affecting the hash, but changing the tags changes the
 * serialized layout.
 */
using System;
using System.Text;

using ProtoBuf;

namespace Garvevik.Types
{
    [ProtoBuf.ProtoContractAttribute()]
    [System.Serializable()]
    public class ProcampsData : System.IEquatable<ProcampsData>, Matrox.Utilities.IDeepCloneable
    {
        #region Constructors

        public ProcampsData()
        {
        }

        /// <summary>
        /// Arguments arrive in the order brightness, contrast, saturation, hue, which differs from
        /// the tag order. Positional calls must follow this signature, not the property list.
        /// </summary>
        public ProcampsData(int brightness, int contrast, int saturation, int hue)
        {
            Brightness = brightness;
            Contrast = contrast;
            Saturation = saturation;
            Hue = hue;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Hue has tag 1 and Brightness tag 2. These numbers define the serialized layout
        /// regardless of declaration or constructor order.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)]
        public int Hue { get; set; }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public int Brightness { get; set; }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public int Contrast { get; set; }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public int Saturation { get; set; }

        #endregion // Properties

		#region Public Methods

		/// <summary>
		/// Handles a null left operand before calling Equals. Two nulls are equal, and null against
		/// an instance is not.
		/// </summary>
		public static bool operator ==(ProcampsData left, ProcampsData right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(ProcampsData left, ProcampsData right)
        {
            return !(left == right);
        }

        public override bool Equals(Object obj)
        {
            return (Equals(obj as ProcampsData));
        }

        public bool Equals(ProcampsData other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // An exact type match is required, so a derived instance never equals a base one with
            // the same values.
            if (GetType() != other.GetType())
                return false;

            return (Brightness == other.Brightness) &&
                   (Contrast == other.Contrast) &&
                   (Saturation == other.Saturation) &&
                   (Hue == other.Hue);
        }

        public override int GetHashCode()
        {
            // For the all-zero default instance the four steps give 17*23 = 391, then 8993, 206839
            // and 4757297. Field order matters, so swapping two steps changes the hash of
            // non-symmetric values.
            int hash = 17;

            hash = hash * 23 + Brightness.GetHashCode();
            hash = hash * 23 + Contrast.GetHashCode();
            hash = hash * 23 + Saturation.GetHashCode();
            hash = hash * 23 + Hue.GetHashCode();

            return hash;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();

            // Produces four "Name: value" lines, each ended by AppendLine. VideoOutData embeds
            // this text under its ProcAmps heading.
            builder.Append("Brightness: ").AppendLine(Brightness.ToString());
            builder.Append("Contrast: ").AppendLine(Contrast.ToString());
            builder.Append("Saturation: ").AppendLine(Saturation.ToString());
            builder.Append("Hue: ").AppendLine(Hue.ToString());

            return builder.ToString();
        }
        #endregion // Public Methods

        #region Deep Cloning

        public virtual object DeepClone()
        {
            return DeepClone(new ProcampsData());
        }

        /// <summary>
        /// Copies the four integers into obj and returns it, and a null obj yields null. A derived
        /// type can pass its own new instance here.
        /// </summary>
        protected ProcampsData DeepClone(ProcampsData obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.Brightness = Brightness;
            obj.Contrast = Contrast;
            obj.Saturation = Saturation;
            obj.Hue = Hue;
            
            return obj;
        }
        #endregion
    }
}
