using System;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;
using ServiceStack.DataAnnotations;

namespace QUALETRO.Types
{
    /// <summary>
    /// Encoder settings: which content is encoded, plus the video and audio parts, both created by
    /// default.
    /// </summary>
    [DataContract]
    public class EncoderSettings : IEquatable<EncoderSettings>, IDeepCloneable
    {
        public EncoderSettings()
        {
            ContentTypesUsed = AVCombination.AudioAndVideo;
            Video = new EncoderVideoSettings();
            Audio = new EncoderAudioSettings();
        }

        #region Properties

        [DataMember]
        public AVCombination ContentTypesUsed { get; set; }


        [DataMember]
        public EncoderVideoSettings Video { get; set; }


        [DataMember]
        public EncoderAudioSettings Audio { get; set; }

        #endregion

        #region == & != operators

        public static bool operator ==(EncoderSettings left, EncoderSettings right)
        {
            // Check for ReferenceEquals first because this is going to be used
            // most often, and will save time.
            if (ReferenceEquals(left, right))
                return true;

            if ((null == left) || (null == right))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(EncoderSettings left, EncoderSettings right)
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
            return Equals(obj as EncoderSettings);
        }

        /// <summary>
        /// Video and Audio are compared with their == operators, so two nulls match and a null
        /// never matches a set value.
        /// </summary>
        public bool Equals(EncoderSettings other)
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
            return ((ContentTypesUsed == other.ContentTypesUsed) && (Video == other.Video) && (Audio == other.Audio));
        }

        public override int GetHashCode()
        {
            int hash = ContentTypesUsed.GetHashCode();
            // If Video is null the nullable sum is null, and ?? resets the whole running hash to
            // 0, dropping the earlier fields. Audio works the same way.
            hash = ((hash << 2 | hash >> (32 - 2)) + Video?.GetHashCode()) ?? 0;
            hash = ((hash << 2 | hash >> (32 - 2)) + Audio?.GetHashCode()) ?? 0;
            return hash;
        }

        #endregion

        #region IDeepCloneable

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Encoding {0}, Video settings: [{1}] Audio settings: [{2}]", ContentTypesUsed, Video?.ToString() ?? "missing!", Audio?.ToString() ?? "missing!");
        }

        public virtual object DeepClone()
        {
            return DeepClone(new EncoderSettings());
        }

        #endregion

        #region Helper DeepClone

        /// <summary>
        /// Video and Audio are deep-cloned so the copy shares no mutable sub-objects; a null part
        /// stays null.
        /// </summary>
        protected EncoderSettings DeepClone(EncoderSettings obj)
        {
            if (obj is null)
                return null;
            obj.ContentTypesUsed = ContentTypesUsed;
            obj.Video = Video?.DeepClone() as EncoderVideoSettings;
            obj.Audio = Audio?.DeepClone() as EncoderAudioSettings;
            return obj;
        }

        #endregion
    }
}
