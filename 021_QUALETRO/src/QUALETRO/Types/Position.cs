namespace QUALETRO.Types
{
    using System;
    using System.Runtime.Serialization;

    using QUALETRO.Types.Utilities;

    /// <summary>
    /// A 2-D point in whole pixels, the integer counterpart of <see cref="PositionDouble"/>.
    /// </summary>
    [DataContract]
    public class Position : IEquatable<Position>, IDeepCloneable
    {
        [DataMember]
        public int X { get; set; }

        [DataMember]
        public int Y { get; set; }

        /// <summary>
        /// If left is null, the result is whether right is also null.
        /// </summary>
        public static bool operator ==(Position left, Position right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(Position left, Position right) => !(left == right);

        public override bool Equals(object obj) =>
            this.Equals(obj as Position);

        public bool Equals(Position other)
        {
            if (ReferenceEquals(this, other))
                return true;

            if (other is null)
                return false;

            if (GetType() != other.GetType())
                return false;

            return this.X == other.X && this.Y == other.Y;
        }

        public override int GetHashCode()
        {
            var hashCodeBuilder = new HashCodeBuilder(0);
            hashCodeBuilder.Add(this.X);
            hashCodeBuilder.Add(this.Y);
            return (int)hashCodeBuilder;
        }

        public override string ToString() => $"({X}, {Y})";

        public virtual object DeepClone()
        {
            return new Position
            {
                X = this.X,
                Y = this.Y
            };
        }
    }
}
