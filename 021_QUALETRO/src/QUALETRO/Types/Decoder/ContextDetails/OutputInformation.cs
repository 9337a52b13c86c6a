using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ServiceStack;
using QUALETRO.Types.Extensions;
using QUALETRO.Types.Utilities;

namespace QUALETRO.Types.Decoder.ContextDetails
{
    /// <summary>
    ///     Represents current details about a device output
    /// </summary>
    [DataContract]
    [Api("Information about a device audio video output.")]
    public class OutputInformation : IEquatable<OutputInformation>, IDeepCloneable
    {
        /// <summary>
        ///     Device output label
        /// </summary>
        [DataMember]
        [ApiMember(Name = "DeviceLabel", Description = "Device output label.")]
        public string DeviceLabel { get; set; }

        /// <summary>
        ///     Index of the output port.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "PortIndex", Description = "Index of the output port.")]
        public int PortIndex { get; set; }

        /// <summary>
        ///     Supported signals of this output.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "AVSupport", Description = "Supported signals of this output.")]
        [ApiAllowableValues("AVSupport", typeof(AVCombination))]
        public AVCombination AVSupport { get; set; }

        /// <summary>
        ///     Present and available signals on this output.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "AVPresence", Description = "Present and available signals on this output.")]
        [ApiAllowableValues("AVPresence", typeof(AVCombination))]
        public AVCombination AVPresence { get; set; }

        /// <summary>
        ///     Output audio signal type. Relevant only if the AVSupport value includes audio.
        /// </summary>
        [DataMember]
        [ApiMember(Name = "AudioOutputType",
            Description = "Audio output signal type. Relevant only if the AVSupport value includes audio.")]
        [ApiAllowableValues("AudioOutputType", typeof(AudioSignalType))]
        public AudioSignalType AudioOutputType { get; set; } = AudioSignalType.Digital;

        /// <summary>
        ///     Manufacturer of the attached monitor
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "Manufacturer", Description = "Manufacturer of the attached monitor.")]
        public string Manufacturer { get; set; }

        /// <summary>
        ///     Model of the attached monitor
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "Model", Description = "Model of the attached monitor.")]
        public string Model { get; set; }

        /// <summary>
        ///     Value indicating whether or not the monitor supports HDCP
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "IsHDCPCapable", Description = "Value indicating whether or not the monitor supports HDCP.")]
        public bool IsHDCPCapable { get; set; }

        /// <summary>
        ///     Hdmi revision of the attached monitor
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "HdmiRevision", Description = "HDMI revision of the attached monitor.")]
        public string HdmiRevision { get; set; }

        /// <summary>
        ///     Current Video mode.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "VideoMode", Description = "Current Video mode.")]
        public VideoMode VideoMode { get; set; }

        /// <summary>
        ///     List of supported video parameters.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "SupportedVideoParameters", Description = "List of supported video parameters.",
            AllowMultiple = true)]
        public IEnumerable<VideoParameters> SupportedVideoParameters { get; set; }

        /// <summary>
        ///     Boolean value indicating whether or not the audio of this output is muted.
        ///     Relevant only if the AVSupport value includes audio.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "AudioMuted",
            Description = "Boolean value indicating whether or not the audio of this output is muted. Relevant only if the AVSupport value includes audio.")]
        public bool AudioMuted { get; set; }

        /// <summary>
        ///     Uint value, between 0 and 100, indicating the current audio volume level
        ///     of this output. Relevant only if the AVSupport value includes audio.
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "AudioVolumeLevel",
            Description =
                "Uint value, between 0 and 100, indicating the current audio volume level of this output. Relevant only if the AVSupport value includes audio.")]
        public uint AudioVolumeLevel { get; set; }

        /// <summary>
        ///     Equals the operator
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(OutputInformation left, OutputInformation right)
        {
            // Two nulls are equal through ReferenceEquals; a null left with a non-null right is
            // unequal, so Equals is never called on null.
            return ReferenceEquals(left, right) || !(left is null) && left.Equals(right);
        }

        /// <summary>
        ///     Not equals operator
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(OutputInformation left, OutputInformation right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as OutputInformation);
        }

        /// <inheritdoc />
        public bool Equals(OutputInformation other)
        {
            // Identical references are equal before any field is read, which also covers comparing
            // an instance with itself.
            if (ReferenceEquals(this, other)) return true;
            if (ReferenceEquals(other, null)) return false;
            // Exact runtime types must match, so an instance of a derived class never equals a
            // base instance even when the shared fields agree.
            if (GetType() != other.GetType()) return false;

            // These fields always take part in equality; the audio and video fields below count
            // only when AVSupport carries the matching flag.
            var retval = DeviceLabel == other.DeviceLabel
                         && Manufacturer == other.Manufacturer
                         && Model == other.Model
                         && IsHDCPCapable == other.IsHDCPCapable
                         && PortIndex == other.PortIndex
                         && AVSupport == other.AVSupport
                         && AVPresence == other.AVPresence;

            // Only this instance's AVSupport is tested, but AVSupport was already required to be
            // equal above, so both sides agree on which group applies.
            if (retval && AVSupport.HasFlag(AVCombination.Audio))
                retval = AudioOutputType == other.AudioOutputType
                         && AudioMuted == other.AudioMuted
                         && AudioVolumeLevel == other.AudioVolumeLevel;

            // Two null lists are equal, and one null with one empty list is not; SequenceEqual
            // compares elements in order with their own Equals.
            if (retval && AVSupport.HasFlag(AVCombination.Video))
                retval = HdmiRevision == other.HdmiRevision
                         && VideoMode == other.VideoMode &&
                         (SupportedVideoParameters == null
                             ? other.SupportedVideoParameters == null
                             : other.SupportedVideoParameters != null &&
                               SupportedVideoParameters.SequenceEqual(other.SupportedVideoParameters));

            return retval;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var builder = new HashCodeBuilder();

            // The fields added here, and the conditions for adding them, must stay in step with
            // Equals so that equal instances always hash alike.
            builder.Add(DeviceLabel);
            builder.Add(Manufacturer);
            builder.Add(Model);
            builder.Add(IsHDCPCapable);
            builder.Add(PortIndex);
            builder.Add(AVSupport);
            builder.Add(AVPresence);

            // Audio fields are hashed only when AVSupport includes audio, matching Equals, which
            // ignores them otherwise.
            if (AVSupport.HasFlag(AVCombination.Audio))
            {
                builder.Add(AudioOutputType);
                builder.Add(AudioMuted);
                builder.Add(AudioVolumeLevel);
            }

            if (AVSupport.HasFlag(AVCombination.Video))
            {
                builder.Add(HdmiRevision);
                builder.Add(VideoMode);
                // The list is added element by element in order, matching the comparison in Equals.
                builder.Add(SupportedVideoParameters);
            }

            // The builder is returned directly as the int result.
            return builder;
        }

        /// <summary>
        ///     Creates a deep clone of the current object
        /// </summary>
        /// <returns></returns>
        public virtual object DeepClone()
        {
            // The virtual overload lets a subclass pass its own fresh instance to the typed
            // overload below.
            return DeepClone(new OutputInformation());
        }

        /// <summary>
        ///     Creates a deep clone of the current instance
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public OutputInformation DeepClone(OutputInformation obj)
        {
            // Every field is copied regardless of AVSupport, so a clone equals its source under
            // both the audio and video rules.
            obj.DeviceLabel = DeviceLabel;
            obj.Manufacturer = Manufacturer;
            obj.Model = Model;
            obj.IsHDCPCapable = IsHDCPCapable;
            obj.PortIndex = PortIndex;
            obj.AVSupport = AVSupport;
            obj.AVPresence = AVPresence;
            obj.AudioOutputType = AudioOutputType;
            obj.HdmiRevision = HdmiRevision;
            obj.VideoMode = VideoMode?.DeepCloneInferred();
            // The query is materialised, so the clone holds its own list of element clones made
            // once, independent of later changes to the source.
            obj.SupportedVideoParameters = SupportedVideoParameters?.Select(p => p.DeepCloneInferred()).ToList();
            obj.AudioMuted = AudioMuted;
            obj.AudioVolumeLevel = AudioVolumeLevel;

            return obj;
        }
    }
}
