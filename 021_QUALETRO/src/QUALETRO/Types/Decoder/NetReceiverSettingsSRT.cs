/*
 * Holds the SRT receive settings on top of NetReceiverSettingsBase and turns them into a stream
 * Uri through IStreamIdentity. Equality, hashing, ToString and cloning each start from the base
 * class's result and then add the six SRT fields. A field added here has to be added to all four,
 * or equal objects may hash differently and a clone may not equal its source.
 */
namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Runtime.Serialization;
    using ServiceStack;
    using QUALETRO.Types.Decoder.Extensions;
    using QUALETRO.Types.Utilities;

    /// <summary>
    /// Defines the <see cref="NetReceiverSettingsSRT" />.
    /// </summary>
    [DataContract]
    [Api(Description = "The settings for the NetReceiver SRT module.")]
    public class NetReceiverSettingsSRT : NetReceiverSettingsBase, IEquatable<NetReceiverSettingsSRT>, IDeepCloneable, IStreamIdentity
    {
        /// <summary>
        /// With EmitDefaultValue false, a Mode still at its enum default is left out of the
        /// serialized data, and reading that data back gives the default again.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        [ApiMember(Name = "Mode", Description = "The SRT mode to use.")]
        [ApiAllowableValues("Mode", typeof(SrtConnectionMode))]
        public SrtConnectionMode Mode { get; set; }

        [DataMember]
        [ApiMember(Name = "UnicastAddress", Description = "The Unicast IPv4 address. Unicast is the only supported routing scheme. The valid range excludes the multicast address range. Depending on the mode, this can either be the remote encoder address or the address of the decoder device.")]
        public string UnicastAddress { get; set; }

        [DataMember]
        [ApiMember(Name = "BasePort", Description = "The base port value. Valid range is [1..65535].")]
        public ushort BasePort { get; set; }

        /// <summary>
        /// A newly constructed instance starts at 40 ms; the setter itself does not check the
        /// stated minimum of 20.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "Latency", Description = "The latency in milliseconds. The latency is set to 40. Must be >= 20.")]
        public int Latency { get; set; } = 40;

        [DataMember]
        [ApiMember(Name = "Passphrase", Description = "The passphrase used to generate the encryption/decryption key.")]
        public string Passphrase { get; set; }

        [DataMember]
        [ApiMember(Name = "EncryptionKeyLength", Description = "The encryption key length to use.")]
        public uint EncryptionKeyLength { get; set; }

        /// <summary>
        /// Built anew on each read from Protocol, Host and BasePort. For example, with Mode set to
        /// Listener and BasePort 9000 it gives the scheme for Protocol followed by
        /// "://localhost:9000".
        /// </summary>
        public Uri Uri
        {
            get
            {
                // The default mode is handled like Listener, so the receiver binds on the local
                // host and UnicastAddress is ignored. Any other mode dials the remote Host.
                if (Mode == default(SrtConnectionMode) || Mode == SrtConnectionMode.Listener)
                {
                    return new Uri(string.Format("{0}://localhost:{1}", StreamingProtocolExtensions.ToScheme(Protocol), BasePort));
                }

                // Host is UnicastAddress, so a null or malformed address makes the Uri constructor
                // throw here.
                return new Uri(string.Format("{0}://{1}:{2}", StreamingProtocolExtensions.ToScheme(Protocol), Host, BasePort));
            }
        }

        /// <summary>
        /// Exposes UnicastAddress under the IStreamIdentity name.
        /// </summary>
        public string Host => UnicastAddress;

        /// <summary>
        /// Two nulls or the same reference give true; a null left with a non-null right gives
        /// false, and a non-null left defers to Equals.
        /// </summary>
        public static bool operator ==(NetReceiverSettingsSRT left, NetReceiverSettingsSRT right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(NetReceiverSettingsSRT left, NetReceiverSettingsSRT right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NetReceiverSettingsSRT);
        }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance never equals a plain
        /// NetReceiverSettingsSRT. The base fields must match before the SRT fields are compared.
        /// </summary>
        public bool Equals(NetReceiverSettingsSRT other)
        {
            if (other is null)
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

            return base.Equals(other)
                && Mode == other.Mode
                && UnicastAddress == other.UnicastAddress
                && BasePort == other.BasePort
                && Latency == other.Latency
                && Passphrase == other.Passphrase
                && EncryptionKeyLength == other.EncryptionKeyLength;
        }

        /// <summary>
        /// Seeded with the base hash so the base fields count too. The same six fields as Equals
        /// are then added, which keeps equal objects on equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            var builder = new HashCodeBuilder(base.GetHashCode());
            builder.Add(Mode);
            builder.Add(UnicastAddress);
            builder.Add(BasePort);
            builder.Add(Latency);
            builder.Add(Passphrase);
            builder.Add(EncryptionKeyLength);
            return (int)builder;
        }

        /// <summary>
        /// Appends the SRT fields, including Passphrase, after the base class's text.
        /// </summary>
        public override string ToString()
        {
            return base.ToString()
                + string.Format(", Mode = {0}, UnicastAddress = {1}, BasePort = {2}, Latency = {3}", Mode, UnicastAddress, BasePort, Latency)
                + string.Format(", PassPhrase = {0}, EncryptionKeyLength = {1}", Passphrase, EncryptionKeyLength);
        }

        /// <summary>
        /// Creates an empty instance and lets the protected overload fill it.
        /// </summary>
        public override object DeepClone()
        {
            return DeepClone(new NetReceiverSettingsSRT());
        }

        /// <summary>
        /// Returns null only when handed null. Otherwise the base class's DeepClone runs on obj
        /// first and then every SRT field is copied; all of them are strings, numbers or enums.
        /// </summary>
        protected NetReceiverSettingsSRT DeepClone(NetReceiverSettingsSRT obj)
        {
            if (obj == null)
            {
                return null;
            }

            base.DeepClone(obj);
            obj.Mode = Mode;
            obj.UnicastAddress = UnicastAddress;
            obj.BasePort = BasePort;
            obj.Latency = Latency;
            obj.Passphrase = Passphrase;
            obj.EncryptionKeyLength = EncryptionKeyLength;
            return obj;
        }
    }
}
