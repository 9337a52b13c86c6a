/*
 * Bundles the five sections of a decoder's context information: static, versions, generic,
 * pipeline and streams, any of which may be absent. Equality compares the sections pairwise with
 * ==, and hashing feeds in the same five sections. Cloning runs each present section through
 * DeepCloneInferred.
 */
using QUALETRO.Types.Utilities;
using QUALETRO.Types.Extensions;
using ServiceStack;
using System;
using System.Runtime.Serialization;

namespace QUALETRO.Types.Decoder.ContextDetails
{
    [DataContract]
    [Api(Description = "Device Context Information.")]
    public class Information : IEquatable<Information>, IDeepCloneable
    {
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "StaticInformation", Description = "Device static information (cannot be changed). If this field is null, it hasn't changed.")]
        public StaticInformation StaticInformation { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "VersionsInformation", Description = "Device versions information: Device | OS | Firmware. If this field is null, it hasn't changed.")]
        public InformationVersions VersionsInformation { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "GenericInformation", Description = "Device generic information. If this field is null, it hasn't changed.")]
        public GenericInformation GenericInformation { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "PipelineInformation", Description = "Device Pipeline information. If this field is null, it hasn't changed.")]
        public PipelineInformation PipelineInformation { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "StreamsInformation", Description = "Device Stream information. If this field is null, it hasn't changed.")]
        public StreamInformation StreamsInformation { get; set; }

        /// <summary>
        /// Two nulls are equal and a single null is unequal; otherwise the instance Equals decides.
        /// </summary>
        public static bool operator ==(Information left, Information right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(Information left, Information right) => !(left == right);

        public override bool Equals(object obj) => Equals(obj as Information);

        public bool Equals(Information other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // If StreamsInformation is present on only one side, the comparison ends as unequal
            // before any other section is examined.
            if (StreamsInformation is null && other.StreamsInformation != null ||
                StreamsInformation != null && other.StreamsInformation is null)
            {
                return false;
            }

            // With that one-sided streams case excluded, every section must match under ==,
            // checked in the order listed and stopping at the first mismatch.
            return StaticInformation == other.StaticInformation &&
                VersionsInformation == other.VersionsInformation &&
                GenericInformation == other.GenericInformation &&
                PipelineInformation == other.PipelineInformation &&
                StreamsInformation == other.StreamsInformation;
        }

        /// <summary>
        /// Feeds in the same five sections that Equals compares, keeping the two consistent; absent
        /// sections are passed in as null.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCodeBuilder();
            hashCode.Add(StaticInformation);
            hashCode.Add(VersionsInformation);
            hashCode.Add(GenericInformation);
            hashCode.Add(PipelineInformation);
            hashCode.Add(StreamsInformation);

            return hashCode;
        }

        /// <summary>
        /// The null-conditional calls leave absent sections null in the clone instead of cloning
        /// them, so the clone has the same set of absent sections as its source.
        /// </summary>
        public object DeepClone() => this is null ? null : new Information
        {
            StaticInformation = StaticInformation?.DeepCloneInferred(),
            VersionsInformation = VersionsInformation?.DeepCloneInferred(),
            GenericInformation = GenericInformation?.DeepCloneInferred(),
            PipelineInformation = PipelineInformation?.DeepCloneInferred(),
            StreamsInformation = StreamsInformation?.DeepCloneInferred()
        };
    }
}
