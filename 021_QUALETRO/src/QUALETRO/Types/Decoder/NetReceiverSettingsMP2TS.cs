/*
 * Settings for an MPEG-2 TS receiver: a listening address and a base port are added to the shared
 * receiver fields, and the stream URI is built from them. Equality, hash code, text form and deep
 * copy each call the base class first and then handle Address and BasePort. The URI host depends
 * on the routing scheme: unicast uses localhost, and every other case, including no scheme at all,
 * uses Address.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ServiceStack;
using QUALETRO.Types.Utilities;
using QUALETRO.Types.Decoder.Extensions;

namespace QUALETRO.Types.Decoder
{
    /*******************************************************************************/
    /// <summary>
    /// Class NetReceiverSettingsMP2TS.
    /// Implements the <see cref="IDeepCloneable" />
    /// Implements the <see cref="System.IEquatable{T}" />
    /// Implements the <see cref="IStreamIdentity" />
    /// </summary>
    /// <seealso cref="IDeepCloneable" />
    /// <seealso cref="System.IEquatable{T}" />
    /// <seealso cref="IStreamIdentity" />
	[DataContract]
    [Api(Description = "The settings for the NetReceiver MPEG2TS module.")]
    public class NetReceiverSettingsMP2TS : NetReceiverSettingsBase, IEquatable<NetReceiverSettingsMP2TS>,
        IDeepCloneable, IStreamIdentity
    {
        #region Public Proper
        /// <summary>
        /// Gets or sets address property of the protocol settings.
        /// </summary>
        /// <value>The address.</value>
        [DataMember]
        [ApiMember(Name = "Address", Description = "This is either a multicast address or one of the decoder addresses.")]
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the base port property of the protocol settings.
        /// </summary>
        /// <value>The base port.</value>
        [DataMember]
        [ApiMember(Name = "BasePort", Description = "The base port value. Can be set to 0 (automatic) or a multiple of 6 member of the range [6..65526].")]
        public ushort BasePort { get; set; }
        #endregion
        #region Equality
        /*******************************************************************************/
        public static bool operator ==(NetReceiverSettingsMP2TS left, NetReceiverSettingsMP2TS right)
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
        public static bool operator !=(NetReceiverSettingsMP2TS left, NetReceiverSettingsMP2TS right)
        {
            return !(left == right);
        }

        /*******************************************************************************/
        public override bool Equals(object obj)
        {
            // An argument of any other type becomes null through the "as" cast, and the typed
            // Equals returns false.
            return Equals(obj as NetReceiverSettingsMP2TS);
        }
        
        /*******************************************************************************/
        public bool Equals(NetReceiverSettingsMP2TS other)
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

            // The base call compares the shared fields and the runtime type. Address and BasePort
            // are compared only when those already match.
            bool ret = (base.Equals(other) && this.Address == other.Address && this.BasePort == other.BasePort);
            return ret;
        }

        /*******************************************************************************/
        public override int GetHashCode()
        {
            // The builder is seeded with the base hash, so the shared fields and the two local
            // fields all feed the result, mirroring Equals.
            HashCodeBuilder hashCodeG = new HashCodeBuilder(base.GetHashCode());
            hashCodeG.Add(this.Address);
            hashCodeG.Add(this.BasePort);
            return hashCodeG;
        }
        #endregion

        #region IStreamIdentity
        /*******************************************************************************/
        #region Uri
		public Uri Uri
        {
            get
            {
                // A nullable RoutingScheme that is null does not equal Unicast, so settings
                // without a scheme take the Address branch.
                if (RoutingScheme == QUALETRO.Types.RoutingScheme.Unicast)
				{
					// For unicast, Address is ignored and the host is always localhost. BasePort
					// 6000 gives "<scheme>://localhost:6000", where the scheme comes from
					// Protocol.ToScheme().
					return new Uri(string.Concat(Protocol.ToScheme(), "://", "localhost", ":",
						BasePort.ToString()));
				}
                else
                {
                    // string.Concat treats a null Address as empty text, so the host part of the
                    // string would then be empty.
                    return new Uri(string.Concat(Protocol.ToScheme(), "://", Address, ":",
						BasePort.ToString()));
				}
            }
        }
        #endregion
        #endregion
        #region Overrides
        /*******************************************************************************/
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            var str = base.ToString();

            // A blank Address is reported as the word "unicast", appended directly after the base
            // text with no comma before it.
            if ( String.IsNullOrWhiteSpace(Address) )
            {
                str += "unicast";
            }
            else
            {
                str += ", Address = " + Address;
            }
            // The port is always printed. A value of 0 appears as "base port = 0".
            str += $", base port = {BasePort}";

            return str;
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
            // A fresh MPEG-2 TS instance is created here so that the typed overload below, not the
            // base one, fills the subclass fields.
            return DeepClone(new NetReceiverSettingsMP2TS());
        }

        /*******************************************************************************/
        protected NetReceiverSettingsMP2TS DeepClone(NetReceiverSettingsMP2TS obj)
        {
            if (obj == null)
            {
                return null;
            }

            // The shared fields are copied by the base overload first, and then the two fields of
            // this class are assigned.
            base.DeepClone(obj);

            obj.Address = this.Address;
            obj.BasePort = this.BasePort;

            return obj;
        }
        #endregion
    }
}
