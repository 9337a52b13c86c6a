/*
 * Settings type for the StreamScheduler module with no configurable fields. All instances of the
 * same exact type compare equal, share one hash and print as empty. Each constructed instance
 * still takes a distinct number from a static counter shared by all instances.
 */
namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Runtime.Serialization;
    using System.Threading;
    using ServiceStack;

    /// <summary>
    /// Defines the <see cref="StreamSchedulerSettings" />.
    /// </summary>
    [DataContract]
    [Api(Description = "The StreamScheduler module settings.")]
    public class StreamSchedulerSettings : IEquatable<StreamSchedulerSettings>, IDeepCloneable
    {
        /// <summary>
        /// Shared counter that starts at 1, so the first instance is given 2.
        /// </summary>
        private static int lastHash = 1;

        private int hash;

        public StreamSchedulerSettings()
        {
            // Incremented atomically, so instances built at the same time on different threads
            // still get different numbers.
            hash = Interlocked.Increment(ref lastHash);
        }

        public static bool operator ==(StreamSchedulerSettings left, StreamSchedulerSettings right)
        {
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

        public static bool operator !=(StreamSchedulerSettings left, StreamSchedulerSettings right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StreamSchedulerSettings);
        }

        /// <summary>
        /// Equality depends only on the runtime type, since there are no fields to compare.
        /// </summary>
        public bool Equals(StreamSchedulerSettings other)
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

            return true;
        }

        /// <summary>
        /// Returns a hash based on the exact type, so equal instances report the same value.
        /// </summary>
        public override int GetHashCode()
        {
            return GetType().GetHashCode();
        }

        public override string ToString()
        {
            // An empty string, because there are no settings to show.
            return string.Empty;
        }

        public virtual object DeepClone()
        {
            return DeepClone(new StreamSchedulerSettings());
        }

        /// <summary>
        /// Returns obj unchanged, and the counter value it got when constructed is not copied from
        /// this instance.
        /// </summary>
        protected StreamSchedulerSettings DeepClone(StreamSchedulerSettings obj)
        {
            if (obj == null)
            {
                return null;
            }

            return obj;
        }
    }
}
