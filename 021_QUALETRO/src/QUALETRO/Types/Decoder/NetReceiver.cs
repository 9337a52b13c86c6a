/*
 * Presents one set of protocol-specific receiver settings as a pipeline module whose output feeds
 * a Decoder. FriendlyName and Uri are read through from Settings, and EncoderUri is built from the
 * settings' encoder address. Create and DeepClone both start from an empty instance and then fill
 * it, by setting Settings or by letting ModuleBase copy its state. Equality combines ModuleBase's
 * comparison with the friendly name, and CanConnect accepts a connection only at the output and
 * only for a Decoder.
 */
using ServiceStack;
using System;
using System.Globalization;
using System.Runtime.Serialization;
using QUALETRO.Types.Decoder.Extensions;

namespace QUALETRO.Types.Decoder
{
    /*******************************************************************************/
    /// <summary>
    /// Class NetReceiver.
    /// </summary>
    [DataContract]
    [Api(Description = "The NetReceiver Pipeline module.")]
    public class NetReceiver<TProtocolSettings> : ModuleBase<TProtocolSettings>, IOutModule, IEquatable<NetReceiver<TProtocolSettings>>, IStreamContent where TProtocolSettings: NetReceiverSettingsBase, IStreamIdentity, new()
    {
        /// <summary>
        /// The parameterless constructor is what Create and DeepClone use before they set Settings
        /// or copy the base state.
        /// </summary>
        public NetReceiver()
        {
        }

        #region Public Properties

        /// <summary>
        /// The setter does no type check. The Decoder-only rule is expressed in CanConnect.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Out", Description = "The module connected at the output of this module. The NetReceiver.Out can only be a Decoder module, or remains unconnected if it is used in a PlayListItem or a ScheduleItem.", IsRequired = true)]
        public IModule Out { get; set; }

        #endregion
        #region Friendly Name
        /*******************************************************************************/
        public string FriendlyName
        {
            get
            {
                // The name is null when Settings is not set, and in that case ToString prints
                // "None".
                return Settings?.FriendlyName;
            }
        }
        #endregion
        #region StreamIdentity (via settings)
        /*******************************************************************************/
        public Uri Uri
        {
            get
            {
                // The URI comes from the settings type, so how it is built depends on the
                // protocol-specific settings class.
                return Settings?.Uri;
            }
        }
        #endregion
        #region EncoderUri property.
        /*******************************************************************************/
        public Uri EncoderUri
        {
            get
            {
                return new Uri("enc://" + Settings?.EncoderAddress);
            }
        }
        #endregion
        #region Equality
        /*******************************************************************************/
        public static bool operator ==(NetReceiver<TProtocolSettings> left, NetReceiver<TProtocolSettings> right)
        {
            // ReferenceEquals also covers the case where both operands are null.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // The casts to object stop these null tests from calling this operator again.
            if (((object)left == null) || ((object)right == null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /*******************************************************************************/
        public static bool operator !=(NetReceiver<TProtocolSettings> left, NetReceiver<TProtocolSettings> right)
        {
            return !(left == right);
        }
        #endregion
        #region Static constructors
        /*******************************************************************************/
        public static NetReceiver<TProtocolSettings> Create(TProtocolSettings settings)
        {
            // The receiver is built around the given settings without copying them, so later
            // changes to those settings show through this receiver.
            return new NetReceiver<TProtocolSettings> { Settings = settings };
        }
        #endregion

        #region Overrides
        /*******************************************************************************/
        public override bool Equals(object obj)
        {
            return Equals(obj as NetReceiver<TProtocolSettings>);
        }

        /*******************************************************************************/
        public override bool Equals(IModule other)
        {
            // This overrides the ModuleBase overload. Once the runtime types match, the cast below
            // cannot fail, and the call goes to the typed Equals.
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

            return Equals(other as NetReceiver<TProtocolSettings>);
        }

        /*******************************************************************************/
        public bool Equals(NetReceiver<TProtocolSettings> other)
        {
            // This null test goes through this class's == operator, which settles null and
            // same-reference cases before it calls Equals.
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

            // ModuleBase decides the shared module fields, and the FriendlyName read from Settings
            // is then compared as a string.
            return (base.Equals(other) && FriendlyName == other.FriendlyName);
        }
        
        /*******************************************************************************/
        public override int GetHashCode()
        {
            // ModuleBase's hash is kept so that receivers that are equal under base.Equals start
            // from the same value.
            int hashCode = base.GetHashCode();
            // The base hash is shifted left two bits with its top bits ORed back in, and then the
            // name's hash is added. A null or whitespace-only name adds 0, so for base hash 1 and
            // no name the result is 4.
            hashCode = (((hashCode << 2) | (hashCode >> 30)) + (string.IsNullOrWhiteSpace(FriendlyName) ? 0 : FriendlyName.GetHashCode()));
            return hashCode;
        }

        /*******************************************************************************/
        public override string ToString()
        {
            // A blank name and a missing output are each printed as "None". The output is
            // identified by its ModuleID.
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, ", NetReceiver Name: {0} Output : {1}", (string.IsNullOrWhiteSpace(FriendlyName) ? "None" : FriendlyName), Out?.ModuleID.ToString() ?? "None");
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
            return DeepClone(new NetReceiver<TProtocolSettings>());
        }

        /*******************************************************************************/
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            // Nothing may connect to the input, and the output accepts only the Decoder type.
            // Every other endpoint or type falls through to false.
            return endPoint switch
            {
                ModuleEndpoint.In => false,
                ModuleEndpoint.Out when moduleType == typeof(Decoder) => true,
                _ => false,
            };
        }

        /*******************************************************************************/
        protected NetReceiver<TProtocolSettings> DeepClone(NetReceiver<TProtocolSettings> obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Only ModuleBase's state is copied, because this class stores no further fields of
            // its own.
            base.DeepClone(obj);

            return obj;
        }
        #endregion
    }
}
