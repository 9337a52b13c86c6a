/*
 * Holds the single option of a VideoLayout module, which says whether to match the source
 * resolution. It provides value equality, hashing, a text form and a deep copy. Equality and the
 * hash depend only on that flag, so any two instances with the same flag compare equal and hash
 * alike. DeepClone makes a fresh instance and passes it to the protected overload, which copies
 * the flag into it, so subclasses can reuse that overload with their own instance.
 */
using System;
using HashCodeBuilder = QUALETRO.Types.Utilities.HashCodeBuilder;
using System.Runtime.Serialization;
using ServiceStack;

namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// The VideoLayout settings
    /// </summary>
    [DataContract]
    [Api(Description = "The VideoLayout module Settings.")]
    public class VideoLayoutSettings : IEquatable<VideoLayoutSettings>, IDeepCloneable
    {
        /// <summary>
        /// If the preferred resolution is available, then set the window size to match this resolution.
        /// </summary> 
        [DataMember(IsRequired = false)]
        [ApiMember(Name = nameof(MatchSourceResolutionWhenPossible), Description = "Boolean value indicating whether or not to automatically match the video stream resolution when possible. Default value is true.")]
        public bool MatchSourceResolutionWhenPossible { get; set; } = true;

        #region Equals

        /// </inheritdoc>
        public static bool operator == (VideoLayoutSettings left, VideoLayoutSettings right)
        {
            // When left is null, the ?? fallback returns true only if right is also null; the
            // object cast avoids calling this operator recursively.
            return left?.Equals(right) ?? (object) right == null;
        }

        /// </inheritdoc>
        public static bool operator != (VideoLayoutSettings left, VideoLayoutSettings right)
        {
            return !(left == right);
        }

        /// </inheritdoc>
        public override bool Equals(object obj)
        {
            return Equals(obj as VideoLayoutSettings);
        }

        /// </inheritdoc>
        public bool Equals(VideoLayoutSettings other)
        {
            // A reference match short-circuits before any field is read.
            if ((object) this == other)
            {
                return true;
            }

            //If the other instance is null, then the instances are guaranteed to be different. 
            if ((object) other == null || MatchSourceResolutionWhenPossible != other.MatchSourceResolutionWhenPossible)
            {
                return false;
            }
            
            // The flag is the only compared field, so reaching here means the instances are equal.
            return true;
        }

        #endregion

        /// </inheritdoc>
        public override int GetHashCode()
        {
            // The hash starts from seed 0 and takes only the flag, which keeps it consistent with
            // Equals.
            var hcb = new HashCodeBuilder(0);

            hcb.Add(MatchSourceResolutionWhenPossible);
            
            // The builder is turned into the int result through its conversion.
            return hcb;
        }

        /// </inheritdoc>
        public override string ToString()
        {
            // The doubled braces escape inside the interpolated string and leave a {0}
            // placeholder, so true prints "MatchSourceResolutionWhenPossible = True".
            var propertyStringFormat =
                $"{nameof(MatchSourceResolutionWhenPossible)} = {{0}}";

            return string.Format(propertyStringFormat, MatchSourceResolutionWhenPossible);
        }

        #region Implementation of IDeepCloneable

        /// <inheritdoc/>
        public virtual object DeepClone()
        {
            // The method is virtual so a subclass can create its own instance and still use the
            // protected copy step.
            return DeepClone(new VideoLayoutSettings());
        }

        /// <summary>
        /// Implementation of <see cref="ICloneable.Clone"/> object cloning method.
        /// </summary>
        /// <returns>The cloned object.</returns>
        protected VideoLayoutSettings DeepClone(VideoLayoutSettings obj)
        {
            // A null target yields null, and nothing is copied.
            if (obj == null)
                return null;

            obj.MatchSourceResolutionWhenPossible = MatchSourceResolutionWhenPossible;
            return obj;
        }

        #endregion
    }
}
