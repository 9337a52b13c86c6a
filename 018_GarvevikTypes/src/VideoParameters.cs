using System;

using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// A video mode with its timings, as the display output uses it.
    /// </summary>
    [ProtoBuf.ProtoContractAttribute()]
    [System.Serializable()]
    public class VideoParameters : System.IEquatable<VideoParameters>, Matrox.Utilities.IDeepCloneable
    {
        #region Constructors

        public VideoParameters()
        {
            Mode = new VideoMode();
        }

        #endregion // Constructors

        #region Properties

        [ProtoBuf.ProtoMemberAttribute(1)]
        public VideoMode Mode { get; set; }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public int PixelClock { get; set; }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public int HorizontalFrontPorch { get; set; }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public int HorizontalBackPorch { get; set; }

        [ProtoBuf.ProtoMemberAttribute(5)]
        public int HorizontalSync { get; set; }

        [ProtoBuf.ProtoMemberAttribute(6)]
        public int VerticalFrontPorch { get; set; }

        [ProtoBuf.ProtoMemberAttribute(7)]
        public int VerticalBackPorch { get; set; }

        [ProtoBuf.ProtoMemberAttribute(8)]
        public int VerticalSync { get; set; }

        #endregion // Properties

        #region Public Methods

        public static bool operator ==(VideoParameters left, VideoParameters right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(VideoParameters left, VideoParameters right)
        {
            return !(left == right);
        }

        public override bool Equals(Object obj)
        {
            return (Equals(obj as VideoParameters));
        }

        public bool Equals(VideoParameters other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            return (Mode == other.Mode) &&
                   (PixelClock == other.PixelClock) &&
                   (HorizontalFrontPorch == other.HorizontalFrontPorch) &&
                   (HorizontalBackPorch == other.HorizontalBackPorch) &&
                   (HorizontalSync == other.HorizontalSync) &&
                   (VerticalFrontPorch == other.VerticalFrontPorch) &&
                   (VerticalBackPorch == other.VerticalBackPorch) &&
                   (VerticalSync == other.VerticalSync);
        }

        public override int GetHashCode()
        {
            int hash = 17;

            if (Mode != null)
                hash = hash * 23 + Mode.GetHashCode();

            hash = hash * 23 + PixelClock.GetHashCode();
            hash = hash * 23 + HorizontalFrontPorch.GetHashCode();
            hash = hash * 23 + HorizontalBackPorch.GetHashCode();
            hash = hash * 23 + HorizontalSync.GetHashCode();
            hash = hash * 23 + VerticalFrontPorch.GetHashCode();
            hash = hash * 23 + VerticalBackPorch.GetHashCode();
            hash = hash * 23 + VerticalSync.GetHashCode();

            return hash;
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            builder.AppendLine("Mode:");
            builder.Append(Mode != null ? Mode.ToString() : "null");
            builder.Append("PixelClock: ").AppendLine(PixelClock.ToString());
            builder.Append("HorizontalFrontPorch: ").AppendLine(HorizontalFrontPorch.ToString());
            builder.Append("HorizontalBackPorch: ").AppendLine(HorizontalBackPorch.ToString());
            builder.Append("HorizontalSync: ").AppendLine(HorizontalSync.ToString());
            builder.Append("VerticalFrontPorch: ").AppendLine(VerticalFrontPorch.ToString());
            builder.Append("VerticalBackPorch: ").AppendLine(VerticalBackPorch.ToString());
            builder.Append("VerticalSync: ").AppendLine(VerticalSync.ToString());

            return builder.ToString();
        }

        #endregion // Public Methods

        #region Deep Cloning

        public virtual object DeepClone()
        {
            return DeepClone(new VideoParameters());
        }

        protected VideoParameters DeepClone(VideoParameters obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.Mode = Mode != null ? Mode.DeepClone() as VideoMode : null;
            obj.PixelClock = PixelClock;
            obj.HorizontalFrontPorch = HorizontalFrontPorch;
            obj.HorizontalBackPorch = HorizontalBackPorch;
            obj.HorizontalSync = HorizontalSync;
            obj.VerticalFrontPorch = VerticalFrontPorch;
            obj.VerticalBackPorch = VerticalBackPorch;
            obj.VerticalSync = VerticalSync;

            return obj;
        }
        #endregion
    }
}
