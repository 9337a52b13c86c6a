using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using QUALETRO.Types.Utilities;

using ServiceStack;

namespace QUALETRO.Types
{
    /// <summary>
    /// What an Ethernet interface currently reports: its hardware address, type, state and
    /// addresses. The address lists are compared item by item, in order.
    /// </summary>
    [DataContract]
    [Api(Description = "Ethernet interface information.")]
    public class EthernetInterfaceInformation : IEquatable<EthernetInterfaceInformation>, IDeepCloneable
    {
        public EthernetInterfaceInformation()
        {
        }

        public EthernetInterfaceInformation(NetworkInterfaceId interfaceId, string physicalAddress, string type,
            OperationalStatus status, string ipv4Address, List<string> dnsAddresses)
        {
            InterfaceID = interfaceId;
            PhysicalAddress = physicalAddress;
            Type = type;
            Status = status;
            Ipv4Address = ipv4Address;
            DnsAddresses = dnsAddresses;
        }

        [DataMember]
        [ApiMember(Name = nameof(InterfaceID), Description = "The network interface.")]
        [ApiAllowableValues(nameof(InterfaceID), typeof(NetworkInterfaceId))]
        public NetworkInterfaceId InterfaceID { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(PhysicalAddress), Description = "The MAC address.")]
        public string PhysicalAddress { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(Type), Description = "The interface type.")]
        public string Type { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(Status), Description = "The operational status.")]
        [ApiAllowableValues(nameof(Status), typeof(OperationalStatus))]
        public OperationalStatus Status { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(Ipv4Address), Description = "The IPv4 address, empty when there is none.")]
        public string Ipv4Address { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(Ipv6Addresses), Description = "The IPv6 addresses.", AllowMultiple = true)]
        public List<string> Ipv6Addresses { get; set; } = new List<string>();

        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(DnsAddresses), Description = "The DNS server addresses.", AllowMultiple = true)]
        public List<string> DnsAddresses { get; set; }

        public static bool operator ==(EthernetInterfaceInformation left, EthernetInterfaceInformation right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(EthernetInterfaceInformation left, EthernetInterfaceInformation right) => !(left == right);

        public override bool Equals(object obj) => Equals(obj as EthernetInterfaceInformation);

        public bool Equals(EthernetInterfaceInformation other)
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
                   PhysicalAddress == other.PhysicalAddress &&
                   Type == other.Type &&
                   Status == other.Status &&
                   Ipv4Address == other.Ipv4Address &&
                   SameItems(Ipv6Addresses, other.Ipv6Addresses) &&
                   SameItems(DnsAddresses, other.DnsAddresses);
        }

        private static bool SameItems(List<string> left, List<string> right) =>
            left == right || (left != null && right != null && left.SequenceEqual(right));

        public override int GetHashCode()
        {
            return new HashCodeBuilder()
                   .Add((int)InterfaceID)
                   .Add(PhysicalAddress)
                   .Add(Type)
                   .Add((int)Status)
                   .Add(Ipv4Address)
                   .Add(Ipv6Addresses)
                   .Add(DnsAddresses);
        }

        public override string ToString()
        {
            return $"{InterfaceID} ({Type}, {PhysicalAddress}): {Status}, IPv4 address = {Ipv4Address}, " +
                   $"IPv6 addresses = {string.Join(" ", Ipv6Addresses ?? new List<string>())}";
        }

        public virtual object DeepClone()
        {
            return new EthernetInterfaceInformation(InterfaceID, PhysicalAddress, Type, Status, Ipv4Address, DnsAddresses?.ToList())
            {
                Ipv6Addresses = Ipv6Addresses?.ToList()
            };
        }
    }
}
