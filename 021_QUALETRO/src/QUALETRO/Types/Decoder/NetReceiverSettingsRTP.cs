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
    /// Class NetReceiverSettingsRTP.
    /// Implements the <see cref="IDeepCloneable" />
    /// Implements the <see cref="System.IEquatable{T}" />
    /// Implements the <see cref="IStreamIdentity" />
    /// </summary>
    /// <seealso cref="IDeepCloneable" />
    /// <seealso cref="System.IEquatable{T}" />
    /// <seealso cref="IStreamIdentity" />
	[DataContract]
    [Api(Description = "The settings for the NetReceiver RTP module.")]
    public class NetReceiverSettingsRTP : NetReceiverSettingsBase, IEquatable<NetReceiverSettingsRTP>,
        IDeepCloneable, IStreamIdentity
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets address property of the protocol settings.
        /// This can be a encoder address
        /// </summary>
        /// <value>The address.</value>
        [DataMember]
        [ApiMember(Name="Address", Description = "This is either a multicast address or one of the decoder addresses.")]
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the base port property of the protocol settings.
        /// </summary>
        /// <value>The base port.</value>
        [DataMember]
        [ApiMember(Name = "BasePort", Description = "The base port value. Valid range is [1..65535].")]
        public ushort BasePort { get; set; }

        /// <summary>
        /// Gets or sets RTP audio port value. 
        /// </summary>
        /// <value>The RTP audio port.</value>
        [DataMember]
        [ApiMember(Name="AudioPort", Description = "The RTP audio port.")]
        public int AudioPort { get; set; }

        /// <summary>
        /// Gets or sets sampling rate. Valid values are 32kHz and 48kHz. 
        /// </summary>
        /// <value>The sampling rate.</value>
        [DataMember]
        [ApiMember(Name="AudioSamplingRate", Description = "The RTP audio sampling rate.")]
        public int AudioSamplingRate { get; set; }
        #endregion
        #region Read-Only Properties
        #region StreamIdentity
        /*******************************************************************************/
        public Uri Uri
        {
            get
            {
                // A null Address falls back to localhost, but an empty one does not and gives an
                // invalid Uri; a BasePort of 0 still forms a Uri, even though the documented range
                // starts at 1.
                return new Uri(Protocol.ToScheme() + "://" + (Host ?? "localhost") + ":" + BasePort);
            }
        }
        #endregion
        #region Host Property
        /// <summary>
        /// Gets the host.
        /// </summary>
        /// <value>The host.</value>
        public string Host
        {
            get
            {
                // Host is only another name for Address, so the Uri and Host change whenever
                // Address does.
                return Address;
            }
        }
        #endregion
        #endregion
        #region Equality
        /*******************************************************************************/
        public static bool operator ==(NetReceiverSettingsRTP left, NetReceiverSettingsRTP right)
        {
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
        public static bool operator !=(NetReceiverSettingsRTP left, NetReceiverSettingsRTP right)
        {
            return !(left == right);
        }

        /*******************************************************************************/
        public override bool Equals(object obj)
        {
            return Equals(obj as NetReceiverSettingsRTP);
        }

        /*******************************************************************************/
        public bool Equals(NetReceiverSettingsRTP other)
        {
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

            // Both audio fields take part in equality and hashing even with no audio, so two
            // objects that differ only in an unused audio port are unequal.
            bool ret = (base.Equals(other) && this.Address == other.Address && this.BasePort == other.BasePort && 
                this.AudioPort == other.AudioPort && this.AudioSamplingRate == other.AudioSamplingRate);
            return ret;
        }

        /*******************************************************************************/
        public override int GetHashCode()
        {
            HashCodeBuilder hashCodeG = new HashCodeBuilder(base.GetHashCode());
            hashCodeG.Add(this.Address);
            hashCodeG.Add(this.BasePort);
            hashCodeG.Add(this.AudioPort);
            hashCodeG.Add(this.AudioSamplingRate);
            return hashCodeG;
        }
        #endregion
        #region Overrides

        /*******************************************************************************/
        public override string ToString()
        {
            // A blank address is printed as "(none)", even though the Uri falls back to localhost
            // for a null one.
            string addressDisplay = String.IsNullOrWhiteSpace(Address) ? "(none)" : Address;

            var str = base.ToString() +
                      $", Address = {addressDisplay}, BasePort = {BasePort}, AudioPort = {AudioPort}, AudioSamplingRate = {AudioSamplingRate}";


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
            return DeepClone(new NetReceiverSettingsRTP());
        }

        /*******************************************************************************/
        protected NetReceiverSettingsRTP DeepClone(NetReceiverSettingsRTP obj)
        {
            if (obj == null)
            {
                return null;
            }

            // The base copy runs first, then the RTP fields; all are values or strings, so the
            // clone shares no mutable state with the source.
            base.DeepClone(obj);

            obj.Address = this.Address;
            obj.BasePort = this.BasePort;
            obj.AudioPort = this.AudioPort;
            obj.AudioSamplingRate = this.AudioSamplingRate;

            return obj;
        }
        #endregion
    }
}
