/*
 * Holds RTMP-specific streaming settings on top of StreamingProtocolSettingsBase. Equality,
 * hashing, text and cloning each run the base class's version first and then add PathSuffix,
 * PushLocation, UseAuthentication and CdnProvider. Cloning goes through a protected overload that
 * fills a target supplied by the caller, so a subclass can pass its own instance. The stream URL
 * is taken straight from PushLocation.
 */
namespace QUALETRO.Types
{
    using System;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    using ServiceStack;

    /// <summary>
    /// RTMP streaming settings.
    /// </summary>
    [DataContract]
    public class RTMPSettings : StreamingProtocolSettingsBase, IEquatable<RTMPSettings>, IDeepCloneable
    {
        /// <inheritdoc/>
        public RTMPSettings()
        {
            // Set in the constructor so a newly built instance reports RTMP without the caller
            // setting Protocol.
            this.Protocol = StreamingProtocol.RTMP;
        }

        /// <summary>
        /// Gets or sets value of path suffix that is appended to the base path created by 
        /// StreamManager for RTMP streaming.
        /// </summary>
        [DataMember]
        public string PathSuffix { get; set; }

        /// <summary>
        /// Gets or sets value of the destination of the video stream.
        /// </summary>
        [DataMember]
        public string PushLocation { get; set; }

        /// <summary>
        /// Gets or sets value that determines whether to authenticate previous sessions
        /// of the same user. Useful when previous session has not exited cleanly.
        /// </summary>
        [DataMember]
        public bool UseAuthentication { get; set; }

        /// <summary>
        /// Marked as not required, so payloads that lack this member still deserialize.
        /// </summary>
        [DataMember(IsRequired = false)]
        public CdnProviders CdnProvider { get; set; }

        public static bool operator ==(RTMPSettings left, RTMPSettings right)
        {
            // The same reference, including both operands being null, counts as equal.
            if (ReferenceEquals(left, right))
                return true;

            // Exactly one null makes the pair unequal, and Equals is never called on a null left.
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(RTMPSettings left, RTMPSettings right)
        {
            return !(left == right);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj) =>
            this.Equals(obj as RTMPSettings);

        /// <inheritdoc/>
        public bool Equals(RTMPSettings other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // A subclass instance never equals an RTMPSettings instance, even when every field
            // matches.
            if (this.GetType() != other.GetType())
                return false;

            // Inherited settings are compared first. The strings use ordinal value equality, so
            // two null suffixes match.
            return base.Equals(other) &&
                   this.PathSuffix == other.PathSuffix &&
                   this.PushLocation == other.PushLocation &&
                   this.UseAuthentication == other.UseAuthentication &&
                   this.CdnProvider == other.CdnProvider;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Each step shifts the running value left by 2 and right by 30 bits, ORs the results
            // and adds the next field, so field order changes the hash. Null strings add 0, which
            // matches Equals treating two nulls as equal.
            var hashCode = base.GetHashCode();
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + (this.PathSuffix?.GetHashCode() ?? 0);
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + (this.PushLocation?.GetHashCode() ?? 0);
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.UseAuthentication.GetHashCode();
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + this.CdnProvider.GetHashCode();

            return hashCode;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Null, empty or whitespace-only strings print as "none".
            return base.ToString() + $" Path suffix: {(string.IsNullOrWhiteSpace(this.PathSuffix) ? "none" : this.PathSuffix)}" +
                $", Push location: {(string.IsNullOrWhiteSpace(this.PushLocation) ? "none" : this.PushLocation)}" +
                $", Use authentication: {this.UseAuthentication.ToString()}" +
                $" Cdn destination {this.CdnProvider.ToString()}";
        }

        /// <inheritdoc/>
        public override object DeepClone()
        {
            // The fresh instance already has Protocol set to RTMP. The protected overload then
            // copies the base and RTMP fields into it.
            return DeepClone(new RTMPSettings());
        }

        /// <inheritdoc/>
        public override string GetStreamURL(string unitAddress)
        {
            // unitAddress is not used, and the URL is exactly PushLocation, which may be null.
            return this.PushLocation;
        }

        protected RTMPSettings DeepClone(RTMPSettings obj)
        {
            // A null target gives a null result, and nothing is copied.
            if (obj == null) return null;

            // The inherited fields go to the same target through the base overload before the RTMP
            // fields are set.
            base.DeepClone(obj);
            // Strings are immutable, so copying the reference is enough for an independent clone.
            obj.PathSuffix = this.PathSuffix;
            obj.PushLocation = this.PushLocation;
            obj.UseAuthentication = this.UseAuthentication;
            obj.CdnProvider = this.CdnProvider;

            return obj;
        }
    }
}
