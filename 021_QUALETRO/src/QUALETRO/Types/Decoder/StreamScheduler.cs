/*
 * Describes a scheduler pipeline module: a list of ScheduleItem entries, a fallback stream item
 * and a delay before the fallback starts, with an output link to a Decoder. Equality compares the
 * base state, the schedule item by item, the fallback and the delay. Hashing uses the schedule,
 * fallback and delay but not the base hash. Cloning copies the schedule and the fallback deeply,
 * so the clone shares no mutable entries with its source.
 */
namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using ServiceStack;
    using QUALETRO.Types.Extensions;

    /// <summary>
    /// Defines the <see cref="StreamScheduler" />.
    /// </summary>
    [DataContract]
    [Api(Description = "The StreamScheduler Pipeline module.")]
    public class StreamScheduler : ModuleBase<StreamSchedulerSettings>, IOutModule, IModule, IDeepCloneable, IEquatable<IModule>, IEquatable<StreamScheduler>, IStream
    {
        /// <summary>
        /// A new scheduler has an empty schedule and a zero fallback delay, and FallbackStreamItem
        /// is null.
        /// </summary>
        public StreamScheduler()
        {
            ScheduleList = new List<ScheduleItem>();
            FallbackStartDelay = TimeSpan.FromSeconds(0d);
        }

        [DataMember]
        [ApiMember(Name = "Out", Description = "The module connected at the output of this module. The StreamScheduler.Out can only be a Decoder module.")]
        public IModule Out { get; set; }

        [DataMember]
        [ApiMember(Name = "ScheduleList", Description = "A collection of ScheduleItem that this stream scheduler should schedule.", AllowMultiple = true)]
        public List<ScheduleItem> ScheduleList { get; set; }

        [DataMember]
        [IgnoreDataMember]
        public IStreamItem FallbackStreamItem { get; set; }

        [DataMember]
        [IgnoreDataMember]
        public TimeSpan FallbackStartDelay { get; set; }

        public static bool operator ==(StreamScheduler left, StreamScheduler right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left is null || right is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(StreamScheduler left, StreamScheduler right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StreamScheduler);
        }

        /// <summary>
        /// Accepts any IModule, returns false unless the runtime type is exactly StreamScheduler,
        /// and then uses the typed overload.
        /// </summary>
        public override bool Equals(IModule other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            return Equals(other as StreamScheduler);
        }

        public bool Equals(StreamScheduler other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // ScheduleList is compared item by item and FallbackStreamItem through Equals.
            return base.Equals(other)
                && (ScheduleList == other.ScheduleList
                    || (ScheduleList != null && other.ScheduleList != null && ScheduleList.SequenceEqual(other.ScheduleList)))
                && Equals(FallbackStreamItem, other.FallbackStreamItem)
                && FallbackStartDelay == other.FallbackStartDelay;
        }

        public override int GetHashCode()
        {
            // This throws if ScheduleList has been set to null. The list hash is combined from
            // the hashes of its items.
            int hashCode = 0;
            foreach (var item in ScheduleList)
            {
                // A polynomial hash over the items in list order: item hashes 5 and 7 give 0*31+5
                // = 5 and then 5*31+7 = 162. A null item adds 0, and overflow wraps.
                hashCode = unchecked((hashCode * 31) + (item?.GetHashCode() ?? 0));
            }

            // The same shift-and-add step used elsewhere here folds in the fallback item, with 0
            // when it is null, and then the delay.
            hashCode = (hashCode << 2 | hashCode >> 30) + (FallbackStreamItem?.GetHashCode() ?? 0);
            hashCode = (hashCode << 2 | hashCode >> 30) + FallbackStartDelay.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            // ScheduleList is printed with List's own ToString, which gives its type name and not
            // its items; a null list throws here.
            return base.ToString() + string.Format(
                CultureInfo.InvariantCulture,
                ", Output = {0}, ScheduleList = {1}, FallbackStreamItem = {2}, FallbackStartDelay = {3}",
                Out?.ModuleID.ToString() ?? "None",
                ScheduleList.ToString(),
                FallbackStreamItem?.ToString() ?? "None",
                FallbackStartDelay);
        }

        public override object DeepClone()
        {
            return DeepClone(new StreamScheduler());
        }

        /// <summary>
        /// True only for the Out endpoint when the type is exactly Decoder.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            return endPoint != ModuleEndpoint.In && endPoint == ModuleEndpoint.Out && moduleType == typeof(Decoder);
        }

        protected StreamScheduler DeepClone(StreamScheduler obj)
        {
            if (obj == null)
            {
                return null;
            }

            base.DeepClone(obj);

            // The clone gets a new list, and each schedule item is cloned deeply; a null item
            // throws.
            obj.ScheduleList = new List<ScheduleItem>();
            foreach (var item in ScheduleList)
            {
                obj.ScheduleList.Add(item.DeepClone() as ScheduleItem);
            }

            // A null fallback stays null. Otherwise DeepCloneableExtensions.DeepCloneInferred
            // clones it.
            obj.FallbackStreamItem = FallbackStreamItem == null ? null : DeepCloneableExtensions.DeepCloneInferred(FallbackStreamItem);
            obj.FallbackStartDelay = FallbackStartDelay;
            return obj;
        }
    }
}
