/*
 * Holds one temperature reading with its sensor id, name and sub-device type as a data contract.
 * Equality compares all four values exactly, and DeepClone fills a new Thermometer through the
 * typed overload.
 */
namespace QUALETRO.Types
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thermometer description.
    /// </summary>
    [DataContract]
    public class Thermometer : IEquatable<Thermometer>, IDeepCloneable
    {
        /// <summary>Gets or sets the identifier.</summary>
        /// <value>The identifier.</value>
        [DataMember]
        public int Id { get; set; }

        /// <summary>Gets or sets the name.</summary>
        /// <value>The name.</value>
        [DataMember]
        public string Name { get; set; }

        /// <summary>Gets or sets the type.</summary>
        /// <value>The type.</value>
        [DataMember]
        public SubDeviceType Type { get; set; }

        /// <summary>Gets or sets the temperature.</summary>
        /// <value>The temperature.</value>
        [DataMember]
        public double Temperature { get; set; }

        /// <summary>
        /// Two nulls or the same reference are equal, exactly one null is unequal, and otherwise
        /// the instance Equals decides.
        /// </summary>
        public static bool operator ==(Thermometer left, Thermometer right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;

            return left.Equals(right);
        }

        public static bool operator !=(Thermometer left, Thermometer right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Thermometer);
        }

        public bool Equals(Thermometer other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Runtime types must match exactly, so a derived instance never equals a base
            // Thermometer with the same values.
            if (GetType() != other.GetType()) return false;

            // Temperature uses exact double ==, so readings that differ in the last bit are
            // unequal; Name uses ordinal string ==, under which two nulls are equal.
            return Id == other.Id && 
                Name == other.Name && 
                Type == other.Type && 
                Temperature == other.Temperature;
        }

        public override int GetHashCode()
        {
            int hash = Id.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + this.Name?.GetHashCode() ?? 0;
            hash = (hash << 2 | hash >> (32 - 2)) + Type.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + Temperature.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Fills the supplied obj, which must not be null; every member is a value or an immutable
        /// string, so plain assignment gives an independent copy.
        /// </summary>
        public Thermometer DeepClone(Thermometer obj)
        {
            obj.Id = this.Id;
            obj.Name = this.Name;
            obj.Type = this.Type;
            obj.Temperature = this.Temperature;

            return obj;
        }

        /// <summary>
        /// Untyped clone entry point: creates an empty Thermometer and fills it through the typed
        /// overload.
        /// </summary>
        public virtual object DeepClone()
        {
            var returnObject = new Thermometer();
            return DeepClone(returnObject);
        }
    }
}
