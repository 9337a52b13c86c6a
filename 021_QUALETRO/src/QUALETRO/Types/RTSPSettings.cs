using System;
using System.Linq;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    #region RTSP settings
    /// <summary>
    /// MPEG2 transport over RTSP parameters (settings)
    /// </summary>
    [DataContract]
    public class RTSPSettings
        : StreamingProtocolSettingsBase, IEquatable<RTSPSettings>, IDeepCloneable
    {
        /// <summary>
        /// This port is used by new settings and appears in the URL built by GetStreamURL.
        /// </summary>
        public const int DefaultRTSPPort = 3049;

        /// <summary>
        /// Default constructor initializes RTSP specific properties
        /// </summary>
        public RTSPSettings()
        {
            Protocol = StreamingProtocol.RTSP;
            RTSPPort = DefaultRTSPPort;
            RoutingScheme = RoutingScheme.Multicast;
            MulticastAddress = "224.30.20.10";
            IPv6MulticastAddress = "ff05::30:20:10";
            MulticastTimeToLive = 16;
            // Overrides the base default of 1, so 4 ports are reserved from BasePort.
            BasePortRangeToReserve = 4;
        }

        /// <summary>
        /// RTSP port
        /// </summary>
        [DataMember]
        public int RTSPPort { get; set; }

        /// <summary>
        /// Path suffix (e.g. "/media")
        /// </summary>
        [DataMember]
        public string PathSuffix { get; set; }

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
        /// IPv6 multicast IP address
        /// </summary>
        [DataMember(IsRequired = false)]
        public string IPv6MulticastAddress { get; set; }

        /// <summary>
        /// Multicast TTL (Time to live) number of IP routers a packet should pass through before the packets are discarded
        /// </summary>
        [DataMember]
        public int MulticastTimeToLive { get; set; }

        /// <summary>
        /// Whether or not the RTSP stream requires unicast over RTSP prevention
        /// </summary>
        [DataMember]
        public bool IsMulticastExclusive { get; set; }

        /// <summary>
        /// Whether or not the RTSP stream uses authentication (defaults to false)
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool UseAuthentication { get; set; } = false;

        #region Override Equality and Related Functions

        /// <summary>
        /// Equality comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(RTSPSettings left, RTSPSettings right)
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
        public static bool operator !=(RTSPSettings left, RTSPSettings right)
            => !(left == right);

        /// <summary>
        /// Overrides equal to by reflecting IEquatable<RTSPSettings>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
            => Equals(obj as RTSPSettings);

        /// <summary>
        /// IEquatable<RTSPSettings> interface implementation
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(RTSPSettings other)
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
                bool rtspSettingsEqual = base.Equals(other as StreamingProtocolSettingsBase)
                                      && this.RoutingScheme == other.RoutingScheme
                                      && this.RTSPPort == other.RTSPPort
                                      && this.PathSuffix == other.PathSuffix;

                // In unicast, the multicast fields, UseAuthentication and IsMulticastExclusive are
                // all ignored when comparing.
                if (rtspSettingsEqual)
                {
                    if (this.RoutingScheme == RoutingScheme.Multicast)
                    {
                        // Both multicast addresses are compared whatever the IP family. The hash
                        // below uses only one of them, which still keeps equal objects hashing
                        // alike.
                        rtspSettingsEqual = this.MulticastAddress == other.MulticastAddress
                            && this.IPv6MulticastAddress == other.IPv6MulticastAddress
                            && this.MulticastTimeToLive == other.MulticastTimeToLive
                            && this.UseAuthentication == other.UseAuthentication
                            && this.IsMulticastExclusive == other.IsMulticastExclusive;
                    }
                }

                return rtspSettingsEqual;
            }
        }

        /// <summary>
        /// Overrides GetHashCode()
        /// Pairs with the overloaded Equals operator for IEquatable<RTSPSettings>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += RTSPPort.GetHashCode();
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + (PathSuffix?.GetHashCode() ?? default);
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += RoutingScheme.GetHashCode();
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += RoutingScheme == RoutingScheme.Multicast ? UseAuthentication.GetHashCode() : 0;

            // Hashes only the address for the active IP family.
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

                hashCode = hashCode << 2 | hashCode >> 0x1e;
                hashCode += MulticastTimeToLive.GetHashCode();
                hashCode = hashCode << 2 | hashCode >> 0x1e;
                hashCode += IsMulticastExclusive.GetHashCode();
            }
            else
            {
                // The unicast branch shifts by six bits in total, matching the three two-bit steps
                // the multicast branch would take.
                hashCode = (hashCode << 6 | hashCode >> 0x1a);
            }

            return hashCode;
        }

        #endregion Override Equality and Related Functions

        /// <summary>
        /// Formats the RTSP stream settings as string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string description = base.ToString() +
                string.Format(System.Globalization.CultureInfo.InvariantCulture,
                " RTSP Port: {0}, Path suffix = {1}, Routing scheme: {2}, Use authentication: {3}",
                RTSPPort,
                string.IsNullOrWhiteSpace(PathSuffix) ? "none" : PathSuffix,
                RoutingScheme,
                UseAuthentication.ToString());

            // Multicast details are shown only in multicast mode, the same way Equals limits its
            // comparison.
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

                description += $", Multicast TTL = {MulticastTimeToLive.ToString()}";
                description += $", Prevent unicast = {IsMulticastExclusive.ToString()}";
            }

            return description;
        }

        /// <summary>
        /// Deep Cloning
        /// </summary>
        /// <returns></returns>
        public override object DeepClone()
        {
            return DeepClone(new RTSPSettings());
        }

        /// <summary>
        /// Retrieves the RTSP URL for this stream on the given unit address
        /// </summary>
        /// <returns></returns>
        public override string GetStreamURL(string unitAddress) =>

            string.IsNullOrWhiteSpace(unitAddress) ? string.Empty :
                (
                    unitAddress.Contains(":")

                        // IPv6 => "rtsp://[ipv6:address]:rtspPort/pathSuffix"
                        ? "rtsp://[" + unitAddress + "]:" + RTSPPort.ToString() + "/" + PathSuffix

                        // IPv4 => "rtsp://ipv4address:rtspPort/pathSuffix"
                        : "rtsp://" + unitAddress + ":" + RTSPPort.ToString() + "/" + PathSuffix
                )
        ;
        
        #region Deep cloning

        /// <summary>
        /// Deep Cloning
        /// </summary>
        /// <returns></returns>
        protected RTSPSettings DeepClone(RTSPSettings obj)
        {
            if (obj == null)
            {
                return null;
            }

            // Base class for completeness
            base.DeepClone(obj);

            obj.RoutingScheme = this.RoutingScheme;
            obj.RTSPPort = this.RTSPPort;
            obj.PathSuffix = this.PathSuffix;
            obj.MulticastAddress = this.MulticastAddress;
            obj.IPv6MulticastAddress = this.IPv6MulticastAddress;
            obj.MulticastTimeToLive = this.MulticastTimeToLive;
            obj.IsMulticastExclusive = this.IsMulticastExclusive;
            obj.UseAuthentication = this.UseAuthentication;

            return obj;
        }

        #endregion Deep cloning
    }
    #endregion
}
