using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;

namespace Utilities.Device
{
	/// <summary>
	/// This class will provide properties and methods for interacting with
	/// the various devices' network settings.
	/// </summary>
	public class DeviceNetworkSettings
	{
		// Helper variable for doing our logging
		private static readonly Log4netExt Log = new Log4netExt(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

		private const string ConnectionManagerCommand = "connmanctl";
		private const string HostnameManagerCommand = "hostnamectl";
		private const string ServiceCommand = "services";
		private const string ServicePropertiesCommand = "services --properties ";

		/// <summary>
		/// This method fetches all the {Ethernet , Wifi} network services and
		/// queries for more properties for each found network service.
		/// </summary>
		/// <returns>A list of network interface information</returns>
		public static List<DeviceNetworkInterface> GetNetworkInterfaces()
		{
			int exitCode;
			string connmanctlResult, connmanctlError;
			List<string> currentNetworkServices;
			List<DeviceNetworkInterface> networkInterfaces;

			// Set the arguments and launch a ConnManCtl to get a list of the current network services
			exitCode = DeviceHelper.ExecuteProcess(DeviceNetworkSettings.ConnectionManagerCommand, ServiceCommand, ProcessStartType.Wait, out connmanctlResult, true, out connmanctlError);

			// 0 is the normal exit code
			if (exitCode != 0)
			{
				// A failed listing gives an empty list, never null, so callers can iterate without
				// a check.
				return new List<DeviceNetworkInterface>();
			}

			// Split the result up into lines and parse the list
			string[] rawServices = connmanctlResult.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

			// For every service found an ethernet or a wifi interface
			currentNetworkServices = new List<string>();
			foreach (string rawLine in rawServices)
			{
				// The service identifier is the last field of each line
				string[] fields = Regex.Split(rawLine.Trim(), @"\s+");
				string service = fields[fields.Length - 1];

				// An ethernet and either Wifi identifier starts with the following texts
				if (service.StartsWith("ethernet_", StringComparison.Ordinal) || service.StartsWith("wifi_", StringComparison.Ordinal))
				{
					currentNetworkServices.Add(service);
				}
			}

			// For every network service found, find their info
			networkInterfaces = new List<DeviceNetworkInterface>();
			foreach (string currentNetworkService in currentNetworkServices)
			{
				string contentOutput, contentError;
				int exitCodeProcess = DeviceHelper.ExecuteProcess(DeviceNetworkSettings.ConnectionManagerCommand, DeviceNetworkSettings.ServicePropertiesCommand + currentNetworkService, ProcessStartType.Wait, out contentOutput, true, out contentError);

				// Since we want to get some network information, we'll create a default network infoset if we didn't find one
				DeviceNetworkInterface current = null;
				// A service is still reported when its properties query fails. It just carries an
				// empty property set, which keeps the result aligned with the services found.
				if (exitCodeProcess != 0)
				{
					current = new DeviceNetworkInterface(new Dictionary<string, object>(), currentNetworkService);
				}
				else
				{
					current = new DeviceNetworkInterface(UniversalUnixParser.ParseProcessContent(contentOutput), currentNetworkService);
				}

				networkInterfaces.Add(current);
			}

			return networkInterfaces;
		}

		/// <summary>
		/// Disables IPv4.
		/// </summary>
		/// <returns><c>true</c> if the operation succeeded, <c>false</c> if it did not succeed</returns>
		public static bool DisableIPv4(string interfaceName)
		{
			string serviceName = DeviceNetworkSettings.GetServiceNameFromInterfaceName(interfaceName);
			if (serviceName == null)
			{
				DeviceNetworkSettings.Log.Error("Unable to find the name of the service in charge of the '" + interfaceName + "' interface", "DisableIPv4", 125);
				return false;
			}

			// Every setter resolves the service through the interface name first. With no match
			// the manager is never called and the method returns false.
			string arguments = "config " + serviceName + " --ipv4 off";

			int exitCode;
			string connmanctlResult, connmanctlError;
			exitCode = DeviceHelper.ExecuteProcess(ConnectionManagerCommand, arguments, ProcessStartType.Wait, out connmanctlResult, true, out connmanctlError);

			if (exitCode == 0)
			{
				return true;
			}

			DeviceNetworkSettings.Log.Error(string.Format("Could not disable IPv4 (returned {0}).", exitCode), "DisableIPv4", 148);
			return false;
		}

		/// <summary>
		/// Setss the ipv4 address as a static address.  If the address is
		/// not valid, an error will occur and the operation is aborted.
		/// </summary>
		/// <returns><c>true</c>, if process result was 0, otherwise returns <c>false</c>.</returns>
		public static bool SetStaticIP(string interfaceName, string staticIP, string netmask, string gateway)
		{
			string serviceName = DeviceNetworkSettings.GetServiceNameFromInterfaceName(interfaceName);
			if (serviceName == null)
			{
				DeviceNetworkSettings.Log.Error("Unable to find the name of the service in charge of the '" + interfaceName + "' interface", "SetStaticIP", 166);
				return false;
			}

			// The address, netmask and gateway are quoted one by one. An empty value adds nothing,
			// so the argument list ends up shorter.
			string arguments = "config " + serviceName + " --ipv4 manual " + DeviceNetworkSettings.QuoteArgument(staticIP) + " " + DeviceNetworkSettings.QuoteArgument(netmask) + " " + DeviceNetworkSettings.QuoteArgument(gateway);

			int exitCode;
			string connmanctlResult, connmanctlError;
			exitCode = DeviceHelper.ExecuteProcess(ConnectionManagerCommand, arguments, ProcessStartType.Wait, out connmanctlResult, true, out connmanctlError);

			if (exitCode == 0)
			{
				return true;
			}

			DeviceNetworkSettings.Log.Error(string.Format("Could not set the provided static IP address (returned {0}. Make sure to input a proper IP address.", exitCode), "SetStaticIP", 189);
			return false;
		}

		/// <summary>
		/// Sets the network in DHCP mode,
		/// since the DHCP mode is the default, it's more less of a reset operation
		/// </summary>
		/// <returns><c>true</c>, if process result was 0, <c>false</c> otherwise.</returns>
		public static bool SetDHCP(string interfaceName)
		{
			string serviceName = DeviceNetworkSettings.GetServiceNameFromInterfaceName(interfaceName);
			if (serviceName == null)
			{
				DeviceNetworkSettings.Log.Error("Unable to find the name of the service in charge of the '" + interfaceName + "' interface", "SetDHCP", 203);
				return false;
			}

			string arguments = string.Format("config {0} --ipv4 dhcp", serviceName);

			int exitCode;
			string connmanctlResult, connmanctlError;
			exitCode = DeviceHelper.ExecuteProcess(ConnectionManagerCommand, arguments, ProcessStartType.Wait, out connmanctlResult, true, out connmanctlError);

			if (exitCode == 0)
			{
				return true;
			}

			DeviceNetworkSettings.Log.Error(string.Format("Could not switch back to DHCP (returned {0}).", exitCode), "SetDHCP", 226);
			return false;
		}

		/// <summary>
		/// Sets the server DNS of the network interface.
		/// </summary>
		/// <returns><c>true</c>, if process result was 0, <c>false</c> otherwise.</returns>
		/// <param name="interfaceName">Interface name.</param>
		/// <param name="dnsServers">Domain Name Servers, each separated by a space</param>
		public static bool SetDNSServerNames(string interfaceName, string dnsServers)
		{
			string serviceName = DeviceNetworkSettings.GetServiceNameFromInterfaceName(interfaceName);
			if (serviceName == null)
			{
				DeviceNetworkSettings.Log.Error("Unable to find the name of the service in charge of the '" + interfaceName + "' interface", "SetDNSServerNames", 241);
				return false;
			}

			// Each space-separated server is quoted on its own so that it stays a separate
			// argument. A null input is split as an empty string, which gives a single empty item
			// that quotes to nothing.
			string arguments = "config " + serviceName + " --nameservers " + string.Join(" ", Array.ConvertAll(Regex.Split(dnsServers ?? string.Empty, @"\s+"), DeviceNetworkSettings.QuoteArgument));

			int exitCode;
			string connmanctlResult, connmanctlError;
			exitCode = DeviceHelper.ExecuteProcess(ConnectionManagerCommand, arguments, ProcessStartType.Wait, out connmanctlResult, true, out connmanctlError);

			if (exitCode == 0)
			{
				return true;
			}

			DeviceNetworkSettings.Log.Error(string.Format("Could not set the server names {0} (returned {1}).", dnsServers, exitCode), "SetDNSServerNames", 264);
			return false;
		}

		/// <summary>
		/// Disables IPv6.
		/// </summary>
		/// <returns><c>true</c>, if process result was 0, <c>false</c> otherwise.</returns>
		public static bool DisableIPv6(string interfaceName)
		{
			string serviceName = DeviceNetworkSettings.GetServiceNameFromInterfaceName(interfaceName);
			if (serviceName == null)
			{
				DeviceNetworkSettings.Log.Error("Unable to find the name of the service in charge of the '" + interfaceName + "' interface", "DisableIPv6", 279);
				return false;
			}

			string arguments = "config " + serviceName + " --ipv6 off";

			int exitCode;
			string connmanctlResult, connmanctlError;
			exitCode = DeviceHelper.ExecuteProcess(DeviceNetworkSettings.ConnectionManagerCommand, arguments, ProcessStartType.Wait, out connmanctlResult, true, out connmanctlError);

			if (exitCode != 0)
			{
				DeviceNetworkSettings.Log.Error(string.Format("Could not disable IPv6 (returned {0}.", exitCode), "DisableIPv6", 302);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sets the IPv6 address as a static address.
		/// If the address is not valid, an error will occur and the operation is aborted.
		/// </summary>
		/// <returns><c>true</c>, if process result was 0, <c>false</c> otherwise.</returns>
		public static bool SetStaticIPv6(string interfaceName, string staticIP, uint prefixLen, string gateway)
		{
			string serviceName = DeviceNetworkSettings.GetServiceNameFromInterfaceName(interfaceName);
			if (serviceName == null)
			{
				DeviceNetworkSettings.Log.Error("Unable to find the name of the service in charge of the '" + interfaceName + "' interface", "SetStaticIPv6", 320);
				return false;
			}

			// The prefix length is an unsigned integer, so it goes in unquoted, while the address
			// and gateway are quoted.
			string arguments = string.Format("config {0} --ipv6 manual {1} {2} {3}", serviceName, DeviceNetworkSettings.QuoteArgument(staticIP), prefixLen.ToString(), DeviceNetworkSettings.QuoteArgument(gateway));

			int exitCode;
			string connmanctlResult, connmanctlError;
			exitCode = DeviceHelper.ExecuteProcess(ConnectionManagerCommand, arguments, ProcessStartType.Wait, out connmanctlResult, true, out connmanctlError);

			if (exitCode == 0)
			{
				return true;
			}

			DeviceNetworkSettings.Log.Error(string.Format("Could not set the provided static IP address (returned {0}). Make sure to input a proper IP address.", exitCode), "SetStaticIPv6", 343);
			return false;
		}

		/// <summary>
		/// Sets the network in DHCP mode, however this operation does not depend on the auto config, it overrides it.
		/// Furthermore since the DHCP mode is the default mode, it's more less of a reset operation
		/// </summary>
		/// <returns><c>true</c>, if process result was 0, <c>false</c> otherwise.</returns>
		public static bool SetIpv6DHCP(string interfaceName)
		{
			string serviceName = DeviceNetworkSettings.GetServiceNameFromInterfaceName(interfaceName);
			if (serviceName == null)
			{
				DeviceNetworkSettings.Log.Error("Unable to find the name of the service in charge of the '" + interfaceName + "' interface", "SetIpv6DHCP", 357);
				return false;
			}

			// "auto" is the connection manager's IPv6 mode that this method treats as DHCP.
			string arguments = string.Format("config {0} --ipv6 auto", serviceName);

			int exitCode;
			string connmanctlResult, connmanctlError;
			exitCode = DeviceHelper.ExecuteProcess(ConnectionManagerCommand, arguments, ProcessStartType.Wait, out connmanctlResult, true, out connmanctlError);

			if (exitCode == 0)
			{
				return true;
			}

			DeviceNetworkSettings.Log.Error(string.Format("Could not switch back to DHCP (returned {0}).", exitCode), "SetIpv6DHCP", 380);
			return false;
		}

		/// <summary>
		/// Sets the name of the host.
		/// </summary>
		/// <returns><c>true</c>, if process result was 0, <c>false</c> otherwise.</returns>
		/// <param name="hostName">New host name</param>
		public static bool SetHostName(string hostName)
		{
			// Set the arguments and launch a HostnameCtl to set a new hostname
			string arguments = "set-hostname " + DeviceNetworkSettings.QuoteArgument(hostName);
			string stdOut, stdError;
			// Host names go to the host name manager, not the connection manager, so they need no
			// service lookup.
			int exitCode = DeviceHelper.ExecuteProcess(DeviceNetworkSettings.HostnameManagerCommand, arguments, ProcessStartType.Wait, out stdOut, true, out stdError);

            if (exitCode == 0)
			{
				return true;
			}

			// The error text that was captured is logged along with the exit code, because host
			// name failures explain themselves there.
			DeviceNetworkSettings.Log.Error(string.Format("Could change the hostname (returned {0} : {1}.", exitCode, stdError), "SetHostName", 409);
			return false;
		}

		/// <summary>
		/// Retrieves the name of the service name by the interface name from the output of
		/// the program 'connmanctl'
		/// </summary>
		/// <returns>The name of the service if it is currently available, null otherwise.</returns>
		/// <param name="interfaceName">Interface name.</param>
		private static string GetServiceNameFromInterfaceName(string interfaceName)
		{
			string serviceName = null;
			// Runs a full listing plus one properties query per service on every lookup. That
			// means each setter below launches the connection manager several times before it even
			// makes its change.
			List<DeviceNetworkInterface> devices = DeviceNetworkSettings.GetNetworkInterfaces();

			foreach (DeviceNetworkInterface device in devices)
			{
				// Only services that expose Ethernet details can match. A service whose properties
				// query failed has an empty property set, so it is never chosen here.
				if (device.Ethernet != null
					&& device.Ethernet.Interface == interfaceName)
				{
					serviceName = device.ServiceName;
					// When more than one service reports the same interface, the first one listed
					// wins.
					break;
				}
			}

			return serviceName;
		}

		/// <summary>
		/// Wraps a value in quotes so that it is passed to the executable as a single argument.
		/// </summary>
		/// <returns>The quoted value, or an empty string if the value is null or empty.</returns>
		/// <param name="value">Value to quote.</param>
		private static string QuoteArgument(string value)
		{
			// Null or empty gives an empty string and no quotes at all, so the argument simply
			// drops out of the command line.
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}

			// Doubles any backslashes that sit right before a quote and escapes the quote, so the
			// process sees it as a literal character. For example a\"b becomes a\\\"b.
			string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
			// Backslashes at the end get doubled so they cannot escape the closing quote we add.
			// For example C:\dir\ becomes "C:\dir\\".
			escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
			return "\"" + escaped + "\"";
		}
	}
}
