/*
 * Holds a decoder's info, settings, general data and statistics array as one protobuf-serializable
 * record, with value equality, a matching hash code and deep cloning. Equals and GetHashCode walk
 * the same four properties, and DeepClone fills a fresh instance through the protected overload.
 */
using System;
using System.Linq;
using Matrox.Utilities;
using ProtoBuf;

namespace Garvevik.Types
{
    [Serializable]
    [ProtoContract]
    public class DecoderContextData : IEquatable<DecoderContextData>, IDeepCloneable
    {
        #region Constructors
        
        /// <summary>
        /// Only General is created up front; Info, Settings and Statistics start null, and every
        /// method below tolerates those nulls.
        /// </summary>
        public DecoderContextData()
        {
            General = new GeneralData();
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// The ProtoMember numbers are protobuf field tags; changing one stops data written under
        /// the old tag from being read back into this property.
        /// </summary>
        [ProtoMember(1)]
        public DecoderInfoData Info { get; set; }

        [ProtoMember(2)]
        public DecoderSettingsData Settings { get; set; }

        [ProtoMember(3)]
        public GeneralData General { get; set; }

        [ProtoMember(4)]
        public DecoderStatistics[] Statistics { get; set; }

        #endregion

        #region Operators
        /// <summary>
        /// Two nulls compare equal, and a null left side equals only null; otherwise the instance
        /// Equals decides, and it returns false for a null right side.
        /// </summary>
        public static bool operator ==(DecoderContextData left, DecoderContextData right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        public static bool operator !=(DecoderContextData left, DecoderContextData right)
        {
            return !(left == right);
        }

        #endregion
        
        #region Public Methods

        public override bool Equals(object obj)
        {
            return this.Equals(obj as DecoderContextData);
        }

        public bool Equals(DecoderContextData other)
        {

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

            // Info, Settings and General use their own types' == operators; Statistics is checked
            // only when all three match.
            bool result = (Info == other.Info) && (Settings == other.Settings)
                && (General == other.General);

            if (result)
            {
                // Two null arrays are equal and null against non-null is not; otherwise
                // SequenceEqual needs the same length and equal elements in the same order.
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
                    result = Statistics.SequenceEqual(other.Statistics);
                }
            }

            return result;
        }

        public override int GetHashCode()
        {
            // Seeds with 17 and folds each non-null part in as hash * 23 + part, so with only
            // General set the result is 17 * 23 + General.GetHashCode(). Null parts and null array
            // elements are skipped.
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
                foreach (DecoderStatistics statistics in Statistics)
                {
                    if (statistics != null)
                    {
                        hash = hash * 23 + statistics.GetHashCode();
                    }
                }
            }

            return hash;

        }

        /// <summary>
        /// No DeepClone is called here, so any copying depends on ContextData's setters.
        /// </summary>
        public ContextData ToContextData()
        {
            ContextData contextData = new ContextData();
            contextData.General = General;
            contextData.Info = Info;
            contextData.Settings = Settings;
            contextData.Statistics = Statistics;
            return contextData;
        }

        public virtual object DeepClone()
        {
            return DeepClone(new DecoderContextData());
        }

        /// <summary>
        /// Overwrites all four properties of obj, replacing the General its constructor made; it
        /// returns null only when obj is null.
        /// </summary>
        protected DecoderContextData DeepClone(DecoderContextData obj)
        {
            if (obj == null)
            {
                return null;
            }
            obj.General = (General != null) ? General.DeepClone() as GeneralData : null;
            obj.Info = (Info != null) ? Info.DeepClone() as DecoderInfoData : null;
            obj.Settings = (Settings != null) ? Settings.DeepClone() as DecoderSettingsData : null;

            if (Statistics != null)
            {
                // A same-length array keeps positions, so [a, null] becomes [clone of a, null].
                obj.Statistics = new DecoderStatistics[Statistics.Length];
                for (int i = 0; i < Statistics.Length; i++)
                {
                    DecoderStatistics statistics = Statistics[i];
                    obj.Statistics[i] = (statistics != null) ? statistics.DeepClone() as DecoderStatistics : null;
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
