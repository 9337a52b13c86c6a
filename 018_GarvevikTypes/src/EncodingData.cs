/*
 * Collects the encoding settings of a stream as a serializable value: frame size origin and size,
 * preset, group of pictures, rate control and target bitrate. The constructor creates the three
 * object-valued members. Equals compares all six members, using each type's == operator for the
 * object-valued ones, and GetHashCode folds in the same members, skipping null ones. ToString
 * prints them as labeled text, and DeepClone clones FrameSize, Gop and RateControl while assigning
 * the other members.
 */
using ProtoBuf;
using System;
using System.Text;
using Matrox.Utilities;

namespace Garvevik.Types
{
    [Serializable]
    [ProtoContract]
    public class EncodingData : IEquatable<EncodingData>, IDeepCloneable
    {
        #region Constructor
        /// <summary>
        /// Creates the three object members, so a default instance has none of them null.
        /// </summary>
        public EncodingData()
        {
            FrameSize = new Size();
            Gop = new GroupOfPictures();
            RateControl = new RateControl();
        }
        #endregion

        #region Settings
        [ProtoMember(1)]
        public FrameSizeOrigin   FrameSizeOrigin { get; set; }

        [ProtoMember(2)]
        public Size FrameSize { get; set; }

        [ProtoMember(3)]
        public EncodingPreset Preset { get; set; }
 
        [ProtoMember(4)]
        public GroupOfPictures Gop { get; set; }

        [ProtoMember(5)]
        public RateControl RateControl { get; set; }

        [ProtoMember(6)]
        public int TargetBitrate { get; set; } 
        #endregion

        #region Operators, Equality and HashCode
        public static bool operator ==(EncodingData left, EncodingData right)
        {
            // ReferenceEquals avoids recursion into this operator during the null check.
            if (Object.ReferenceEquals(left, null))
            {
                return Object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(EncodingData left, EncodingData right)
        {
            return !(left == right);
        }


        public override bool Equals(Object obj)
        {
            return Equals(obj as EncodingData);
        }

        public bool Equals(EncodingData other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }
            // The exact runtime type must match, so a subclass instance never equals a base
            // instance.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // The hash below visits the members in a different order; that is fine because both
            // use the same set of members.
            bool equal = FrameSizeOrigin == other.FrameSizeOrigin
               && FrameSize == other.FrameSize
               && Preset == other.Preset
               && TargetBitrate == other.TargetBitrate
               && Gop == other.Gop
               && RateControl == other.RateControl;
    
            return equal;
        }

        public override int GetHashCode()
        {
            // Seed 17, factor 23, in wrapping int arithmetic. Null object members are skipped, so
            // a null Gop, RateControl or FrameSize adds nothing.
            int hashCode = 17;
            hashCode = hashCode * 23 + FrameSizeOrigin.GetHashCode(); 
            hashCode = hashCode * 23 + Preset.GetHashCode();
            hashCode = hashCode * 23 + TargetBitrate.GetHashCode();

            if (Gop != null)
            {
                hashCode = hashCode * 23 + Gop.GetHashCode();
            }

            if (RateControl != null)
            {
                hashCode = hashCode * 23 + RateControl.GetHashCode();
            }

            if (FrameSize != null)
            {
                hashCode = hashCode * 23 + FrameSize.GetHashCode();
            }

            return hashCode;
        }

        #endregion

        public override string ToString()
        {
            // Nested objects print through their own ToString, and a null one prints as the text
            // null.
            StringBuilder builder = new StringBuilder();
            string nullString = "null";

            builder.Append("FrameSizeOrigin: ").AppendLine(FrameSizeOrigin.ToString());
            builder.Append("FrameSize: ").Append(FrameSize != null ? FrameSize.ToString() : nullString);
            builder.Append("TargetBitrate: ").AppendLine(TargetBitrate.ToString());
            builder.Append("Preset: ").AppendLine(Preset.ToString());
            builder.Append("GroupOfPictures: ").AppendLine();
            builder.Append(Gop != null ? Gop.ToString() : nullString);

            builder.AppendLine("RateControl:");
            builder.Append(RateControl != null ? RateControl.ToString() : nullString);

            return builder.ToString();
        }

        #region IDeepCloneable
        public virtual object DeepClone()
        {
            return DeepClone(new EncodingData());
        }

        /// <summary>
        /// Returns null for null input; otherwise it fills obj and returns it, so a subclass can
        /// reuse this copy logic for its own instance.
        /// </summary>
        protected EncodingData DeepClone(EncodingData obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.FrameSizeOrigin = this.FrameSizeOrigin;
            obj.FrameSize = FrameSize != null ? FrameSize.DeepClone() as Size : null;
            obj.Preset = Preset;
            obj.TargetBitrate = TargetBitrate;
            // Gop and RateControl are cloned, not shared, and a null source member stays null in
            // the copy.
            obj.Gop = Gop != null ? Gop.DeepClone() as GroupOfPictures : null;
            obj.RateControl = RateControl != null ? RateControl.DeepClone() as RateControl : null;

            return obj;
        }
        #endregion
    }
}
