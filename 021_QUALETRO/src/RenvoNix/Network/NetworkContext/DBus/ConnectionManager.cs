/*
 * Tmds.DBus proxies for ConnMan: the manager lists services with their properties, and each
 * service can set one property.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Tmds.DBus;

namespace RenvoNix.Network.NetworkContext.DBus
{
    [DBusInterface("net.connman.Service")]
    public interface IConnManService : IDBusObject
    {
        Task SetPropertyAsync(string name, object value);
    }

    // https://git.kernel.org/pub/scm/network/connman/connman.git/tree/doc/manager-api.txt
    [DBusInterface("net.connman.Manager")]
    public interface IConnectionManager : IDBusObject
    {
        /// <summary>
        /// Each tuple pairs a service proxy with that service's property dictionary, so properties
        /// need no second call.
        /// </summary>
        Task<IEnumerable<(IConnManService, IDictionary<string, object>)>> GetServicesAsync();
    }
}
