using System.Collections.Generic;

namespace Utilities.Device
{
	/// <summary>
	/// A network service of the connection manager, with the properties it reported.
	/// </summary>
	public class DeviceNetworkInterface
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceNetworkInterface"/> class.
		/// </summary>
		/// <param name="properties">The properties parsed from "connmanctl services --properties".</param>
		/// <param name="serviceName">The connection manager's name of the service.</param>
		public DeviceNetworkInterface(Dictionary<string, object> properties, string serviceName)
		{
			this.ServiceName = serviceName;

			// Ethernet = [ Method=auto, Interface=eth0, Address=..., MTU=1500 ]
			object ethernet;
			if (properties.TryGetValue("Ethernet", out ethernet) && ethernet is Dictionary<string, string>)
			{
				this.Ethernet = new EthernetProperties((Dictionary<string, string>)ethernet);
			}
		}

		/// <summary>
		/// Gets the name of the service.
		/// </summary>
		public string ServiceName { get; private set; }

		/// <summary>
		/// Gets the Ethernet properties, or null when the service reported none.
		/// </summary>
		public EthernetProperties Ethernet { get; private set; }

		/// <summary>
		/// The Ethernet properties of a service.
		/// </summary>
		public class EthernetProperties
		{
			public EthernetProperties(Dictionary<string, string> values)
			{
				string name;
				values.TryGetValue("Interface", out name);
				this.Interface = name;
			}

			/// <summary>
			/// Gets the name of the network interface, such as eth0.
			/// </summary>
			public string Interface { get; private set; }
		}
	}
}
