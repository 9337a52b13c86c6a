using System;
using Utilities.Device;

namespace Garvevik.Types
{
    /// <summary>
    /// Parameters of this device unit, read from the device's own persistent info files
    /// (/etc/device/info1.gg, info2.gg, /rw/firmware/info3.gg, info4.gg) through
    /// <see cref="DevicePersistentInfo"/>.
    /// </summary>
    public static class GarvevikParfile
    {
        /// <summary>
        /// The files are read once, on first use.
        /// </summary>
        private static readonly Lazy<DevicePersistentInfo> persistentInfo = new Lazy<DevicePersistentInfo>(() => new DevicePersistentInfo());

        /// <summary>
        /// Gets the serial number of the device: the SerialNumber entry of the files, else the
        /// fallback serial number generated once for the unit.
        /// </summary>
        public static string SerialNumber
        {
            get { return persistentInfo.Value.SerialNumber; }
        }
    }
}
