using Matrox.Utilities;
using ProtoBuf;
using System;

namespace Garvevik.Types
{
    /// <summary>
    /// This class encapsulate the fail-safe information of a decoder.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class DecoderFailsafeInfo : IEquatable<DecoderFailsafeInfo>, IDeepCloneable
    {
        /// <summary>
        /// Instanciate a new <see cref="DecoderFailsafeInfo"/> object.
        /// </summary>
        public DecoderFailsafeInfo()
        {
            // FileName starts empty rather than null. ToString prints both an empty and a null
            // name as "null", but Equals still tells them apart.
            FileName = string.Empty;
        }

        /// <summary>
        /// Determine if fail-safe is active
        /// </summary>
        [ProtoMember(1)]
        public bool Active { get; set; }

        /// <summary>
        /// File name on disk
        /// </summary>
        [ProtoMember(2)]
        public string FileName { get; set; }

        /// <summary>
        /// File size
        /// </summary>
        [ProtoMember(3)]
        public long FileSize { get; set; }

        /// <summary>
        /// Partition free space
        /// </summary>
        [ProtoMember(4)]
        public long FreeSpaceSize { get; set; }

        /// <summary>
        /// Partition total space
        /// </summary>
        [ProtoMember(5)]
        public long TotalSize { get; set; }

        /// <summary>
        /// Compare two <see cref="DecoderFailsafeInfo"/> for equality.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(DecoderFailsafeInfo left, DecoderFailsafeInfo right)
        {
            // ReferenceEquals is used so this check does not re-enter the operator. Two nulls are
            // equal, and a null left side matches only a null right side.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Compare two <see cref="DecoderFailsafeInfo"/> for inequality.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(DecoderFailsafeInfo left, DecoderFailsafeInfo right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determine if the two objects are equals.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as DecoderFailsafeInfo);
        }

        #region IEquatable<DecoderFailsafeInfo> Members

        /// <summary>
        /// Determine if the two <see cref="DecoderFailsafeInfo"/> are equals.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(DecoderFailsafeInfo other)
        {
            if (ReferenceEquals(other, null))
            { return false; }
            if (ReferenceEquals(this, other))
            { return true; }
            // An exact type match keeps Equals symmetric. A subclass instance never equals a base
            // instance, even when all shared fields match.
            if (GetType() != other.GetType())
            { return false; }

            // The FileName comparison is ordinal and case-sensitive, and a null name does not
            // equal an empty one.
            bool equals = this.Active == other.Active
                && this.FileSize == other.FileSize
                && this.FreeSpaceSize == other.FreeSpaceSize
                && this.TotalSize == other.TotalSize
                && this.FileName == other.FileName;

            return equals;
        }

        /// <summary>
        /// Return hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // unchecked lets the 17/23 combine wrap on overflow instead of throwing in a checked
            // build. Example: Active true and FileSize 0 give 17*23+1 = 392, then 392*23+0 = 9016.
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + Active.GetHashCode();
                hash = hash * 23 + FileSize.GetHashCode();
                hash = hash * 23 + FreeSpaceSize.GetHashCode();
                hash = hash * 23 + TotalSize.GetHashCode();
                // A null FileName is left out of the combine rather than hashed.
                if (FileName != null)
                {   hash = hash * 23 + FileName.GetHashCode(); }
                return hash;
            }
        }

        #endregion IEquatable<DecoderFailsafeInfo> Members
        /// <summary>
        /// Returns a <see cref="string"/> that contain information about the <see cref="DecoderFailsafeInfo"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append("Fail-safe on: ").AppendLine(this.Active.ToString());
            if (!string.IsNullOrEmpty(FileName))
            {
                builder.Append("Fail-safe file name: ").AppendLine(FileName.ToString());
            }
            else
            {
                builder.AppendLine("Fail-safe file name: null");
            }
            builder.Append("Fail-safe file size: ").AppendLine(this.FileSize.ToString());
            builder.Append("Fail-safe partition free space: ").AppendLine(this.FreeSpaceSize.ToString());
            builder.Append("Fail-safe partition total space: ").AppendLine(this.TotalSize.ToString());
            return builder.ToString();
        }

        #region IDeepCloneable Members
        /// <summary>
        /// Make sure all the nested objects are cloned instead of simply copied.
        /// </summary>
        /// <returns></returns>
        public object DeepClone()
        {
            return this.DeepClone(new DecoderFailsafeInfo());
        }

        /// <summary>
        /// Make sure all nested objects are 'deep cloned' for a type.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected DecoderFailsafeInfo DeepClone(DecoderFailsafeInfo obj)
        {
            // obj is the target to fill. A null target returns null without copying anything.
            if (obj == null)
            { return null; }

            obj.Active = this.Active;
            // Strings are immutable, so sharing the reference is as good as a copy.
            obj.FileName = this.FileName;
            obj.FileSize = this.FileSize;
            obj.FreeSpaceSize = this.FreeSpaceSize;
            obj.TotalSize = this.TotalSize;

            return obj;
        }
        #endregion IDeepCloneable Members
    }
}
