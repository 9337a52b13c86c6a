/*
 * Holds the basic identity of a discovered stream: a name, a location and an optional file size.
 * Equality is by value over those three properties, and the clone copies them.
 * ActiveStreamInformation embeds this type, compares it through the == operator defined here, and
 * clones it.
 */
using System;
using QUALETRO.Types.Extensions;
using QUALETRO.Types.Utilities;
using ServiceStack;
using System.Runtime.Serialization;

namespace QUALETRO.Types.Decoder.ContextDetails
{
    [DataContract]
    [Api(Description = "Discovered single stream information.")]
    public class DiscoveredStreamInformation : IDeepCloneable, IEquatable<DiscoveredStreamInformation>
    {
        [DataMember(IsRequired = false)]
        [ApiMember(Name = "FriendlyName", Description = "Stream Friendly Name.")]
        public string FriendlyName { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "Uri", Description = "Stream Uniform Resource Identifier.")]
        public Uri Uri { get; set; }

        [DataMember(IsRequired = false)]
        [ApiMember(Name = "FileSize", Description = "File Size (in bytes). Relevant only if the stream is a file.")]
        public long? FileSize { get; set; }

        /// <summary>
        /// Both null compare equal and one null compares unequal; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(DiscoveredStreamInformation left, DiscoveredStreamInformation right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(DiscoveredStreamInformation left, DiscoveredStreamInformation right) => !(left == right);

        public bool Equals(DiscoveredStreamInformation other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Uri is compared with its own equality operator, so two distinct Uri objects can
            // still match. A null FileSize only equals another null.
            return
                FriendlyName == other.FriendlyName &&
                Uri == other.Uri &&
                FileSize == other.FileSize;
        }

        public override bool Equals(object obj) => Equals(obj as DiscoveredStreamInformation);

        public override int GetHashCode()
        {
            var hashCode = new HashCodeBuilder();
            hashCode.Add(FriendlyName);
            hashCode.Add(Uri);
            hashCode.Add(FileSize);

            return hashCode;
        }

        /// <summary>
        /// Shares the string and Uri instances, which cannot be modified, so this copy of three
        /// properties leaves nothing changeable in common with the source.
        /// </summary>
        public object DeepClone() => this is null ? null : new DiscoveredStreamInformation
        {
            FriendlyName = FriendlyName,
            Uri = Uri,
            FileSize = FileSize
        };
    }
}
