/*
 * Reads and writes the IPv4 and DNS settings of the first LAN interface through the ConnMan daemon
 * over the D-Bus system bus. The constructor opens the bus connection and blocks until it is
 * connected. Each read or write fetches ConnMan's service list, keeps ethernet and wifi services,
 * and picks one by its position in that list. A read polls until the interface's IPv4 method
 * matches its configured method, then maps the values into an EthernetInterface. A write first
 * compares against a fresh read, then pushes nameservers and IPv4 configuration, with one lock
 * object serializing the public properties.
 */
using RenvoNix.Network.NetworkContext.DBus;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.ContextDetails;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using Tmds.DBus;
using Settings = QUALETRO.Types.Decoder.ContextDetails.Settings;

namespace RenvoNix.Network.NetworkContext
{
    public class ConnManNetworkContext : INetworkContext, IDisposable
    {
        /// <summary>
        /// IsAvailable only checks that this file exists; the D-Bus calls below never run it.
        /// </summary>
        private const string ConnectionManagerCommand = "/usr/bin/connmanctl";

        private Connection dbusConnection;
        private bool disposedValue = false;

        /// <summary>
        /// The Settings getter and setter call EthernetInterface1 while already holding this lock,
        /// which works because Monitor locks are reentrant on the same thread.
        /// </summary>
        private readonly object syncObject = new object();

        public ConnManNetworkContext()
        {
            dbusConnection = new Connection(Address.System);
            // Blocking on Wait means a connection failure surfaces from the constructor, wrapped
            // in an AggregateException.
            dbusConnection.ConnectAsync().Wait();
        }

        ~ConnManNetworkContext()
        {
            // Passing false only marks the object disposed and leaves the connection alone, since
            // it may already be finalized.
            Dispose(false);
        }

        public static bool IsAvailable
        {
            get
            {
                return File.Exists(ConnectionManagerCommand);
            }
        }

        public EthernetInterface EthernetInterface1
        {
            get
            {
                lock (syncObject)
                {
                    // The tuple is (null, null) when no ethernet or wifi service exists, so this
                    // getter can return null.
                    var (dbusService, networkInterface) = this.GetLanInterface(NetworkInterfaceId.Lan1);

                    return networkInterface;
                }
            }
            set
            {
                lock (syncObject)
                {
                    // A null value is ignored and does not clear any settings.
                    if (value != null)
                    {
                        if (value.InterfaceID != NetworkInterfaceId.Lan1)
                            throw new Exception("Unxpected error.");

                        this.SetLanInterface(value);
                    }
                }
            }
        }

        public Settings Settings
        {
            get
            {
                lock (syncObject)
                {
                    return new Settings
                    {
                        EthernetInterface = this.EthernetInterface1
                    };
                }
            }
            set
            {
                lock (syncObject)
                {
                    if (value != null)
                    {
                        // The getter re-reads the live state from ConnMan, so a write is issued
                        // only when the requested interface differs from what the daemon currently
                        // reports.
                        if (this.EthernetInterface1 != value.EthernetInterface)
                        {
                            Log.Debug($"Changing lan1 setting: {value.EthernetInterface}");
                            this.EthernetInterface1 = value.EthernetInterface;
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private IEnumerable<(IConnManService, IDictionary<string, object>)> GetServices()
        {
            // A new proxy for the ConnMan root object is created on every call, and nothing is
            // cached between reads.
            var connectionManager = dbusConnection.CreateProxy<IConnectionManager>("net.connman", "/");

            var result = connectionManager.GetServicesAsync();

            // Result blocks until the D-Bus reply arrives and rethrows any failure wrapped in an
            // AggregateException.
            return result.Result;
        }

        private IEnumerable<(IConnManService, IDictionary<string, object>)> GetNetworkInterfaces()
        {
            var netServiceTypes = new List<string> { "ethernet", "wifi" };

            // The cast makes Contains compare with object equality, so the boxed string in the
            // Type property still matches "ethernet" or "wifi" through string's Equals override.
            return this.GetServices().Where(p => ((IEnumerable<object>)netServiceTypes).Contains(p.Item2["Type"]));
        }

        private void SetLanInterface(EthernetInterface value)
        {
            // Re-reading here may itself wait up to about five seconds for the interface to
            // settle.
            var (service, originalValue) = this.GetLanInterface(value.InterfaceID);

            if (value != originalValue)
            {
                service.SetPropertyAsync("Nameservers.Configuration", (value.DnsServers ?? string.Empty).Split(' ').ToArray()).Wait();

                // Only DHCP and Manual send an IPv4 configuration; any other mode changes only the
                // nameservers.
                switch (value.IPv4Mode)
                {
                    case IPv4Mode.DHCP:
                        service.SetPropertyAsync("IPv4.Configuration", new Dictionary<string, object>() { { "Method", "dhcp" } }).Wait();
                        break;

                    case IPv4Mode.Manual:
                        var args = new Dictionary<string, object>() { { "Method", "manual" } };

                        var ipv4 = value.Ipv4Address;
                        // Blank fields are left out of the dictionary instead of being sent as
                        // empty strings.
                        if (!string.IsNullOrWhiteSpace(ipv4))
                            args.Add("Address", ipv4);

                        var netmask = value.Ipv4NetMask;
                        if (!string.IsNullOrWhiteSpace(netmask))
                            args.Add("Netmask", netmask);

                        var gateway = value.Ipv4Gateway;
                        if (!string.IsNullOrWhiteSpace(gateway))
                            args.Add("Gateway", gateway);

                        service.SetPropertyAsync("IPv4.Configuration", args).Wait();
                        break;
                }
            }
        }

        private (IConnManService, EthernetInterface) GetLanInterface(NetworkInterfaceId id)
        {
            IConnManService dbusService;
            ServiceAdapter networkSettings = null;
            bool ok = false;
            // Ten polls 500 ms apart give roughly five seconds before the read gives up and
            // throws.
            int tries = 10;

            do
            {
                var services = this.GetNetworkInterfaces().ToArray();

                int index = 0;
                // Lan1 and Lan2 are the first and second services in the filtered list, in the
                // order the manager returned them.
                switch (id)
                {
                    case NetworkInterfaceId.Lan1:
                        {
                            index = 0;
                            break;
                        }
                    case NetworkInterfaceId.Lan2:
                        {
                            index = 1;
                            break;
                        }
                    default:
                        throw new Exception("Unexpected error.");
                }

                if (index >= services.Count())
                    return (null, null);

                var networkInterface = services[index];
                var (service, properties) = networkInterface;
                dbusService = service;

                networkSettings = new ServiceAdapter(networkInterface);

                var ipv4Method = networkSettings.IPv4?.Method;
                var ipv4ConfigMethod = networkSettings.IPv4Configuration?.Method;

                // For example, if the configuration says "manual" while the active IPv4 method is
                // still "dhcp", the interface has not applied the change yet, so the loop retries.
                ok = ipv4Method != null && Equals(ipv4ConfigMethod, ipv4Method);
                if (!ok)
                {
                    tries -= 1;
                    if (tries <= 0)
                        throw new Exception($"Network Interface is unresponsive: {string.Join(", ", properties.Select(p => p.Key + " = " + p.Value?.ToString()))}");

                    Thread.Sleep(TimeSpan.FromMilliseconds(500));
                }
            } while (!ok);


            var ipv4 = networkSettings.IPv4;
            var method = ipv4.Method;
            // Nameservers come from the IPv4 block first, then from the service itself, and
            // otherwise an empty list.
            var nameServers = ipv4.Nameservers ?? networkSettings.Nameservers ?? new string[] { };
            var ipv4Mode = IPv4Mode.DHCP;
            // "auto" counts as DHCP, and both "manual" and "fixed" count as Manual; any other
            // method throws.
            switch (method)
            {
                case "dhcp": ipv4Mode = IPv4Mode.DHCP; break;
                case "manual": case "fixed": ipv4Mode = IPv4Mode.Manual; break;
                case "auto": ipv4Mode = IPv4Mode.DHCP; break;
                default: throw new Exception($"Unexpected error (id = {id}, method = {method}).");
            }
            var address = ipv4.Address ?? string.Empty;
            var gateway = ipv4.Gateway ?? string.Empty;
            var netmask = ipv4.Netmask ?? string.Empty;


            var ethernetInterface = new EthernetInterface(id)
            {
                IpConfig = IpConfig.IPv4,
                IPv4Mode = ipv4Mode,
                Ipv4Address = address,
                Ipv4Gateway = gateway,
                Ipv4NetMask = netmask,
                DnsServers = string.Join(' ', nameServers)
            };

            return (dbusService, ethernetInterface);
        }

        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops after the first.
            if (!disposedValue)
            {
                if (disposing)
                {
                    dbusConnection?.Dispose();
                    dbusConnection = null;
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// The logger is named after the declaring type, found through reflection on this static
        /// initializer.
        /// </summary>
        private static readonly ValvoRo.Utils.Log4NetExt Log = new ValvoRo.Utils.Log4NetExt(log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));
    }
}
