/*
 * Hands out random non-negative ints that are unique among the values not yet released, keeping
 * issued values in a collection guarded by one lock.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Security.Permissions;
using System.Management;
using System.Linq;

namespace Matrox.Utilities
{
    public class GuidGenerator
    {
        private Collection<int> guids = new Collection<int>();
        private Random random = new Random();
        private object guidSyncLock = new object();

        public int CreateUniqueGuid()
        {
            int result = -1;
            lock (guidSyncLock)
            {
                // Random.Next never returns a negative value, so the -1 start value never comes
                // back; the loop redraws until it finds an unused value.
                do
                {
                    result = random.Next();
                } while (guids.Contains(result));
                guids.Add(result);
            }
            return result;
        }

        public void RemoveGuid(int guid)
        {
            lock (guidSyncLock)
            {
                if (guids.Contains(guid))
                {
                    guids.Remove(guid);
                }
            }
        }
    }
}
