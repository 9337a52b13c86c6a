using System;
using System.Globalization;
using System.Runtime.Serialization;
using ServiceStack;

namespace QUALETRO.Types
{
    /// <summary>
    /// Frame rate fractional representation in frames per second.
    /// </summary>
    [DataContract]
    [Api("Frame rate fractional representation in frames per second.")]
    public class FrameRate : IEquatable<FrameRate>, IDeepCloneable
    {
        /// <summary>
        /// Defaults to 0/1, a zero rate that is not treated as infinite by the comparisons.
        /// </summary>
        public FrameRate()
        {
            Numerator = 0;
            Denominator = 1;
        }

        /// <summary>
        /// Numerator part of the frame rate.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Numerator", Description = "Numerator part of the frame rate.")]
        public int Numerator { get; set; }

        /// <summary>
        /// Denominator part of the frame rate.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Denominator", Description = "Denominator part of the frame rate.")]
        public int Denominator { get; set; }

        /// <inheritdoc />
        public static bool operator ==(FrameRate left, FrameRate right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (left is null || right is null)
                return false;

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(FrameRate left, FrameRate right) => !(left == right);

        /// <inheritdoc />
        public static bool operator <(FrameRate left, FrameRate right)
        {
            // A zero denominator is taken as infinity; if both sides are infinite, neither < nor >
            // holds. Null operands throw here, unlike ==.
            if (left.Denominator == 0)
                return false; //left is infinity

            if (right.Denominator == 0)
                return true; //right is infinity

            // Compared as doubles, so 30000/1001 (about 29.97) is less than 30/1.
            return (double)left.Numerator/left.Denominator < (double)right.Numerator /right.Denominator;
        }

        /// <inheritdoc />
        public static bool operator >(FrameRate left, FrameRate right)
        {
            // Zero denominators mirror the < operator: left infinite is greater, right infinite is
            // not.
            if (left.Denominator == 0)
                return true; //left is infinity

            if (right.Denominator == 0)
                return false; //right is infinity

            return (double)left.Numerator / left.Denominator > (double)right.Numerator / right.Denominator;
        }
        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as FrameRate);

        /// <inheritdoc />
        public bool Equals(FrameRate other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // Equality is on the raw fields, so 60/2 and 30/1 are unequal even though < and >
            // treat them as the same rate.
            return Numerator == other.Numerator && Denominator == other.Denominator;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var result = Numerator.GetHashCode();
            result = result.RotateLeft(2) + Denominator.GetHashCode();

            return result;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // A zero denominator would give Infinity or NaN, so the raw fraction is printed
            // instead.
            if (Denominator == 0)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}/{1}", Numerator, Denominator);
            }

            // Two decimals in the invariant culture, for example 30000/1001 prints as "29.97".
            return string.Format(CultureInfo.InvariantCulture, "{0:N2}",
                (double) Numerator/Denominator);
        }

        /// <inheritdoc />
        public virtual object DeepClone()
        {
            return new FrameRate {Numerator = Numerator, Denominator = Denominator};
        }

        /// <summary>
        /// FrameRate class is a fraction containing two integers. You can use this function to get a double value of
        /// the fraction.
        /// </summary>
        public double AsDouble()
        {
            // A zero denominator gives positive or negative infinity, or NaN when the numerator is
            // also 0, rather than throwing.
            return (double)Numerator / Denominator;
        }
    }
}
