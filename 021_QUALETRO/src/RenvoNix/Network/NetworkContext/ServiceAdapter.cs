/*
 * Gives typed, read-only views of a service's settings dictionary. Each property looks its key up
 * again on every read. IPv4 blocks are nested dictionaries opened as IPv4PropertiesAdapter.
 */
using System.Collections.Generic;
using RenvoNix.Network.NetworkContext.DBus;
using Tmds.DBus;

namespace RenvoNix.Network.NetworkContext
{
    internal class IPv4PropertiesAdapter : PropertyAdapter
    {
        public string Method { get => TryGet<string>("Method");  }
        
        public string[] Nameservers { get => TryGet<string[]>("Nameservers"); }
        
        public string Address { get => TryGet<string>("Address"); }
        
        public string Gateway { get=> TryGet<string>("Gateway"); }
        
        public string Netmask { get => TryGet<string>("Netmask"); }
    }

    internal class ServiceAdapter : PropertyAdapter
    {
        /// <summary>
        /// Only the settings dictionary from the tuple is kept; the service half is dropped.
        /// </summary>
        public ServiceAdapter((IConnManService service, IDictionary<string, object> settings) settings) : base(settings.settings)
        {
        }
        
        /// <summary>
        /// Each read builds a new adapter over the nested dictionary, or gives null if the key is
        /// absent or not a dictionary.
        /// </summary>
        public IPv4PropertiesAdapter IPv4 { get=> TryGetSubProperties<IPv4PropertiesAdapter>("IPv4"); }

        public IPv4PropertiesAdapter IPv4Configuration { get => TryGetSubProperties<IPv4PropertiesAdapter>("IPv4.Configuration"); }

        public string[] Nameservers { get => TryGet<string[]>("Nameservers"); }
    }
}
