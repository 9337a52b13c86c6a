/*
 * Stores a calendar date and time to whole seconds as six separate integers, serialized under tags
 * 1 to 6, and converts to and from DateTime. The DateTime constructor copies the components and
 * drops fractions of a second and the DateTime kind. The DateTime property rebuilds a value from
 * the six integers on every read. Equality and hashing use all six, and the type has no ToString
 * override.
 */
using System;

using ProtoBuf;

namespace Garvevik.Types
{
    [ProtoBuf.ProtoContractAttribute()]
    [System.Serializable()]
    public class SystemTime : System.IEquatable<SystemTime>, Matrox.Utilities.IDeepCloneable
    {
        #region Constructors

        /// <summary>
        /// Leaves all six components at 0. Reading the DateTime property on such an instance
        /// throws, because month and day 0 are out of range.
        /// </summary>
        public SystemTime()
        {
        }

        /// <summary>
        /// A value of 14:05:30.750 is stored as hour 14, minute 5 and second 30. The 750 ms and the
        /// kind are lost, so converting back gives 14:05:30 with kind Unspecified.
        /// </summary>
        public SystemTime(DateTime dateTime)
        {
            Year = dateTime.Year;
            Month = dateTime.Month;
            Day = dateTime.Day;
            Hour = dateTime.Hour;
            Minute = dateTime.Minute;
            Second = dateTime.Second;
        }

        #endregion // Constructors
        
		#region Properties

		[ProtoBuf.ProtoMemberAttribute(1)]
        public int Year {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(2)]
        public int Month {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(3)]
        public int Day {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(4)]
        public int Hour {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(5)]
        public int Minute {
            get;
            set;
        }

        [ProtoBuf.ProtoMemberAttribute(6)]
        public int Second {
            get;
            set;
        }

        /// <summary>
        /// Components outside DateTime's ranges, such as month 13, day 31 in a 30-day month or the
        /// all-zero default, make the constructor throw ArgumentOutOfRangeException. Nothing
        /// validates them when they are set.
        /// </summary>
        public DateTime DateTime
        {
            get { return new DateTime(Year, Month, Day, Hour, Minute, Second); }
        }

        #endregion // Properties

		#region Public Methods

		/// <summary>
		/// Handles a null left operand before calling Equals. Two nulls are equal, and null against
		/// an instance is not.
		/// </summary>
		public static bool operator ==(SystemTime left, SystemTime right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(SystemTime left, SystemTime right)
        {
            return !(left == right);
        }

        public override bool Equals(Object obj)
        {
            return (Equals(obj as SystemTime));
        }

        public bool Equals(SystemTime other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // An exact type match is required, so a derived instance never equals a base one with
            // the same components.
            if (GetType() != other.GetType())
                return false;

            // Compares stored components, not instants. No time zone is stored, so the same
            // wall-clock reading from two zones counts as equal.
            return (Year == other.Year) &&
                   (Month == other.Month) &&
                   (Day == other.Day) &&
                   (Hour == other.Hour) &&
                   (Minute == other.Minute) &&
                   (Second == other.Second);
        }

        public override int GetHashCode()
        {
            int hash = 17;

            // Components are folded in from Year to Second, the same order Equals checks them.
            hash = hash * 23 + Year.GetHashCode();
            hash = hash * 23 + Month.GetHashCode();
            hash = hash * 23 + Day.GetHashCode();
            hash = hash * 23 + Hour.GetHashCode();
            hash = hash * 23 + Minute.GetHashCode();
            hash = hash * 23 + Second.GetHashCode();

            return hash;
        }
        #endregion // Public Methods

        #region Deep Cloning

        public virtual object DeepClone()
        {
            return DeepClone(new SystemTime());
        }

        /// <summary>
        /// Copies all six components into obj and returns it, and a null obj yields null. A derived
        /// type can pass its own new instance here.
        /// </summary>
        protected SystemTime DeepClone(SystemTime obj)
        {
            if (obj == null)
            {
                return null;
            }

            obj.Year = Year;
            obj.Month = Month;
            obj.Day = Day;
            obj.Hour = Hour;
            obj.Minute = Minute;
            obj.Second = Second;

            return obj;
        }
        #endregion
    }
}
