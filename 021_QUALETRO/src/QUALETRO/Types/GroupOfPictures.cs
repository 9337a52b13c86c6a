using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    /// Video Group of Pictures settings class.
    /// </summary>
    [DataContract]
    public class GroupOfPictures : IEquatable<GroupOfPictures>, IDeepCloneable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GroupOfPictures()
        {
            IFrameInterval = 90;
            PFrameInterval = 1;
            // 0 selects the interval-based structure built from IFrameInterval and PFrameInterval.
            TemporalIFrameInterval = 0;
        }

        /// <summary>
        /// I Frame interval. All frames in the series of encoded frames which are separated by this value apart from each
        /// other will be encoded as I frame. The rest will be P or B frames.
        /// </summary>
        [DataMember]
        public int IFrameInterval { get; set; }

        /// <summary>
        /// P Frame interval. All frames in the series of encoded frames which are separated by this value apart from each
        /// other will be encoded as P frame. The rest will be B frames.
        /// </summary>
        [DataMember]
        public int PFrameInterval { get; set; }

        /// <summary>
        /// Temporal I Frame interval. This parameter controls the periodicity of the I frame insertion
        /// when temporal GOP structure is selected.
        /// <value>0</value> means that temporal GOP structure isn't selected and the regular interval-based GOP
        /// structure (<see cref="IFrameInterval"/> and <see cref="PFrameInterval"/>) is used instead.
        /// </summary>
        [DataMember]
        public int TemporalIFrameInterval { get; set; }

        /// <inheritdoc />
        public static bool operator ==(GroupOfPictures left, GroupOfPictures right)
        {
            if (ReferenceEquals(left, right))
                return true;

            if (left is null || right is null)
                return false;

            return left.Equals(right);
        }

        /// <inheritdoc />
        public static bool operator !=(GroupOfPictures left, GroupOfPictures right) => !(left == right);

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(obj as GroupOfPictures);

        /// <inheritdoc />
        public bool Equals(GroupOfPictures other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (GetType() != other.GetType())
                return false;
            
            // A nonzero temporal interval replaces the regular intervals, so those are compared
            // only when it is 0.
            var result = TemporalIFrameInterval == other.TemporalIFrameInterval;

            if (result && TemporalIFrameInterval == 0)
                result = IFrameInterval == other.IFrameInterval && PFrameInterval == other.PFrameInterval;

            return result;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var result = TemporalIFrameInterval.GetHashCode();

            // Returning early keeps the hash matching Equals, which ignores the regular intervals
            // in temporal mode.
            if (TemporalIFrameInterval != 0) return result;

            result = result.RotateLeft(2) + PFrameInterval.GetHashCode();
            result = result.RotateLeft(2) + IFrameInterval.GetHashCode();

            return result;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Tests > 0 where Equals tests != 0, so a negative temporal interval prints the
            // regular intervals yet equality ignores them.
            return TemporalIFrameInterval > 0
                ? string.Format(CultureInfo.InvariantCulture, "Temporal I frame interval = {0}",
                    TemporalIFrameInterval)
                : string.Format(CultureInfo.InvariantCulture, "I frame interval = {0}, P frame interval = {1}",
                    IFrameInterval, PFrameInterval);
        }

        /// <inheritdoc />
        public virtual object DeepClone()
        {
            return new GroupOfPictures
                {IFrameInterval = IFrameInterval, PFrameInterval = PFrameInterval,
                    TemporalIFrameInterval = TemporalIFrameInterval};
        }
    }
}
