using System;
using System.Xml.Serialization;
using System.Security.Permissions;

namespace Matrox.Utilities
{
    // A KeyPair that prevents XML deserialization from failing when one of these KeyPairs is defined in an assembly
    // different from the one that uses the custom deserializer, i.e. XmlReader.
    [Serializable]
    public struct SerializableKeyValuePair<TKey, TValue>
    {
       public SerializableKeyValuePair(TKey key, TValue value)
        {
            // A struct constructor must assign this before it can call auto-property setters.
            this = new SerializableKeyValuePair<TKey, TValue>();
            this.Key = key;
            this.Value = value;
        }

        /// <summary>
        /// Public settable properties let XmlSerializer write and read Key and Value.
        /// </summary>
        public TKey Key { get; set; }
        public TValue Value { get; set; }
    }
}
