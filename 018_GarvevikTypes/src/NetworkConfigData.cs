/*
 * Carries one network adapter's settings as strings, a flag, a metric and a link mode, serialized
 * by protobuf-net under tags 1 to 13. The constructor starts every string at empty and the link
 * mode at Automatic, so a fresh instance compares, hashes and prints without hitting nulls. Equals
 * compares all thirteen properties, GetHashCode folds in the same ones in the same order, ToString
 * writes one labelled line per property, and DeepClone copies each one into a new instance. A new
 * property must be handled in all four methods. Otherwise equal instances may hash differently, or
 * clones may silently lose the value.
 */
using System;
using System.Text;

using ProtoBuf;

namespace Garvevik.Types
{
    [ProtoBuf.ProtoContractAttribute()]
    [System.Serializable()]
    public class NetworkConfigData : System.IEquatable<NetworkConfigData> , Matrox.Utilities.IDeepCloneable
    {
        /// <summary>
        /// UseDhcp and Ipv4Metric keep their defaults of false and 0. Only the strings and the link
        /// mode are set here.
        /// </summary>
        public NetworkConfigData()
        {
            this.AdapterName = string.Empty;
            this.DnsName = string.Empty;
            this.MacAddress = string.Empty;
            this.Ipv4Address = string.Empty;
            this.Ipv4BroadcastAddress = string.Empty;
            this.Ipv4Gateway = string.Empty;
            this.Ipv4NetMask = string.Empty;
            this.Ipv6Address = string.Empty;
            this.Ipv6NetMask = string.Empty;
            this.Ipv6Gateway = string.Empty;
            this.NetworkLinkConfiguration = NetworkLinkConfiguration.Automatic;
        }

        /// <summary>
        /// Protobuf-net identifies each property by these tag numbers alone, so they must stay
        /// fixed for data already written to remain readable.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1)]
        public string AdapterName {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public string DnsName {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public string MacAddress {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public bool UseDhcp {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(5)]
        public string Ipv4Address {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(6)]
        public string Ipv4BroadcastAddress {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(7)]
        public string Ipv4Gateway {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(8)]
        public string Ipv4NetMask {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(9)]
        public int Ipv4Metric {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(10)]
        public string Ipv6Address {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(11)]
        public string Ipv6NetMask {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(12)]
        public string Ipv6Gateway {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(13)]
        public NetworkLinkConfiguration NetworkLinkConfiguration {
            get;
            set;
        }

		#region Public Methods

		/// <summary>
		/// Handles a null left operand before calling Equals. Two nulls are equal, and null against
		/// an instance is not.
		/// </summary>
		public static bool operator ==(NetworkConfigData left, NetworkConfigData right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(NetworkConfigData left, NetworkConfigData right)
        {
            return !(left == right);
        }

        public override bool Equals(Object obj)
        {
            return (Equals(obj as NetworkConfigData));
        }

        public bool Equals(NetworkConfigData other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // An exact type match is required, so a derived instance never equals a base one with
            // the same values.
            if (GetType() != other.GetType())
                return false;

            // Strings compare with ordinal, case-sensitive ==. An address written in upper case
            // and the same address in lower case count as different, and null differs from empty.
            // The chain stops at the first mismatch.
            return (AdapterName == other.AdapterName) &&
                   (DnsName == other.DnsName) &&
                   (MacAddress == other.MacAddress) &&
                   (UseDhcp == other.UseDhcp) &&
                   (Ipv4Address == other.Ipv4Address) &&
                   (Ipv4BroadcastAddress == other.Ipv4BroadcastAddress) &&
                   (Ipv4Gateway == other.Ipv4Gateway) &&
                   (Ipv4NetMask == other.Ipv4NetMask) &&
                   (Ipv4Metric == other.Ipv4Metric) &&
                   (Ipv6Address == other.Ipv6Address) &&
                   (Ipv6NetMask == other.Ipv6NetMask) &&
                   (Ipv6Gateway == other.Ipv6Gateway) &&
                   (NetworkLinkConfiguration == other.NetworkLinkConfiguration);
        }

        public override int GetHashCode()
        {
            // A null string is skipped rather than hashed, so it adds no multiply step. An empty
            // string still contributes its own hash code. Equal instances always hash alike
            // because Equals also treats null and empty as different.
            int hash = 17;

            if (AdapterName != null)
                hash = hash * 23 + AdapterName.GetHashCode();

            if (DnsName != null)
                hash = hash * 23 + DnsName.GetHashCode();

            if (MacAddress != null)
                hash = hash * 23 + MacAddress.GetHashCode();

            // Value-type properties cannot be null, so they are always folded in. A bool adds 1 or
            // 0.
            hash = hash * 23 + UseDhcp.GetHashCode();

            if (Ipv4Address != null)
                hash = hash * 23 + Ipv4Address.GetHashCode();

            if (Ipv4BroadcastAddress != null)
                hash = hash * 23 + Ipv4BroadcastAddress.GetHashCode();

            if (Ipv4Gateway != null)
                hash = hash * 23 + Ipv4Gateway.GetHashCode();

            if (Ipv4NetMask != null)
                hash = hash * 23 + Ipv4NetMask.GetHashCode();

            hash = hash * 23 + Ipv4Metric.GetHashCode();

            if (Ipv6Address != null)
                hash = hash * 23 + Ipv6Address.GetHashCode();

            if (Ipv6NetMask != null)
                hash = hash * 23 + Ipv6NetMask.GetHashCode();

            if (Ipv6Gateway != null)
                hash = hash * 23 + Ipv6Gateway.GetHashCode();

            // The link mode is folded in last, matching its position in Equals.
            hash = hash * 23 + NetworkLinkConfiguration.GetHashCode();

            return hash;
        }

        public override string ToString()
        {
            // Each property becomes a "Name: value" line. A null string prints as an empty value,
            // because AppendLine with null appends only the line break.
            StringBuilder builder = new StringBuilder();

            builder.Append("AdapterName: ").AppendLine(AdapterName != null ? AdapterName : null);
            builder.Append("DnsName: ").AppendLine(DnsName != null ? DnsName : null);
            builder.Append("MacAddress: ").AppendLine(MacAddress != null ? MacAddress : null);
            builder.Append("UseDhcp: ").AppendLine(UseDhcp.ToString());
            builder.Append("Ipv4Address: ").AppendLine(Ipv4Address != null ? Ipv4Address : null);
            builder.Append("Ipv4BroadcastAddress: ").AppendLine(Ipv4BroadcastAddress != null ? Ipv4BroadcastAddress : null);
            builder.Append("Ipv4Gateway: ").AppendLine(Ipv4Gateway != null ? Ipv4Gateway : null);
            builder.Append("Ipv4NetMask: ").AppendLine(Ipv4NetMask != null ? Ipv4NetMask : null);
            builder.Append("Ipv4Metric: ").AppendLine(Ipv4Metric.ToString());
            builder.Append("Ipv6Address: ").AppendLine(Ipv6Address != null ? Ipv6Address : null);
            builder.Append("Ipv6NetMask: ").AppendLine(Ipv6NetMask != null ? Ipv6NetMask : null);
            builder.Append("Ipv6Gateway: ").AppendLine(Ipv6Gateway != null ? Ipv6Gateway : null);
            // The link mode is printed under the label UseAutoNeg, so anything reading this text
            // must look for that label, not the property name.
            builder.Append("UseAutoNeg: ").AppendLine(NetworkLinkConfiguration.ToString());

            return builder.ToString();
        }

        #endregion // Public Methods

        #region Deep Cloning

        public virtual object DeepClone()
        {
            return DeepClone(new NetworkConfigData());
        }

        /// <summary>
        /// Copies all thirteen properties into obj and returns it, and a null obj yields null.
        /// Strings are immutable, so copying their references is enough for the clone to be
        /// independent of this instance.
        /// </summary>
        protected NetworkConfigData DeepClone(NetworkConfigData obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.AdapterName = AdapterName;
            obj.DnsName = DnsName;
            obj.MacAddress = MacAddress;
            obj.UseDhcp = UseDhcp;
            obj.Ipv4Address = Ipv4Address;
            obj.Ipv4BroadcastAddress = Ipv4BroadcastAddress;
            obj.Ipv4Gateway = Ipv4Gateway;
            obj.Ipv4NetMask = Ipv4NetMask;
            obj.Ipv4Metric = Ipv4Metric;
            obj.Ipv6Address = Ipv6Address;
            obj.Ipv6NetMask = Ipv6NetMask;
            obj.Ipv6Gateway = Ipv6Gateway;
            obj.NetworkLinkConfiguration = NetworkLinkConfiguration;
            
            return obj;
        }
        #endregion
    }
}
