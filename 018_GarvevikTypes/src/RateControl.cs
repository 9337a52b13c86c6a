/*
 * Holds encoder rate-control settings: two boolean switches and three minimum/maximum integer
 * pairs suffixed I, P and B, serialized under tags 1 to 8. Only a parameterless constructor
 * exists, so every value starts at 0 or false and callers set properties afterwards. Equals,
 * GetHashCode, ToString and DeepClone all cover the same eight properties. Each of them lists the
 * integer pairs before the booleans, which is the reverse of the tag order.
 */
using System;
using System.Text;

using ProtoBuf;

namespace Garvevik.Types
{
    [ProtoBuf.ProtoContractAttribute()]
    [System.Serializable()]
    public class RateControl : System.IEquatable<RateControl> , Matrox.Utilities.IDeepCloneable
    {
        #region Contructors

        public RateControl()
        {
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Tags 1 and 2 belong to the booleans, even though every method here handles them last.
        /// The tags alone decide the serialized layout.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)]
        public bool AllowFrameSkipping { get; set; }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public bool AllowFillingBits { get; set; }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public int QPMinI { get; set; }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public int QPMaxI { get; set; }

        [ProtoBuf.ProtoMemberAttribute(5)]
        public int QPMinP { get; set; }

        [ProtoBuf.ProtoMemberAttribute(6)]
        public int QPMaxP { get; set; }

        [ProtoBuf.ProtoMemberAttribute(7)]
        public int QPMinB { get; set; }

        [ProtoBuf.ProtoMemberAttribute(8)]
        public int QPMaxB { get; set; }

        #endregion // Properties

		#region Public Methods

		/// <summary>
		/// Handles a null left operand before calling Equals. Two nulls are equal, and null against
		/// an instance is not.
		/// </summary>
		public static bool operator ==(RateControl left, RateControl right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(RateControl left, RateControl right)
        {
            return !(left == right);
        }

        public override bool Equals(Object obj)
        {
            return (Equals(obj as RateControl));
        }

        public bool Equals(RateControl other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // An exact type match is required, so a derived instance never equals a base one with
            // the same values.
            if (GetType() != other.GetType())
                return false;

            // The && chain stops at the first differing property. Reordering it changes nothing
            // but which comparison fails first.
            return (QPMinI == other.QPMinI) &&
                   (QPMaxI == other.QPMaxI) &&
                   (QPMinP == other.QPMinP) &&
                   (QPMaxP == other.QPMaxP) &&
                   (QPMinB == other.QPMinB) &&
                   (QPMaxB == other.QPMaxB) &&
                   (AllowFrameSkipping == other.AllowFrameSkipping) &&
                   (AllowFillingBits == other.AllowFillingBits);
        }

        public override int GetHashCode()
        {
            // Even for all-zero values the eight steps exceed the int range, since 17 × 23^8 is
            // about 1.3 × 10^12. The result relies on C#'s default unchecked arithmetic, where it
            // wraps. Under checked arithmetic it would throw OverflowException.
            int hash = 17;

            hash = hash * 23 + QPMinI.GetHashCode();
            hash = hash * 23 + QPMaxI.GetHashCode();
            hash = hash * 23 + QPMinP.GetHashCode();
            hash = hash * 23 + QPMaxP.GetHashCode();
            hash = hash * 23 + QPMinB.GetHashCode();
            hash = hash * 23 + QPMaxB.GetHashCode();
            // Booleans hash to 1 for true and 0 for false, so each one adds at most 1 after its
            // multiply step.
            hash = hash * 23 + AllowFrameSkipping.GetHashCode();
            hash = hash * 23 + AllowFillingBits.GetHashCode();

            return hash;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();

            // Produces eight "Name: value" lines in the same order as Equals and GetHashCode.
            builder.Append("QPMinI: ").AppendLine(QPMinI.ToString());
            builder.Append("QPMaxI: ").AppendLine(QPMaxI.ToString());
            builder.Append("QPMinP: ").AppendLine(QPMinP.ToString());
            builder.Append("QPMaxP: ").AppendLine(QPMaxP.ToString());
            builder.Append("QPMinB: ").AppendLine(QPMinB.ToString());
            builder.Append("QPMaxB: ").AppendLine(QPMaxB.ToString());
            builder.Append("AllowFrameSkipping: ").AppendLine(AllowFrameSkipping.ToString());
            builder.Append("AllowFillingBits: ").AppendLine(AllowFillingBits.ToString());

            return builder.ToString();
        }
        #endregion // Public Methods

        #region Deep Cloning

        public virtual object DeepClone()
        {
            return DeepClone(new RateControl());
        }

        /// <summary>
        /// Copies all eight values into obj and returns it, and a null obj yields null. A derived
        /// type can pass its own new instance here.
        /// </summary>
        protected RateControl DeepClone(RateControl obj)
        {
            if (obj == null)
            {
                return null;
            }
            
            obj.QPMinI = QPMinI;
            obj.QPMaxI = QPMaxI;
            obj.QPMinP = QPMinP;
            obj.QPMaxP = QPMaxP;
            obj.QPMinB = QPMinB;
            obj.QPMaxB = QPMaxB;
            obj.AllowFrameSkipping = AllowFrameSkipping;
            obj.AllowFillingBits = AllowFillingBits;

            return obj;
        }
        #endregion
    }
}
