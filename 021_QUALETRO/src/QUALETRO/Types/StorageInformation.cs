/*
 * Describes a storage device or partition: identifier, partition label, file system type and
 * version, vendor, model, storage type, mount state and whether credentials are set. Every setter
 * is private, so values come in through the full constructor, through deserialization, or through
 * this class's own DeepClone overload. Equality compares all nine fields, the hash mixes them in
 * the same order, and DeepClone copies them into a new or supplied instance.
 */
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class StorageInformation : IDeepCloneable
    {
        // Simple constructor
        public StorageInformation(string id, string partitionLabel, string fileSystemType,
            string fileSystemVersion, string vendor, string model, StorageType type, bool isMounted,
            bool credentialsSet)
        {
            // Stores each argument as given; null strings are accepted and later handled by == in
            // Equals and the null-aware steps in GetHashCode.
            this.Id = id;
            this.PartitionLabel = partitionLabel;
            this.FileSystemType = fileSystemType;
            this.FileSystemVersion = fileSystemVersion;
            this.Vendor = vendor;
            this.Model = model;
            this.Type = type;
            this.IsMounted = isMounted;
            this.CredentialsSet = credentialsSet;
        }

        // ServiceStack's text serializer requires default constructor
        public StorageInformation() { }

        [DataMember]
        public string Id { get; private set; }

        [DataMember]
        public string PartitionLabel { get; private set; }

        [DataMember]
        public string FileSystemType { get; private set; }

        [DataMember]
        public string FileSystemVersion { get; private set; }

        [DataMember]
        public string Vendor { get; private set; }

        [DataMember]
        public string Model { get; private set; }

        [DataMember]
        public StorageType Type { get; private set; }

        [DataMember]
        public bool IsMounted { get; private set; }

        [DataMember]
        public bool CredentialsSet { get; private set; }

        #region Equality Operators
        public static bool operator ==(StorageInformation left, StorageInformation right)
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

        public static bool operator !=(StorageInformation left, StorageInformation right)
        {
            return !(left == right);
        }
        #endregion // Equality operators

        #region IEquatable<StorageInformation> Members

        public override bool Equals(object obj)
        {
            return Equals(obj as StorageInformation);
        }

        public bool Equals(StorageInformation other)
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

            // String fields compare by value with ==, so two instances with the same text in each
            // field, or null in the same fields, are equal.
            bool ret = this.Id == other.Id &&
                       this.PartitionLabel == other.PartitionLabel &&
                       this.FileSystemType == other.FileSystemType &&
                       this.FileSystemVersion == other.FileSystemVersion &&
                       this.Vendor == other.Vendor &&
                       this.Model == other.Model &&
                       this.Type == other.Type &&
                       this.IsMounted == other.IsMounted &&
                       this.CredentialsSet == other.CredentialsSet;
            return ret;
        }

        #endregion  

        #region DeepCloneable<StorageInformation> Members

        public override int GetHashCode()
        {
            // A null Id starts the running hash at zero instead of throwing; each later step
            // shifts the running value left by two, ORs in that value shifted right by thirty and
            // adds the next field's hash.
            int hash = this.Id?.GetHashCode() ?? 0;
            hash = ((hash << 2 | hash >> 30) + this.PartitionLabel?.GetHashCode()) ?? 0;
            hash = ((hash << 2 | hash >> 30) + this.FileSystemType?.GetHashCode()) ?? 0;
            hash = ((hash << 2 | hash >> 30) + this.FileSystemVersion?.GetHashCode()) ?? 0;
            hash = ((hash << 2 | hash >> 30) + this.Vendor?.GetHashCode()) ?? 0;
            hash = ((hash << 2 | hash >> 30) + this.Model?.GetHashCode()) ?? 0;
            // Type, IsMounted and CredentialsSet are value types, so their hashes are added
            // directly without a null check.
            hash = (hash << 2 | hash >> 30) + this.Type.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.IsMounted.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.CredentialsSet.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Being in the same class, it can write another instance's private setters, so it
        /// overwrites all nine fields of any StorageInformation passed in and returns that object.
        /// </summary>
        public StorageInformation DeepClone(StorageInformation obj)
        {
            obj.Id = this.Id;
            obj.PartitionLabel = this.PartitionLabel;
            obj.FileSystemType = this.FileSystemType;
            obj.FileSystemVersion = this.FileSystemVersion;
            obj.Vendor = this.Vendor;
            obj.Model = this.Model;
            obj.Type = this.Type;
            obj.IsMounted = this.IsMounted;
            obj.CredentialsSet = this.CredentialsSet;
            return obj;
        }

        /// <summary>
        /// Uses the parameterless constructor to get an empty target before copying.
        /// </summary>
        public virtual object DeepClone()
        {
            return this.DeepClone(new StorageInformation());
        }
        #endregion
    }
}
