using Matrox.Utilities;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Garvevik.Types
{
    /// <summary>
    /// This class encapsulate both the <see cref="DecodeStreamInfo"/> and <see cref="DecodeStreamState"/> of a stream.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class DecodeStreamInfoPair : IEquatable<DecodeStreamInfoPair>, IEqualityComparer<DecodeStreamInfoPair>, IDeepCloneable
    {
        #region Constructors
        /// <summary>
        /// Instanciate a new <see cref="DecodeStreamInfoPair"/> object.
        /// </summary>
        public DecodeStreamInfoPair()
        {
            // Both parts are created here, so a default pair starts with no null members. The
            // setters can still assign null, and every member below allows for that.
            this.Information = new DecodeStreamInfo();
            this.State = new DecodeStreamState();
        }
        #endregion Constructors

        /// <summary>
        /// The information associated to a stream.
        /// </summary>
        [ProtoMember(1)]
        public DecodeStreamInfo Information { get; set; }

        /// <summary>
        /// The statistics associated to a <see cref="DecodeStream"/>.
        /// </summary>
        [ProtoMember(2)]
        public DecodeStreamState State { get; set; }

        /// <summary>
        /// Compare two <see cref="DecodeStreamInfoPair"/> for equality.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(DecodeStreamInfoPair left, DecodeStreamInfoPair right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Compare two <see cref="DecodeStreamInfoPair"/> for difference.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(DecodeStreamInfoPair left, DecodeStreamInfoPair right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determine if the two objects are equals.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as DecodeStreamInfoPair);
        }

        #region IEquatable<DecodeStreamInfoPair> Members

        /// <summary>
        /// Determine if the two <see cref="DecodeStreamInfoPair"/> are equals.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(DecodeStreamInfoPair other)
        {
            if (ReferenceEquals(other, null))
            { return false; }
            if (ReferenceEquals(this, other))
            { return true; }
            if (this.GetType() != other.GetType())
            { return false; }

            // Each part is compared with its own type's == operator, not with Equals.
            bool equals = Information == other.Information
                          && State == other.State;

            return equals;
        }

        /// <summary>
        /// Return hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                // Null parts are skipped rather than hashed. unchecked lets the 17/23 combine wrap
                // on overflow.
                if (Information != null)
                {   hash = hash * 23 + Information.GetHashCode(); }
                if (State != null)
                {   hash = hash * 23 + State.GetHashCode(); }
                return hash;
            }
        }

        #endregion IEquatable<DecodeStreamInfoPair> Members

        #region IEqualityComparer<DecodeStreamInfoPair> Members
        /// <summary>
        /// The first argument must not be null, because it is dereferenced directly. A null second
        /// argument gives false.
        /// </summary>
        public bool Equals(DecodeStreamInfoPair decodeStreamInfoPair1, DecodeStreamInfoPair decodeStreamInfoPair2)
        {
            return decodeStreamInfoPair1.Equals(decodeStreamInfoPair2);
        }

        /// <summary>
        /// A null argument throws for the same reason. The result always matches the instance
        /// GetHashCode.
        /// </summary>
        public int GetHashCode(DecodeStreamInfoPair decodeStreamInfoPair)
        {
            return decodeStreamInfoPair.GetHashCode();
        }
        #endregion IEqualityComparer<DecodeStreamInfoPair> Members

        /// <summary>
        /// Returns a <see cref="string"/> that contain information about the <see cref="DecodeStreamInfoPair"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            const string nullString = "null";

            // Missing parts print the literal "null" instead of throwing.
            builder.Append("Information: ").Append(Information != null ? Information.ToString() : nullString);
            builder.Append("State: ").Append(State != null ? State.ToString() : nullString);

            return builder.ToString();
        }

        #region IDeepCloneable Members
        /// <summary>
        /// Make sure all the nested objects are cloned instead of simply copied.
        /// </summary>
        /// <returns></returns>
        public virtual object DeepClone()
        {
            // This creates the target; the protected overload then fills it.
            return this.DeepClone(new DecodeStreamInfoPair());
        }

        /// <summary>
        /// Make sure all nested objects are 'deep cloned' for a type.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected DecodeStreamInfoPair DeepClone(DecodeStreamInfoPair obj)
        {
            if (obj == null)
            { return null; }

            // Each part is cloned through its own DeepClone, so the copy does not share those
            // objects with the source. A null part stays null, and the as cast yields null if a
            // clone is not of the expected type.
            obj.Information = Information != null ? Information.DeepClone() as DecodeStreamInfo : null;
            obj.State = State != null ? State.DeepClone() as DecodeStreamState : null;

            return obj;
        }
        #endregion IDeepCloneable Members
    }
}
