/*
 * Defines the remote operations every device server offers. Three events push info, statistics and
 * settings the device changed on its own. Calls reboot the device, read defaults, read and write
 * settings and partition selection, set the time and start the device thread.
 */
using System;
using Garvevik.Types;

namespace Garvevik.Device.Types
{
    public interface IRemoteDeviceServer
    {
        event EventHandler<InfoChangedEventArgs> InfoChanged;
        event EventHandler<StatisticsCreatedEventArgs> StaticticsCreated;
        event EventHandler<SettingsChangedEventArgs> SettingsChangedAutonomously;

        DeviceResult RebootDevice();

        DeviceInfoData GetInfoData();
        DeviceSettingsData GetSettingsData();
        ResultCollection SetSettingsData(DeviceSettingsData settingsData, DeviceSettingsExtraData extraData);
        PartitionSelect GetPartitionSelect();
        Result SetPartitionSelect(PartitionSelect partitionSelect);

        DeviceSettingsData GetDefaultSettings();

        Result SetTime(SystemTime time);
        void StartDeviceThread();
    }
}
