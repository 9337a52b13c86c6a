/*
 * Holds the fields that every network receiver settings type shares, which are routing scheme,
 * friendly name, expected maximum bitrate and encoder address. It also maps the concrete subclass
 * to a StreamingProtocol. Subclasses extend equality, hashing, text form and copying by calling
 * these base members first and then adding their own fields. DeepClone is abstract, so each
 * subclass creates its own instance and passes it to the protected overload here. Equality
 * requires the same runtime type, so settings of two different protocols never compare equal, even
 * when their shared fields match.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;
using QUALETRO.Types.Utilities;

namespace QUALETRO.Types.Decoder
{
    /*******************************************************************************/
    /// <summary>
    /// Class NetReceiverSettingsBase.
    /// Implements the <see cref="System.IEquatable{T}" />
    /// </summary>
    /// <seealso cref="System.IEquatable{T}" />
	[DataContract]
    [Api(Description = "The base settings of a NetReceiver Pipeline module.")]
    public abstract class NetReceiverSettingsBase : IEquatable<NetReceiverSettingsBase>, IDeepCloneable
    {
        #region Public Properties
        /// <summary>
        /// A null scheme means none was chosen, and ToString shows it as "(automatic)". Nullable
        /// equality makes null equal only to null.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "RoutingScheme", Description = "The routing scheme of the stream. This scheme must be set accordingly with the used Protocol. The routing scheme can be omitted with an RTSP NetReceiver, and in this case, we try an automatic routing mode.")]
        public RoutingScheme? RoutingScheme { get; set; }

        [DataMember]
        [ApiMember(Name = "FriendlyName", Description = "The friendly name of the stream.")]
        public string FriendlyName { get; set; }

        /// <summary>
        /// Zero is printed as "(automatic)" by ToString, but Equals and GetHashCode treat it as an
        /// ordinary value.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "ExpectedMaxBitRate", Description = "The expected maximum bitrate of the stream. It can be ommited when unknown (set to zero 0). This is only used to reduce memory consumption.")]
        public uint ExpectedMaxBitRate { get; set; }

        [DataMember]
        [ApiMember(Name = "EncoderAddress", Description = "The encoder device address if known.")]
        public string EncoderAddress { get; set; }

        /// <summary>
        /// The protocol is taken from the runtime type and is not stored, so it cannot disagree
        /// with the settings class. Because the checks use "is", a subclass of one of these types
        /// maps to that type's protocol.
        /// </summary>
        public StreamingProtocol Protocol
        {
            get
            {
                // This starting value is always replaced: every branch either assigns a protocol
                // or throws.
                var MyProtocol = StreamingProtocol.RTSP;
                if (this is NetReceiverSettingsMP2TS)
                {
                    MyProtocol = StreamingProtocol.MPEG2TS;
                }
                else if (this is NetReceiverSettingsSRT)
                {
                    MyProtocol = StreamingProtocol.SRT;
                }
                else if (this is NetReceiverSettingsRTSP)
                {
                    MyProtocol = StreamingProtocol.RTSP;
                }
                else if (this is NetReceiverSettingsRTP)
                {
                    MyProtocol = StreamingProtocol.RTP;
                }
                else
                {
                    // Any other settings subclass throws here. The same exception then reaches
                    // every member built on Protocol, such as the Uri properties of subclasses
                    // that call Protocol.ToScheme().
                    throw new NotImplementedException($"Support for {GetType()} settings isn't implemented!");
                }

                return MyProtocol;
            }
        }
        #endregion

        #region Equality

        /*******************************************************************************/
        public static bool operator ==(NetReceiverSettingsBase left, NetReceiverSettingsBase right)
        {
            if(ReferenceEquals(left, right))
            {
                return true;
            }
            
            // The casts to object stop these null tests from calling this operator again.
            if(((object)left == null) || ((object)right == null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /*******************************************************************************/
        public static bool operator !=(NetReceiverSettingsBase left, NetReceiverSettingsBase right)
        {
            return !(left == right);
        }

        /*******************************************************************************/
        public override bool Equals(object obj)
        {
            return Equals(obj as NetReceiverSettingsBase);
        }

        /*******************************************************************************/
        public bool Equals(NetReceiverSettingsBase other)
        {
            // This goes through the == operator above, which handles null with reference checks
            // only.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // This check makes a comparison between two different protocol settings types return
            // false before any field is read.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // String fields are compared with string ==, so case and whitespace count.
            return (this.RoutingScheme == other.RoutingScheme &&
                this.FriendlyName == other.FriendlyName &&
                this.ExpectedMaxBitRate == other.ExpectedMaxBitRate &&
                this.EncoderAddress == other.EncoderAddress);
        }

        /*******************************************************************************/
        public override int GetHashCode()
        {
            // The hash uses exactly the four fields that Equals compares, which keeps equal
            // settings on equal hash values.
            HashCodeBuilder hashCodeG = new HashCodeBuilder();
            hashCodeG.Add(this.RoutingScheme);
            hashCodeG.Add(this.FriendlyName);
            hashCodeG.Add(this.ExpectedMaxBitRate);
            hashCodeG.Add(this.EncoderAddress);
            return hashCodeG;
        }
        #endregion

        #region Overrides
        /*******************************************************************************/
        public override string ToString()
        {
            // A missing scheme, missing name or zero bitrate each get placeholder text instead of
            // an empty value.
            var routing = RoutingScheme?.ToString() ?? "(automatic)";
            var name = FriendlyName ?? "(unknown)";
            string maxBitRateStr = ExpectedMaxBitRate > 0 ? ExpectedMaxBitRate.ToString() : "(automatic)";

            // base.ToString() here is object.ToString(), so the text starts with the full type
            // name, for example "QUALETRO.Types.Decoder.NetReceiverSettingsRTP, RoutingScheme =
            // (automatic), ...".
            return base.ToString() + ", RoutingScheme = " + routing
                + ", FriendlyName = " + name
                + ", ExpectedMaxBitRate = " + maxBitRateStr
                + ", EncoderAddress = "+EncoderAddress;
        }
        #endregion

        #region IDeepCloneable
        /*******************************************************************************/
        public abstract object DeepClone();

        /// <summary>
        /// Subclasses call this from their own protected DeepClone, which fills a new instance of
        /// the subclass. The shared fields are all strings or values, so plain assignment copies
        /// them.
        /// </summary>
        protected NetReceiverSettingsBase DeepClone(NetReceiverSettingsBase obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.RoutingScheme = this.RoutingScheme;
            obj.FriendlyName = this.FriendlyName;
            obj.ExpectedMaxBitRate = this.ExpectedMaxBitRate;
            obj.EncoderAddress = this.EncoderAddress;

            return obj;
        }
        #endregion
    }
}
