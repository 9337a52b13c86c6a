using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace QUALETRO.Types
{
    [DataContract]
    public class AnalogAudioOutputSettings : IEquatable<AnalogAudioOutputSettings>, IDeepCloneable
    {
        /// <summary>
        /// The counter is shared by every instance and bumped atomically, so each new instance
        /// receives a distinct hash even when instances are built on several threads.
        /// </summary>
        private static int lastHash = 1;
        private int hash;
 
        public AnalogAudioOutputSettings() : base()
        {
            // For example, the first two instances get hashes 2 and 3. The counter wraps around
            // after int.MaxValue increments.
            this.hash = System.Threading.Interlocked.Increment(ref lastHash);
        }
        
        #region Operators

        #region Equality

        public static bool operator ==(AnalogAudioOutputSettings left, AnalogAudioOutputSettings right)
        {
            // Check for ReferenceEquals first to catch the case where both references are null.
            if (object.ReferenceEquals(left, right))
                return true;
            // Check for null before invoking the Equals method.
            if ((object)left == null || (object)right == null)
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(AnalogAudioOutputSettings left, AnalogAudioOutputSettings right)
        {
            return !(left == right);
        }
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="QUALETRO.Types.AnalogAudioOutputSettings"/>.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> to compare with the current <see cref="QUALETRO.Types.AnalogAudioOutputSettings"/>.</param>
        /// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current
        /// <see cref="QUALETRO.Types.AnalogAudioOutputSettings"/>; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as AnalogAudioOutputSettings);
        }

        public bool Equals(AnalogAudioOutputSettings other)
        {
            if ((object)other == null) return false;
            if ((object)this == (object)other) return true;

            if ((object)this.GetType() != (object)other.GetType()) return false;

            // Two instances of the same runtime type are always equal here, and their hash
            // codes match.
            return true;
        }

        /// <summary>
        /// Serves as a hash function for a <see cref="QUALETRO.Types.AnalogAudioOutputSettings"/> object.
        /// </summary>
        /// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
        public override int GetHashCode()
        {
            // The hash depends only on the runtime type, so equal instances and clones get the same
            // value.
            return this.GetType().GetHashCode();
        }

        public virtual object DeepClone()
        {
            return DeepClone(new AnalogAudioOutputSettings());
        }
        #endregion

        protected AnalogAudioOutputSettings DeepClone(AnalogAudioOutputSettings obj)
        {
            if (obj == null)
                return null;
            
            // There is no state to copy, so the fresh object is returned unchanged.
            return obj;
        }
    }
}
