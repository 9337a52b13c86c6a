/*
 * Converts several Garvevik.Types configuration messages to and from the protobuf wire format
 * through protobuf-net's ProtoWriter and ProtoReader, with one Write and one Read overload per
 * type. Each Write emits a field only when its value differs from the type's default, and tags it
 * with a fixed field number and wire type. Nested messages are handed to the overload for their
 * own type, bracketed by StartSubItem and EndSubItem. Each Read loops over field headers, creates
 * its target only when none was passed in, and merges values into it. Enum values go through
 * explicit switches, so any number outside the listed members raises a protobuf-net enum exception
 * in both directions.
 */
using System;
using ProtoBuf.Meta;
using ProtoBuf;

public sealed partial class GarvevikDeviceTypesSerializer : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Writes a CaptureData as up to four fields: 1 is the nested audio message, 2 the FPS divider
    /// enum, 3 the no-signal delay and 4 the stop-on-loss flag. Absent or default values produce no
    /// bytes, so an all-default instance writes nothing.
    /// </summary>
    private static void Write(Garvevik.Types.CaptureData obj, ProtoBuf.ProtoWriter dest)
    {
        // The field layout below matches only this exact type, so a derived instance goes to
        // ThrowUnexpectedSubtype before anything is written. Otherwise its extra members would be
        // lost without notice.
        if (obj.GetType() != typeof(Garvevik.Types.CaptureData)) ThrowUnexpectedSubtype(typeof(Garvevik.Types.CaptureData), obj.GetType());
        // A null AudioIn emits nothing, and Read then leaves the target's AudioIn as it was.
        // WireType.String here means length-delimited, which is how protobuf frames a nested
        // message.
        if (obj.AudioIn != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            // The token from StartSubItem must go back to EndSubItem after the nested Write, so
            // the length prefix covers exactly the audio bytes. Skipping EndSubItem or nesting the
            // calls out of order would corrupt the framing.
            var tok = ProtoBuf.ProtoWriter.StartSubItem(obj.AudioIn, dest);
            Write((Garvevik.Types.CaptureAudioData)obj.AudioIn, dest);
            ProtoBuf.ProtoWriter.EndSubItem(tok, dest);
        }
        // Compares against default(CaptureFpsDivider), the enum's zero value, so that member is
        // never written. A reader keeps its own current value for it.
        if (obj.HdmiVideoInFpsDivider != default(Garvevik.Types.CaptureFpsDivider)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
            // Each member is written as its integer value. A number outside the eight listed
            // members, for example an int cast to the enum, falls to the default branch and throws
            // instead of writing a value Read would reject.
            switch(obj.HdmiVideoInFpsDivider) {
            case global::Garvevik.Types.CaptureFpsDivider.None : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.CaptureFpsDivider.None, dest); break;
            case global::Garvevik.Types.CaptureFpsDivider.Divider2 : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.CaptureFpsDivider.Divider2, dest); break;
            case global::Garvevik.Types.CaptureFpsDivider.Divider3 : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.CaptureFpsDivider.Divider3, dest); break;
            case global::Garvevik.Types.CaptureFpsDivider.Divider4 : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.CaptureFpsDivider.Divider4, dest); break;
            case global::Garvevik.Types.CaptureFpsDivider.Divider5 : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.CaptureFpsDivider.Divider5, dest); break;
            case global::Garvevik.Types.CaptureFpsDivider.Divider6 : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.CaptureFpsDivider.Divider6, dest); break;
            case global::Garvevik.Types.CaptureFpsDivider.Divider7 : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.CaptureFpsDivider.Divider7, dest); break;
            case global::Garvevik.Types.CaptureFpsDivider.Divider8 : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.CaptureFpsDivider.Divider8, dest); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(dest, obj.HdmiVideoInFpsDivider); break;
            }
        }
        // Zero is omitted like the other numeric defaults. The value is written as a varint after
        // the (int) cast, and Read restores it with ReadInt32.
        if (obj.NoSignalDelay != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32((int)obj.NoSignalDelay, dest);
        }
        // Only true is written. A false flag produces no field 4, and a reader merging into an
        // existing object keeps whatever flag value it already held.
        if (obj.StopCaptureOnInputSignalLoss != false) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean((bool)obj.StopCaptureOnInputSignalLoss, dest);
        }
    }
    /// <summary>
    /// Reads CaptureData fields until the current message ends and merges them into obj. If obj is
    /// null, a new instance is created the first time any field, known or unknown, is seen, or at
    /// the end if none was.
    /// </summary>
    private static Garvevik.Types.CaptureData Read(Garvevik.Types.CaptureData obj, ProtoBuf.ProtoReader source)
    {
        int num;
        // ReadFieldHeader returns 0 at the end of the current message, whether that is the end of
        // a sub-item or of the stream, which ends the loop. A field that appears twice is simply
        // applied twice, and the later value wins for scalars.
        while ((num = source.ReadFieldHeader()) > 0) {
            switch(num) {
            case 1 :
                // The instance is created and registered with NoteObject before any nested read,
                // so protobuf-net's object tracking sees it first. The same guard is repeated in
                // every branch because any field may come first.
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.CaptureData(), source);
                var tok1 = ProtoBuf.ProtoReader.StartSubItem(source);
                // The existing AudioIn is passed in so the nested Read merges into it rather than
                // replacing it. When AudioIn is null, the nested Read builds a new one.
                Garvevik.Types.CaptureAudioData tmp1 = Read(obj.AudioIn, source);
                ProtoBuf.ProtoReader.EndSubItem(tok1, source);
                // Assigns only a non-null result, so a field 1 that yields nothing cannot clear an
                // AudioIn already present.
                if (tmp1 != null) obj.AudioIn = tmp1;
                break;
            case 2 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.CaptureData(), source);
                // Reads the raw integer first and maps it through the same set of members Write
                // accepts. For example, 3 on the wire becomes whichever listed member has value 3,
                // while a number matching no member throws.
                int enumValue2 = source.ReadInt32();
                switch(enumValue2) {
                case (int)Garvevik.Types.CaptureFpsDivider.None : obj.HdmiVideoInFpsDivider = global::Garvevik.Types.CaptureFpsDivider.None; break;
                case (int)Garvevik.Types.CaptureFpsDivider.Divider2 : obj.HdmiVideoInFpsDivider = global::Garvevik.Types.CaptureFpsDivider.Divider2; break;
                case (int)Garvevik.Types.CaptureFpsDivider.Divider3 : obj.HdmiVideoInFpsDivider = global::Garvevik.Types.CaptureFpsDivider.Divider3; break;
                case (int)Garvevik.Types.CaptureFpsDivider.Divider4 : obj.HdmiVideoInFpsDivider = global::Garvevik.Types.CaptureFpsDivider.Divider4; break;
                case (int)Garvevik.Types.CaptureFpsDivider.Divider5 : obj.HdmiVideoInFpsDivider = global::Garvevik.Types.CaptureFpsDivider.Divider5; break;
                case (int)Garvevik.Types.CaptureFpsDivider.Divider6 : obj.HdmiVideoInFpsDivider = global::Garvevik.Types.CaptureFpsDivider.Divider6; break;
                case (int)Garvevik.Types.CaptureFpsDivider.Divider7 : obj.HdmiVideoInFpsDivider = global::Garvevik.Types.CaptureFpsDivider.Divider7; break;
                case (int)Garvevik.Types.CaptureFpsDivider.Divider8 : obj.HdmiVideoInFpsDivider = global::Garvevik.Types.CaptureFpsDivider.Divider8; break;
                default: source.ThrowEnumException(typeof(Garvevik.Types.CaptureFpsDivider), enumValue2); break;
                }
                break;
            case 3 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.CaptureData(), source);
                obj.NoSignalDelay = source.ReadInt32();
                break;
            case 4 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.CaptureData(), source);
                obj.StopCaptureOnInputSignalLoss = source.ReadBoolean();
                break;
            default:
                // Unknown field numbers are stepped over with SkipField, so data carrying fields
                // this reader does not list still loads its known fields.
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.CaptureData(), source);
                source.SkipField();
                break;
            }
        }
        // An empty message, with no fields before the end, still yields a new default instance, so
        // callers passing null always get an object back.
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.CaptureData(), source);
        return obj;
    }
    /// <summary>
    /// Writes EncoderVideoOutData as field 1, the HDMI signal path enum, and field 2, the VGA
    /// output flag. Both are skipped at their default values.
    /// </summary>
    private static void Write(Garvevik.Types.EncoderVideoOutData obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Garvevik.Types.EncoderVideoOutData)) ThrowUnexpectedSubtype(typeof(Garvevik.Types.EncoderVideoOutData), obj.GetType());
        // The zero value of HdmiSignalPath is not written. Only non-zero members listed in the
        // switch reach the stream, and any other number throws.
        if (obj.HdmiSignalPath != default(Garvevik.Types.HdmiSignalPath)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
            switch(obj.HdmiSignalPath) {
            case global::Garvevik.Types.HdmiSignalPath.Primary : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.HdmiSignalPath.Primary, dest); break;
            case global::Garvevik.Types.HdmiSignalPath.SecondaryLoopThrough : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.HdmiSignalPath.SecondaryLoopThrough, dest); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(dest, obj.HdmiSignalPath); break;
            }
        }
        if (obj.EnableVgaOut != false) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean((bool)obj.EnableVgaOut, dest);
        }
    }
    /// <summary>
    /// Merges field 1 (enum) and field 2 (bool) into obj, creating it on first use and skipping any
    /// other field numbers.
    /// </summary>
    private static Garvevik.Types.EncoderVideoOutData Read(Garvevik.Types.EncoderVideoOutData obj, ProtoBuf.ProtoReader source)
    {
        int num;
        while ((num = source.ReadFieldHeader()) > 0) {
            switch(num) {
            case 1 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncoderVideoOutData(), source);
                int enumValue1 = source.ReadInt32();
                // Only the two listed HdmiSignalPath values are accepted. Any other integer read
                // from the stream raises an enum exception, leaving obj partly filled from earlier
                // fields.
                switch(enumValue1) {
                case (int)Garvevik.Types.HdmiSignalPath.Primary : obj.HdmiSignalPath = global::Garvevik.Types.HdmiSignalPath.Primary; break;
                case (int)Garvevik.Types.HdmiSignalPath.SecondaryLoopThrough : obj.HdmiSignalPath = global::Garvevik.Types.HdmiSignalPath.SecondaryLoopThrough; break;
                default: source.ThrowEnumException(typeof(Garvevik.Types.HdmiSignalPath), enumValue1); break;
                }
                break;
            case 2 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncoderVideoOutData(), source);
                obj.EnableVgaOut = source.ReadBoolean();
                break;
            default:
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncoderVideoOutData(), source);
                source.SkipField();
                break;
            }
        }
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncoderVideoOutData(), source);
        return obj;
    }

    /// <summary>
    /// Writes MulticastData as field 1, the address string, and field 2, the time-to-live varint.
    /// </summary>
    private static void Write(Garvevik.Types.MulticastData obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Garvevik.Types.MulticastData)) ThrowUnexpectedSubtype(typeof(Garvevik.Types.MulticastData), obj.GetType());
        // Only null is skipped. An empty string is still written as a zero-length field 1, so it
        // survives a round trip as empty rather than null.
        if (obj.MulticastIPAddress != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)obj.MulticastIPAddress, dest);
        }
        // A time-to-live of 0 is treated as absent, and Read will leave the target's current value
        // in place.
        if (obj.MulticastTimeToLive != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32((int)obj.MulticastTimeToLive, dest);
        }
    }
    /// <summary>
    /// Merges the address and time-to-live into obj. Repeated fields overwrite earlier ones, and
    /// unknown fields are skipped.
    /// </summary>
    private static Garvevik.Types.MulticastData Read(Garvevik.Types.MulticastData obj, ProtoBuf.ProtoReader source)
    {
        int num;
        while ((num = source.ReadFieldHeader()) > 0) {
            switch(num) {
            case 1 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.MulticastData(), source);
                global::System.String tmp1 = source.ReadString();
                // The null check keeps an existing address when ReadString gives no value. An
                // empty string is assigned normally.
                if (tmp1 != null) obj.MulticastIPAddress = tmp1;
                break;
            case 2 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.MulticastData(), source);
                obj.MulticastTimeToLive = source.ReadInt32();
                break;
            default:
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.MulticastData(), source);
                source.SkipField();
                break;
            }
        }
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.MulticastData(), source);
        return obj;
    }

    /// <summary>
    /// Writes EncodingData as six fields. Fields 1 and 3 are enums, fields 2, 4 and 5 are nested
    /// messages each framed by its own StartSubItem and EndSubItem pair, and field 6 is the target
    /// bitrate.
    /// </summary>
    private static void Write(Garvevik.Types.EncodingData obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Garvevik.Types.EncodingData)) ThrowUnexpectedSubtype(typeof(Garvevik.Types.EncodingData), obj.GetType());
        if (obj.FrameSizeOrigin != default(Garvevik.Types.FrameSizeOrigin)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
            switch(obj.FrameSizeOrigin) {
            case global::Garvevik.Types.FrameSizeOrigin.Input : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.FrameSizeOrigin.Input, dest); break;
            case global::Garvevik.Types.FrameSizeOrigin.Manual : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.FrameSizeOrigin.Manual, dest); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(dest, obj.FrameSizeOrigin); break;
            }
        }
        if (obj.FrameSize != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            var tok = ProtoBuf.ProtoWriter.StartSubItem(obj.FrameSize, dest);
            // The cast picks the Write overload for Size. Each nested type has its own overload in
            // this class, and the same pattern follows for GroupOfPictures and RateControl.
            Write((Garvevik.Types.Size)obj.FrameSize, dest);
            ProtoBuf.ProtoWriter.EndSubItem(tok, dest);
        }
        // Only the two listed EncodingPreset members can be written once the zero value is
        // excluded, so a preset equal to default(EncodingPreset) never appears on the wire.
        if (obj.Preset != default(Garvevik.Types.EncodingPreset)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, dest);
            switch(obj.Preset) {
            case global::Garvevik.Types.EncodingPreset.AudioVideoGood : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.EncodingPreset.AudioVideoGood, dest); break;
            case global::Garvevik.Types.EncodingPreset.AudioVideoBest : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.EncodingPreset.AudioVideoBest, dest); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(dest, obj.Preset); break;
            }
        }
        if (obj.Gop != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, dest);
            var tok = ProtoBuf.ProtoWriter.StartSubItem(obj.Gop, dest);
            Write((Garvevik.Types.GroupOfPictures)obj.Gop, dest);
            ProtoBuf.ProtoWriter.EndSubItem(tok, dest);
        }
        if (obj.RateControl != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
            var tok = ProtoBuf.ProtoWriter.StartSubItem(obj.RateControl, dest);
            Write((Garvevik.Types.RateControl)obj.RateControl, dest);
            ProtoBuf.ProtoWriter.EndSubItem(tok, dest);
        }
        // A bitrate of 0 is omitted, so a reader cannot tell 0 from absent. Both leave the
        // target's existing value in place.
        if (obj.TargetBitrate != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32((int)obj.TargetBitrate, dest);
        }
    }
    /// <summary>
    /// Merges all six EncodingData fields into obj. Each nested message is read into the object's
    /// existing sub-object when there is one, so partial updates keep sibling values.
    /// </summary>
    private static Garvevik.Types.EncodingData Read(Garvevik.Types.EncodingData obj, ProtoBuf.ProtoReader source)
    {
        int num;
        while ((num = source.ReadFieldHeader()) > 0) {
            switch(num) {
            case 1 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncodingData(), source);
                int enumValue1 = source.ReadInt32();
                switch(enumValue1) {
                case (int)Garvevik.Types.FrameSizeOrigin.Input : obj.FrameSizeOrigin = global::Garvevik.Types.FrameSizeOrigin.Input; break;
                case (int)Garvevik.Types.FrameSizeOrigin.Manual : obj.FrameSizeOrigin = global::Garvevik.Types.FrameSizeOrigin.Manual; break;
                default: source.ThrowEnumException(typeof(Garvevik.Types.FrameSizeOrigin), enumValue1); break;
                }
                break;
            case 2 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncodingData(), source);
                var tok2 = ProtoBuf.ProtoReader.StartSubItem(source);
                // StartSubItem limits the nested Read to the length-delimited bytes of field 2.
                // Its own ReadFieldHeader loop then returns 0 at that boundary instead of
                // consuming the outer message.
                Garvevik.Types.Size tmp2 = Read(obj.FrameSize, source);
                ProtoBuf.ProtoReader.EndSubItem(tok2, source);
                if (tmp2 != null) obj.FrameSize = tmp2;
                break;
            case 3 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncodingData(), source);
                int enumValue3 = source.ReadInt32();
                switch(enumValue3) {
                case (int)Garvevik.Types.EncodingPreset.AudioVideoGood : obj.Preset = global::Garvevik.Types.EncodingPreset.AudioVideoGood; break;
                case (int)Garvevik.Types.EncodingPreset.AudioVideoBest : obj.Preset = global::Garvevik.Types.EncodingPreset.AudioVideoBest; break;
                default: source.ThrowEnumException(typeof(Garvevik.Types.EncodingPreset), enumValue3); break;
                }
                break;
            case 4 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncodingData(), source);
                var tok4 = ProtoBuf.ProtoReader.StartSubItem(source);
                Garvevik.Types.GroupOfPictures tmp4 = Read(obj.Gop, source);
                ProtoBuf.ProtoReader.EndSubItem(tok4, source);
                if (tmp4 != null) obj.Gop = tmp4;
                break;
            case 5 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncodingData(), source);
                var tok5 = ProtoBuf.ProtoReader.StartSubItem(source);
                Garvevik.Types.RateControl tmp5 = Read(obj.RateControl, source);
                ProtoBuf.ProtoReader.EndSubItem(tok5, source);
                if (tmp5 != null) obj.RateControl = tmp5;
                break;
            case 6 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncodingData(), source);
                // ReadInt32 reads the varint written by Write. A later field 6 in the same message
                // overwrites this one.
                obj.TargetBitrate = source.ReadInt32();
                break;
            default:
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncodingData(), source);
                source.SkipField();
                break;
            }
        }
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.EncodingData(), source);
        return obj;
    }

    /// <summary>
    /// Writes RtspData as field 1, the path string, and field 2, the port varint. A null path and a
    /// zero port are omitted.
    /// </summary>
    private static void Write(Garvevik.Types.RtspData obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Garvevik.Types.RtspData)) ThrowUnexpectedSubtype(typeof(Garvevik.Types.RtspData), obj.GetType());
        if (obj.Path != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)obj.Path, dest);
        }
        // A zero port is not written, so after Read the target keeps its prior or constructor
        // port.
        if (obj.Port != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32((int)obj.Port, dest);
        }
    }
    /// <summary>
    /// Merges path and port into obj, with the same lazy creation and unknown-field skipping as the
    /// other readers.
    /// </summary>
    private static Garvevik.Types.RtspData Read(Garvevik.Types.RtspData obj, ProtoBuf.ProtoReader source)
    {
        int num;
        while ((num = source.ReadFieldHeader()) > 0) {
            switch(num) {
            case 1 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RtspData(), source);
                global::System.String tmp1 = source.ReadString();
                if (tmp1 != null) obj.Path = tmp1;
                break;
            case 2 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RtspData(), source);
                obj.Port = source.ReadInt32();
                break;
            default:
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RtspData(), source);
                source.SkipField();
                break;
            }
        }
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RtspData(), source);
        return obj;
    }

    /// <summary>
    /// StreamAction is an enum, not a message, so there is no subtype check and no default test.
    /// Field 1 is written on every call, including for the enum's zero value.
    /// </summary>
    private static void Write(Garvevik.Types.StreamAction obj, ProtoBuf.ProtoWriter dest)
    {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
        // Start, Stop and Refresh are written as their integer values. Any other value throws
        // before an integer is written, which leaves the field header already in dest.
        switch(obj) {
        case global::Garvevik.Types.StreamAction.Start : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.StreamAction.Start, dest); break;
        case global::Garvevik.Types.StreamAction.Stop : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.StreamAction.Stop, dest); break;
        case global::Garvevik.Types.StreamAction.Refresh : ProtoBuf.ProtoWriter.WriteInt32((int)Garvevik.Types.StreamAction.Refresh, dest); break;
        default: ProtoBuf.ProtoWriter.ThrowEnumException(dest, obj); break;
        }
    }
    /// <summary>
    /// Reads one integer at the current position and returns the matching member. No field header
    /// is read here, so the header must already have been consumed before this call.
    /// </summary>
    private static Garvevik.Types.StreamAction Read(Garvevik.Types.StreamAction obj, ProtoBuf.ProtoReader source)
    {
        int enumValue = source.ReadInt32();
        switch(enumValue) {
        case (int)Garvevik.Types.StreamAction.Start : return global::Garvevik.Types.StreamAction.Start;
        case (int)Garvevik.Types.StreamAction.Stop : return global::Garvevik.Types.StreamAction.Stop;
        case (int)Garvevik.Types.StreamAction.Refresh : return global::Garvevik.Types.StreamAction.Refresh;
        default: source.ThrowEnumException(typeof(Garvevik.Types.StreamAction), enumValue); break;
        }
        // Reached only if ThrowEnumException returns. The argument is handed back unchanged.
        return obj;
    }

    /// <summary>
    /// Writes RecordingData as seven fields: enable flag, base name, path, delayed flag, nested
    /// start time, delayed duration and maximum file duration. False, null and zero values are
    /// omitted.
    /// </summary>
    private static void Write(Garvevik.Types.RecordingData obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Garvevik.Types.RecordingData)) ThrowUnexpectedSubtype(typeof(Garvevik.Types.RecordingData), obj.GetType());
        if (obj.Enable != false) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean((bool)obj.Enable, dest);
        }
        if (obj.BaseName != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)obj.BaseName, dest);
        }
        if (obj.Path != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)obj.Path, dest);
        }
        if (obj.IsDelayed != false) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteBoolean((bool)obj.IsDelayed, dest);
        }
        // The start time is written as a nested message through the SystemTime overload. A null
        // value writes nothing, whatever IsDelayed holds.
        if (obj.DelayedStartTime != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, dest);
            var tok = ProtoBuf.ProtoWriter.StartSubItem(obj.DelayedStartTime, dest);
            Write((Garvevik.Types.SystemTime)obj.DelayedStartTime, dest);
            ProtoBuf.ProtoWriter.EndSubItem(tok, dest);
        }
        // Durations 0 are omitted. Both duration fields are written with WriteInt32 after an (int)
        // cast and read back with ReadInt32.
        if (obj.DelayedDuration != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32((int)obj.DelayedDuration, dest);
        }
        if (obj.MaxFileDuration != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, dest);
            ProtoBuf.ProtoWriter.WriteInt32((int)obj.MaxFileDuration, dest);
        }
    }
    /// <summary>
    /// Merges the seven RecordingData fields into obj. The nested start time goes into the existing
    /// DelayedStartTime, and a null result from it does not clear that property.
    /// </summary>
    private static Garvevik.Types.RecordingData Read(Garvevik.Types.RecordingData obj, ProtoBuf.ProtoReader source)
    {
        int num;
        while ((num = source.ReadFieldHeader()) > 0) {
            switch(num) {
            case 1 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RecordingData(), source);
                obj.Enable = source.ReadBoolean();
                break;
            case 2 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RecordingData(), source);
                global::System.String tmp2 = source.ReadString();
                if (tmp2 != null) obj.BaseName = tmp2;
                break;
            case 3 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RecordingData(), source);
                global::System.String tmp3 = source.ReadString();
                if (tmp3 != null) obj.Path = tmp3;
                break;
            case 4 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RecordingData(), source);
                obj.IsDelayed = source.ReadBoolean();
                break;
            case 5 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RecordingData(), source);
                var tok5 = ProtoBuf.ProtoReader.StartSubItem(source);
                // Passing the current DelayedStartTime lets the nested Read update it in place.
                // When it is null, a new SystemTime is created.
                Garvevik.Types.SystemTime tmp5 = Read(obj.DelayedStartTime, source);
                ProtoBuf.ProtoReader.EndSubItem(tok5, source);
                if (tmp5 != null) obj.DelayedStartTime = tmp5;
                break;
            case 6 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RecordingData(), source);
                obj.DelayedDuration = source.ReadInt32();
                break;
            case 7 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RecordingData(), source);
                obj.MaxFileDuration = source.ReadInt32();
                break;
            default:
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RecordingData(), source);
                source.SkipField();
                break;
            }
        }
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.RecordingData(), source);
        return obj;
    }

    /// <summary>
    /// Writes Credentials as field 1, the user name, and field 2, the password, each as a
    /// length-delimited string. Strings are passed to WriteString as they are, and only null values
    /// are skipped.
    /// </summary>
    private static void Write(Garvevik.Types.Credentials obj, ProtoBuf.ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Garvevik.Types.Credentials)) ThrowUnexpectedSubtype(typeof(Garvevik.Types.Credentials), obj.GetType());
        if (obj.UserName != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)obj.UserName, dest);
        }
        if (obj.Password != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, dest);
            ProtoBuf.ProtoWriter.WriteString((string)obj.Password, dest);
        }
    }
    /// <summary>
    /// Merges user name and password into obj. A string field present in the stream replaces the
    /// current value, and absent ones are kept.
    /// </summary>
    private static Garvevik.Types.Credentials Read(Garvevik.Types.Credentials obj, ProtoBuf.ProtoReader source)
    {
        int num;
        while ((num = source.ReadFieldHeader()) > 0) {
            switch(num) {
            case 1 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.Credentials(), source);
                global::System.String tmp1 = source.ReadString();
                if (tmp1 != null) obj.UserName = tmp1;
                break;
            case 2 :
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.Credentials(), source);
                global::System.String tmp2 = source.ReadString();
                if (tmp2 != null) obj.Password = tmp2;
                break;
            default:
                if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.Credentials(), source);
                source.SkipField();
                break;
            }
        }
        // With no fields in the stream and no obj passed in, this returns a new Credentials whose
        // properties hold their constructor defaults.
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new Garvevik.Types.Credentials(), source);
        return obj;
    }

}
