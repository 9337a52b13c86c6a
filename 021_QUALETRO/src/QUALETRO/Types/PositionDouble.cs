/*
 * A mutable 2D point of doubles with value semantics. Its arithmetic operators return new
 * instances and never change their operands. Equality compares X and Y exactly, and the hash is
 * built from both coordinates. It works with SizeDouble, whose Width and Height act as X and Y
 * offsets, and with RectangleDouble, using this point as the top-left corner.
 */
namespace QUALETRO.Types
{
    using System;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using QUALETRO.Types.Utilities;

    using ServiceStack;

    [DataContract]
    public class PositionDouble : IEquatable<PositionDouble>, IDeepCloneable
    {
        /// <summary>
        /// A new instance is built on every access, so a caller that changes the result cannot
        /// alter later Origin values.
        /// </summary>
        public static PositionDouble Origin => new PositionDouble { X = 0, Y = 0 };

        [DataMember]
        public double X { get; set; }

        [DataMember]
        public double Y { get; set; }

        public static PositionDouble operator +(PositionDouble left, PositionDouble right) => new PositionDouble { X = left.X + right.X, Y = left.Y + right.Y };

        /// <summary>
        /// Width is added to X and Height to Y, so (1, 2) plus a 3 x 4 size gives (4, 6).
        /// </summary>
        public static PositionDouble operator +(PositionDouble left, SizeDouble right) => new PositionDouble { X = left.X + right.Width, Y = left.Y + right.Height };

        public static PositionDouble operator -(PositionDouble elem) => new PositionDouble { X = -elem.X, Y = -elem.Y };

        public static PositionDouble operator -(PositionDouble left, PositionDouble right) => new PositionDouble { X = left.X - right.X, Y = left.Y - right.Y };

        public static PositionDouble operator -(PositionDouble left, SizeDouble right) => new PositionDouble { X = left.X - right.Width, Y = left.Y - right.Height };

        /// <summary>
        /// A zero scalar does not throw; double division yields infinity or NaN.
        /// </summary>
        public static PositionDouble operator /(PositionDouble elem, double scalar) => new PositionDouble { X = elem.X / scalar, Y = elem.Y / scalar };

        /// <summary>
        /// If left is null the result is whether right is null; otherwise Equals decides, and it
        /// returns false for a null right.
        /// </summary>
        public static bool operator ==(PositionDouble left, PositionDouble right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(PositionDouble left, PositionDouble right) => !(left == right);

        public override bool Equals(object obj) =>
            this.Equals(obj as PositionDouble);

        /// <summary>
        /// Math.Round rounds midpoints to even by default, so Round(0) of (2.5, 3.5) gives (2, 4).
        /// </summary>
        public PositionDouble Round(int decimals) => new PositionDouble
        {
            X = Math.Round(this.X, decimals),
            Y = Math.Round(this.Y, decimals)
        };

        /// <summary>
        /// Right and Bottom are the far edges. The point (10, 20) with width 5 and height 8 gives
        /// Left 10, Top 20, Right 15, Bottom 28.
        /// </summary>
        public RectangleDouble ToRectangleDouble(double width, double height) => new RectangleDouble
        {
            Left = this.X,
            Top = this.Y,
            Right = this.X + width,
            Bottom = this.Y + height
        };

        public bool Equals(PositionDouble other)
        {
            if (ReferenceEquals(this, other))
                return true;

            if (other is null)
                return false;

            // A derived-type instance never equals a base instance, even with the same
            // coordinates.
            if (GetType() != other.GetType())
                return false;

            // Exact double comparison, so (0.1 + 0.2, 0) is not equal to (0.3, 0).
            return this.X == other.X && this.Y == other.Y;
        }

        public override int GetHashCode()
        {
            var hashCodeBuilder = new HashCodeBuilder(0);
            hashCodeBuilder.Add(this.X);
            hashCodeBuilder.Add(this.Y);
            return (int)hashCodeBuilder;
        }

        /// <summary>
        /// Interpolation formats the doubles with the current culture.
        /// </summary>
        public override string ToString() => $"({X}, {Y})";

        public virtual object DeepClone()
        {
            return new PositionDouble
            {
                X = this.X,
                Y = this.Y
            };
        }
    }
}
