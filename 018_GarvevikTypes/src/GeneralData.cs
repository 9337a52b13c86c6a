/*
 * Carries general device bookkeeping as a protobuf-serializable object with value equality,
 * hashing and deep copying: a boot partition choice, six long mark values and a system time.
 * Equality and the hash both cover the partition and the six marks but not Time, so two instances
 * that differ only in Time are equal and hash alike. DeepClone creates a new instance and fills it
 * through a protected overload, copying values directly and cloning Time.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;
using Matrox.Utilities;

namespace Garvevik.Types
{
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "We specifically don't derive from this class. Implementing the Equals and GetHashCode per MS guidelines adds a lot of complexity for a small class with non standard relationships that do not derive from this class.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", Justification = "Need a parameter and property with the same name to support deep clone idiom. This warning should really be a suppressed only warning.")]
    [Serializable]
    [ProtoContract]
    public class GeneralData : IEquatable<GeneralData>, IDeepCloneable
    {
        /// <summary>
        /// Time starts as a SystemTime built from DateTime.MinValue, not as null.
        /// </summary>
        public GeneralData()
        {
            Time = new SystemTime( DateTime.MinValue );
        }

        #region Protobuf fields
        [ProtoMember( 1 )]
        public PartitionSelect BootPartition { get; set; }

        [ProtoMember( 2 )]
        public long InfoMark { get; set; }

        [ProtoMember( 3 )]
        public long SettingsMark { get; set; }

        [ProtoMember( 4 )]
        public long StatisticsMark { get; set; }

        [ProtoMember( 5 )]
        public long BootMark { get; set; }

        [ProtoMember( 6 )]
        public long GeneralMark { get; set; }

        [ProtoMember( 7 )]
        public long UserAccountMark { get; set; }

        /// <summary>
        /// Time is serialized with tag 8 but takes no part in Equals or GetHashCode.
        /// </summary>
        [ProtoMember( 8 )]
        public SystemTime Time { get; set; }
        #endregion

        #region Equality/GetHashCode
        /// <summary>
        /// A null left operand equals only a null right operand; otherwise Equals decides.
        /// </summary>
        public static bool operator ==( GeneralData left, GeneralData right )
        {
            if( ReferenceEquals( left, null ) )
            {
                return ReferenceEquals( right, null );
            }

            return left.Equals( right );
        }

        public static bool operator !=( GeneralData left, GeneralData right )
        {
            return !( left == right );
        }

        /// <summary>
        /// The as cast turns an object of any other type into null, which the typed Equals answers
        /// with false.
        /// </summary>
        public override bool Equals( object obj )
        {
            return Equals( obj as GeneralData );
        }
        public bool Equals( GeneralData other )
        {
            if( ReferenceEquals( other, null ) )
            {
                return false;
            }

            if( ReferenceEquals( this, other ) )
            {
                return true;
            }

            // An exact type match is required, so a derived instance never equals a plain
            // GeneralData.
            if( GetType() != other.GetType() )
            {
                return false;
            }            

            return
                ( BootPartition == other.BootPartition ) &&
                ( InfoMark == other.InfoMark ) &&
                ( SettingsMark == other.SettingsMark ) &&
                ( StatisticsMark == other.StatisticsMark ) &&
                ( BootMark == other.BootMark ) &&
                ( GeneralMark == other.GeneralMark ) &&
                ( UserAccountMark == other.UserAccountMark );
        }

        public override int GetHashCode()
        {
            // The hash is seeded at 17, and each of the seven members that Equals compares is
            // added after the running value is multiplied by 23.
            int hash = 17;
            hash = hash * 23 + BootPartition.GetHashCode();
            hash = hash * 23 + InfoMark.GetHashCode();
            hash = hash * 23 + SettingsMark.GetHashCode();
            hash = hash * 23 + StatisticsMark.GetHashCode();
            hash = hash * 23 + BootMark.GetHashCode();
            hash = hash * 23 + GeneralMark.GetHashCode();
            hash = hash * 23 + UserAccountMark.GetHashCode();
            return hash;            
        }
#endregion

        #region IDeepCloneable Members
        
        /// <summary>
        /// The method is virtual, so a derived class can override it and pass its own instance to
        /// the protected overload.
        /// </summary>
        public virtual object DeepClone()
        {
            return DeepClone( new GeneralData() );
        }

        protected GeneralData DeepClone( GeneralData obj )
        {
            // A null target yields null instead of an exception.
            if( obj == null )
            {
                return null;
            }

            obj.BootPartition = BootPartition;
            obj.InfoMark = InfoMark;
            obj.SettingsMark = SettingsMark;
            obj.StatisticsMark = StatisticsMark;
            obj.BootMark = BootMark;
            obj.GeneralMark = GeneralMark;
            obj.UserAccountMark = UserAccountMark;
            // Time is cloned through its own DeepClone, so the copy does not share it with the
            // source; a null Time stays null.
            obj.Time = Time != null ? Time.DeepClone() as SystemTime : null;

            return obj;
        }
        #endregion
    }
}
