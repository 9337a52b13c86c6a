using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    /// MPEG2TS streaming protocol settings.
    /// </summary>
    [DataContract]
    public class MPEG2TSSettings : StreamingProtocolSettingsBase, IEquatable<MPEG2TSSettings>, IDeepCloneable
    {
        /// <summary>
        /// Multicast is the default routing scheme; the unicast addresses start null.
        /// </summary>
        public MPEG2TSSettings()
        {
            Protocol = StreamingProtocol.MPEG2TS;
            RoutingScheme = RoutingScheme.Multicast;
            MulticastAddress = "224.30.20.10";
            IPv6MulticastAddress = "ff05::30:20:10";
            TimeToLive = 16;
            Latency = 40;
        }

        /// <summary>
        /// Indicates whether Unicast or Multicast setup must be used.
        /// </summary>
        [DataMember]
        public RoutingScheme RoutingScheme { get; set; }

        /// <summary>
        /// IP version four address to output the stream to Multicast group.
        /// </summary>
        /// <remarks>
        /// <para>Streaming address can't be an empty string.</para>
        /// </remarks>
        [DataMember]
        public string MulticastAddress { get; set; }

        /// <summary>
        /// IP version six address to output the stream to Multicast group.
        /// </summary>
        /// <remarks>
        /// <para>Streaming address can't be an empty string.</para>
        /// </remarks>
        [DataMember(IsRequired = false)]
        public string IPv6MulticastAddress { get; set; }

        /// <summary>
        /// IP version four address to output the stream to Unicast target.
        /// </summary>
        /// <remarks>
        /// <para>Streaming address can't be an empty string.</para>
        /// </remarks>
        [DataMember]
        public string UnicastAddress { get; set; }

        /// <summary>
        /// IP version six address to output the stream to Unicast target.
        /// </summary>
        /// <remarks>
        /// <para>Streaming address can't be an empty string.</para>
        /// </remarks>
        [DataMember(IsRequired = false)]
        public string IPv6UnicastAddress { get; set; }

        /// <summary>
        /// IP stream Time To Live (TTL) value.
        /// </summary>
        [DataMember]
        public int TimeToLive { get; set; }

        /// <summary>
        /// Indicates whether SRT mode is enabled or disabled for the stream.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool EnableSRT { get; set; }

        /// <summary>
        /// AES encryption mode.
        /// </summary>
        [DataMember(IsRequired = false)]
        public AES Encryption { get; set; }


        /// <summary>
        /// SRT latency value in milliseconds.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int Latency { get; set; }

        /// <summary>
        /// SRT passphrase related to selected AES mode.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Passphrase { get; set; }

        /// <inheritdoc />
        public static bool operator ==(MPEG2TSSettings left, MPEG2TSSettings right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (left is null || right is null)
                return false;

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(MPEG2TSSettings left, MPEG2TSSettings right) => !(left == right);

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as MPEG2TSSettings);

        /// <inheritdoc />
        public bool Equals(MPEG2TSSettings other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // The fixed fields are compared first; the address compared then depends on routing
            // scheme and IP version.
            var result = base.Equals(other) &&
                         RoutingScheme == other.RoutingScheme &&
                         TimeToLive == other.TimeToLive &&
                         EnableSRT == other.EnableSRT;

            if (result && RoutingScheme == RoutingScheme.Multicast)
            {
                // Only this object's IsNetworkInterfaceIPv6 is read; the base comparison above
                // comes first.
                if (result && IsNetworkInterfaceIPv6)
                {
                    result = IPv6MulticastAddress == other.IPv6MulticastAddress;
                }
                else
                {
                    result = MulticastAddress == other.MulticastAddress;
                }
            }
            else if (result)
            {
                if (IsNetworkInterfaceIPv6)
                {
                    result = IPv6UnicastAddress == other.IPv6UnicastAddress;
                }
                else
                {
                    result = UnicastAddress == other.UnicastAddress;
                }
            }

            // Encryption and latency matter only with SRT on, and the passphrase only when
            // encryption is not AES.NoAES.
            if (result && EnableSRT)
            {
                result = Encryption == other.Encryption && Latency == other.Latency;

                if (result && Encryption != AES.NoAES)
                {
                    result = Passphrase == other.Passphrase;
                }
            }
            
            return result;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashing follows the same branches as Equals so that equal settings give equal
            // hashes.
            var result = base.GetHashCode();
            result = result.RotateLeft(2) + RoutingScheme.GetHashCode();
            result = result.RotateLeft(2) + TimeToLive.GetHashCode();
            result = result.RotateLeft(2) + EnableSRT.GetHashCode();

            if (RoutingScheme == RoutingScheme.Multicast)
            {
                if (IsNetworkInterfaceIPv6)
                {
                    result = result.RotateLeft(2) + (IPv6MulticastAddress?.GetHashCode() ?? 0);
                }
                else
                {
                    result = result.RotateLeft(2) + (MulticastAddress?.GetHashCode() ?? 0);
                }
            }
            else
            {
                if (IsNetworkInterfaceIPv6)
                {
                    result = result.RotateLeft(2) + (IPv6UnicastAddress?.GetHashCode() ?? 0);
                }
                else
                {
                    result = result.RotateLeft(2) + (UnicastAddress?.GetHashCode() ?? 0);
                }
            }

            if (EnableSRT)
            {
                result = result.RotateLeft(2) + Encryption.GetHashCode();
                result = result.RotateLeft(2) + Latency.GetHashCode();

                if (Encryption != AES.NoAES)
                {
                    result = result.RotateLeft(2) + (Passphrase?.GetHashCode() ?? 0);
                }
                else
                {
                    // Rotating without adding keeps the step count equal to the passphrase branch,
                    // so the later field positions line up.
                    result = result.RotateLeft(2);
                }
            }
            return result;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            string result = base.ToString() +
                            string.Format(CultureInfo.InvariantCulture, " Routing scheme: {0}", RoutingScheme);

            if (RoutingScheme == RoutingScheme.Multicast)
            {
                if (IsNetworkInterfaceIPv6)
                {
                    result += ", Multicast address = " + (string.IsNullOrWhiteSpace(IPv6MulticastAddress)
                        ? "none"
                        : IPv6MulticastAddress);
                }
                else
                {
                    result += ", Multicast address = " + (string.IsNullOrWhiteSpace(MulticastAddress) 
                        ? "none" : MulticastAddress);
                }
            }
            else
            {
                if (IsNetworkInterfaceIPv6)
                {
                    result += ", Unicast address = " + (string.IsNullOrWhiteSpace(IPv6UnicastAddress) 
                        ? "none"
                        : IPv6UnicastAddress);
                }
                else
                {
                    result += ", Unicast address = " +
                              (string.IsNullOrWhiteSpace(UnicastAddress) ? "none" : UnicastAddress);
                }
            }
            result += ", TTL = " + TimeToLive.ToString();
            result += ", SRT = " + EnableSRT.ToString();

            if (EnableSRT)
            {
                result += ", AES = " + Encryption.ToString();
                result += ", Latency = " + Latency.ToString();

                if (Encryption != AES.NoAES)
                {
                    // Only a mask is printed so logged strings never contain the passphrase.
                    result += ", Passphrase = ****";
                }
            }

            return result;
        }

        /// <summary>
        /// The address the stream is sent to: the multicast group or the unicast target of the
        /// active IP version, on the base port, with the scheme the decoder's receiver uses. The
        /// unit address is not part of it. Empty when that address is not set.
        /// </summary>
        public override string GetStreamURL(string unitAddress)
        {
            var address = RoutingScheme == RoutingScheme.Multicast
                ? (IsNetworkInterfaceIPv6 ? IPv6MulticastAddress : MulticastAddress)
                : (IsNetworkInterfaceIPv6 ? IPv6UnicastAddress : UnicastAddress);

            if (string.IsNullOrWhiteSpace(address))
            {
                return string.Empty;
            }

            // IPv6 => "mpeg2ts://[ipv6:address]:basePort", IPv4 => "mpeg2ts://ipv4address:basePort"
            return address.Contains(":")
                ? "mpeg2ts://[" + address + "]:" + BasePort.ToString(CultureInfo.InvariantCulture)
                : "mpeg2ts://" + address + ":" + BasePort.ToString(CultureInfo.InvariantCulture);
        }

        /// <inheritdoc />
        public override object DeepClone()
        {
            return DeepClone(new MPEG2TSSettings());
        }

        protected MPEG2TSSettings DeepClone(MPEG2TSSettings obj)
        {
            if (obj == null) return null;
            // Base members are copied first, into the same target object.
            base.DeepClone(obj);

            obj.RoutingScheme = RoutingScheme;
            // All four addresses are copied whatever the routing scheme, so switching scheme on
            // the clone keeps the other addresses.
            obj.MulticastAddress = MulticastAddress;
            obj.IPv6MulticastAddress = IPv6MulticastAddress;
            obj.UnicastAddress = UnicastAddress;
            obj.IPv6UnicastAddress = IPv6UnicastAddress;
            obj.TimeToLive = TimeToLive;
            obj.EnableSRT = EnableSRT;
            obj.Encryption = Encryption;
            obj.Latency = Latency;
            obj.Passphrase = Passphrase;

            return obj;
        }
    }
}
