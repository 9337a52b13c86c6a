/*
 * Holds the per-source video processing settings: source, destination and clipping rectangles,
 * scaling, frame-rate divider, opacity, pivot, flip, z order, an optional synchronization group
 * and ProcAmps video parameters. Equals compares every field, and GetHashCode folds the same
 * fields in with a shift-and-add step. DeepClone copies the rectangles and ProcAmps through their
 * own DeepClone and copies the rest by value. ToString turns null rectangles, a divider of 1 and
 * an opacity of 0 or 1000 into readable words.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    ///     Video procssor source settings module.
    /// </summary>
    [DataContract]
    public class VideoProcessorSourceSettings : IEquatable<VideoProcessorSourceSettings>, IDeepCloneable
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="VideoProcessorSourceSettings"/> class.
        /// </summary>
        public VideoProcessorSourceSettings()
        {
            // The rectangles are left null, and ToString reads null regions as all source, all
            // destination and no clipping.
            ScalingType = ScalingType.ScaleToFitAllContent;
            // A divider of 1 prints as all frames; a divider of 3 would print as 1 every 3.
            FrameRateDivider = 1;
            // ToString prints 1000 as opaque and 0 as transparent; any other value prints as its
            // number, for example 500.
            SourceOpacity = 1000;
            Pivot = Pivot.None;
            Flip = Flip.None;
            ZOrder = 0;
            // Null means no synchronization group, and ToString prints it as None.
            SynchronizationGroupID = null;
            // ProcAmps starts as a new object; if it is later set to null, ToString prints
            // Missing!.
            ProcAmps = new ProcAmps();
        }

        /// <summary>
        ///     Source region.
        /// </summary>
        [DataMember]
        public Rectangle SourceRegion { get; set; }
        /// <summary>
        ///     Destination region.
        /// </summary>
        [DataMember]
        public Rectangle DestinationRegion { get; set; }
        /// <summary>
        ///     Deswtination clipping region.
        /// </summary>
        [DataMember]
        public Rectangle DestinationClippingRegion { get; set; }
        /// <summary>
        ///     Scaling type.
        /// </summary>
        [DataMember]
        public ScalingType ScalingType { get; set; }
        /// <summary>
        ///     Frame rate divider.
        /// </summary>
        [DataMember]
        public int FrameRateDivider { get; set; }
        /// <summary>
        ///     Source opacity.
        /// </summary>
        [DataMember]
        public int SourceOpacity { get; set; }
        /// <summary>
        ///     Pivot.
        /// </summary>
        [DataMember]
        public Pivot Pivot { get; set; }
        /// <summary>
        ///     Flip.
        /// </summary>
        [DataMember]
        public Flip Flip { get; set; }
        /// <summary>
        ///     Z order.
        /// </summary>
        [DataMember]
        public int ZOrder { get; set; }
        /// <summary>
        ///     Synchronization ID
        /// </summary>
        [DataMember]
        public int? SynchronizationGroupID { get; set; }
        /// <summary>
        ///     Video parameters.
        /// </summary>
        [DataMember]
        public ProcAmps ProcAmps { get; set; }

        /// <inheritdoc />
        public static bool operator ==(VideoProcessorSourceSettings left, VideoProcessorSourceSettings right)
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
        public static bool operator !=(VideoProcessorSourceSettings left, VideoProcessorSourceSettings right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as VideoProcessorSourceSettings);

        /// <inheritdoc />
        public bool Equals(VideoProcessorSourceSettings other)
        {
            if(other is null)
            {
                return false;
            }

            if(ReferenceEquals(this, other))
            {
                return true;
            }

            // Exact runtime type comparison, so derived settings never equal a base instance.
            if(GetType() != other.GetType())
            {
                return false;
            }

            // Rectangles and ProcAmps are compared through their types' == operators. The
            // synchronization ID needs both checks: null and 0 share a GetValueOrDefault of 0 but
            // differ in HasValue, so null versus 0 is unequal.
            return (SourceRegion == other.SourceRegion) &&
                    (DestinationRegion == other.DestinationRegion) &&
                    (DestinationClippingRegion == other.DestinationClippingRegion) &&
                    (ScalingType == other.ScalingType) &&
                    (FrameRateDivider == other.FrameRateDivider) &&
                    (SourceOpacity == other.SourceOpacity) &&
                    (Pivot == other.Pivot) &&
                    (Flip == other.Flip) &&
                    (ZOrder == other.ZOrder) &&
                    (SynchronizationGroupID.GetValueOrDefault() == other.SynchronizationGroupID.GetValueOrDefault()) &&
                    (SynchronizationGroupID.HasValue == other.SynchronizationGroupID.HasValue) &&
                    (ProcAmps == other.ProcAmps);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // A null region adds 0, as do a null sync ID or null ProcAmps below. Each further
            // field is folded in by shifting left two, ORing in the top bits and adding.
            int hash = SourceRegion?.GetHashCode() ?? 0;

            hash = (hash << 2) | (hash >> (32-2));
            hash += DestinationRegion?.GetHashCode() ?? 0;

            hash = (hash << 2) | (hash >> (32-2));
            hash += DestinationClippingRegion?.GetHashCode() ?? 0;
            
            hash = (hash << 2) | (hash >> (32-2));
            hash += ScalingType.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += FrameRateDivider.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += SourceOpacity.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += Pivot.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += Flip.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            hash += ZOrder.GetHashCode();

            hash = (hash << 2) | (hash >> (32-2));
            // A null ID and an ID of 0 both add 0 here; Equals still tells them apart, which a
            // hash is allowed to do.
            hash += SynchronizationGroupID?.GetHashCode() ?? 0;

            hash = (hash << 2) | (hash >> (32-2));
            hash += ProcAmps?.GetHashCode() ?? 0;

            return hash;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // A switch expression maps an opacity of 0 to transparent and 1000 to opaque, and the
            // divider reads 1 every N for any N other than 1.
            return string.Format(CultureInfo.InvariantCulture,
                "Source region = {0}, Destination region = {1}, Destination clipping = {2}, Scaling = {3}, Frame rate divider = {4}, Transparency = {5}, Pivot = {6}, Flip = {7}, Z Order = {8}, Sync ID = {9}, ProcAmps = {10}",
                SourceRegion?.ToString() ?? "all source", 
                DestinationRegion?.ToString() ?? "all destination",
                DestinationClippingRegion?.ToString() ?? "none",
                ScalingType,
                FrameRateDivider == 1 ? "all frames" : $"1 every {FrameRateDivider.ToString()}",
                SourceOpacity switch { 0 => "transparent", 1000 => "opaque", _ => SourceOpacity.ToString() },
                Pivot,
                Flip,
                ZOrder,
                SynchronizationGroupID?.ToString() ?? "None",
                ProcAmps?.ToString() ?? "Missing!");
        }

        /// <inheritdoc />
        public virtual object DeepClone() => DeepClone(new VideoProcessorSourceSettings());

        /// <summary>
        ///     Duplicates an instance of <see cref="VideoProcessorSourceSettings" />.
        /// </summary>
        /// <param name="obj">The item to copy.</param>
        /// <returns>A copy of the item.</returns>
        protected VideoProcessorSourceSettings DeepClone(VideoProcessorSourceSettings obj)
        {
            // This is reached with null only from a derived caller; the public DeepClone always
            // supplies a new instance.
            if (obj == null)
            {
                return null;
            }

            // The rectangles are cloned through their DeepClone so the copy does not share them; a
            // null region stays null.
            obj.SourceRegion = SourceRegion?.DeepClone() as Rectangle;
            obj.DestinationRegion = DestinationRegion?.DeepClone() as Rectangle;
            obj.DestinationClippingRegion = DestinationClippingRegion?.DeepClone() as Rectangle;
            obj.ScalingType = ScalingType;
            obj.FrameRateDivider = FrameRateDivider;
            obj.SourceOpacity = SourceOpacity;
            obj.Pivot = Pivot;
            obj.Flip = Flip;
            obj.ZOrder = ZOrder;
            // An int? is a value type, so the assignment copies it.
            obj.SynchronizationGroupID = SynchronizationGroupID;
            // ProcAmps is cloned the same way; a clone of another type would become null through
            // the as cast.
            obj.ProcAmps = ProcAmps?.DeepClone() as ProcAmps;

            return obj;
        }
    }
}
