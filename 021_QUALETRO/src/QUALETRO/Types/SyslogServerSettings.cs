/*
 * Holds syslog forwarding options: separate switches for audit and authentication logs, a server
 * address, a port kept as a string that defaults to "6514", minimum levels that default to Info,
 * and a BSD-format flag that is off by default.
 */
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class SyslogServerSettings
    {
        [DataMember]
        public bool EnableAuditLogs { get; set; }
        [DataMember]
        public bool EnableAuthLogs { get; set; }
        [DataMember]
        public string ServerAddress { get; set; }
        [DataMember]
        public string ServerPort { get; set; } = "6514";
        [DataMember]
        public LogLevel AuditLogMinLevel { get; set; } = LogLevel.Info;
        [DataMember]
        public LogLevel AuthLogMinLevel { get; set; } = LogLevel.Info;
        [DataMember]
        public bool BsdFormat { get; set; }
    }
}
