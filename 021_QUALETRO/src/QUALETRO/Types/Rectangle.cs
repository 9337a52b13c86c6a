using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    /// This class was introduced specifically to support C3-51096 - Very large source resolution on a Matrox makes the video grid corrupt.
    /// This will store a rectangle, as integer values (left, top, right, bottom).
    /// This allows us to get around the Serialization issue by having ints instead of doubles.
    /// </summary>
    [DataContract]
    public class Rectangle : IEquatable<Rectangle>, IDeepCloneable
    {
        #region Public Properties

        /// <summary>
        /// Gets a 0-size rectangle instance at position (0; 0)
        /// </summary>
        public static Rectangle Empty { get { return empty; } }

        /// <summary>
        /// Left coordinate of the top-left corner of the source rectangle.
        /// </summary>
        [DataMember]
        public int Left { get; set; }

        /// <summary>
        /// Top coordinate of the top-left corner of the source rectangle.
        /// </summary>
        [DataMember]
        public int Top { get; set; }

        /// <summary>
        /// Right coordinate of the bottom-right corner of the source rectangle.
        /// </summary>
        [DataMember]
        public int Right { get; set; }

        /// <summary>
        /// Bottom coordinate of the bottom-right corner of the source rectangle.
        /// </summary>
        [DataMember]
        public int Bottom { get; set; }

        #endregion

        /// <summary>
        /// Check equality of two rectangles.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(Rectangle left, Rectangle right)
        {
            // Two null references count as equal. A single null is caught by the object casts
            // below, which also keep the check from recursing into this operator.
            if (ReferenceEquals(left, right))
                return true;

            if ((object)left == null || (object)right == null)
                return false;

            return left.Equals(right);
        }

        /// <summary>
        /// Check inequality
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(Rectangle left, Rectangle right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Rectangle);
        }

        /// <summary>
        /// Check equality of this rectangle with another rectangle.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(Rectangle other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Requires the exact same runtime type, so a subclass instance with the same
            // coordinates is not equal.
            if (GetType() != other.GetType())
                return false;

            return Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
        }

        public override int GetHashCode()
        {
            int hash = Left.GetHashCode();

            // Rotate-and-add over Left, Top, Right and Bottom in that order, so rectangles with
            // swapped coordinates usually hash differently.
            hash = ((hash << 2) | (hash >> 30)) + Top.GetHashCode();
            hash = ((hash << 2) | (hash >> 30)) + Right.GetHashCode();
            hash = ((hash << 2) | (hash >> 30)) + Bottom.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Creates a string representing the rectangle.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Uses the invariant culture so the text is the same on every unit's locale, for
            // example "(0, 0) - (1920, 1080)".
            return String.Format(CultureInfo.InvariantCulture, "({0}, {1}) - ({2}, {3})",
                Left, Top, Right, Bottom);
        }

        /// <summary>
        /// Creates a deep clone of the given instance.
        /// </summary>
        /// <returns></returns>
        public virtual object DeepClone()
        {
            // All four members are ints, so a new instance with copied values is a full deep copy.
            return new Rectangle
            {
                Left = this.Left,
                Top = this.Top,
                Right = this.Right,
                Bottom = this.Bottom,
            };
        }

        /// <summary>
        /// Gets the start location of the rectangle.
        /// </summary>
        /// <returns></returns>
        public Position GetTopLeft()
        {
            return new Position { X = Left, Y = Top };
        }

        /// <summary>
        /// Gets the size of the rectangle.
        /// </summary>
        public Size GetSize()
        {
            // No ordering is enforced, so a rectangle with Right less than Left gives a negative
            // width. For example, Left 100 and Right 40 give a width of -60.
            return new Size { Width = Right - Left, Height = Bottom - Top };
        }

        /// <summary>
        /// Gets the width of the rectangle.
        /// </summary>
        /// <returns></returns>
        public int GetWidth()
        {
            return Right - Left;
        }

        /// <summary>
        /// Gets the height of the rectangle.
        /// </summary>
        /// <returns></returns>
        public int GetHeight()
        {
            return Bottom - Top;
        }

        /// <summary>
        /// Clears the rectangle data.
        /// </summary>
        public void MakeEmpty()
        {
            // Changes this instance in place. Calling it on the shared Empty instance would change
            // what Empty returns.
            Left = Top = Right = Bottom = 0;
        }

        /// <summary>
        /// A single shared instance, set up at type load, is returned by every read of Empty. Its
        /// setters are public, so any caller that changes it changes it for everyone.
        /// </summary>
        private static Rectangle empty = new Rectangle();
    }
}
