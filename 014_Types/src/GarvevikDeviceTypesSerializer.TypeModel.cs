/*
 * Maps a fixed set of device-settings, user, network, RS232, capture, encoding and audio types to
 * integer keys, and routes protobuf-net write and read calls to a typed Write or Read overload
 * according to that key. The static constructor fills the shared knownTypes table once, and
 * GetKeyImpl answers type lookups from it. Serialize and Deserialize each switch on a key, cast
 * the untyped value to the type for that key, and call the matching overload. For some keys,
 * Deserialize goes through small ReadXxx helpers that replace a null value with the type's default
 * before reading. The table and both switches must use the same numbers, so adding a type means
 * editing all three.
 */
using System;
using System.Collections.Generic;
using Garvevik.Device.Types;
using Garvevik.Types;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GarvevikDeviceTypesSerializer : TypeModel
{
    /// <summary>
    /// Holds no instance state, because the type-to-key table is static and every instance shares
    /// it.
    /// </summary>
    public GarvevikDeviceTypesSerializer()
    {
    }

    /// <summary>
    /// Runs once, before the class is first used, so knownTypes is filled before any GetKeyImpl
    /// call can look into it.
    /// </summary>
    static GarvevikDeviceTypesSerializer()
    {
        // The capacity of 55 equals the number of Add calls below, so the table does not need to
        // grow while it is filled.
        knownTypes = new Dictionary<Type, int>(55);
        // Dictionary.Add throws if a type is added twice, so a repeated type would make the type
        // initializer fail and leave the class unusable. The number given here is the key
        // GetKeyImpl returns for this type.
        knownTypes.Add(typeof(DecoderSettingsData), 5);
        knownTypes.Add(typeof(EncoderSettingsData), 5);
        knownTypes.Add(typeof(InternalDeviceSettingsData), 2);
        knownTypes.Add(typeof(UserCredential), 3);
        knownTypes.Add(typeof(UserRepository), 4);
        knownTypes.Add(typeof(DeviceSettingsData), 5);
        knownTypes.Add(typeof(DeviceSettingsExtraData), 6);
        knownTypes.Add(typeof(UserRole), 7);
        knownTypes.Add(typeof(AudioOutData), 8);
        knownTypes.Add(typeof(VideoOutData), 9);
        // Only this exact closed generic is registered, so a KeyValuePair with any other type
        // arguments gets -1 from GetKeyImpl.
        knownTypes.Add(typeof(KeyValuePair<string, NetworkConfigData>), 10);
        knownTypes.Add(typeof(NetworkTimeProtocolData), 11);
        knownTypes.Add(typeof(DeviceTimeZone), 12);
        knownTypes.Add(typeof(RS232Data), 13);
        // This pair and the one with StreamAction as its value share the DecodeStreamId key type
        // but are separate entries with their own keys, 14 and 16.
        knownTypes.Add(typeof(KeyValuePair<DecodeStreamId, DecodeStreamData>), 14);
        knownTypes.Add(typeof(DecoderVideoOutData), 15);
        knownTypes.Add(typeof(KeyValuePair<DecodeStreamId, StreamAction>), 16);
        knownTypes.Add(typeof(CaptureData), 17);
        knownTypes.Add(typeof(EncoderVideoOutData), 18);
        knownTypes.Add(typeof(MulticastData), 19);
        knownTypes.Add(typeof(EncodingData), 20);
        knownTypes.Add(typeof(RtspData), 21);
        knownTypes.Add(typeof(StreamAction), 22);
        knownTypes.Add(typeof(RecordingData), 23);
        knownTypes.Add(typeof(Credentials), 24);
        knownTypes.Add(typeof(DisplayModeOrigin), 25);
        knownTypes.Add(typeof(VideoParameters), 26);
        knownTypes.Add(typeof(DisplayScaling), 27);
        knownTypes.Add(typeof(ProcampsData), 28);
        knownTypes.Add(typeof(NetworkConfigData), 29);
        knownTypes.Add(typeof(RS232BaudRate), 30);
        knownTypes.Add(typeof(RS232ParityCheck), 31);
        knownTypes.Add(typeof(RS232DataBitCount), 32);
        knownTypes.Add(typeof(RS232StopBitCount), 33);
        knownTypes.Add(typeof(RS232FlowControl), 34);
        knownTypes.Add(typeof(RS232Mode), 35);
        knownTypes.Add(typeof(RS232TcpMode), 36);
        knownTypes.Add(typeof(DecodeStreamId), 37);
        knownTypes.Add(typeof(DecodeStreamData), 38);
        // Size is written with its namespace here and again in both switches, so all three places
        // name the same type.
        knownTypes.Add(typeof(Garvevik.Types.Size), 39);
        knownTypes.Add(typeof(CaptureAudioData), 40);
        knownTypes.Add(typeof(CaptureFpsDivider), 41);
        knownTypes.Add(typeof(HdmiSignalPath), 42);
        knownTypes.Add(typeof(FrameSizeOrigin), 43);
        knownTypes.Add(typeof(EncodingPreset), 44);
        knownTypes.Add(typeof(GroupOfPictures), 45);
        knownTypes.Add(typeof(RateControl), 46);
        knownTypes.Add(typeof(SystemTime), 47);
        knownTypes.Add(typeof(VideoMode), 48);
        knownTypes.Add(typeof(NetworkLinkConfiguration), 49);
        knownTypes.Add(typeof(Bounds), 50);
        knownTypes.Add(typeof(StreamingProtocol), 51);
        knownTypes.Add(typeof(AudioBitrate), 52);
        knownTypes.Add(typeof(AudioSamplingRate), 53);
        // This is the last entry; its key, 54, matches the highest case in both switches.
        knownTypes.Add(typeof(AudioInPort), 54);
    }

    /// <summary>
    /// The key of a known type, or -1 for a type this model does not know.
    /// </summary>
    protected override int GetKeyImpl(Type key)
    {
        int value;
        // The lookup matches the exact Type only, so a subclass of a registered type is not found
        // and gets -1. A null key makes Dictionary throw ArgumentNullException instead of
        // returning -1.
        return knownTypes.TryGetValue(key, out value) ? value : -1;
    }

    /// <summary>
    /// The key selects the cast, so value must have the runtime type that belongs to that key.
    /// Otherwise the cast throws InvalidCastException, and a null value cast to a struct such as
    /// KeyValuePair throws NullReferenceException.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoWriter dest)
    {
        // Each case returns right after its Write call, so there is no fall-through and only one
        // overload runs for a key.
        switch (key)
        {
            // Keys 0 and 1 are handled here even though the constructor does not record 0 or 1 for
            // any type.
            case 0: Write((DecoderSettingsData)value, dest); return;
            case 1: Write((EncoderSettingsData)value, dest); return;
            case 2: Write((InternalDeviceSettingsData)value, dest); return;
            case 3: Write((UserCredential)value, dest); return;
            case 4: Write((UserRepository)value, dest); return;
            case 5: Write((DeviceSettingsData)value, dest); return;
            case 6: Write((DeviceSettingsExtraData)value, dest); return;
            case 7: Write((UserRole)value, dest); return;
            case 8: Write((AudioOutData)value, dest); return;
            case 9: Write((VideoOutData)value, dest); return;
            case 10: Write((KeyValuePair<string, NetworkConfigData>)value, dest); return;
            case 11: Write((NetworkTimeProtocolData)value, dest); return;
            case 12: Write((DeviceTimeZone)value, dest); return;
            case 13: Write((RS232Data)value, dest); return;
            case 14: Write((KeyValuePair<DecodeStreamId, DecodeStreamData>)value, dest); return;
            case 15: Write((DecoderVideoOutData)value, dest); return;
            case 16: Write((KeyValuePair<DecodeStreamId, StreamAction>)value, dest); return;
            case 17: Write((CaptureData)value, dest); return;
            case 18: Write((EncoderVideoOutData)value, dest); return;
            case 19: Write((MulticastData)value, dest); return;
            case 20: Write((EncodingData)value, dest); return;
            case 21: Write((RtspData)value, dest); return;
            case 22: Write((StreamAction)value, dest); return;
            case 23: Write((RecordingData)value, dest); return;
            case 24: Write((Credentials)value, dest); return;
            case 25: Write((DisplayModeOrigin)value, dest); return;
            case 26: Write((VideoParameters)value, dest); return;
            case 27: Write((DisplayScaling)value, dest); return;
            case 28: Write((ProcampsData)value, dest); return;
            case 29: Write((NetworkConfigData)value, dest); return;
            case 30: Write((RS232BaudRate)value, dest); return;
            case 31: Write((RS232ParityCheck)value, dest); return;
            case 32: Write((RS232DataBitCount)value, dest); return;
            case 33: Write((RS232StopBitCount)value, dest); return;
            case 34: Write((RS232FlowControl)value, dest); return;
            case 35: Write((RS232Mode)value, dest); return;
            case 36: Write((RS232TcpMode)value, dest); return;
            case 37: Write((DecodeStreamId)value, dest); return;
            case 38: Write((DecodeStreamData)value, dest); return;
            case 39: Write((Garvevik.Types.Size)value, dest); return;
            case 40: Write((CaptureAudioData)value, dest); return;
            case 41: Write((CaptureFpsDivider)value, dest); return;
            case 42: Write((HdmiSignalPath)value, dest); return;
            case 43: Write((FrameSizeOrigin)value, dest); return;
            case 44: Write((EncodingPreset)value, dest); return;
            case 45: Write((GroupOfPictures)value, dest); return;
            case 46: Write((RateControl)value, dest); return;
            case 47: Write((SystemTime)value, dest); return;
            case 48: Write((VideoMode)value, dest); return;
            case 49: Write((NetworkLinkConfiguration)value, dest); return;
            case 50: Write((Bounds)value, dest); return;
            case 51: Write((StreamingProtocol)value, dest); return;
            case 52: Write((AudioBitrate)value, dest); return;
            case 53: Write((AudioSamplingRate)value, dest); return;
            case 54: Write((AudioInPort)value, dest); return;
            // A key with no case, for example -1 or 55, writes nothing and raises no error, so the
            // caller gets no sign that the value was skipped.
            default: return;
        }
    }

    /// <summary>
    /// The result is whatever the chosen Read overload returns, so callers must use the returned
    /// object rather than the value they passed in. For a struct type, Read gets a copy, so a new
    /// state can come back only through the return value.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoReader source)
    {
        // Where value is cast directly, a null value reaches Read as null. Cases routed through a
        // ReadXxx helper replace a null value with the type's default first.
        switch (key)
        {
            case 0: return Read((DecoderSettingsData)value, source);
            case 1: return Read((EncoderSettingsData)value, source);
            case 2: return Read((InternalDeviceSettingsData)value, source);
            case 3: return Read((UserCredential)value, source);
            case 4: return Read((UserRepository)value, source);
            case 5: return Read((DeviceSettingsData)value, source);
            case 6: return Read((DeviceSettingsExtraData)value, source);
            // This case calls a helper instead of casting here, so a null value becomes
            // default(UserRole) and is never unboxed directly.
            case 7: return ReadUserRole(value, source);
            case 8: return Read((AudioOutData)value, source);
            case 9: return Read((VideoOutData)value, source);
            // KeyValuePair is a struct, and unboxing null to it would throw, so this case goes
            // through a helper that supplies a default pair.
            case 10: return ReadNetworkConfigPair(value, source);
            case 11: return Read((NetworkTimeProtocolData)value, source);
            case 12: return ReadDeviceTimeZone(value, source);
            case 13: return Read((RS232Data)value, source);
            case 14: return ReadDecodeStreamDataPair(value, source);
            case 15: return Read((DecoderVideoOutData)value, source);
            case 16: return ReadStreamActionPair(value, source);
            case 17: return Read((CaptureData)value, source);
            case 18: return Read((EncoderVideoOutData)value, source);
            case 19: return Read((MulticastData)value, source);
            case 20: return Read((EncodingData)value, source);
            case 21: return Read((RtspData)value, source);
            case 22: return ReadStreamAction(value, source);
            case 23: return Read((RecordingData)value, source);
            case 24: return Read((Credentials)value, source);
            case 25: return ReadDisplayModeOrigin(value, source);
            case 26: return Read((VideoParameters)value, source);
            case 27: return ReadDisplayScaling(value, source);
            case 28: return Read((ProcampsData)value, source);
            case 29: return Read((NetworkConfigData)value, source);
            case 30: return ReadBaudRate(value, source);
            case 31: return ReadParityCheck(value, source);
            case 32: return ReadDataBitCount(value, source);
            case 33: return ReadStopBitCount(value, source);
            case 34: return ReadFlowControl(value, source);
            case 35: return ReadRS232Mode(value, source);
            case 36: return ReadRS232TcpMode(value, source);
            case 37: return ReadDecodeStreamId(value, source);
            case 38: return Read((DecodeStreamData)value, source);
            case 39: return Read((Garvevik.Types.Size)value, source);
            case 40: return Read((CaptureAudioData)value, source);
            case 41: return ReadCaptureFpsDivider(value, source);
            case 42: return ReadHdmiSignalPath(value, source);
            case 43: return ReadFrameSizeOrigin(value, source);
            case 44: return ReadEncodingPreset(value, source);
            case 45: return Read((GroupOfPictures)value, source);
            case 46: return Read((RateControl)value, source);
            case 47: return Read((SystemTime)value, source);
            case 48: return Read((VideoMode)value, source);
            case 49: return ReadNetworkLinkConfiguration(value, source);
            case 50: return Read((Bounds)value, source);
            case 51: return ReadStreamingProtocol(value, source);
            case 52: return ReadAudioBitrate(value, source);
            case 53: return ReadAudioSamplingRate(value, source);
            case 54: return ReadAudioInPort(value, source);
            // An unknown key returns null instead of throwing, so a caller cannot tell this result
            // apart from a Read that produced null.
            default: return null;
        }
    }

    /// <summary>
    /// Gives Deserialize a null-tolerant entry point for UserRole. A boxed UserRole is unboxed and
    /// passed on, and null becomes default(UserRole); Read's result is returned as object.
    /// </summary>
    internal static object ReadUserRole(object value, ProtoReader source)
    {
        UserRole existing = value != null ? (UserRole)value : default(UserRole);
        return Read(existing, source);
    }

    internal static object ReadNetworkConfigPair(object value, ProtoReader source)
    {
        // With a null value, the pair passed to Read is default, whose Key is null. Otherwise the
        // boxed pair is unboxed into a copy that Read gets by value.
        KeyValuePair<string, NetworkConfigData> existing = value != null
            ? (KeyValuePair<string, NetworkConfigData>)value
            : default(KeyValuePair<string, NetworkConfigData>);
        return Read(existing, source);
    }

    internal static object ReadDeviceTimeZone(object value, ProtoReader source)
    {
        // The same null-to-default step as the UserRole helper: when value is null, Read starts
        // from default(DeviceTimeZone) and not from a caller-supplied instance.
        DeviceTimeZone existing = value != null ? (DeviceTimeZone)value : default(DeviceTimeZone);
        return Read(existing, source);
    }

    internal static object ReadDecodeStreamDataPair(object value, ProtoReader source)
    {
        // A null value gives a default pair, whose Key is default(DecodeStreamId). This is the
        // same reading path as key 14 in Deserialize.
        KeyValuePair<DecodeStreamId, DecodeStreamData> existing = value != null
            ? (KeyValuePair<DecodeStreamId, DecodeStreamData>)value
            : default(KeyValuePair<DecodeStreamId, DecodeStreamData>);
        return Read(existing, source);
    }

    internal static object ReadStreamActionPair(object value, ProtoReader source)
    {
        // This is the pair used by key 16 in Deserialize. It differs from the helper above only in
        // the value type, StreamAction.
        KeyValuePair<DecodeStreamId, StreamAction> existing = value != null
            ? (KeyValuePair<DecodeStreamId, StreamAction>)value
            : default(KeyValuePair<DecodeStreamId, StreamAction>);
        return Read(existing, source);
    }

    internal static object ReadStreamAction(object value, ProtoReader source)
    {
        // The helper for key 22. It is separate from the StreamAction pair helper because Read is
        // chosen by the static type of existing.
        StreamAction existing = value != null ? (StreamAction)value : default(StreamAction);
        return Read(existing, source);
    }

    internal static object ReadDisplayModeOrigin(object value, ProtoReader source)
    {
        DisplayModeOrigin existing = value != null ? (DisplayModeOrigin)value : default(DisplayModeOrigin);
        return Read(existing, source);
    }

    internal static object ReadDisplayScaling(object value, ProtoReader source)
    {
        DisplayScaling existing = value != null ? (DisplayScaling)value : default(DisplayScaling);
        return Read(existing, source);
    }

    internal static object ReadBaudRate(object value, ProtoReader source)
    {
        // The overload chosen is the one for RS232BaudRate, because existing is typed as that,
        // even though value comes in as object.
        RS232BaudRate existing = value != null ? (RS232BaudRate)value : default(RS232BaudRate);
        return Read(existing, source);
    }

    internal static object ReadParityCheck(object value, ProtoReader source)
    {
        RS232ParityCheck existing = value != null ? (RS232ParityCheck)value : default(RS232ParityCheck);
        return Read(existing, source);
    }

    internal static object ReadDataBitCount(object value, ProtoReader source)
    {
        RS232DataBitCount existing = value != null ? (RS232DataBitCount)value : default(RS232DataBitCount);
        return Read(existing, source);
    }

    internal static object ReadStopBitCount(object value, ProtoReader source)
    {
        RS232StopBitCount existing = value != null ? (RS232StopBitCount)value : default(RS232StopBitCount);
        return Read(existing, source);
    }

    internal static object ReadFlowControl(object value, ProtoReader source)
    {
        RS232FlowControl existing = value != null ? (RS232FlowControl)value : default(RS232FlowControl);
        return Read(existing, source);
    }

    internal static object ReadRS232Mode(object value, ProtoReader source)
    {
        // The RS232 helpers from baud rate to TCP mode all follow this pattern, and each one
        // serves exactly one Deserialize case, from 30 to 36.
        RS232Mode existing = value != null ? (RS232Mode)value : default(RS232Mode);
        return Read(existing, source);
    }

    internal static object ReadRS232TcpMode(object value, ProtoReader source)
    {
        RS232TcpMode existing = value != null ? (RS232TcpMode)value : default(RS232TcpMode);
        return Read(existing, source);
    }

    internal static object ReadDecodeStreamId(object value, ProtoReader source)
    {
        // DecodeStreamId has its own helper for key 37. It is also the key type inside both
        // DecodeStreamId pairs, but those pairs are read through their own helpers.
        DecodeStreamId existing = value != null ? (DecodeStreamId)value : default(DecodeStreamId);
        return Read(existing, source);
    }

    internal static object ReadCaptureFpsDivider(object value, ProtoReader source)
    {
        CaptureFpsDivider existing = value != null ? (CaptureFpsDivider)value : default(CaptureFpsDivider);
        return Read(existing, source);
    }

    internal static object ReadHdmiSignalPath(object value, ProtoReader source)
    {
        HdmiSignalPath existing = value != null ? (HdmiSignalPath)value : default(HdmiSignalPath);
        return Read(existing, source);
    }

    internal static object ReadFrameSizeOrigin(object value, ProtoReader source)
    {
        FrameSizeOrigin existing = value != null ? (FrameSizeOrigin)value : default(FrameSizeOrigin);
        return Read(existing, source);
    }

    internal static object ReadEncodingPreset(object value, ProtoReader source)
    {
        EncodingPreset existing = value != null ? (EncodingPreset)value : default(EncodingPreset);
        return Read(existing, source);
    }

    internal static object ReadNetworkLinkConfiguration(object value, ProtoReader source)
    {
        // When value is null, Read receives default(NetworkLinkConfiguration), which is the
        // starting state for key 49.
        NetworkLinkConfiguration existing = value != null ? (NetworkLinkConfiguration)value : default(NetworkLinkConfiguration);
        return Read(existing, source);
    }

    internal static object ReadStreamingProtocol(object value, ProtoReader source)
    {
        StreamingProtocol existing = value != null ? (StreamingProtocol)value : default(StreamingProtocol);
        return Read(existing, source);
    }

    internal static object ReadAudioBitrate(object value, ProtoReader source)
    {
        AudioBitrate existing = value != null ? (AudioBitrate)value : default(AudioBitrate);
        return Read(existing, source);
    }

    internal static object ReadAudioSamplingRate(object value, ProtoReader source)
    {
        AudioSamplingRate existing = value != null ? (AudioSamplingRate)value : default(AudioSamplingRate);
        return Read(existing, source);
    }

    internal static object ReadAudioInPort(object value, ProtoReader source)
    {
        AudioInPort existing = value != null ? (AudioInPort)value : default(AudioInPort);
        // This is the last helper and serves key 54, the highest key in the table. It passes
        // Read's result straight back to Deserialize.
        return Read(existing, source);
    }
}
