using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Collections.Generic;
using System.IO;

using Garvevik.LowLevel;
using Garvevik.Types;
using System.Globalization;
using Utilities.Device;

namespace Garvevik.Device
{
    /// <summary>
    /// Manages access to Garvevik-S device network interfaces.
    /// A network interface is either an Ethernet port or a wireless connection.
    /// </summary>
    public class NetworkInfo
    {
        /// <summary>
        /// Network item used.
        /// </summary>
        private enum NetworkConfigItem : int
        {
            /// <summary>
            /// IPv4 address
            /// </summary>
            IPv4Address,
            /// <summary>
            /// IPv4 netmask
            /// </summary>
            IPv4NetMask,
            /// <summary>
            /// IPv4 Gateway
            /// </summary>
            IPv4Gateway,
            /// <summary>
            /// IPv4 Broadcast
            /// </summary>
            IPv4Broadcast,
            /// <summary>
            /// IPv6 address
            /// </summary>
            IPv6Address,
            /// <summary>
            /// IPv6 netmask
            /// </summary>
            IPv6NetMask,
            /// <summary>
            /// IPv6 Gateway
            /// </summary>
            IPv6Gateway
        }

        /// <summary>
        /// Start Marker.
        /// </summary>
        private const string StartMarker = "# SolvitraNetwork Start";
        /// <summary>
        /// End Marker.
        /// </summary>
        private const string EndMarker = "# SolvitraNetwork End";
        /// <summary>
        /// Duplex=
        /// </summary>
        private const string DuplexCommand = "duplex=";

        /// <summary>
        /// File path of the interface file.
        /// </summary>
        private const string InterfaceFilePath = "/etc/network/interfaces";

        /// <summary>
        /// File path of network_settings.
        /// </summary>
        private const string NetworkSettingsFilePath = "/rw/config/network_settings";

        /// <summary>
        /// Network info.
        /// </summary>
        private Dictionary<string, NetworkConfigData> networkInfoDataDictionary =
            new Dictionary<string, NetworkConfigData>();

        /// <summary>
        /// Contains all the lines in the interface file.
        /// </summary>
        private List<string> interfaceFileContent = new List<string>();

        /// <summary>
        /// Contains all the lines in the network settings file.
        /// </summary>
        private List<string> networkSettingsFileContent = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkInfo"/> class.
        /// </summary>
        public NetworkInfo()
        {
            // The interfaces file and the settings file are loaded first because the DHCP state
            // and the duplex mode of each adapter are read from these cached lines while the
            // adapters are enumerated.
            LoadInterfaceFile();
            LoadNetworkSettingsFile();
            LoadNetworkInfoData();
        }

        /// <summary>
        /// Adds a network Item.
        /// </summary>
        /// <param name="networkInterface">Network interface.</param>
        /// <param name="networkIndex">Network index.</param>
        /// <param name="networkInfoData">Network info.</param>
        /// <returns>True if the Add occur without a problem.</returns>
        public bool AddNetworkItem(string networkInterface, int networkIndex, NetworkConfigData networkInfoData)
        {
            // The key is built as "interface:index", for example "eth0:1"; Dictionary.Add throws
            // ArgumentException when that key is already present.
            networkInfoDataDictionary.Add(networkInterface + ":" + networkIndex.ToString(CultureInfo.InvariantCulture), networkInfoData);
            return true;
        }

        /// <summary>
        /// Remove a network Item.
        /// </summary>
        /// <param name="address">Address of the network item to remove.</param>
        /// <returns>True if the Remove occurs without a problem.</returns>
        public bool RemoveNetworkItem(string address)
        {
            // An empty key means no match, so an address that is not found leaves the dictionary
            // unchanged and the method still returns true.
            string networkKey = string.Empty;
            foreach (KeyValuePair<string, NetworkConfigData> item in networkInfoDataDictionary)
            {
                // Only the IPv4 address is compared, and only the first matching entry is removed,
                // even if several entries share the address.
                if (address == item.Value.Ipv4Address)
                {
                    // The [key,value] pair has been found.
                    networkKey = item.Key.ToString();
                    break;
                }
            }
            if (!string.IsNullOrEmpty(networkKey))
            { // remove it from the dictionary.
                networkInfoDataDictionary.Remove(networkKey);
            }

            return true;
        }

        /// <summary>
        /// Gets the network information.
        /// </summary>
        /// <returns>A dictionary holding the Garvevik-S network information.</returns>
        public Dictionary<string, NetworkConfigData> GetNetworkInfo()
        {
            // The returned dictionary is the live instance, so changes made by the caller are seen
            // by this object.
            return networkInfoDataDictionary;
        }

        /// <summary>
        /// Gets the V4 IP address.
        /// </summary>
        /// <param name="intefaceId">interfaceId.</param>
        /// <returns>Network information.</returns>
        public string GetIPv4NetworkAddress(string intefaceId)
        {
            return this.GetIPNetworkDataString(intefaceId, NetworkConfigItem.IPv4Address);
        }

        /// <summary>
        /// Gets the V4 NetMask.
        /// </summary>
        /// <param name="interfaceId">InterfaceId.</param>
        /// <returns>IPv4 netmask.</returns>
        public string GetIPv4Netmask(string interfaceId)
        {
            return this.GetIPNetworkDataString(interfaceId, NetworkConfigItem.IPv4NetMask);
        }

        /// <summary>
        /// Gets the V4 Gateway address.
        /// </summary>
        /// <param name="interfaceId">interfaceId.</param>
        /// <returns>Gateway address.</returns>
        public string GetIPv4Gateway(string interfaceId)
        {
            return this.GetIPNetworkDataString(interfaceId, NetworkConfigItem.IPv4Gateway);
        }

        /// <summary>
        /// Gets the V4 Broadcast address.
        /// </summary>
        /// <param name="interfaceId">interfaceId.</param>
        /// <returns>Broadcast address.</returns>
        public string GetIPv4BroadcastAddress(string interfaceId)
        {
            return this.GetIPNetworkDataString(interfaceId, NetworkConfigItem.IPv4Broadcast);
        }

        /// <summary>
        /// Gets the V6 address.
        /// </summary>
        /// <param name="interfaceId">interfaceId.</param>
        /// <returns>V6 address.</returns>
        public string GetIPv6NetworkAddress(string interfaceId)
        {
            return this.GetIPNetworkDataString(interfaceId, NetworkConfigItem.IPv6Address);
        }

        /// <summary>
        /// Gets the V6 NetMask.
        /// </summary>
        /// <param name="interfaceId">interfaceId.</param>
        /// <returns>V6 NetMask.</returns>
        public string GetIPv6Netmask(string interfaceId)
        {
            return this.GetIPNetworkDataString(interfaceId, NetworkConfigItem.IPv6NetMask);
        }

        /// <summary>
        /// Gets the V6 Gateway address.
        /// </summary>
        /// <param name="interfaceId">interfaceId.</param>
        /// <returns>V6 Gateway address.</returns>
        public string GetIPv6Gateway(string interfaceId)
        {
            return this.GetIPNetworkDataString(interfaceId, NetworkConfigItem.IPv6Gateway);
        }

        /// <summary>
        /// Applies the network changes.
        /// </summary>
        /// <param name="newDictNetworkInfoData">New dictionary of network information.</param>
        /// <returns>True if all went well.</returns>
        public bool ApplyChanges(Dictionary<string, NetworkConfigData> newDictNetworkInfoData)
        {
            // The content is rebuilt from the cached lines with every marked block removed, so
            // each adapter below is written once, no matter how often this runs.
            List<string> newInterfaceFileContent = new List<string>();
            //Remove entries currently managed by MatroxNetworking.
            newInterfaceFileContent = this.LoadStrippedDownIntefaceList();

            // Each value is written on its own line of the interfaces file.
            foreach (KeyValuePair<string, NetworkConfigData> item in newDictNetworkInfoData)
            {
                // Every value is checked before any line is built or any file is touched, so a
                // value containing a line break fails the whole call and leaves both files as they
                // were.
                NetworkInfo.CheckSingleLineValue(item.Key, "adapter name");
                NetworkInfo.CheckSingleLineValue(item.Value.Ipv4Address, "address");
                NetworkInfo.CheckSingleLineValue(item.Value.Ipv4NetMask, "netmask");
                NetworkInfo.CheckSingleLineValue(item.Value.Ipv4Gateway, "gateway");
            }

            foreach(KeyValuePair<string, NetworkConfigData> item in newDictNetworkInfoData)
            {
                // The leading space separates the keyword from the adapter name, for example "auto
                // eth0" and "# SolvitraNetwork Start eth0".
                string networkadaptername = " " + item.Key.ToString();
                newInterfaceFileContent.Add(string.Empty);
                // The start and end markers enclose the block so that LoadStrippedDownIntefaceList
                // can find and drop it on the next apply.
                newInterfaceFileContent.Add(NetworkInfo.StartMarker + networkadaptername);
                newInterfaceFileContent.Add("auto" + networkadaptername);
                
                if (!item.Value.UseDhcp)
                {
                    newInterfaceFileContent.Add("iface" + networkadaptername + " inet static");

                    if (!string.IsNullOrEmpty(item.Value.Ipv4Address))
                    {
                        // A value that does not split into four dotted parts comes back empty, and
                        // the raw value is written instead.
                        string ipv4AddressActual = NetworkInfo.CleanIPv4AddressFormat(item.Value.Ipv4Address);
                        if (string.IsNullOrEmpty(ipv4AddressActual))
                        {
                            newInterfaceFileContent.Add("address " + item.Value.Ipv4Address);
                        }
                        else
                        {
                            newInterfaceFileContent.Add("address " + ipv4AddressActual);
                        }
                    }

                    if (!string.IsNullOrEmpty(item.Value.Ipv4NetMask))
                    {
                        string ipv4Netmask = NetworkInfo.CleanIPv4AddressFormat(item.Value.Ipv4NetMask);
                        if (string.IsNullOrEmpty(ipv4Netmask))
                        {
                            newInterfaceFileContent.Add("netmask " + item.Value.Ipv4NetMask);
                        }
                        else
                        {
                            newInterfaceFileContent.Add("netmask " + ipv4Netmask);
                        }
                    }

                    if (!string.IsNullOrEmpty(item.Value.Ipv4Gateway))
                    {
                        string ipv4Gateway = NetworkInfo.CleanIPv4AddressFormat(item.Value.Ipv4Gateway);
                        if (string.IsNullOrEmpty(ipv4Gateway))
                        {
                            newInterfaceFileContent.Add("gateway " + item.Value.Ipv4Gateway);
                        }
                        else
                        {
                            newInterfaceFileContent.Add("gateway " + ipv4Gateway);
                        }
                    }

                    // Do not write the metric if 0.
                    if (item.Value.Ipv4Metric != 0)
                    {
                        newInterfaceFileContent.Add("metric " + item.Value.Ipv4Metric);
                    }
                }
                else
                {
                    newInterfaceFileContent.Add("iface" + networkadaptername + " inet dhcp");
                }

                // There is only one settings file, so each adapter overwrites it and the link
                // setting of the last adapter in the dictionary wins.
                if (item.Value.NetworkLinkConfiguration == NetworkLinkConfiguration.Auto)
                {
                    // File.Delete does not throw when the file is absent, so Auto can be applied
                    // again without error.
                    File.Delete(NetworkSettingsFilePath);
                }
                else
                {
                    NetworkInfo.WriteNetworkSettingsFile(item.Value.NetworkLinkConfiguration);
                }

                // The extra newline leaves an empty line after the block; SaveNewInterfaceFile
                // writes no more than one empty line in a row.
                newInterfaceFileContent.Add(NetworkInfo.EndMarker + networkadaptername + Environment.NewLine);
            }

            // The list also counts lines that were kept from the old file, so false is returned
            // only when there was nothing to keep and nothing was added.
            if (newInterfaceFileContent.Count > 0)
            {
                NetworkInfo.SaveNewInterfaceFile(newInterfaceFileContent);
                // sync is run after the write so the new interfaces file reaches storage before a
                // possible reboot.
                DeviceHelper.ExecuteProcess("sync", string.Empty, ProcessStartType.Wait);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ensures a value written into the interfaces file holds no line breaks or other control characters.
        /// </summary>
        /// <param name="value">Value to check, may be null.</param>
        /// <param name="description">Description of the value.</param>
        private static void CheckSingleLineValue(string value, string description)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            foreach (char c in value)
            {
                // char.IsControl covers CR and LF, which would otherwise start a new line in the
                // interfaces file.
                if (char.IsControl(c))
                {
                    throw new ArgumentException("Invalid character in network " + description + ".");
                }
            }
        }

        /// <summary>
        /// IPv4 has a special format that needs to be respected.
        /// </summary>
        /// <param name="address">IPv4 address.</param>
        /// <returns>IPv4 section with leading zeros removed.</returns>
        private static string CleanIPv4AddressFormat(string address)
        {
            string cleanIp = string.Empty;

            char separator = '.';
            string[] addressInfo = address.Split(new char[] { separator });
            
            //Make sure the format is correct.
            if(addressInfo.Length != 4)
            {
                // A value with other than four parts returns empty, and the caller then writes the
                // value unchanged.
                return cleanIp;
            }

            bool firstItem = true;
            foreach (string item in addressInfo)
            {
                // Convert.ToInt32 throws FormatException for a part that is not a number, such as
                // an empty part in "1..2.3"; no range check is made, so "300" is kept as it is.
                int value = Convert.ToInt32(item, CultureInfo.InvariantCulture);
                if (firstItem)
                {
                    firstItem = false;
                }
                else
                {
                    cleanIp += ".";
                }
                cleanIp += value.ToString(CultureInfo.InvariantCulture);
            }

            return cleanIp;
        }

        /// <summary>
        /// Saves the new interface file in /etc/network/interfaces.
        /// Note that the geiven argument newInterfaceFileContent will only contain lines that should
        /// be preserved in the interfaces file.
        /// </summary>
        /// <param name="newInterfaceFileContent">new interface file content.</param>
        /// <returns>True is the file was saved.</returns>
        private static bool SaveNewInterfaceFile(List<string> newInterfaceFileContent)
        {
            bool fileWritten = false;
            int numberOfEmptyLines = 0;
            // The file is rewritten only if it already exists; when it is missing nothing is
            // written and false is returned.
            if (File.Exists(NetworkInfo.InterfaceFilePath))
            {
                using (StreamWriter sw = new StreamWriter(NetworkInfo.InterfaceFilePath, false))
                {
                    foreach (string currentLine in newInterfaceFileContent)
                    {
                        if (string.IsNullOrEmpty(currentLine))
                        {
                            numberOfEmptyLines++;
                        }
                        else
                        {
                            numberOfEmptyLines = 0;
                        }

                        // The counter goes to 2 on the second empty line in a row, so every run of
                        // empty lines is written as a single one.
                        if (numberOfEmptyLines < 2)
                        {
                            // Prevents having more than on empty line succellively in the interface file.
                            sw.Write("\n" + currentLine);
                            fileWritten = true;
                        }
                    }

                    sw.Flush();
                }
            }

            return fileWritten;
        }

        /// <summary>
        /// Save the new network_settings file in /rw/config.
        /// </summary>
        /// <param name="networkSettings">Network settings.</param>
        private static void WriteNetworkSettingsFile(NetworkLinkConfiguration networkSettings)
        {
            string duplex = null;
            if (networkSettings == NetworkLinkConfiguration.Full)
            {
                duplex = "full";
            }
            else if (networkSettings == NetworkLinkConfiguration.Half)
            {
                duplex = "half";
            }

            // The old file is always deleted first, so a value other than Full or Half leaves no
            // settings file, which is read back as Auto.
            File.Delete(NetworkSettingsFilePath);

            if(duplex != null)
            {
                using (StreamWriter sw = new StreamWriter(NetworkSettingsFilePath, false))
                {
                    string newLine = NetworkInfo.DuplexCommand + duplex;
                    sw.WriteLine(newLine);
                    sw.Flush();
                }
            }
        }

        /// <summary>
        /// Loads the Network information.
        /// </summary>
        /// <returns>True if the Load went well.</returns>
        private bool LoadNetworkInfoData()
        {
            this.networkInfoDataDictionary.Clear();
            NetworkInterface[] networkInterfaceArray = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface netInterface in networkInterfaceArray)
            {
                // The loopback interface and the sit tunnel interfaces are skipped, so they never
                // show up in the dictionary.
                if (netInterface.Id != "lo" && !netInterface.Id.StartsWith("sit", StringComparison.OrdinalIgnoreCase))
                {
                    // We skip the Loopback and  the "device sit0" for IPv6 tunel.

                    NetworkConfigData currentInterfaceData = new NetworkConfigData();
                    currentInterfaceData.AdapterName = netInterface.Id;
                    currentInterfaceData.MacAddress = netInterface.GetPhysicalAddress().ToString();
                    // The DHCP state comes from the interfaces file, not from the live interface.
                    currentInterfaceData.UseDhcp = GetDHCPState(netInterface.Id);

                    IPInterfaceProperties ipif = netInterface.GetIPProperties();

                    currentInterfaceData.DnsName = ipif.DnsSuffix;
                    foreach (IPAddressInformation addr in ipif.UnicastAddresses)
                    {
                        IPAddress currentAddress = addr.Address;
                        if (currentAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                        {
                            currentInterfaceData.Ipv6Address = addr.Address.ToString();
                        }
                        else
                        {
                            StringBuilder ip = new StringBuilder(string.Empty, 16);
                            StringBuilder netmask = new StringBuilder(string.Empty, 16);
                            StringBuilder broadcast = new StringBuilder(string.Empty, 16);
                            // The native call is given the interface id, not the address, so it
                            // gives the same values for every IPv4 address on the interface, and
                            // the last one read stays.
                            NativeMethods.GetIPv4NetworkInfo(netInterface.Id, ip, broadcast, netmask);

                            currentInterfaceData.Ipv4Address = ip.ToString();
                            currentInterfaceData.Ipv4BroadcastAddress = broadcast.ToString();
                            currentInterfaceData.Ipv4NetMask = netmask.ToString();

                            IPInterfaceProperties adapterProperties = netInterface.GetIPProperties();
                            // With zero or one gateway that gateway is used; with two or more
                            // only the first IPv4 gateway is kept.
                            if (adapterProperties.GatewayAddresses.Count < 2) /*Only one gateway is used*/
                            {
                                foreach (GatewayIPAddressInformation gwa in adapterProperties.GatewayAddresses)
                                {
                                    currentInterfaceData.Ipv4Gateway = gwa.Address.ToString();
                                }
                            }
                            else
                            {
                                foreach (GatewayIPAddressInformation gwa in adapterProperties.GatewayAddresses)
                                {
                                    if (gwa.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                    {
                                        currentInterfaceData.Ipv4Gateway = gwa.Address.ToString();
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    currentInterfaceData.NetworkLinkConfiguration = GetConnectionSettings();
                    // The adapter id alone is the key here, unlike the "interface:index" keys
                    // built by AddNetworkItem.
                    this.networkInfoDataDictionary.Add(currentInterfaceData.AdapterName, currentInterfaceData);
                }
            }

            return (this.networkInfoDataDictionary.Count > 0);
        }
        

        /// <summary>
        /// Gets a network propety, by its name and by its network interface ID.
        /// </summary>
        /// <param name="intefaceID">Interface Id</param>
        /// <param name="netInfoItem">Network info item.</param>
        /// <returns>The information as string.</returns>
        private string GetIPNetworkDataString(string intefaceID, NetworkConfigItem netInfoItem)
        {
            string value = string.Empty;
            foreach (KeyValuePair<string, NetworkConfigData> item in this.networkInfoDataDictionary)
            {
                // The interface id is matched without regard to case; if several keys match, the
                // last one wins, and when none match an empty string is returned.
                if (item.Key.ToUpperInvariant() == intefaceID.ToUpperInvariant())
                {
                    switch (netInfoItem)
                    {
                        case NetworkConfigItem.IPv4Address:
                            value = item.Value.Ipv4Address;
                            break;
                        case NetworkConfigItem.IPv4NetMask:
                            value = item.Value.Ipv4NetMask;
                            break;
                        case NetworkConfigItem.IPv4Gateway:
                            value = item.Value.Ipv4Gateway;
                            break;
                        case NetworkConfigItem.IPv4Broadcast:
                            value = item.Value.Ipv4BroadcastAddress;
                            break;
                        case NetworkConfigItem.IPv6Address:
                            value = item.Value.Ipv6Address;
                            break;
                        case NetworkConfigItem.IPv6NetMask:
                            value = item.Value.Ipv6NetMask;
                            break;
                        case NetworkConfigItem.IPv6Gateway:
                            value = item.Value.Ipv6Gateway;
                            break;
                        default:
                            value = string.Empty;
                            break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Gets the state of the DHCP, whether it in use or not.
        /// </summary>
        /// <param name="adapter">Address of the adapter.</param>
        /// <returns>True is DHCP is used.</returns>
        private bool GetDHCPState(string adapter)
        {
            if(this.interfaceFileContent.Count == 0)
            {
                // The file is read again when the cache is empty, for example when the file was
                // missing at load time.
                this.LoadInterfaceFile();
            }

            bool dhcpUsed = false;
            foreach (string interfaceData in this.interfaceFileContent)
            {
                // This is a plain substring test, so "eth1" also matches lines for "eth10", and
                // any such line that holds both "iface" and "dhcp" turns DHCP on.
                if (interfaceData.Contains(adapter) && !interfaceData.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                {
                    if (interfaceData.Contains("iface") && interfaceData.Contains("dhcp"))
                    {
                        dhcpUsed = true;
                    }
                }
            }

            return dhcpUsed;
        }

        /// <summary>
        /// Getic Interface list after removal of Network info data.
        /// </summary>
        /// <returns>List of lines.</returns>
        private List<string> LoadStrippedDownIntefaceList()
        {
            List<string> newInterfaceFileContent = new List<string>();
            bool skip = false;

            foreach (string interfaceData in this.interfaceFileContent)
            {
                // Every line from a start marker through its end marker is dropped, the two marker
                // lines included; without a matching end marker everything after the start marker
                // is dropped.
                if (interfaceData.StartsWith(NetworkInfo.StartMarker, StringComparison.OrdinalIgnoreCase))
                {
                    skip = true;
                }

                if (!skip)
                {
                    //We keep this line
                    newInterfaceFileContent.Add(interfaceData);
                }

                if (interfaceData.StartsWith(NetworkInfo.EndMarker, StringComparison.OrdinalIgnoreCase))
                {
                    skip = false;
                }
            }

            return newInterfaceFileContent;
        }

        /// <summary>
        /// Loads the Interface File from /etc/network/interfaces.
        /// </summary>
        /// <returns>True is the file is correctly loaded.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool", Justification = "It is part of the filename.")]
        private bool LoadInterfaceFile()
        {
            this.interfaceFileContent.Clear();
            if (File.Exists(NetworkInfo.InterfaceFilePath))
            {
                using (StreamReader sr = File.OpenText(NetworkInfo.InterfaceFilePath))
                {
                    string s = string.Empty;
                    while ((s = sr.ReadLine()) != null)
                    {
                        this.interfaceFileContent.Add(s);
                    }
                }
            }

            return (this.interfaceFileContent.Count > 0);
        }

        /// <summary>
        /// Load sttings from the the settings file.
        /// </summary>
        /// <returns><c>True</c>, If the file read content is not empty.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool", Justification = "It is part of the filename.")]
        private bool LoadNetworkSettingsFile()
        {
            this.networkSettingsFileContent.Clear();
            if (File.Exists(NetworkInfo.NetworkSettingsFilePath))
            {
                using (StreamReader sr = File.OpenText(NetworkInfo.NetworkSettingsFilePath))
                {
                    string s = string.Empty;
                    while ((s = sr.ReadLine()) != null)
                    {
                        // Lines are trimmed and empty lines are skipped, so GetConnectionSettings
                        // only sees lines that have content.
                        s = s.Trim();
                        if (!string.IsNullOrEmpty(s))
                        {
                            this.networkSettingsFileContent.Add(s);
                        }
                    }
                }
            }

            return (this.networkSettingsFileContent.Count > 0);
        }

        /// <summary>
        /// Get the current connection settings of the device.
        /// </summary>
        /// <returns>The current network link settings.</returns>
        private NetworkLinkConfiguration GetConnectionSettings()
        {
            NetworkLinkConfiguration networkSettings = NetworkLinkConfiguration.Auto;

            if (this.networkSettingsFileContent.Count == 0)
            {
                this.LoadNetworkSettingsFile();
            }

            if (this.networkSettingsFileContent.Count != 0)
            {
                foreach (string currentConfigLine in this.networkSettingsFileContent)
                {
                    if (currentConfigLine.Contains(DuplexCommand))
                    {
                        // The text after the first '=' is compared without regard to case or
                        // surrounding spaces; a value that is neither FULL nor HALF leaves the
                        // earlier result, and the last valid duplex line wins.
                        string setDuplex = currentConfigLine.Substring(currentConfigLine.IndexOf("=", StringComparison.OrdinalIgnoreCase) + 1).ToUpperInvariant();
                        setDuplex = setDuplex.Trim();
                        if (setDuplex == "FULL")
                        {
                            networkSettings = NetworkLinkConfiguration.Full;
                        }
                        else if(setDuplex == "HALF")
                        {
                            networkSettings = NetworkLinkConfiguration.Half;
                        }
                    }
                }
            }

            return networkSettings;
        }
    }
}
