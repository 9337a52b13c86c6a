/*
 * IPv4 helpers, mostly extension methods on IPAddress: numeric comparison, network and broadcast
 * addresses from a mask, and subnet membership using a mask read from the local network
 * interfaces. There is also detection of the machine's own address, string validation and a
 * ping-based in-use check. Most methods first check that their arguments are non-null IPv4
 * addresses and return false, 0 or null otherwise instead of throwing.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;

namespace Matrox.Utilities
{
    public static class IPAddressHelper
    {
        #region Properties
        /// <summary>
        /// Caches the first IPv4, non-loopback unicast address in the Preferred duplicate-detection
        /// state on an interface that is up. When none qualifies, the cache stays null, so the next
        /// read scans the interfaces again.
        /// </summary>
        public static IPAddress LocalIP
        {
            get
            {
                if (localIP == null)
                {
                    foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (n.OperationalStatus == OperationalStatus.Up)
                        {
                            IPInterfaceProperties ipProps = n.GetIPProperties();
                            foreach (UnicastIPAddressInformation info in ipProps.UnicastAddresses)
                            {
                                if ((info.DuplicateAddressDetectionState == DuplicateAddressDetectionState.Preferred)
                                    && IsIPv4Address(info.Address)
                                    && !IPAddress.IsLoopback(info.Address))
                                {
                                    localIP = info.Address;
                                    return localIP;
                                }
                            }
                        }
                    }
                }
                return localIP;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Compares the addresses as unsigned 32-bit numbers; a false result can also mean that
        /// either argument is not IPv4, and the same holds for IsLowerOrEqual.
        /// </summary>
        public static bool IsGreaterOrEqual(this IPAddress address1, IPAddress address2)
        {
            if (!IsValidIPv4Address(address1, "address1") || !IsValidIPv4Address(address2, "address2"))
            {
                return false;
            }

            return address1.IPAddressToValue() >= address2.IPAddressToValue();
        }

        public static bool IsLowerOrEqual(this IPAddress address1, IPAddress address2)
        {
            if (!IsValidIPv4Address(address1, "address1") || !IsValidIPv4Address(address2, "address2"))
            {
                return false;
            }

            return address1.IPAddressToValue() <= address2.IPAddressToValue();
        }

        public static uint IPAddressToValue(this IPAddress address)
        {
            if (!IsValidIPv4Address(address, "address"))
            {
                return 0;
            }

            return BitConverter.ToUInt32(address.GetAddressBytes().Reverse().ToArray(), 0);
        }

        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            if (!IsValidIPv4Address(address, "address") || !IsValidIPv4Address(subnetMask, "subnetMask"))
            {
                return null;
            }

            byte[] addressBytes = address.GetAddressBytes();
            byte[] subnetBytes = subnetMask.GetAddressBytes();
            if (addressBytes.Length != subnetBytes.Length)
            {
                return null;
            }

            byte[] broadcastBytes = new byte[addressBytes.Length];
            for (int i = 0; i < broadcastBytes.Length; i++)
            {
                broadcastBytes[i] = (byte)(addressBytes[i] | (subnetBytes[i] ^ 255));
            }

            return new IPAddress(broadcastBytes);
        }

        public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            if (!IsValidIPv4Address(address, "address") || !IsValidIPv4Address(subnetMask, "subnetMask"))
            {
                return null;
            }

            byte[] addressBytes = address.GetAddressBytes();
            byte[] subnetBytes = subnetMask.GetAddressBytes();
            if (addressBytes.Length != subnetBytes.Length)
            {
                return null;
            }

            byte[] broadcastBytes = new byte[addressBytes.Length];
            for (int i = 0; i < broadcastBytes.Length; i++)
            {
                broadcastBytes[i] = (byte)(addressBytes[i] & subnetBytes[i]);
            }

            return new IPAddress(broadcastBytes);
        }

        /// <summary>
        /// Uses the subnet mask of address2 as found on a local interface, so address2 must be one
        /// of this machine's addresses; otherwise GetSubnetMask returns null and the result is
        /// false. The two addresses match when they are equal in every masked byte.
        /// </summary>
        public static bool IsInSameSubnet(this IPAddress address1, IPAddress address2)
        {
            if (!IsValidIPv4Address(address1, "address1") || !IsValidIPv4Address(address2, "address2"))
            {
                return false;
            }

            byte[] address1Bytes = address1.GetAddressBytes();
            byte[] address2Bytes = address2.GetAddressBytes();
            IPAddress subnetMask = address2.GetSubnetMask();
            if (subnetMask != null)
            {
                byte[] subnetMaskBytes = address2.GetSubnetMask().GetAddressBytes();
                if (address1Bytes.Length != address2Bytes.Length)
                {
                    return false;
                }

                for (int i = 0; i < address1Bytes.Length; i++)
                {
                    if ((address1Bytes[i] & subnetMaskBytes[i]) != (address2Bytes[i] & subnetMaskBytes[i]))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        public static bool IsIPv4Address(this IPAddress address)
        {
            return ((address != null) && (address.AddressFamily == AddressFamily.InterNetwork));
        }

        /// <summary>
        /// Walks every interface's unicast addresses and returns the IPv4 mask of the one equal to
        /// the given address, or null if no local interface holds it.
        /// </summary>
        public static IPAddress GetSubnetMask(this IPAddress localInterface)
        {
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation ipInfo in n.GetIPProperties().UnicastAddresses)
                {
                    if (ipInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        if (localInterface.Equals(ipInfo.Address))
                        {
                            return ipInfo.IPv4Mask;
                        }
                    }
                }
            }

            return null;
        }

        #region Alerts Manager LM
        public static bool IsDecentIPv4Address(string address)
        {
            if (string.IsNullOrEmpty(address))
                return false;

            bool success = true;

            string[] bytes = address.Split('.');
            if (bytes.Length != 4)
                success = false;
            else
            {
                int[] byteValues = new int[4];
                for (int i = 0; i < 4; i++)
                {
                    if (!Int32.TryParse(bytes[i], out byteValues[i]))
                    {
                        success = false;
                        break;
                    }
                    else
                    {
                        if (byteValues[i] < 0 || byteValues[i] > 255)
                        {
                            success = false;
                            break;
                        }
                    }
                }

                if (success)
                {
                    // run a couple of sense checks that don't technically validate a good address, but serve to check for sense
                    success = byteValues[0] > 0 ? true : false;
                }
            }

            return success;
        }

        /// <summary>
        /// Pings with a 10-second timeout and reports true only on a successful reply; a string
        /// that fails IsDecentIPv4Address is never pinged and gives false, and so does a
        /// PingException.
        /// </summary>
        public static bool IsIPAddressInUse(string address)
        {
            bool addressInUse = false;
            if (Matrox.Utilities.IPAddressHelper.IsDecentIPv4Address(address))
            {
                Ping ping = new Ping();
                try
                {
                    PingReply pingReply = ping.Send(address, 10000);
                    if (pingReply.Status == IPStatus.Success)
                    {
                        addressInUse = true;
                    }
                }
                catch (PingException)
                {
                }
            }

            return addressInUse;
        }

        /// <summary>
        /// Same check without the string validation, so any address Ping.Send accepts is pinged.
        /// </summary>
        public static bool IsIPAddressInUse(IPAddress address)
        {
            bool addressInUse = false;
            Ping ping = new Ping();
            try
            {
                PingReply pingReply = ping.Send(address, 10000);
                if (pingReply.Status == IPStatus.Success)
                {
                    addressInUse = true;
                }
            }
            catch (PingException)
            {
            }
            return addressInUse;
        }
        #endregion
        #endregion

        #region Private Methods
        /// <summary>
        /// Equivalent to IsIPv4Address: true only for a non-null address in the InterNetwork
        /// family.
        /// </summary>
        private static bool IsValidIPv4Address(IPAddress address, string addressName)
        {
            if (address == null)
            {
                return false;
            }

            if (address.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Private data members
        /// <summary>
        /// Filled lazily by LocalIP and never reset, so a later change of the machine's address
        /// isn't seen once a value is cached.
        /// </summary>
        private static IPAddress localIP;
        #endregion
    }
}
