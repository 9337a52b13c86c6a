/*
 * Writes a device-settings object to a protocol buffers stream through protobuf-net's ProtoWriter,
 * as a method of a TypeModel-derived serializer. A decoder or encoder subtype is written first, as
 * a nested message under its own field number, and its own fields go through a matching Write
 * overload. After that, the base-class members follow in ascending field order 3 to 10.
 * Reference-typed members are written only when non-null, and the time zone only when non-zero.
 * Nested messages rely on the other Write overloads and the StartSubItem/EndSubItem pairing that
 * gives each sub-message its length prefix.
 */
using System;
using System.Collections.Generic;
using Garvevik.Types;


public sealed partial class GarvevikDeviceTypesSerializer : ProtoBuf.Meta.TypeModel {
    
    /// <summary>
    /// Serializes one DeviceSettingsData, or a known subtype, into dest. obj must not be null: both
    /// type tests fail on null, and the obj.GetType() call in the fallback branch then throws
    /// NullReferenceException. Fields left unset are simply absent from the output, so a settings
    /// object with every member null or zero produces only the subtype block, if any.
    /// </summary>
    static void Write(Garvevik.Types.DeviceSettingsData obj, ProtoBuf.ProtoWriter dest) {
        Garvevik.Types.DecoderSettingsData decoderSettingsData;
        // The as-cast yields null when obj is some other type, so decoderSettingsData is only read
        // inside the branch where the is-test has already succeeded.
        decoderSettingsData = obj as Garvevik.Types.DecoderSettingsData;
        if ((obj is Garvevik.Types.DecoderSettingsData)) {
            // Field 1 with the length-delimited wire type (value 2) has the tag byte (1 << 3) | 2
            // = 10, or 0x0A. That tag marks the payload as the decoder subtype's message.
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            // StartSubItem reserves room for the length prefix of the nested message. The returned
            // token must be handed to the matching EndSubItem once the nested content has been
            // written, and nested brackets must close in reverse order of opening.
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, dest);
            // Resolves to the DecoderSettingsData overload, which writes only that subtype's own
            // fields inside the bracket. The base fields are written by this method afterwards,
            // outside the sub-message.
            Write(decoderSettingsData, dest);
            // Closing the bracket fixes the byte length of the nested message. The base-class
            // fields below are written at the outer level only after it has been closed.
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        else {
            Garvevik.Types.EncoderSettingsData encoderSettingsData;
            encoderSettingsData = obj as Garvevik.Types.EncoderSettingsData;
            if ((obj is Garvevik.Types.EncoderSettingsData)) {
                // The encoder subtype uses field 2, so a reader can tell the two subtypes apart by
                // tag alone. Because the if/else chain makes them exclusive, at most one of fields
                // 1 and 2 is ever emitted per object.
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, dest);
                Write(encoderSettingsData, dest);
                ProtoBuf.ProtoWriter.EndSubItem(token, dest);
            }
            else if ((obj.GetType() != typeof(Garvevik.Types.DeviceSettingsData))) {
                // Reports the expected base type and the actual runtime type. The base fields
                // below are not reached for an unknown subtype.
                ThrowUnexpectedSubtype(typeof(Garvevik.Types.DeviceSettingsData), obj.GetType());
            }
        }
        string sourceValue;
        sourceValue = obj.FriendlyName;
        // The null check is the only gate, so an empty string is still written as field 3 with
        // length 0. A null name writes nothing at all.
        if ((sourceValue != null)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            // WriteString emits the length prefix and the UTF-8 bytes itself, so no sub-item
            // bracket is needed here, unlike the message-typed fields.
            ProtoBuf.ProtoWriter.WriteString(sourceValue, dest);
        }
        Garvevik.Types.AudioOutData sourceValue0;
        // HDMI and analog audio share the AudioOutData type and the same Write overload. They
        // differ only by field number, 4 here and 5 below, which is what lets a reader keep the
        // two apart.
        sourceValue0 = obj.HdmiAudioOut;
        if ((sourceValue0 != null)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, dest);
            // Unlike the subtype branches, which pass null, the message-typed members pass the
            // value itself as StartSubItem's first argument.
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(sourceValue0, dest);
            Write(sourceValue0, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        Garvevik.Types.AudioOutData sourceValue1;
        sourceValue1 = obj.AnalogAudioOut;
        if ((sourceValue1 != null)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(sourceValue1, dest);
            Write(sourceValue1, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        Garvevik.Types.VideoOutData sourceValue2;
        // Field 6 carries the HDMI display as a nested VideoOutData message, bracketed the same
        // way as the audio outputs.
        sourceValue2 = obj.HdmiDisplay;
        if ((sourceValue2 != null)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(sourceValue2, dest);
            Write(sourceValue2, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        // Each dictionary entry becomes one repeated occurrence of field 7. A null dictionary and
        // an empty one therefore produce identical output: no field 7 at all.
        System.Collections.Generic.Dictionary<string, Garvevik.Types.NetworkConfigData> sourceValue3;
        sourceValue3 = obj.AllNetworkData;
        if ((sourceValue3 != null)) {
            System.Collections.Generic.Dictionary<string, Garvevik.Types.NetworkConfigData> sourceValue7;
            sourceValue7 = sourceValue3;
            // Entries are written in the dictionary's enumeration order. A later change that
            // depends on a stable byte sequence cannot rely on that order.
            foreach (System.Collections.Generic.KeyValuePair<string, Garvevik.Types.NetworkConfigData> entry in sourceValue7) {
                // The tag is written again for every entry, not once for the collection. For
                // example, three networks give three separate field-7 sub-messages, each starting
                // with tag byte (7 << 3) | 2 = 58.
                ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, dest);
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, dest);
                // Resolves to an overload taking KeyValuePair<string, NetworkConfigData>, which
                // writes the key and value as the fields of one nested message.
                Write(entry, dest);
                ProtoBuf.ProtoWriter.EndSubItem(token, dest);
            }
        }
        Garvevik.Types.NetworkTimeProtocolData sourceValue4;
        // Field 8 nests the NTP server settings as a sub-message, skipped when the property is
        // null.
        sourceValue4 = obj.NetworkTimeProtocolServer;
        if ((sourceValue4 != null)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.String, dest);
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(sourceValue4, dest);
            Write(sourceValue4, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
        Garvevik.Types.DeviceTimeZone sourceValue5;
        sourceValue5 = obj.TimeZone;
        // Compared against the enum's zero value, so a time zone whose underlying number is 0
        // writes nothing. On the wire it is indistinguishable from a time zone that was never set.
        if ((sourceValue5 != 0)) {
            // Field 9 uses the varint wire type, so its tag byte is (9 << 3) | 0 = 72, or 0x48.
            // The value follows as a plain varint with no length prefix.
            ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.Variant, dest);
            Garvevik.Types.DeviceTimeZone sourceValue6;
            sourceValue6 = sourceValue5;
            // The wire number comes from this case list, not from the enum's numeric values.
            // Reordering or renumbering enum members does not change the output, but any member
            // added to the enum needs its own case here. For example, Pacific is written as 6,
            // which makes the bytes 0x48 0x06.
            switch (sourceValue6) {
                case Garvevik.Types.DeviceTimeZone.ConferenceServer:
                    // ConferenceServer maps to wire value 0. It still appears on the wire, because
                    // the skip test above looks at the enum value, not the mapped number.
                    ProtoBuf.ProtoWriter.WriteInt32(0, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.DateLineWest:
                    ProtoBuf.ProtoWriter.WriteInt32(1, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Samoa:
                    ProtoBuf.ProtoWriter.WriteInt32(2, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Hawaii:
                    ProtoBuf.ProtoWriter.WriteInt32(3, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Alaska:
                    ProtoBuf.ProtoWriter.WriteInt32(4, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Tijuana:
                    ProtoBuf.ProtoWriter.WriteInt32(5, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Pacific:
                    ProtoBuf.ProtoWriter.WriteInt32(6, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Arizona:
                    ProtoBuf.ProtoWriter.WriteInt32(7, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Mountain:
                    ProtoBuf.ProtoWriter.WriteInt32(8, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Chihuahua:
                    ProtoBuf.ProtoWriter.WriteInt32(9, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.CentralAmerica:
                    ProtoBuf.ProtoWriter.WriteInt32(10, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Central:
                    ProtoBuf.ProtoWriter.WriteInt32(11, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Mexico:
                    ProtoBuf.ProtoWriter.WriteInt32(12, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Canada:
                    ProtoBuf.ProtoWriter.WriteInt32(13, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.SaskatchewanIndiana:
                    ProtoBuf.ProtoWriter.WriteInt32(14, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Bogota:
                    ProtoBuf.ProtoWriter.WriteInt32(15, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Montreal:
                    ProtoBuf.ProtoWriter.WriteInt32(16, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Eastern:
                    ProtoBuf.ProtoWriter.WriteInt32(17, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.IndianaEast:
                    ProtoBuf.ProtoWriter.WriteInt32(18, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Caracas:
                    ProtoBuf.ProtoWriter.WriteInt32(19, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Georgetown:
                    ProtoBuf.ProtoWriter.WriteInt32(20, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.AtlanticTimeCanada:
                    ProtoBuf.ProtoWriter.WriteInt32(21, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.LaPaz:
                    ProtoBuf.ProtoWriter.WriteInt32(22, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Santiago:
                    ProtoBuf.ProtoWriter.WriteInt32(23, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Newfoundland:
                    ProtoBuf.ProtoWriter.WriteInt32(24, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.BrasiliaAmericas:
                    ProtoBuf.ProtoWriter.WriteInt32(25, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.BuenosAires:
                    ProtoBuf.ProtoWriter.WriteInt32(26, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Greenland:
                    ProtoBuf.ProtoWriter.WriteInt32(27, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.MidAtlantic:
                    ProtoBuf.ProtoWriter.WriteInt32(28, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.AzoresIslands:
                    ProtoBuf.ProtoWriter.WriteInt32(29, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.CapeVerdeIslands:
                    ProtoBuf.ProtoWriter.WriteInt32(30, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.GreenwichMeanTime:
                    ProtoBuf.ProtoWriter.WriteInt32(31, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Lisbon:
                    ProtoBuf.ProtoWriter.WriteInt32(32, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.London:
                    ProtoBuf.ProtoWriter.WriteInt32(33, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Monrovia:
                    ProtoBuf.ProtoWriter.WriteInt32(34, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.ClNAmericasW:
                    ProtoBuf.ProtoWriter.WriteInt32(35, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.CRomeBerlin:
                    ProtoBuf.ProtoWriter.WriteInt32(36, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Prague:
                    ProtoBuf.ProtoWriter.WriteInt32(37, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Paris:
                    ProtoBuf.ProtoWriter.WriteInt32(38, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Brussels:
                    ProtoBuf.ProtoWriter.WriteInt32(39, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.RomeParis:
                    ProtoBuf.ProtoWriter.WriteInt32(40, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.SarajevoSkopje:
                    ProtoBuf.ProtoWriter.WriteInt32(41, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.WestCentralAfrica:
                    ProtoBuf.ProtoWriter.WriteInt32(42, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Amsterdam:
                    ProtoBuf.ProtoWriter.WriteInt32(43, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Zurich:
                    ProtoBuf.ProtoWriter.WriteInt32(44, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.NAfricBeirut:
                    ProtoBuf.ProtoWriter.WriteInt32(45, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Athens:
                    ProtoBuf.ProtoWriter.WriteInt32(46, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Bucharest:
                    ProtoBuf.ProtoWriter.WriteInt32(47, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.W:
                    ProtoBuf.ProtoWriter.WriteInt32(48, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.CapeTown:
                    ProtoBuf.ProtoWriter.WriteInt32(49, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Cairo:
                    ProtoBuf.ProtoWriter.WriteInt32(50, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Helsinki:
                    ProtoBuf.ProtoWriter.WriteInt32(51, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Vilnius:
                    ProtoBuf.ProtoWriter.WriteInt32(52, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Riga:
                    ProtoBuf.ProtoWriter.WriteInt32(53, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Odessa:
                    ProtoBuf.ProtoWriter.WriteInt32(54, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Eastern_EST:
                    ProtoBuf.ProtoWriter.WriteInt32(55, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Transbaikal:
                    ProtoBuf.ProtoWriter.WriteInt32(56, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Tehran:
                    ProtoBuf.ProtoWriter.WriteInt32(57, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.MowscwStPetersburgVolgograd:
                    ProtoBuf.ProtoWriter.WriteInt32(58, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Baku:
                    ProtoBuf.ProtoWriter.WriteInt32(59, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Abu_Dhabi:
                    ProtoBuf.ProtoWriter.WriteInt32(60, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Kabul:
                    ProtoBuf.ProtoWriter.WriteInt32(61, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Karachi:
                    ProtoBuf.ProtoWriter.WriteInt32(62, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.IndiaSriLanka:
                    ProtoBuf.ProtoWriter.WriteInt32(63, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Kathmandu:
                    ProtoBuf.ProtoWriter.WriteInt32(64, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Dhaka:
                    ProtoBuf.ProtoWriter.WriteInt32(65, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Yangon:
                    ProtoBuf.ProtoWriter.WriteInt32(66, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Novosibirsk:
                    ProtoBuf.ProtoWriter.WriteInt32(67, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Bangkok:
                    ProtoBuf.ProtoWriter.WriteInt32(68, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.NorthernChina:
                    ProtoBuf.ProtoWriter.WriteInt32(69, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Singapore:
                    ProtoBuf.ProtoWriter.WriteInt32(70, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Perth:
                    ProtoBuf.ProtoWriter.WriteInt32(71, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.KuaLumpur:
                    ProtoBuf.ProtoWriter.WriteInt32(72, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Irkutsk:
                    ProtoBuf.ProtoWriter.WriteInt32(73, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Seoul:
                    ProtoBuf.ProtoWriter.WriteInt32(74, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Osaka_SapporoTokyo:
                    ProtoBuf.ProtoWriter.WriteInt32(75, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Yakutsk:
                    ProtoBuf.ProtoWriter.WriteInt32(76, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Brisbane:
                    ProtoBuf.ProtoWriter.WriteInt32(77, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Vladivostok:
                    ProtoBuf.ProtoWriter.WriteInt32(78, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.GuamPortMoresby:
                    ProtoBuf.ProtoWriter.WriteInt32(79, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Hobart_Canberra_Melbourne:
                    ProtoBuf.ProtoWriter.WriteInt32(80, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Magadan:
                    ProtoBuf.ProtoWriter.WriteInt32(81, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Solomon:
                    ProtoBuf.ProtoWriter.WriteInt32(82, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Fiji_Marshall:
                    ProtoBuf.ProtoWriter.WriteInt32(83, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Auckland:
                    ProtoBuf.ProtoWriter.WriteInt32(84, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Wellington:
                    ProtoBuf.ProtoWriter.WriteInt32(85, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Coordinated:
                    ProtoBuf.ProtoWriter.WriteInt32(86, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Chatham:
                    ProtoBuf.ProtoWriter.WriteInt32(87, dest);
                    break;
                case Garvevik.Types.DeviceTimeZone.Kiritimati:
                    ProtoBuf.ProtoWriter.WriteInt32(88, dest);
                    break;
                // Other is the last mapped member and takes wire value 89. This gives 90 distinct
                // wire values from 0 through 89, one per case.
                case Garvevik.Types.DeviceTimeZone.Other:
                    ProtoBuf.ProtoWriter.WriteInt32(89, dest);
                    break;
                // Any value without a case, such as an integer cast to DeviceTimeZone or a member
                // added later, ends here. The field-9 header has already been written by that
                // point, and the value is passed to ThrowEnumException.
                default:
                    ProtoBuf.ProtoWriter.ThrowEnumException(dest, sourceValue6);
                    break;
            }
        }
        Garvevik.Types.RS232Data sourceValue8;
        // Field 10 holds the RS-232 settings. It is the last field written, so the output ends
        // with this sub-message whenever the settings are present.
        sourceValue8 = obj.RS232Settings;
        if ((sourceValue8 != null)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.String, dest);
            // Bracketed like the other nested members. The token has to be closed before the
            // method returns, or the length prefix of this last sub-message is never completed.
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(sourceValue8, dest);
            Write(sourceValue8, dest);
            ProtoBuf.ProtoWriter.EndSubItem(token, dest);
        }
    }
}
