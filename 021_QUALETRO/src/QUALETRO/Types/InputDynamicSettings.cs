/*
 * Holds an input port's index, gain and mute state with value equality over all three fields, a
 * hash built from them and a copy into a fresh or supplied instance.
 */
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class InputDynamicSettings
    {
        [DataMember]
        public int PortIndex { get; set; }
        [DataMember]
        public int Gain { get; set; }
        [DataMember]
        public bool Mute { get; set; }

        #region Equality Operators
        public static bool operator ==(InputDynamicSettings left, InputDynamicSettings right)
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

        public static bool operator !=(InputDynamicSettings left, InputDynamicSettings right)
        {
            return !(left == right);
        }
        #endregion // Equality operators

        #region IEquatable<InputDynamicSettings> Members

        public override bool Equals(object obj)
        {
            // The as cast turns a null or a different type into null, which the typed Equals
            // rejects.
            return Equals(obj as InputDynamicSettings);
        }

        public bool Equals(InputDynamicSettings other)
        {
            // If reference compare
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            else if (ReferenceEquals(this, other))
            {
                return true;
            }

            // If runtime types do not match.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // Reached only with matching runtime types, so a derived instance never equals a base
            // one; all three fields must match exactly.
            return (this.PortIndex == other.PortIndex) &&
                   (this.Gain == other.Gain) && 
                   (this.Mute == other.Mute);
        }
        #endregion

        #region DeepCloneable<InputDynamicSettings> Members
        public override int GetHashCode()
        {
            // For PortIndex 1, Gain 3, Mute true: 1, then (4 | 0) + 3 = 7, then (28 | 0) + 1 = 29,
            // since an int hashes to itself and true hashes to 1.
            int hash = this.PortIndex.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.Gain.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.Mute.GetHashCode();
            return hash;
        }

        public virtual object DeepClone()
        {
            return this.DeepClone(new InputDynamicSettings());
        }

        /// <summary>
        /// Overwrites all three fields of the given object and returns that same object;
        /// DeepClone() passes a new one.
        /// </summary>
        public InputDynamicSettings DeepClone(InputDynamicSettings obj)
        {
            obj.PortIndex = this.PortIndex;
            obj.Gain = this.Gain;
            obj.Mute = this.Mute;
            return obj;
        }
        #endregion
    }
}
