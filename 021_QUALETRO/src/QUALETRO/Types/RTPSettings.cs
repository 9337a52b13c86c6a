using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    #region RTP settings
    /// <summary>
    /// MPEG2 transport over RTP parameters (settings)
    /// </summary>
    [DataContract]
    public class RTPSettings
        : StreamingProtocolSettingsBase, IEquatable<RTPSettings>, IDeepCloneable
    {
        /// <summary>
        /// Default constructor initializes RTP specific properties
        /// </summary>
        public RTPSettings()
        {
            Protocol = StreamingProtocol.RTP;
            RoutingScheme = RoutingScheme.Multicast;
            // The multicast defaults are filled in for both IP families, so switching
            // IsNetworkInterfaceIPv6 still leaves an address in place.
            MulticastAddress = "224.30.20.10";
            IPv6MulticastAddress = "ff05::30:20:10";
            UnicastAddress = string.Empty;
            IPv6UnicastAddress = string.Empty;
            TimeToLive = 16;
            // Overrides the base default of 1. This runs after the base constructor, so RTP
            // reserves 4 ports starting at BasePort, e.g. 15000 to 15003.
            BasePortRangeToReserve = 4;
        }

        /// <summary>
        /// Routing scheme
        /// </summary>
        [DataMember]
        public RoutingScheme RoutingScheme { get; set; }

        /// <summary>
        /// Multicast IP address
        /// </summary>
        [DataMember]
        public string MulticastAddress { get; set; }

        /// <summary>
        /// IPv6 Multicast IP address
        /// </summary>
        [DataMember(IsRequired = false)]
        public string IPv6MulticastAddress { get; set; }

        /// <summary>
        /// Unicast IP address
        /// </summary>
        [DataMember]
        public string UnicastAddress { get; set; }

        /// <summary>
        /// IPv6 Unicast IP address
        /// </summary>
        [DataMember(IsRequired = false)]
        public string IPv6UnicastAddress { get; set; }

        /// <summary>
        /// TTL (Time to live) number of IP routers a packet should pass through before the packets are discarded
        /// </summary>
        [DataMember]
        public int TimeToLive { get; set; }

        #region Override Equality and Related Functions

        /// <summary>
        /// Equality comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(RTPSettings left, RTPSettings right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            else if (left is null || right is null)
            {
                return false;
            }
            else
            {
                return left.Equals(right);
            }
        }

        /// <summary>
        /// Non-Equality comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(RTPSettings left, RTPSettings right)
            => !(left == right);

        /// <summary>
        /// Overrides equal to by reflecting IEquatable<RTPSettings>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
            => Equals(obj as RTPSettings);

        /// <summary>
        /// IEquatable<RTPSettings> interface implementation
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(RTPSettings other)
        {
            // Check for null
            if (other is null)
            {
                return false;
            }
            // Check for same reference
            else if (ReferenceEquals(this, other))
            {
                return true;
            }
            else if (this.GetType() != other.GetType())
            {
                return false;
            }
            else
            {
                // We allow for potential changes to base settings
                // by invoking the base object's Equals method, rather
                // than performing element-by-element comparisons here
                bool rtpSettingsEqual = base.Equals(other as StreamingProtocolSettingsBase)
                                     && this.RoutingScheme == other.RoutingScheme
                                     && this.TimeToLive == other.TimeToLive;

                // Only the address that applies to the current scheme and IP family is compared.
                // The other three addresses may differ between equal objects.
                if (rtpSettingsEqual)
                {
                    if (RoutingScheme == RoutingScheme.Multicast)
                    {
                        // The base comparison has already made IsNetworkInterfaceIPv6 the same on
                        // both sides, so reading this instance's flag is enough.
                        if (rtpSettingsEqual && IsNetworkInterfaceIPv6)
                        {
                            rtpSettingsEqual = this.IPv6MulticastAddress == other.IPv6MulticastAddress;
                        }
                        else
                        {
                            rtpSettingsEqual = this.MulticastAddress == other.MulticastAddress;
                        }
                    }
                    else if (rtpSettingsEqual) // Unicast
                    {
                        if (IsNetworkInterfaceIPv6)
                        {
                            rtpSettingsEqual = this.IPv6UnicastAddress == other.IPv6UnicastAddress;
                        }
                        else
                        {
                            rtpSettingsEqual = this.UnicastAddress == other.UnicastAddress;
                        }
                    }
                }

                return rtpSettingsEqual;
            }
        }

        /// <summary>
        /// Overrides GetHashCode()
        /// Pairs with the overloaded Equals operator for IEquatable<RTPSettings>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += RoutingScheme.GetHashCode();
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += TimeToLive.GetHashCode();

            // Hashes the same single address that Equals compares, so equal objects hash alike
            // even when their unused addresses differ.
            if (RoutingScheme == RoutingScheme.Multicast)
            {
                if (IsNetworkInterfaceIPv6)
                {
                    hashCode = (hashCode << 2 | hashCode >> 0x1e) + (IPv6MulticastAddress?.GetHashCode() ?? default);
                }
                else
                {
                    hashCode = (hashCode << 2 | hashCode >> 0x1e) + (MulticastAddress?.GetHashCode() ?? default);
                }
            }
            else
            {
                if (IsNetworkInterfaceIPv6)
                {
                    hashCode = (hashCode << 2 | hashCode >> 0x1e) + (IPv6UnicastAddress?.GetHashCode() ?? default);
                }
                else
                {
                    hashCode = (hashCode << 2 | hashCode >> 0x1e) + (UnicastAddress?.GetHashCode() ?? default);
                }
            }

            return hashCode;
        }

        #endregion Override Equality and Related Functions

        /// <summary>
        /// Formats the RTP stream settings as string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string description = base.ToString() +
                string.Format(System.Globalization.CultureInfo.InvariantCulture,
                " Routing scheme: {0}", RoutingScheme);

            if (RoutingScheme == RoutingScheme.Multicast)
            {
                if (IsNetworkInterfaceIPv6)
                {
                    description += $", Multicast address = {(string.IsNullOrWhiteSpace(IPv6MulticastAddress) ? "none" : IPv6MulticastAddress)}";
                }
                else
                {
                    description += $", Multicast address = {(string.IsNullOrWhiteSpace(MulticastAddress) ? "none" : MulticastAddress)}";
                }
            }
            else
            {
                if (IsNetworkInterfaceIPv6)
                {
                    description += $", Unicast address = {(string.IsNullOrWhiteSpace(IPv6UnicastAddress) ? "none" : IPv6UnicastAddress)}";
                }
                else
                {
                    description += $", Unicast address = {(string.IsNullOrWhiteSpace(UnicastAddress) ? "none" : UnicastAddress)}";
                }
            }

            description += $", TTL = {TimeToLive.ToString()}";

            return description;
        }

        /// <summary>
        /// GetStreamURL override; RTP streams have no stream URL
        /// </summary>
        /// <param name="unitAddress"></param>
        /// <returns></returns>
        public override string GetStreamURL(string unitAddress) => throw new NotSupportedException();

        #region Deep cloning

        /// <summary>
        /// Deep Cloning
        /// </summary>
        /// <returns></returns>
        public override object DeepClone()
        {
            // The new instance carries constructor defaults, and these are then overwritten by the
            // copy.
            return DeepClone(new RTPSettings());
        }

        /// <summary>
        /// Deep Cloning
        /// </summary>
        /// <returns></returns>
        protected RTPSettings DeepClone(RTPSettings obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Base class for completeness
            base.DeepClone(obj);

            obj.RoutingScheme = this.RoutingScheme;
            obj.MulticastAddress = this.MulticastAddress;
            obj.IPv6MulticastAddress = this.IPv6MulticastAddress;
            obj.UnicastAddress = this.UnicastAddress;
            obj.IPv6UnicastAddress = this.IPv6UnicastAddress;
            obj.TimeToLive = this.TimeToLive;

            return obj;
        }

        #endregion Deep cloning
    }
    #endregion
}
