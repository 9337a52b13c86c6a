/*
 * Holds an output port's index, volume and mute state, compared field by field, hashed from the
 * same three fields and copyable into a new or existing instance.
 */
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class OutputDynamicSettings
    {
        [DataMember]
        public int PortIndex { get; set; }
        [DataMember]
        public int Volume { get; set; }
        [DataMember]
        public bool Mute { get; set; }

        #region Equality Operators
        public static bool operator ==(OutputDynamicSettings left, OutputDynamicSettings right)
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

        public static bool operator !=(OutputDynamicSettings left, OutputDynamicSettings right)
        {
            return !(left == right);
        }
        #endregion // Equality operators

        #region IEquatable<OutputDynamicSettings> Members

        public override bool Equals(object obj)
        {
            // The as cast turns a null or a different type into null, which the typed Equals
            // rejects.
            return Equals(obj as OutputDynamicSettings);
        }

        public bool Equals(OutputDynamicSettings other)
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

            // Reached only with matching runtime types, so a derived instance is not equal to a
            // base one; all three fields must match exactly.
            return this.PortIndex == other.PortIndex && 
                   this.Mute == other.Mute && 
                   this.Volume == other.Volume;
        }
        #endregion

        #region DeepCloneable<OutputDynamicSettings> Members
        public override int GetHashCode()
        {
            // For PortIndex 2, Volume 10, Mute false: 2, then 8 + 10 = 18, then 72 + 0 = 72;
            // fields go in the order PortIndex, Volume, Mute, unlike the order in Equals, which
            // does not change either result.
            int hash = this.PortIndex.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.Volume.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.Mute.GetHashCode();
            return hash;
        }

        public virtual object DeepClone()
        {
            return this.DeepClone(new OutputDynamicSettings());
        }

        /// <summary>
        /// Copies the three value fields over whatever the given object held and returns it.
        /// </summary>
        public OutputDynamicSettings DeepClone(OutputDynamicSettings obj)
        {
            obj.PortIndex = this.PortIndex;
            obj.Volume = this.Volume;
            obj.Mute = this.Mute;
            return obj;
        }
        #endregion
    }
}
