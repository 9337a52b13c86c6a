/*
 * Settings for an RTSP receiver: the stream is identified by a Uri that the caller sets, not one
 * built from an address and a port, and a suggested multicast address is added. Equality compares
 * the shared fields and the text form of the Uri, and it compares the suggested multicast address
 * only when both sides use multicast routing. The hash adds that address only when this instance
 * is multicast. Equals, GetHashCode and ToString all call ToString on Uri, so Uri must be set
 * before any of them is used.
 */
using System;
using System.Text;
using ServiceStack;
using System.Runtime.Serialization;
using QUALETRO.Types.Utilities;

namespace QUALETRO.Types.Decoder
{
    /*******************************************************************************/
    /// <summary>
    /// Class NetReceiverSettingsRTSP.
    /// Implements the <see cref="IDeepCloneable" />
    /// Implements the <see cref="System.IEquatable{T}" />
    /// Implements the <see cref="IStreamIdentity" />
    /// </summary>
    /// <seealso cref="IDeepCloneable" />
    /// <seealso cref="System.IEquatable{T}" />
    /// <seealso cref="IStreamIdentity" />
	[DataContract]
    [Api(Description = "The settings for the NetReceiver RTSP module.")]
    public class NetReceiverSettingsRTSP : NetReceiverSettingsBase, IEquatable<NetReceiverSettingsRTSP>,
        IDeepCloneable, IStreamIdentity
    {
        #region IStreamIdentity
        /*******************************************************************************/
        [DataMember(IsRequired = true)]
        [ApiMember(Name = "Uri",  IsRequired = true, Description = "The address Uniform Resource Identifier of the stream.")]
        public Uri Uri { get; set; }
        #endregion
        #region Public Properties
        /// <summary>
        /// This address takes part in equality and hashing only under multicast routing. Under any
        /// other routing scheme, two settings that differ only here compare equal.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "SuggestedMulticastAddress", Description = "The suggested multicast address (either IPv4 or IPv6). Relevant only when RoutingScheme is Multicast.For IPv4 the valid range is 224.0.0.0 through 239.255.255.255. Default is 224.2.0.1.")]
        public string SuggestedMulticastAddress { get; set; }
        #endregion
        #region Equality
        /*******************************************************************************/
        public static bool operator ==(NetReceiverSettingsRTSP left, NetReceiverSettingsRTSP right)
        {
            // ReferenceEquals also covers the case where both operands are null.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (((object)left == null) || ((object)right == null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /*******************************************************************************/
        public static bool operator !=(NetReceiverSettingsRTSP left, NetReceiverSettingsRTSP right)
        {
            return !(left == right);
        }

        /*******************************************************************************/
        public override bool Equals(object obj)
        {
            // An argument of any other type becomes null through the "as" cast, and the typed
            // Equals returns false.
            return Equals(obj as NetReceiverSettingsRTSP);
        }
        
        /*******************************************************************************/
        public bool Equals(NetReceiverSettingsRTSP other)
        {
            // This null test goes through this class's == operator, which settles null with
            // reference checks before it calls Equals.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // The Uris are compared by their string forms. A null Uri on either side throws a
            // NullReferenceException here.
            bool ret = (base.Equals(other) && this.Uri.ToString() == other.Uri.ToString());
            // The multicast address matters only when both sides are multicast. With the same Uri
            // and Multicast on both sides, different addresses give false, while with Unicast on
            // both sides the same difference still gives true.
            if(this.RoutingScheme == QUALETRO.Types.RoutingScheme.Multicast && this.RoutingScheme == other.RoutingScheme)
            {
                ret = ret && (this.SuggestedMulticastAddress == other.SuggestedMulticastAddress);
            }

            return ret;
        }

        /*******************************************************************************/
        public override int GetHashCode()
        {
            HashCodeBuilder hashCodeG = new HashCodeBuilder(base.GetHashCode());
            // The hash adds the same Uri string and, under multicast, the same address that Equals
            // compares, so equal settings give equal hashes.
            hashCodeG.Add(this.Uri.ToString());
            if(RoutingScheme == QUALETRO.Types.RoutingScheme.Multicast)
            {
                hashCodeG.Add(this.SuggestedMulticastAddress);
            }

            return hashCodeG;
        }
        #endregion
        #region Overrides

        /*******************************************************************************/
        public override string ToString()
        {
            // Uri is dereferenced without a null check, so this throws when Uri is not set. A null
            // SuggestedMulticastAddress prints as empty text.
            return base.ToString() + ", Uri = " + Uri.ToString() + ", MulticastAddress = " + SuggestedMulticastAddress;
        }
        #endregion
        #region IDeepCloneable
        /*******************************************************************************/
        /// <summary>
        /// Perform a deep Copy of the object.
        /// The object Name and UUID are not cloned. Specific operation depths can be excluded by setting the IDeepCloneable.DeepCloneExclusions Flags.
        /// </summary>
        /// <returns>The copy of the object.</returns>
        public override object DeepClone()
        {
            // A fresh RTSP instance is created here so that the typed overload below fills the Uri
            // and the multicast address.
            return DeepClone(new NetReceiverSettingsRTSP());
        }

        /*******************************************************************************/
        protected NetReceiverSettingsRTSP DeepClone(NetReceiverSettingsRTSP obj)
        {
            if (obj == null)
            {
                return null;
            }

            base.DeepClone(obj);

            // System.Uri is immutable, so the clone shares the same Uri instance instead of
            // building a new one.
            obj.Uri = this.Uri;
            obj.SuggestedMulticastAddress = this.SuggestedMulticastAddress;

            return obj;
        }
        #endregion
    }
}
