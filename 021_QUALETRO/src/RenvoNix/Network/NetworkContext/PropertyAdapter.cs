/*
 * Wraps a string-keyed property dictionary, such as one read over D-Bus, behind typed lookups that
 * return null instead of throwing. A nested dictionary can be opened as another adapter subclass.
 */
using System.Collections.Generic;
using Tmds.DBus;

namespace RenvoNix.Network.NetworkContext
{
    internal class PropertyAdapter
    {
        private IDictionary<string, object> properties;
        public PropertyAdapter(IDictionary<string, object> properties)
        {
            this.properties = properties;
        }
        
        /// <summary>
        /// The parameterless constructor lets subclasses meet the new() constraint, so Create can
        /// build them without an argument.
        /// </summary>
        protected PropertyAdapter() {}

        public static T Create<T>(IDictionary<string, object> properties) where T: PropertyAdapter, new()
        {
            // The new() constraint allows no constructor arguments, so the dictionary is assigned
            // after construction. The private field is reachable here because this code is inside
            // PropertyAdapter.
            var instance = new T { properties = properties };
            return instance;
        }
        
        public T TryGet<T>(string key) where T: class
        {
            if (!properties.TryGetValue(key, out var value))
                return null;
            // Gives null both for a missing key and for a value of another type, because the "as"
            // cast fails quietly.
            return value as T;
        }

        public T TryGetSubProperties<T>(string key) where T : PropertyAdapter, new()
        {
            var dict = TryGet<IDictionary<string, object>>(key);
            if (dict != null)
                return PropertyAdapter.Create<T>(dict);
            else
                return null;
        }

    }

}
