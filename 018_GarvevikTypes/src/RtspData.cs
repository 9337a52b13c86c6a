/*
 * Holds a path string and an integer port with value semantics, plus a validity check on both. The
 * constructor sets the path to empty, so it can only become null through explicit assignment.
 * Equals, GetHashCode, ToString and DeepClone all tolerate a null path. IsValid is a separate
 * check that nothing in this type calls, so the setters accept any value.
 */
using System;
using System.Globalization;
using System.Text;

using ProtoBuf;

namespace Garvevik.Types
{
    [ProtoBuf.ProtoContractAttribute()]
    [System.Serializable()]
    public class RtspData : System.IEquatable<RtspData>, Matrox.Utilities.IDeepCloneable
    {
        public RtspData()
        {
            this.Path = string.Empty;
        }

        /// <summary>
        /// Tags 1 and 2 fix the serialized layout for Path and Port.
        /// </summary>
        [ProtoMember(1)]
        public string Path { get; set; }

        [ProtoMember(2)]
        public int Port { get; set; }

		#region Public Methods

		public static bool operator ==(RtspData left, RtspData right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(RtspData left, RtspData right)
        {
            return !(left == right);
        }

        public override bool Equals(Object obj)
        {
            return (Equals(obj as RtspData));
        }

        public bool Equals(RtspData other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // Path compares ordinally and case-sensitively, so null and empty count as different
            // paths.
            bool equals = (Path == other.Path) && 
                          (Port == other.Port);
            
            return equals;
        }

        public override int GetHashCode()
        {
            int hash = 17;

            // A null path is skipped rather than hashed. An empty path still adds its own hash
            // code.
            if (Path != null)
                hash = hash * 23 + Path.GetHashCode();

            hash = hash * 23 + Port.GetHashCode();

            return hash;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // A null path prints as an empty value, the same as an empty string.
            builder.Append("Path: ").AppendLine(Path != null ? Path : string.Empty);
            // Invariant culture keeps the port's digits and sign free of culture-specific
            // formatting.
            builder.Append("Port: ").AppendLine(Port.ToString(CultureInfo.InvariantCulture));

            return builder.ToString();
        }

        /// <summary>
        /// Requires a nonzero port and, when a path is set, fewer than 99 characters. With port
        /// 554, a 98-character path passes and a 99-character one fails. Port 0 always fails. A
        /// null path is judged on the port alone.
        /// </summary>
        public bool IsValid()
        {
            bool isValid = Port != 0;

            if(Path != null)
            {
                isValid = isValid && (Path.Length < 99);
            }

            return isValid; 
        }
        #endregion // Public Methods

        #region Deep Cloning

        public virtual object DeepClone()
        {
            return DeepClone(new RtspData());
        }

        /// <summary>
        /// Copies the path reference and port into obj and returns it, and a null obj yields null.
        /// Strings are immutable, so sharing the path reference is enough for an independent copy.
        /// </summary>
        protected RtspData DeepClone(RtspData obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.Path = Path;
            obj.Port = Port;
            
            return obj;
        }

        #endregion
    }
}
