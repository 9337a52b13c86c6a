/*
 * Defines serializable data contracts for a video device: how a decode stream is set up, the
 * device's identity and status, its settings, and a context object that bundles these with general
 * data and statistics. Each class compares by value. Its == operator routes to Equals, Equals
 * requires the exact same runtime type, and GetHashCode folds member hashes from a seed of 17 with
 * a multiplier of 23. Cloning runs in two steps: a public virtual DeepClone creates a fresh
 * instance and hands it to a protected overload that fills it. Subclasses run the base overload
 * first so shared fields are copied before their own. Base classes reserve protobuf tags 1 and 2
 * for subtypes, so their own members are numbered from 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Matrox.Utilities;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// Container that holds the data used to configure the video resource at the 
    /// decoder unit when the video resource is to be an elementary stream source. 
    /// </summary>
    [ProtoContract(),Serializable]
    public class DecodeStreamData : IEquatable<DecodeStreamData>, IEqualityComparer<DecodeStreamData>, IDeepCloneable
    {
        /// <summary>
        /// Initializes a new instances
        /// </summary>
        public DecodeStreamData()
        {
            // Starts the two Bounds members and the address as non-null values, so a fresh
            // instance takes the non-null branches of ToString, GetHashCode and DeepClone. The
            // numeric and boolean members keep their defaults of zero and false.
            Viewport = new Bounds();
            StreamAddress = String.Empty;
            DisplayWindow = new Bounds();
        }
        
        /// <summary>
        /// Gets or Sets whether the viewport is enabled or not.
        /// </summary>
        /// <value>
        ///  TRUE if the viewport is enabled.  
        /// </value>
        [ProtoMember(1)]
        public bool EnableViewport { get; set; }
        
        /// <summary>
        /// Gets or sets a <see cref="Bounds"/> object
        /// that describes the rectangular viewport of which the 
        /// boundaries can be set in video resource coordinate
        /// space.
        /// </summary>
        /// <value>
        ///  A <see cref="Bounds"/> object.
        /// </value>
        /// <returns>
        /// Returns the current viewport setting.
        /// </returns>
        [ProtoMember(2)]
        public Bounds Viewport { get; set; }
        
        /// <summary>
        /// Gets or sets a <see cref="StreamingProtocol"/>
        /// enumeration that is used to specify what type of streaming
        /// protocol should be used when receiving a network
        /// stream to be decoded.
        /// </summary>
        /// <value>
        ///  A <see cref="StreamingProtocol"/> object.
        /// </value>
        /// <returns>
        /// Returns the current Streaming protocol setting.
        /// </returns>
        [ProtoMember(3)]
        public StreamingProtocol StreamingProtocol {get; set;}
        
        /// <summary>
        /// Gets or sets a string that identifies where
        /// the network stream originates from. The string
        /// can either be an URL or a local or global
        /// IP address. This property is only used on a
        /// decoder unit. 
        /// </summary>
        /// <value>
        ///  A string identifying the stream source.
        /// </value>
        /// <returns>
        /// Returns the current Stream Address setting.
        /// </returns>
        [ProtoMember(4)]
        public string StreamAddress { get; set; }
        
        /// <summary>
        /// Gets or sets whether Display Window is enabled.
        /// </summary>
        /// <value>
        ///  TRUE if the Display Window is to be enabled.  
        /// </value>
        [ProtoMember(5)]
        public bool UseDisplayWindow { get; set; }
        
        /// <summary>
        /// Gets or sets the position and size of the output placement 
        /// for the decoded video presented inside the output resource. 
        /// </summary>
        /// <value>
        ///  A <see cref="Bounds"/> object.
        /// </value>
        /// <returns>
        /// Returns the current Display Window setting.
        /// </returns>
        [ProtoMember(6)]
        public Bounds DisplayWindow { get; set; }
        
        /// <summary>
        /// Gets or sets whether audio is enabled so that both video and audio
        /// components of the elementary stream are decoded.
        /// </summary>
        /// <value>
        ///  TRUE if audio is to be enabled.  
        /// </value>
        /// <returns>
        /// Returns the current Audio setting.
        /// </returns>
        [ProtoMember(7)]
        public bool AudioOn { get; set; }
        
        /// <summary>
        /// Gets or sets the elementary stream latency of 
        /// the decode session in milliseconds.
        /// </summary>
        /// <value>
        ///  An integer value for the latency.  
        /// </value>
        /// <returns>
        /// Returns the current Latency setting.
        /// </returns>
        [ProtoMember(8)]
        public int Latency { get; set; }
        
        /// <summary>
        /// Gets or sets the maximum lateness of 
        /// the decode session in milliseconds.
        /// </summary>
        /// <value>
        ///  An integer value for the max lateness.  
        /// </value>
        /// <returns>
        /// Returns the current MaxLateness setting.
        /// </returns>
        [ProtoMember(9)]
        public int MaxLateness { get; set; }
        
        /// <summary>
        /// Gets or sets the render delay of the decoded
        /// video resource in milliseconds (0 = default).
        /// </summary>
        /// <value>
        ///  An integer value for the render delay.  
        /// </value>
        /// <returns>
        /// Returns the current Render Delay setting.
        /// </returns>
        [ProtoMember(10)]
        public int RenderDelay { get; set; }

        /// <summary>
        /// Gets or sets the Z-order of the decoded video presented inside 
        /// the Display Window.
        /// </summary>
        /// <value>
        ///  An integer value for the layer.  
        /// </value>
        /// <returns>
        /// Returns the current ZOrder setting.
        /// </returns>
        [ProtoMember(11)]
        public int ZOrder { get; set; }
        
        #region IEquatable implementation and associated methods.

        /// <summary>
        /// A null left operand is equal only to a null right operand. Otherwise the typed Equals
        /// decides, and it returns false for a null right operand. For example, null == null is
        /// true and x == null is false.
        /// </summary>
        public static bool operator ==(DecodeStreamData left, DecodeStreamData right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        /// <summary>
        /// Defined as the negation of == so the two operators can never disagree.
        /// </summary>
        public static bool operator !=(DecodeStreamData left, DecodeStreamData right)
        {
            return !(left == right);
        }

        /// <summary>
        /// The as-cast gives null for any argument that is not a DecodeStreamData, so such
        /// arguments reach the null check in the typed Equals and compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as DecodeStreamData);
        }

        public bool Equals(DecodeStreamData other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Requiring the exact runtime type keeps equality symmetric: a derived instance never
            // equals a base instance, even when every property shown here matches.
            if (GetType() != other.GetType())
                return false;
            
            // Compares all eleven properties. The two Bounds members use whatever == operator
            // Bounds defines, and StreamAddress uses ordinal string equality. Any property added
            // here must also be folded into GetHashCode, or equal objects could hash differently.
            return ((Latency == other.Latency) &&
                    (MaxLateness == other.MaxLateness) &&
                    (RenderDelay == other.RenderDelay) &&

                    (EnableViewport == other.EnableViewport) &&
                    (Viewport == other.Viewport) &&
                    (StreamingProtocol == other.StreamingProtocol) &&
                    (StreamAddress == other.StreamAddress) &&
                    (UseDisplayWindow == other.UseDisplayWindow) &&
                    (DisplayWindow == other.DisplayWindow) &&
                    (ZOrder == other.ZOrder) &&
                    (AudioOn == other.AudioOn));
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running value by 23 and adds the next member's hash; in the
            // default unchecked context an overflow wraps around. Because an int hashes to its own
            // value, Latency 5 gives 17*23+5 = 396 after the first step, and MaxLateness is then
            // added to 396*23.
            int hash = 17;

            hash = hash * 23 + Latency.GetHashCode();            
            hash = hash * 23 + MaxLateness.GetHashCode();            
            hash = hash * 23 + RenderDelay.GetHashCode();      
      
            hash = hash * 23 + EnableViewport.GetHashCode();
            hash = hash * 23 + StreamingProtocol.GetHashCode();
            hash = hash * 23 + UseDisplayWindow.GetHashCode();
            hash = hash * 23 + ZOrder.GetHashCode();
            hash = hash * 23 + AudioOn.GetHashCode();

            // Reference members are folded in only when non-null, so a null member simply skips a
            // step. Objects that Equals accepts share the same nulls, so their hashes still agree.
            if (StreamAddress != null)
                hash = hash * 23 + StreamAddress.GetHashCode();
            if (Viewport != null)
                hash = hash * 23 + Viewport.GetHashCode();
            if (DisplayWindow != null)
                hash = hash * 23 + DisplayWindow.GetHashCode();

            return hash;
        }

        /// <summary>
        /// The comparer form calls through the first argument, so that argument must be non-null. A
        /// null second argument yields false.
        /// </summary>
        public bool Equals(DecodeStreamData decoderStreamData1, DecodeStreamData decoderStreamData2)
        {
            return decoderStreamData1.Equals(decoderStreamData2);
        }

        /// <summary>
        /// Delegates to the instance hash, so the argument must be non-null.
        /// </summary>
        public int GetHashCode(DecodeStreamData decoderStreamData)
        {
            return decoderStreamData.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Builds a multi-line text dump. A missing address or Bounds member is printed as the word
        /// null.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            //Initialize for null case.
            var init = "null";

            sb.Append("Stream address: ").AppendLine(StreamAddress ?? init);
            sb.Append("Latency: ").AppendLine(Latency.ToString());
            sb.Append("MaxLateness: ").AppendLine(MaxLateness.ToString());
            sb.Append("RenderDelay: ").AppendLine(RenderDelay.ToString());
            sb.AppendLine("Viewport:");
            // The Viewport text is added with Append rather than AppendLine, so whether a line
            // break follows depends on what Bounds.ToString returns.
            sb.Append((Viewport != null ? Viewport.ToString() : init));
            sb.Append("StreamingProtocol: ").AppendLine(StreamingProtocol.ToString());
            sb.Append("UseDisplayWindow: ").AppendLine(UseDisplayWindow.ToString());
            sb.AppendLine("DisplayWindow:");
            sb.Append((DisplayWindow != null ? DisplayWindow.ToString() : init));
            sb.Append("Zorder: ").AppendLine(ZOrder.ToString());
            sb.Append("AudioOn: ").AppendLine(AudioOn.ToString());

            return sb.ToString();
        }

        /// <summary>
        /// A subclass overrides this to create its own type, then fills it through its own
        /// protected overload.
        /// </summary>
        public virtual object DeepClone()
        {
            return DeepClone(new DecodeStreamData());
        }

        /// <summary>
        /// Fills the given target and returns it, or returns null for a null target. Each Bounds
        /// member gets its own DeepClone; the as-cast yields null if that clone is not a Bounds.
        /// The address string is shared because strings are immutable.
        /// </summary>
        protected DecodeStreamData DeepClone(DecodeStreamData obj)
        {
            if (obj == null)
                return null;

            obj.Latency = Latency;
            obj.MaxLateness = MaxLateness;
            obj.RenderDelay = RenderDelay;

            obj.EnableViewport = EnableViewport;
            obj.Viewport = Viewport != null ? (Viewport.DeepClone() as Bounds) : null;
            obj.StreamingProtocol = StreamingProtocol;
            obj.StreamAddress = StreamAddress;
            obj.UseDisplayWindow = UseDisplayWindow;
            obj.DisplayWindow = DisplayWindow != null ? (DisplayWindow.DeepClone() as Bounds) : null;
            obj.ZOrder = ZOrder;
            obj.AudioOn = AudioOn;

            return obj;
        }
    }

    /// <summary>
    /// Class that inherits from <see cref="IEquatable{ContextData}"/> and has been decorated with
    /// the <see cref="ProtoContractAttribute"/> and <see cref="SerializableAttribute"/>
    /// attributes.
    /// </summary>
    [ProtoContract(), Serializable]
    public class ContextData : IEquatable<ContextData>,IDeepCloneable
    {
        /// <summary>
        /// Only General is created here. Info, Settings and Statistics start as null, which is why
        /// Equals, GetHashCode and DeepClone all check for null before using them.
        /// </summary>
        public ContextData()
        {
            General = new GeneralData();
        }
        
        /// <summary>
        /// May hold a DecoderInfoData, which protobuf serializes through the subtype tags declared
        /// on DeviceInfoData.
        /// </summary>
        [ProtoMember(1)]
        public DeviceInfoData Info { get; set; }
        
        [ProtoMember(2)]
        public DeviceSettingsData Settings { get; set; }
        
        [ProtoMember(3)]
        public GeneralData General { get; set; }
        
        [ProtoMember(4)]
        public DeviceStatistics[] Statistics { get; set; }

        #region IEquatable implementation and associated methods.

        public static bool operator ==(ContextData left, ContextData right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(ContextData left, ContextData right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ContextData);
        }

        /// <summary>
        /// Applies the same null, reference and exact-type checks as the other classes before
        /// comparing members.
        /// </summary>
        public bool Equals(ContextData other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // For the info and settings members, == goes through each type's operator. That
            // operator calls the virtual Equals(object), so a DecoderInfoData stored in Info is
            // compared by DecoderInfoData's own rules.
            bool isEqual = (Info == other.Info &&
                            Settings == other.Settings &&
                            General == other.General);

            if (isEqual)
            {
                // Two null arrays are equal, and exactly one null array makes the objects unequal.
                // Otherwise elements are compared pairwise in order with their default equality,
                // so [a, b] and [b, a] are unequal.
                if (Statistics == null)
                    isEqual = other.Statistics == null;

                else if (other.Statistics == null)
                    return false;

                else 
                    isEqual = Statistics.SequenceEqual(other.Statistics);                
            }
                        
            return isEqual;
        }

        /// <summary>
        /// Combines members in a fixed order, then folds Statistics in array order to match the
        /// ordered comparison in Equals. Null elements are skipped.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;

            if (Info != null)
                hash = hash * 23 + Info.GetHashCode();
            
            if (Settings != null)
                hash = hash * 23 + Settings.GetHashCode();
            
            if (General != null)
                hash = hash * 23 + General.GetHashCode();
            
            if (Statistics != null)
            {
                foreach (var s in Statistics)
                {
                    if (s != null)
                        hash = hash * 23 + s.GetHashCode();
                }
            }

            return hash;
        }

        public virtual object DeepClone()
        {
            return DeepClone(new ContextData());
        }

        /// <summary>
        /// Clones each member through its own DeepClone. The statistics array becomes a new array
        /// of the same length, with each non-null element cloned and each null slot left null, so
        /// positions are preserved.
        /// </summary>
        protected ContextData DeepClone(ContextData obj)
        {
            if (obj == null)
                return null;

            obj.General = General != null ? (General.DeepClone() as GeneralData) : null;
            obj.Info = Info != null ? (Info.DeepClone() as DeviceInfoData) : null;
            obj.Settings = Settings != null ? (Settings.DeepClone() as DeviceSettingsData) : null;

            if (Statistics != null)
            {
                obj.Statistics = new DeviceStatistics[Statistics.Length];

                for (var i = 0; i < Statistics.Length; ++i)
                {
                    var stat = Statistics[i];
                    obj.Statistics[i] = stat != null ? (stat.DeepClone() as DeviceStatistics) : null;
                }
            }
            else
                obj.Statistics = null;
            return obj;
        }

        #endregion
    }

    /// <summary>
    /// Protobuf tags 1 and 2 identify the subtypes on the wire. protobuf-net requires these tags to
    /// differ from the base type's member tags, so this class's members are numbered from 3.
    /// </summary>
    [ProtoContract(),Serializable]
    [ProtoInclude(1,typeof(DecoderInfoData))]
    [ProtoInclude(2,typeof(EncoderInfoData))]
    public class DeviceInfoData : IEquatable<DeviceInfoData>, IDeepCloneable
    {
        /// <summary>
        /// Chains to the protected constructor with empty revision and serial strings.
        /// </summary>
        public DeviceInfoData():this(String.Empty,String.Empty)
        {
        }

        /// <summary>
        /// Starts with DeviceType.Unknown, an empty EDID array and an empty port dictionary.
        /// Subclass constructors run after this one and can overwrite DeviceType.
        /// </summary>
        protected DeviceInfoData(string firmwareRevision, string serialNumber)
        {
            DeviceType = DeviceType.Unknown;
            FirmwareRevision = firmwareRevision;
            SerialNumber = serialNumber;
            HdmiOutEdid = new byte[0];
            NetworkStatusByPort = new Dictionary<NetworkPort, NetworkStatus>();
        }
        
        [ProtoMember(3)]
        public DeviceType DeviceType { get; set; }
        
        [ProtoMember(4)]
        public string FirmwareRevision { get; set; }
        
        [ProtoMember(5)]
        public string SerialNumber { get; set; }
        
        [ProtoMember(6)]
        public byte[] HdmiOutEdid { get; set; }

        /// <summary>
        /// The setter is private, so the dictionary made by the constructor is changed in place.
        /// Equals, GetHashCode, ToString and DeepClone all read it without a null check.
        /// </summary>
        [ProtoMember(7)]
        public Dictionary<NetworkPort, NetworkStatus> NetworkStatusByPort { get; private set; }

        [ProtoMember(8)]
        public bool ForceRebootSupported { get; set; }

        #region IEquatable implementation and associated methods.

        /// <summary>
        /// Casting right to object selects the virtual Equals(object). When left is a subclass
        /// instance, that call reaches the subclass's override, so subclass fields are compared
        /// too.
        /// </summary>
        public static bool operator ==(DeviceInfoData left, DeviceInfoData right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals((object)right);
        }

        public static bool operator !=(DeviceInfoData left, DeviceInfoData right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceInfoData);
        }

        public bool Equals(DeviceInfoData other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // Each later check runs only while isEqual is still true, so the first mismatch
            // decides the result.
            bool isEqual = DeviceType == other.DeviceType;
            
            if (isEqual)
            {
                // Null and empty revisions count as equal, so null matches "" while "A" does not
                // match "". GetHashCode skips both cases in the same way.
                if (String.IsNullOrEmpty(FirmwareRevision))
                    isEqual = String.IsNullOrEmpty(other.FirmwareRevision);
                else
                    isEqual = FirmwareRevision == other.FirmwareRevision;
            }

            if (isEqual)
            {
                if (String.IsNullOrEmpty(SerialNumber))
                    isEqual = String.IsNullOrEmpty(other.SerialNumber);
                else
                    isEqual = SerialNumber == other.SerialNumber;
            }

            if (isEqual)
                isEqual = ForceRebootSupported == other.ForceRebootSupported;

            if (isEqual)
            {
                // Two null arrays match and one null array fails; otherwise the arrays are
                // compared byte by byte. An empty array and a null array are therefore unequal.
                if (!ReferenceEquals(HdmiOutEdid, null))
                {
                    if (!ReferenceEquals(other.HdmiOutEdid, null))
                        isEqual = HdmiOutEdid.SequenceEqual(other.HdmiOutEdid);

                    else
                        isEqual = false;
                }
                else if(!ReferenceEquals(other.HdmiOutEdid, null))
                    isEqual = false;
            }

            // Equal counts, together with every key of this dictionary being found in the other,
            // prove that the key sets are identical, because dictionary keys are unique. For
            // example, {A, B} against {A, C} passes the count check and then fails on B.
            if (isEqual)
                isEqual = NetworkStatusByPort.Count == other.NetworkStatusByPort.Count;

            if (isEqual)
            {
                //Both objects should have the same NetworkPorts and the same NetworkStatus in each port, stored in 2 dicts.                
                NetworkStatus port;
                foreach (var kvp in NetworkStatusByPort)
                {
                    if (other.NetworkStatusByPort.TryGetValue(kvp.Key, out port))
                    {
                        // Values found under the same port are compared with the != operator of
                        // NetworkStatus.
                        if (kvp.Value != port)
                        {
                            isEqual = false;
                            break;
                        }
                    }
                    else
                    {
                        isEqual = false;
                        break;
                    }
                }
            }            

            return isEqual;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            
            //For speed of not iterating through the whole byte array.
            //Increases chances of a collision, but speed is the goal.
            hash = hash * 23 + DeviceType.GetHashCode();

            // Null and empty revisions both add nothing, consistent with Equals treating them
            // alike.
            if (!String.IsNullOrEmpty(FirmwareRevision))
                hash = hash * 23 + FirmwareRevision.GetHashCode();

            if (!String.IsNullOrEmpty(SerialNumber))
                hash = hash * 23 + SerialNumber.GetHashCode();

            // Only arrays of at least 16 bytes contribute: the four bytes starting at offset 12
            // are read as one int in the machine's byte order. A 10-byte array adds nothing. Equal
            // arrays always give the same value, while arrays that differ only in other bytes hash
            // the same.
            if (HdmiOutEdid != null && HdmiOutEdid.Length >= 16)
            {
                //Bytes 12 to 15 are product code and serial number, both being unique per EDID.
                int val = BitConverter.ToInt32(HdmiOutEdid, 12);                
                hash = hash * 23 + val;
            }

            // Each port key is folded in, followed by its value when that value is non-null, in
            // the dictionary's enumeration order.
            foreach (var kv in NetworkStatusByPort)
            {
                hash = hash * 23 + kv.Key.GetHashCode();
                
                if (kv.Value != null)
                    hash = hash * 23 + kv.Value.GetHashCode();
            }

            // Folded in last, after all the dictionary entries.
            hash = hash * 23 + ForceRebootSupported.GetHashCode();

            return hash;
        }
        #endregion

        /// <summary>
        /// The EDID line is left open, so the network entries follow on the same line and the
        /// single AppendLine after them ends it.
        /// </summary>
        public override string ToString()
        {         
            var sb = new StringBuilder();            
            
            sb.Append("DeviceType: ").AppendLine(DeviceType.ToString());
            sb.Append("FirmwareRevision: ").AppendLine(FirmwareRevision);
            sb.Append("SerialNumber: ").AppendLine(SerialNumber);          
            sb.Append("HdmiOutEdid: ");
            
            if (HdmiOutEdid != null)
            {
                foreach (var v in HdmiOutEdid)
                {
                    // Writes each byte as two uppercase hex digits followed by a space, so the
                    // value 10 appears as "0A ".
                    sb.Append(v.ToString("X2")).Append(" ");
                }
            }            
            sb.Append("NetworkStatus: ");
            foreach (var kvp in NetworkStatusByPort)
            {
                sb.Append(kvp.Key).Append(": ");
                // A null status prints as "null " so neighbouring entries stay separated.
                sb.Append(kvp.Value != null ? kvp.Value.ToString() : "null ");
            }
            sb.AppendLine();
            sb.Append("ForceRebootSupported: ").AppendLine(ForceRebootSupported.ToString());
            return sb.ToString();
        }

        public virtual object DeepClone()
        {
            return DeepClone(new DeviceInfoData());
        }

        /// <summary>
        /// Copies scalars and strings directly and clones the reference members, so the target
        /// shares no mutable state with the source.
        /// </summary>
        protected DeviceInfoData DeepClone(DeviceInfoData obj)
        {
            if (obj == null)
                return null;

            obj.DeviceType = DeviceType;
            obj.FirmwareRevision = FirmwareRevision;
            obj.SerialNumber = SerialNumber;
            

            // The EDID bytes are copied into a new array, so changing one object's array never
            // affects the other.
            if (HdmiOutEdid != null)
            {
                obj.HdmiOutEdid = new byte[HdmiOutEdid.Length];
                Array.Copy(HdmiOutEdid, obj.HdmiOutEdid, HdmiOutEdid.Length);
            }
            else
                obj.HdmiOutEdid = null;
            
            // Clearing first leaves the target holding only this object's ports. Without it, Add
            // would throw on any key the target already held.
            obj.NetworkStatusByPort.Clear();           
            foreach (var kvp in NetworkStatusByPort)
            {
                obj.NetworkStatusByPort.Add(kvp.Key, kvp.Value != null ? (kvp.Value.DeepClone() as NetworkStatus) : null);
            }

            obj.ForceRebootSupported = ForceRebootSupported;
                        
            return obj;
        }
    }

    [ProtoContract(),Serializable]
    public class DecoderInfoData : DeviceInfoData, IEquatable<DecoderInfoData>
    {
        /// <summary>
        /// The base parameterless constructor runs first and sets DeviceType.Unknown, which is then
        /// replaced with Decoder. The stream dictionary and fail-safe info start non-null.
        /// </summary>
        public DecoderInfoData()
        {
            DeviceType = DeviceType.Decoder;
            InfoByStreamId = new Dictionary<DecodeStreamId, DecodeStreamInfoPair>();
            FailsafeInfo = new DecoderFailsafeInfo();
        }
        
        [ProtoMember(1)]
        public DecoderState State { get; set; }
        
        /// <summary>
        /// Serialized with protobuf tag 1 of the subtype's own message. That numbering is separate
        /// from the base class's, so it does not clash with the base tags.
        /// </summary>
        [ProtoMember(2)]
        public Dictionary<DecodeStreamId, DecodeStreamInfoPair> InfoByStreamId { get; private set; }
        
        [ProtoMember(3)]
        public DecoderFailsafeInfo FailsafeInfo { get; set; }
        
        #region IEquatable implementation and associated methods.

        public static bool operator ==(DecoderInfoData left, DecoderInfoData right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);
            return left.Equals(right);
        }

        public static bool operator !=(DecoderInfoData left, DecoderInfoData right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DecoderInfoData);
        }

        /// <summary>
        /// Because the runtime types already match, the base comparison below passes its own type
        /// check and goes on to compare the shared fields.
        /// </summary>
        public bool Equals(DecoderInfoData other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // The base call runs DeviceInfoData.Equals(DeviceInfoData) directly, without virtual
            // dispatch. It checks the device type, strings, EDID, reboot flag and port statuses.
            bool isEqual = base.Equals((DeviceInfoData)other);

            if (isEqual)
            {
                // Two null dictionaries match and one null dictionary fails. Otherwise the entries
                // are paired in enumeration order and compared with KeyValuePair's default
                // equality.
                if (InfoByStreamId == null)
                    isEqual = other.InfoByStreamId == null;

                else if (other.InfoByStreamId == null)
                    return false;

                else
                    isEqual = InfoByStreamId.SequenceEqual(other.InfoByStreamId);
            }

            // State and FailsafeInfo are checked only after the shared fields and the stream
            // entries match. FailsafeInfo uses its type's == operator.
            return (isEqual &&
                    State == other.State &&
                    FailsafeInfo == other.FailsafeInfo);
        }

        public override int GetHashCode()
        {
            // Starting from the base hash means the shared fields contribute as well, so equal
            // decoders hash the same.
            int hash = base.GetHashCode();

            hash = hash * 23 + State.GetHashCode();
            if (FailsafeInfo != null)
                hash = hash * 23 + FailsafeInfo.GetHashCode();

            if (InfoByStreamId != null)
            {
                // Each stream key is folded in, followed by its value when that value is non-null,
                // in enumeration order.
                foreach (var kv in InfoByStreamId)
                {
                    hash = hash * 23 + kv.Key.GetHashCode();

                    if (kv.Value != null)
                        hash = hash * 23 + kv.Value.GetHashCode();
                }
            }

            return hash;
        }

        #endregion

        /// <summary>
        /// The base dump comes first, followed by the global state, one pair of lines per stream
        /// and the fail-safe text.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(base.ToString());         
            sb.Append("Global state: ").AppendLine(State.ToString());

            if (InfoByStreamId != null)
            {
                foreach (var kvp in InfoByStreamId)
                {
                    sb.Append("StreamId: ").AppendLine(kvp.Key.ToString());
                    sb.Append("Stream info: ").AppendLine(kvp.Value != null ? kvp.Value.ToString() : "null");
                }
            }
            sb.Append("Fail-safe: ").Append(FailsafeInfo != null ? FailsafeInfo.ToString() : "null");
            return sb.ToString();
        }
        
        /// <summary>
        /// Overload resolution picks DeepClone(DecoderInfoData) for the new instance, so both base
        /// and derived fields are copied.
        /// </summary>
        public override object DeepClone()
        {
            return DeepClone(new DecoderInfoData());
        }

        protected DecoderInfoData DeepClone(DecoderInfoData obj)
        {
            if (obj == null)
                return null;

            // The base overload fills the shared fields, including the cleared and refilled port
            // dictionary, before the decoder fields are set.
            base.DeepClone(obj);

            obj.State = State;
            obj.FailsafeInfo = FailsafeInfo != null ? (FailsafeInfo.DeepClone() as DecoderFailsafeInfo) : null;
           
            if (InfoByStreamId != null)
            {
                // A new dictionary replaces the one the constructor made, and each non-null value
                // is cloned. A null source dictionary leaves the target null.
                obj.InfoByStreamId = new Dictionary<DecodeStreamId, DecodeStreamInfoPair>();

                foreach (var pair in InfoByStreamId)
                {
                    obj.InfoByStreamId.Add(pair.Key, pair.Value != null ? (pair.Value.DeepClone() as DecodeStreamInfoPair) : null);
                }
            }
            else
                obj.InfoByStreamId = null;

            return obj;
        }
    }

    /// <summary>
    /// A base class that implements the <see cref="IEquatable{T}"/> and the
    /// <see cref="IDeepCloneable"/> interfaces and has been decorated with
    /// <see cref="SerializableAttribute"/> and <see cref="ProtoContractAttribute"/>
    /// attributes.
    /// </summary>
    [ProtoContract,Serializable]
    [ProtoInclude(1, typeof(DecoderSettingsData))]
    [ProtoInclude(2, typeof(EncoderSettingsData))]
    public class DeviceSettingsData : IEquatable<DeviceSettingsData>, IDeepCloneable
    {
        /// <summary>
        /// Every reference member starts non-null, so a fresh instance compares, hashes and clones
        /// without hitting the null branches. TimeZone keeps its type's default.
        /// </summary>
        public DeviceSettingsData()
        {
            FriendlyName = String.Empty;
            HdmiAudioOut = new AudioOutData();
            AnalogAudioOut = new AudioOutData();
            HdmiDisplay = new VideoOutData();
            AllNetworkData = new Dictionary<string, NetworkConfigData>();
            NetworkTimeProtocolServer = new NetworkTimeProtocolData();
            RS232Settings = new RS232Data();
        }

        [ProtoMember(3)]
        public string FriendlyName { get; set; }
        
        [ProtoMember(4)]
        public AudioOutData HdmiAudioOut { get; set; }
        
        [ProtoMember(5)]
        public AudioOutData AnalogAudioOut { get; set; }
        
        [ProtoMember(6)]
        public VideoOutData HdmiDisplay { get; set; }
        
        /// <summary>
        /// The setter is private, so only code inside this class, such as DeepClone, can replace
        /// the dictionary.
        /// </summary>
        [ProtoMember(7)]
        public Dictionary<string, NetworkConfigData> AllNetworkData { get; private set; }
        
        [ProtoMember(8)]
        public NetworkTimeProtocolData NetworkTimeProtocolServer { get; set; }
        

        [ProtoMember(9)]
        public DeviceTimeZone TimeZone { get; set; }
        
        [ProtoMember(10)]
        public RS232Data RS232Settings { get; set; }
        

        #region IEquatable implementation and associated methods.

        public static bool operator ==(DeviceSettingsData left, DeviceSettingsData right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);
            
            // The object cast sends the call through the virtual Equals(object), so subclass
            // settings are compared by their own overrides.
            return left.Equals((object)right);
        }

        public static bool operator !=(DeviceSettingsData left, DeviceSettingsData right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceSettingsData);
        }

        public bool Equals(DeviceSettingsData other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            // FriendlyName uses ordinal string equality, so null and "" differ here, unlike the
            // revision and serial strings of DeviceInfoData. The other members use their own
            // types' == operators.
            bool isEqual =  (FriendlyName == other.FriendlyName &&
                            HdmiAudioOut == other.HdmiAudioOut &&
                            AnalogAudioOut == other.AnalogAudioOut &&
                            HdmiDisplay == other.HdmiDisplay &&
                            NetworkTimeProtocolServer == other.NetworkTimeProtocolServer &&
                            TimeZone == other.TimeZone &&
                            RS232Settings == other.RS232Settings);
            
            if (isEqual)
            {
                // Two null dictionaries match and exactly one null dictionary is unequal, before
                // any count or key check.
                if (AllNetworkData == null)
                    isEqual = other.AllNetworkData == null;

                else if (other.AllNetworkData == null)
                    return false;

                else
                {
                    //Both objects should have the same Settings and the same values in each string, stored in 2 dicts.                
                    NetworkConfigData value;
                    // As with the ports, both sides must hold the same number of entries, and this
                    // side's keys are then checked against the other.
                    if (AllNetworkData.Count != other.AllNetworkData.Count)
                        return false;
                    foreach (var kvp in AllNetworkData)
                    {
                        // Looks up each of this side's keys in the other dictionary. For example,
                        // {"a", "b"} against {"a", "c"} fails on "b".
                        if (other.AllNetworkData.TryGetValue(kvp.Key, out value))
                        {
                            // Values found under the same key are compared with the != operator of
                            // NetworkConfigData.
                            if (kvp.Value != value)
                            {
                                isEqual = false;
                                break;
                            }
                        }
                        else
                        {
                            isEqual = false;
                            break;
                        }
                    }                    
                }
            }

            return isEqual;
        }

        /// <summary>
        /// Members are folded in a fixed order, with null reference members skipped, so equal
        /// settings produce equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;

            if (FriendlyName != null)
                hash = hash * 23 + FriendlyName.GetHashCode();

            if (HdmiAudioOut != null)
                hash = hash * 23 + HdmiAudioOut.GetHashCode();

            if (AnalogAudioOut != null)
                hash = hash * 23 + AnalogAudioOut.GetHashCode();

            if (HdmiDisplay != null)
                hash = hash * 23 + HdmiDisplay.GetHashCode();

            if (NetworkTimeProtocolServer != null)
                hash = hash * 23 + NetworkTimeProtocolServer.GetHashCode();
            
            // TimeZone is hashed without a null check, unlike the reference members around it.
            hash = hash * 23 + TimeZone.GetHashCode();

            if (RS232Settings != null)
                hash = hash * 23 + RS232Settings.GetHashCode();

            // Each key and non-null value is folded in the dictionary's enumeration order.
            if (AllNetworkData != null)
            {
                foreach (var kv in AllNetworkData)
                {
                    hash = hash * 23 + kv.Key.GetHashCode();

                    if(kv.Value !=null)
                        hash = hash * 23 + kv.Value.GetHashCode();
                }
            }
            
            return hash;
        }

        #endregion

        /// <summary>
        /// Null members print as the word null. Where a label line is ended by AppendLine, the
        /// member's text starts on the next line.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            var initStr = "null";
            sb.Append("FriendlyName: ").AppendLine(FriendlyName ?? initStr);
            sb.Append("HdmiAudioOut:");
            sb.Append((HdmiAudioOut != null ? HdmiAudioOut.ToString() : initStr));

            sb.AppendLine("AnalogAudioOut:");
            sb.Append((AnalogAudioOut != null ? AnalogAudioOut.ToString() : initStr));

            sb.AppendLine("HdmiDisplay:");
            sb.Append((HdmiDisplay != null ? HdmiDisplay.ToString() : initStr));

            if (AllNetworkData != null)
            {
                foreach (var kvp in AllNetworkData)
                {
                    // An entry with a null value is left out of the dump entirely.
                    if (kvp.Key != null && kvp.Value != null)
                        sb.Append(kvp.Key).Append(": ").Append(kvp.Value.ToString());
                }
            }

            sb.Append("Time zone offset: ").AppendLine(TimeZone.ToString());

            sb.AppendLine("NetworkTimeProtocolServer:");
            sb.Append(NetworkTimeProtocolServer != null ? NetworkTimeProtocolServer.ToString() : initStr);
            sb.AppendLine("RS232 Settings: ");
            sb.AppendLine(RS232Settings != null ? RS232Settings.ToString() : initStr);
            return sb.ToString();
        }

        public virtual object DeepClone()
        {
            return DeepClone(new DeviceSettingsData());
        }

        /// <summary>
        /// Copies FriendlyName and TimeZone directly and clones each reference member through its
        /// own DeepClone. A null member stays null in the target.
        /// </summary>
        protected DeviceSettingsData DeepClone(DeviceSettingsData obj)
        {
            if (obj == null)
                return null;

            obj.FriendlyName = FriendlyName;
            obj.HdmiAudioOut = HdmiAudioOut != null ? (HdmiAudioOut.DeepClone() as AudioOutData) : null;
            obj.AnalogAudioOut = AnalogAudioOut != null ? (AnalogAudioOut.DeepClone() as AudioOutData) : null;
            obj.HdmiDisplay = HdmiDisplay != null ? (HdmiDisplay.DeepClone() as VideoOutData) : null;            
            obj.NetworkTimeProtocolServer = NetworkTimeProtocolServer != null ? (NetworkTimeProtocolServer.DeepClone() as NetworkTimeProtocolData) : null;
            obj.TimeZone = TimeZone;
            obj.RS232Settings = RS232Settings != null ? (RS232Settings.DeepClone() as RS232Data) : null;
            // Builds a new dictionary for the clone. The string keys are shared, and each non-null
            // value is cloned so the two objects never share configuration entries.
            if (AllNetworkData != null)
            {
                obj.AllNetworkData = new Dictionary<string, NetworkConfigData>();
                foreach (var kvp in AllNetworkData)
                {
                    obj.AllNetworkData.Add(kvp.Key, kvp.Value != null ? (kvp.Value.DeepClone() as NetworkConfigData) : null);
                }
            }
            else
                obj.AllNetworkData = null;

            return obj;
        }
    }
}
