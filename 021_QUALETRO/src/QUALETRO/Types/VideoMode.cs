using System;
using System.Globalization;
using System.Runtime.Serialization;
using ServiceStack;

namespace QUALETRO.Types
{
    /// <summary>
    /// Describes a video mode
    /// </summary>
    [DataContract]
    [Api(Description = "Video mode basic characteristics.")]
    public class VideoMode : IEquatable<VideoMode>, IDeepCloneable
    {
        /// <summary>
        /// Default constructor for a video mode
        /// </summary>
        public VideoMode()
        {
            // Frame size
            FrameSize = new Size();
            // Frame rate
            FrameRate = new FrameRate();
        }

        /// <summary>
        /// Video frame size
        /// </summary>
        [DataMember]
        [ApiMember(Name="FrameSize", Description="Video frame size, in pixels.")]
        public Size FrameSize { get; set; }

        /// <summary>
        /// Video frame rate
        /// </summary>
        [DataMember]
        [ApiMember(Name="FrameRate", Description="Video frame rate, in frames per second.")]
        public FrameRate FrameRate { get; set; }

        /// <summary>
        /// Indicates if the signal is interlaced or progressive
        /// </summary>
        [DataMember]
        [ApiMember(Name="IsInterlaced", Description="Boolean value indicating whether or not the video mode is interlaced.")]
        public bool IsInterlaced { get; set; }

        /// <summary>
        /// Equality comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(VideoMode left, VideoMode right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            else if (left is null || right is null)
            {
                return false;
            }
            else
            {
                return left.Equals(right);
            }
        }

        /// <summary>
        /// Non-Equality comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(VideoMode left, VideoMode right)
            => !(left == right);

        /// <summary>
        /// Less than comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator <(VideoMode left, VideoMode right)
        {
            // Compare based on frame size
            if (left.FrameSize.Width == right.FrameSize.Width)
            {
                if (left.FrameSize.Height == right.FrameSize.Height)
                {
                    // video mode w/same frame size => base comparison on frame rate
                    return left.FrameRate < right.FrameRate;
                }

                // Not the same height
                return left.FrameSize.Height < right.FrameSize.Height;
            }

            // Not the same width
            return left.FrameSize.Width < right.FrameSize.Width;
        }

        /// <summary>
        /// Greater than comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator >(VideoMode left, VideoMode right)
        {
            // Compare based on frame size
            if (left.FrameSize.Width == right.FrameSize.Width)
            {
                if (left.FrameSize.Height == right.FrameSize.Height)
                {
                    // video mode w/same frame size => base comparison on frame rate
                    return left.FrameRate > right.FrameRate;
                }

                // Not the same height
                return left.FrameSize.Height > right.FrameSize.Height;
            }

            // Not the same width
            return left.FrameSize.Width > right.FrameSize.Width;
        }

        /// <summary>
        /// Overrides equal to by reflecting IEquatable<VideoMode>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
            => Equals(obj as VideoMode);

        /// <summary>
        /// IEquatable<VideoMode> interface implementation
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(VideoMode other)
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
                return false;
            }
            else
            {
                // Uses the == operators of Size and FrameRate, so null members compare according
                // to those types.
                return this.FrameSize == other.FrameSize &&
                    this.FrameRate == other.FrameRate &&
                    this.IsInterlaced == other.IsInterlaced;
            }
        }

        /// <summary>
        /// Override GetHashCode()
        /// Pairs with the overloaded Equals operator for IEquatable<VideoMode>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A null FrameSize or FrameRate adds zero instead of throwing.
            int hashCode = (this.FrameSize?.GetHashCode() ?? default);
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + (this.FrameRate?.GetHashCode() ?? default);
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += this.IsInterlaced.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Formats VideoMode as string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Null members print as "missing!" rather than throwing.
            return String.Format (CultureInfo.InvariantCulture,
                "Frame size = {0}, Frame rate = {1} interlaced = {2}",
                FrameSize?.ToString() ?? "missing!",
                FrameRate?.ToString() ?? "missing!",
                IsInterlaced.ToString());
        }

        #region Deep cloning

        /// <summary>
        /// Deep cloning
        /// </summary>
        /// <returns></returns>
        public virtual object DeepClone()
        {
            VideoMode videoMode = new VideoMode();
            // Size and FrameRate are cloned so the copy shares no mutable parts with the source. A
            // null member stays null.
            videoMode.FrameSize = FrameSize?.DeepClone() as Size;
            videoMode.FrameRate = FrameRate?.DeepClone() as FrameRate;
            videoMode.IsInterlaced = IsInterlaced;

            return videoMode;
        }

        #endregion Deep cloning
    }
}
