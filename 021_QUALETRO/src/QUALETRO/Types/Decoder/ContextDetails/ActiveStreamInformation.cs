/*
 * Describes one active decoder stream as a serializable contract, compares two instances property
 * by property, and builds human-readable summaries of its video and audio state.
 * FriendlyStreamInformation builds one line from MBitRate and FriendlyAudioInformation, but only
 * while the stream is playing. Equals and GetHashCode cover the same twelve properties, so the two
 * stay consistent. DeepClone copies those twelve as well and passes DiscoveredInformation through
 * DeepCloneInferred instead of copying the reference.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using QUALETRO.Types.Extensions;
using QUALETRO.Types.Utilities;
using ServiceStack;

namespace QUALETRO.Types.Decoder.ContextDetails
{
    [DataContract]
    [Api(Description = "Active single stream information.")]
    public class ActiveStreamInformation : IDeepCloneable, IEquatable<ActiveStreamInformation>
    {
        [DataMember(IsRequired = true)]
        [ApiMember(Name = "StreamId", Description = "Stream Unique Identifier.", IsRequired = true)]
        public Guid StreamId { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "DiscoveredInformation", Description = "Stream basic information.")]
        public DiscoveredStreamInformation DiscoveredInformation { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "FrameSize", Description = "Stream video frame size.")]
        public Size FrameSize { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "FrameRate", Description = "Stream video frame rate.")]
        public FrameRate FrameRate { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "PixelFormat", Description = "The pixel format of the stream.")]
        [ApiAllowableValues("PixelFormat", typeof(PixelFormat))]
        public PixelFormat PixelFormat { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "AverageBitRate", Description = "Stream Average bit rate. Only valid for a network stream.")]
        public double? AverageBitRate { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "AACProfile", Description = "The AAC encoding profile.")]
        [ApiAllowableValues("AACProfile", typeof(AACProfile))]
        public AACProfile? AACProfile { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "AudioSamplingRate", Description = "The audio sampling rate.")]
        public int? AudioSamplingRate { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "NumberOfAudioChannels", Description = "The number of audio channels.")]
        public int? NumberOfAudioChannels { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "StreamState", Description = "The current stream state.")]
        [ApiAllowableValues("StreamState", typeof(StreamState))]
        public StreamState? StreamState { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "NetChannelEnabled", Description = "The stream is synchronized using a NetChannel (network channel between a Matrox Encoder and the Decoder).")]
        public bool NetChannelEnabled { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "OutputPortsUsed", Description = "A 32-bit vector indicating which outputs are using this stream.")]
        public int OutputPortsUsed { get; set; }

        /// <summary>
        /// Only a Playing stream gets the full summary. Any other state yields just the state name,
        /// and a null state gives an empty string. Example: a playing stream with AverageBitRate
        /// 2345678, 48000 Hz sampling and 2 channels gives "Playing, &lt;size&gt;, &lt;rate&gt;
        /// fps, &lt;format&gt;, 2.35 Mb/s, 48 kHz, 2 Channels".
        /// </summary>
        public string FriendlyStreamInformation
        {
            get
            {
                if (StreamState == Types.Decoder.StreamState.Playing)
                {
                    return $"{StreamState}, {FrameSize}, {FrameRate} fps, " +
                        $"{PixelFormat}, " +
                        $"{MBitRate:0.##} Mb/s, " +
                        $"{FriendlyAudioInformation}";
                }

                return $"{StreamState}";
            }
        }

        /// <summary>
        /// Converts AverageBitRate from bits per second to megabits, treating null as 0. For
        /// example, 2500000 becomes 2.5, which the summary prints with at most two decimals.
        /// </summary>
        public double MBitRate => (double)(AverageBitRate ?? 0) / 1000000;

        /// <summary>
        /// Joins only the audio values that are set, so a missing value leaves no empty separator
        /// behind. The sampling rate is shown in kHz rounded to a whole number, so 44100 becomes 44
        /// kHz. When none of the three values is set, the fixed disabled text is returned instead.
        /// </summary>
        public string FriendlyAudioInformation
        {
            get
            {
                if (AudioSamplingRate.HasValue || NumberOfAudioChannels.HasValue || AACProfile.HasValue)
                {
                    return string.Join(", ", new string[]
                    {
                        AudioSamplingRate.HasValue ? $"{Math.Round((double)AudioSamplingRate.Value / 1000)} kHz" : null,
                        NumberOfAudioChannels.HasValue ? $"{NumberOfAudioChannels.Value} Channels" : null,
                        AACProfile.HasValue ? $"{AACProfile.Value}" : null
                    }.Where(p => p != null));
                }

                return "(audio decoding disabled)";
            }
        }

        /// <summary>
        /// Two nulls compare equal and a single null compares unequal; any other pair goes to
        /// Equals.
        /// </summary>
        public static bool operator ==(ActiveStreamInformation left, ActiveStreamInformation right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(ActiveStreamInformation left, ActiveStreamInformation right) => !(left == right);

        /// <summary>
        /// Compares all twelve properties. DiscoveredInformation goes through its own == operator,
        /// so two separate instances with matching contents count as equal.
        /// </summary>
        public bool Equals(ActiveStreamInformation other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return
                StreamId == other.StreamId &&
                DiscoveredInformation == other.DiscoveredInformation &&
                FrameSize == other.FrameSize &&
                PixelFormat == other.PixelFormat &&
                FrameRate == other.FrameRate &&
                AverageBitRate == other.AverageBitRate &&
                AACProfile == other.AACProfile &&
                AudioSamplingRate == other.AudioSamplingRate &&
                NumberOfAudioChannels == other.NumberOfAudioChannels &&
                StreamState == other.StreamState &&
                NetChannelEnabled == other.NetChannelEnabled &&
                OutputPortsUsed == other.OutputPortsUsed;
        }

        public override bool Equals(object obj) => Equals(obj as ActiveStreamInformation);

        /// <summary>
        /// Feeds in the same properties that Equals compares, so instances that Equals accepts
        /// supply identical inputs. The builder is returned through its conversion to int.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCodeBuilder();
            hashCode.Add(StreamId);
            hashCode.Add(DiscoveredInformation);
            hashCode.Add(FrameSize);
            hashCode.Add(FrameRate);
            hashCode.Add(PixelFormat);
            hashCode.Add(AverageBitRate);
            hashCode.Add(AACProfile);
            hashCode.Add(AudioSamplingRate);
            hashCode.Add(NumberOfAudioChannels);
            hashCode.Add(StreamState);
            hashCode.Add(NetChannelEnabled);
            hashCode.Add(OutputPortsUsed);

            return hashCode;
        }

        /// <summary>
        /// Copies every property except DiscoveredInformation as it is. DiscoveredInformation is
        /// handed to DeepCloneInferred, so the clone does not hold the source's reference.
        /// </summary>
        public object DeepClone() => this is null ? null : new ActiveStreamInformation
        {
            StreamId = StreamId,
            DiscoveredInformation = DiscoveredInformation.DeepCloneInferred(),
            FrameSize = FrameSize,
            FrameRate = FrameRate,
            PixelFormat = PixelFormat,
            AverageBitRate = AverageBitRate,
            AACProfile = AACProfile,
            AudioSamplingRate = AudioSamplingRate,
            NumberOfAudioChannels = NumberOfAudioChannels,
            StreamState = StreamState,
            NetChannelEnabled = NetChannelEnabled,
            OutputPortsUsed = OutputPortsUsed
        };
    }
}
