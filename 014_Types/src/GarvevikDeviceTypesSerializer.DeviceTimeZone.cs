/*
 * Converts the DeviceTimeZone enum to and from a protobuf varint in field 1, accepting only
 * numeric values 0 through 89 in both directions.
 */
using Garvevik.Device.Types;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GarvevikDeviceTypesSerializer : TypeModel
{

    static private void Write(Garvevik.Types.DeviceTimeZone pValue, ProtoWriter pProtoWriter) 
    {
        ProtoWriter.WriteFieldHeader(1, WireType.Variant, pProtoWriter);
        int value = (int)pValue;
        if (value >= 0 && value <= 89)
        {
            ProtoWriter.WriteInt32(value, pProtoWriter);
        }
        else
        {
            ProtoWriter.ThrowEnumException(pProtoWriter, (object)pValue);
        }
    }
    /// <summary>
    /// Reads only the varint payload, so the caller must already have consumed the field header.
    /// </summary>
    static private Garvevik.Types.DeviceTimeZone Read(Garvevik.Types.DeviceTimeZone pValue, ProtoReader pProtoReader) 
    {
        Garvevik.Types.DeviceTimeZone result = default(Garvevik.Types.DeviceTimeZone);
        int num = pProtoReader.ReadInt32();
        // For example, 89 becomes that enum value, while 90 or -1 throws.
        if (num >= 0 && num <= 89)
        {
            result = (Garvevik.Types.DeviceTimeZone)num;
        }
        else
        {
            pProtoReader.ThrowEnumException(typeof(Garvevik.Types.DeviceTimeZone), num);
        }
        return result;
    }
}
