/*
 * Carries two optional arrays describing the decoder's streams, those it has discovered and those
 * that are active, as a data contract. Equality treats two instances as equal when each pair of
 * arrays is either the same reference, both null, or of equal length with pairwise-equal elements
 * in the same order. DeepClone builds new arrays of cloned elements, so the copy can be changed
 * without affecting the source.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using ServiceStack;
using QUALETRO.Types.Extensions;
using QUALETRO.Types.Utilities;

namespace QUALETRO.Types.Decoder.ContextDetails
{
    /// <summary>
    ///     Represents a Decoder Device stream information
    /// </summary>
    [DataContract]
    [Api("Device Stream information.")]
    public class StreamInformation : IDeepCloneable, IEquatable<StreamInformation>
    {
        /// <summary>
        ///     Collection of discovered (detected) stream information
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "DiscoveredStreamInformationList",
            Description = "Collection of discovered (detected) stream information.", AllowMultiple = true)]
        public DiscoveredStreamInformation[] DiscoveredStreamInformationList { get; set; }

        /// <summary>
        ///     Collection of active stream information
        /// </summary>
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "ActiveStreamInformationList", Description = "Collection of active stream information.",
            AllowMultiple = true)]
        public ActiveStreamInformation[] ActiveStreamInformationList { get; set; }

        /// <summary>
        ///     Creates a deep clone of the current object
        /// </summary>
        /// <returns></returns>
        public object DeepClone()
        {
            if (this == null)
                return null;

            // A null list stays null in the clone, while an empty list becomes a new empty array.
            // Each element is cloned individually, so the arrays and the objects in them are both
            // new.
            return new StreamInformation
            {
                DiscoveredStreamInformationList = DiscoveredStreamInformationList
                    ?.Select(p => p.DeepCloneInferred())
                    ?.ToArray(),
                ActiveStreamInformationList = ActiveStreamInformationList?.Select(p => p.DeepCloneInferred())
                    ?.ToArray()
            };
        }

        /// <inheritdoc />
        public static bool operator ==(StreamInformation left, StreamInformation right)
        {
            // If left is null, the result is true only when right is also null. Otherwise the
            // comparison is left to Equals.
            return left?.Equals(right) ?? right is null;
        }

        /// <inheritdoc />
        public static bool operator !=(StreamInformation left, StreamInformation right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public bool Equals(StreamInformation other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Same reference, including both null, counts as equal immediately. SequenceEqual runs
            // only when both arrays exist, so one null and one empty array stay unequal. For
            // example, {a,b} against {a,b} with distinct array objects compares elements in order
            // and gives true, while {a,b} against {b,a} gives false.
            var discoveredStreamInformationList = DiscoveredStreamInformationList == other.DiscoveredStreamInformationList;

            if (!discoveredStreamInformationList && DiscoveredStreamInformationList != null &&
                other.DiscoveredStreamInformationList != null)
                discoveredStreamInformationList =
                    DiscoveredStreamInformationList.SequenceEqual(other.DiscoveredStreamInformationList);

            var activeStreamInformationList = ActiveStreamInformationList == other.ActiveStreamInformationList;

            if (!activeStreamInformationList && ActiveStreamInformationList != null &&
                other.ActiveStreamInformationList != null)
                activeStreamInformationList = ActiveStreamInformationList.SequenceEqual(other.ActiveStreamInformationList);

            // Both lists must match. A difference in either one makes the instances unequal.
            return discoveredStreamInformationList && activeStreamInformationList;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as StreamInformation);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var builder = new HashCodeBuilder();
            builder.Add(DiscoveredStreamInformationList);
            builder.Add(ActiveStreamInformationList);
            return builder;
        }
    }
}
