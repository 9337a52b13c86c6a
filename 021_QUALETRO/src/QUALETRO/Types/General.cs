using System;
using System.Runtime.Serialization;

using QUALETRO.Types.Utilities;

namespace QUALETRO.Types
{
    /// <summary>
    /// General context data: the version marks of the device's boot and of its user accounts, the
    /// same keys the decoder context carries as "General.BootKey" and "General.UserAccountKey", and
    /// those of its information and settings, which a client sends back as InfoMark and SettingsMark.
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

        /// <summary>
        /// Mark of the information; a new value means it changed.
        /// </summary>
        [DataMember]
        public ulong InfoKey { get; set; }

        /// <summary>
        /// Mark of the settings; a new value means they changed.
        /// </summary>
        [DataMember]
        public ulong SettingsKey { get; set; }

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

            return BootKey == other.BootKey && UserAccountKey == other.UserAccountKey &&
                InfoKey == other.InfoKey && SettingsKey == other.SettingsKey;
        }

        public override int GetHashCode() => new HashCodeBuilder().Add(BootKey.GetHashCode()).Add(UserAccountKey.GetHashCode())
            .Add(InfoKey.GetHashCode()).Add(SettingsKey.GetHashCode());

        public virtual object DeepClone()
        {
            return new General
            {
                BootKey = BootKey,
                UserAccountKey = UserAccountKey,
                InfoKey = InfoKey,
                SettingsKey = SettingsKey
            };
        }
    }
}
