/*
 * Groups the settings of one video output: an enable flag, a DisplayModeOrigin value, a
 * DisplayScaling value and two nested objects, VideoParameters and ProcampsData, serialized under
 * tags 1 to 5. The constructor creates both nested objects, so a fresh instance has none of them
 * null. Equals compares the nested objects with their == operators, and GetHashCode folds in their
 * hash codes when they are non-null. ToString embeds their multi-line text under headings, and
 * DeepClone copies both through their own DeepClone methods.
 */
using System;
using System.Text;

using ProtoBuf;

namespace Garvevik.Types
{
    [ProtoBuf.ProtoContractAttribute()]
    [System.Serializable()]
    public class VideoOutData : System.IEquatable<VideoOutData> , Matrox.Utilities.IDeepCloneable
    {
        #region Contructors

        /// <summary>
        /// Enable, ModeOrigin and Scaling keep their default values. Only the two nested objects
        /// are created here.
        /// </summary>
        public VideoOutData()
        {
            VideoParameters = new VideoParameters();
            Procamps = new ProcampsData();
        }

        #endregion // Constructors

        #region Properties

        [ProtoBuf.ProtoMemberAttribute(1)]
        public bool Enable
        {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public DisplayModeOrigin ModeOrigin
        {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public VideoParameters VideoParameters
        {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public DisplayScaling Scaling
        {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(5)]
        public ProcampsData Procamps
        {
            get;
            set;
        }

        #endregion // Properties

		#region Public Methods

		/// <summary>
		/// Handles a null left operand before calling Equals. Two nulls are equal, and null against
		/// an instance is not.
		/// </summary>
		public static bool operator ==(VideoOutData left, VideoOutData right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(VideoOutData left, VideoOutData right)
        {
            return !(left == right);
        }

        public override bool Equals(Object obj)
        {
            return (Equals(obj as VideoOutData));
        }

        public bool Equals(VideoOutData other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // An exact type match is required, so a derived instance never equals a base one with
            // the same values.
            if (GetType() != other.GetType())
                return false;

            // Procamps uses ProcampsData's value equality, so two separately built objects holding
            // the same four values match. The VideoParameters comparison follows whatever == that
            // type provides.
            return (Enable == other.Enable) &&
                   (ModeOrigin == other.ModeOrigin) &&
                   (VideoParameters == other.VideoParameters) &&
                   (Procamps == other.Procamps) &&
                   (Scaling == other.Scaling);

        }

        public override int GetHashCode()
        {
            int hash = 17;

            hash = hash * 23 + Enable.GetHashCode();
            hash = hash * 23 + ModeOrigin.GetHashCode();
            // A null nested object adds nothing to the hash. A non-null one adds its own
            // GetHashCode result, so the hash depends on that type's hashing.
            if (VideoParameters != null)
            {
                hash = hash * 23 + VideoParameters.GetHashCode();
            }
            if (Procamps != null)
            {
                hash = hash * 23 + Procamps.GetHashCode();

            }
            hash = hash * 23 + Scaling.GetHashCode();

            return hash;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // Each nested object prints its own lines under a heading, or the text null when it is
            // missing.
            var nullText = "null";

            builder.Append("Enable: ").AppendLine(Enable.ToString());
            builder.Append("DisplayModeOrigin: ").AppendLine(ModeOrigin.ToString());
            builder.AppendLine("VideoParameters:");
            builder.Append(VideoParameters != null ? VideoParameters.ToString() : nullText);
            builder.AppendLine("ProcAmps:");
            builder.Append(Procamps != null ? Procamps.ToString() : nullText);
            builder.Append("DisplayScaling: ").AppendLine(Scaling.ToString());

            return builder.ToString();
        }

        #endregion // Public Methods

        #region Deep Cloning

        public virtual object DeepClone()
        {
            return DeepClone(new VideoOutData());
        }

        protected VideoOutData DeepClone(VideoOutData obj)
        {
            if (obj == null)
            {
                return null;
            }
            
            // Enable, ModeOrigin and Scaling are copied by assignment.
            obj.Enable = Enable;
            obj.ModeOrigin = ModeOrigin;
            // Each nested object is copied through its own DeepClone and cast back with as, and a
            // null member stays null. ProcampsData.DeepClone builds a new instance, so the clone's
            // Procamps can be changed without touching the source.
            obj.VideoParameters = VideoParameters != null ? VideoParameters.DeepClone() as VideoParameters : null;
            obj.Procamps = Procamps != null ? Procamps.DeepClone() as ProcampsData : null;
            obj.Scaling = Scaling;

            return obj;
        }
        #endregion
    }
}
