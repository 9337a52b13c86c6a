/*
 * Loads up to four key=value sources through the subclass's GetPersistentInfoFromFile and merges
 * them into CombinedPersistentInfo, which every value lookup reads. Initialize must run before any
 * lookup. The first two sources each try a primary path and then an alternate, while the last two
 * use one path each. Merging in order 1 to 4 lets a key in a later source override the same key in
 * an earlier one, and lookups uppercase the requested key, so subclasses must store keys
 * uppercased.
 */
using System;
using System.Collections.Generic;

namespace Utilities.Device
{
    public abstract class DevicePersistentInfoBase
    {
        public DevicePersistentInfoBase()
        {
        }

        protected static readonly string Info1 = "/etc/device/info1.gg";

        protected static readonly string Info1Alt = "/rw/firmware/info1.gg";

        protected static readonly string Info2 = "/etc/device/info2.gg";

        protected static readonly string Info2Alt = "/rw/firmware/info2.gg";

        protected static readonly string Info3 = "/rw/firmware/info3.gg";

        protected static readonly string Info4 = "/rw/firmware/info4.gg";

        public Dictionary<string, string> CombinedPersistentInfo { get; private set; }

        public Dictionary<string, string> PersistentInfo1 { get; private set; }

        public Dictionary<string, string> PersistentInfo2 { get; private set; }

        public Dictionary<string, string> PersistentInfo3 { get; private set; }

        public Dictionary<string, string> PersistentInfo4 { get; private set; }

        /// <summary>
        /// Only the key argument is uppercased. A key stored with a null value returns null rather
        /// than defaultValue, and a null dict or key throws.
        /// </summary>
        public string GetDictionaryValueOrDefault(Dictionary<string, string> dict, string key, string defaultValue = null)
        {
            if (dict.TryGetValue(key.ToUpperInvariant(), out string value))
            {
                return value;
            }

            return defaultValue;
        }

        public string GetValueFromCombinedPersistentInfo(string key, string defaultValue = null)
        {
            return this.GetDictionaryValueOrDefault(this.CombinedPersistentInfo, key, defaultValue);
        }

        protected void Initialize()
        {
            // The alternate path is read only when the primary read returns null, which the
            // subclass returns both for a missing file and for an empty one.
            this.PersistentInfo1 = this.GetPersistentInfoFromFile(Info1) ?? this.GetPersistentInfoFromFile(Info1Alt);
            this.PersistentInfo2 = this.GetPersistentInfoFromFile(Info2) ?? this.GetPersistentInfoFromFile(Info2Alt);
            this.PersistentInfo3 = this.GetPersistentInfoFromFile(Info3);
            this.PersistentInfo4 = this.GetPersistentInfoFromFile(Info4);

            // Null sources are skipped, so with no readable file the merged dictionary is empty
            // rather than null, and lookups return their defaults.
            List<Dictionary<string, string>> persistentInfoList = new List<Dictionary<string, string>>();
            if (this.PersistentInfo1 != null)
            {
                persistentInfoList.Add(this.PersistentInfo1);
            }

            if (this.PersistentInfo2 != null)
            {
                persistentInfoList.Add(this.PersistentInfo2);
            }

            if (this.PersistentInfo3 != null)
            {
                persistentInfoList.Add(this.PersistentInfo3);
            }

            if (this.PersistentInfo4 != null)
            {
                persistentInfoList.Add(this.PersistentInfo4);
            }

            this.CombinedPersistentInfo = this.MergeDictionaries(persistentInfoList);
        }

        protected abstract Dictionary<string, string> GetPersistentInfoFromFile(string filePath);

        /// <summary>
        /// Later dictionaries overwrite earlier ones key by key, so SERIALNUMBER=A in source 1 and
        /// SERIALNUMBER=B in source 3 give B. A null value from a later source also replaces an
        /// earlier real value.
        /// </summary>
        private Dictionary<string, string> MergeDictionaries(List<Dictionary<string, string>> list)
        {
            Dictionary<string, string> mergedDictionary = new Dictionary<string, string>(40);

            foreach (var dictionary in list)
            {
                foreach (var key in dictionary.Keys)
                {
                    mergedDictionary[key] = dictionary[key];
                }
            }

            return mergedDictionary;
        }
    }
}
