/*
 * Picks a multicast address that is not in a given list of existing addresses. The string overload
 * parses each entry, skips any that fail to parse, and hands the rest to the IPAddress overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace RenvoNix.Utils
{
    public static class IPAddressHelper
    {
        public static string NewMulticastAddressAsString(IEnumerable<string> existingHosts = null)
        {
            var arg = existingHosts?
                .Select(host => IPAddress.TryParse(host, out var res) ? res : null)
                .Where(p => p != null) ?? Enumerable.Empty<IPAddress>();
            return NewMulticastAddress(arg).ToString();
        }

        public static IPAddress NewMulticastAddress(IEnumerable<IPAddress> existingHosts = null)
        {
            var existingHosts2 = existingHosts?.ToList() ?? new List<IPAddress>();

            byte[] newMcastAddrBytes = null;
            if (existingHosts2.Count() > 0)
                newMcastAddrBytes = existingHosts2.First().GetAddressBytes();

            if (newMcastAddrBytes == null || (newMcastAddrBytes.Length != 4 && newMcastAddrBytes.Length != 16))
            {
                newMcastAddrBytes = new byte[] { 239, 0, 20, 10 };
            }
          
            int updateByte = 1;

            // For 16-byte addresses the first two bytes become 255 and 5, and the byte at index 11
            // is varied. For IPv4 the first byte becomes 239, and the byte at index 1 is varied.
            if (newMcastAddrBytes.Length == 16)
            {
                updateByte = 11;
                newMcastAddrBytes[0] = 255;
                newMcastAddrBytes[1] = 5;
            }
            else
                newMcastAddrBytes[0] = 239;

            IPAddress newMcastAddr = null;
            byte i = 0;
            // The bound stops i before it could wrap past 255, so the values tried run from 0 to
            // 254.
            while (newMcastAddr == null && i < 255)
            {
                newMcastAddrBytes[updateByte] = i;
                var candidateAddress = new IPAddress(newMcastAddrBytes);
            
                if (!existingHosts2.Contains(candidateAddress))
                    newMcastAddr = candidateAddress;
                else i++;
                    
            }

            // This fallback applies only after all 255 candidates matched, and it is not checked
            // against the list.
            if(newMcastAddr == null)
            {
                newMcastAddr = new IPAddress(new byte[] { 224, 30, 20, 10 });
            }

            return newMcastAddr;
        }
    }
}
