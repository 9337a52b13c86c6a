/*
 * Combines a device's general data, information, settings, dynamic settings, statistics and log
 * into one serializable snapshot. DeepClone copies each nested object through its own DeepClone
 * and rebuilds both arrays element by element. Equality checks that the runtime types match and
 * then compares the nested objects with their == operators. The hash combines the same six members
 * with the shift-and-add pattern used by the other types.
 */
using System;
using System.Runtime.Serialization;
using QUALETRO.Types.Decoder.ContextDetails;

namespace QUALETRO.Types
{
    [DataContract]
    public class Context : IDeepCloneable, IEquatable<Context>
    {
        public Context()
        {
            // Only General is created here. Info, Settings, DynamicSettings and both arrays stay
            // null until assigned, and cloning and hashing handle those nulls.
            General = new General();
        }

        #region Properties
        [DataMember]
        public General General { get; set; }

        [DataMember]
        public Information Info { get; set; }

        [DataMember]
        public Settings Settings { get; set; }

        [DataMember(IsRequired = false)]
        public DynamicSettings DynamicSettings { get; set; }

        [DataMember]
        public Statistics[] Statistics { get; set; }

        [DataMember]
        public LogMessage[] Log { get; set; }
        #endregion

        #region Operators
        public static bool operator ==(Context left, Context right)
        {
            // reference as Object instead of Context as Context defines an overload of "=="
            // Leads to a stack overflow.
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

        public static bool operator !=(Context left, Context right)
        {
            return !(left == right);
        }
        #endregion

        #region IDeepCopy Members
        public virtual object DeepClone()
        {
            return DeepClone(new Context());
        }

        /// <summary>
        /// The target is filled in place and returned. It must be non-null, because it is
        /// dereferenced without a check. Nested objects that are null stay null in the copy.
        /// </summary>
        public Context DeepClone(Context obj)
        {
            obj.General = General?.DeepClone() as General;
            obj.Info = Info?.DeepClone() as Information;
            obj.Settings = Settings?.DeepClone() as Settings;
            obj.DynamicSettings = DynamicSettings?.DeepClone() as DynamicSettings;

            // A new array of the same length is allocated, so the copy never shares an array
            // instance with the source. Each element is cloned in order.
            if (Statistics != null)
            {
                obj.Statistics = new Statistics[Statistics.Length];

                for (int index = 0; index < Statistics.Length; index++)
                {
                    obj.Statistics[index] = Statistics[index].DeepClone() as Statistics;
                }
            }
            else
            {
                obj.Statistics = null;
            }

            if (Log != null)
            {
                obj.Log = new LogMessage[Log.Length];

                for (int index = 0; index < Log.Length; index++)
                {
                    obj.Log[index] = Log[index].DeepClone() as LogMessage;
                }
            }
            else
            {
                obj.Log = null;
            }

            return obj;
        }
        #endregion

        #region IEquatable<T> Members
        public override bool Equals(object obj)
        {
            return Equals(obj as Context);
        }

        public bool Equals(Context other)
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

            // Nested objects are compared with their own == operators, which treat two nulls as
            // equal and a single null as unequal.
            return (General == other.General &&
                    Info == other.Info &&
                    Settings == other.Settings &&
                    DynamicSettings == other.DynamicSettings &&
                    Statistics == other.Statistics &&
                    Log == other.Log);
        }

        /// <summary>
        /// A null member adds 0, and each shift between steps makes the result depend on member
        /// order.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = General?.GetHashCode() ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash += Info?.GetHashCode() ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash += Settings?.GetHashCode() ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash += DynamicSettings?.GetHashCode() ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash += Statistics?.GetHashCode() ?? 0;
            hash = (hash << 2) | (hash >> 30);
            hash += Log?.GetHashCode() ?? 0;
            return hash;
        }
        #endregion
    }
}
