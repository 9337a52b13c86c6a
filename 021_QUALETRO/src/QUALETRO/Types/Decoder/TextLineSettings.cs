/*
 * Holds what a TextLine module draws: the text, its position and size, a scrolling factor and a
 * colour. The constructor sets every field, so equality, hashing, ToString and cloning can read
 * them without null checks on new instances. Equality and hashing cover the same six fields, and
 * cloning copies Position and Color deeply.
 */
namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using ServiceStack;

    /// <summary>
    /// Defines the <see cref="TextLineSettings" />.
    /// </summary>
    [DataContract]
    [Api(Description = "The TextLine module Settings.")]
    public class TextLineSettings : IEquatable<TextLineSettings>, IDeepCloneable
    {
        /// <summary>
        /// Defaults are empty text at (0, 0), zero width, height and scrolling factor, and opaque
        /// black.
        /// </summary>
        public TextLineSettings()
        {
            TextLine = string.Empty;
            TextPosition = new Position { X = 0, Y = 0 };
            Width = 0;
            Height = 0;
            ScrollingFactor = 0f;
            Color = new ArgbPixel { Red = 0, Green = 0, Blue = 0, Alpha = 255 };
        }

        [DataMember]
        [ApiMember(Name = "TextLine", Description = "The Line of text to be rendered.", IsRequired = true)]
        public string TextLine { get; set; }

        [DataMember]
        [IgnoreDataMember]
        public Position TextPosition { get; set; }

        [DataMember]
        [IgnoreDataMember]
        public int Width { get; set; }

        [DataMember]
        [IgnoreDataMember]
        public int Height { get; set; }

        [DataMember]
        [IgnoreDataMember]
        public float ScrollingFactor { get; set; }

        [DataMember]
        [ApiMember(Name = "Color", Description = "The text color.", IsRequired = true)]
        public ArgbPixel Color { get; set; }

        public static bool operator ==(TextLineSettings left, TextLineSettings right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left is null || right is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(TextLineSettings left, TextLineSettings right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TextLineSettings);
        }

        public bool Equals(TextLineSettings other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // A subclass instance never equals a plain TextLineSettings.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // TextPosition and Color use their types' == operators. ScrollingFactor is an exact
            // float comparison, so a NaN value never equals itself.
            return TextLine == other.TextLine
                && TextPosition == other.TextPosition
                && Width == other.Width
                && Height == other.Height
                && ScrollingFactor == other.ScrollingFactor
                && Color == other.Color;
        }

        public override int GetHashCode()
        {
            // Blank text adds 0. TextPosition and Color are hashed without null checks, so setting
            // either to null makes GetHashCode throw.
            int hashCode = string.IsNullOrWhiteSpace(TextLine) ? 0 : TextLine.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 30) + TextPosition.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 30) + Width.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 30) + Height.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 30) + Color.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 30) + ScrollingFactor.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            // Blank text prints as "None"; a null TextPosition or Color throws here.
            return string.Format(
                CultureInfo.InvariantCulture,
                "TextLine = {0}, Position = {1}, Width = {2}, Height = {3}, ScrollingFactor = {4}, Color = {5}",
                string.IsNullOrWhiteSpace(TextLine) ? "None" : TextLine,
                TextPosition.ToString(),
                Width,
                Height,
                ScrollingFactor,
                Color.ToString());
        }

        /// <summary>
        /// Virtual, so a subclass can return its own type, and the protected overload fills the
        /// fields of this class.
        /// </summary>
        public virtual object DeepClone()
        {
            return DeepClone(new TextLineSettings());
        }

        protected TextLineSettings DeepClone(TextLineSettings obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.TextLine = TextLine;
            // A null position or colour stays null in the clone; otherwise each is copied through
            // its own DeepClone, so the two objects share neither instance.
            obj.TextPosition = TextPosition?.DeepClone() as Position;
            obj.Width = Width;
            obj.Height = Height;
            obj.ScrollingFactor = ScrollingFactor;
            obj.Color = Color?.DeepClone() as ArgbPixel;
            return obj;
        }
    }
}
