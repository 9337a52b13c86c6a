using System;
using System.Globalization;
using System.Runtime.Serialization;

using ServiceStack;
using ServiceStack.DataAnnotations;

namespace QUALETRO.Types
{
    /// <summary>
    /// Description of an audio stream format. All four fields take part in equality and hashing.
    /// </summary>
    [DataContract]
    [Api(Description = "Audio detailed parameters.")]
    public class AudioParameters : IEquatable<AudioParameters>, IDeepCloneable
    {
        [DataMember]
        [ApiMember(Name = nameof(SamplingRate), Description = "Audio sampling rate, in Hz.")]
        public int SamplingRate { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(SampleSize), Description = "Audio sampling size, in bits, of each sample.")]
        public int SampleSize { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(ChannelCount), Description = "Number of audio channels.")]
        public int ChannelCount { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(IsPCM), Description = "Value indicating whether data is in PCM (Pulse-Coded Modulation) format.")]
        public bool IsPCM { get; set; }

        #region == & != operators

        public static bool operator ==(AudioParameters left, AudioParameters right)
        {
            // Check for ReferenceEquals first because this is going to be used
            // most often, and will save time.
            if (ReferenceEquals(left, right))
                return true;

            if ((null == left) || (null == right))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(AudioParameters left, AudioParameters right)
        {
            return !(left == right);
        }

        #endregion

        #region IEqualityComparer stuff

        public override bool Equals(object obj)
        {
            // If parameter is null, return false
            // Optimization for a common success case.
            // If run-time types are not exactly the same, return false.
            // Return true if the fields match:
            return Equals(obj as AudioParameters);
        }

        /// <summary>
        /// A subclass instance never equals a base instance, because the run-time types must match
        /// exactly.
        /// </summary>
        public bool Equals(AudioParameters other)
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
            return ((SamplingRate == other.SamplingRate) && (SampleSize == other.SampleSize) && (ChannelCount == other.ChannelCount) && (IsPCM == other.IsPCM));
        }

        public override int GetHashCode()
        {
            // Rotate-and-add over the same fields Equals compares, in a fixed order.
            int hash = SamplingRate.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + SampleSize.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + ChannelCount.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + IsPCM.GetHashCode();

            return hash;
        }

        #endregion

        #region IDeepCloneable

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Sampling Rate = {0} Hz, Sample size = {1} bits, {2} Channels, IsPCM = {3}", SamplingRate, SampleSize, ChannelCount, IsPCM);
        }

        /// <summary>
        /// A new instance is created directly, so a subclass that does not override this gets a
        /// base-type copy.
        /// </summary>
        public virtual object DeepClone()
        {
            return new AudioParameters { SamplingRate = SamplingRate, SampleSize = SampleSize, ChannelCount = ChannelCount, IsPCM = IsPCM };
        }

        #endregion
    }
}
