/*
 * Holds one sample of machine load (a millisecond mark and overall and per-process CPU usage) plus
 * optional arrays of thermometer, module and storage readings, as a data contract. Equality,
 * hashing, text output and cloning all walk the same six members in the same order: the scalars
 * first, then each array element by element. Arrays are compared by position with each element
 * type's own Equals, and a null array equals only another null array. DeepClone() allocates a
 * fresh instance and hands it to the typed overload, which fills it and clones each array element
 * through that element's own DeepClone.
 */
namespace QUALETRO.Types
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;

    using QUALETRO.Types.Utilities;

    [DataContract]
    public class Statistics : IEquatable<Statistics>, IDeepCloneable
    {
        /// <summary>
        /// Mark in milliseconds since machine starts
        /// </summary>
        [DataMember]
        public long Mark { get; set; }

        /// <summary>
        /// results of cpu usage
        /// </summary>
        [DataMember]
        public float CpuUsage { get; set; }

        /// <summary>
        /// results of process CPU usage
        /// </summary>
        [DataMember]
        public float ProcessUsage { get; set; }

        /// <summary>
        /// Array of <see cref="Thermometer"/>.
        /// </summary>
        [DataMember]
        public Thermometer[] Thermometers { get; set; }

        /// <summary>
        /// Gets or sets the Application Specific Statistics specified by a MediaModule, 
        /// </summary>
        [DataMember(IsRequired = false)]
        public ModuleStatistics[] ModuleStatistics { get; set; }

        /// <summary>
        /// Gets or sets the Storage Usages of the mounted devices
        /// </summary>
        [DataMember(IsRequired = false)]
        public StorageUsage[] StorageUsages { get; set; }

        /// <summary>
        /// Two nulls or the same reference are equal, exactly one null is unequal, and otherwise
        /// the instance Equals decides.
        /// </summary>
        public static bool operator ==(Statistics left, Statistics right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;

            return left.Equals(right);
        }

        public static bool operator !=(Statistics left, Statistics right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Anything that is not a Statistics, including null, becomes null through the as cast and
        /// so compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Statistics);
        }

        public bool Equals(Statistics other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Runtime types must match exactly, so a derived instance never equals a base
            // Statistics with the same values, which keeps the relation symmetric.
            if (GetType() != other.GetType()) return false;

            // Scalars are checked first with plain ==; each array check below runs only while
            // isEqual is still true, so the first mismatch skips the rest.
            bool isEqual = Mark == other.Mark && CpuUsage == other.CpuUsage && ProcessUsage == other.ProcessUsage;

            // The XOR of the two null tests is true when exactly one side lacks the array, which
            // is a mismatch; when both are null the else branch is skipped and isEqual stays true.
            // Otherwise SequenceEqual compares by position, so lengths must match and {a, b}
            // differs from {b, a}.
            if (isEqual)
            {
                // ReSharper disable once ExpressionIsAlwaysNull - false positive
                if (Thermometers == null ^ other.Thermometers == null) { isEqual = false; }
                else if (Thermometers != null) { isEqual = Thermometers.SequenceEqual(other.Thermometers); }
            }
            
            // Same rule for module statistics: a null array differs from an empty one.
            if (isEqual)
            {
                if (ModuleStatistics == null ^ other.ModuleStatistics == null) { isEqual = false; }
                else if (ModuleStatistics != null) { isEqual = ModuleStatistics.SequenceEqual(other.ModuleStatistics); }
            }
            
            // Same rule for storage usages, the last member checked.
            if (isEqual)
            {
                // ReSharper disable once ExpressionIsAlwaysNull - false positive
                if (StorageUsages == null ^ other.StorageUsages == null) { isEqual = false; }
                else if (StorageUsages != null) { isEqual = this.StorageUsages.SequenceEqual(other.StorageUsages); }
             }

            return isEqual;
        }

        /// <summary>
        /// Seeds with Mark's hash, then for each later value shifts the running hash left two bits,
        /// ORs in the same value shifted right 30 bits and adds the new hash. Example: a running
        /// hash of 1 becomes 4 before the next hash is added. The order of fields and of array
        /// elements changes the result, matching the order-sensitive Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Mark.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + CpuUsage.GetHashCode();
            hash = (hash << 2 | hash >> (32 - 2)) + ProcessUsage.GetHashCode();

            // A null array adds nothing and so hashes like an empty array; Equals tells them
            // apart, which is allowed because only equal objects must hash alike. A null element
            // adds 0 but still shifts the running value.
            if (Thermometers != null)
            {
                foreach (Thermometer thermometer in Thermometers)
                {
                    hash = (hash << 2 | hash >> (32 - 2)) + (thermometer != null ? thermometer.GetHashCode() : 0);
                }
            }

            if (ModuleStatistics != null)
            {
                foreach (ModuleStatistics deviceStatistic in ModuleStatistics)
                {
                    hash = (hash << 2 | hash >> (32 - 2)) + (deviceStatistic != null ? deviceStatistic.GetHashCode() : 0);
                }
            }

            if (StorageUsages != null)
            {
                foreach (StorageUsage mountPointStatistics in StorageUsages)
                {
                    hash = (hash << 2 | hash >> (32 - 2)) + (mountPointStatistics != null ? mountPointStatistics.GetHashCode() : 0);
                }
            }

            return hash;
        }

        /// <summary>
        /// Builds a one-line text: both usage values use the N2 format (two decimals, current
        /// culture), and each array section lists its elements, each followed by " || ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder outStr = new StringBuilder();

            outStr.AppendFormat(" MARK = {0}, CPU USAGE = {1}, PROCESS USAGE = {2}, THERMOMETERS[", Mark, CpuUsage.ToString("N2"), ProcessUsage.ToString("N2"));
            // The ?. and ?? 0 make the loop run zero times for a null array, which prints as an
            // empty bracket pair.
            for (var i = 0; i < (Thermometers?.Length ?? 0); i++)
            {
                outStr.AppendFormat("Id = {0}, Name = {1}, Type = {2}, Temperature = {3} || ", Thermometers[i].Id, Thermometers[i].Name, Thermometers[i].Type, Thermometers[i].Temperature);
            }

            outStr.Append("] MODULE STATISTICS [ ");
            for (var i = 0; i < (this.ModuleStatistics?.Length ?? 0); i++)
            {
                outStr.AppendFormat("Module Type = {0}, Time Since Module Start = {1}, Buffers Processed Count = {2}, Bytes Processed Count = {3} || ", this.ModuleStatistics[i].ModuleType, this.ModuleStatistics[i].TimeSinceModuleStart, this.ModuleStatistics[i].BuffersProcessedCount, this.ModuleStatistics[i].BytesProcessedCount);
            }

            outStr.Append("] STORAGE USAGES [ ");
            for (var i = 0; i < (StorageUsages?.Length ?? 0); i++)
            {
                outStr.AppendFormat("Label = {0}, Total Size = {1}, Total Free Space = {2}, Available Free Space = {3} || ", StorageUsages[i].Label, StorageUsages[i].TotalSize, StorageUsages[i].TotalFreeSpace, StorageUsages[i].AvailableFreeSpace);
            }
            outStr.Append("]");

            return outStr.ToString();
        }

        /// <summary>
        /// Copies this instance into the caller-supplied obj and returns it, so a derived type can
        /// pass its own instance; obj must not be null. Scalars are copied by value and each
        /// non-null array is rebuilt at the same length, so the copy never shares an array with the
        /// source.
        /// </summary>
        public Statistics DeepClone(Statistics obj)
        {
            obj.Mark = this.Mark;
            obj.CpuUsage = this.CpuUsage;
            obj.ProcessUsage = this.ProcessUsage;

            if (this.Thermometers != null)
            {
                obj.Thermometers = new Thermometer[this.Thermometers.Length];
                for (var i = 0; i < this.Thermometers.Length; i++)
                {
                    // Null elements stay null through ?.; the rest are cloned through their own
                    // DeepClone and cast back with as.
                    obj.Thermometers[i] = this.Thermometers[i]?.DeepClone() as Thermometer;
                }
            }
            else
            {
                // Null is written explicitly because obj may already hold an array that must not
                // survive the copy.
                obj.Thermometers = null;
            }
            
            if (this.ModuleStatistics != null)
            {
                obj.ModuleStatistics = new ModuleStatistics[this.ModuleStatistics.Length];
                for (var i = 0; i < this.ModuleStatistics.Length; i++)
                {
                    obj.ModuleStatistics[i] = this.ModuleStatistics[i]?.DeepClone() as ModuleStatistics;
                }
            }
            else
            {
                obj.ModuleStatistics = null;
            }

            if (this.StorageUsages != null)
            {
                obj.StorageUsages = new StorageUsage[this.StorageUsages.Length];
                for (var i = 0; i < this.StorageUsages.Length; i++)
                {
                    obj.StorageUsages[i] = this.StorageUsages[i]?.DeepClone() as StorageUsage;
                }
            }
            else
            {
                obj.StorageUsages = null;
            }
            
            return obj;
        }

        /// <summary>
        /// Untyped IDeepCloneable entry point: creates an empty Statistics and fills it through the
        /// typed overload.
        /// </summary>
        public virtual object DeepClone()
        {
            var returnObject = new Statistics();
            return DeepClone(returnObject);
        }
    }

}
