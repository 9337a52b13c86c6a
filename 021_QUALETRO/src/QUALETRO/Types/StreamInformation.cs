/*
 * Describes one stream produced by a streamer module: its identity, state, address and protocol
 * and, while processing, its video and audio format. Equality is layered: identity and state
 * fields are always compared, the format fields only when IsProcessing is true, and AACProfile
 * only when audio is present as well. GetHashCode mixes in the same fields under the same
 * conditions, so the two stay consistent. DeepClone copies every field, including those Equals may
 * ignore.
 */
namespace QUALETRO.Types
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class StreamInformation
    {
        [DataMember]
        public Guid StreamerModuleID { get; set; }

        [DataMember]
        public bool IsProcessing { get; set; }

        [DataMember]
        public string StreamAddress { get; set; }

        [DataMember]
        public StreamingProtocol Protocol { get; set; }

        [DataMember]
        public string SessionDescriptionProtocol { get; set; }

        [DataMember]
        public string FriendlyName { get; set; }

        [DataMember]
        public Size FrameSize { get; set; }

        [DataMember]
        public FrameRate FrameRate { get; set; }

        [DataMember]
        public PixelFormat PixelFormat { get; set; }

        [DataMember]
        public bool IsAudioPresent { get; set; }

        [DataMember]
        public AACProfile AACProfile { get; set; }

        [DataMember(IsRequired = false)]
        public bool AreCredentialsSet { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsStreamSourceAddressUnavailable { get; set; }

        /// <summary>
        /// Two nulls or the same reference are equal, exactly one null is unequal, and otherwise
        /// the instance Equals decides.
        /// </summary>
        public static bool operator ==(StreamInformation left, StreamInformation right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;

            return left.Equals(right);
        }

        public static bool operator !=(StreamInformation left, StreamInformation right)
        {
            return !(left == right);
        }

        /// <summary>
        /// A non-StreamInformation argument, including null, becomes null through the as cast and
        /// compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as StreamInformation);
        }

        public bool Equals(StreamInformation other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Runtime types must match exactly, so a derived instance never equals a base one with
            // the same values.
            if (GetType() != other.GetType()) return false;

            // IsProcessing is compared here, so the branch below sees the same value on both sides
            // and can test only this instance's flag.
            bool isEqual = StreamerModuleID == other.StreamerModuleID
                && IsProcessing == other.IsProcessing
                && FriendlyName == other.FriendlyName
                && Protocol == other.Protocol
                && IsStreamSourceAddressUnavailable == other.IsStreamSourceAddressUnavailable;

            // Format fields only matter while the stream is processing: two idle instances with
            // different addresses or frame sizes still compare equal.
            if (isEqual && IsProcessing)
            {
                isEqual = StreamAddress == other.StreamAddress
                && SessionDescriptionProtocol == other.SessionDescriptionProtocol
                && FrameSize == other.FrameSize
                && FrameRate == other.FrameRate
                && PixelFormat == other.PixelFormat
                && IsAudioPresent == other.IsAudioPresent
                && AreCredentialsSet == other.AreCredentialsSet;

                // AACProfile is ignored unless audio is present, so a leftover profile value on a
                // video-only stream does not affect equality.
                if (isEqual && IsAudioPresent)
                {
                    isEqual = AACProfile == other.AACProfile;
                }
            }

            return isEqual;
        }

        /// <summary>
        /// Uses the same shift-left-two, OR-in-right-30, add step as the other types here, starting
        /// from StreamerModuleID's hash; null strings and a null FrameSize or FrameRate add 0
        /// instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = StreamerModuleID.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + IsProcessing.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + (this.FriendlyName?.GetHashCode() ?? 0);
            hash = (hash << 2 | hash >> (32 - 2)) + Protocol.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + IsStreamSourceAddressUnavailable.GetHashCode();

            // Mirrors the IsProcessing and IsAudioPresent branches of Equals; hashing a field that
            // Equals skips would let equal instances hash differently.
            if (IsProcessing)
            {
                hash = (hash << 2 | hash >> (32 - 2)) + (this.StreamAddress?.GetHashCode() ?? 0);
                hash = (hash << 2 | hash >> (32 - 2)) + (this.SessionDescriptionProtocol?.GetHashCode() ?? 0);
                hash = (hash << 2 | hash >> (32 - 2)) + (this.FrameSize?.GetHashCode() ?? 0);
                hash = (hash << 2 | hash >> (32 - 2)) + (this.FrameRate?.GetHashCode() ?? 0);
                hash = (hash << 2 | hash >> (32 - 2)) + this.PixelFormat.GetHashCode();
                hash = (hash << 2 | hash >> (32 - 2)) + this.IsAudioPresent.GetHashCode();
                hash = (hash << 2 | hash >> (32 - 2)) + this.AreCredentialsSet.GetHashCode();

                if (IsAudioPresent)
                {
                    hash = (hash << 2 | hash >> (32 - 2)) + this.AACProfile.GetHashCode();
                }
            }

            return hash;
        }

        /// <summary>
        /// Untyped clone entry point: creates an empty StreamInformation and fills it through the
        /// typed overload.
        /// </summary>
        public virtual object DeepClone()
        {
            var returnObject = new StreamInformation();
            return DeepClone(returnObject);
        }

        /// <summary>
        /// Fills the supplied obj, which must not be null, and returns it. Strings, enums and flags
        /// are assigned directly, while FrameSize and FrameRate are cloned through their own
        /// DeepClone and stay null when the source is null.
        /// </summary>
        public StreamInformation DeepClone(StreamInformation obj)
        {
            obj.StreamerModuleID = this.StreamerModuleID;
            obj.IsProcessing = this.IsProcessing;
            obj.StreamAddress = this.StreamAddress;
            obj.Protocol = this.Protocol;
            obj.SessionDescriptionProtocol = this.SessionDescriptionProtocol;
            obj.FriendlyName = this.FriendlyName;
            obj.FrameSize = this.FrameSize?.DeepClone() as QUALETRO.Types.Size;
            obj.FrameRate = this.FrameRate?.DeepClone() as QUALETRO.Types.FrameRate;
            obj.PixelFormat = this.PixelFormat;
            obj.IsAudioPresent = this.IsAudioPresent;
            obj.AACProfile = this.AACProfile;
            obj.AreCredentialsSet = this.AreCredentialsSet;
            obj.IsStreamSourceAddressUnavailable = this.IsStreamSourceAddressUnavailable;

            return obj;
        }
    }
}
