namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using ServiceStack;
    using QUALETRO.Types.Extensions;

    /// <summary>
    /// The "ScheduleItem" description.
    /// </summary>
    [DataContract]
    [Api(Description = "A StreamScheduler single item. Based on a week-long representation.")]
    public class ScheduleItem : IEquatable<ScheduleItem>, IDeepCloneable
    {
       /// <summary>
       /// Initializes a new instance of the <see cref="ScheduleItem"/> class.
       /// </summary>
       public ScheduleItem()
       {
          // Both ends start at zero, Monday 00:00:00, so an unset item spans no time.
          StartInterval = TimeSpan.FromSeconds(0);
          EndInterval = TimeSpan.FromSeconds(0);
       }

        /// <summary>
        /// Streaming item.
        /// </summary>
        [DataMember]
        [ApiMember(Name = nameof(StreamItem), Description = "The Stream item described by this Schedule Item. The ScheduleItem.StreamItem can be a FileReader, a NetReceiver, or a PlayList module.", IsRequired = true)]
        public IStreamItem StreamItem { get; set; }

        /// <summary>
        /// Defines the start period of the period since Monday 00:00:00.
        /// </summary>
        [DataMember]
        [ApiMember(Name = nameof(StartInterval), Description = "Stream item Start interval timespan since Monday 00:00:00.", IsRequired = true)]
        public TimeSpan StartInterval { get; set; }

        /// <summary>
        /// Defines the end period of the period since Monday 00:00:00.
        /// </summary>
        [DataMember]
        [ApiMember(Name = nameof(EndInterval), Description = "Stream item End interval timespan since Monday 00:00:00.", IsRequired = true)]
        public TimeSpan EndInterval { get; set; }

        /// <inheritdoc/>
        public static bool operator ==(ScheduleItem left, ScheduleItem right)
        {
            // Reference check first covers both-null and the same instance.
            if ((object)left == (object)right)
            {
                return true;
            }

            if ((object)left == null || (object)right == null)
            {
                return false;
            }

            return left.Equals(right);
        }

        /// <inheritdoc/>
        public static bool operator !=(ScheduleItem left, ScheduleItem right)
        {
            return !(left == right);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return Equals(obj as ScheduleItem);
        }

        /// <inheritdoc/>
        public bool Equals(ScheduleItem other)
        {
            // The null check comes before the reference check, so a null argument returns false
            // without a type test.
            if ((object)other == null)
            {
                return false;
            }

            if ((object)this == other)
            {
                return true;
            }

            // Exact runtime types must match, so a derived item never equals a base item with the
            // same fields.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // StreamItem is compared with its own Equals, so a deep clone with the same content
            // compares equal.
            return object.Equals(this.StreamItem, other.StreamItem) && this.StartInterval == other.StartInterval && this.EndInterval == other.EndInterval;
        }

        /// <summary>
        /// /// <see cref="object"/>
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Each step rotates the running hash left by 2 bits and adds the next field, so field
            // order matters; a null StreamItem contributes 0.
            var hash = this.StreamItem?.GetHashCode() ?? 0;
            hash = (hash << 2 | hash >> 30) + this.StartInterval.GetHashCode();
            hash = (hash << 2 | hash >> 30) + this.EndInterval.GetHashCode();
            return hash;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // A null StreamItem prints as "None"; intervals use the invariant TimeSpan format, for
            // example "1.02:00:00" for Tuesday 02:00.
            return string.Format(CultureInfo.InvariantCulture, " StreamItem = {0}, StartInterval = {1}, EndInterval = {2}", this.StreamItem?.ToString() ?? "None", this.StartInterval.ToString(), this.EndInterval.ToString());
        }

        #region Implementation of IDeepCloneable

        /// <inheritdoc/>
        public virtual object DeepClone()
        {
            return DeepClone(new ScheduleItem());
        }

        /// <summary>
        /// /// Implementation of <see cref="ICloneable.Clone" /> object cloning method.
        /// </summary>
        /// <returns>The cloned object.</returns>
        protected ScheduleItem DeepClone(ScheduleItem obj)
        {
            // A null target yields null instead of throwing.
            if (obj == null)
                return null;

            obj.StreamItem = this.StreamItem?.DeepCloneInferred();
            obj.StartInterval = this.StartInterval;
            obj.EndInterval = this.EndInterval;
            return obj;
        }

        #endregion
    }
}
