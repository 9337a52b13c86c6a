/*
 * Reads protobuf-net wire data into device settings objects and writes decoder settings back out,
 * using paired Read and Write overloads that call each other through nested sub-items. The
 * device-settings reader treats field numbers 1 and 2 as switches to the decoder or encoder
 * subtype. For those fields it swaps the working object before recursing into the subtype's
 * reader, while fields 3 to 10 fill the base object's own members. The decoder writer emits each
 * dictionary as repeated fields, one entry per pair, and the decoder reader gathers consecutive
 * occurrences of the same field number back into a dictionary. Each StartSubItem token is handed
 * to a matching EndSubItem so reader and writer stay on message boundaries.
 */
using Garvevik.Types;
using ProtoBuf.Meta;

public sealed partial class GarvevikDeviceTypesSerializer: TypeModel {
    #pragma warning disable 1591, 0612
    private static global::Garvevik.Types.DeviceSettingsData Read(global::Garvevik.Types.DeviceSettingsData obj, global::ProtoBuf.ProtoReader reader) {
        int num;
        // ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends the
        // loop. The incoming obj may be null or an existing instance to read into.
        while ((num = reader.ReadFieldHeader()) > 0) {
            switch (num) {
                case 1:
                    // Field 1 marks the decoder subtype. If obj is already a non-decoder instance,
                    // a new DecoderSettingsData is registered with NoteObject, passed with obj to
                    // ProtoReader.Merge, and the result becomes the working object. A null obj
                    // skips this step, and the decoder reader below creates the instance itself.
                    if (obj != null && !(obj is global::Garvevik.Types.DecoderSettingsData)) {
                        var decoderObj = new global::Garvevik.Types.DecoderSettingsData();
                        global::ProtoBuf.ProtoReader.NoteObject(decoderObj, reader);
                        obj = (global::Garvevik.Types.DeviceSettingsData)global::ProtoBuf.ProtoReader.Merge(reader, obj, decoderObj);
                    }
                    // The subtype's fields sit in a nested sub-item, so the token from
                    // StartSubItem must reach EndSubItem after the decoder reader has consumed
                    // them, or the reader loses its place in the stream.
                    var token1 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    obj = Read((global::Garvevik.Types.DecoderSettingsData)obj, reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token1, reader);
                    break;
                case 2:
                    // Field 2 does for the encoder subtype what field 1 does for the decoder.
                    if (obj != null && !(obj is global::Garvevik.Types.EncoderSettingsData)) {
                        var encoderObj = new global::Garvevik.Types.EncoderSettingsData();
                        global::ProtoBuf.ProtoReader.NoteObject(encoderObj, reader);
                        obj = (global::Garvevik.Types.DeviceSettingsData)global::ProtoBuf.ProtoReader.Merge(reader, obj, encoderObj);
                    }
                    var token2 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    obj = Read((global::Garvevik.Types.EncoderSettingsData)obj, reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token2, reader);
                    break;
                case 3:
                    // Every branch first makes sure obj exists, so a message carrying any field,
                    // even an unknown one, yields an instance.
                    if (obj == null) { obj = new global::Garvevik.Types.DeviceSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    var newReadString = reader.ReadString();
                    // A null string leaves the current FriendlyName in place.
                    if (newReadString != null) {
                        obj.FriendlyName = newReadString;
                    }
                    break;
                case 4:
                    if (obj == null) { obj = new global::Garvevik.Types.DeviceSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    // The current HdmiAudioOut is passed to the nested reader as its starting
                    // object, and only a non-null result is stored back.
                    var subObj1 = obj.HdmiAudioOut;
                    var token3 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    var newReadObj1 = Read(subObj1, reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token3, reader);
                    if (newReadObj1 != null) {
                        obj.HdmiAudioOut = newReadObj1;
                    }
                    break;
                case 5:
                    if (obj == null) { obj = new global::Garvevik.Types.DeviceSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    // Fields 5, 6, 8 and 10 follow the same start, read, end and store-if-not-null
                    // pattern as field 4, each with its own property.
                    var subObj2 = obj.AnalogAudioOut;
                    var token4 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    var newReadObj2 = Read(subObj2, reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token4, reader);
                    if (newReadObj2 != null) {
                        obj.AnalogAudioOut = newReadObj2;
                    }
                    break;
                case 6:
                    if (obj == null) { obj = new global::Garvevik.Types.DeviceSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    var subObj3 = obj.HdmiDisplay;
                    var token5 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    var newReadObj3 = Read(subObj3, reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token5, reader);
                    if (newReadObj3 != null) {
                        obj.HdmiDisplay = newReadObj3;
                    }
                    break;
                case 7:
                    if (obj == null) { obj = new global::Garvevik.Types.DeviceSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    var persistProp1 = obj.AllNetworkData;
                    // Entries are added to persistProp1, which is the existing AllNetworkData
                    // dictionary or, when that is null, a new dictionary created here.
                    if (persistProp1 == null) persistProp1 = new global::System.Collections.Generic.Dictionary<string, global::Garvevik.Types.NetworkConfigData>();
                    // Each map entry arrives as its own field-7 occurrence, so the field number is
                    // kept and the loop runs while the next header repeats it. For example,
                    // headers 7,7 are read in one pass, but a different field between them ends
                    // the loop, and a later 7 starts a new pass into the same branch.
                    var number1 = reader.FieldNumber;
                    do {
                        // Each entry is a nested key/value message, read starting from a default
                        // pair.
                        var readKvp = default(global::System.Collections.Generic.KeyValuePair<string, global::Garvevik.Types.NetworkConfigData>);
                        var kvpToken = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        var newReadKvp = Read(readKvp, reader);
                        // Adding through ICollection<KeyValuePair>.Add on a Dictionary throws
                        // ArgumentException on a duplicate key, so a network name that appears
                        // twice fails the whole read.
                        global::ProtoBuf.ProtoReader.EndSubItem(kvpToken, reader);
                        ((global::System.Collections.Generic.ICollection<global::System.Collections.Generic.KeyValuePair<string, global::Garvevik.Types.NetworkConfigData>>)persistProp1).Add(newReadKvp);
                    } while (reader.TryReadFieldHeader(number1));
                    break;
                case 8:
                    if (obj == null) { obj = new global::Garvevik.Types.DeviceSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    var subObj4 = obj.NetworkTimeProtocolServer;
                    var token6 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    var newReadObj4 = Read(subObj4, reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token6, reader);
                    if (newReadObj4 != null) {
                        obj.NetworkTimeProtocolServer = newReadObj4;
                    }
                    break;
                case 9:
                    if (obj == null) { obj = new global::Garvevik.Types.DeviceSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    var newReadInt = reader.ReadInt32();
                    // Time zone values outside 0 to 89 make the reader raise an enum exception
                    // instead of being cast. For example, -1 or 90 throws, while 0 and 89 are
                    // accepted.
                    if (newReadInt < 0 || newReadInt > 89) {
                        reader.ThrowEnumException(typeof(global::Garvevik.Types.DeviceTimeZone), newReadInt);
                    }
                    var newReadEnum = (global::Garvevik.Types.DeviceTimeZone)newReadInt;
                    obj.TimeZone = newReadEnum;
                    break;
                case 10:
                    if (obj == null) { obj = new global::Garvevik.Types.DeviceSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    var subObj5 = obj.RS232Settings;
                    var token7 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    var newReadObj5 = Read(subObj5, reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token7, reader);
                    if (newReadObj5 != null) {
                        obj.RS232Settings = newReadObj5;
                    }
                    break;
                default:
                    // Unknown field numbers are skipped, so a message with extra fields still
                    // reads.
                    if (obj == null) { obj = new global::Garvevik.Types.DeviceSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    reader.SkipField();
                    break;
            }
        }
        // When the loop ends without having created an object, a fresh registered instance is
        // returned, so an empty message still gives a non-null result.
        if (obj == null) { obj = new global::Garvevik.Types.DeviceSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
    /// <summary>
    /// Writes only the decoder's own fields 1 to 5. Values equal to their type defaults are left
    /// out.
    /// </summary>
    private static void Write(global::Garvevik.Types.DecoderSettingsData obj, global::ProtoBuf.ProtoWriter writer) {
        // The exact-type comparison rejects any object whose runtime type derives from
        // DecoderSettingsData rather than being that type itself.
        if (((object)obj).GetType() != typeof(global::Garvevik.Types.DecoderSettingsData)) TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.DecoderSettingsData), ((object)obj).GetType());
        {
            var dictValue1 = obj.StreamDataByStreamId;
            if (dictValue1 != null) {
                // Each pair becomes its own field-1 occurrence wrapped in a length-delimited
                // sub-item, which the decoder reader collects again with TryReadFieldHeader. A
                // null or empty dictionary writes nothing.
                foreach (var pair in dictValue1) {
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
                    var token1 = global::ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                    Write(pair, writer);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token1, writer);
                }
            }
        }
        {
            // A null DecoderVideoOut is omitted entirely, so on read the target keeps whatever
            // value it already had.
            var value = obj.DecoderVideoOut;
            if (value != null) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
                var token = global::ProtoBuf.ProtoWriter.StartSubItem(value, writer);
                Write(value, writer);
                global::ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }
        {
            var dictValue2 = obj.ActionByStreamId;
            if (dictValue2 != null) {
                foreach (var pair in dictValue2) {
                    // Field 3 writes the action map pair by pair, in the same way as field 1.
                    global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
                    var token2 = global::ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                    Write(pair, writer);
                    global::ProtoBuf.ProtoWriter.EndSubItem(token2, writer);
                }
            }
        }
        {
            // EnableFailsafe is written only when true, and FailsafeDelay only when non-zero. On
            // read, an absent field leaves the property as the instance already had it. For
            // example, a target preloaded with EnableFailsafe true keeps true even though the
            // written value was false.
            var boolValue = obj.EnableFailsafe;
            if (boolValue) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, writer);
                global::ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
            }
        }
        {
            var intValue = obj.FailsafeDelay;
            if (intValue != 0) {
                global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, writer);
                global::ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
            }
        }
    }
    /// <summary>
    /// Reads decoder fields 1 to 5, mirroring the writer above. The device reader's field-1 branch
    /// also lands here, with the object it has just swapped in.
    /// </summary>
    private static global::Garvevik.Types.DecoderSettingsData Read(global::Garvevik.Types.DecoderSettingsData obj, global::ProtoBuf.ProtoReader reader) {
        int num;
        while ((num = reader.ReadFieldHeader()) > 0) {
            switch (num) {
                case 1:
                    if (obj == null) { obj = new global::Garvevik.Types.DecoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    var persistProp1 = obj.StreamDataByStreamId;
                    if (persistProp1 == null) persistProp1 = new global::System.Collections.Generic.Dictionary<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.DecodeStreamData>();
                    // Map fields 1 and 3 use the same repeated-header loop as the device reader's
                    // network map. Each pair is added to the existing dictionary or to a new one
                    // created here when the property is null.
                    var number1 = reader.FieldNumber;
                    do {
                        var readKvp = default(global::System.Collections.Generic.KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.DecodeStreamData>);
                        var kvpToken = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        var newReadKvp = Read(readKvp, reader);
                        // A duplicate stream id makes the Dictionary add throw ArgumentException
                        // and abort the read.
                        global::ProtoBuf.ProtoReader.EndSubItem(kvpToken, reader);
                        ((global::System.Collections.Generic.ICollection<global::System.Collections.Generic.KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.DecodeStreamData>>)persistProp1).Add(newReadKvp);
                    } while (reader.TryReadFieldHeader(number1));
                    break;
                case 2:
                    if (obj == null) { obj = new global::Garvevik.Types.DecoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    var subObj1 = obj.DecoderVideoOut;
                    var token1 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                    var newReadObj1 = Read(subObj1, reader);
                    global::ProtoBuf.ProtoReader.EndSubItem(token1, reader);
                    if (newReadObj1 != null) {
                        obj.DecoderVideoOut = newReadObj1;
                    }
                    break;
                case 3:
                    if (obj == null) { obj = new global::Garvevik.Types.DecoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    var persistProp2 = obj.ActionByStreamId;
                    if (persistProp2 == null) persistProp2 = new global::System.Collections.Generic.Dictionary<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.StreamAction>();
                    // The action map is read the same way, keyed by stream id.
                    var number2 = reader.FieldNumber;
                    do {
                        var readKvp = default(global::System.Collections.Generic.KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.StreamAction>);
                        var kvpToken = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        var newReadKvp = Read(readKvp, reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(kvpToken, reader);
                        ((global::System.Collections.Generic.ICollection<global::System.Collections.Generic.KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.StreamAction>>)persistProp2).Add(newReadKvp);
                    } while (reader.TryReadFieldHeader(number2));
                    break;
                case 4:
                    if (obj == null) { obj = new global::Garvevik.Types.DecoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    // Bool and int values overwrite the properties directly, with no range check,
                    // so any Int32 is accepted as FailsafeDelay.
                    var newReadBool = reader.ReadBoolean();
                    obj.EnableFailsafe = newReadBool;
                    break;
                case 5:
                    if (obj == null) { obj = new global::Garvevik.Types.DecoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    var newReadInt = reader.ReadInt32();
                    obj.FailsafeDelay = newReadInt;
                    break;
                default:
                    if (obj == null) { obj = new global::Garvevik.Types.DecoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
                    // Unknown decoder fields are skipped, keeping the stream aligned with the next
                    // header.
                    reader.SkipField();
                    break;
            }
        }
        // As in the device reader, end of message without any field still returns a new registered
        // decoder instance.
        if (obj == null) { obj = new global::Garvevik.Types.DecoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(obj, reader); }
        return obj;
    }
    #pragma warning restore 1591, 0612
}
