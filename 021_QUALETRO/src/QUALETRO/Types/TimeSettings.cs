/*
 * Carries the device time-zone choice and an NTP enable flag with its server address as a data
 * contract. A new instance starts at America_Toronto, disabled, with an empty address. Equality
 * and hashing use all three values, DeepClone copies them into a new instance, and ToString
 * renders them one per line in the invariant culture.
 */
namespace QUALETRO.Types
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;

    using ServiceStack;

    [DataContract]
    public class TimeSettings : IEquatable<TimeSettings>, IDeepCloneable
    {
        /// <summary>
        /// These defaults apply when the object is created with new; NTPServerAddress starts empty,
        /// not null.
        /// </summary>
        public TimeSettings()
        {
            this.TimeZone = DeviceTimeZone.America_Toronto;
            this.NTPServerEnabled = false;
            this.NTPServerAddress = string.Empty;
        }

        [DataMember]
        public DeviceTimeZone TimeZone { get; set; }

        [DataMember]
        public bool NTPServerEnabled { get; set; }

        [DataMember]
        public string NTPServerAddress { get; set; }

        public static bool operator ==(TimeSettings left, TimeSettings right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;

            return left.Equals(right);
        }

        public static bool operator !=(TimeSettings left, TimeSettings right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TimeSettings);
        }

        public bool Equals(TimeSettings other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            if (GetType() != other.GetType()) return false;

            // String == compares ordinally, so addresses that differ only in case are unequal, and
            // null and empty also differ.
            return TimeZone == other.TimeZone && NTPServerEnabled == other.NTPServerEnabled && NTPServerAddress == other.NTPServerAddress;
        }

        public override int GetHashCode()
        {
            int hash = TimeZone.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + NTPServerEnabled.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + NTPServerAddress?.GetHashCode() ?? 0;

            return hash;
        }

        /// <summary>
        /// The object initializer runs after the constructor, so its defaults are set first and
        /// then overwritten. The result is always a plain TimeSettings, so a subclass must override
        /// this to keep its own type.
        /// </summary>
        public virtual object DeepClone()
        {
            return new TimeSettings
            {
                TimeZone = this.TimeZone,
                NTPServerEnabled = this.NTPServerEnabled,
                NTPServerAddress = this.NTPServerAddress
            };
        }

        /// <summary>
        /// Every entry, the last one included, ends with Environment.NewLine, and each following
        /// line starts with a space. A new instance prints "Timezone = America_Toronto", " NTP
        /// Enabled = False" and " NTP Address = " on separate lines.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Timezone = {0}{3} NTP Enabled = {1}{3} NTP Address = {2}{3}", TimeZone.ToString(), NTPServerEnabled, NTPServerAddress, Environment.NewLine);
        }
    }
}
