/*
 * Wraps a proxy to the systemd manager object on the system D-Bus, forwarding property access,
 * unit lookup and unit listing straight to it. The constructor opens the bus connection and blocks
 * until it is connected, so creating an instance fails when the system bus cannot be reached.
 * IsAvailable lets callers check for systemctl on disk first without connecting.
 */
using System;
using System.IO;
using Tmds.DBus;
using RenvoNix.Network.SystemdContext.DBus;
using System.Threading.Tasks;
using log4net;
using System.Collections.Generic;

namespace RenvoNix.Network.SystemdContext
{
    public class SystemdContext: ISystemdContext
    {
        private const string SystemdCommand = "/bin/systemctl";

        private Connection dbusConnection;
        private readonly ISystemD1Manager managerProxy;
        private bool disposedValue;

        public SystemdContext()
        {
            dbusConnection = new Connection(Tmds.DBus.Address.System);
            // Wait rethrows a connection failure wrapped in an AggregateException rather than as
            // the original exception type.
            dbusConnection.ConnectAsync().Wait();

            managerProxy = dbusConnection.CreateProxy<ISystemD1Manager>(
                        "org.freedesktop.systemd1",
                        new ObjectPath("/org/freedesktop/systemd1")
                    );
        }

        ~SystemdContext() => Dispose(false);

        public static bool IsAvailable => File.Exists(SystemdCommand);

        public ObjectPath ObjectPath => managerProxy.ObjectPath;

        public void Dispose() => Dispose(true);

        public Task<IDictionary<string, object>> GetAllAsync() =>
            managerProxy.GetAllAsync();

        public Task<T> GetAsync<T>(string prop) =>
            managerProxy.GetAsync<T>(prop);

        public Task<ISystemD1Unit> GetUnitAsync(string name) =>
            managerProxy.GetUnitAsync(name);

        /// <summary>
        /// Each tuple mirrors one row of systemd's ListUnits reply, and the nested triple carries
        /// the unit's queued job id, type and object.
        /// </summary>
        public Task<IEnumerable<(string name, string description, string load_state, string active_state, string sub_state, string follower, ISystemD1Unit unit, (uint, string, IDBusObject))>> ListUnitsAsync() =>
            managerProxy.ListUnitsAsync();

        public Task SetAsync(string prop, object val) =>
            managerProxy.SetAsync(prop, val);

        public Task<IDisposable> WatchPropertiesAsync(Action<PropertyChanges> handler) =>
            managerProxy.WatchPropertiesAsync(handler);

        /// <summary>
        /// The flag turns repeat calls into no-ops. Only an explicit Dispose closes the connection;
        /// the finalizer path just marks the object disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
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
    }
}
