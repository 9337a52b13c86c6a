using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    ///     Streamer SRT settings.
    /// </summary>
    [DataContract]
    public class SRTSettings : StreamingProtocolSettingsBase, IEquatable<SRTSettings>, IDeepCloneable
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SRTSettings" /> class.
        /// </summary>
        public SRTSettings()
        {
            // Defaults: unicast caller mode, TTL 16, latency 40, and empty receiver addresses
            // rather than null.
            Protocol = StreamingProtocol.SRT;
            RoutingScheme = RoutingScheme.Unicast;
            UnicastAddress = string.Empty;
            IPv6UnicastAddress = string.Empty;
            TimeToLive = 16;
            Latency = 40;
            SrtConnectionMode = SrtConnectionMode.Caller;
        }

        /// <summary>
        ///     SRT streaming routing scheme.
        /// </summary>
        [DataMember]
        public RoutingScheme RoutingScheme { get; set; }

        /// <summary>
        ///     Receiver IP
        /// </summary>
        [DataMember]
        public string UnicastAddress { get; set; }

        /// <summary>
        ///     Receiver IP
        /// </summary>
        [DataMember(IsRequired = false)]
        public string IPv6UnicastAddress { get; set; }

        /// <summary>
        ///     Time to live.
        /// </summary>
        [DataMember]
        public int TimeToLive { get; set; }

        /// <summary>
        ///     AES Encryption enabled/disabled.
        /// </summary>
        [DataMember(IsRequired = false)]
        public AES Encryption { get; set; }

        /// <summary>
        ///     Latency.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int Latency { get; set; }

        /// <summary>
        ///     Passphrase used to protect stream.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Passphrase { get; set; }

        /// <summary>
        ///     SRT connection mode.
        /// </summary>
        [DataMember(IsRequired = false)]
        public SrtConnectionMode SrtConnectionMode { get; set; }

        /// <inheritdoc />
        public static bool operator ==(SRTSettings left, SRTSettings right)
        {
            if(ReferenceEquals(left, right))
            {
                return true;
            }

            if((left is null) || (right is null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(SRTSettings left, SRTSettings right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as SRTSettings);

        /// <inheritdoc />
        public bool Equals(SRTSettings other)
        {
            if(other is null)
            {
                return false;
            }

            if(ReferenceEquals(this, other))
            {
                return true;
            }

            if(GetType() != other.GetType())
            {
                return false;
            }

            bool equal = base.Equals(other) &&
                (RoutingScheme == other.RoutingScheme) &&
                (TimeToLive == other.TimeToLive);

            if (equal)
            {
                equal = (UnicastAddress == other.UnicastAddress) &&
                    IPv6UnicastAddress == other.IPv6UnicastAddress;
            }

            // Passphrase only matters when encryption is on; with AES.NoAES two instances with
            // different passphrases compare equal.
            if (equal)
            {
                equal = (Encryption == other.Encryption) &&
                (Latency == other.Latency);

                if (equal && (Encryption != AES.NoAES))
                {
                    equal = (Passphrase == other.Passphrase);
                }

                if (equal)
                {
                    equal = (SrtConnectionMode == other.SrtConnectionMode);
                }
            }

            return equal;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += RoutingScheme.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += TimeToLive.GetHashCode();

            // Only the address for the active IP family is hashed, although Equals compares both
            // addresses, so equal instances still hash equally.
            if (IsNetworkInterfaceIPv6)
            {
                hash = (hash << 2) | (hash >> (32-2));
                hash += IPv6UnicastAddress?.GetHashCode() ?? 0;
            }
            else
            {
                hash = (hash << 2) | (hash >> (32-2));
                hash += UnicastAddress?.GetHashCode() ?? 0;
            }

            hash = (hash << 2) | (hash >> (32-2));
            hash += Encryption.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += Latency.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += SrtConnectionMode.GetHashCode();


            if(Encryption != AES.NoAES)
            {
                hash = (hash << 2) | (hash >> (32-2));
                hash += Passphrase?.GetHashCode() ?? 0;
            }
            else
            {
                // The rotation without an addition keeps the step count the same whether or not a
                // passphrase is hashed.
                hash = (hash << 2) | (hash >> (32-2));
            }

            return hash;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var properties = base.ToString();
            properties += string.Format(CultureInfo.InvariantCulture, " Routing scheme: {0}", RoutingScheme);
            if (IsNetworkInterfaceIPv6)
            {
                properties += ", Unicast address = " + (string.IsNullOrWhiteSpace(IPv6UnicastAddress) ? "none" : IPv6UnicastAddress);
            }
            else
            {
                properties += ", Unicast address = " + (string.IsNullOrWhiteSpace(UnicastAddress) ? "none" : UnicastAddress);
            }
            properties += ", TTL = " + TimeToLive.ToString();
            properties += ", AES = " + Encryption.ToString();
            properties += ", Latency = " + Latency.ToString();

            // The summary text only tells that a passphrase protects the stream; it never shows it.
            if (Encryption != AES.NoAES)
            {
                properties += ", Passphrase = ********";
            }

            properties += ", ConnectionMode = " + SrtConnectionMode.ToString();

            return properties;
        }

        /// <summary>
        /// A listener waits for the receiver on this unit (unitAddress); a caller or rendezvous
        /// sends to the receiver address of the active IP version. Both use the base port. Empty
        /// when that address is not set.
        /// </summary>
        public override string GetStreamURL(string unitAddress)
        {
            var address = SrtConnectionMode == SrtConnectionMode.Listener
                ? unitAddress
                : (IsNetworkInterfaceIPv6 ? IPv6UnicastAddress : UnicastAddress);

            if (string.IsNullOrWhiteSpace(address))
            {
                return string.Empty;
            }

            // IPv6 => "srt://[ipv6:address]:basePort", IPv4 => "srt://ipv4address:basePort"
            return address.Contains(":")
                ? "srt://[" + address + "]:" + BasePort.ToString(CultureInfo.InvariantCulture)
                : "srt://" + address + ":" + BasePort.ToString(CultureInfo.InvariantCulture);
        }

        /// <inheritdoc />
        public override object DeepClone() => DeepClone(new SRTSettings());

        /// <summary>
        ///     Duplicates an instance of <see cref="SRTSettings" />.
        /// </summary>
        /// <param name="obj">The item to copy.</param>
        /// <returns>A copy of the item.</returns>
        protected SRTSettings DeepClone(SRTSettings obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Base members are copied into obj first, then the SRT fields; strings and enums are
            // assigned directly.
            base.DeepClone(obj);
            obj.RoutingScheme = RoutingScheme;
            obj.UnicastAddress = UnicastAddress;
            obj.IPv6UnicastAddress = IPv6UnicastAddress;
            obj.TimeToLive = TimeToLive;
            obj.Encryption = Encryption;
            obj.Latency = Latency;
            obj.Passphrase = Passphrase;
            obj.SrtConnectionMode = SrtConnectionMode;

            return obj;
        }
    }
}
