/*
 * Holds video encoder options as a serializable data contract with value equality, hashing, a text
 * form and a deep copy. Equals, GetHashCode and ToString use the two Use flags as gates.
 * FrameSize, ScalingType, Pivot and Flip count only when UseFrameSize is true. PixelFormat counts
 * only when UsePixelFormat is true. Nested GOP, RateControl and FrameSize are compared with == and
 * copied through their own DeepClone. GetSupportedPixelFormats is a static lookup from a profile
 * to its allowed pixel formats, and FrameRateDivider is reset to 1 before deserialization.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    /// Video encoder settings.
    /// </summary>
    [DataContract]
    public class EncoderVideoSettings : IEquatable<EncoderVideoSettings>, IDeepCloneable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public EncoderVideoSettings()
        {
            // Both override flags start off, so the FrameSize and PixelFormat defaults below are
            // stored but ignored by Equals, GetHashCode and ToString until a flag is set.
            UseFrameSize = false;
            FrameSize = new Size {Width = 1920, Height = 1080};
            ScalingType = ScalingType.ScaleToFitAllContent;
            UsePixelFormat = false;
            PixelFormat = PixelFormat.YUV420_8bits;
            TargetBitrate = 15000;
            Profile = VideoEncodingProfile.High;
            // GOP and RateControl have private setters, so in code they are assigned only here and
            // in the protected DeepClone.
            GOP = new GroupOfPictures {IFrameInterval = 90, PFrameInterval = 1};
            RateControl = new VideoRateControl();
            ForceCAVLC = false;
        }

        /// <summary>
        /// Indicates if Frame Size is enabled in video processing engine in override mode.
        /// </summary>
        [DataMember]
        public bool UseFrameSize { get; set; }

        /// <summary>
        /// Video frame size.
        /// </summary>
        [DataMember]
        public Size FrameSize { get; set; }

        /// <summary>
        /// Scaling Type.
        /// </summary>
        [DataMember]
        public ScalingType ScalingType { get; set; }

        /// <summary>
        /// Pivot operation.<para></para>
        /// </summary>
        [DataMember]
        public Pivot Pivot { get; set; }

        /// <summary>
        /// Flip operation.<para></para>
        /// </summary>
        [DataMember]
        public Flip Flip { get; set; }

        /// <summary>
        /// Indicates if Pixel Format is enabled in video processing engine in override mode.
        /// </summary>
        [DataMember]
        public bool UsePixelFormat { get; set; }

        /// <summary>
        /// Output pixel format as YUV with corresponding bit depth.
        /// </summary>
        [DataMember]
        public PixelFormat PixelFormat { get; set; }

        /// <summary>
        /// Indicates whether to use lossless encoding or not. 
        /// </summary>
        [DataMember]
        [Obsolete("Lossless encoding isn't supported. Property is ignored")]
        public bool UseLosslessEncoding { get; set; }

        /// <summary>
        /// Indicates whether to use CAVLC outputs in stream or not.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool ForceCAVLC { get; set; }

        /// <summary>
        /// Target bit-rate value.
        /// </summary>
        [DataMember]
        public int TargetBitrate { get; set; }

        /// <summary>
        /// Encoded video profile.
        /// </summary>
        [DataMember]
        public VideoEncodingProfile Profile { get; set; }

        /// <summary>
        /// Video Group Of Pictures (GOP) settings. Value must not be null.
        /// </summary>
        [DataMember]
        public GroupOfPictures GOP { get; private set; }

        /// <summary>
        /// Video rate control settings. Value must not be null.
        /// </summary>
        [DataMember]
        public VideoRateControl RateControl { get; private set; }

        /// <inheritdoc />
        public static bool operator ==(EncoderVideoSettings left, EncoderVideoSettings right)
        {
            // The same reference, including both sides null, is equal before any member is
            // touched.
            if (ReferenceEquals(left, right))
                return true;

            // Exactly one null side gives false, so Equals is only ever called on a non-null left
            // operand.
            if (left is null || right is null)
                return false;

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(EncoderVideoSettings left, EncoderVideoSettings right) => !(left == right);

        /// <summary>
        /// Defines which pixel formats are supported by the selected video profile.
        /// </summary>
        /// <param name="profile">Encoding profile.</param>
        public static PixelFormat[] GetSupportedPixelFormats(VideoEncodingProfile profile)
        {
            // A profile not listed in the switch falls through and gets this empty array, never
            // null.
            var availableFormats = new PixelFormat[0];

            switch (profile)
            {
                // Baseline and Main share one case and allow only 8-bit 4:2:0.
                case VideoEncodingProfile.Baseline:
                case VideoEncodingProfile.Main:
                {
                    availableFormats = new PixelFormat[]
                    {
                        PixelFormat.YUV420_8bits
                    };
                    break;
                }
                case VideoEncodingProfile.High:
                {
                    availableFormats = new PixelFormat[]
                    {
                        PixelFormat.YUV400_8bits,
                        PixelFormat.YUV420_8bits
                    };
                    break;
                }
                // Each listed profile returns a superset of the one before it. For example,
                // High422 returns five formats, and High444 adds 8-bit 4:4:4 for six.
                case VideoEncodingProfile.High10:
                {
                    availableFormats = new PixelFormat[]
                    {
                        PixelFormat.YUV400_8bits,
                        PixelFormat.YUV420_8bits,
                        PixelFormat.YUV400_10bits,
                        PixelFormat.YUV420_10bits
                    };
                    break;
                }
                case VideoEncodingProfile.High422:
                {
                    availableFormats = new PixelFormat[]
                    {
                        PixelFormat.YUV400_8bits,
                        PixelFormat.YUV420_8bits,
                        PixelFormat.YUV422_8bits,
                        PixelFormat.YUV400_10bits,
                        PixelFormat.YUV420_10bits
                    };
                    break;
                }
                case VideoEncodingProfile.High444:
                {
                    availableFormats = new PixelFormat[]
                    {
                        PixelFormat.YUV400_8bits,
                        PixelFormat.YUV420_8bits,
                        PixelFormat.YUV422_8bits,
                        PixelFormat.YUV444_8bits,
                        PixelFormat.YUV400_10bits,
                        PixelFormat.YUV420_10bits
                    };
                    break;
                }
                // Cavlc444Intra returns the same six formats as High444.
                case VideoEncodingProfile.Cavlc444Intra:
                {
                    availableFormats = new PixelFormat[]
                    {
                        PixelFormat.YUV400_8bits,
                        PixelFormat.YUV420_8bits,
                        PixelFormat.YUV422_8bits,
                        PixelFormat.YUV444_8bits,
                        PixelFormat.YUV400_10bits,
                        PixelFormat.YUV420_10bits
                    };
                    break;
                }
            }
            // A new array is built on each call, so a caller may change it without affecting later
            // calls.
            return availableFormats;
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as EncoderVideoSettings);

        /// <inheritdoc />
        public bool Equals(EncoderVideoSettings other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // The exact runtime type must match, so a derived instance never equals a base
            // instance even when every field agrees.
            if (GetType() != other.GetType())
                return false;

            // These fields are always compared. GOP uses its own == operator, which treats two
            // null GOPs as equal and one null as unequal.
            var result = UseFrameSize == other.UseFrameSize &&
                         UsePixelFormat == other.UsePixelFormat &&
                         TargetBitrate == other.TargetBitrate &&
                         ForceCAVLC == other.ForceCAVLC &&
                         Profile == other.Profile &&
                         GOP == other.GOP &&
                         RateControl == other.RateControl &&
                         FrameRateDivider == other.FrameRateDivider;

            // UseFrameSize is already known to be equal on both sides here. With it false,
            // settings sized 1920x1080 and 1280x720 are still equal.
            if (result && UseFrameSize)
            {
                // Each later step keeps the earlier result, so the first mismatch in the group
                // decides.
                result = FrameSize == other.FrameSize;
                result = result && ScalingType == other.ScalingType;
                result = result && Pivot == other.Pivot;
                result = result && Flip == other.Flip;
            }

            if (result && UsePixelFormat)
            {
                result = PixelFormat == other.PixelFormat;
            }

            return result;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash takes fields in the same order and behind the same gates as Equals, so
            // equal settings give equal hashes. Each step passes the running value through
            // RotateLeft(2) and then adds the next field.
            var result = UseFrameSize.GetHashCode();
            result = result.RotateLeft(2) + UsePixelFormat.GetHashCode();
            result = result.RotateLeft(2) + TargetBitrate;
            result = result.RotateLeft(2) + ForceCAVLC.GetHashCode();
            result = result.RotateLeft(2) + Profile.GetHashCode();
            // A null GOP or RateControl adds 0 instead of throwing.
            result = result.RotateLeft(2) + (GOP?.GetHashCode() ?? 0);
            result = result.RotateLeft(2) + (RateControl?.GetHashCode() ?? 0);
            result = result.RotateLeft(2) + FrameRateDivider.GetHashCode();

            // This gate matches Equals, so a hidden frame size or pixel format never changes the
            // hash.
            if (UseFrameSize)
            {
                result = result.RotateLeft(2) + (FrameSize?.GetHashCode() ?? 0);
                result = result.RotateLeft(2) + ScalingType.GetHashCode();
                result = result.RotateLeft(2) + Pivot.GetHashCode();
                result = result.RotateLeft(2) + Flip.GetHashCode();
            }

            if (UsePixelFormat)
            {
                result = result.RotateLeft(2) + PixelFormat.GetHashCode();
            }

            return result;
        }

        /// <inheritdoc />
        /// <returns>String containing essential properties.</returns>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture,
            "Frame size = [{0}], Scaling = {1}, Pivot = {2}, Flip = {3}, Pixel Format = {4}, Target bitrate = {5}, Force CAVLC = {6}, kb/s, Profile = {7}, GOP = [{8}], Rate control = [{9}] Fps divider = {10}",
            UseFrameSize ? FrameSize?.ToString() ?? "missing!" : "n/a",
            UseFrameSize ? ScalingType.ToString() : "n/a",
            UseFrameSize ? Pivot.ToString() : "n/a",
            UseFrameSize ? Flip.ToString() : "n/a",
            UsePixelFormat ? PixelFormat.ToString() : "not specified",
            TargetBitrate,
            ForceCAVLC,
            Profile,
            GOP?.ToString() ?? "Missing!",
            RateControl?.ToString() ?? "Missing!",
            FrameRateDivider);

        /// <inheritdoc />
        public virtual object DeepClone()
        {
            // The protected overload overwrites every field, so the constructor defaults of this
            // fresh instance do not leak into the copy.
            return DeepClone(new EncoderVideoSettings());
        }

        /// <summary>
        /// Unlike the gated fields, FrameRateDivider always takes part in Equals, the hash and
        /// ToString. New instances start at 1.
        /// </summary>
        [DataMember]
        public int FrameRateDivider {get;set;}=1;

        //This section is optional. It initializes the variable for backwards compatibility with previous deserialization, where it is missing.
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // DataContractSerializer runs neither constructors nor property initializers, so data
            // without this member would otherwise leave it at 0. A value present in the stream is
            // read after this and overwrites the 1.
            FrameRateDivider = 1;
        }

        /// <summary>
        /// Fills the given instance rather than creating one, so a derived class can pass its own
        /// type. A null argument returns null.
        /// </summary>
        protected EncoderVideoSettings DeepClone(EncoderVideoSettings obj)
        {
            if (obj == null) return null;

            obj.UseFrameSize = UseFrameSize;
            // Nested objects are copied through DeepClone so the copy shares none of them. A null
            // stays null, and the as cast also yields null if DeepClone returns another type.
            obj.FrameSize = FrameSize?.DeepClone() as Size;
            obj.ScalingType = ScalingType;
            obj.Pivot = Pivot;
            obj.Flip = Flip;
            obj.UsePixelFormat = UsePixelFormat;
            obj.ForceCAVLC = ForceCAVLC;
            obj.PixelFormat = PixelFormat;
            obj.TargetBitrate = TargetBitrate;
            obj.Profile = Profile;
            obj.GOP = GOP?.DeepClone() as GroupOfPictures;
            obj.RateControl = RateControl?.DeepClone() as VideoRateControl;
            obj.FrameRateDivider = FrameRateDivider;

            return obj;
        }
    }
}
