using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    ///     Streamer HLS settings.
    /// </summary>
    [DataContract]
    public class HLSSettings : StreamingProtocolSettingsBase, IEquatable<HLSSettings>, IDeepCloneable
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="HLSSettings" /> class.
        /// </summary>
        public HLSSettings()
        {
            // The base class carries Protocol, so each subclass fixes it here; a deserialized
            // instance relies on the serialized value instead, since the data contract serializer
            // does not run this constructor.
            Protocol = StreamingProtocol.HLS;
        }

        /// <summary>
        ///     Uri for HLS Master File.
        /// </summary>
        [DataMember]
        public string HlsMaster { get; set; }

        /// <summary>
        ///     Boolean defining if we use auto configuration for ladders. If false,
        ///     user need to define manually.
        /// </summary>
        [DataMember]
        public bool UseAutoLadderConfiguration { get; set; } = true;

        /// <summary>
        ///     The maximum ladder level we enable.
        /// </summary>
        [DataMember]
        public int MaxLadderLevel { get; set; }

        /// <summary>
        ///     The identifier of encoder module that acts as master encoder.
        ///     Only ladders and audio from this encoder will be in the
        ///     playlist.
        /// </summary>
        [DataMember]
        public Guid MasterEncoderModuleID { get; set; }

        /// <summary>
        ///     Configuration to use if <see cref="UseAutoLadderConfiguration"/> is false.
        /// </summary>
        [DataMember]
        public HLSLadderLevelSettings LadderLevelSettings { get; set; } = new HLSLadderLevelSettings();
        
        /// <inheritdoc />
        public static bool operator ==(HLSSettings left, HLSSettings right)
        {
            if(ReferenceEquals(left, right))
            {
                return true;
            }

            if((left is null) || (right is null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(HLSSettings left, HLSSettings right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as HLSSettings);

        /// <inheritdoc />
        public bool Equals(HLSSettings other)
        {
            if(other is null)
            {
                return false;
            }

            if(ReferenceEquals(this, other))
            {
                return true;
            }

            if(GetType() != other.GetType())
            {
                return false;
            }

            bool equal = base.Equals(other) &&
                    (HlsMaster == other.HlsMaster) &&
                    (MasterEncoderModuleID == other.MasterEncoderModuleID) &&
                    (UseAutoLadderConfiguration == other.UseAutoLadderConfiguration) &&
                    (MaxLadderLevel == other.MaxLadderLevel);

            // Manual ladder settings only count when auto configuration is off, so two
            // auto-configured instances with different ladder tables compare equal.
            if(equal && !UseAutoLadderConfiguration)
            {
                equal = LadderLevelSettings == other.LadderLevelSettings;
            }

            return equal;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();

            // Each step rotates the running hash left by 2 bits before adding the next field, so
            // field order matters: swapping two fields changes the result.
            hash = (hash << 2) | (hash >> (32-2));
            hash += UseAutoLadderConfiguration.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            // A null HlsMaster makes the lifted sum null, and GetValueOrDefault then resets the
            // whole hash to 0, not just this field's share.
            hash = (hash + HlsMaster?.GetHashCode()).GetValueOrDefault();

            hash = (hash << 2) | (hash >> (32-2));
            hash += MasterEncoderModuleID.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += MaxLadderLevel.GetHashCode();

            // Mirrors Equals: the ladder table joins the hash only in manual mode, keeping equal
            // instances at equal hashes.
            if(!UseAutoLadderConfiguration)
            {
                hash = (hash << 2) | (hash >> (32-2));
                hash = (hash + LadderLevelSettings?.GetHashCode()).GetValueOrDefault();
            }

            return hash;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            var properties = base.ToString();
            properties += string.Format(CultureInfo.InvariantCulture, " HLS Master Name {0} {1} Ladders mode, nb ladders {2}",
                  HlsMaster, (UseAutoLadderConfiguration ? "Auto" : "Manual"), MaxLadderLevel);

            return properties;
        }

        /// <inheritdoc />
        public override object DeepClone() => DeepClone(new HLSSettings());

        /// <inheritdoc/>
        public override string GetStreamURL(string unitAddress)
        {
            if (unitAddress.Contains(":"))
            {
                return "http://[" + unitAddress + "]/live/" + HlsMaster + ".html";
            }
            return "http://" + unitAddress + "/live/" + HlsMaster + ".html";
        }

        /// <summary>
        ///     Duplicates an instance of <see cref="HLSSettings" />.
        /// </summary>
        /// <param name="obj">The item to copy.</param>
        /// <returns>A copy of the item.</returns>
        protected HLSSettings DeepClone(HLSSettings obj)
        {
            if (obj == null)
            {
                return null;
            }

            // The base copies its own members into obj first; the fields below are then layered on
            // the same instance.
            base.DeepClone(obj);
            obj.HlsMaster = HlsMaster;
            obj.MasterEncoderModuleID = MasterEncoderModuleID;
            obj.MaxLadderLevel = MaxLadderLevel;
            obj.UseAutoLadderConfiguration = UseAutoLadderConfiguration;
            // The ladder table is cloned rather than shared, so editing the copy leaves this
            // instance untouched.
            obj.LadderLevelSettings = LadderLevelSettings?.DeepClone() as HLSLadderLevelSettings;

            return obj;
        }
    }
}
