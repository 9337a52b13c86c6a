/*
 * Holds the settings of a video capture: user action, pixel format, EDID override and
 * pass-through, action button, and an optional periodic snapshot with its period, format and
 * width. Equals and GetHashCode look at the snapshot fields only while EnablePeriodicSnapshot is
 * true, which keeps the two consistent. DeepClone copies every field into a new instance, and
 * OnDeserializing resets EDIDOverride before a payload is read.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    ///     Video capture settings module.
    /// </summary>
    [DataContract]
    public class VideoCaptureSettings : IEquatable<VideoCaptureSettings>, IDeepCloneable
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="VideoCaptureSettings"/> class.
        /// </summary>
        public VideoCaptureSettings()
        {
            // These are the defaults for a new instance. DataContractSerializer skips
            // constructors, so a deserialized instance does not get them, except that
            // OnDeserializing sets EDIDOverride to empty.
            UserAction = UserAction.Stop;
            PixelFormat = PixelFormat.YUV420_8bits;
            EDIDOverride = string.Empty;
            DisableEDIDPassThrough = false;
            ActionButtonID = ActionButtonID.Invalid;
            EnablePeriodicSnapshot = false;
            // The snapshot defaults matter only once EnablePeriodicSnapshot is turned on: every 2
            // seconds, PNG, width 192.
            SnapshotPeriod = TimeSpan.FromSeconds(2);
            SnapshotFormat = ImageFileFormat.PNG;
            SnapshotWidth = 192u;
        }

        /// <summary>
        ///     User action.
        /// </summary>
        [DataMember]
        public UserAction UserAction { get; set; }
        /// <summary>
        ///     Pixel format.
        /// </summary>
        [DataMember]
        public PixelFormat PixelFormat { get; set; }
        /// <summary>
        ///     Get or set the EDID Override.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string EDIDOverride { get; set; }

        /// <summary>
        ///     Redirect the EDID to the IPv6 UDP broadcasting
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool DisableEDIDPassThrough { get; set; }

        /// <summary>
        ///     Get or set the assign ActionButtonID.
        /// </summary>
        [DataMember(IsRequired = false)]
        public ActionButtonID ActionButtonID { get; set; }

        /// <summary>
        ///     To enable the periodic snapshot
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool EnablePeriodicSnapshot { get; set; }

        /// <summary>
        ///     Thee periodic snapshot time interval. in Sec.
        /// </summary>
        [DataMember(IsRequired = false)]
        public TimeSpan SnapshotPeriod { get; set; }

        /// <summary>
        ///     the filw format of Snapshot.
        /// </summary>
        [DataMember(IsRequired = false)]
        public ImageFileFormat SnapshotFormat { get; set; }

        /// <summary>
        ///     The resolution of the snapshot.
        /// </summary>
        [DataMember(IsRequired = false)]
        public uint SnapshotWidth { get; set; }

        /// <inheritdoc />
        public static bool operator ==(VideoCaptureSettings left, VideoCaptureSettings right)
        {
            // The same reference, including two nulls, is equal; a single null is unequal;
            // otherwise Equals decides.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if ((left is null) || (right is null))
            {
                return false;
            }

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(VideoCaptureSettings left, VideoCaptureSettings right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as VideoCaptureSettings);

        /// <inheritdoc />
        public bool Equals(VideoCaptureSettings other)
        {
            if(other is null)
            {
                return false;
            }

            if(ReferenceEquals(this, other))
            {
                return true;
            }

            // Exact runtime type comparison, so a derived settings object never equals a base one.
            if(GetType() != other.GetType())
            {
                return false;
            }

            // The enable flag is compared here, so both sides agree on it before the snapshot
            // fields are checked below, which keeps the test symmetric.
            bool equal = (UserAction == other.UserAction) &&
                        (PixelFormat == other.PixelFormat) &&
                        (EDIDOverride == other.EDIDOverride) &&
                        (DisableEDIDPassThrough == other.DisableEDIDPassThrough) &&
                        (ActionButtonID == other.ActionButtonID) &&
                        (EnablePeriodicSnapshot == other.EnablePeriodicSnapshot);

            // With snapshots off, the snapshot fields are ignored: two instances that differ only
            // in SnapshotPeriod, 2 s versus 5 s, compare equal.
            if (equal && EnablePeriodicSnapshot)
            {
                equal = (SnapshotPeriod == other.SnapshotPeriod) &&
                        (SnapshotFormat == other.SnapshotFormat) &&
                        (SnapshotWidth == other.SnapshotWidth);
            }

            return equal;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Seeds the hash with UserAction. Each later field is folded in by shifting left two,
            // ORing in the top two bits and adding that field's hash.
            int hash = UserAction.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += PixelFormat.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            // A null, empty or whitespace-only EDIDOverride adds 0, so EDIDOverride needs no null
            // check before hashing.
            hash += string.IsNullOrWhiteSpace(EDIDOverride) ? 0 : EDIDOverride.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += DisableEDIDPassThrough.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += ActionButtonID.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += EnablePeriodicSnapshot.GetHashCode();

            // Mirrors Equals: the snapshot fields enter the hash only when snapshots are enabled,
            // so instances that Equals treats as equal get the same hash.
            if (EnablePeriodicSnapshot)
            {
                hash = (hash << 2) | (hash >> (32-2));
                hash += SnapshotPeriod.GetHashCode();
    
                hash = (hash << 2) | (hash >> (32-2));
                hash += SnapshotFormat.GetHashCode();
    
                hash = (hash << 2) | (hash >> (32-2));
                hash += SnapshotWidth.GetHashCode();
            }
            return hash;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // A blank EDID override prints as "None", and the snapshot details are appended only
            // when snapshots are enabled.
            string rtn = string.Format(CultureInfo.InvariantCulture, "User action = {0}, Pixel format = {1}, EDID override = {2}, disable EDID pass through = {3}, Action button = {4}, Periodic snapshot = {5}", 
                UserAction, PixelFormat, string.IsNullOrWhiteSpace(EDIDOverride) ? "None" : EDIDOverride, DisableEDIDPassThrough, ActionButtonID, EnablePeriodicSnapshot);
            
            if (EnablePeriodicSnapshot)
            {
                rtn += string.Format(CultureInfo.InvariantCulture, ", period = {0}, Format = {1}, Width = {2}",
                    SnapshotPeriod, SnapshotFormat, SnapshotWidth);
            }
            return rtn;
        }

        /// <inheritdoc />
        public virtual object DeepClone() => DeepClone(new VideoCaptureSettings());

        /// <summary>
        ///     We clear out the EDID.
        /// </summary>
        /// <param name="context">The context.</param>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // Runs before members are read. The constructor is skipped and EDIDOverride is
            // optional, so a payload without it leaves an empty string rather than null.
            EDIDOverride = string.Empty;
        }

        /// <summary>
        ///     Duplicates an instance of <see cref="VideoCaptureSettings" />.
        /// </summary>
        /// <param name="obj">The item to copy.</param>
        /// <returns>A copy of the item.</returns>
        protected VideoCaptureSettings DeepClone(VideoCaptureSettings obj)
        {
            // This is reached with null only from a derived caller; the public DeepClone always
            // passes a new instance.
            if (obj == null)
            {
                return null;
            }

            // Copies the snapshot fields even when snapshots are disabled, so enabling snapshots
            // on the clone brings back the same period, format and width.
            obj.UserAction = UserAction;
            obj.PixelFormat = PixelFormat;
            obj.EDIDOverride = EDIDOverride;
            obj.DisableEDIDPassThrough = DisableEDIDPassThrough;
            obj.ActionButtonID = ActionButtonID;
            obj.EnablePeriodicSnapshot = EnablePeriodicSnapshot;
            obj.SnapshotPeriod = SnapshotPeriod;
            obj.SnapshotFormat = SnapshotFormat;
            obj.SnapshotWidth = SnapshotWidth;

            return obj;
        }
    }
}
