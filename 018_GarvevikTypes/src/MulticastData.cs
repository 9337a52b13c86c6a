/*
 * Holds a multicast destination, an address string and a time-to-live, as a protobuf-serializable
 * object with value equality, hashing, a text dump, a validity check and deep copying. Equality
 * compares the address as plain text and the TTL as an integer, and IsValid rejects a zero TTL or
 * a blank address. EncoderSettingsData holds one of these objects and compares, hashes, prints and
 * clones it through these members.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;

using ProtoBuf;
using Matrox.Utilities;

namespace Garvevik.Types
{
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "We specifically don't derive from this class. Implementing the Equals and GetHashCode per MS guidelines adds a lot of complexity for a small class with non standard relationships that do not derive from this class.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", Justification = "Need a parameter and property with the same name to support deep clone idiom. This warning should really be a suppressed only warning.")]
    [Serializable]
    [ProtoContract]
    public class MulticastData : IEquatable<MulticastData>, IDeepCloneable
    {
        public MulticastData()
        {
            // A new instance has an empty address and a TTL of 0, so it fails IsValid until both
            // are set.
            MulticastIPAddress = string.Empty;
        }

        #region Protobuf fields
        [ProtoMember( 1 )]
        public string MulticastIPAddress { get; set; }

        [ProtoMember( 2 )]
        public int MulticastTimeToLive { get; set; }

        #endregion

        #region GetHashCode and Equals
        /// <summary>
        /// A null left operand equals only a null right operand; otherwise Equals decides, so two
        /// null MulticastData references compare equal.
        /// </summary>
        public static bool operator ==( MulticastData left, MulticastData right )
        {
            if( ReferenceEquals( left, null ) )
            {
                return ReferenceEquals( right, null );
            }

            return left.Equals( right );
        }

        public static bool operator !=( MulticastData left, MulticastData right )
        {
            return !( left == right );
        }

        /// <summary>
        /// The as cast turns an object of any other type into null, which the typed Equals answers
        /// with false.
        /// </summary>
        public override bool Equals( object obj )
        {
            return Equals( obj as MulticastData );
        }

        public bool Equals( MulticastData other )
        {
            bool equals;

            if( ReferenceEquals( other, null ) )
            {
                return false;
            }

            if( ReferenceEquals( this, other ) )
            {
                return true;
            }

            // The exact runtime type must match, so a derived instance never equals a plain
            // MulticastData.
            if( GetType() != other.GetType() )
            {
                return false;
            }

            // Note that we cannot use the IP comparison as it doesn't support netmask
            equals =
                ( MulticastIPAddress == other.MulticastIPAddress ) &&
                ( MulticastTimeToLive == other.MulticastTimeToLive );


            // The address uses plain string ==, so the comparison is exact and case-sensitive, and
            // a null address is not equal to an empty one.
            return equals;
        }

        public override int GetHashCode()
        {
            // The hash is seeded at 17; a null address adds nothing, while the TTL is always
            // folded in.
            int hash = 17;
            if( MulticastIPAddress != null )
            {
                hash = hash * 23 + MulticastIPAddress.GetHashCode();
            }
            hash = hash * 23 + MulticastTimeToLive.GetHashCode();

            return hash;
        }
        #endregion

        #region ToString and IsValid
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            // A null address prints as the word null, and each member takes one line.
            str.Append( "MulticastIPAddress: " ).AppendLine( MulticastIPAddress != null ? MulticastIPAddress : "null" );
            str.Append( "MulticastTimeToLive: " ).AppendLine( MulticastTimeToLive.ToString() );
            return str.ToString();
        }

        /// <summary>
        /// returns false if TTL is 0 or IPAddress is blank
        /// </summary>
        public bool IsValid()
        {
            if( MulticastTimeToLive == 0 || string.IsNullOrWhiteSpace( MulticastIPAddress ) )
            {
                return false;
            }
            return true;
        }
        #endregion

        #region IDeepCloneable Members

        /// <summary>
        /// The method is virtual, so a derived class can pass its own instance to the protected
        /// overload.
        /// </summary>
        public virtual object DeepClone()
        {
            return DeepClone( new MulticastData() );
        }

        protected MulticastData DeepClone( MulticastData obj )
        {
            if( obj == null )
            {
                return null;
            }

            // Strings are immutable, so sharing the address reference is enough to make an
            // independent copy.
            obj.MulticastIPAddress = MulticastIPAddress;
            obj.MulticastTimeToLive = MulticastTimeToLive;

            return obj;
        }
        #endregion
    }
}
