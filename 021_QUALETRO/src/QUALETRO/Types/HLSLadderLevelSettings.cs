/*
 * Describes one level of an HLS rendition ladder: the frame size, bit rate, position in the
 * ladder, whether it is produced, and frame skipping. Equality compares all six properties, with
 * the size compared through the Size type's own == operator. The hash folds the same six
 * properties with the shift-and-add pattern. DeepClone builds a new instance and clones the size
 * object.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    // Entry in the ladder, settings associated with one rendition level
    [DataContract]
    public class HLSLadderLevelSettings : IDeepCloneable, IEquatable<HLSLadderLevelSettings>
    {
        public HLSLadderLevelSettings()
        {
            // The size starts non-null, and GetHashCode relies on that because it calls
            // LadderVideoSize.GetHashCode without a null check.
            LadderVideoSize = new Size();
        }

        // size of the ladder level
        [DataMember]
        public Size LadderVideoSize { get; set; }

        [DataMember]
        public int VideoBitRate { get; set; }                 // k bit per sec
        [DataMember]
        public int LadderCount { get; set; }                  // Total count of entries in the ladder (N discrete ladders downsizing and adjusting bit rate)
        [DataMember]
        public int LadderIndex { get; set; }                  // Index of the entry [1 .. LadderCount] 
        [DataMember]
        public bool IsEnabled { get; set; } = true;            // True if this ladder should be created

        [DataMember]
        public int FrameRateDivider { get; set; } = 1;          // value of frame skipping; 2 for every other frame ; <2 for no frame skipping; >2 for custom

        public static bool operator ==(HLSLadderLevelSettings left, HLSLadderLevelSettings right)
        {
            // reference as Object instead of HLSLadderLevelSettings as HLSLadderLevelSettings defines an overload of "=="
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

        public static bool operator !=(HLSLadderLevelSettings left, HLSLadderLevelSettings right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HLSLadderLevelSettings);
        }

        public bool Equals(HLSLadderLevelSettings other)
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

            // LadderVideoSize is compared with the Size type's own == operator; the remaining
            // properties are compared as values.
            return (LadderVideoSize == other.LadderVideoSize &&
                    LadderCount == other.LadderCount &&
                    LadderIndex == other.LadderIndex &&
                    IsEnabled == other.IsEnabled &&
                    VideoBitRate == other.VideoBitRate &&
                    FrameRateDivider == other.FrameRateDivider);
        }

        /// <summary>
        /// Shifting the initial 0 has no effect, so the first term is simply the size's hash. Each
        /// later shift makes the property order matter.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            hash = (hash << 2) | (hash >> 30);
            hash += LadderVideoSize.GetHashCode();
            hash = (hash << 2) | (hash >> 30);
            hash += VideoBitRate.GetHashCode();
            hash = (hash << 2) | (hash >> 30);
            hash += LadderCount.GetHashCode();
            hash = (hash << 2) | (hash >> 30);
            hash += LadderIndex.GetHashCode();
            hash = (hash << 2) | (hash >> 30);
            hash += IsEnabled.GetHashCode();
            hash = (hash << 2) | (hash >> 30);
            hash += FrameRateDivider.GetHashCode();
            return hash;
        }

        public override string ToString()
        {
            // The placeholders {3}/{2} print the index before the count. For example, LadderIndex
            // 2 and LadderCount 4 appear as "ladders 2/4".
            return string.Format(CultureInfo.InvariantCulture,
                                "Ladder level settings for stream videoMode = {0} VideoBitRate {1} ladders {3}/{2} IsEnabled= {4} FpsRateDivider = {5}",
                                LadderVideoSize.ToString(), VideoBitRate, LadderCount, LadderIndex, IsEnabled, FrameRateDivider);
        }

        #region IDeepCloneable Members

        /// <summary>
        /// This creates its own instance instead of filling one passed in. A null size stays null
        /// in the copy.
        /// </summary>
        public virtual object DeepClone()
        {
            HLSLadderLevelSettings settings = new HLSLadderLevelSettings();
            settings.LadderVideoSize = LadderVideoSize?.DeepClone() as Size;
            settings.VideoBitRate = VideoBitRate;
            settings.LadderCount = LadderCount;
            settings.LadderIndex = LadderIndex;
            settings.IsEnabled = IsEnabled;
            settings.FrameRateDivider = FrameRateDivider;
            return settings;
        }
        #endregion
    }
}
