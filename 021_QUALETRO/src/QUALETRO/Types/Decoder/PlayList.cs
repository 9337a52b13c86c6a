namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Serialization;
    using ServiceStack;

    /// <summary>
    /// Defines the <see cref="PlayList" />.
    /// </summary>
    [DataContract]
    [Api(Description = "The PlayList Pipeline module.")]
    public class PlayList : ModuleBase<PlayListSettings>, IOutModule, IModule, IDeepCloneable, IEquatable<IModule>, IEquatable<PlayList>, IStreamItem, IStream, IStreamIdentity
    {
        /// <summary>
        /// Starts with an empty entry list, so code that loops over the entries, DeepClone
        /// included, works on a new instance.
        /// </summary>
        public PlayList()
        {
            PlaylistEntries = new List<PlayListItem>();
        }

        [DataMember]
        [ApiMember(Name = "Out", Description = "The module connected at the output of this module. The PlayList.Out can only be a Decoder module, or remains unconnected if it is used in a ScheduleItem.", IsRequired = true)]
        public IModule Out { get; set; }

        [DataMember]
        [ApiMember(Name = "FriendlyName", Description = "The PlayList friendly name.")]
        public string FriendlyName { get; set; }

        public Uri Uri => new Uri(string.Format("playlist://{0}", ModuleID));

        public Uri EncoderUri => null;

        [DataMember]
        [ApiMember(Name = "PlaylistEntries", Description = "A collection of PlayListItem that this playlist should play.", AllowMultiple = true, IsRequired = true)]
        public List<PlayListItem> PlaylistEntries { get; set; }

        public static bool operator ==(PlayList left, PlayList right)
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

        public static bool operator !=(PlayList left, PlayList right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PlayList);
        }

        /// <summary>
        /// Accepts any IModule, returns false unless the runtime type is exactly PlayList, and then
        /// uses the typed overload.
        /// </summary>
        public override bool Equals(IModule other)
        {
            if (other == null)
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

            return Equals(other as PlayList);
        }

        public bool Equals(PlayList other)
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

            // PlaylistEntries and Out are not compared, so two playlists with the same base state
            // and FriendlyName are equal even when their entries differ.
            return base.Equals(other) && FriendlyName == other.FriendlyName;
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            // Shifts the base hash left by two, ORs in its top bits, and adds the FriendlyName
            // hash. With a base hash of 1 and a blank name, the result is 4 + 0 = 4.
            hashCode = (hashCode << 2 | hashCode >> 30) + (string.IsNullOrWhiteSpace(FriendlyName) ? 0 : FriendlyName.GetHashCode());
            return hashCode;
        }

        public override string ToString()
        {
            // Blank names and a missing output both print as "None"; the output shows only its
            // ModuleID.
            return base.ToString() + string.Format(
                CultureInfo.InvariantCulture,
                ", PlayList Name : {0}, Output : {1}",
                string.IsNullOrWhiteSpace(FriendlyName) ? "None" : FriendlyName,
                Out?.ModuleID.ToString() ?? "None");
        }

        public override object DeepClone()
        {
            return DeepClone(new PlayList());
        }

        /// <summary>
        /// True only for the Out endpoint when the type is exactly Decoder; a type derived from
        /// Decoder is refused.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            return endPoint != ModuleEndpoint.In && endPoint == ModuleEndpoint.Out && moduleType == typeof(Decoder);
        }

        protected PlayList DeepClone(PlayList obj)
        {
            if (obj == null)
            {
                return null;
            }

            // The base class's DeepClone fills obj first, and then the fields of this class are
            // copied.
            base.DeepClone(obj);
            obj.FriendlyName = FriendlyName;
            // The clone gets a list of its own, so adding to or removing from either playlist
            // leaves the other one alone.
            obj.PlaylistEntries = new List<PlayListItem>();
            foreach (var entry in PlaylistEntries)
            {
                // Each entry is cloned deeply; a null entry or a null PlaylistEntries makes this
                // loop throw.
                obj.PlaylistEntries.Add(entry.DeepClone() as PlayListItem);
            }

            return obj;
        }
    }
}
