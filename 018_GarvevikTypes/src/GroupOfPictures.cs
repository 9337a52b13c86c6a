/*
 * Holds two integer interval settings and gives them value semantics, with protobuf-net
 * serializing them under tags 1 and 2. The == operator, both Equals overloads and GetHashCode use
 * the same two fields. Two instances with the same intervals therefore compare equal and hash
 * alike. DeepClone creates a fresh instance and copies the fields into it through a protected
 * overload that fills whatever instance it is handed.
 */
using System;
using System.Text;

using ProtoBuf;

namespace Garvevik.Types
{
    [ProtoBuf.ProtoContractAttribute()]
    [System.Serializable()]
    public class GroupOfPictures : System.IEquatable<GroupOfPictures> , Matrox.Utilities.IDeepCloneable
    {
        #region Constructors

        public GroupOfPictures()
        {
        }

        public GroupOfPictures(int iframeInterval, int pframeInterval)
        {
            this.IFrameInterval = iframeInterval;
            this.PFrameInterval = pframeInterval;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// The tag numbers, not the property names, identify the fields in serialized data, so
        /// changing 1 or 2 makes data written with the old numbers unreadable as these properties.
        /// </summary>
        [ProtoMember(1)]
        public int IFrameInterval { get; set; }

        [ProtoMember(2)]
        public int PFrameInterval { get; set; }

		#endregion // Properties

		#region Public Methods

		/// <summary>
		/// A null left operand is handled here because calling Equals on it would throw. Two nulls
		/// compare equal, and a null right operand reaches Equals, which returns false.
		/// </summary>
		public static bool operator ==(GroupOfPictures left, GroupOfPictures right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(GroupOfPictures left, GroupOfPictures right)
        {
            return !(left == right);
        }

        public override bool Equals(Object obj)
        {
            return (Equals(obj as GroupOfPictures));
        }

        public bool Equals(GroupOfPictures other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // An exact type match is required, so an instance of a derived class never equals a
            // base instance, even when the intervals match.
            if (GetType() != other.GetType())
                return false;

            return (IFrameInterval == other.IFrameInterval) &&
                   (PFrameInterval == other.PFrameInterval);
        }

        public override int GetHashCode()
        {
            // This is the 17/23 combine. For intervals 12 and 1 the hash is (17*23+12)*23+1 =
            // 9270, since an int hashes to itself. Large values wrap around under C#'s default
            // unchecked arithmetic.
            int hash = 17;

            hash = hash * 23 + IFrameInterval.GetHashCode();
            hash = hash * 23 + PFrameInterval.GetHashCode();

            return hash;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append("IFrameInterval: ").AppendLine(IFrameInterval.ToString());
            builder.Append("PFrameInterval: ").AppendLine(PFrameInterval.ToString());

            return builder.ToString();
        }

        #endregion // Public Methods

        #region Deep Cloning

        public virtual object DeepClone()
        {
            return DeepClone(new GroupOfPictures());
        }

        /// <summary>
        /// Copies both intervals into obj and returns it, and a null obj yields null. Because it
        /// takes the target as a parameter, a derived type can pass in its own new instance to have
        /// these fields filled.
        /// </summary>
        protected GroupOfPictures DeepClone(GroupOfPictures obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.IFrameInterval = IFrameInterval;
            obj.PFrameInterval = PFrameInterval;
            
            return obj;
        }
        #endregion
    }
}
