/*
 * Tmds.DBus proxies for systemd: the manager looks up or lists units, and each unit can be
 * started, stopped or restarted, and its properties read, set and watched.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tmds.DBus;

// https://www.freedesktop.org/wiki/Software/systemd/dbus/

namespace RenvoNix.Network.SystemdContext.DBus
{
    [DBusInterface("org.freedesktop.systemd1.Manager")]
    public interface ISystemD1Manager : IDBusObject
    {
        /// <summary>
        /// The systemd GetUnit call returns an error for a unit that is not loaded.
        /// </summary>
        Task<ISystemD1Unit> GetUnitAsync(string name);

        /// <summary>
        /// The tuple follows ListUnits order: name, description, load, active and sub state,
        /// follower, the unit object, and the queued job as (id, type, job object).
        /// </summary>
        Task<IEnumerable<(string name, string description, string load_state, string active_state, string sub_state, string follower, ISystemD1Unit unit, (uint, string, IDBusObject))>> ListUnitsAsync();
        Task<T> GetAsync<T>(string prop);
        Task<IDictionary<string, object>> GetAllAsync();
        Task SetAsync(string prop, object val);
        Task<IDisposable> WatchPropertiesAsync(Action<PropertyChanges> handler);
    }

    [DBusInterface("org.freedesktop.systemd1.Unit")]
    public interface ISystemD1Unit : IDBusObject
    {
        /// <summary>
        /// With the default mode "replace", the new job replaces a conflicting queued one; the
        /// returned object is the queued job.
        /// </summary>
        Task<IDBusObject> RestartAsync(string mode = "replace");
        Task<IDBusObject> StartAsync(string mode = "replace");
        Task<IDBusObject> StopAsync(string mode = "replace");
        Task<T> GetAsync<T>(string prop);
        Task<IDictionary<string, object>> GetAllAsync();
        Task SetAsync(string prop, object val);
        /// <summary>
        /// Disposing the returned handle stops the property-change callbacks for this unit.
        /// </summary>
        Task<IDisposable> WatchPropertiesAsync(Action<PropertyChanges> handler);
    }
}
