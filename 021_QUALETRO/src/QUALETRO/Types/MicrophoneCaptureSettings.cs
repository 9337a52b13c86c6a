/*
 * Holds the user-chosen action and audio sampling format for a microphone capture module, as a
 * serializable object with member-wise equality, hashing, text form and deep copy. Each of these
 * operations covers both members.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class MicrophoneCaptureSettings : IEquatable<MicrophoneCaptureSettings>, IDeepCloneable
    {
        /// <summary>
        /// A new instance starts in the Stop action, and SamplingFormat keeps its type's default
        /// value.
        /// </summary>
        public MicrophoneCaptureSettings()
        {
            UserAction = UserAction.Stop;
        }

        [DataMember]
        public UserAction UserAction { get; set; }
        [DataMember]
        public AudioSamplingFormat SamplingFormat { get; set; }

        public static bool operator ==(MicrophoneCaptureSettings left, MicrophoneCaptureSettings right)
        {
            // check if both parameter references are the same value
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // check if either of the parameters is null
            if (left is null || right is null)
            {
                return false;
            }

            // since this works, we can invoke by simply calling op_equals on the first operand.
            return left.Equals(right);
        }

        public static bool operator !=(MicrophoneCaptureSettings left, MicrophoneCaptureSettings right)
        {
            // return just the opposite of the overloaded == operator for complete API compatibility.
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MicrophoneCaptureSettings);
        }

        public bool Equals(MicrophoneCaptureSettings other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The exact-type check keeps equality symmetric between this class and any subclass.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // Two settings are equal only when both the action and the sampling format match.
            return this.UserAction == other.UserAction &&
                this.SamplingFormat == other.SamplingFormat;
        }

        public override int GetHashCode()
        {
            // Uses the same shift-OR-add mixing as the other settings types; both members compared
            // in Equals feed the hash.
            int hashCode = UserAction.GetHashCode();
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + SamplingFormat.GetHashCode();

            return hashCode;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "User action = {0}, Sampling format = {1}", UserAction, SamplingFormat);
        }

        /// <summary>
        /// Hands a fresh instance to the protected overload, so a subclass can reuse the copying
        /// with an instance of its own type.
        /// </summary>
        public virtual object DeepClone()
        {
            return DeepClone(new MicrophoneCaptureSettings());
        }

        /// <summary>
        /// Returns null for a null target instead of throwing.
        /// </summary>
        protected MicrophoneCaptureSettings DeepClone(MicrophoneCaptureSettings obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.UserAction = this.UserAction;
            obj.SamplingFormat = this.SamplingFormat;

            return obj;
        }
    }
}
