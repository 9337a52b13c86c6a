/*
 * Converts display, video-timing, colour-adjustment, network and serial-port types from
 * Garvevik.Types to and from the protobuf wire format, using protobuf-net's ProtoWriter and
 * ProtoReader. The enum overloads write one varint under field number 1 and map each named member
 * to a fixed wire number; anything unmapped goes to ThrowEnumException in either direction. The
 * message overloads write each property under its own field number, but only when it differs from
 * its default. Their Read counterparts loop over field headers, create the target object when it
 * is first needed, register it with NoteObject and then assign fields. VideoParameters nests a
 * VideoMode as a length-delimited sub-item, so its Write and Read wrap the nested call in a pair
 * of sub-item token calls.
 */
using System;
using wr = Garvevik.Types;

public sealed partial class GarvevikDeviceTypesSerializer : ProtoBuf.Meta.TypeModel {
    /// <summary>
    /// Encodes the origin as a varint under field 1, with Undefined as 0 and Supported as 1. Any
    /// other value, such as an integer cast to the enum outside its named members, is handed to
    /// ThrowEnumException instead of being written.
    /// </summary>
    private static void Write(wr::DisplayModeOrigin value, ProtoBuf.ProtoWriter writer) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        if (value == wr::DisplayModeOrigin.Undefined) ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
        else if (value == wr::DisplayModeOrigin.Supported) ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
        else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
    }
    /// <summary>
    /// Reverses the mapping above. It reads one Int32 and turns 0 and 1 back into members, and the
    /// result depends only on that number, not on the incoming value argument. Any other number,
    /// for example 2, goes to ThrowEnumException, so a stream carrying an unlisted number fails
    /// here rather than yielding a default.
    /// </summary>
    private static wr::DisplayModeOrigin Read(wr::DisplayModeOrigin value, ProtoBuf.ProtoReader reader) {
        // Starting from the default keeps the local definitely assigned on the branch where
        // ThrowEnumException is called, which the return statement needs.
        wr::DisplayModeOrigin result = default(wr::DisplayModeOrigin);
        // The varint is read as a signed 32-bit number, so the comparisons below use exactly the
        // numbers the matching Write emits.
        int raw = reader.ReadInt32();
        if (raw == 0) result = global::Garvevik.Types.DisplayModeOrigin.Undefined;
        else if (raw == 1) result = global::Garvevik.Types.DisplayModeOrigin.Supported;
        else reader.ThrowEnumException(typeof(wr::DisplayModeOrigin), raw);
        return result;
    }
    /// <summary>
    /// Writes a VideoParameters as fields 1 to 8, skipping each one that equals its default: a null
    /// Mode or a zero integer. An instance with no Mode and all timings zero therefore produces no
    /// bytes. A reader cannot tell an explicit zero from an absent field, and both leave the
    /// property at whatever the target object already holds.
    /// </summary>
    private static void Write(wr::VideoParameters value, ProtoBuf.ProtoWriter writer) {
        // Exact-type guard: an instance of a subclass is rejected through ThrowUnexpectedSubtype
        // before anything is written, because only the fields of this type are emitted below.
        if ((object)value.GetType() != (object)typeof(wr::VideoParameters)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(wr::VideoParameters), value.GetType());
        // A null Mode is omitted entirely, so on read the target keeps whatever Mode it already
        // had.
        if (value.Mode != null) {
            // Field 1 uses wire type String because a nested message is written length-delimited.
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
            var mode = value.Mode as object;
            // StartSubItem opens the nested message and returns a token, which must go to
            // EndSubItem after the nested write so the sub-item is closed with the right length.
            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(mode, writer);
            // Delegates to the VideoMode overload, and everything it writes lands inside the
            // sub-item opened above.
            Write(value.Mode, writer);
            // Closes the sub-item with the token from StartSubItem. Leaving out or reordering this
            // call would misplace the length prefix and with it every later field.
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
        // Zero is omitted for each timing value. A negative value is still written, and as a plain
        // Int32 varint it takes ten bytes.
        if (value.PixelClock != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.PixelClock, writer);
        }
        if (value.HorizontalFrontPorch != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.HorizontalFrontPorch, writer);
        }
        if (value.HorizontalBackPorch != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.HorizontalBackPorch, writer);
        }
        if (value.HorizontalSync != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.HorizontalSync, writer);
        }
        if (value.VerticalFrontPorch != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.VerticalFrontPorch, writer);
        }
        if (value.VerticalBackPorch != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.VerticalBackPorch, writer);
        }
        if (value.VerticalSync != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.VerticalSync, writer);
        }
    }
    /// <summary>
    /// Merges fields from the stream into value and creates a new VideoParameters only when value
    /// is null. The loop ends when ReadFieldHeader returns 0 or less, which marks the end of the
    /// current message or sub-item. When a scalar field occurs more than once, each occurrence
    /// overwrites the last, so the final one wins.
    /// </summary>
    private static wr::VideoParameters Read(wr::VideoParameters value, ProtoBuf.ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (field == 1) {
                // Lazy creation happens in whichever branch runs first, because any field number
                // may arrive first. After the first creation, value is non-null and the later
                // checks do nothing.
                if (value == null) {
                    wr::VideoParameters created = new wr::VideoParameters();
                    // Registers the new instance with the reader before any field, including the
                    // nested Mode, is read into it.
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // The current Mode is handed to the VideoMode overload as its starting object,
                // rather than always starting from null.
                wr::VideoMode mode = value.Mode;
                // Opening the sub-item limits the nested read to the length of field 1, so the
                // VideoMode reader stops at its end instead of consuming the VideoParameters
                // fields that follow.
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                wr::VideoMode readMode = Read(value.Mode, reader);
                // Restores the outer message's bounds using the token from StartSubItem, and must
                // be paired with that call.
                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                mode = readMode;
                // Only a non-null result replaces Mode, so a null return leaves the existing Mode
                // in place.
                if (mode != null) {
                    value.Mode = mode;
                }
            } else if (field == 2) {
                if (value == null) {
                    wr::VideoParameters created = new wr::VideoParameters();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Read as a signed Int32, so a negative pixel clock written as a ten-byte varint
                // comes back unchanged.
                int pixelClock = reader.ReadInt32();
                value.PixelClock = pixelClock;
            } else if (field == 3) {
                if (value == null) {
                    wr::VideoParameters created = new wr::VideoParameters();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int horizontalFrontPorch = reader.ReadInt32();
                value.HorizontalFrontPorch = horizontalFrontPorch;
            } else if (field == 4) {
                if (value == null) {
                    wr::VideoParameters created = new wr::VideoParameters();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int horizontalBackPorch = reader.ReadInt32();
                value.HorizontalBackPorch = horizontalBackPorch;
            } else if (field == 5) {
                if (value == null) {
                    wr::VideoParameters created = new wr::VideoParameters();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int horizontalSync = reader.ReadInt32();
                value.HorizontalSync = horizontalSync;
            } else if (field == 6) {
                if (value == null) {
                    wr::VideoParameters created = new wr::VideoParameters();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int verticalFrontPorch = reader.ReadInt32();
                value.VerticalFrontPorch = verticalFrontPorch;
            } else if (field == 7) {
                if (value == null) {
                    wr::VideoParameters created = new wr::VideoParameters();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int verticalBackPorch = reader.ReadInt32();
                value.VerticalBackPorch = verticalBackPorch;
            } else if (field == 8) {
                if (value == null) {
                    wr::VideoParameters created = new wr::VideoParameters();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int verticalSync = reader.ReadInt32();
                value.VerticalSync = verticalSync;
            } else {
                if (value == null) {
                    wr::VideoParameters created = new wr::VideoParameters();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // SkipField consumes the field body according to the wire type in its header, so
                // the next loop pass starts at the following header.
                reader.SkipField();
            }
        }
        // If the stream holds no fields and value started as null, a fresh registered instance is
        // still created, so this method never returns null.
        if (value == null) {
            wr::VideoParameters created = new wr::VideoParameters();
            ProtoBuf.ProtoReader.NoteObject(created, reader);
            value = created;
        }
        return value;
    }
    /// <summary>
    /// Uses the same single-field encoding with three wire numbers: Undefined 0, EdgeToEdge 1 and
    /// Centered 2. Any other value goes to ThrowEnumException.
    /// </summary>
    private static void Write(wr::DisplayScaling value, ProtoBuf.ProtoWriter writer) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        if (value == wr::DisplayScaling.Undefined) ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
        else if (value == wr::DisplayScaling.EdgeToEdge) ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
        else if (value == wr::DisplayScaling.Centered) ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
        else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
    }
    /// <summary>
    /// Maps 0, 1 and 2 back to members. For example, a raw 2 becomes Centered, while a raw 3 goes
    /// to ThrowEnumException.
    /// </summary>
    private static wr::DisplayScaling Read(wr::DisplayScaling value, ProtoBuf.ProtoReader reader) {
        wr::DisplayScaling result = default(wr::DisplayScaling);
        int raw = reader.ReadInt32();
        if (raw == 0) result = global::Garvevik.Types.DisplayScaling.Undefined;
        else if (raw == 1) result = global::Garvevik.Types.DisplayScaling.EdgeToEdge;
        else if (raw == 2) result = global::Garvevik.Types.DisplayScaling.Centered;
        else reader.ThrowEnumException(typeof(wr::DisplayScaling), raw);
        return result;
    }
    /// <summary>
    /// Writes the four adjustment values as fields 1 to 4, each only when non-zero, so a zeroed
    /// instance serializes as an empty message.
    /// </summary>
    private static void Write(wr::ProcampsData value, ProtoBuf.ProtoWriter writer) {
        // Subclass instances are rejected before any field is written, so nothing partial is
        // emitted for them.
        if ((object)value.GetType() != (object)typeof(wr::ProcampsData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(wr::ProcampsData), value.GetType());
        if (value.Hue != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.Hue, writer);
        }
        if (value.Brightness != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.Brightness, writer);
        }
        if (value.Contrast != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.Contrast, writer);
        }
        if (value.Saturation != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.Saturation, writer);
        }
    }
    /// <summary>
    /// Reads fields 1 to 4 into value and creates it on the first field met. Properties not present
    /// in the stream keep the starting object's values. For example, a stream holding only field 3
    /// with value 40 sets Contrast to 40 and leaves Hue, Brightness and Saturation as they were.
    /// </summary>
    private static wr::ProcampsData Read(wr::ProcampsData value, ProtoBuf.ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (field == 1) {
                if (value == null) {
                    wr::ProcampsData created = new wr::ProcampsData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int hue = reader.ReadInt32();
                value.Hue = hue;
            } else if (field == 2) {
                if (value == null) {
                    wr::ProcampsData created = new wr::ProcampsData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int brightness = reader.ReadInt32();
                value.Brightness = brightness;
            } else if (field == 3) {
                if (value == null) {
                    wr::ProcampsData created = new wr::ProcampsData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int contrast = reader.ReadInt32();
                value.Contrast = contrast;
            } else if (field == 4) {
                if (value == null) {
                    wr::ProcampsData created = new wr::ProcampsData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                int saturation = reader.ReadInt32();
                value.Saturation = saturation;
            } else {
                // An unknown field still forces creation of the object before it is skipped.
                if (value == null) {
                    wr::ProcampsData created = new wr::ProcampsData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }
        // Ensures a non-null result even for zero-length input.
        if (value == null) {
            wr::ProcampsData created = new wr::ProcampsData();
            ProtoBuf.ProtoReader.NoteObject(created, reader);
            value = created;
        }
        return value;
    }
    /// <summary>
    /// Writes up to thirteen fields. Strings are written whenever they are not null, so an empty
    /// string is sent and read back as empty while null is omitted. UseDhcp is written only when
    /// true, Ipv4Metric only when non-zero, and the link configuration only when it is not
    /// Undefined.
    /// </summary>
    private static void Write(wr::NetworkConfigData value, ProtoBuf.ProtoWriter writer) {
        // Subclass instances are rejected before any field is written.
        if ((object)value.GetType() != (object)typeof(wr::NetworkConfigData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(wr::NetworkConfigData), value.GetType());
        if (value.AdapterName != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value.AdapterName, writer);
        }
        if (value.DnsName != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value.DnsName, writer);
        }
        if (value.MacAddress != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value.MacAddress, writer);
        }
        // A bool is written as a varint, and false, being the default, produces no bytes.
        if (value.UseDhcp != false) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(value.UseDhcp, writer);
        }
        if (value.Ipv4Address != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value.Ipv4Address, writer);
        }
        if (value.Ipv4BroadcastAddress != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value.Ipv4BroadcastAddress, writer);
        }
        if (value.Ipv4Gateway != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value.Ipv4Gateway, writer);
        }
        if (value.Ipv4NetMask != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value.Ipv4NetMask, writer);
        }
        // A metric of zero is not sent, so reading cannot tell it apart from an absent metric.
        if (value.Ipv4Metric != (int)0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(value.Ipv4Metric, writer);
        }
        if (value.Ipv6Address != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value.Ipv6Address, writer);
        }
        if (value.Ipv6NetMask != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value.Ipv6NetMask, writer);
        }
        if (value.Ipv6Gateway != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(12, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value.Ipv6Gateway, writer);
        }
        // An Undefined link configuration is omitted entirely. TenT and HundredT go out as 1 and 2
        // under field 13, and a value outside the named members reaches ThrowEnumException.
        if (value.NetworkLinkConfiguration != wr::NetworkLinkConfiguration.Undefined) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(13, ProtoBuf.WireType.Variant, writer);
            if (value.NetworkLinkConfiguration == wr::NetworkLinkConfiguration.Undefined) ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
            else if (value.NetworkLinkConfiguration == wr::NetworkLinkConfiguration.TenT) ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
            else if (value.NetworkLinkConfiguration == wr::NetworkLinkConfiguration.HundredT) ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
            else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value.NetworkLinkConfiguration);
        }
    }
    /// <summary>
    /// Fills a NetworkConfigData field by field in the same way as the other readers, with two
    /// differences. String fields are assigned only when ReadString returns non-null, and field 13
    /// is decoded here in place rather than through a separate enum overload.
    /// </summary>
    private static wr::NetworkConfigData Read(wr::NetworkConfigData value, ProtoBuf.ProtoReader reader) {
        // Holds the decoded link configuration. It is declared outside the loop and starts at the
        // default so it is definitely assigned even on the branch where the raw number is
        // rejected.
        wr::NetworkLinkConfiguration linkConfiguration = default(wr::NetworkLinkConfiguration);
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (field == 1) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // A zero-length string field arrives as an empty string and is stored as such.
                // Only a null from ReadString leaves AdapterName unchanged.
                string adapterName = reader.ReadString();
                if (adapterName != null) {
                    value.AdapterName = adapterName;
                }
            } else if (field == 2) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string dnsName = reader.ReadString();
                if (dnsName != null) {
                    value.DnsName = dnsName;
                }
            } else if (field == 3) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string macAddress = reader.ReadString();
                if (macAddress != null) {
                    value.MacAddress = macAddress;
                }
            } else if (field == 4) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // UseDhcp is assigned whenever field 4 appears, so an explicit false in the stream
                // clears a true already on the object.
                bool useDhcp = reader.ReadBoolean();
                value.UseDhcp = useDhcp;
            } else if (field == 5) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string ipv4Address = reader.ReadString();
                if (ipv4Address != null) {
                    value.Ipv4Address = ipv4Address;
                }
            } else if (field == 6) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string ipv4BroadcastAddress = reader.ReadString();
                if (ipv4BroadcastAddress != null) {
                    value.Ipv4BroadcastAddress = ipv4BroadcastAddress;
                }
            } else if (field == 7) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string ipv4Gateway = reader.ReadString();
                if (ipv4Gateway != null) {
                    value.Ipv4Gateway = ipv4Gateway;
                }
            } else if (field == 8) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string ipv4NetMask = reader.ReadString();
                if (ipv4NetMask != null) {
                    value.Ipv4NetMask = ipv4NetMask;
                }
            } else if (field == 9) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // Read as a signed Int32, so a negative metric written as a ten-byte varint
                // round-trips.
                int ipv4Metric = reader.ReadInt32();
                value.Ipv4Metric = ipv4Metric;
            } else if (field == 10) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string ipv6Address = reader.ReadString();
                if (ipv6Address != null) {
                    value.Ipv6Address = ipv6Address;
                }
            } else if (field == 11) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string ipv6NetMask = reader.ReadString();
                if (ipv6NetMask != null) {
                    value.Ipv6NetMask = ipv6NetMask;
                }
            } else if (field == 12) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                string ipv6Gateway = reader.ReadString();
                if (ipv6Gateway != null) {
                    value.Ipv6Gateway = ipv6Gateway;
                }
            } else if (field == 13) {
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                // For example, a raw 2 maps to HundredT and is stored, while a raw 5 goes to
                // ThrowEnumException.
                int raw = reader.ReadInt32();
                if (raw == 0) linkConfiguration = global::Garvevik.Types.NetworkLinkConfiguration.Undefined;
                else if (raw == 1) linkConfiguration = global::Garvevik.Types.NetworkLinkConfiguration.TenT;
                else if (raw == 2) linkConfiguration = global::Garvevik.Types.NetworkLinkConfiguration.HundredT;
                else reader.ThrowEnumException(typeof(wr::NetworkLinkConfiguration), raw);
                wr::NetworkLinkConfiguration readConfiguration = linkConfiguration;
                // Assigned on every occurrence of field 13, so if the field repeats, the last
                // value wins.
                value.NetworkLinkConfiguration = readConfiguration;
            } else {
                // Unknown field numbers are skipped after the object is created, so extra fields
                // from another writer do not stop the read.
                if (value == null) {
                    wr::NetworkConfigData created = new wr::NetworkConfigData();
                    ProtoBuf.ProtoReader.NoteObject(created, reader);
                    value = created;
                }
                reader.SkipField();
            }
        }
        // An empty message with a null starting value still yields a fresh registered instance.
        if (value == null) {
            wr::NetworkConfigData created = new wr::NetworkConfigData();
            ProtoBuf.ProtoReader.NoteObject(created, reader);
            value = created;
        }
        return value;
    }
    /// <summary>
    /// Unlike the other enums here, each member is written as its baud figure rather than a small
    /// index: b9600 goes out as 9600 under field 1, and Undefined as 0. These numbers are the wire
    /// contract, so changing one here without the matching change in Read makes existing data
    /// unreadable.
    /// </summary>
    private static void Write(wr::RS232BaudRate value, ProtoBuf.ProtoWriter writer) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        if (value == wr::RS232BaudRate.Undefined) ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
        else if (value == wr::RS232BaudRate.b75) ProtoBuf.ProtoWriter.WriteInt32((int)75, writer);
        else if (value == wr::RS232BaudRate.b110) ProtoBuf.ProtoWriter.WriteInt32((int)110, writer);
        else if (value == wr::RS232BaudRate.b300) ProtoBuf.ProtoWriter.WriteInt32((int)300, writer);
        else if (value == wr::RS232BaudRate.b1200) ProtoBuf.ProtoWriter.WriteInt32((int)1200, writer);
        else if (value == wr::RS232BaudRate.b2400) ProtoBuf.ProtoWriter.WriteInt32((int)2400, writer);
        else if (value == wr::RS232BaudRate.b4800) ProtoBuf.ProtoWriter.WriteInt32((int)4800, writer);
        else if (value == wr::RS232BaudRate.b9600) ProtoBuf.ProtoWriter.WriteInt32((int)9600, writer);
        else if (value == wr::RS232BaudRate.b19200) ProtoBuf.ProtoWriter.WriteInt32((int)19200, writer);
        else if (value == wr::RS232BaudRate.b38400) ProtoBuf.ProtoWriter.WriteInt32((int)38400, writer);
        else if (value == wr::RS232BaudRate.b57600) ProtoBuf.ProtoWriter.WriteInt32((int)57600, writer);
        else if (value == wr::RS232BaudRate.b115200) ProtoBuf.ProtoWriter.WriteInt32((int)115200, writer);
        else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
    }
    /// <summary>
    /// Accepts only the twelve listed numbers. A raw 9600 becomes b9600, while a nearby value such
    /// as 9601, or an unlisted number such as 14400, goes to ThrowEnumException.
    /// </summary>
    private static wr::RS232BaudRate Read(wr::RS232BaudRate value, ProtoBuf.ProtoReader reader) {
        // Defaulted so the local is definitely assigned on the throwing branch.
        wr::RS232BaudRate result = default(wr::RS232BaudRate);
        int raw = reader.ReadInt32();
        if (raw == 0) result = global::Garvevik.Types.RS232BaudRate.Undefined;
        else if (raw == 75) result = global::Garvevik.Types.RS232BaudRate.b75;
        else if (raw == 110) result = global::Garvevik.Types.RS232BaudRate.b110;
        else if (raw == 300) result = global::Garvevik.Types.RS232BaudRate.b300;
        else if (raw == 1200) result = global::Garvevik.Types.RS232BaudRate.b1200;
        else if (raw == 2400) result = global::Garvevik.Types.RS232BaudRate.b2400;
        else if (raw == 4800) result = global::Garvevik.Types.RS232BaudRate.b4800;
        else if (raw == 9600) result = global::Garvevik.Types.RS232BaudRate.b9600;
        else if (raw == 19200) result = global::Garvevik.Types.RS232BaudRate.b19200;
        else if (raw == 38400) result = global::Garvevik.Types.RS232BaudRate.b38400;
        else if (raw == 57600) result = global::Garvevik.Types.RS232BaudRate.b57600;
        else if (raw == 115200) result = global::Garvevik.Types.RS232BaudRate.b115200;
        else reader.ThrowEnumException(typeof(wr::RS232BaudRate), raw);
        return result;
    }
    /// <summary>
    /// Writes Undefined as 0, Odd as 1 and Even as 2 under field 1. Any value outside these three
    /// goes to ThrowEnumException.
    /// </summary>
    private static void Write(wr::RS232ParityCheck value, ProtoBuf.ProtoWriter writer) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        if (value == wr::RS232ParityCheck.Undefined) ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
        else if (value == wr::RS232ParityCheck.Odd) ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
        else if (value == wr::RS232ParityCheck.Even) ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
        else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
    }
    /// <summary>
    /// Reverses the mapping of 0 to 2. For example, a raw 1 becomes Odd, while a raw 3 or a
    /// negative number is rejected through ThrowEnumException.
    /// </summary>
    private static wr::RS232ParityCheck Read(wr::RS232ParityCheck value, ProtoBuf.ProtoReader reader) {
        wr::RS232ParityCheck result = default(wr::RS232ParityCheck);
        int raw = reader.ReadInt32();
        if (raw == 0) result = global::Garvevik.Types.RS232ParityCheck.Undefined;
        else if (raw == 1) result = global::Garvevik.Types.RS232ParityCheck.Odd;
        else if (raw == 2) result = global::Garvevik.Types.RS232ParityCheck.Even;
        else reader.ThrowEnumException(typeof(wr::RS232ParityCheck), raw);
        return result;
    }
    /// <summary>
    /// Writes the data bit count as the count itself, 5 to 8, with Undefined as 0, so the wire
    /// numbers 1 to 4 are never produced.
    /// </summary>
    private static void Write(wr::RS232DataBitCount value, ProtoBuf.ProtoWriter writer) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        if (value == wr::RS232DataBitCount.Undefined) ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
        else if (value == wr::RS232DataBitCount.b5) ProtoBuf.ProtoWriter.WriteInt32((int)5, writer);
        else if (value == wr::RS232DataBitCount.b6) ProtoBuf.ProtoWriter.WriteInt32((int)6, writer);
        else if (value == wr::RS232DataBitCount.b7) ProtoBuf.ProtoWriter.WriteInt32((int)7, writer);
        else if (value == wr::RS232DataBitCount.b8) ProtoBuf.ProtoWriter.WriteInt32((int)8, writer);
        else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
    }
    /// <summary>
    /// Only 0 and 5 to 8 map to members. A raw 4 or 9 is rejected through ThrowEnumException.
    /// </summary>
    private static wr::RS232DataBitCount Read(wr::RS232DataBitCount value, ProtoBuf.ProtoReader reader) {
        wr::RS232DataBitCount result = default(wr::RS232DataBitCount);
        int raw = reader.ReadInt32();
        if (raw == 0) result = global::Garvevik.Types.RS232DataBitCount.Undefined;
        else if (raw == 5) result = global::Garvevik.Types.RS232DataBitCount.b5;
        else if (raw == 6) result = global::Garvevik.Types.RS232DataBitCount.b6;
        else if (raw == 7) result = global::Garvevik.Types.RS232DataBitCount.b7;
        else if (raw == 8) result = global::Garvevik.Types.RS232DataBitCount.b8;
        else reader.ThrowEnumException(typeof(wr::RS232DataBitCount), raw);
        return result;
    }
    /// <summary>
    /// Writes Undefined as 0, and b1 and b2 as 1 and 2, under field 1. Any other value goes to
    /// ThrowEnumException.
    /// </summary>
    private static void Write(wr::RS232StopBitCount value, ProtoBuf.ProtoWriter writer) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        if (value == wr::RS232StopBitCount.Undefined) ProtoBuf.ProtoWriter.WriteInt32((int)0, writer);
        else if (value == wr::RS232StopBitCount.b1) ProtoBuf.ProtoWriter.WriteInt32((int)1, writer);
        else if (value == wr::RS232StopBitCount.b2) ProtoBuf.ProtoWriter.WriteInt32((int)2, writer);
        else ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
    }
}
