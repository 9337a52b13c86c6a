/*
 * Holds an encoder's info, settings, general data and statistics array as one
 * protobuf-serializable record, comparable by value, hashable and deep-cloneable. It follows the
 * same rules as the decoder record: exact runtime type for equality, element-wise statistics
 * comparison, and cloning through a protected overload that fills a supplied instance.
 */
using System;
using System.Linq;
using Matrox.Utilities;
using ProtoBuf;

namespace Garvevik.Types
{
    [Serializable]
    [ProtoContract]
    public class EncoderContextData : IEquatable<EncoderContextData>, IDeepCloneable
    {
        #region Constructors
        
        /// <summary>
        /// A new instance has a non-null General, while the other three properties stay null until
        /// set.
        /// </summary>
        public EncoderContextData()
        {
            General = new GeneralData();
        }

        #endregion

        #region Properties
        
        [ProtoMember(1)]
        public EncoderInfoData Info { get; set; }

        [ProtoMember(2)]
        public EncoderSettingsData Settings { get; set; }

        [ProtoMember(3)]
        public GeneralData General { get; set; }

        [ProtoMember(4)]
        public EncoderStatistics[] Statistics { get; set; }

        #endregion

        #region Operators
        /// <summary>
        /// Checking left for null first avoids calling Equals on a null reference; null == null is
        /// true.
        /// </summary>
        public static bool operator ==(EncoderContextData left, EncoderContextData right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        public static bool operator !=(EncoderContextData left, EncoderContextData right)
        {
            return !(left == right);
        }

        #endregion
        
        #region Public Methods

        public override bool Equals(object obj)
        {
            return this.Equals(obj as EncoderContextData);
        }

        public bool Equals(EncoderContextData other)
        {

            // Order matters here: null and same-reference checks come first so the cheap cases
            // return before any property is compared.
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // If run-time types are not exactly the same, return false.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            bool result = (Info == other.Info) && (Settings == other.Settings)
                && (General == other.General);

            if (result)
            {
                if (Statistics == null)
                {
                    result = (other.Statistics == null);
                }
                else if (other.Statistics == null)
                {
                    result = false;
                }
                else
                {
                    // Elements are compared pairwise with the default equality comparer, so arrays
                    // holding the same statistics in a different order are unequal.
                    result = Statistics.SequenceEqual(other.Statistics);
                }
            }

            return result;
        }

        public override int GetHashCode()
        {
            // Each non-null part multiplies the running value by 23 before adding its own hash, so
            // the order of parts affects the result; with everything null the hash is 17.
            int hash = 17;

            if (Info != null)
            {
                hash = hash * 23 + Info.GetHashCode();
            }
            if (Settings != null)
            {
                hash = hash * 23 + Settings.GetHashCode();
            }
            if (General != null)
            {
                hash = hash * 23 + General.GetHashCode();
            }
            if (Statistics!=null)
            {
                foreach (EncoderStatistics statistics in Statistics)
                {
                    if (statistics != null)
                    {
                        hash = hash * 23 + statistics.GetHashCode();
                    }
                }
            }

            return hash;

        }

        public virtual object DeepClone()
        {
            return DeepClone(new EncoderContextData());
        }

        /// <summary>
        /// Derived types can pass their own new instance here so the base properties are
        /// deep-copied into it before they add theirs.
        /// </summary>
        protected EncoderContextData DeepClone(EncoderContextData obj)
        {
            if (obj == null)
            {
                return null;
            }
            obj.General = (General != null) ? General.DeepClone() as GeneralData : null;
            obj.Info = (Info != null) ? Info.DeepClone() as EncoderInfoData : null;
            obj.Settings = (Settings != null) ? Settings.DeepClone() as EncoderSettingsData : null;

            if (Statistics != null)
            {
                // Each element is cloned separately, so the copy shares no statistics objects with
                // this instance.
                obj.Statistics = new EncoderStatistics[Statistics.Length];
                for (int i = 0; i < Statistics.Length; i++)
                {
                    EncoderStatistics statistics = Statistics[i];
                    obj.Statistics[i] = (statistics != null) ? statistics.DeepClone() as EncoderStatistics : null;
                }
            }
            else
            {
                obj.Statistics = null;
            }

            return obj;
        }

        #endregion
    }
}
