/*
 * Bundles public device settings with extra settings for protobuf serialization and provides a
 * deep copy.
 */
using Garvevik.Types;
using ProtoBuf;

namespace Garvevik.Device.Types
{
    [ProtoContract]
    public class InternalDeviceSettingsData
    {
        public InternalDeviceSettingsData()
        {
            // ExtraData starts non-null, so cloning an object whose ExtraData is null still yields
            // an empty instance.
            ExtraData = new DeviceSettingsExtraData();
        }
        [ProtoMember(1)]
        public DeviceSettingsData PublicSettings { get; set; }
        [ProtoMember(2)]
        public DeviceSettingsExtraData ExtraData { get; set; }

        public InternalDeviceSettingsData DeepClone()
        {
            var obj = new InternalDeviceSettingsData();
            // PublicSettings must be set before cloning, since it is dereferenced unconditionally;
            // the as cast gives null on a type mismatch.
            obj.PublicSettings = this.PublicSettings.DeepClone() as DeviceSettingsData;
            if (this.ExtraData != null)
            {
                obj.ExtraData = this.ExtraData.DeepClone() as DeviceSettingsExtraData;
            }
            return obj;
        }
    }
}
