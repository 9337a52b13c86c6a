/*
 * Reports whether one named device sub-system is healthy, together with its status messages.
 * Equality compares the messages in order, and the clone takes its own snapshot of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using QUALETRO.Types.Utilities;
using ServiceStack;

namespace QUALETRO.Types.Decoder.ContextDetails
{
    [DataContract]
    [Api(Description = "Health status information.")]
    public class HealthStatus : IDeepCloneable, IEquatable<HealthStatus>
    {
        [DataMember(IsRequired = true)]
        [ApiMember(Name = "Name", Description = "Device sub-system name.", IsRequired = true)]
        public string Name { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "IsHealthy", Description = "Boolean value indicating whether or not this sub-system is healthy.")]
        public bool IsHealthy { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "Messages", Description = "List of Health status messages.")]
        public IEnumerable<string> Messages { get; set; }

        /// <summary>
        /// Both null compare equal and a single null compares unequal; any other pair goes to
        /// Equals.
        /// </summary>
        public static bool operator ==(HealthStatus left, HealthStatus right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(HealthStatus left, HealthStatus right) => !(left == right);

        public bool Equals(HealthStatus other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Messages match when they are the same reference, which covers both being null, or
            // when both are present and hold the same strings in the same order. A null sequence
            // and an empty one do not match.
            return Name == other.Name && IsHealthy == other.IsHealthy &&
                (Messages == other.Messages || (Messages != null && other.Messages != null && Messages.SequenceEqual(other.Messages)));
        }

        public override bool Equals(object obj) => Equals(obj as HealthStatus);

        /// <summary>
        /// Messages is hashed by its contents in order, as Equals compares them.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCodeBuilder();
            hashCode.Add(Name);
            hashCode.Add(IsHealthy);
            hashCode.Add(Messages);
            return hashCode;
        }

        /// <summary>
        /// Copies Messages into a new list, so the clone keeps its own snapshot even if the source
        /// sequence changes later or is produced lazily. A null Messages stays null.
        /// </summary>
        public object DeepClone() => this is null ? null : new HealthStatus
        {
            Name = Name,
            IsHealthy = IsHealthy,
            Messages = Messages?.ToList()
        };
    }
}
