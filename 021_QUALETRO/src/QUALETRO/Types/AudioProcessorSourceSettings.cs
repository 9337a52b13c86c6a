using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace QUALETRO.Types
{
    /// <summary>
    /// A settings type with no fields of its own, so any two instances of the same type are equal.
    /// </summary>
    [DataContract]
    public class AudioProcessorSourceSettings : IEquatable<AudioProcessorSourceSettings>, IDeepCloneable
    {
        /// <summary>
        /// Shared counter; Interlocked makes the increment atomic across threads so instances get
        /// distinct values.
        /// </summary>
        private static int lastHash = 1;
        private int hash;

        #region == & != operators

        public AudioProcessorSourceSettings() : base()
        {
            // Each instance gets its own counter value; GetHashCode depends only on the
            // run-time type, so equal instances hash the same.
            hash = System.Threading.Interlocked.Increment(ref lastHash);
        }

        public static bool operator ==(AudioProcessorSourceSettings left, AudioProcessorSourceSettings right)
        {
            // Check for ReferenceEquals first because this is going to be used
            // most often, and will save time.
            if (ReferenceEquals(left, right))
                return true;

            if ((null == left) || (null == right))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(AudioProcessorSourceSettings left, AudioProcessorSourceSettings right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            // If parameter is null, return false
            // Optimization for a common success case.
            // If run-time types are not exactly the same, return false.
            // Return true if the fields match:
            return Equals(obj as AudioProcessorSourceSettings);
        }

        public bool Equals(AudioProcessorSourceSettings other)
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
            return true;
        }

        public override int GetHashCode()
        {
            return GetType().GetHashCode();
        }

        #endregion

        #region DeepCloneable implementation

        public virtual object DeepClone()
        {
            return DeepClone(new AudioProcessorSourceSettings());
        }

        #endregion

        #region Helper DeepClone

        /// <summary>
        /// Nothing to copy, so the target comes back unchanged; the clone gets a fresh hash from
        /// its constructor.
        /// </summary>
        protected AudioProcessorSourceSettings DeepClone(AudioProcessorSourceSettings obj)
        {
            if (obj is null)
                return null;

            return obj;
        }

        #endregion
    }
}
