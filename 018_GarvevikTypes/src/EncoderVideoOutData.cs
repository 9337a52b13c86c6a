/*
 * Holds the encoder's video-out choices, an HDMI signal path and a VGA-out switch, as a
 * serializable value. It supports member-wise equality, hashing, readable ToString output and deep
 * cloning. Equality and hashing use both members, and the clone copies both by assignment.
 */
using ProtoBuf;
using Matrox.Utilities;
using System;
using System.Text;

namespace Garvevik.Types
{
    [Serializable]
    [ProtoContract]
    public class EncoderVideoOutData : IEquatable<EncoderVideoOutData>, IDeepCloneable
    {
        /// <summary>
        /// Leaves HdmiSignalPath at its type's default and EnableVgaOut false.
        /// </summary>
        public EncoderVideoOutData() : base() { }

        /// <summary>
        /// Sets both members at once, with the same result as the parameterless constructor
        /// followed by the two setters.
        /// </summary>
        public EncoderVideoOutData(HdmiSignalPath hdmiSignalPath, bool enableVgaOut)
        {
            this.HdmiSignalPath = hdmiSignalPath;
            this.EnableVgaOut = enableVgaOut;
        }


        #region Settings
        [ProtoMember(1)]
        public HdmiSignalPath HdmiSignalPath{ get; set; }

        [ProtoMember(2)]
        public bool EnableVgaOut { get; set; }
        #endregion

        #region Operators, Equality and HashCode
        public static bool operator ==(EncoderVideoOutData left, EncoderVideoOutData right)
        {
            if (Object.ReferenceEquals(left, null))
            {
                // ReferenceEquals keeps the null check from calling this operator again.
                return Object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(EncoderVideoOutData left, EncoderVideoOutData right)
        {
            return !(left == right);
        }


        public override bool Equals(Object obj)
        {
            return Equals(obj as EncoderVideoOutData);
        }

        public bool Equals(EncoderVideoOutData other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }
            // Different runtime types never compare equal, so Equals gives the same answer either
            // way round when a subclass is involved.
            if (GetType() != other.GetType())
            {
                return false;
            }

            bool equal = this.HdmiSignalPath == other.HdmiSignalPath
                && this.EnableVgaOut == other.EnableVgaOut;

            return equal;
        }

        public override int GetHashCode()
        {
            // Seed 17, factor 23. With EnableVgaOut true (bool hashes to 1) and h for the signal
            // path, the result is (17 * 23 + h) * 23 + 1 = (391 + h) * 23 + 1, computed in
            // wrapping int arithmetic.
            int hashCode = 17;

            hashCode = hashCode * 23 + this.HdmiSignalPath.GetHashCode();
            hashCode = hashCode * 23 + this.EnableVgaOut.GetHashCode();

            return hashCode;
        }
        #endregion

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("HdmiSignalPath: ").AppendLine(this.HdmiSignalPath.ToString());
            builder.Append("EnableVgaOut: ").AppendLine(this.EnableVgaOut.ToString());

            return builder.ToString(); 
        }

        #region IDeepCloneable
        public virtual object DeepClone()
        {
            return DeepClone(new EncoderVideoOutData());
        }

        /// <summary>
        /// Returns null for null input; otherwise it copies both members into obj and returns it.
        /// </summary>
        protected EncoderVideoOutData DeepClone(EncoderVideoOutData obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.HdmiSignalPath = this.HdmiSignalPath;
            obj.EnableVgaOut = this.EnableVgaOut;

            return obj;
        }
        #endregion
    }
}
