/*
 * Converts device-settings objects to and from the protocol buffer wire format, using
 * protobuf-net's low-level ProtoWriter and ProtoReader. Each message type has a Write overload
 * that emits its non-default fields in ascending field-number order. Its matching Read overload
 * loops over field headers, creates the target object when first needed and merges values into it.
 * Nested messages are written between StartSubItem and EndSubItem so their length prefix is set,
 * and they are read between the matching reader calls, with the parent handing off to the child's
 * own overload. Enums go out as fixed integers through explicit switches, so an undefined value
 * throws on either side.
 */
using Garvevik.Types;

	public sealed partial class GarvevikDeviceTypesSerializer : global::ProtoBuf.Meta.TypeModel {
		/// <summary>
		/// Writes up to ten EncoderSettingsData fields. Reference fields are skipped when null and
		/// Action is skipped when it equals StartStream, so an all-default object produces no bytes
		/// and reads back as a new default instance.
		/// </summary>
		private static void Write(Garvevik.Types.EncoderSettingsData ___wrapped, global::ProtoBuf.ProtoWriter writer) {
			// Only the exact type is accepted: a subclass instance throws through
			// ThrowUnexpectedSubtype instead of being written without its extra members. A null
			// argument would already fail at GetType, so callers test for null first, as the
			// nested calls below do.
			if (___wrapped.GetType() != typeof(Garvevik.Types.EncoderSettingsData)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Garvevik.Types.EncoderSettingsData), ___wrapped.GetType()); 
			// One token serves every nested message in turn. Each StartSubItem is closed by its
			// EndSubItem before the next one opens, so the token never has to track two open
			// items.
			global::ProtoBuf.SubItemToken token_0;
			// WireType.String is the length-delimited wire type, used here for a nested message.
			// Field 1 with that type gives the single header byte 0x0A, which is (1 << 3) | 2.
			if (___wrapped.CaptureData != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
				// StartSubItem opens the length-delimited block and EndSubItem completes its
				// length once the child's bytes are written. Writing the child outside this pair
				// would leave the prefix wrong for every field after it.
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___wrapped.CaptureData, writer);
					Write(___wrapped.CaptureData, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
			if (___wrapped.HdmiInEdid != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
				// The EDID bytes go out raw behind a length prefix. An empty, non-null array still
				// writes the header and a zero length.
				global::ProtoBuf.ProtoWriter.WriteBytes(___wrapped.HdmiInEdid, writer);
			}
			// A null path is omitted. An empty string is still written, as a header followed by a
			// zero length.
			if (___wrapped.DefaultBitmapPath != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
				global::ProtoBuf.ProtoWriter.WriteString(___wrapped.DefaultBitmapPath, writer);
			}
			if (___wrapped.EncoderVideoOut != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___wrapped.EncoderVideoOut, writer);
					Write(___wrapped.EncoderVideoOut, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
			if (___wrapped.Multicast != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___wrapped.Multicast, writer);
					Write(___wrapped.Multicast, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
			if (___wrapped.EncodingData != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, writer);
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___wrapped.EncodingData, writer);
					Write(___wrapped.EncodingData, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
			if (___wrapped.RTSP != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.String, writer);
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___wrapped.RTSP, writer);
					Write(___wrapped.RTSP, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
			// StartStream is the zero value on the wire and counts as the default, so it is never
			// written. A reader that finds no field 8 leaves Action as it was, which for a newly
			// created object is whatever its constructor sets.
			if (___wrapped.Action != StreamAction.StartStream) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, writer);
				// The switch ties each member name to a fixed wire number instead of casting, so
				// renumbering the enum members does not change the encoding. For PauseStream the
				// bytes are 0x40 (field 8, varint) followed by 0x02.
				switch (___wrapped.Action) {
					case StreamAction.StartStream:
						global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
						break;
					case StreamAction.StopStream:
						global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
						break;
					case StreamAction.PauseStream:
						global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
						break;
					default:
						// A value outside the three named members, such as a cast integer, throws
						// here after the header for field 8 has already gone to the writer.
						global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, ___wrapped.Action); break; // throws
				}
			}
			// Recording and RS232 follow the same null-skip and sub-item pattern under field
			// numbers 9 and 10. Field 10's header byte is 0x52, which is (10 << 3) | 2.
			if (___wrapped.Recording != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.String, writer);
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___wrapped.Recording, writer);
					Write(___wrapped.Recording, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
			if (___wrapped.RS232 != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.String, writer);
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___wrapped.RS232, writer);
					Write(___wrapped.RS232, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
		}
		/// <summary>
		/// Reads an EncoderSettingsData from the current message or sub-item. When ___type is
		/// non-null, the fields read are merged into that existing object. When it is null, a new
		/// object is created at the first field, or after the loop if there are no fields, so the
		/// method never returns null.
		/// </summary>
		private static Garvevik.Types.EncoderSettingsData Read(Garvevik.Types.EncoderSettingsData ___type, global::ProtoBuf.ProtoReader reader) {
			global::ProtoBuf.SubItemToken token_0;
			int num;
			// ReadFieldHeader returns zero at the end of the current message or of the sub-item
			// the caller opened, which ends the loop. Fields may arrive in any order, and a
			// repeated field is processed again each time.
			while ((num = reader.ReadFieldHeader()) > 0) { switch (num) {
				case 1: {
					// The lazy creation is repeated in every case so that whichever field comes
					// first creates the object. NoteObject registers the new object with the
					// reader straight after construction, before any child is read.
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					// The existing child is passed in, so a nested message merges into it rather
					// than replacing it. If field 1 appears twice, the second occurrence's values
					// are merged over those of the first.
					Garvevik.Types.CaptureData value = Read(___type.CaptureData, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					// The child is assigned only for a non-null result, so a null return leaves
					// the current CaptureData in place.
					if (value != null) ___type.CaptureData = value;
					continue;
				}
				case 2: {
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					// AppendBytes adds the incoming bytes to the end of the existing array rather
					// than replacing it. Merging into an object that already holds an EDID, or
					// meeting field 2 twice, therefore yields the concatenation: for example, 128
					// existing bytes plus 128 read gives 256.
					byte[] value = global::ProtoBuf.ProtoReader.AppendBytes(___type.HdmiInEdid, reader);
					if (value != null) ___type.HdmiInEdid = value;
					continue;
				}
				case 3: {
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					// Strings, by contrast, replace the current value, so the last field 3 in the
					// stream wins.
					string value = reader.ReadString();
					if (value != null) ___type.DefaultBitmapPath = value;
					continue;
				}
				case 4: {
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					Garvevik.Types.EncoderVideoOutData value = Read(___type.EncoderVideoOut, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					if (value != null) ___type.EncoderVideoOut = value;
					continue;
				}
				case 5: {
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					Garvevik.Types.MulticastData value = Read(___type.Multicast, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					if (value != null) ___type.Multicast = value;
					continue;
				}
				case 6: {
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					Garvevik.Types.EncodingData value = Read(___type.EncodingData, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					if (value != null) ___type.EncodingData = value;
					continue;
				}
				case 7: {
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					Garvevik.Types.RtspData value = Read(___type.RTSP, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					if (value != null) ___type.RTSP = value;
					continue;
				}
				case 8: {
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					// The integer is mapped back through the same fixed numbers the writer uses: 0
					// to StartStream, 1 to StopStream and 2 to PauseStream.
					int enumValue = reader.ReadInt32();
					switch (enumValue) {
						case 0:
							___type.Action = StreamAction.StartStream;
							break;
						case 1:
							___type.Action = StreamAction.StopStream;
							break;
						case 2:
							___type.Action = StreamAction.PauseStream;
							break;
						default:
							// Any other number, for example 3, throws instead of being stored as
							// an unnamed enum value.
							reader.ThrowEnumException(typeof(StreamAction), enumValue); break; // throws
					}
					continue;
				}
				case 9: {
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					Garvevik.Types.RecordingData value = Read(___type.Recording, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					if (value != null) ___type.Recording = value;
					continue;
				}
				case 10: {
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					Garvevik.Types.RS232Data value = Read(___type.RS232, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					if (value != null) ___type.RS232 = value;
					continue;
				}
				default: {
					if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					// Unknown field numbers are skipped whole, including nested messages, so a
					// stream containing fields this type does not define still reads. Those fields
					// are dropped and are not written back out.
					reader.SkipField();
					continue;
				}
			} }
			// Handles an empty message. With no fields the loop never runs, yet a new object is
			// still created and noted, so the caller gets a non-null instance.
			if (___type == (Garvevik.Types.EncoderSettingsData)null) { ___type = new Garvevik.Types.EncoderSettingsData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
			return ___type;
		}
		/// <summary>
		/// Writes only NetworkShareCredentials, as nested field 1 and only when non-null, after the
		/// same exact-type check as the other message writers.
		/// </summary>
		private static void Write(Garvevik.Types.DeviceSettingsExtraData ___wrapped, global::ProtoBuf.ProtoWriter writer) {
			if (___wrapped.GetType() != typeof(Garvevik.Types.DeviceSettingsExtraData)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Garvevik.Types.DeviceSettingsExtraData), ___wrapped.GetType()); 
			global::ProtoBuf.SubItemToken token_0;
			if (___wrapped.NetworkShareCredentials != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___wrapped.NetworkShareCredentials, writer);
					Write(___wrapped.NetworkShareCredentials, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
		}
		/// <summary>
		/// Uses the same merge pattern as the EncoderSettingsData reader: the existing credentials
		/// object is passed down, and any field other than 1 is skipped.
		/// </summary>
		private static Garvevik.Types.DeviceSettingsExtraData Read(Garvevik.Types.DeviceSettingsExtraData ___type, global::ProtoBuf.ProtoReader reader) {
			int num;
			while ((num = reader.ReadFieldHeader()) > 0) { switch (num) {
				case 1: {
					if (___type == (Garvevik.Types.DeviceSettingsExtraData)null) { ___type = new Garvevik.Types.DeviceSettingsExtraData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					global::ProtoBuf.SubItemToken token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					Garvevik.Types.Credentials value = Read(___type.NetworkShareCredentials, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					if (value != null) ___type.NetworkShareCredentials = value;
					continue;
				}
				default: {
					if (___type == (Garvevik.Types.DeviceSettingsExtraData)null) { ___type = new Garvevik.Types.DeviceSettingsExtraData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					reader.SkipField();
					continue;
				}
			} }
			if (___type == (Garvevik.Types.DeviceSettingsExtraData)null) { ___type = new Garvevik.Types.DeviceSettingsExtraData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
			return ___type;
		}
		/// <summary>
		/// Writes a UserRole as field 1 with its fixed number, from Nobody as 0 through
		/// FactoryProgrammer as 4. Unlike enum fields inside messages, Nobody is written too, so
		/// the header and value are always present; Admin, for example, gives 0x08 0x03.
		/// </summary>
		private static void Write(Garvevik.Types.UserRole ___value, global::ProtoBuf.ProtoWriter writer) {
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
			switch (___value) {
				case UserRole.Nobody:
					global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
					break;
				case UserRole.User:
					global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
					break;
				case UserRole.Operator:
					global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
					break;
				case UserRole.Admin:
					global::ProtoBuf.ProtoWriter.WriteInt32(3, writer);
					break;
				case UserRole.FactoryProgrammer:
					global::ProtoBuf.ProtoWriter.WriteInt32(4, writer);
					break;
				default:
					global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, ___value); break; // throws
			}
		}
		/// <summary>
		/// Reads only the integer value, not a field header, so the reader must already be
		/// positioned past the header of field 1. The result depends only on the number read.
		/// </summary>
		private static Garvevik.Types.UserRole Read(Garvevik.Types.UserRole ___value, global::ProtoBuf.ProtoReader reader) {
			int enumValue = reader.ReadInt32();
			switch (enumValue) {
				case 0:
					return UserRole.Nobody;
				case 1:
					return UserRole.User;
				case 2:
					return UserRole.Operator;
				case 3:
					return UserRole.Admin;
				case 4:
					return UserRole.FactoryProgrammer;
				default:
					// The return is never reached for a value outside 0 to 4 because
					// ThrowEnumException throws. It is there so that every path of the method
					// returns a value, as C# requires.
					reader.ThrowEnumException(typeof(UserRole), enumValue); return default(UserRole); // throws
			}
		}
		/// <summary>
		/// Each AudioOutData field is written only when it differs from its default: Enable and
		/// Mute when true, Volume when non-zero. A Volume of 75 becomes 0x18 0x4B, while a negative
		/// Volume written through WriteInt32 takes ten bytes as a varint.
		/// </summary>
		private static void Write(Garvevik.Types.AudioOutData ___wrapped, global::ProtoBuf.ProtoWriter writer) {
			if (___wrapped.GetType() != typeof(Garvevik.Types.AudioOutData)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Garvevik.Types.AudioOutData), ___wrapped.GetType()); 
			if (___wrapped.Enable) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
				global::ProtoBuf.ProtoWriter.WriteBoolean(___wrapped.Enable, writer);
			}
			if (___wrapped.Mute) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
				global::ProtoBuf.ProtoWriter.WriteBoolean(___wrapped.Mute, writer);
			}
			if (___wrapped.Volume != (int)0) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
				global::ProtoBuf.ProtoWriter.WriteInt32(___wrapped.Volume, writer);
			}
		}
		/// <summary>
		/// Booleans and Volume are overwritten each time they occur. Fields absent from the stream
		/// keep the values already in ___type, so merging a message that omits Mute does not clear
		/// a Mute already set.
		/// </summary>
		private static Garvevik.Types.AudioOutData Read(Garvevik.Types.AudioOutData ___type, global::ProtoBuf.ProtoReader reader) {
			int num;
			while ((num = reader.ReadFieldHeader()) > 0) { switch (num) {
				case 1: {
					if (___type == (Garvevik.Types.AudioOutData)null) { ___type = new Garvevik.Types.AudioOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					___type.Enable = reader.ReadBoolean();
					continue;
				}
				case 2: {
					if (___type == (Garvevik.Types.AudioOutData)null) { ___type = new Garvevik.Types.AudioOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					___type.Mute = reader.ReadBoolean();
					continue;
				}
				case 3: {
					if (___type == (Garvevik.Types.AudioOutData)null) { ___type = new Garvevik.Types.AudioOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					___type.Volume = reader.ReadInt32();
					continue;
				}
				default: {
					if (___type == (Garvevik.Types.AudioOutData)null) { ___type = new Garvevik.Types.AudioOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					reader.SkipField();
					continue;
				}
			} }
			if (___type == (Garvevik.Types.AudioOutData)null) { ___type = new Garvevik.Types.AudioOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
			return ___type;
		}
		/// <summary>
		/// VideoOutData mixes both skip patterns: enums are omitted at their zero members FromEdid
		/// and KeepAspectRatio, and nested messages are omitted when null. Fields are still emitted
		/// in order 1 to 5.
		/// </summary>
		private static void Write(Garvevik.Types.VideoOutData ___wrapped, global::ProtoBuf.ProtoWriter writer) {
			if (___wrapped.GetType() != typeof(Garvevik.Types.VideoOutData)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Garvevik.Types.VideoOutData), ___wrapped.GetType()); 
			if (___wrapped.Enable) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
				global::ProtoBuf.ProtoWriter.WriteBoolean(___wrapped.Enable, writer);
			}
			// Inside this branch Custom is the only value written, as field 2 with the value 1.
			// FromEdid is conveyed by the field's absence.
			if (___wrapped.ModeOrigin != DisplayModeOrigin.FromEdid) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
				switch (___wrapped.ModeOrigin) {
					case DisplayModeOrigin.FromEdid:
						global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
						break;
					case DisplayModeOrigin.Custom:
						global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
						break;
					default:
						global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, ___wrapped.ModeOrigin); break; // throws
				}
			}
			global::ProtoBuf.SubItemToken token_0;
			if (___wrapped.VideoParameters != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___wrapped.VideoParameters, writer);
					Write(___wrapped.VideoParameters, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
			// Stretch writes 1 and KeepAspectRatioCropToFit writes 2 under field 4, while
			// KeepAspectRatio is left out as the default.
			if (___wrapped.Scaling != DisplayScaling.KeepAspectRatio) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, writer);
				switch (___wrapped.Scaling) {
					case DisplayScaling.KeepAspectRatio:
						global::ProtoBuf.ProtoWriter.WriteInt32(0, writer);
						break;
					case DisplayScaling.Stretch:
						global::ProtoBuf.ProtoWriter.WriteInt32(1, writer);
						break;
					case DisplayScaling.KeepAspectRatioCropToFit:
						global::ProtoBuf.ProtoWriter.WriteInt32(2, writer);
						break;
					default:
						global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, ___wrapped.Scaling); break; // throws
				}
			}
			if (___wrapped.Procamps != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___wrapped.Procamps, writer);
					Write(___wrapped.Procamps, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
		}
		/// <summary>
		/// Mirrors the writer. ModeOrigin accepts 0 and 1 and Scaling accepts 0 to 2, with anything
		/// else throwing. VideoParameters and Procamps merge into the existing children.
		/// </summary>
		private static Garvevik.Types.VideoOutData Read(Garvevik.Types.VideoOutData ___type, global::ProtoBuf.ProtoReader reader) {
			global::ProtoBuf.SubItemToken token_0;
			int num;
			while ((num = reader.ReadFieldHeader()) > 0) { switch (num) {
				case 1: {
					if (___type == (Garvevik.Types.VideoOutData)null) { ___type = new Garvevik.Types.VideoOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					___type.Enable = reader.ReadBoolean();
					continue;
				}
				case 2: {
					if (___type == (Garvevik.Types.VideoOutData)null) { ___type = new Garvevik.Types.VideoOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					int enumValue = reader.ReadInt32();
					switch (enumValue) {
						case 0:
							___type.ModeOrigin = DisplayModeOrigin.FromEdid;
							break;
						case 1:
							___type.ModeOrigin = DisplayModeOrigin.Custom;
							break;
						default:
							reader.ThrowEnumException(typeof(DisplayModeOrigin), enumValue); break; // throws
					}
					continue;
				}
				case 3: {
					if (___type == (Garvevik.Types.VideoOutData)null) { ___type = new Garvevik.Types.VideoOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					Garvevik.Types.VideoParameters value = Read(___type.VideoParameters, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					if (value != null) ___type.VideoParameters = value;
					continue;
				}
				case 4: {
					if (___type == (Garvevik.Types.VideoOutData)null) { ___type = new Garvevik.Types.VideoOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					int enumValue = reader.ReadInt32();
					switch (enumValue) {
						case 0:
							___type.Scaling = DisplayScaling.KeepAspectRatio;
							break;
						case 1:
							___type.Scaling = DisplayScaling.Stretch;
							break;
						case 2:
							___type.Scaling = DisplayScaling.KeepAspectRatioCropToFit;
							break;
						default:
							reader.ThrowEnumException(typeof(DisplayScaling), enumValue); break; // throws
					}
					continue;
				}
				case 5: {
					if (___type == (Garvevik.Types.VideoOutData)null) { ___type = new Garvevik.Types.VideoOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					Garvevik.Types.ProcampsData value = Read(___type.Procamps, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					if (value != null) ___type.Procamps = value;
					continue;
				}
				default: {
					if (___type == (Garvevik.Types.VideoOutData)null) { ___type = new Garvevik.Types.VideoOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					reader.SkipField();
					continue;
				}
			} }
			// As in the other readers, an empty sub-item still yields a new, noted VideoOutData.
			if (___type == (Garvevik.Types.VideoOutData)null) { ___type = new Garvevik.Types.VideoOutData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
			return ___type;
		}
		/// <summary>
		/// Writes a KeyValuePair as a two-field message, with the string key in field 1 and the
		/// NetworkConfigData value as nested field 2. A null key or a null value is left out.
		/// </summary>
		private static void Write(System.Collections.Generic.KeyValuePair<string, Garvevik.Types.NetworkConfigData> ___value, global::ProtoBuf.ProtoWriter writer) {
			if (___value.Key != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
				global::ProtoBuf.ProtoWriter.WriteString(___value.Key, writer);
			}
			global::ProtoBuf.SubItemToken token_0;
			if (___value.Value != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
				token_0 = global::ProtoBuf.ProtoWriter.StartSubItem(___value.Value, writer);
					Write(___value.Value, writer);
				global::ProtoBuf.ProtoWriter.EndSubItem(token_0, writer);
			}
		}
		/// <summary>
		/// KeyValuePair is a read-only struct, so the key and value are gathered in locals and a
		/// new pair is built at the end. The incoming pair supplies the starting values, which
		/// remain when a field is missing.
		/// </summary>
		private static System.Collections.Generic.KeyValuePair<string, Garvevik.Types.NetworkConfigData> Read(System.Collections.Generic.KeyValuePair<string, Garvevik.Types.NetworkConfigData> ___value, global::ProtoBuf.ProtoReader reader) {
			// No object is created or noted here. Since the locals start from the passed pair, a
			// default pair read from an empty entry comes back with a null key and a null value.
			string k_0 = ___value.Key; Garvevik.Types.NetworkConfigData v_0 = ___value.Value;
			int num;
			while ((num = reader.ReadFieldHeader()) > 0) { switch (num) {
				case 1: {
					string key = reader.ReadString();
					if (key != null) k_0 = key;
					continue;
				}
				case 2: {
					global::ProtoBuf.SubItemToken token_0 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
					// The value is read by merging into v_0, so a NetworkConfigData carried in by
					// the incoming pair is updated rather than replaced.
					Garvevik.Types.NetworkConfigData value = Read(v_0, reader);
					global::ProtoBuf.ProtoReader.EndSubItem(token_0, reader);
					if (value != null) v_0 = value;
					continue;
				}
				default: {
					reader.SkipField();
					continue;
				}
			} }
			___value = new System.Collections.Generic.KeyValuePair<string, Garvevik.Types.NetworkConfigData> (k_0, v_0);
			return ___value;
		}
		/// <summary>
		/// Enable is written only when true and ServerAddress only when non-null, so a disabled
		/// object with no address writes nothing.
		/// </summary>
		private static void Write(Garvevik.Types.NetworkTimeProtocolData ___wrapped, global::ProtoBuf.ProtoWriter writer) {
			if (___wrapped.GetType() != typeof(Garvevik.Types.NetworkTimeProtocolData)) global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Garvevik.Types.NetworkTimeProtocolData), ___wrapped.GetType()); 
			if (___wrapped.Enable) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
				global::ProtoBuf.ProtoWriter.WriteBoolean(___wrapped.Enable, writer);
			}
			if (___wrapped.ServerAddress != null) {
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
				global::ProtoBuf.ProtoWriter.WriteString(___wrapped.ServerAddress, writer);
			}
		}
		/// <summary>
		/// Follows the same lazy-create and merge rules as the other readers. A later field 2
		/// replaces the server address, and field 1 sets Enable directly.
		/// </summary>
		private static Garvevik.Types.NetworkTimeProtocolData Read(Garvevik.Types.NetworkTimeProtocolData ___type, global::ProtoBuf.ProtoReader reader) {
			int num;
			while ((num = reader.ReadFieldHeader()) > 0) { switch (num) {
				case 1: {
					if (___type == (Garvevik.Types.NetworkTimeProtocolData)null) { ___type = new Garvevik.Types.NetworkTimeProtocolData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					___type.Enable = reader.ReadBoolean();
					continue;
				}
				case 2: {
					if (___type == (Garvevik.Types.NetworkTimeProtocolData)null) { ___type = new Garvevik.Types.NetworkTimeProtocolData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					string value = reader.ReadString();
					if (value != null) ___type.ServerAddress = value;
					continue;
				}
				default: {
					if (___type == (Garvevik.Types.NetworkTimeProtocolData)null) { ___type = new Garvevik.Types.NetworkTimeProtocolData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
					reader.SkipField();
					continue;
				}
			} }
			// An empty message still returns a new, noted NetworkTimeProtocolData rather than
			// null.
			if (___type == (Garvevik.Types.NetworkTimeProtocolData)null) { ___type = new Garvevik.Types.NetworkTimeProtocolData(); global::ProtoBuf.ProtoReader.NoteObject(___type, reader); }
			return ___type;
		}

	}
