using System;
using System.Runtime.Serialization;

using QUALETRO.Types.Extensions;
using QUALETRO.Types.Utilities;

using ServiceStack;

namespace QUALETRO.Types
{
    /// <summary>
    /// One line of the device log: when it was written and its text.
    /// </summary>
    [DataContract]
    [Api(Description = "Device log message.")]
    public class LogMessage : IEquatable<LogMessage>, IDeepCloneable
    {
        [DataMember]
        [ApiMember(Name = nameof(Time), Description = "The time (UTC) the message was logged.")]
        public SystemTime Time { get; set; }

        [DataMember]
        [ApiMember(Name = nameof(Message), Description = "The message text.")]
        public string Message { get; set; }

        public static bool operator ==(LogMessage left, LogMessage right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(LogMessage left, LogMessage right) => !(left == right);

        public override bool Equals(object obj) => Equals(obj as LogMessage);

        public bool Equals(LogMessage other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Time == other.Time && Message == other.Message;
        }

        public override int GetHashCode() => new HashCodeBuilder().Add(Time).Add(Message);

        public override string ToString() => $"{Time} {Message}";

        public virtual object DeepClone()
        {
            return new LogMessage
            {
                Time = Time?.DeepCloneInferred(),
                Message = Message
            };
        }
    }
}
