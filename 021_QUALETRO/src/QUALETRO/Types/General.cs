using System;
using System.Runtime.Serialization;

using QUALETRO.Types.Utilities;

namespace QUALETRO.Types
{
    /// <summary>
    /// General context data: the version marks of the device's boot and of its user accounts, the
    /// same keys the decoder context carries as "General.BootKey" and "General.UserAccountKey".
    /// </summary>
    [DataContract]
    public class General : IEquatable<General>, IDeepCloneable
    {
        /// <summary>
        /// Mark of the current boot; a new value means the device restarted.
        /// </summary>
        [DataMember]
        public ulong BootKey { get; set; }

        /// <summary>
        /// Mark of the user accounts; a new value means they changed.
        /// </summary>
        [DataMember]
        public ulong UserAccountKey { get; set; }

        public static bool operator ==(General left, General right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(General left, General right) => !(left == right);

        public override bool Equals(object obj) => Equals(obj as General);

        public bool Equals(General other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return BootKey == other.BootKey && UserAccountKey == other.UserAccountKey;
        }

        public override int GetHashCode() => new HashCodeBuilder().Add(BootKey.GetHashCode()).Add(UserAccountKey.GetHashCode());

        public virtual object DeepClone()
        {
            return new General
            {
                BootKey = BootKey,
                UserAccountKey = UserAccountKey
            };
        }
    }
}
