/*
 * A mutable width-and-height pair of doubles with value semantics. Its operators and helpers
 * return new instances and never change their operands. IsEmpty treats a zero or negative
 * dimension as no area, and RectangleDouble relies on this for its own IsEmpty. Equality compares
 * both dimensions exactly, and the hash is built from both.
 */
namespace QUALETRO.Types
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using QUALETRO.Types.Utilities;

    [DataContract]
    public class SizeDouble : IEquatable<SizeDouble>, IDeepCloneable
    {
        [DataMember]
        public double Width { get; set; }

        [DataMember]
        public double Height { get; set; }

        /// <summary>
        /// One bad dimension is enough: 5 x 0 and 5 x -1 are both empty.
        /// </summary>
        public bool IsEmpty => Width <= 0 || Height <= 0;

        public static SizeDouble operator +(SizeDouble left, SizeDouble right) => new SizeDouble { Width = left.Width + right.Width, Height = left.Height + right.Height };

        /// <summary>
        /// No clamping is applied, so 2 x 2 minus 3 x 1 gives -1 x 1, which IsEmpty reports as
        /// empty.
        /// </summary>
        public static SizeDouble operator -(SizeDouble left, SizeDouble right) => new SizeDouble { Width = left.Width - right.Width, Height = left.Height - right.Height };

        /// <summary>
        /// RectangleDouble.Center divides its size by 2 with this operator. A zero scalar gives
        /// infinity or NaN rather than an exception.
        /// </summary>
        public static SizeDouble operator /(SizeDouble elem, double scalar) => new SizeDouble { Width = elem.Width / scalar, Height = elem.Height / scalar };

        /// <summary>
        /// If left is null the result is whether right is null; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(SizeDouble left, SizeDouble right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(SizeDouble left, SizeDouble right) => !(left == right);

        public override bool Equals(object obj) =>
            this.Equals(obj as SizeDouble);

        /// <summary>
        /// Create new object scaled down accordingly to passed reference element. Useful for switching units, e.g. from pixels to percentage.
        /// </summary>
        /// <param name="refElem">Reference element</param>
        /// <returns>New scaled down position.</returns>
        public SizeDouble Normalize(SizeDouble refElem) => new SizeDouble
        {
            Width = Width / refElem.Width,
            Height = Height / refElem.Height
        };

        /// <summary>
        /// Create new object by rounding values in current one.
        /// </summary>
        /// <param name="decimals">Number of fractional decimals</param>
        /// <returns>New rounded position</returns>
        public SizeDouble Round(int decimals) => new SizeDouble
        {
            Width = Math.Round(this.Width, decimals),
            Height = Math.Round(this.Height, decimals)
        };

        public bool Equals(SizeDouble other)
        {
            if (ReferenceEquals(this, other))
                return true;

            if (other is null)
                return false;

            // A derived-type instance never equals a base instance with the same dimensions.
            if (GetType() != other.GetType())
                return false;

            // Exact double comparison, so sizes that differ only by rounding error are unequal.
            return Width == other.Width && Height == other.Height;
        }

        public override int GetHashCode()
        {
            // Width is added before Height, and equal sizes add the same values in the same order,
            // so they hash alike.
            var hashCodeBuilder = new HashCodeBuilder(0);
            hashCodeBuilder.Add(Width);
            hashCodeBuilder.Add(Height);
            return (int)hashCodeBuilder;
        }

        /// <summary>
        /// Interpolation formats the doubles with the current culture, so the decimal separator can
        /// vary.
        /// </summary>
        public override string ToString() => $"({Width}, {Height})";

        public virtual object DeepClone()
        {
            // Only two doubles are copied, so the clone shares no state with the original.
            return new SizeDouble
            {
                Width = this.Width,
                Height = this.Height
            };
        }
    }
}
