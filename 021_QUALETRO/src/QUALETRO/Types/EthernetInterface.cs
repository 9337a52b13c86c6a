using System;
using System.Runtime.Serialization;

using QUALETRO.Types.Utilities;

using ServiceStack;

namespace QUALETRO.Types
{
    /// <summary>
    /// Network settings of one Ethernet interface. DnsServers holds the name servers separated by
    /// spaces.
    /// </summary>
    [DataContract]
    [Api(Description = "Ethernet interface network settings.")]
    public class EthernetInterface : IEquatable<EthernetInterface>, IDeepCloneable
    {
        public EthernetInterface()
        {
        }

        public EthernetInterface(NetworkInterfaceId interfaceId)
        {
            InterfaceID = interfaceId;
        }

        [DataMember]
        [ApiMember(Name = nameof(InterfaceID), Description = "The network interface.")]
        [ApiAllowableValues(nameof(InterfaceID), typeof(NetworkInterfaceId))]
        public NetworkInterfaceId InterfaceID { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(IpConfig), Description = "The IP versions enabled on the interface.")]
        [ApiAllowableValues(nameof(IpConfig), typeof(IpConfig))]
        public IpConfig IpConfig { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(IPv4Mode), Description = "How the IPv4 address is obtained.")]
        [ApiAllowableValues(nameof(IPv4Mode), typeof(IPv4Mode))]
        public IPv4Mode IPv4Mode { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(Ipv4Address), Description = "The IPv4 address.")]
        public string Ipv4Address { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(Ipv4NetMask), Description = "The IPv4 network mask.")]
        public string Ipv4NetMask { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(Ipv4Gateway), Description = "The IPv4 gateway.")]
        public string Ipv4Gateway { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(IPv6Mode), Description = "How the IPv6 address is obtained.")]
        [ApiAllowableValues(nameof(IPv6Mode), typeof(IPv6Mode))]
        public IPv6Mode IPv6Mode { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(Ipv6Address), Description = "The IPv6 address.")]
        public string Ipv6Address { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(DnsServers), Description = "The DNS servers, separated by spaces.")]
        public string DnsServers { get; set; }

        /// <summary>
        /// True when IPv6 is enabled on the interface and it has an IPv6 address.
        /// </summary>
        public bool IsIPv6Available => IpConfig.HasFlag(IpConfig.IPv6) && !string.IsNullOrEmpty(Ipv6Address);

        public static bool operator ==(EthernetInterface left, EthernetInterface right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(EthernetInterface left, EthernetInterface right) => !(left == right);

        public override bool Equals(object obj) => Equals(obj as EthernetInterface);

        public bool Equals(EthernetInterface other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return InterfaceID == other.InterfaceID &&
                   IpConfig == other.IpConfig &&
                   IPv4Mode == other.IPv4Mode &&
                   Ipv4Address == other.Ipv4Address &&
                   Ipv4NetMask == other.Ipv4NetMask &&
                   Ipv4Gateway == other.Ipv4Gateway &&
                   IPv6Mode == other.IPv6Mode &&
                   Ipv6Address == other.Ipv6Address &&
                   DnsServers == other.DnsServers;
        }

        public override int GetHashCode()
        {
            return new HashCodeBuilder()
                   .Add((int)InterfaceID)
                   .Add((int)IpConfig)
                   .Add((int)IPv4Mode)
                   .Add(Ipv4Address)
                   .Add(Ipv4NetMask)
                   .Add(Ipv4Gateway)
                   .Add((int)IPv6Mode)
                   .Add(Ipv6Address)
                   .Add(DnsServers);
        }

        public override string ToString()
        {
            return $"{InterfaceID}: IpConfig = {IpConfig}, IPv4 mode = {IPv4Mode}, IPv4 address = {Ipv4Address}, " +
                   $"net mask = {Ipv4NetMask}, gateway = {Ipv4Gateway}, IPv6 mode = {IPv6Mode}, " +
                   $"IPv6 address = {Ipv6Address}, DNS servers = {DnsServers}";
        }

        public virtual object DeepClone()
        {
            return new EthernetInterface(InterfaceID)
            {
                IpConfig = IpConfig,
                IPv4Mode = IPv4Mode,
                Ipv4Address = Ipv4Address,
                Ipv4NetMask = Ipv4NetMask,
                Ipv4Gateway = Ipv4Gateway,
                IPv6Mode = IPv6Mode,
                Ipv6Address = Ipv6Address,
                DnsServers = DnsServers
            };
        }
    }
}
