namespace QUALETRO.Types
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;

    using Utilities;

    /// <summary>
    /// The values start at 1, so default(VideoEncodingMode) is 0 and matches no named member.
    /// </summary>
    public enum VideoEncodingMode
    {
        ConstantQuantizationParameter = 1,
        RateControlHighQuality,
        RateControlLowDelayVBR,
        RateControlLowDelayFixedQP,
    };

    /// <summary>
    /// Reflects IMFCodecAPI properties rquired for video rate control.
    /// </summary>
    [DataContract]
    public class VideoRateControl : IEquatable<VideoRateControl>, IDeepCloneable
    {
        /// <summary>
        /// The defaults are high-quality rate control, VBR, a max bitrate of 22500, and a QP range
        /// of 15 to 42.
        /// </summary>
        public VideoRateControl()
        {
            this.Mode = VideoEncodingMode.RateControlHighQuality;
            this.UseConstantBitrate = false;
            this.MaxBitrate = 22500;
            this.QPMin = 15;
            this.QPMax = 42;
        }

        /// <summary>
        /// Shoukld be equal to eAVEncCommonRateControlMode
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms694732(v=vs.85).aspx
        /// </summary>
        [DataMember]
        public VideoEncodingMode Mode { get; set; }

        /// <summary>
        /// DWORD = CODECAPI_AVEncVideoMinQP
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms698065(v=vs.85).aspx
        /// </summary>
        [DataMember]
        public int QPMin { get; set; }

        /// <summary>
        /// DWORD = CODECAPI_AVEncVideoMaxQP
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms693673(v=vs.85).aspx
        /// </summary>
        [DataMember]
        public int QPMax { get; set; }

        /// <summary>
        /// For constant bitrate, it denotes the target bitrate.
        /// This is the same as max bitrate. 
        /// Set to false to allow Variable BitRate encoding.
        /// When constant bitrate is on, max bitrate value is used
        /// </summary>
        [DataMember]
        public bool UseConstantBitrate { get; set; }

        /// <summary>
        /// Should reflect CODECAPI_AVEncVideoAllowFrameDrop.
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms693679(v=vs.85).aspx
        /// </summary>
        [DataMember]
        public bool AllowFrameSkipping { get; set; }

        /// <summary>
        /// Corresponds to CODECAPI_AVEncCommonMaxBitRate
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms698046(v=vs.85).aspx
        /// </summary>
        [DataMember]
        public int MaxBitrate { get; set; }

        public static bool operator ==(VideoRateControl left, VideoRateControl right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(VideoRateControl left, VideoRateControl right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj) =>
            this.Equals(obj as VideoRateControl);

        /// <summary>
        /// MaxBitrate is compared in both modes, because under CBR it is the target bitrate.
        /// </summary>
        public bool Equals(VideoRateControl other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;

            var ret = this.Mode == other.Mode &&
                   this.QPMin == other.QPMin &&
                   this.QPMax == other.QPMax &&
                   this.UseConstantBitrate == other.UseConstantBitrate &&
                   this.AllowFrameSkipping == other.AllowFrameSkipping;

            // MaxBitrate matters under VBR and CBR alike.
            if (ret)
                ret = this.MaxBitrate == other.MaxBitrate;

            return ret;
        }

        public override int GetHashCode()
        {
            var hashCode = Mode.GetHashCode();

            hashCode = (hashCode << 2) | (hashCode >> 30);
            hashCode = hashCode + QPMin.GetHashCode();

            hashCode = (hashCode << 2) | (hashCode >> 30);
            hashCode = hashCode + QPMax.GetHashCode();

            hashCode = (hashCode << 2) | (hashCode >> 30);
            hashCode = hashCode + AllowFrameSkipping.GetHashCode();

            hashCode = (hashCode << 2) | (hashCode >> 30);
            hashCode = hashCode + UseConstantBitrate.GetHashCode();

            // MaxBitrate feeds the hash only under VBR. Equal objects share the same flag, so
            // they still hash the same.
            if (!this.UseConstantBitrate)
            {
                hashCode = (hashCode << 2) | (hashCode >> 30);
                hashCode = hashCode + this.MaxBitrate.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Under CBR the max bitrate is left out of the text. The {4} slot then holds an empty string.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "Rate control mode = {0}, QP min = {1}, QP max = {2}, {3}, {4}Allow frame skip = {5}",
                this.Mode,
                this.QPMin,
                this.QPMax,
                this.UseConstantBitrate ? "CBR" : "VBR",
                this.UseConstantBitrate ? string.Empty : "Max bitrate = " + this.MaxBitrate.ToString() + ", ",
                this.AllowFrameSkipping);
        }

        /// <summary>
        /// MaxBitrate is copied in both modes, so the clone compares equal to the original.
        /// </summary>
        public virtual object DeepClone()
        {
            return new VideoRateControl
            {
                Mode = this.Mode,
                QPMin = this.QPMin,
                QPMax = this.QPMax,
                UseConstantBitrate = this.UseConstantBitrate,
                AllowFrameSkipping = this.AllowFrameSkipping,
                MaxBitrate = this.MaxBitrate
            };
        }
    }
}
