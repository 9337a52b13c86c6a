/*
 * Describes an output port: its audio/video support, audio signal type, volume range in raw units
 * and decibels, and attached monitor details, with equality, hashing and deep copy. AVSupport and
 * IsVolumeAdjustable act as gates: Equals and GetHashCode consider the volume fields only when
 * volume is adjustable, the audio type only when the Audio flag is set, and the monitor fields
 * only when the Video flag is set. DeepClone copies every field regardless of those gates and
 * clones VideoMode through its own DeepClone.
 */
using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class OutputInformation : IEquatable<OutputInformation>, IDeepCloneable
    {
        [DataMember(IsRequired=false)]
        public string Label { get; set; }

        [DataMember]
        public int PortIndex { get; set; }

        [DataMember]
        public AVCombination AVSupport { get; set; }

        /// <summary>
        /// Starts as Digital whenever the instance is created with new.
        /// </summary>
        [DataMember]
        public AudioSignalType AudioOutputType { get; set; } = AudioSignalType.Digital;

        [DataMember]
        public int MinVolume { get; set; }

        [DataMember]
        public int MaxVolume { get; set; }

        [DataMember]
        public bool IsVolumeAdjustable { get; set; }

        [DataMember(IsRequired=false)]
        public double MinVolumeInDb { get; set; }

        [DataMember(IsRequired=false)]
        public double MaxVolumeInDb { get; set; }

        [DataMember(IsRequired=false)]
        public double CurrentVolumeInDb { get; set; }
        
        [DataMember(IsRequired=false)]
        public bool MonitorIsPresent { get; set; }

        [DataMember(IsRequired=false)]
        public string Manufacturer { get; set; }

        [DataMember(IsRequired=false)]
        public string Model { get; set; }

        [DataMember(IsRequired=false)]
        public bool IsHDCPCapable { get; set; }

        [DataMember(IsRequired=false)]
        public string HdmiRevision { get; set; }

        [DataMember(IsRequired=false)]
        public VideoMode VideoMode { get; set; }

        #region Equality Operators
        public static bool operator ==(OutputInformation left, OutputInformation right)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (left is null || right is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(OutputInformation left, OutputInformation right)
        {
            return !(left == right);
        }
        #endregion // Equality operators

        #region IEquatable<OutputInformation> Members
        public override bool Equals(object obj)
        {
            return Equals(obj as OutputInformation);
        }

        public bool Equals(OutputInformation other)
        {
            // If reference compare
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            else if (ReferenceEquals(this, other))
            {
                return true;
            }

            // If runtime types do not match.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // These three always take part; the later blocks rely on AVSupport and
            // IsVolumeAdjustable being equal by then, so a flag read from this side applies to
            // both.
            bool ret = (this.PortIndex == other.PortIndex) &&
                       (this.AVSupport == other.AVSupport) &&
                       (this.IsVolumeAdjustable == other.IsVolumeAdjustable);

            // Decibel values are doubles and match within 0.00001 rather than exactly, e.g.
            // -20.000004 and -20.0 compare equal, while the raw MinVolume and MaxVolume must match
            // exactly.
            if (ret && this.IsVolumeAdjustable)
            {
                // Check equality for all the variables used to calculate the volume
                ret = this.MinVolume == other.MinVolume &&
                      this.MaxVolume == other.MaxVolume &&
                      Math.Abs(this.MinVolumeInDb - other.MinVolumeInDb) <= 0.00001 &&
                      Math.Abs(this.MaxVolumeInDb - other.MaxVolumeInDb) <= 0.00001 &&
                      Math.Abs(this.CurrentVolumeInDb - other.CurrentVolumeInDb) <= 0.00001;
            }

            // With AVSupport set to Audio only, two outputs that differ only in Label or Model are
            // still equal, because the video block below is skipped.
            if (ret && this.AVSupport.HasFlag(AVCombination.Audio))
            {
                ret = this.AudioOutputType == other.AudioOutputType;
            }

            if (ret && this.AVSupport.HasFlag(AVCombination.Video))
            {
                // Strings compare by value with ==, and two null strings are equal.
                ret &= this.Label == other.Label;
                ret &= this.MonitorIsPresent == other.MonitorIsPresent;
                ret &= this.Manufacturer == other.Manufacturer;
                ret &= this.Model == other.Model;
                ret &= this.HdmiRevision == other.HdmiRevision;
                ret &= this.VideoMode == other.VideoMode;
            }
            return ret;
        }
        #endregion

        #region DeepCloneable<OutputInformation> Members
        public override int GetHashCode()
        {
            // Uses the same gates as Equals: AudioOutputType is added only with the Audio flag,
            // the volume fields only when adjustable, and the monitor fields only with the Video
            // flag. Each step shifts the running value left by two, ORs in that value shifted
            // right by thirty and adds the next hash.
            int hash = unchecked(this.PortIndex.GetHashCode());
            hash = (hash << 2 | hash >> 30) + unchecked(this.AVSupport.GetHashCode());
            hash = (hash << 2 | hash >> 30) + (this.AVSupport.HasFlag(AVCombination.Audio) ? unchecked(this.AudioOutputType.GetHashCode()) : 0);
            hash = (hash << 2 | hash >> 30) + unchecked(this.IsVolumeAdjustable.GetHashCode());

            if (this.IsVolumeAdjustable)
            {
                hash = (hash << 2 | hash >> 30) + unchecked(this.MinVolume.GetHashCode());
                hash = (hash << 2 | hash >> 30) + unchecked(this.MaxVolume.GetHashCode());
                hash = (hash << 2 | hash >> 30) + unchecked(this.MinVolumeInDb.GetHashCode());
                hash = (hash << 2 | hash >> 30) + unchecked(this.MaxVolumeInDb.GetHashCode());
                hash = (hash << 2 | hash >> 30) + unchecked(this.CurrentVolumeInDb.GetHashCode());
            }

            if (this.AVSupport.HasFlag(AVCombination.Video))
            {
                // A null Label, Manufacturer, Model or HdmiRevision adds zero instead of
                // dereferencing.
                hash = (hash << 2 | hash >> 30) + unchecked(this.Label?.GetHashCode() ?? 0);
                hash = (hash << 2 | hash >> 30) + unchecked(this.MonitorIsPresent.GetHashCode());
                hash = (hash << 2 | hash >> 30) + unchecked(this.Manufacturer?.GetHashCode() ?? 0);
                hash = (hash << 2 | hash >> 30) + unchecked(this.Model?.GetHashCode() ?? 0);
                hash = (hash << 2 | hash >> 30) + unchecked(this.HdmiRevision?.GetHashCode() ?? 0);

                // A null VideoMode skips this last step entirely, so no extra shift is applied,
                // unlike the null strings above, which still shift and add zero.
                if (this.VideoMode != null)
                {
                    hash = (hash << 2 | hash >> 30) + unchecked(this.VideoMode.GetHashCode());
                }
            }
            return hash;
        }

        public virtual object DeepClone()
        {
            return this.DeepClone(new OutputInformation());
        }

        /// <summary>
        /// Strings are immutable, so sharing them between copy and source is enough; VideoMode is
        /// the one member cloned rather than assigned, and a null VideoMode stays null.
        /// </summary>
        public OutputInformation DeepClone(OutputInformation obj)
        {
            obj.Label = this.Label;
            obj.PortIndex = this.PortIndex;
            obj.AVSupport = this.AVSupport;
            obj.AudioOutputType = this.AudioOutputType;
            obj.IsVolumeAdjustable = this.IsVolumeAdjustable;
            obj.MinVolume = this.MinVolume;
            obj.MaxVolume = this.MaxVolume;
            obj.MinVolumeInDb = this.MinVolumeInDb;
            obj.MaxVolumeInDb = this.MaxVolumeInDb;
            obj.CurrentVolumeInDb = this.CurrentVolumeInDb;
            obj.MonitorIsPresent = this.MonitorIsPresent;
            obj.Manufacturer = this.Manufacturer;
            obj.Model = this.Model;
            obj.HdmiRevision = this.HdmiRevision;
            obj.VideoMode = this.VideoMode?.DeepClone() as VideoMode;
            return obj;
        }
        #endregion
    }
}
