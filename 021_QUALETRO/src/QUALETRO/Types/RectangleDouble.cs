namespace QUALETRO.Types
{
    using System;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using QUALETRO.Types.Utilities;

    using ServiceStack;

    /// <summary>
    /// Represents the 2-dimensional rectangle made with double values.
    /// </summary>
    [DataContract]
    [Api(Description = "Rectangle with double values in 2-dimensional space.")]
    public class RectangleDouble : IEquatable<RectangleDouble>, IDeepCloneable
    {
        public static RectangleDouble Empty => new RectangleDouble();

        public static RectangleDouble Default => new RectangleDouble { Top = 0, Left = 0, Right = 1, Bottom = 1 };

        /// <summary>
        /// Left edge.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Left", Description = "Rectangle Left edge.")]
        public double Left { get; set; }

        /// <summary>
        /// Top edge.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Top", Description = "Rectangle Top edge.")]
        public double Top { get; set; }

        /// <summary>
        /// Right edge.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Right", Description = "Rectangle Right edge.")]
        public double Right { get; set; }

        /// <summary>
        /// Bottom edge.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Bottom", Description = "Rectangle Bottom edge.")]
        public double Bottom { get; set; }

        /// <summary>
        /// Width.
        /// </summary>
        public double Width => this.Right - this.Left;

        /// <summary>
        /// Height.
        /// </summary>
        public double Height => this.Bottom - this.Top;

        /// <summary>
        /// Top left corner position
        /// </summary>
        public PositionDouble Position => new PositionDouble { X = this.Left, Y = this.Top };

        /// <summary>
        /// Width and Height of the rectangle
        /// </summary>
        public SizeDouble Size => new SizeDouble { Width = this.Width, Height = this.Height };

        /// <summary>
        /// A rectangle is empty when its width or height is zero or negative, so one with inverted
        /// edges counts as empty.
        /// </summary>
        public bool IsEmpty => this.Size.IsEmpty;

        /// <summary>
        /// The center is the top-left corner plus half the size. For example, (2, 4, 6, 10) has a
        /// center of (4, 7).
        /// </summary>
        public PositionDouble Center => this.Position + this.Size / 2;

        public static bool operator ==(RectangleDouble left, RectangleDouble right)
        {
            if (ReferenceEquals(left, right))
                return true;

            return left?.Equals(right) ?? right is null;
        }

        public static bool operator !=(RectangleDouble left, RectangleDouble right) => !(left == right);

        /// <summary>
        /// Create new object by rounding values in current one. 
        /// </summary>
        /// <param name="decimals">Number of fractional decimals</param>
        /// <returns>New rounded position</returns>
        public RectangleDouble Round(int decimals) => new RectangleDouble
        {
            Left = Math.Round(this.Left, decimals),
            Top = Math.Round(this.Top, decimals),
            Right = Math.Round(this.Right, decimals),
            Bottom = Math.Round(this.Bottom, decimals)
        };

        /// <summary>
        /// Create new rectangle which is an intersection of current rectangle and the other rectangle.
        /// </summary>
        /// <param name="other">The other rectangle</param>
        /// <returns>New rectangle being an intersection of current object and input parameter.</returns>
        public RectangleDouble Intersect(RectangleDouble other) => new RectangleDouble
        {
            Left = Math.Max(this.Left, other.Left),
            Top = Math.Max(this.Top, other.Top),
            Right = Math.Min(this.Right, other.Right),
            Bottom = Math.Min(this.Bottom, other.Bottom)
        }.Validate();

        /// <summary>
        /// Create new object scaled down accordingly to passed reference size. Useful for switching units, e.g. from pixels to percentage.
        /// </summary>
        /// <param name="refe">Reference size</param>
        /// <returns>New scaled down position.</returns>
        public RectangleDouble Normalize(RectangleDouble refe) => new RectangleDouble
        {
            Left = this.Left / refe.Width,
            Top = this.Top / refe.Height,
            Right = this.Right / refe.Width,
            Bottom = this.Bottom / refe.Height
        };

        /// <summary>
        /// Create new object offset by passed coordinates.
        /// </summary>
        /// <param name="offset">Offset of the new position</param>
        /// <returns>New offset position.</returns>
        public RectangleDouble Offset(PositionDouble offset) => new RectangleDouble {
            Left = this.Left + offset.X,
            Top = this.Top + offset.Y,
            Right = this.Right + offset.X,
            Bottom = this.Bottom + offset.Y
        };

        /// <summary>
        /// Create new object offset by the passed rectangle.
        /// </summary>
        /// <param name="offset">Offset of the new rectangle</param>
        /// <returns>New offset rectangle.</returns>
        public RectangleDouble Offset(RectangleDouble offset) => this.Offset(offset.Position);

        /// <summary>
        /// Create new object offset by passed coordinates.
        /// </summary>
        /// <param name="offsetX">X component of new position</param>
        /// <param name="offsetY">Y component of new position</param>
        /// <returns>New offset position.</returns>
        public RectangleDouble Offset(double offsetX, double offsetY) => new RectangleDouble
        {
            Left = this.Left + offsetX,
            Top = this.Top + offsetY,
            Right = this.Right + offsetX,
            Bottom = this.Bottom + offsetY
        };

        /// <summary>
        /// Create a new object by per-element multiplying existing object by the passed coordinates.
        /// </summary>
        /// <param name="scaleX">Scale ratio for X</param>
        /// <param name="scaleY">Scale ratio for Y</param>
        /// <returns>New scaled rectangle.</returns>
        public RectangleDouble Scale(double scaleX, double scaleY) => new RectangleDouble
        {
            Left = this.Left * scaleX,
            Top = this.Top * scaleY,
            Right = this.Right * scaleX,
            Bottom = this.Bottom * scaleY
        };

        /// <summary>
        /// Create a new object by per-element multiplying existing object by the passed size.
        /// </summary>
        /// <param name="size">Size of the new position</param>
        /// <returns></returns>
        public RectangleDouble Scale(SizeDouble size) => new RectangleDouble
        {
            Left = this.Left * size.Width,
            Top = this.Top * size.Height,
            Right = this.Right * size.Width,
            Bottom = this.Bottom * size.Height
        };

        /// <summary>
        /// Create a new object by per-element multiplying existing object by the passed rectangle.
        /// </summary>
        /// <param name="rect">Rectangle of the new position</param>
        /// <returns>New scaled rectangle.</returns>
        public RectangleDouble Scale(RectangleDouble rect) => this.Scale(rect.Size);

        /// <summary>
        /// Create new rectangle which is an union of current rectangle and the other rectangle.
        /// </summary>
        /// <param name="other">The other rectangle</param>
        /// <returns>New rectangle being an union of current object and input parameter.</returns>
        public RectangleDouble Union(RectangleDouble other) => new RectangleDouble
        {
            Left = Math.Min(this.Left, other.Left),
            Top = Math.Min(this.Top, other.Top),
            Bottom = Math.Max(this.Bottom, other.Bottom),
            Right = Math.Max(this.Right, other.Right)
        };

        /// <summary>
        /// This returns the same instance when width and height are both positive, and null
        /// otherwise. A NaN edge also yields null.
        /// </summary>
        public RectangleDouble Validate()
        {
            if (!(this.Width > 0 && this.Height > 0))
                return null;
            return this;
        }

        public override bool Equals(object obj) =>
            this.Equals(obj as RectangleDouble);

        public bool Equals(RectangleDouble other)
        {
            if (ReferenceEquals(this, other))
                return true;

            if (other is null)
                return false;

            if (GetType() != other.GetType())
                return false;

            // This is an exact double comparison, so values that differ only by rounding error
            // count as unequal.
            return this.Left == other.Left && this.Top == other.Top &&
                this.Right == other.Right && this.Bottom == other.Bottom;
        }

        public override int GetHashCode()
        {
            var hashCodeBuilder = new HashCodeBuilder(0);
            hashCodeBuilder.Add(this.Left);
            hashCodeBuilder.Add(this.Top);
            hashCodeBuilder.Add(this.Right);
            hashCodeBuilder.Add(this.Bottom);
            return (int)hashCodeBuilder;
        }

        public override string ToString() => $"({this.Left}, {this.Top}, {this.Right}, {this.Bottom})";

        public virtual object DeepClone()
        {
            return new RectangleDouble
            {
                Left = this.Left,
                Top = this.Top,
                Right = this.Right,
                Bottom = this.Bottom
            };
        }
    }
}
