/*
 * Event payload for settings the device changed on its own; the private setter means the
 * constructor fixes the value.
 */
using System;
using Garvevik.Types;

namespace Garvevik.Device.Types
{
    [Serializable]
    public class SettingsChangedEventArgs : EventArgs
    {
        public SettingsChangedEventArgs(DeviceSettingsData settings)
        {
            Settings = settings;
        }

        public DeviceSettingsData Settings { get; private set; }
    }
}
