/*
 * Event payload carrying device info; only the constructor sets it, because the setter is private.
 */
using System;
using Garvevik.Types;

namespace Garvevik.Device.Types
{
    [Serializable]
    public class InfoChangedEventArgs : EventArgs
    {
        public InfoChangedEventArgs(DeviceInfoData info)
        {
            Info = info;
        }

        public DeviceInfoData Info { get; private set; }
    }
}
