using System;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;
using ServiceStack.DataAnnotations;

namespace QUALETRO.Types
{
    /// <summary>
    /// AAC encoder audio settings. Bitrate is in kbps and AudioEncodingConstraints can change it.
    /// </summary>
    [DataContract]
    public class EncoderAudioSettings : IEquatable<EncoderAudioSettings>, IDeepCloneable
    {
        public EncoderAudioSettings()
        {
            // The 128 kbps default is not checked against any sampling rate until
            // EnforceConstraints runs.
            Bitrate = 128; // kbps
            Profile = AACProfile.LC;
            QualityLevel = AACQualityLevel.Level2;
            StreamFormat = AACStreamFormat.ADTS;
            UseTemporalNoiseShaping = true;
        }

        #region Properties

        [DataMember]
        public int Bitrate { get; set; } // CBR (for now)

        [DataMember]
        public AACProfile Profile { get; set; }

        [DataMember]
        public AACStreamFormat StreamFormat { get; set; }

        [DataMember]
        public AACQualityLevel QualityLevel { get; set; }

        [DataMember]
        public bool UseTemporalNoiseShaping { get; set; }

        #endregion

        #region == & != operators

        public static bool operator ==(EncoderAudioSettings left, EncoderAudioSettings right)
        {
            // Check for ReferenceEquals first because this is going to be used
            // most often, and will save time.
            if (ReferenceEquals(left, right))
                return true;

            if ((null == left) || (null == right))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(EncoderAudioSettings left, EncoderAudioSettings right)
        {
            return !(left == right);
        }
        #endregion

        #region ICloneable operators

        public override bool Equals(object obj)
        {
            // If parameter is null, return false
            // Optimization for a common success case.
            // If run-time types are not exactly the same, return false.
            // Return true if the fields match:
            return Equals(obj as EncoderAudioSettings);
        }

        /// <summary>
        /// All five fields must match; a subclass never equals the base type.
        /// </summary>
        public bool Equals(EncoderAudioSettings other)
        {
            // If parameter is null, return false.
            if (other is null)
                return false;
            // Optimization for a common success case.
            if (ReferenceEquals(this, other))
                return true;
            // If run-time types are not exactly the same, return false.
            if (GetType() != other.GetType())
                return false;
            // Return true if the fields match:
            return ((Bitrate == other.Bitrate) && (Profile == other.Profile) && (QualityLevel == other.QualityLevel) && 
                    (StreamFormat == other.StreamFormat) && (UseTemporalNoiseShaping == other.UseTemporalNoiseShaping));
        }

        public override int GetHashCode()
        {
            // Rotate-and-add over the same fields Equals uses, in the same order.
            int hash = Bitrate.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + Profile.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + QualityLevel.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + StreamFormat.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + UseTemporalNoiseShaping.GetHashCode();
            return hash;
        }

        #endregion

        #region IDeepCloneable

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Bitrate = [{0}], Profile = {1}, Quality level = {2}, Stream format = {3}, UseTNS = {4}", Bitrate, Profile, QualityLevel, StreamFormat, UseTemporalNoiseShaping);
        }

        public virtual object DeepClone()
        {
            return DeepClone(new EncoderAudioSettings());
        }

        #endregion

        #region Helper DeepClone

        /// <summary>
        /// Copies value fields only, so the clone shares no state with the source.
        /// </summary>
        protected EncoderAudioSettings DeepClone(EncoderAudioSettings obj)
        {
            if (obj is null)
                return null;
            obj.Bitrate = Bitrate;
            obj.Profile = Profile;
            obj.QualityLevel = QualityLevel;
            obj.StreamFormat = StreamFormat;
            obj.UseTemporalNoiseShaping = UseTemporalNoiseShaping;
            return obj;
        }

        #endregion
    }
}
