/*
 * Pairs a decoder state with a Result as a serializable value that supports member-wise equality,
 * hashing and deep cloning. The operators, both Equals overloads and the IEqualityComparer members
 * all end in the typed Equals. It compares State with == and Result through Object.Equals.
 * DeepClone creates a new instance, assigns State and copies Result through Result's own
 * DeepClone.
 */
using ProtoBuf;
using Matrox.Utilities;
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvevik.Types
{
    [Serializable]
    [ProtoContract]
    public class DecodeStreamState : IEquatable<DecodeStreamState>, IEqualityComparer<DecodeStreamState>, IDeepCloneable
    {
        [ProtoMember(1)]
        public DecoderState State { get; set; }

        [ProtoMember(2)]
        public Result Result { get; set; }
        public static bool operator ==(DecodeStreamState left, DecodeStreamState right)
        {
            // ReferenceEquals keeps the null test from re-entering this operator; two nulls
            // compare equal.
            if (Object.ReferenceEquals(left, null))
            {
                return Object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(DecodeStreamState left, DecodeStreamState right)
        {
            return !(left == right);
        }


        public override bool Equals(Object obj)
        {
            return Equals(obj as DecodeStreamState);
        }

        public bool Equals(DecodeStreamState other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // Object.Equals treats two null Results as equal, returns false when only one is null,
            // and otherwise calls Result's Equals.
            bool equal = this.State == other.State
                && Object.Equals(this.Result, other.Result);

            return equal;
        }

        public override int GetHashCode()
        {
            int hashCode = 17;
            hashCode = hashCode * 23 + State.GetHashCode();

            // A null Result adds nothing to the hash, which stays consistent with Equals treating
            // two null Results as equal.
            if (Result != null)
            {
                hashCode = hashCode * 23 + Result.GetHashCode();
            }
            return hashCode;
        }

        /// <summary>
        /// decodeStreamState1 must be non-null, because its Equals is called directly.
        /// </summary>
        public bool Equals(DecodeStreamState decodeStreamState1, DecodeStreamState decodeStreamState2)
        {
            return decodeStreamState1.Equals(decodeStreamState2);
        }

        public int GetHashCode(DecodeStreamState decodeStreamState)
        {
            return decodeStreamState.GetHashCode();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("State: ").AppendLine(this.State.ToString());
            builder.Append("Result: ").AppendLine(this.Result != null ? this.Result.ToString() : "null");

            return builder.ToString();
        }

        public virtual object DeepClone()
        {
            return DeepClone(new DecodeStreamState());
        }

        /// <summary>
        /// Copies into obj only when obj is non-null and returns obj either way, so null in gives
        /// null out.
        /// </summary>
        protected DecodeStreamState DeepClone(DecodeStreamState obj)
        {
            if (obj != null)
            {
                obj.State = this.State;
                // Result is copied through its own DeepClone instead of sharing the reference; a
                // null Result stays null in the copy.
                obj.Result = this.Result != null ? this.Result.DeepClone() as Result : null;
            }

            return obj;
        }
    }
}
