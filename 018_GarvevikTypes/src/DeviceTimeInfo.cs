using System;
using Matrox.Utilities;
using ProtoBuf;

namespace Garvevik.Types
{
    #region NetworkTimeProtocolData
    /// <summary>
    /// NTP setting class.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class NetworkTimeProtocolData : IEquatable<NetworkTimeProtocolData>, IDeepCloneable
    {
        #region Constructors
        /// <summary>
        /// Instanciate a new instance of NetworkTimeProtocolData class.
        /// </summary>
        public NetworkTimeProtocolData()
        {
            // The address starts empty. Equals still tells empty from null, while GetHashCode
            // leaves out both.
            ServerAddress = string.Empty;
        }
        #endregion Constructors

        /// <summary>
        /// Enable NTP or not
        /// </summary>
        [ProtoMember(1)]
        public bool Enable
        { get; set; }

        /// <summary>
        /// NTP server address
        /// </summary>
        [ProtoMember(2)]
        public string ServerAddress
        { get; set; }

        #region Operator Methods

        /// <summary>
        /// Compare two <see cref="NetworkTimeProtocolData"/> for equality.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(NetworkTimeProtocolData left, NetworkTimeProtocolData right)
        {
            // ReferenceEquals avoids re-entering this operator. Two nulls are equal.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Compare two <see cref="NetworkTimeProtocolData"/> for difference.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(NetworkTimeProtocolData left, NetworkTimeProtocolData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determine if the two objects are equals.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as NetworkTimeProtocolData);
        }

        #endregion Operator Methods

        #region IEquatable<NetworkTimeProtocolData> Members

        /// <summary>
        /// Determine if the two <see cref="NetworkTimeProtocolData"/> are equals.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(NetworkTimeProtocolData other)
        {
            if (ReferenceEquals(other, null))
            { return false; }
            if (ReferenceEquals(this, other))
            { return true; }
            // An exact type match keeps Equals symmetric between a base type and a subclass.
            if (this.GetType() != other.GetType())
            { return false; }

            // Both Enable and the address must match. The address match is ordinal and
            // case-sensitive, and null does not equal empty. A disabled entry differs from an
            // enabled one with the same server.
            return Enable == other.Enable
                   && ServerAddress == other.ServerAddress;
        }

        /// <summary>
        /// Return hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Null and empty addresses are both skipped, so they hash alike. This is allowed,
            // because objects that are equal still get equal hashes. Example: Enable true with no
            // address gives 17*23+1 = 392.
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + Enable.GetHashCode();
                if (!string.IsNullOrEmpty(ServerAddress))
                {
                    hash = hash * 23 + ServerAddress.GetHashCode();
                }
                return hash;
            }
        }

        #endregion IEquatable<NetworkTimeProtocolData> Members

        /// <summary>
        /// Returns a <see cref="string"/> that contain information about the <see cref="NetworkTimeProtocolData"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append("Enable: ").AppendLine(Enable.ToString());
            // A null address leaves nothing after the label but the line break.
            builder.Append("Server: ").AppendLine(ServerAddress != null ? ServerAddress : null);
            return builder.ToString();
        }

        #region IDeepCloneable Members
        /// <summary>
        /// Make sure all the nested objects are cloned instead of simply copied.
        /// </summary>
        /// <returns></returns>
        public virtual object DeepClone()
        {
            return this.DeepClone(new NetworkTimeProtocolData());
        }

        /// <summary>
        /// Make sure all nested objects are 'deep cloned' for a type.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected NetworkTimeProtocolData DeepClone(NetworkTimeProtocolData obj)
        {
            if (obj == null)
            { return null; }

            obj.Enable = Enable;
            // Strings are immutable, so copying the reference gives an independent copy.
            obj.ServerAddress = ServerAddress;

            return obj;
        }
        #endregion IDeepCloneable Members
    }
    #endregion NetworkTimeProtocolData

    #region NetworkStatus
    /// <summary>
    /// Encapsulate network status
    /// </summary>
    [ProtoContract]
    [Serializable]
    public class NetworkStatus : IEquatable<NetworkStatus>, IDeepCloneable
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public NetworkStatus()
        {
            // These are the defaults: no link, speed 0 and duplex Unknown. Unknown is set by name
            // rather than relying on the enum's zero value.
            this.LinkStatus = false;
            this.Speed = 0;
            this.Duplex = NetworkDuplex.Unknown;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="status"></param>
        /// <param name="speed"></param>
        /// <param name="duplex"></param>
        public NetworkStatus(bool status, int speed, NetworkDuplex duplex)
        {
            // The values are stored as given, with no range check on speed.
            this.LinkStatus = status;
            this.Speed = speed;
            this.Duplex = duplex;
        }

        #endregion Constructors

        #region Property

        /// <summary>
        /// The current link status.
        /// </summary>
        [ProtoMember(1)]
        public bool LinkStatus
        {
            get;
            set;
        }
        /// <summary>
        /// The Network speed.
        /// </summary>
        [ProtoMember(2)]
        public int Speed
        {
            get;
            set;
        }
        /// <summary>
        /// The Network duplex.
        /// </summary>
        [ProtoMember(3)]
        public NetworkDuplex Duplex
        {
            get;
            set;
        }

        #endregion Property

        #region Operator Methods
        /// <summary>
        /// Compare two <see cref="NetworkStatus"/> for equality.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(NetworkStatus left, NetworkStatus right)
        {
            // ReferenceEquals avoids re-entering this operator. Two nulls are equal.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        /// <summary>
        /// Compare two <see cref="NetworkStatus"/> for difference.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(NetworkStatus left, NetworkStatus right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determine if the two objects are equals.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as NetworkStatus);
        }

        #endregion Operator Methods

        #region IEquatable<NetworkStatus> Members

        /// <summary>
        /// Determine if the two <see cref="NetworkStatus"/> are equals.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(NetworkStatus other)
        {
            if (ReferenceEquals(other, null))
            { return false; }
            if (ReferenceEquals(this, other))
            { return true; }
            if (this.GetType() != other.GetType())
            { return false; }

            // All three fields must match exactly.
            return LinkStatus == other.LinkStatus
                    && Speed == other.Speed
                    && Duplex == other.Duplex;
        }

        /// <summary>
        /// Return hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // unchecked lets the combine wrap on overflow. Example: LinkStatus true and Speed 100
            // give 17*23+1 = 392, then 392*23+100 = 9116, then 9116*23 = 209668 plus the Duplex
            // hash.
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + LinkStatus.GetHashCode();
                hash = hash * 23 + Speed.GetHashCode();
                hash = hash * 23 + Duplex.GetHashCode();
                return hash;
            }
        }
        #endregion IEquatable<NetworkStatus> Members

        /// <summary>
        /// Returns a <see cref="string"/> that contain information about the <see cref="NetworkStatus"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            builder.Append("Link Status: ").AppendLine(LinkStatus.ToString());
            builder.Append("Speed: ").AppendLine(Speed.ToString());
            builder.Append("Duplex: ").AppendLine(Duplex.ToString());

            return builder.ToString();
        }

        #region IDeepCloneable Members
        /// <summary>
        /// Make sure all the nested objects are cloned instead of simply copied.
        /// </summary>
        /// <returns></returns>
        public virtual object DeepClone()
        {
            return this.DeepClone(new NetworkStatus());
        }

        /// <summary>
        /// Make sure all nested objects are 'deep cloned' for a type.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected NetworkStatus DeepClone(NetworkStatus obj)
        {
            if (obj == null)
            { return null; }

            // All three fields are value types, so a field copy is a full copy.
            obj.LinkStatus = LinkStatus;
            obj.Speed = Speed;
            obj.Duplex = Duplex;
            return obj;
        }
        #endregion IDeepCloneable Members
    }
    #endregion NetworkStatus
}
