/*
 * Describes an encoder module choice plus two optional audio overrides, each a flag paired with a
 * value, and gives it value equality, a matching hash and a field copy. Equals and GetHashCode
 * look at an override value only when its flag is set, so a value left behind after its flag is
 * cleared does not affect comparisons. The public DeepClone builds a new instance and hands it to
 * the protected overload, which copies every field, including values whose flag is off.
 */
using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class EncoderInformation
    {
        [DataMember]
        public Guid EncoderModuleID { get; set; }
        [DataMember]
        public bool IsAudioBitrateOverridden { get; set; }
        [DataMember]
        public int AudioBitrateOverride { get; set; }
        [DataMember]
        public bool IsAudioAACProfileOverridden { get; set; }
        [DataMember]
        public AACProfile AudioAACProfileOverride { get; set; }

        #region Equality Operators

        /// <summary>
        /// Both operators route to Equals, so == and != follow the same flag-gated comparison
        /// rather than reference identity.
        /// </summary>
        public static bool operator ==(EncoderInformation left, EncoderInformation right)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (left is null || right is null)
            {
                return false;
            }

            return left.Equals(right);
        }
        public static bool operator !=(EncoderInformation left, EncoderInformation right)
        {
            return !(left == right);
        }
        #endregion // Equality operators

        #region IEquatable<EncoderInformation> Members

        public override bool Equals(object obj)
        {
            // A null or an object of another type becomes null through the as cast, and the typed
            // Equals then returns false.
            return Equals(obj as EncoderInformation);
        }

        public bool Equals(EncoderInformation other)
        {
            if (other is null)
            {
                return false;
            }
            else if (ReferenceEquals(this, other))
            {
                return true;
            }

            // A derived-type instance never equals a base instance here, even when every field
            // matches.
            if (GetType() != other.GetType())
            {
                return false;
            }

            bool ret = this.EncoderModuleID == other.EncoderModuleID &&
                       this.IsAudioBitrateOverridden == other.IsAudioBitrateOverridden &&
                       this.IsAudioAACProfileOverridden == other.IsAudioAACProfileOverridden;

            // The flags already matched above, so checking this side's flag decides for both; e.g.
            // with both flags false, bitrates 128 and 256 still compare equal.
            if (ret && this.IsAudioBitrateOverridden)
            {
                ret = this.AudioBitrateOverride == other.AudioBitrateOverride;
            }

            if (ret && this.IsAudioAACProfileOverridden)
            {
                ret = this.AudioAACProfileOverride == other.AudioAACProfileOverride;
            }

            return ret;
        }
        #endregion

        #region DeepCloneable<EncoderInformation> Members

        public override int GetHashCode()
        {
            // Each step shifts the running value left by two, ORs in that value shifted right by
            // thirty, then adds the next field's hash; a disabled override adds zero, as Equals
            // skips it.
            int hash = this.EncoderModuleID.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.IsAudioBitrateOverridden.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.IsAudioAACProfileOverridden.GetHashCode();
            hash = (hash << 2 | hash >> 30) + (this.IsAudioBitrateOverridden ? this.AudioBitrateOverride.GetHashCode() : 0);
            hash = (hash << 2 | hash >> 30) + (this.IsAudioAACProfileOverridden ? this.AudioAACProfileOverride.GetHashCode() : 0);
            return hash;
        }

        public virtual object DeepClone()
        {
            return this.DeepClone(new EncoderInformation());
        }

        /// <summary>
        /// Writes into the instance passed in and returns it, so a derived class can supply its own
        /// new object and have these base fields filled.
        /// </summary>
        protected EncoderInformation DeepClone(EncoderInformation obj)
        {
            obj.EncoderModuleID = this.EncoderModuleID;
            obj.IsAudioBitrateOverridden = this.IsAudioBitrateOverridden;
            obj.AudioBitrateOverride = this.AudioBitrateOverride;
            obj.IsAudioAACProfileOverridden = this.IsAudioAACProfileOverridden;
            obj.AudioAACProfileOverride = this.AudioAACProfileOverride;
            return obj;
        }
        #endregion
    }
}
