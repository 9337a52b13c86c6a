using System;
using System.Runtime.Serialization;
using System.Text;

namespace QUALETRO.Types
{
    /// <summary>
    /// Enhanced base class with common streaming protocol settings
    /// </summary>
    [DataContract]
    public abstract class StreamingProtocolSettingsBase
        : IEquatable<StreamingProtocolSettingsBase>, IDeepCloneable
    {
        // NOTE: Don't forget to update:
        // StreamingProtocolSettingsBase.Equals()
        // and StreamingProtocolSettingsBase.GetHashCode()

        /// <summary>
        /// Default constructor initializes common properties to streaming protocol settings
        /// </summary>
        protected StreamingProtocolSettingsBase()
        {
            // Default unreserved base port
            BasePort = 15000;

            // Default number of ports to reserve
            BasePortRangeToReserve = 1;

            // Default is "Start"
            UserAction = UserAction.Start;

            // Default is the primary LAN
            NetworkInterface = NetworkInterfaceId.Lan1;

            // Default is empty string
            FriendlyName = string.Empty;

            // Default is empty string
            StreamSourceAddress = string.Empty;

            // Default is IPv4
            IsNetworkInterfaceIPv6 = false;
        }

        /// <summary>
        /// Retrieves the 'In' member's streaming protocol settings object
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        /// <remarks>Returns null if the module isn't of a known type</remarks>
        public static StreamingProtocolSettingsBase GetStreamBaseSettings(IModule module)
        {
            // Each cast yields null unless the module is exactly that Streamer closed over that
            // settings type, so at most one of these is non-null.
            var mpeg2Module = module as Streamer<MPEG2TSSettings>;
            var srtModule = module as Streamer<SRTSettings>;
            var rtmpModule = module as Streamer<RTMPSettings>;
            var rtpModule = module as Streamer<RTPSettings>;
            var rtspModule = module as Streamer<RTSPSettings>;
            var hlsModule = module as Streamer<HLSSettings>;

            if (mpeg2Module != null)
            {
                return mpeg2Module.Settings;
            }

            if (srtModule != null)
            {
                return srtModule.Settings;
            }

            if (rtmpModule != null)
            {
                return rtmpModule.Settings;
            }

            if (rtpModule != null)
            {
                return rtpModule.Settings;
            }

            if (rtspModule != null)
            {
                return rtspModule.Settings;
            }

            if (hlsModule != null)
            {
                return hlsModule.Settings;
            }

            // Any other module, or a null module, ends here; callers must handle null.
            return null;
        }

        /// <summary>
        /// Retrieves a stream URL adjusted to the unit (unitAddress).
        /// The derived classes must override this accordingly.
        /// </summary>
        /// <returns></returns>
        public abstract string GetStreamURL(string unitAddress);

        #region Override Equality and Related Functions

        /// <summary>
        /// Equality comparison
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(StreamingProtocolSettingsBase left, StreamingProtocolSettingsBase right)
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
        public static bool operator !=(StreamingProtocolSettingsBase left, StreamingProtocolSettingsBase right)
            => !(left == right);

        /// <summary>
        /// Overrides equal to by reflecting IEquatable<StreamingProtocolSettingsBase>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
            => Equals(obj as StreamingProtocolSettingsBase);

        /// <summary>
        /// IEquatable<StreamingProtocolSettingsBase> interface implementation
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(StreamingProtocolSettingsBase other)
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
                // Without this check an RTPSettings could equal an RTSPSettings whose base fields
                // match. Derived classes rely on it before comparing their own members.
                return false;
            }
            else
            {
                // Protocol and the IPv6 flag are compared here, so derived Equals methods that
                // call the base can branch on this.IsNetworkInterfaceIPv6 and know the other side
                // has the same value.
                return this.Protocol == other.Protocol
                && this.UserAction == other.UserAction
                && this.ActionButtonID == other.ActionButtonID
                && this.BasePort == other.BasePort
                && this.BasePortRangeToReserve == other.BasePortRangeToReserve
                && this.FriendlyName == other.FriendlyName
                && this.NetworkInterface == other.NetworkInterface
                && this.IsNetworkInterfaceIPv6 == other.IsNetworkInterfaceIPv6
                && this.StreamSourceAddress == other.StreamSourceAddress;
            }
        }

        /// <summary>
        /// Overrides GetHashCode()
        /// Pairs with the overloaded Equals operator for IEquatable<StreamingProtocolSettingsBase>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Fields are folded in the same order Equals compares them. Each step shifts the
            // running value left by two before adding the next field, so swapping two fields
            // changes the result. For example, 5 becomes 20, then the next field's hash is added.
            int hashCode = Protocol.GetHashCode();
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += UserAction.GetHashCode();
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += ActionButtonID.GetHashCode();
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += BasePort.GetHashCode();
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += BasePortRangeToReserve.GetHashCode();
            // A null FriendlyName adds zero instead of throwing.
            hashCode = (hashCode << 2 | hashCode >> 0x1e) + (FriendlyName?.GetHashCode() ?? default);
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += NetworkInterface.GetHashCode();
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            hashCode += IsNetworkInterfaceIPv6.GetHashCode();
            hashCode = hashCode << 2 | hashCode >> 0x1e;
            // A null StreamSourceAddress makes the lifted sum null, and the ?? then yields zero.
            hashCode = (hashCode + StreamSourceAddress?.GetHashCode()) ?? default;
            return hashCode;
        }

        #endregion Override Equality and Related Functions

        /// <summary>
        /// Formats the streaming protocol settings as a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The placeholders are out of order on purpose: {6} and {7} pick ActionButtonID and
            // BasePortRangeToReserve from the end of the argument list. Renumber them if arguments
            // are added or moved.
            return string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "Protocol = {0}, User action = {1}, Action button ID = {6}, Base port = {2}, reserving {7} port(s), Friendly name = {3}," +
                    " Network interface = {4}, IP address = {5}",
                Protocol,
                UserAction,
                BasePort,
                string.IsNullOrWhiteSpace(FriendlyName) ? "none" : FriendlyName,
                NetworkInterface,
                StreamSourceAddress,
                ActionButtonID,
                BasePortRangeToReserve);
        }

        #region Deserializable Members

        /// <summary>
        /// StreamingProtocol
        /// </summary>
        [DataMember]
        public StreamingProtocol Protocol { get; set; }

        /// <summary>
        /// UserAction enum
        /// </summary>
        [DataMember]
        public UserAction UserAction { get; set; }

        /// <summary>
        /// ActionButtonID
        /// </summary>
        /// <remarks>
        /// NOTE: Not all streaming protocols will require values for
        /// all of the following properties. It will depend on the Mode
        /// property setting.
        /// </remarks>
        [DataMember(IsRequired = false)]
        public ActionButtonID ActionButtonID { get; set; } = ActionButtonID.None;

        /// <summary>
        /// Base port number
        /// </summary>
        [DataMember]
        public int BasePort { get; set; }

        /// <summary>
        /// Base number of ports to reserve
        /// </summary>
        [DataMember(IsRequired = false)]
        public int BasePortRangeToReserve { get; protected set; }

        /// <summary>
        /// User friendly name
        /// </summary>
        [DataMember]
        public string FriendlyName { get; set; }

        /// <summary>
        /// NetworkInterface
        /// </summary>
        [DataMember]
        public NetworkInterfaceId NetworkInterface { get; set; }

        /// <summary>
        /// Ip address of this stream source, e.g. Encoder IP address
        /// </summary>
        [DataMember(IsRequired = false)]
        public string StreamSourceAddress { get; set; }

        /// <summary>
        /// True iff the network interface supports IPv6
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsNetworkInterfaceIPv6 { get; set; }

        #endregion Deserializable Members

        /// <summary>
        /// Deep clone entry point for all protocol settings derived classes
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected StreamingProtocolSettingsBase DeepClone(StreamingProtocolSettingsBase obj)
        {
            // Fills a target that the derived class has already created, so the clone keeps the
            // derived runtime type. All the members copied here are enums, ints, bools or strings,
            // so assignment is enough.
            if (obj is null)
            {
                return null;
            }

            obj.Protocol = this.Protocol;
            obj.UserAction = this.UserAction;
            obj.ActionButtonID = this.ActionButtonID;
            obj.BasePort = BasePort;
            // The setter is protected, so this copy has to happen inside the class hierarchy.
            // Derived constructors may already have set a different default on obj.
            obj.BasePortRangeToReserve = BasePortRangeToReserve;
            obj.FriendlyName = FriendlyName;
            obj.NetworkInterface = NetworkInterface;
            obj.IsNetworkInterfaceIPv6 = IsNetworkInterfaceIPv6;
            obj.StreamSourceAddress = StreamSourceAddress;

            return obj;
        }

        /// <summary>
        /// Deep cloning
        /// </summary>
        /// <returns></returns>
        public abstract object DeepClone();
    }
}
