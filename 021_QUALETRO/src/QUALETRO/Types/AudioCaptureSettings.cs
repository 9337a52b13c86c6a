/*
 * Holds the settings for one audio capture: the user action and action button, the sampling format
 * the capture is expected to deliver, and whether fail-safe audio is enabled. Equality and hashing
 * follow the same rule: the expected sampling format counts only when fail-safe audio is on, so
 * two instances that differ only in format compare equal while fail-safe is off. DeepClone builds
 * a fresh instance and hands it to the protected helper, which copies all four properties.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using System;
using System.Globalization;

namespace QUALETRO.Types
{
    [DataContract]
    public class AudioCaptureSettings : IEquatable<AudioCaptureSettings>, IDeepCloneable
    {
        /// <summary>
        /// Defaults for a new or deserialized instance: Stop, no valid button, 16-bit stereo 44100
        /// Hz, fail-safe off.
        /// </summary>
        public AudioCaptureSettings()
        {
            UserAction = UserAction.Stop;
            ActionButtonID = ActionButtonID.Invalid;

            ExpectedAudioSamplingFormat = AudioSamplingFormat.SampleAt16BitStereo44100Hz;
            FailSafeAudioEnabled = false;
        }

        [DataMember]
        public UserAction UserAction { get; set; }

        [DataMember(IsRequired = false)]
        public ActionButtonID ActionButtonID { get; set; }

        [DataMember(IsRequired = false)]
        public AudioSamplingFormat ExpectedAudioSamplingFormat { get; set; }

        [DataMember(IsRequired = false)]
        public bool FailSafeAudioEnabled { get; set; }


        #region == & != operators

        public static bool operator ==(AudioCaptureSettings left, AudioCaptureSettings right)
        {
            // Check for ReferenceEquals first because this is going to be used
            // most often, and will save time.
            if (ReferenceEquals(left, right))
                return true;

            if ((null == left) || (null == right))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(AudioCaptureSettings left, AudioCaptureSettings right)
        {
            return !(left == right);
        }

        #endregion

        #region Object test methods

        public override bool Equals(object obj)
        {
            // If parameter is null, return false
            // Optimization for a common success case.
            // If run-time types are not exactly the same, return false.
            // Return true if the fields match:
            return Equals(obj as AudioCaptureSettings);
        }

        public bool Equals(AudioCaptureSettings other)
        {
            // If parameter is null, return false
            if (other is null)
                return false;

            // Optimization for a common success case.
            if (ReferenceEquals(this, other))
                return true;

            // If run-time types are not exactly the same, return false.
            if (GetType() != other.GetType())
                return false;

            // Return true if the fields match:
            bool results = (UserAction == other.UserAction) && (ActionButtonID == other.ActionButtonID) && (FailSafeAudioEnabled == other.FailSafeAudioEnabled);
            // The flags are already known to be equal here, so the format is compared only when
            // both instances have fail-safe on; with it off, formats such as 44100 Hz and 48000 Hz
            // still give equal instances.
            if (results && FailSafeAudioEnabled)
                results = (ExpectedAudioSamplingFormat == other.ExpectedAudioSamplingFormat);

            return results;
        }

        /// <summary>
        /// Must match Equals: every field that Equals can ignore must also be left out of the hash,
        /// or equal instances would land in different hash buckets.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = UserAction.GetHashCode();
            // Each step shifts the running value left by 2, ORs in its top bits and adds the next
            // field, so the order of the fields affects the result.
            hash = (hash << 2 | hash >> (32 - 2)) + ActionButtonID.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + FailSafeAudioEnabled.GetHashCode();

            // The else branch shifts without adding the format, which keeps the format out of the
            // hash whenever Equals ignores it.
            if (FailSafeAudioEnabled)
                hash = (hash << 2 | hash >> (32 - 2)) + ExpectedAudioSamplingFormat.GetHashCode();
            else
                hash = hash << 2 | hash >> (32 - 2);

            return hash;
        }

        /// <summary>
        /// Prints the expected format even when fail-safe is off, although equality then ignores
        /// it.
        /// </summary>
        public override string ToString() 
        {
            return string.Format(CultureInfo.InvariantCulture, "User action = {0}, ActionButton = {1}, "+
                                                               "Matching audio sampling rate to capture {2} "+ 
                                                               "Failsafe audio = {3}",
                                                                 UserAction, ActionButtonID, ExpectedAudioSamplingFormat,
                                                                 FailSafeAudioEnabled);
        }

        #endregion

        #region DeepCloneable implementation

        public virtual object DeepClone()
        {
            return DeepClone(new AudioCaptureSettings());
        }

        #endregion

        #region Helper DeepClone

        /// <summary>
        /// Copies every property, including a format that equality may ignore, and returns null
        /// only when given null.
        /// </summary>
        protected AudioCaptureSettings DeepClone(AudioCaptureSettings obj)
        {
            if (obj is null)
                return null;

            obj.UserAction = UserAction;
            obj.ActionButtonID = ActionButtonID;
            obj.ExpectedAudioSamplingFormat = ExpectedAudioSamplingFormat;
            obj.FailSafeAudioEnabled = FailSafeAudioEnabled;

            return obj;
        }

        #endregion
    }
}
