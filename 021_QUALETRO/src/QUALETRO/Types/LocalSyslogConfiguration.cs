/*
 * Serializable data contract that pairs a LogLevel with a DeviceProcess and holds no logic of its
 * own.
 */
namespace QUALETRO.Types
{
    using System.Runtime.Serialization;

    using QUALETRO.Types.Utilities;

    [DataContract]
    public class LocalSyslogConfiguration
    {
        [DataMember]
        public LogLevel Level { get; set; }

        [DataMember]
        public DeviceProcess Process { get; set; }
    }
}
