/*
 * Represents a date and time of day as separate integer fields down to milliseconds, serialized as
 * a data contract and described for ServiceStack API metadata by the Api and ApiMember attributes.
 * One constructor splits a DateTime into these fields, and the DateTime property joins them back
 * together, always as UTC. Equality, hashing and cloning each use all seven fields, from Year down
 * to Millisecond.
 */
namespace QUALETRO.Types
{
    using System;
    using System.Runtime.Serialization;

    using ServiceStack;

    [DataContract]
    [Api("Defines a system time.")]
    public class SystemTime : IEquatable<SystemTime>, IDeepCloneable
    {
        /// <summary>
        /// Leaves every field at 0; such an instance cannot produce a DateTime until Year, Month
        /// and Day hold valid values.
        /// </summary>
        public SystemTime()
        {
        }

        /// <summary>
        /// Copies only the wall-clock components: Kind is not kept and ticks below one millisecond
        /// are dropped. A Local value with Hour 9 comes back from the DateTime property as Hour 9
        /// with Kind Utc, not converted.
        /// </summary>
        public SystemTime(DateTime dateTime)
        {
            this.Year = dateTime.Year;
            this.Month = dateTime.Month;
            this.Day = dateTime.Day;
            this.Hour = dateTime.Hour;
            this.Minute = dateTime.Minute;
            this.Second = dateTime.Second;
            this.Millisecond = dateTime.Millisecond;
        }

        [DataMember]
        [ApiMember(Name = "Year", Description = "The Year.")]
        public int Year { get; set; }

        [DataMember]
        [ApiMember(Name = "Month", Description = "The Month.")]
        public int Month { get; set; }

        [DataMember]
        [ApiMember(Name = "Day", Description = "The Day.")]
        public int Day { get; set; }

        [DataMember]
        [ApiMember(Name = "Hour", Description = "The Hour.")]
        public int Hour { get; set; }

        [DataMember]
        [ApiMember(Name = "Minute", Description = "The Minute.")]
        public int Minute { get; set; }

        [DataMember]
        [ApiMember(Name = "Second", Description = "The Second.")]
        public int Second { get; set; }

        [DataMember]
        [ApiMember(Name = "Millisecond", Description = "The Millisecond.")]
        public int Millisecond { get; set; }

        /// <summary>
        /// Gets the corresponding value for this system time in DateTime format. Note: Kind = <see cref="DateTimeKind.Utc"/>
        /// </summary>
        public DateTime DateTime
        {
            // Builds a new DateTime on every read; fields out of range, such as Month 0 or Day 31
            // in a 30-day month, make the DateTime constructor throw ArgumentOutOfRangeException.
            get
            {
                return new DateTime(Year, Month, Day, Hour, Minute, Second, Millisecond, DateTimeKind.Utc);
            }
        }

        public static bool operator ==(SystemTime left, SystemTime right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;

            return left.Equals(right);
        }

        public static bool operator !=(SystemTime left, SystemTime right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SystemTime);
        }

        /// <summary>
        /// Compares the raw fields rather than the resulting DateTime, so nothing is validated and
        /// even field sets that cannot form a DateTime can be compared.
        /// </summary>
        public bool Equals(SystemTime other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            if (GetType() != other.GetType()) return false;

            return this.Year == other.Year &&
                   this.Month == other.Month &&
                   this.Day == other.Day &&
                   this.Hour == other.Hour &&
                   this.Minute == other.Minute &&
                   this.Second == other.Second &&
                   this.Millisecond == other.Millisecond;
        }

        /// <summary>
        /// Seeds with Year and mixes in each later field by shifting left two bits, ORing in the
        /// value shifted right 30 bits and adding the field. Example: Year 1 gives 1, then Month 2
        /// gives (4 | 0) + 2 = 6.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = this.Year.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + this.Month.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + this.Day.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + this.Hour.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + this.Minute.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + this.Second.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + this.Millisecond.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Fills the supplied obj, which must not be null, with all seven fields and returns it.
        /// </summary>
        public SystemTime DeepClone(SystemTime obj)
        {
            obj.Year = this.Year;
            obj.Month = this.Month;
            obj.Day = this.Day;
            obj.Hour = this.Hour;
            obj.Minute = this.Minute;
            obj.Second = this.Second;
            obj.Millisecond = this.Millisecond;

            return obj;
        }

        /// <summary>
        /// Untyped clone entry point: creates an empty SystemTime and fills it through the typed
        /// overload.
        /// </summary>
        public virtual object DeepClone()
        {
            var returnObject = new SystemTime();
            return DeepClone(returnObject);
        }
    }
}
