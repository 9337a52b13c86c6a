/*
 * Records a storage volume's label, total size and two free-space figures as 64-bit counts, set
 * through the constructor or by deserialization since the setters are private. Equality compares
 * all four fields, the hash combines them in the same order, and DeepClone copies them into a new
 * or supplied instance.
 */
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class StorageUsage
    {
        // Simple constructor
        public StorageUsage(string label, long totalSize, long availableFreeSpace, long totalFreeSpace)
        {
            this.Label = label;
            this.TotalSize = totalSize;
            this.AvailableFreeSpace = availableFreeSpace;
            this.TotalFreeSpace = totalFreeSpace;
        }

        // ServiceStack's text serializer requires default constructor
        public StorageUsage() { }

        [DataMember]
        public string Label { get; private set; }

        [DataMember]
        public long TotalSize { get; private set; }

        [DataMember]
        public long AvailableFreeSpace { get; private set; }

        [DataMember]
        public long TotalFreeSpace { get; private set; }

        #region Equality Operators
        public static bool operator ==(StorageUsage left, StorageUsage right)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (left is null || right is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(StorageUsage left, StorageUsage right)
        {
            return !(left == right);
        }
        #endregion // Equality operators

        #region IEquatable<StorageUsage> Members

        public override bool Equals(object obj)
        {
            return Equals(obj as StorageUsage);
        }

        public bool Equals(StorageUsage other)
        {
            // If reference compare
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            else if (ReferenceEquals(this, other))
            {
                return true;
            }

            // If runtime types do not match.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // Label compares by value, and the sizes must match exactly, so two readings that
            // differ in any free-space figure are not equal.
            bool ret = this.Label == other.Label &&
                       this.TotalSize == other.TotalSize &&
                       this.AvailableFreeSpace == other.AvailableFreeSpace &&
                       this.TotalFreeSpace == other.TotalFreeSpace;
            return ret;
        }

        #endregion  

        #region DeepCloneable<StorageUsage> Members

        public override int GetHashCode()
        {
            // A null Label starts the hash at zero; long.GetHashCode folds each 64-bit size into
            // 32 bits, so a TotalSize of 5 hashes to 5 and the step gives (0 | 0) + 5 when Label
            // is null.
            int hash = this.Label?.GetHashCode() ?? 0;
            hash = (hash << 2 | hash >> 30) + this.TotalSize.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.AvailableFreeSpace.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.TotalFreeSpace.GetHashCode();
            
            return hash;
        }

        /// <summary>
        /// Writes the private setters of the given instance, replacing all four values, and returns
        /// that same object.
        /// </summary>
        public StorageUsage DeepClone(StorageUsage obj)
        {
            obj.Label = this.Label;
            obj.TotalSize = this.TotalSize;
            obj.AvailableFreeSpace = this.AvailableFreeSpace;
            obj.TotalFreeSpace = this.TotalFreeSpace;
            return obj;
        }

        public virtual object DeepClone()
        {
            return this.DeepClone(new StorageUsage());
        }
        #endregion
    }
}
