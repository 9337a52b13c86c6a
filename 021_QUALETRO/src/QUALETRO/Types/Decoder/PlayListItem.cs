/*
 * Describes one playlist entry: a piece of stream content and how long it plays. Equality, hashing
 * and cloning all cover exactly these two fields, and the content is compared and cloned through
 * its own implementation.
 */
namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using ServiceStack;
    using QUALETRO.Types.Extensions;

    /// <summary>
    /// Defines the <see cref="PlayListItem" />.
    /// </summary>
    [DataContract]
    [Api(Description = "A PlayList single item.")]
    public class PlayListItem : IEquatable<PlayListItem>, IDeepCloneable
    {
        /// <summary>
        /// Duration starts at zero.
        /// </summary>
        public PlayListItem()
        {
            Duration = TimeSpan.FromSeconds(0d);
        }

        [DataMember]
        [ApiMember(Name = "StreamContent", Description = "The Stream content in this PlayList item. Th PlayListItem.StreamContent can either be a FileReader or a NetReceiver module.")]
        public IStreamContent StreamContent { get; set; }

        [DataMember]
        [ApiMember(Name = "Duration", Description = "The PlayList item playback timespan duration.")]
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Two nulls or the same reference give true, a single null gives false, and otherwise
        /// Equals decides.
        /// </summary>
        public static bool operator ==(PlayListItem left, PlayListItem right)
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

        public static bool operator !=(PlayListItem left, PlayListItem right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PlayListItem);
        }

        public bool Equals(PlayListItem other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // A subclass of PlayListItem never equals a plain PlayListItem.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // StreamContent is compared with its own Equals, so a deep clone with the same content
            // compares equal.
            return object.Equals(StreamContent, other.StreamContent) && Duration == other.Duration;
        }

        public override int GetHashCode()
        {
            // Missing content counts as 0. With a content hash of 3, the next line gives 12 plus
            // the Duration hash.
            int hashCode = StreamContent?.GetHashCode() ?? 0;
            hashCode = (hashCode << 2 | hashCode >> 30) + Duration.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            // The string starts with a space, and missing content prints as "None".
            return string.Format(
                CultureInfo.InvariantCulture,
                " StreamContent = {0}, Duration = {1}",
                StreamContent?.ToString() ?? "None",
                Duration.ToString());
        }

        /// <summary>
        /// Virtual, so a subclass can return its own type, and the protected overload fills the
        /// fields of this class.
        /// </summary>
        public virtual object DeepClone()
        {
            return DeepClone(new PlayListItem());
        }

        protected PlayListItem DeepClone(PlayListItem obj)
        {
            if (obj == null)
            {
                return null;
            }

            // DeepCloneableExtensions.DeepCloneInferred clones the content, so the copy does not
            // share the content object with the source.
            obj.StreamContent = StreamContent == null ? null : DeepCloneableExtensions.DeepCloneInferred(StreamContent);
            obj.Duration = Duration;
            return obj;
        }
    }
}
