/*
 * Describes a video format as a frame size, a frame rate and an interlace flag, serialized under
 * tags 1 to 3. The frame size is a reference to a Size object. Equals therefore compares it
 * through Size's value equality, and DeepClone copies it with Size.DeepClone so the clone gets its
 * own Size. The parameterless constructor supplies a zero-sized Size, while the other constructor
 * stores the Size it is given as is.
 */
using System;

using ProtoBuf;

namespace Garvevik.Types
{
    [ProtoBuf.ProtoContractAttribute()]
    [System.Serializable()]
    public class VideoMode : System.IEquatable<VideoMode> , Matrox.Utilities.IDeepCloneable
    {
        #region Constructors

        public VideoMode()
        {
            // FrameRate stays 0 and IsInterlaced stays false. FrameSize starts as a 0 by 0 Size
            // rather than null.
            FrameSize = new Size();
        }

        /// <summary>
        /// The uint rate widens to the double property without loss. The frameSize reference is
        /// kept, not copied, so later changes to that Size show up here. A null argument leaves
        /// FrameSize null.
        /// </summary>
        public VideoMode(Size frameSize, uint frameRate, bool isInterlaced)
        {
            FrameSize = frameSize;
            FrameRate = frameRate;
            IsInterlaced = isInterlaced;
        }

        #endregion // Constructors

        #region Properties

        [ProtoBuf.ProtoMemberAttribute(1)]
        public Size FrameSize {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public double FrameRate {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public bool IsInterlaced {
            get;
            set;
        }

        #endregion // Properties

		#region Public Methods

		public static bool operator ==(VideoMode left, VideoMode right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(VideoMode left, VideoMode right)
        {
            return !(left == right);
        }

        public override bool Equals(Object obj)
        {
            return (Equals(obj as VideoMode));
        }

        public bool Equals(VideoMode other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // Size's == operator makes the frame-size test a value comparison in which two null
            // sizes count as equal. FrameRate uses exact double equality, so rates that differ
            // only by rounding are unequal.
            return (FrameSize == other.FrameSize) &&
                   (FrameRate == other.FrameRate) &&
                   (IsInterlaced == other.IsInterlaced);
        }

        public override int GetHashCode()
        {
            int hash = 17;

            // A null frame size is skipped, matching Equals, where two null sizes are equal.
            if (FrameSize != null)
                hash = hash * 23 + FrameSize.GetHashCode();

            hash = hash * 23 + FrameRate.GetHashCode();
            hash = hash * 23 + IsInterlaced.GetHashCode();

            return hash;
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            // Size.ToString already ends with a line break, so Append rather than AppendLine keeps
            // one line per field when a size is present.
            builder.Append("FrameSize: ").Append(FrameSize != null ? FrameSize.ToString() : "null");

            builder.Append("FrameRate: ").AppendLine(FrameRate.ToString());
            builder.Append("IsInterlaced: ").AppendLine(IsInterlaced.ToString());

            return builder.ToString();
        }

        #endregion // Public Methods

        #region Deep Cloning

        public virtual object DeepClone()
        {
            return DeepClone(new VideoMode());
        }

        protected VideoMode DeepClone(VideoMode obj)
        {
            if (obj == null)
            {
                return null;
            }
            
            // Size.DeepClone returns object, hence the as cast back to Size. A null frame size
            // stays null in the clone.
            obj.FrameSize = FrameSize != null ? FrameSize.DeepClone() as Size : null;
            obj.FrameRate = FrameRate;
            obj.IsInterlaced = IsInterlaced;

            return obj;
        }
        #endregion
    }
}
