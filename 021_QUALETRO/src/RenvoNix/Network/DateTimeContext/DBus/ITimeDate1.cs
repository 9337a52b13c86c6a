/*
 * Tmds.DBus proxy contract for systemd's timedated: it sets the clock, timezone, RTC mode and NTP,
 * and reads or watches its properties.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tmds.DBus;

namespace RenvoNix.Network.DateTimeContext.DBus
{
    [DBusInterface("org.freedesktop.timedate1")]
    public interface ITimeDate1 : IDBusObject
    {
        /// <summary>
        /// usecUtc is microseconds since the Unix epoch, or an offset when relative is true;
        /// userInteraction allows an interactive authorization prompt.
        /// </summary>
        Task SetTimeAsync(long usecUtc, bool relative, bool userInteraction);
        Task SetTimezoneAsync(string timezone, bool userInteraction);
        Task SetLocalRTCAsync(bool localRtc, bool fixSystem, bool userInteraction);
        Task SetNTPAsync(bool useNtp, bool userInteraction);

        Task<T> GetAsync<T>(string prop);
        Task<IDictionary<string, object>> GetAllAsync();
        /// <summary>
        /// Disposing the returned handle stops the property-change callbacks.
        /// </summary>
        Task<IDisposable> WatchPropertiesAsync(Action<PropertyChanges> handler);
    }
}
