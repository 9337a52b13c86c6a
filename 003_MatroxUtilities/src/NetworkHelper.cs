/*
 * Network probes: one times a DNS lookup of a fixed host name, and the other resolves a
 * neighbour's MAC address through the Windows SendARP call in iphlpapi.dll.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using System.Globalization;
using System.Net.NetworkInformation;

namespace Matrox.Utilities
{
    /// <summary>
    /// Contains network-related helper methods.
    /// </summary>
    public static class NetworkHelper
    {
        #region Network management
        public static bool ProfileDnsResponse(out TimeSpan dnsResponseTime)
        {
            bool success = false;
            IPHostEntry dnsResults = null;
            // Wall-clock times are taken around the lookup only, and the elapsed time is reported
            // even when the lookup fails with a SocketException. Success also requires at least
            // one returned address.
            DateTime beforeTime = DateTime.Now;
            try
            {
                dnsResults = Dns.GetHostEntry("www.vendor.example");
                success = true;
            }
            catch (SocketException)
            {
                success = false;
            }
            DateTime afterTime = DateTime.Now;

            if (success)
            {
                success = ((dnsResults != null) && (dnsResults.AddressList != null) && (dnsResults.AddressList.Length > 0));
            }

            dnsResponseTime = afterTime - beforeTime;

            return success;
        }

        #endregion

        #region IP Info
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        static extern int SendARP(int destIP, int srcIP, byte[] macAddress, ref uint physicalAddressLength);

        /// <summary>
        /// Find the mac address of the specified device
        /// </summary>
        /// <param name="address"></param>
        /// <returns>Return string.empty if address not found</returns>
        public static string GetMacAddress(IPAddress address)
        {
            string macAddress = string.Empty;
            byte[] macAddr = new byte[6];
            uint macAddrLen = (uint)macAddr.Length;

            // The address bytes are read as an int in their existing order, so its in-memory
            // layout stays in network order. A return of 0 means success, and macAddrLen is then
            // the length actually filled.
            if (SendARP(BitConverter.ToInt32(address.GetAddressBytes(), 0), 0, macAddr, ref macAddrLen) == 0)
            {
                string[] str = new string[(int)macAddrLen];

                for (int j = 0; j < macAddrLen; j++)
                {
                    str[j] = macAddr[j].ToString("x2", CultureInfo.InvariantCulture);
                }

                // For example, bytes 00 1A 2B 3C 4D 5E give "00:1a:2b:3c:4d:5e"; when SendARP
                // fails, the empty string is returned.
                macAddress = String.Join(":", str);
            }


            return macAddress;
        }
        #endregion
    }
}
