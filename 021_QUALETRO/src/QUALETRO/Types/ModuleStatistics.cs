using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    /// Statistics data for signal chain modules.
    /// </summary>
    [DataContract]
    public class ModuleStatistics : IDeepCloneable
    {
        /// <inheritdoc cref="IModule.ModuleID"/>
        [DataMember]
        public Guid ModuleID { get; set; }

        /// <inheritdoc cref="IModule.ModuleType"/>
        [DataMember(IsRequired = false)]
        public string ModuleType { get; set; }

        /// <summary>
        /// Time since module start.
        /// </summary>
        [DataMember]
        public long TimeSinceModuleStart { get; set; }

        /// <summary>
        /// Total buffers processed count.
        /// </summary>
        [DataMember]
        public long BuffersProcessedCount { get; set; }

        /// <summary>
        /// Total bytes processed count.
        /// </summary>
        [DataMember]
        public long BytesProcessedCount { get; set; }

        /// <inheritdoc />
        public object DeepClone()
        {
            // Every member is a value type or an immutable string, so this copy shares nothing
            // mutable.
            return new ModuleStatistics
            {
                ModuleID = ModuleID,
                TimeSinceModuleStart = TimeSinceModuleStart,
                BuffersProcessedCount = BuffersProcessedCount,
                BytesProcessedCount = BytesProcessedCount,
                ModuleType = ModuleType
            };
        }
    }
}
