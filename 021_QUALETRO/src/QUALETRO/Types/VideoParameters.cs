/*
 * Holds the detailed timing of a video signal as a data contract that can be compared, hashed,
 * printed and deep-copied: a VideoMode plus the pixel clock, porch and sync sizes, and the two
 * sync polarities. The == and != operators and both Equals overloads all lead to the typed Equals,
 * which compares every field. Mode is compared through VideoMode's own operator. GetHashCode folds
 * the same ten fields in the same order, so objects that compare equal hash alike. No constructor
 * is declared, so a fresh instance has a null Mode and zero or false in every other field.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ServiceStack;

namespace QUALETRO.Types
{
    /// <summary>
    /// Describes detailed video parameters
    /// </summary>
    [DataContract]
    [Api(Description = "Video detailed paremters.")]
    public class VideoParameters : IEquatable<VideoParameters>, IDeepCloneable
    {
        /// <summary>
        /// Video mode
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Mode", Description = "Video mode.")]
        public VideoMode Mode { get; set; }

        /// <summary>
        /// Pixel clock
        /// </summary>
        [DataMember]
        [ApiMember(Name = "PixelClock", Description = "Pixel clock (in kHz).")]
        public int PixelClock { get; set; }

        /// <summary>
        /// Horizontal front porch
        /// </summary>
        [DataMember]
        [ApiMember(Name = "HorizontalFrontPorch", Description = "Horizontal front porch (in pixels).")]
        public int HorizontalFrontPorch { get; set; }

        /// <summary>
        /// Horizontal back porch
        /// </summary>
        [DataMember]
        [ApiMember(Name = "HorizontalBackPorch", Description = "Horizontal back porch (in pixels).")]
        public int HorizontalBackPorch { get; set; }

        /// <summary>
        /// Horizontal sync (pixels)
        /// </summary>
        [DataMember]
        [ApiMember(Name = "HorizontalSync", Description = "Horizontal sync (in pixels).")]
        public int HorizontalSync { get; set; }

        /// <summary>
        /// Vertical front porch (lines)
        /// </summary>
        [DataMember]
        [ApiMember(Name = "VerticalFrontPorch", Description = "Vertical front porch (in lines).")]
        public int VerticalFrontPorch { get; set; }

        /// <summary>
        /// Vertical back porch (lines)
        /// </summary>
        [DataMember]
        [ApiMember(Name = "VerticalBackPorch", Description = "Vertical back porch (in lines).")]
        public int VerticalBackPorch { get; set; }

        /// <summary>
        /// Vertical sync (lines)
        /// </summary>
        [DataMember]
        [ApiMember(Name = "VerticalSync", Description = "Vertical sync (in lines).")]
        public int VerticalSync { get; set; }

        /// <summary>
        /// Horizontal sync polarity
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "HorizontalSyncPolarity", Description = "Boolean value indicating whether or not the horizontal sync polarity is positive.")]
        public bool HorizontalSyncPolarity { get; set; }

        /// <summary>
        /// Vertical sync polarity
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "VerticalSyncPolarity", Description = "Boolean value indicating whether or not the vertical sync polarity is positive.")]
        public bool VerticalSyncPolarity { get; set; }

        /// <summary>
        /// Equality comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(VideoParameters left, VideoParameters right)
        {
            // The same reference, including both sides being null, is equal without any field
            // checks.
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            else if (left is null || right is null)
            {
                // Exactly one side is null here, because the both-null case has already returned.
                return false;
            }
            else
            {
                // Neither side is null, so the typed Equals can be called on left safely without a
                // further check.
                return left.Equals(right);
            }
        }

        /// <summary>
        /// Non-Equality comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(VideoParameters left, VideoParameters right)
            => !(left == right);

        /// <summary>
        /// Overrides equal to by reflecting IEquatable<VideoParameters>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
            => Equals(obj as VideoParameters);

        /// <summary>
        /// IEquatable<VideoParameters> interface implementation
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(VideoParameters other)
        {
            // Check for null
            if (other is null)
            {
                return false;
            }
            // Check for same reference
            else if (ReferenceEquals(this, other))
            {
                return true;
            }
            else if (this.GetType() != other.GetType())
            {
                // An exact runtime type match is required, so an instance of a derived class never
                // equals a plain VideoParameters, even with identical fields.
                return false;
            }
            else
            {
                // Mode goes through VideoMode's == operator, which treats two null modes as equal
                // and a null mode against a non-null one as unequal. The remaining fields are
                // plain value comparisons, evaluated left to right and stopping at the first
                // difference.
                return this.Mode == other.Mode &&
                    this.PixelClock == other.PixelClock &&
                    this.HorizontalFrontPorch == other.HorizontalFrontPorch &&
                    this.HorizontalBackPorch == other.HorizontalBackPorch &&
                    this.HorizontalSync == other.HorizontalSync &&
                    this.VerticalFrontPorch == other.VerticalFrontPorch &&
                    this.VerticalBackPorch == other.VerticalBackPorch &&
                    this.VerticalSync == other.VerticalSync &&
                    this.HorizontalSyncPolarity == other.HorizontalSyncPolarity &&
                    this.VerticalSyncPolarity == other.VerticalSyncPolarity;
            }
        }

        /// <summary>
        /// Override GetHashCode()
        /// Pairs with the overloaded Equals operator for IEquatable<VideoParameters>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A null Mode contributes 0, which matches Equals, where two null modes compare equal.
            int hashCode = (this.Mode?.GetHashCode() ?? default);

            // Each step shifts the running value left two bits, ORs in its top bits shifted down
            // by 30, then adds the next field's hash; an int hashes to its own value. For example,
            // with a null Mode, PixelClock 148500 and HorizontalFrontPorch 88, this line gives 0 +
            // 148500 = 148500. The next line gives 594000 + 88 = 594088, because 148500 >> 30 is
            // 0.
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + PixelClock.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + HorizontalFrontPorch.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + HorizontalBackPorch.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + HorizontalSync.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + VerticalFrontPorch.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + VerticalBackPorch.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + VerticalSync.GetHashCode();
            // Booleans hash to 1 for true and 0 for false, so each polarity adds at most 1 after
            // its shift.
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + HorizontalSyncPolarity.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + VerticalSyncPolarity.GetHashCode();

            // The same ten fields as Equals feed in, so equal objects yield equal hashes; changing
            // either list without the other breaks lookups in hashed collections.
            return hashCode;
        }

        /// <summary>
        /// Formats VideoParameters as string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Invariant culture keeps the numeric formatting independent of the machine's locale.
            // A null Mode prints as "missing!", and each polarity prints "positive" for true and
            // "negative" for false.
            return String.Format(CultureInfo.InvariantCulture,
                "Mode = {0}, PixelClock = {1}, Horizontal front porch = {2}, Horizontal back porch = {3}," +
                " Horizontal sync = {4}, Vertical front porch = {5}, Vertical back porch = {6}, Vertical sync = {7}, Horizontal Sync Polarity = {8}," +
                " Vertical Sync Polarity = {9}",
                Mode?.ToString() ?? "missing!", PixelClock, HorizontalFrontPorch, HorizontalBackPorch,
                HorizontalSync, VerticalFrontPorch, VerticalBackPorch, VerticalSync, HorizontalSyncPolarity ? "positive" : "negative",
                VerticalSyncPolarity ? "positive" : "negative");
        }

        #region Deep cloning

        /// <summary>
        /// Deep cloning
        /// </summary>
        /// <returns></returns>
        public virtual object DeepClone()
        {
            // The new instance starts with a null Mode and zeroed fields, and every one of them is
            // overwritten below.
            VideoParameters videoParameters = new VideoParameters();
            // The mode is cloned rather than shared, so later edits to the copy's frame size or
            // rate don't reach the source; a null Mode stays null.
            videoParameters.Mode = Mode?.DeepClone() as VideoMode;
            // The integer and boolean fields are value types, so assignment alone copies them
            // fully.
            videoParameters.PixelClock = PixelClock;
            videoParameters.HorizontalFrontPorch = HorizontalFrontPorch;
            videoParameters.HorizontalBackPorch = HorizontalBackPorch;
            videoParameters.HorizontalSync = HorizontalSync;
            videoParameters.VerticalFrontPorch = VerticalFrontPorch;
            videoParameters.VerticalBackPorch = VerticalBackPorch;
            videoParameters.VerticalSync = VerticalSync;
            videoParameters.HorizontalSyncPolarity = HorizontalSyncPolarity;
            videoParameters.VerticalSyncPolarity = VerticalSyncPolarity;

            // The result is always a VideoParameters, even when this is called on a derived
            // instance. A derived class with extra fields therefore needs its own override to keep
            // those fields and to produce a copy that passes the type check in Equals.
            return videoParameters;
        }

        #endregion Deep cloning

    }
}
