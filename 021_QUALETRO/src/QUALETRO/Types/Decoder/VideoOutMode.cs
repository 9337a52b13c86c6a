/*
 * Pairs a video mode with a pixel format for an output. It provides value equality over both,
 * ordering by video mode alone, a hash, a text form and a deep copy. The < and > operators ignore
 * PixelFormat, so two instances that differ only in pixel format are neither less nor greater than
 * each other, yet they are not equal. PixelFormat starts as Unknown until it is set.
 */
using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types.Decoder
{
    using ServiceStack;
    using QUALETRO.Types.Extensions;

    /// <summary>
    /// Output Video mode characteristics.
    /// </summary>
    [DataContract]
    [Api(Description = "Output Video mode characteristics.")]
    public class VideoOutMode : IEquatable<VideoOutMode>, IDeepCloneable
    {
        /// <summary>
        /// Video mode.
        /// </summary>
        [DataMember]
        [ApiMember(Name = nameof(VideoMode), Description = "Video Mode.", IsRequired = true)]
        public VideoMode VideoMode { get; set; }

        /// <summary>
        /// Video mode pixel format. Default is unknown.
        /// </summary>
        [DataMember(IsRequired=false)]
        [ApiMember(Name = nameof(PixelFormat), Description = "Video Mode pixel format.")]
        [ApiAllowableValues(nameof(PixelFormat), typeof(PixelFormat))]
        public PixelFormat PixelFormat { get; set; } = PixelFormat.Unknown;
 
        #region Implementation of IEquatable<VideoOutMode>>

        /// <inheritdoc/>
        public static bool operator == (VideoOutMode left, VideoOutMode right)
        {
            // A null left falls back to testing whether right is null as well, and the object cast
            // avoids recursing into this operator.
            return left?.Equals(right) ?? (object) right == null;
        }

        /// <inheritdoc/>
        public static bool operator != (VideoOutMode left, VideoOutMode right)
        {
            return !(left == right);
        }

        /// <inheritdoc/>
        public static bool operator <( VideoOutMode left, VideoOutMode right )
        {
            // Only the VideoMode values are ordered, using VideoMode's own < operator, and the
            // pixel format plays no part.
            return left.VideoMode < right.VideoMode;
        }

        /// <inheritdoc/>
        public static bool operator >( VideoOutMode left, VideoOutMode right )
        {
            return left.VideoMode > right.VideoMode;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return Equals(obj as VideoOutMode);
        }

        /// <inheritdoc/>
        public bool Equals(VideoOutMode other)
        {
            if ((object)this == other)
            {
                return true;
            }

            if ((object)other == null)
            {
                return false;
            }

            // The exact-type check means an instance of a derived class never equals a base
            // instance, even when both fields match.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // Both fields must match, which is consistent with the hash built from the same two
            // values.
            return VideoMode == other.VideoMode &&
                   PixelFormat == other.PixelFormat;
        }
        #endregion

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The hash starts from seed 0 and then takes VideoMode and PixelFormat in the same
            // order Equals compares them.
            var hcb = new Utilities.HashCodeBuilder(0);
            hcb.Add(VideoMode);
            hcb.Add(PixelFormat);
            return hcb;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // The result reads like "Video mode: X, PixelFormat = Unknown" for a mode with no
            // pixel format set.
            return $"Video mode: {VideoMode}, PixelFormat = {PixelFormat}";
        }

        #region Implementation of IDeepCloneable

        /// <inheritdoc/>
        public virtual object DeepClone()
        {
            // VideoMode is deep-cloned, while PixelFormat is assigned as it is.
            return new VideoOutMode
                {
                    VideoMode = VideoMode.DeepCloneInferred(),
                    PixelFormat = PixelFormat
                };
        }

        #endregion
    }

}
