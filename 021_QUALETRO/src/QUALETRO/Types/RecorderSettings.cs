namespace QUALETRO.Types
{
    using System;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;
    using ServiceStack;
    using ServiceStack.DataAnnotations;

    /// <summary>
    /// File recorder settings.
    /// </summary>
    [DataContract]
    public class RecorderSettings : IEquatable<RecorderSettings>, IDeepCloneable
    {
        /// <summary>
        /// This is the upper limit for the I-frame interval of fragmented MP4 recordings.
        /// </summary>
        public const int MaxFmp4IFrameInterval = 180;

        /// <summary>
        /// The schedule defaults to the current local minute with seconds cut off, and stops one
        /// hour later. For example, a call at 14:37:52 gives a start of 14:37:00 and a stop of
        /// 15:37:00.
        /// </summary>
        public RecorderSettings()
        {
            var now = DateTime.Now;
            this.StartRecordingTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            this.StopRecordingTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddHours(1);
        }

        /// <summary>
        /// Gets or sets value of the location of the recording directory.
        /// </summary>
        [DataMember]
        public string RecordingPath { get; set; }

        /// <summary>
        /// Gets or sets value of user-specified prefix of the filenames of the recordings. 
        /// </summary>
        [DataMember]
        public string FileNamePrefix { get; set; }

        /// <summary>
        /// Gets or sets value that determines if recording is limited to specified limit.
        /// </summary>
        [DataMember]
        public bool LimitFileDuration { get; set; } = true;

        /// <summary>
        /// Gets or sets value specifying the duration limit of the recording.
        /// </summary>
        [DataMember]
        public TimeSpan MaxFileDuration { get; set; } = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Gets or sets value that defines the user action of the recording.
        /// </summary>
        [DataMember]
        public UserAction UserAction { get; set; }

        /// <summary>
        /// Gets or sets the value of the action button ID when recording is triggered 
        /// by the action button.
        /// </summary>
        [DataMember(IsRequired = false)]
        public ActionButtonID ActionButtonID { get; set; } = ActionButtonID.None;

        /// <summary>
        /// Gets or sets value that determines if recording is scheduled.
        /// </summary>
        [DataMember]
        public bool IsRecordingScheduled { get; set; }

        /// <summary>
        /// Gets or sets value of the start of scheduled recording.
        /// </summary>
        [DataMember]
        public DateTime StartRecordingTime { get; set; }

        /// <summary>
        /// Gets or sets value of the stop of scheduled recording.
        /// </summary>
        [DataMember]
        public DateTime StopRecordingTime { get; set; }

        /// <summary>
        /// Gets or sets the value of the preferred file format for FMP4.
        /// May be ignored if container type is not FMP4.
        /// </summary>
        [DataMember(IsRequired = false)]
        public RecordingFileFormat FileFormat { get; set; } = RecordingFileFormat.MP4;

        /// <summary>
        /// Gets or sets the value of the MP4 muxing type to be chosen depending on
        /// whether camera is live or offline.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool Fmp4Requested { get; set; }

        public static bool operator ==(RecorderSettings left, RecorderSettings right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(RecorderSettings left, RecorderSettings right)
        {
            return !(left == right);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj) =>
            this.Equals(obj as RecorderSettings);

        /// <inheritdoc/>
        public bool Equals(RecorderSettings other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (this.GetType() != other.GetType())
                return false;

            // This block holds the fields that are always compared. The fields after it are
            // compared only when the flag that enables them is set on this object.
            var ret = this.RecordingPath == other.RecordingPath &&
                   this.FileNamePrefix == other.FileNamePrefix &&
                   this.FileFormat == other.FileFormat &&
                   this.LimitFileDuration == other.LimitFileDuration &&
                   this.UserAction == other.UserAction &&
                   this.ActionButtonID == other.ActionButtonID &&
                   this.IsRecordingScheduled == other.IsRecordingScheduled;

            // Fmp4Requested counts only for the MP4 format. For any other format it is ignored.
            if (ret &&
                this.FileFormat == RecordingFileFormat.MP4)
            {
                ret = this.Fmp4Requested == other.Fmp4Requested;
            }

            // MaxFileDuration is compared only when a duration limit is on. Both sides already
            // share the same LimitFileDuration value here.
            if (ret &&
                this.LimitFileDuration)
            {
                ret = this.MaxFileDuration == other.MaxFileDuration;
            }

            // The schedule times matter only for a scheduled recording. Unscheduled settings with
            // different times are still equal.
            if (ret &&
                this.IsRecordingScheduled)
            {
                ret = this.StartRecordingTime == other.StartRecordingTime &&
                      this.StopRecordingTime == other.StopRecordingTime;
            }

            return ret;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // A null or whitespace path hashes to 0. Equals still tells apart null, empty and
            // whitespace, which only causes extra hash collisions.
            var hashCode = string.IsNullOrWhiteSpace(this.RecordingPath) ? 0 : this.RecordingPath.GetHashCode();
            hashCode = (hashCode << 2) | (hashCode >> 30);
            hashCode += string.IsNullOrWhiteSpace(this.FileNamePrefix) ? 0 : this.FileNamePrefix.GetHashCode();
            hashCode = (hashCode << 2) | (hashCode >> 30);
            hashCode += this.LimitFileDuration.GetHashCode();
            hashCode = (hashCode << 2) | (hashCode >> 30);
            hashCode += this.UserAction.GetHashCode();
            hashCode = (hashCode << 2) | (hashCode >> 30);
            hashCode += this.ActionButtonID.GetHashCode();
            hashCode = (hashCode << 2) | (hashCode >> 30);
            hashCode += this.IsRecordingScheduled.GetHashCode();
            hashCode = (hashCode << 2) | (hashCode >> 30);
            hashCode += this.FileFormat.GetHashCode();
            // The hash includes the conditional fields under the same conditions Equals uses, so
            // settings that are equal hash the same.
            if (this.FileFormat == RecordingFileFormat.MP4)
            {
                hashCode = (hashCode << 2) | (hashCode >> 30);
                hashCode += this.Fmp4Requested.GetHashCode();
            }
            else
            {
                // The else branches still rotate, so an ignored field always takes the same step
                // in the hash.
                hashCode = (hashCode << 2) | (hashCode >> 30);
            }
            if (this.LimitFileDuration)
            {
                hashCode = (hashCode << 2) | (hashCode >> 30);
                hashCode = hashCode + this.MaxFileDuration.GetHashCode();
            }
            else
            {
                hashCode = (hashCode << 2) | (hashCode >> 30);
            }
            if (this.IsRecordingScheduled)
            {
                hashCode = (hashCode << 2) | (hashCode >> 30);
                hashCode = hashCode + this.StartRecordingTime.GetHashCode();
                hashCode = (hashCode << 2) | (hashCode >> 30);
                hashCode = hashCode + this.StopRecordingTime.GetHashCode();
            }
            else
            {
                // Rotating by four matches the two two-bit rotations in the scheduled branch.
                hashCode = (hashCode << 4) | (hashCode >> 28);
            }

            return hashCode;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"User action = {this.UserAction}, " +
                $"Action button ID = {this.ActionButtonID}, " +
                $"Path = {(string.IsNullOrWhiteSpace(this.RecordingPath) ? "None" : this.RecordingPath)}, " +
                $"Filename prefix = {(string.IsNullOrWhiteSpace(this.FileNamePrefix) ? "None" : this.FileNamePrefix)} " +
                $"File format = {this.FileFormat} " +
                $"FMP4 option = {this.Fmp4Requested}, " +
                $"File duration limit = {(this.LimitFileDuration ? this.MaxFileDuration.ToString() : "None")}, " +
                $"Scheduled Recording = {(this.IsRecordingScheduled ? "From " + this.StartRecordingTime.ToString("G") + " to " + this.StopRecordingTime.ToString("G") : "None")}";
        }

        /// <inheritdoc/>
        public virtual object DeepClone()
        {
            return DeepClone(new RecorderSettings());
        }

        /// <summary>
        /// The format is set before members are read, so a payload with no FileFormat still ends up
        /// as MP4 and not as the enum's zero value.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            this.FileFormat = RecordingFileFormat.MP4;
        }

        /// <summary>
        /// This fills a target the caller supplies so that subclasses can reuse the copy. A null
        /// target returns null.
        /// </summary>
        protected RecorderSettings DeepClone(RecorderSettings obj)
        {
            if (obj == null) return null;

            obj.RecordingPath = this.RecordingPath;
            obj.FileNamePrefix = this.FileNamePrefix;
            obj.FileFormat = this.FileFormat;
            obj.Fmp4Requested = this.Fmp4Requested;
            obj.LimitFileDuration = this.LimitFileDuration;
            obj.MaxFileDuration = this.MaxFileDuration;
            obj.UserAction = this.UserAction;
            obj.ActionButtonID = this.ActionButtonID;
            obj.IsRecordingScheduled = this.IsRecordingScheduled;
            // DateTime and TimeSpan are value types, so assigning them copies the value.
            obj.StartRecordingTime = this.StartRecordingTime;
            obj.StopRecordingTime = this.StopRecordingTime;

            return obj;
        }
    }
}
