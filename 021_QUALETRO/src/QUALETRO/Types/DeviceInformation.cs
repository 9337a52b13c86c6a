/*
 * Describes a discovered device: its identifier, link state, name, product, address and emergency
 * flag. Equality, hashing and cloning use only Uuid, IsLinked and Name. Two objects that differ
 * only in ProductName, IPAddress or IsInEmergency therefore compare equal.
 */
using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class DeviceInformation : IDeepCloneable, IEquatable<DeviceInformation>
    {
        #region Properties
        [DataMember]
        public string Uuid { get; set; }

        [DataMember]
        public bool IsLinked { get; set; }

        [DataMember(IsRequired = false)]
        public string Name { get; set; }

        [DataMember(IsRequired = false)]
        public string ProductName { get; set; }

        [DataMember(IsRequired = false)]
        public string IPAddress { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsInEmergency { get; set; }
        #endregion

        #region Operators
        public static bool operator ==(DeviceInformation left, DeviceInformation right)
        {
            // reference as Object instead of DeviceInformation as DeviceInformation defines an overload of "=="
            // Leads to a stack overflow.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left is null || right is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(DeviceInformation left, DeviceInformation right)
        {
            return !(left == right);
        }
        #endregion

        #region IEquatable
        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceInformation);
        }

        public bool Equals(DeviceInformation other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // Only these three properties decide equality. For example, two objects with the same
            // Uuid, IsLinked and Name but different IPAddress values are equal.
            bool retVal = (Uuid == other.Uuid);
            retVal &= (IsLinked == other.IsLinked);
            retVal &= (Name == other.Name);
            return retVal;
        }

        /// <summary>
        /// This hashes the same three properties that Equals compares, so equal objects get equal
        /// hashes. A null string adds 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Uuid?.GetHashCode() ?? 0;

            hash = (hash << 2) | (hash >> 30);
            hash += IsLinked.GetHashCode();

            hash = (hash << 2) | (hash >> 30);
            hash += Name?.GetHashCode() ?? 0;
            return hash;
        }
        #endregion

        #region IDeepCloneable
        public virtual object DeepClone()
        {
            return DeepClone(new DeviceInformation());
        }

        /// <summary>
        /// Copies the same three properties that Equals compares. ProductName, IPAddress and
        /// IsInEmergency keep the target's current values. The target must be non-null.
        /// </summary>
        public DeviceInformation DeepClone(DeviceInformation obj)
        {
            obj.Uuid = Uuid;
            obj.IsLinked = IsLinked;
            obj.Name = Name;

            return obj;
        }
        #endregion
    }
}
