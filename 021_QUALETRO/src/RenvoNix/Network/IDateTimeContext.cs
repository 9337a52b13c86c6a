using RenvoNix.Network.DateTimeContext.DBus;
using QUALETRO.Types;
using System;
using System.Threading.Tasks;

namespace RenvoNix.Network
{
    /// <summary>
    /// Inherits the D-Bus timedate1 methods and adds the NTP server address and offset handling on
    /// top.
    /// </summary>
    public interface IDateTimeContext : ITimeDate1
    {
        /// <summary>
        /// Represents the UTC offset based on the current settings.
        /// </summary>
        TimeSpan UtcOffset { get; }

        /// <summary>
        /// The NTP server address is read here rather than through the timedate1 properties
        /// inherited from ITimeDate1.
        /// </summary>
        Task<string> GetNTPServerAddressAsync();

        /// <summary>
        /// Returns true if succeeded.
        /// </summary>
        Task<bool> SetNTPServerAddressAsync(string address);
    }

    /// <summary>
    /// Read-only view of the clock state for consumers; the owner must dispose it.
    /// </summary>
    public interface IDateTimeService : IDisposable
    {
        /// <summary>
        /// Gets a boolean value indicating if NTP has synchronized the clock or not.
        /// </summary>
        bool IsNTPSynchronized { get; }

        /// <summary>
        /// Exposed as a plain property, so readers get a value without awaiting a call.
        /// </summary>
        string NTPServerAddress { get; }

        /// <summary>
        /// Uses the device enum rather than a raw zone string, so only listed zones can be
        /// reported.
        /// </summary>
        DeviceTimeZone TimeZone { get; }
    }
}
