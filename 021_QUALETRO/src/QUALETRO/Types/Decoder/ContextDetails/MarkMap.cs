/*
 * Maps context sub-system keys to ulong version marks, adding value equality, hashing and cloning
 * on top of a plain string-to-ulong dictionary. The constants are the keys used for each
 * sub-system. A map can be built empty or copied from another dictionary, and cloning goes through
 * that copying path. Equality and hashing both walk the entries in enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUALETRO.Types.Utilities;
using QUALETRO.Types.Extensions;
using ServiceStack;

namespace QUALETRO.Types.Decoder.ContextDetails
{
    [Api(Description = "The MarkMap is a Dictionary of Marks. It is used to map a key (string) to a Mark value " +
        "(ulong) representing the device context versioning (Mark). The key is a device Context sub-system " +
        "identifier string, and the Mark value is its current version. When performing a request having a MarkMap " +
        "field, pass the last client MarkMap (except on the first request pass an empty MarkMap). The device updated " +
        "MarkMap is always returned inside the Context Data type (each response returning a Context). When a device " +
        "Context sub-system hasn't changed, the MarkMap is useful to optimize the size of responses that are being " +
        "returned. These are the returned Sub-System identifier keys: " +
        "General.BootKey: Key for the boot marks. " +
        "General.UserAccountKey: Key for the user accout marks. " +
        "Info.StaticInformationKey: Key for the static information mark. " +
        "Info.VersionsInformationKey: Key for the version information mark. " +
        "Info.GenericInformationKey: Key for the generic information mark. " +
        "Info.PipelineInformationKey: Key for the pipeline mark. " +
        "Info.StreamInformationKey: Key for the stream mark. " +
        "SettingsKey: Key for the settings mark. " +
        "StatisticsKey: Key for the context statistic mark. " +
        "NewLogsKey: Key for the context's new logs mark.")]
    public class MarkMap : Dictionary<string, ulong>, IEquatable<MarkMap>, IDeepCloneable
    {
        // Keys are matched with the dictionary's default comparer, which is case-sensitive, so
        // lookups must use exactly this casing.
        public const string GeneralBootKey = "General.BootKey";
        public const string GeneralUserAccountKey = "General.UserAccountKey";
        public const string StaticInformationKey = "Info.StaticInformationKey";
        public const string VersionsInformationKey = "Info.VersionsInformationKey";
        public const string GenericInformationKey = "Info.GenericInformationKey";
        public const string PipelineInformationKey = "Info.PipelineInformationKey";
        public const string StreamInformationKey = "Info.StreamInformationKey";
        public const string SettingsKey = "SettingsKey";
        public const string StatisticsKey = "StatisticsKey";
        public const string NewLogsKey = "NewLogsKey";

        public MarkMap() : base()
        {
        }

        // Starts empty and copies every pair from the source, and a null source gives an empty
        // map. The copy uses the default string comparer, whatever comparer the source had.
        public MarkMap(Dictionary<string, ulong> dictionary) : base()
        {
            AddDictionary(dictionary);
        }

        public static bool operator ==(MarkMap left, MarkMap right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(MarkMap left, MarkMap right) => !(left == right);

        // Builds a new map from the given dictionary's pairs. Keys are strings and values are
        // ulong, so the copy shares nothing changeable with the source.
        public static MarkMap DeepClone(Dictionary<string, ulong> dictionary) => new MarkMap(dictionary);

        public override bool Equals(object obj) => Equals(obj as MarkMap);

        public bool Equals(MarkMap other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares the two maps as sequences of key/value pairs. Both must list the same pairs
            // in the same enumeration order; holding the same set is not enough.
            return this.SequenceEqual(other);
        }

        // Mixes in each entry's key hash and then its value hash, in enumeration order, matching
        // the ordered comparison in Equals.
        public override int GetHashCode()
        {
            var hashCode = new HashCodeBuilder();

            foreach (var current in this)
            {
                hashCode.Add(current.Key.GetHashCode());
                hashCode.Add(current.Value.GetHashCode());
            }

            return hashCode;
        }

        public object DeepClone() => DeepClone(this);

        // Uses Add, which throws ArgumentException on a key that is already present; the
        // constructor calls this method on an empty map.
        private void AddDictionary(Dictionary<string, ulong> dictionary)
        {
            if (dictionary != null)
            {
                foreach (var current in dictionary)
                {
                    Add(current.Key, current.Value);
                }
            }
        }
    }
}
