/*
 * Converts device configuration values to and from the protobuf wire format through protobuf-net's
 * ProtoWriter and ProtoReader, with one static Write or Read overload per type, picked by the
 * parameter type. Enum overloads map each member to a fixed integer code and throw for any value
 * or code outside that table. Class overloads write only fields whose values differ from their
 * defaults. Their readers loop over field headers, either merging into an instance passed in or
 * creating one lazily. Nested Bounds and Size values go through their own overloads as
 * length-delimited sub-items bracketed by StartSubItem and EndSubItem.
 */
using System;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GarvevikDeviceTypesSerializer : global::ProtoBuf.Meta.TypeModel {
	/// <summary>
	/// Reads one varint and maps codes 0, 1 and 2 to Undefined, b1 and b2. The result starts at
	/// default and is set only by a matching case, so the incoming value plays no part in what is
	/// returned.
	/// </summary>
	private static global::Garvevik.Types.RS232StopBitCount Read(global::Garvevik.Types.RS232StopBitCount value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.RS232StopBitCount result = default;
		// No field header is read here, so the reader must already be positioned on the varint
		// value itself.
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.RS232StopBitCount.Undefined; break;
			case 1: result = global::Garvevik.Types.RS232StopBitCount.b1; break;
			case 2: result = global::Garvevik.Types.RS232StopBitCount.b2; break;

			// An unknown code such as 3 throws here, so the break and the return are never reached
			// with an unmapped value.
			default: source.ThrowEnumException(typeof(global::Garvevik.Types.RS232StopBitCount), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// Unlike the field writers in the class overloads, this writes its header even for code 0, so
	/// None still produces output.
	/// </summary>
	private static void Write(global::Garvevik.Types.RS232FlowControl value, global::ProtoBuf.ProtoWriter dest) {
		// The key is (field << 3) | wire type, so field 1 as Variant becomes the single byte 8.
		// Hardware is written as the two bytes 08 01.
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.RS232FlowControl.None: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.RS232FlowControl.Hardware: ProtoWriter.WriteInt32((int)1, dest);break;
			
			 // Any value outside the two members, such as an integer cast to the enum, throws
			 // here. The field header has already gone to dest by that point.
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Mirrors the Write above: 0 maps to None and 1 to Hardware. Any other code throws through
	/// ThrowEnumException, and no header is read first.
	/// </summary>
	private static global::Garvevik.Types.RS232FlowControl Read(global::Garvevik.Types.RS232FlowControl value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.RS232FlowControl result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.RS232FlowControl.None; break;
			case 1: result = global::Garvevik.Types.RS232FlowControl.Hardware; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.RS232FlowControl), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// Port1, Port2 and Control map to codes 0, 1 and 2 in that order. Control is written as the
	/// bytes 08 02.
	/// </summary>
	private static void Write(global::Garvevik.Types.RS232Mode value, global::ProtoBuf.ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.RS232Mode.Port1: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.RS232Mode.Port2: ProtoWriter.WriteInt32((int)1, dest);break;
			case global::Garvevik.Types.RS232Mode.Control: ProtoWriter.WriteInt32((int)2, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Decodes with the same table as the Write above, so reordering either switch alone would turn
	/// Port2 into Control across a round trip.
	/// </summary>
	private static global::Garvevik.Types.RS232Mode Read(global::Garvevik.Types.RS232Mode value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.RS232Mode result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.RS232Mode.Port1; break;
			case 1: result = global::Garvevik.Types.RS232Mode.Port2; break;
			case 2: result = global::Garvevik.Types.RS232Mode.Control; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.RS232Mode), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// Four members map to codes 0 to 3. Transparent is written as 08 03, and any other value
	/// throws after the header is written.
	/// </summary>
	private static void Write(global::Garvevik.Types.RS232TcpMode value, global::ProtoBuf.ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.RS232TcpMode.NotSpecified: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.RS232TcpMode.ClientOnly: ProtoWriter.WriteInt32((int)1, dest);break;
			case global::Garvevik.Types.RS232TcpMode.ServerOnly: ProtoWriter.WriteInt32((int)2, dest);break;
			case global::Garvevik.Types.RS232TcpMode.Transparent: ProtoWriter.WriteInt32((int)3, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Code 3 gives Transparent and code 4 or higher throws. Negative codes also fall to the
	/// default case.
	/// </summary>
	private static global::Garvevik.Types.RS232TcpMode Read(global::Garvevik.Types.RS232TcpMode value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.RS232TcpMode result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.RS232TcpMode.NotSpecified; break;
			case 1: result = global::Garvevik.Types.RS232TcpMode.ClientOnly; break;
			case 2: result = global::Garvevik.Types.RS232TcpMode.ServerOnly; break;
			case 3: result = global::Garvevik.Types.RS232TcpMode.Transparent; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.RS232TcpMode), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// The wire numbers equal the member names: DecodeStream1 is 1 and DecodeStream9 is 9, and 0
	/// is no stream. The matching Read uses the same table, so both must change together.
	/// </summary>
	private static void Write(global::Garvevik.Types.DecodeStreamId value, global::ProtoBuf.ProtoWriter dest) {
		// Every code from 0 to 9 is below 128, so each value takes one varint byte after the
		// header byte 8.
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_NONE: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.DecodeStreamId.DecodeStream1: ProtoWriter.WriteInt32((int)1, dest);break;
			case global::Garvevik.Types.DecodeStreamId.DecodeStream2: ProtoWriter.WriteInt32((int)2, dest);break;
			case global::Garvevik.Types.DecodeStreamId.DecodeStream3: ProtoWriter.WriteInt32((int)3, dest);break;
			case global::Garvevik.Types.DecodeStreamId.DecodeStream4: ProtoWriter.WriteInt32((int)4, dest);break;
			case global::Garvevik.Types.DecodeStreamId.DecodeStream5: ProtoWriter.WriteInt32((int)5, dest);break;
			case global::Garvevik.Types.DecodeStreamId.DecodeStream6: ProtoWriter.WriteInt32((int)6, dest);break;
			case global::Garvevik.Types.DecodeStreamId.DecodeStream7: ProtoWriter.WriteInt32((int)7, dest);break;
			case global::Garvevik.Types.DecodeStreamId.DecodeStream8: ProtoWriter.WriteInt32((int)8, dest);break;
			case global::Garvevik.Types.DecodeStreamId.DecodeStream9: ProtoWriter.WriteInt32((int)9, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Code 10 or any negative code reaches the default case and throws, so only the ten table
	/// entries can come back.
	/// </summary>
	private static global::Garvevik.Types.DecodeStreamId Read(global::Garvevik.Types.DecodeStreamId value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.DecodeStreamId result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_NONE; break;
			case 1: result = global::Garvevik.Types.DecodeStreamId.DecodeStream1; break;
			case 2: result = global::Garvevik.Types.DecodeStreamId.DecodeStream2; break;
			case 3: result = global::Garvevik.Types.DecodeStreamId.DecodeStream3; break;
			case 4: result = global::Garvevik.Types.DecodeStreamId.DecodeStream4; break;
			case 5: result = global::Garvevik.Types.DecodeStreamId.DecodeStream5; break;
			case 6: result = global::Garvevik.Types.DecodeStreamId.DecodeStream6; break;
			case 7: result = global::Garvevik.Types.DecodeStreamId.DecodeStream7; break;
			case 8: result = global::Garvevik.Types.DecodeStreamId.DecodeStream8; break;
			case 9: result = global::Garvevik.Types.DecodeStreamId.DecodeStream9; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.DecodeStreamId), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// Writes up to eleven fields, numbered 1 to 11 in ascending order, and skips each field whose
	/// value is false, zero, null or the enum default. An instance with every field at its default
	/// produces no bytes at all.
	/// </summary>
	private static void Write(global::Garvevik.Types.DecodeStreamData value, global::ProtoBuf.ProtoWriter dest) {
		// Only the exact class is accepted, and an instance of a derived type throws. GetType on a
		// null reference would throw NullReferenceException, so callers must pass a non-null
		// instance, as the sub-item writers in this class do.
		if (value.GetType() != typeof(global::Garvevik.Types.DecodeStreamData)) {
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.DecodeStreamData), value.GetType());
		}
		// False is never written. When a reader merges into an existing instance whose flag is
		// already true, that flag therefore stays true.
		bool writeTemp820 = value.EnableViewport;
		if (writeTemp820) {
			ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteBoolean(writeTemp820, dest);
		}
		
		global::Garvevik.Types.Bounds writeTemp822 = value.Viewport;
		// The cast to Object forces a reference comparison, so any overloaded equality operator on
		// Bounds plays no part in the null check.
		if ((Object)writeTemp822 != null) {
			// WireType.String means length-delimited. The key is (2 << 3) | 2 = 18, followed by a
			// length prefix and then the Bounds bytes.
			ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
			// The token from StartSubItem has to reach EndSubItem with the nested Write in
			// between, so the length prefix covers exactly the Bounds fields and nothing after
			// them.
			var t823 = ProtoWriter.StartSubItem(writeTemp822, dest);
			 // Resolves to the Bounds overload further down, which itself writes only the nonzero
			 // edges.
			 Write(writeTemp822, dest);
			ProtoWriter.EndSubItem(t823, dest);
		}
		
		global::Garvevik.Types.StreamingProtocol writeTemp824 = value.StreamingProtocol;
		// A value equal to default(StreamingProtocol) is omitted entirely, so the reader leaves
		// that property as it was.
		if (writeTemp824 != default(global::Garvevik.Types.StreamingProtocol)) {
			// Field 3 as Variant gives the key byte 24. Tcp then adds code 1, giving the bytes 18
			// 01 in hex.
			ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
			// Uses the same table as the standalone StreamingProtocol Write, but without a second
			// header, because field 3's header was just written.
			switch (writeTemp824) {
					case global::Garvevik.Types.StreamingProtocol.Udp: ProtoWriter.WriteInt32((int)0, dest);break;
					case global::Garvevik.Types.StreamingProtocol.Tcp: ProtoWriter.WriteInt32((int)1, dest);break;
					
					 default: ProtoWriter.ThrowEnumException(dest, writeTemp824);
						break;
				}
		}
		
		string writeTemp826 = value.StreamAddress;
		// A null address is omitted. An empty string is not null, so it is still written as a
		// zero-length field.
		if (writeTemp826 != null) {
			// The string is written length-prefixed under key (4 << 3) | 2 = 34.
			ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, dest);
			ProtoWriter.WriteString(writeTemp826, dest);
		}
		
		bool writeTemp828 = value.UseDisplayWindow;
		// Same rule as EnableViewport: only true is written, under key 40.
		if (writeTemp828) {
			ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteBoolean(writeTemp828, dest);
		}
		
		global::Garvevik.Types.Bounds writeTemp830 = value.DisplayWindow;
		// Written exactly like Viewport but under field 6, whose key is (6 << 3) | 2 = 50.
		if ((Object)writeTemp830 != null) {
			ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, dest);
			var t831 = ProtoWriter.StartSubItem(writeTemp830, dest);
			 Write(writeTemp830, dest);
			ProtoWriter.EndSubItem(t831, dest);
		}
		
		bool writeTemp832 = value.AudioOn;
		// AudioOn is written only when true, under field 7 with key 56.
		if (writeTemp832) {
			ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteBoolean(writeTemp832, dest);
		}
		
		int writeTemp834 = value.Latency;
		// Zero is omitted. A positive value such as 250 takes two varint bytes, FA 01. Under the
		// protobuf int32 rule, a negative value takes ten bytes.
		if (writeTemp834 != 0) {
			ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp834, dest);
		}
		
		int writeTemp836 = value.MaxLateness;
		// Field 9 has key 72, and the same skip-zero rule applies.
		if (writeTemp836 != 0) {
			ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp836, dest);
		}
		
		int writeTemp838 = value.RenderDelay;
		// Field 10 has key 80, and a zero RenderDelay is not written.
		if (writeTemp838 != 0) {
			ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp838, dest);
		}
		
		int writeTemp840 = value.ZOrder;
		// Field 11 has key 88. A ZOrder of 0 cannot be told apart on the wire from an absent
		// field.
		if (writeTemp840 != 0) {
			ProtoWriter.WriteFieldHeader(11, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp840, dest);
		}
	}
	/// <summary>
	/// Fills the instance passed in, or lazily creates one on the first field seen. Each field that
	/// is present overwrites the matching property, and absent fields keep their current values.
	/// </summary>
	private static global::Garvevik.Types.DecodeStreamData Read(global::Garvevik.Types.DecodeStreamData value, global::ProtoBuf.ProtoReader source) {
		int num;
		#pragma warning disable IDE0060
		// ReadFieldHeader returns zero at the end of the current message or sub-item, which ends
		// the loop. Each case then reads the value that follows its header.
		while ((num = source.ReadFieldHeader()) > 0) {
			switch (num) {
				case 1: {
					// This lazy creation is repeated in every case, so whichever field arrives
					// first creates the object. NoteObject registers it with the reader before any
					// property is set.
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					bool newValue_ = source.ReadBoolean();
					// If field 1 appears more than once, each read overwrites the last, so the
					// final occurrence wins.
					value.EnableViewport = newValue_;
					break;
				}
				case 2: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					// The existing Viewport, which may be null, is handed to the Bounds Read, so
					// incoming edges merge into it rather than replacing the whole object.
					var subTemp843 = value.Viewport;
					// The sub-item bounds the nested Read to the length-prefixed bytes, so its
					// header loop stops at the end of the Bounds and not at the end of the outer
					// message.
					var token_ = ProtoReader.StartSubItem(source);
					var newSubValue_ = Read(subTemp843, source);
					ProtoReader.EndSubItem(token_, source);
					// The Bounds Read creates an instance when it receives none and never returns
					// null, so this assignment takes place for every field 2 read.
					if ((global::System.Object) newSubValue_ != null) value.Viewport = newSubValue_;
					break;
				}
				case 3: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					global::Garvevik.Types.StreamingProtocol newValue_ = default;
					int rawValue = source.ReadInt32();
					// Code 0 becomes Udp and 1 becomes Tcp. Code 2 throws, and the property is
					// left untouched because the assignment comes after the switch.
					switch (rawValue) {
						case 0: newValue_ = global::Garvevik.Types.StreamingProtocol.Udp; break;
						case 1: newValue_ = global::Garvevik.Types.StreamingProtocol.Tcp; break;
			
						default: source.ThrowEnumException(typeof(global::Garvevik.Types.StreamingProtocol), rawValue);
							break;
					}
					value.StreamingProtocol = newValue_;
					break;
				}
				case 4: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					string newValue_ = source.ReadString();
					// A string is only assigned when ReadString yields non-null, so StreamAddress
					// is never set to null by this reader.
					if (newValue_ != null) value.StreamAddress = newValue_;
					break;
				}
				case 5: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					bool newValue_ = source.ReadBoolean();
					// Read the same way as field 1, and the last occurrence on the wire wins.
					value.UseDisplayWindow = newValue_;
					break;
				}
				case 6: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					var subTemp844 = value.DisplayWindow;
					var token_ = ProtoReader.StartSubItem(source);
					// DisplayWindow merges exactly as Viewport does, through the same Bounds Read.
					var newSubValue_ = Read(subTemp844, source);
					ProtoReader.EndSubItem(token_, source);
					if ((global::System.Object) newSubValue_ != null) value.DisplayWindow = newSubValue_;
					break;
				}
				case 7: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					bool newValue_ = source.ReadBoolean();
					// A true value on the wire sets AudioOn. Since the writer never emits false,
					// reading never clears it.
					value.AudioOn = newValue_;
					break;
				}
				case 8: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					// The varint is read as an int32, so the ten-byte form written for a negative
					// Latency comes back negative.
					int newValue_ = source.ReadInt32();
					value.Latency = newValue_;
					break;
				}
				case 9: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					// Field 9 is read with the same int32 rule as Latency.
					value.MaxLateness = newValue_;
					break;
				}
				case 10: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					// Field 10 overwrites RenderDelay whenever it appears.
					value.RenderDelay = newValue_;
					break;
				}
				case 11: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					// Field 11 overwrites ZOrder. Its absence leaves whatever value the instance
					// already had.
					value.ZOrder = newValue_;
					break;
				}
				// Any field number not in 1 to 11 is skipped by SkipField using the wire type from
				// its header, so a message that carries extra fields still reads. The instance is
				// still created first.
				default: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.DecodeStreamData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					
					source.SkipField();
					break;
				}
			}
		}
		#pragma warning restore IDE0060
		// A message with no fields, such as one written from an all-default DecodeStreamData,
		// still yields a fresh instance here, so the method never returns null.
		if (value == null) {
			var __newItem = new global::Garvevik.Types.DecodeStreamData();
			 ProtoReader.NoteObject(__newItem, source);
			 value = __newItem;
		}
		return value;
	}
	/// <summary>
	/// Width goes to field 1 and Height to field 2, each only when nonzero. A size of 1920 by 1080
	/// is written as the bytes 08 80 0F 10 B8 08.
	/// </summary>
	private static void Write(global::Garvevik.Types.Size value, global::ProtoBuf.ProtoWriter dest) {
		// As in the other class writers, a derived instance throws, and value must not be null
		// because GetType is called on it.
		if (value.GetType() != typeof(global::Garvevik.Types.Size)) {
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.Size), value.GetType());
		}
		int writeTemp845 = value.Width;
		if (writeTemp845 != 0) {
			ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp845, dest);
		}
		
		int writeTemp847 = value.Height;
		if (writeTemp847 != 0) {
			ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp847, dest);
		}
	}
	/// <summary>
	/// Follows the same lazy-create, merge and skip-unknown pattern as the DecodeStreamData Read,
	/// for fields 1 and 2.
	/// </summary>
	private static global::Garvevik.Types.Size Read(global::Garvevik.Types.Size value, global::ProtoBuf.ProtoReader source) {
		int num;
		#pragma warning disable IDE0060
		while ((num = source.ReadFieldHeader()) > 0) {
			switch (num) {
				case 1: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.Size();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					// No range check is made, so a negative or zero width read from the wire is
					// stored as it is.
					value.Width = newValue_;
					break;
				}
				case 2: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.Size();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.Height = newValue_;
					break;
				}
				default: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.Size();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					
					// Unknown fields inside a Size sub-item are skipped without leaving the
					// sub-item, because the caller's StartSubItem bounds this loop.
					source.SkipField();
					break;
				}
			}
		}
		#pragma warning restore IDE0060
		// An empty Size sub-item, which is what a zero-by-zero Size writes, still returns a new
		// instance, so VideoMode.FrameSize is set to that instance when read.
		if (value == null) {
			var __newItem = new global::Garvevik.Types.Size();
			 ProtoReader.NoteObject(__newItem, source);
			 value = __newItem;
		}
		return value;
	}
	/// <summary>
	/// Writes three enum fields, numbered 1 to 3, each skipped when it equals its enum default and
	/// otherwise written as a table code.
	/// </summary>
	private static void Write(global::Garvevik.Types.CaptureAudioData value, global::ProtoBuf.ProtoWriter dest) {
		if (value.GetType() != typeof(global::Garvevik.Types.CaptureAudioData)) {
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.CaptureAudioData), value.GetType());
		}
		global::Garvevik.Types.AudioBitrate writeTemp849 = value.Bitrate;
		if (writeTemp849 != default(global::Garvevik.Types.AudioBitrate)) {
			ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			// This is the same four-entry table as the standalone AudioBitrate Write.
			// AudioBitrate192k, for example, is written as key 8 then code 2.
			switch (writeTemp849) {
					case global::Garvevik.Types.AudioBitrate.AudioBitrate64k: ProtoWriter.WriteInt32((int)0, dest);break;
					case global::Garvevik.Types.AudioBitrate.AudioBitrate128k: ProtoWriter.WriteInt32((int)1, dest);break;
					case global::Garvevik.Types.AudioBitrate.AudioBitrate192k: ProtoWriter.WriteInt32((int)2, dest);break;
					case global::Garvevik.Types.AudioBitrate.AudioBitrate256k: ProtoWriter.WriteInt32((int)3, dest);break;
					
					 default: ProtoWriter.ThrowEnumException(dest, writeTemp849);
						break;
				}
		}
		
		global::Garvevik.Types.AudioSamplingRate writeTemp851 = value.SamplingRate;
		if (writeTemp851 != default(global::Garvevik.Types.AudioSamplingRate)) {
			ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
			// Field 2 carries the sampling rate with codes 0 to 2. Any other member throws after
			// the header byte 16 has been written.
			switch (writeTemp851) {
					case global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate32k: ProtoWriter.WriteInt32((int)0, dest);break;
					case global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate44k: ProtoWriter.WriteInt32((int)1, dest);break;
					case global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate48k: ProtoWriter.WriteInt32((int)2, dest);break;
					
					 default: ProtoWriter.ThrowEnumException(dest, writeTemp851);
						break;
				}
		}
		
		global::Garvevik.Types.AudioInPort writeTemp853 = value.Port;
		if (writeTemp853 != default(global::Garvevik.Types.AudioInPort)) {
			ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
			// Field 3, key 24, carries the input port with codes 0 to 2.
			switch (writeTemp853) {
					case global::Garvevik.Types.AudioInPort.AudioEmbedded: ProtoWriter.WriteInt32((int)0, dest);break;
					case global::Garvevik.Types.AudioInPort.AudioAnalog: ProtoWriter.WriteInt32((int)1, dest);break;
					case global::Garvevik.Types.AudioInPort.AudioAes: ProtoWriter.WriteInt32((int)2, dest);break;
					
					 default: ProtoWriter.ThrowEnumException(dest, writeTemp853);
						break;
				}
		}
	}
	/// <summary>
	/// Each case decodes its own enum table inline, and a code outside a table throws before the
	/// property is assigned.
	/// </summary>
	private static global::Garvevik.Types.CaptureAudioData Read(global::Garvevik.Types.CaptureAudioData value, global::ProtoBuf.ProtoReader source) {
		int num;
		#pragma warning disable IDE0060
		while ((num = source.ReadFieldHeader()) > 0) {
			switch (num) {
				case 1: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.CaptureAudioData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					global::Garvevik.Types.AudioBitrate newValue_ = default;
					int rawValue = source.ReadInt32();
					// Code 3 gives AudioBitrate256k. Code 4 or any negative code throws.
					switch (rawValue) {
						case 0: newValue_ = global::Garvevik.Types.AudioBitrate.AudioBitrate64k; break;
						case 1: newValue_ = global::Garvevik.Types.AudioBitrate.AudioBitrate128k; break;
						case 2: newValue_ = global::Garvevik.Types.AudioBitrate.AudioBitrate192k; break;
						case 3: newValue_ = global::Garvevik.Types.AudioBitrate.AudioBitrate256k; break;
			
						default: source.ThrowEnumException(typeof(global::Garvevik.Types.AudioBitrate), rawValue);
							break;
					}
					value.Bitrate = newValue_;
					break;
				}
				case 2: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.CaptureAudioData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					global::Garvevik.Types.AudioSamplingRate newValue_ = default;
					int rawValue = source.ReadInt32();
					// Code 2 gives AudioSamplingRate48k, and code 3 throws.
					switch (rawValue) {
						case 0: newValue_ = global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate32k; break;
						case 1: newValue_ = global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate44k; break;
						case 2: newValue_ = global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate48k; break;
			
						default: source.ThrowEnumException(typeof(global::Garvevik.Types.AudioSamplingRate), rawValue);
							break;
					}
					value.SamplingRate = newValue_;
					break;
				}
				case 3: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.CaptureAudioData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					global::Garvevik.Types.AudioInPort newValue_ = default;
					int rawValue = source.ReadInt32();
					// The same codes as the standalone AudioInPort Read.
					switch (rawValue) {
						case 0: newValue_ = global::Garvevik.Types.AudioInPort.AudioEmbedded; break;
						case 1: newValue_ = global::Garvevik.Types.AudioInPort.AudioAnalog; break;
						case 2: newValue_ = global::Garvevik.Types.AudioInPort.AudioAes; break;
			
						default: source.ThrowEnumException(typeof(global::Garvevik.Types.AudioInPort), rawValue);
							break;
					}
					value.Port = newValue_;
					break;
				}
				default: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.CaptureAudioData();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					
					// Unknown field numbers are skipped, so only fields 1 to 3 affect the
					// instance.
					source.SkipField();
					break;
				}
			}
		}
		#pragma warning restore IDE0060
		// An absent or empty sub-item still produces an instance whose three properties hold their
		// enum defaults.
		if (value == null) {
			var __newItem = new global::Garvevik.Types.CaptureAudioData();
			 ProtoReader.NoteObject(__newItem, source);
			 value = __newItem;
		}
		return value;
	}
	/// <summary>
	/// Wire numbers 0 to 7 map to Off and dividers 1 to 7. Here the wire number equals the number
	/// in the member name.
	/// </summary>
	private static void Write(global::Garvevik.Types.CaptureFpsDivider value, global::ProtoBuf.ProtoWriter dest) {
		// Like the other enum writers, this always emits the header, even for CaptureFpsDividerOff
		// with code 0.
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDividerOff: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider1: ProtoWriter.WriteInt32((int)1, dest);break;
			case global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider2: ProtoWriter.WriteInt32((int)2, dest);break;
			case global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider3: ProtoWriter.WriteInt32((int)3, dest);break;
			case global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider4: ProtoWriter.WriteInt32((int)4, dest);break;
			case global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider5: ProtoWriter.WriteInt32((int)5, dest);break;
			case global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider6: ProtoWriter.WriteInt32((int)6, dest);break;
			case global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider7: ProtoWriter.WriteInt32((int)7, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Codes 0 to 7 map one to one. Code 8 throws through the default case.
	/// </summary>
	private static global::Garvevik.Types.CaptureFpsDivider Read(global::Garvevik.Types.CaptureFpsDivider value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.CaptureFpsDivider result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDividerOff; break;
			case 1: result = global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider1; break;
			case 2: result = global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider2; break;
			case 3: result = global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider3; break;
			case 4: result = global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider4; break;
			case 5: result = global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider5; break;
			case 6: result = global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider6; break;
			case 7: result = global::Garvevik.Types.CaptureFpsDivider.CaptureFpsDivider7; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.CaptureFpsDivider), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// Two members map to codes 0 and 1, and any other value throws after the header is written.
	/// </summary>
	private static void Write(global::Garvevik.Types.HdmiSignalPath value, global::ProtoBuf.ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.HdmiSignalPath.Hdmi_Out1_Or_Out2: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.HdmiSignalPath.Hdmi_In2_To_Out2: ProtoWriter.WriteInt32((int)1, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Code 1 yields Hdmi_In2_To_Out2, and any code other than 0 or 1 throws.
	/// </summary>
	private static global::Garvevik.Types.HdmiSignalPath Read(global::Garvevik.Types.HdmiSignalPath value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.HdmiSignalPath result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.HdmiSignalPath.Hdmi_Out1_Or_Out2; break;
			case 1: result = global::Garvevik.Types.HdmiSignalPath.Hdmi_In2_To_Out2; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.HdmiSignalPath), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// FrameSizeNative is written as 08 00 and FrameSizeSelect as 08 01.
	/// </summary>
	private static void Write(global::Garvevik.Types.FrameSizeOrigin value, global::ProtoBuf.ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.FrameSizeOrigin.FrameSizeNative: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.FrameSizeOrigin.FrameSizeSelect: ProtoWriter.WriteInt32((int)1, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Reverses the two-entry table above, and any other code throws.
	/// </summary>
	private static global::Garvevik.Types.FrameSizeOrigin Read(global::Garvevik.Types.FrameSizeOrigin value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.FrameSizeOrigin result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.FrameSizeOrigin.FrameSizeNative; break;
			case 1: result = global::Garvevik.Types.FrameSizeOrigin.FrameSizeSelect; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.FrameSizeOrigin), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// AudioVideoGood maps to 0 and AudioVideoBest to 1, and the header is always written first.
	/// </summary>
	private static void Write(global::Garvevik.Types.EncodingPreset value, global::ProtoBuf.ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.EncodingPreset.AudioVideoGood: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.EncodingPreset.AudioVideoBest: ProtoWriter.WriteInt32((int)1, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Code 1 gives AudioVideoBest, and any code outside 0 and 1 throws.
	/// </summary>
	private static global::Garvevik.Types.EncodingPreset Read(global::Garvevik.Types.EncodingPreset value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.EncodingPreset result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.EncodingPreset.AudioVideoGood; break;
			case 1: result = global::Garvevik.Types.EncodingPreset.AudioVideoBest; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.EncodingPreset), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// Two intervals are written as fields 1 and 2, each omitted when zero.
	/// </summary>
	private static void Write(global::Garvevik.Types.GroupOfPictures value, global::ProtoBuf.ProtoWriter dest) {
		if (value.GetType() != typeof(global::Garvevik.Types.GroupOfPictures)) {
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.GroupOfPictures), value.GetType());
		}
		int writeTemp901 = value.IFrameInterval;
		if (writeTemp901 != 0) {
			ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp901, dest);
		}
		
		int writeTemp902 = value.PFrameInterval;
		if (writeTemp902 != 0) {
			ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp902, dest);
		}
	}
	/// <summary>
	/// Same lazy-create and merge loop as the other class readers, for fields 1 and 2.
	/// </summary>
	private static global::Garvevik.Types.GroupOfPictures Read(global::Garvevik.Types.GroupOfPictures value, global::ProtoBuf.ProtoReader source) {
		int num;
		#pragma warning disable IDE0060
		while ((num = source.ReadFieldHeader()) > 0) {
			switch (num) {
				case 1: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.GroupOfPictures();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.IFrameInterval = newValue_;
					break;
				}
				case 2: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.GroupOfPictures();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.PFrameInterval = newValue_;
					break;
				}
				default: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.GroupOfPictures();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					
					source.SkipField();
					break;
				}
			}
		}
		#pragma warning restore IDE0060
		// With both intervals zero the writer emits nothing, and this fallback returns a new
		// instance with both intervals at their defaults.
		if (value == null) {
			var __newItem = new global::Garvevik.Types.GroupOfPictures();
			 ProtoReader.NoteObject(__newItem, source);
			 value = __newItem;
		}
		return value;
	}
	/// <summary>
	/// Writes two flags as fields 1 and 2, each only when true, then six quantizer bounds as fields
	/// 3 to 8 in min/max pairs for I, P and B, each only when nonzero.
	/// </summary>
	private static void Write(global::Garvevik.Types.RateControl value, global::ProtoBuf.ProtoWriter dest) {
		if (value.GetType() != typeof(global::Garvevik.Types.RateControl)) {
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.RateControl), value.GetType());
		}
		bool writeTemp903 = value.AllowFrameSkipping;
		if (writeTemp903) {
			ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteBoolean(writeTemp903, dest);
		}
		
		bool writeTemp904 = value.AllowFillingBits;
		if (writeTemp904) {
			ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteBoolean(writeTemp904, dest);
		}
		
		// No check that a minimum stays at or below its maximum, so QPMinI 40 and QPMaxI 20 are
		// written as given.
		int writeTemp905 = value.QPMinI;
		if (writeTemp905 != 0) {
			ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp905, dest);
		}
		
		int writeTemp906 = value.QPMaxI;
		if (writeTemp906 != 0) {
			ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp906, dest);
		}
		
		int writeTemp907 = value.QPMinP;
		if (writeTemp907 != 0) {
			ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp907, dest);
		}
		
		int writeTemp908 = value.QPMaxP;
		if (writeTemp908 != 0) {
			ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp908, dest);
		}
		
		int writeTemp909 = value.QPMinB;
		if (writeTemp909 != 0) {
			ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp909, dest);
		}
		
		int writeTemp910 = value.QPMaxB;
		if (writeTemp910 != 0) {
			ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp910, dest);
		}
	}
	/// <summary>
	/// Reads fields 1 to 8 into matching properties, with the same merging rule: a field absent on
	/// the wire keeps its current value.
	/// </summary>
	private static global::Garvevik.Types.RateControl Read(global::Garvevik.Types.RateControl value, global::ProtoBuf.ProtoReader source) {
		int num;
		#pragma warning disable IDE0060
		while ((num = source.ReadFieldHeader()) > 0) {
			switch (num) {
				case 1: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.RateControl();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					bool newValue_ = source.ReadBoolean();
					// Because false is never written, merging into an instance whose
					// AllowFrameSkipping is true cannot turn it off.
					value.AllowFrameSkipping = newValue_;
					break;
				}
				case 2: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.RateControl();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					bool newValue_ = source.ReadBoolean();
					value.AllowFillingBits = newValue_;
					break;
				}
				case 3: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.RateControl();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.QPMinI = newValue_;
					break;
				}
				case 4: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.RateControl();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.QPMaxI = newValue_;
					break;
				}
				case 5: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.RateControl();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.QPMinP = newValue_;
					break;
				}
				case 6: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.RateControl();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.QPMaxP = newValue_;
					break;
				}
				case 7: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.RateControl();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.QPMinB = newValue_;
					break;
				}
				case 8: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.RateControl();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.QPMaxB = newValue_;
					break;
				}
				default: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.RateControl();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					
					// Field numbers above 8, or 0 with a flag, fall here and are skipped.
					source.SkipField();
					break;
				}
			}
		}
		#pragma warning restore IDE0060
		// An empty sub-item yields a new RateControl with both flags false and all six bounds at
		// zero.
		if (value == null) {
			var __newItem = new global::Garvevik.Types.RateControl();
			 ProtoReader.NoteObject(__newItem, source);
			 value = __newItem;
		}
		return value;
	}
	/// <summary>
	/// Six integer components go to fields 1 to 6 in order, each omitted when zero. An hour of 13
	/// is written as key 32 then 0D.
	/// </summary>
	private static void Write(global::Garvevik.Types.SystemTime value, global::ProtoBuf.ProtoWriter dest) {
		if (value.GetType() != typeof(global::Garvevik.Types.SystemTime)) {
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.SystemTime), value.GetType());
		}
		// Values are written as they are, with no calendar validation.
		int writeTemp911 = value.Year;
		if (writeTemp911 != 0) {
			ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp911, dest);
		}
		
		int writeTemp912 = value.Month;
		if (writeTemp912 != 0) {
			ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp912, dest);
		}
		
		int writeTemp913 = value.Day;
		if (writeTemp913 != 0) {
			ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp913, dest);
		}
		
		int writeTemp914 = value.Hour;
		if (writeTemp914 != 0) {
			ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp914, dest);
		}
		
		int writeTemp915 = value.Minute;
		if (writeTemp915 != 0) {
			ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp915, dest);
		}
		
		int writeTemp916 = value.Second;
		if (writeTemp916 != 0) {
			ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp916, dest);
		}
	}
	/// <summary>
	/// Reads up to six components. No range check is made, so a month of 13 or a negative hour is
	/// stored as it arrives.
	/// </summary>
	private static global::Garvevik.Types.SystemTime Read(global::Garvevik.Types.SystemTime value, global::ProtoBuf.ProtoReader source) {
		int num;
		#pragma warning disable IDE0060
		while ((num = source.ReadFieldHeader()) > 0) {
			switch (num) {
				case 1: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.SystemTime();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.Year = newValue_;
					break;
				}
				case 2: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.SystemTime();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.Month = newValue_;
					break;
				}
				case 3: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.SystemTime();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.Day = newValue_;
					break;
				}
				case 4: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.SystemTime();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					// A missing hour field leaves Hour at its current value, which is 0 on a newly
					// created instance, matching the writer's skip of zero.
					value.Hour = newValue_;
					break;
				}
				case 5: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.SystemTime();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.Minute = newValue_;
					break;
				}
				case 6: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.SystemTime();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.Second = newValue_;
					break;
				}
				default: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.SystemTime();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					
					source.SkipField();
					break;
				}
			}
		}
		#pragma warning restore IDE0060
		// A SystemTime whose components are all zero is written as no bytes and reads back as a
		// new instance.
		if (value == null) {
			var __newItem = new global::Garvevik.Types.SystemTime();
			 ProtoReader.NoteObject(__newItem, source);
			 value = __newItem;
		}
		return value;
	}
	/// <summary>
	/// Writes the frame size as a Size sub-item in field 1, the frame rate as an eight-byte double
	/// in field 2 and the interlaced flag in field 3.
	/// </summary>
	private static void Write(global::Garvevik.Types.VideoMode value, global::ProtoBuf.ProtoWriter dest) {
		if (value.GetType() != typeof(global::Garvevik.Types.VideoMode)) {
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.VideoMode), value.GetType());
		}
		global::Garvevik.Types.Size writeTemp917 = value.FrameSize;
		// A null FrameSize is omitted. A non-null one is always written, even with zero width and
		// height, and then appears as an empty sub-item.
		if ((Object)writeTemp917 != null) {
			ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, dest);
			var t918 = ProtoWriter.StartSubItem(writeTemp917, dest);
			 Write(writeTemp917, dest);
			ProtoWriter.EndSubItem(t918, dest);
		}
		
		double writeTemp919 = value.FrameRate;
		// Negative zero also compares equal to 0 and is omitted, while NaN compares unequal and is
		// written.
		if (writeTemp919 != 0) {
			// Fixed64 gives the key (2 << 3) | 1 = 17, followed by exactly eight bytes for the
			// double.
			ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Fixed64, dest);
			ProtoWriter.WriteDouble(writeTemp919, dest);
		}
		
		bool writeTemp920 = value.IsInterlaced;
		if (writeTemp920) {
			ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteBoolean(writeTemp920, dest);
		}
	}
	/// <summary>
	/// Reads the three VideoMode fields with the same lazy-create, merge and skip-unknown loop.
	/// </summary>
	private static global::Garvevik.Types.VideoMode Read(global::Garvevik.Types.VideoMode value, global::ProtoBuf.ProtoReader source) {
		int num;
		#pragma warning disable IDE0060
		while ((num = source.ReadFieldHeader()) > 0) {
			switch (num) {
				case 1: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.VideoMode();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					// The existing FrameSize is passed down so that a Width-only sub-item updates
					// Width and keeps the current Height.
					var subTemp921 = value.FrameSize;
					var token_ = ProtoReader.StartSubItem(source);
					var newSubValue_ = Read(subTemp921, source);
					ProtoReader.EndSubItem(token_, source);
					if ((global::System.Object) newSubValue_ != null) value.FrameSize = newSubValue_;
					break;
				}
				case 2: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.VideoMode();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					// ReadDouble reads the eight fixed bytes written by WriteDouble.
					double newValue_ = source.ReadDouble();
					value.FrameRate = newValue_;
					break;
				}
				case 3: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.VideoMode();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					bool newValue_ = source.ReadBoolean();
					value.IsInterlaced = newValue_;
					break;
				}
				default: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.VideoMode();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					
					source.SkipField();
					break;
				}
			}
		}
		#pragma warning restore IDE0060
		// An empty VideoMode message gives an instance whose FrameSize stays as its constructor
		// left it.
		if (value == null) {
			var __newItem = new global::Garvevik.Types.VideoMode();
			 ProtoReader.NoteObject(__newItem, source);
			 value = __newItem;
		}
		return value;
	}
	/// <summary>
	/// Undefined, TenT and HundredT map to codes 0, 1 and 2.
	/// </summary>
	private static void Write(global::Garvevik.Types.NetworkLinkConfiguration value, global::ProtoBuf.ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.NetworkLinkConfiguration.Undefined: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.NetworkLinkConfiguration.TenT: ProtoWriter.WriteInt32((int)1, dest);break;
			case global::Garvevik.Types.NetworkLinkConfiguration.HundredT: ProtoWriter.WriteInt32((int)2, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Code 2 gives HundredT, and code 3 throws.
	/// </summary>
	private static global::Garvevik.Types.NetworkLinkConfiguration Read(global::Garvevik.Types.NetworkLinkConfiguration value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.NetworkLinkConfiguration result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.NetworkLinkConfiguration.Undefined; break;
			case 1: result = global::Garvevik.Types.NetworkLinkConfiguration.TenT; break;
			case 2: result = global::Garvevik.Types.NetworkLinkConfiguration.HundredT; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.NetworkLinkConfiguration), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// Writes the four edges as fields 1 to 4 in the order left, top, right, bottom. Bounds of 0,
	/// 0, 640, 480 write only fields 3 and 4.
	/// </summary>
	private static void Write(global::Garvevik.Types.Bounds value, global::ProtoBuf.ProtoWriter dest) {
		if (value.GetType() != typeof(global::Garvevik.Types.Bounds)) {
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.Bounds), value.GetType());
		}
		// No check that Left is at most Right or that Top is at most Bottom.
		int writeTemp922 = value.Left;
		if (writeTemp922 != 0) {
			ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp922, dest);
		}
		
		int writeTemp923 = value.Top;
		if (writeTemp923 != 0) {
			ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp923, dest);
		}
		
		int writeTemp924 = value.Right;
		if (writeTemp924 != 0) {
			ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp924, dest);
		}
		
		int writeTemp925 = value.Bottom;
		if (writeTemp925 != 0) {
			ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, dest);
			ProtoWriter.WriteInt32(writeTemp925, dest);
		}
	}
	/// <summary>
	/// Reads up to four edges. Any edge absent on the wire keeps its current value, which matters
	/// when a Viewport or DisplayWindow is merged into.
	/// </summary>
	private static global::Garvevik.Types.Bounds Read(global::Garvevik.Types.Bounds value, global::ProtoBuf.ProtoReader source) {
		int num;
		#pragma warning disable IDE0060
		while ((num = source.ReadFieldHeader()) > 0) {
			switch (num) {
				case 1: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.Bounds();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.Left = newValue_;
					break;
				}
				case 2: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.Bounds();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.Top = newValue_;
					break;
				}
				case 3: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.Bounds();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.Right = newValue_;
					break;
				}
				case 4: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.Bounds();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					int newValue_ = source.ReadInt32();
					value.Bottom = newValue_;
					break;
				}
				default: {
					if (value == null) {
						var __newItem = new global::Garvevik.Types.Bounds();
						 ProtoReader.NoteObject(__newItem, source);
						 value = __newItem;
					}
					
					source.SkipField();
					break;
				}
			}
		}
		#pragma warning restore IDE0060
		// All-zero bounds produce an empty sub-item, and this fallback still returns a new Bounds
		// so the caller's non-null check passes.
		if (value == null) {
			var __newItem = new global::Garvevik.Types.Bounds();
			 ProtoReader.NoteObject(__newItem, source);
			 value = __newItem;
		}
		return value;
	}
	/// <summary>
	/// Unlike the inline table in the DecodeStreamData Write, this overload writes its header even
	/// for Udp.
	/// </summary>
	private static void Write(global::Garvevik.Types.StreamingProtocol value, global::ProtoBuf.ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.StreamingProtocol.Udp: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.StreamingProtocol.Tcp: ProtoWriter.WriteInt32((int)1, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Code 0 gives Udp and 1 gives Tcp. Any other code throws.
	/// </summary>
	private static global::Garvevik.Types.StreamingProtocol Read(global::Garvevik.Types.StreamingProtocol value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.StreamingProtocol result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.StreamingProtocol.Udp; break;
			case 1: result = global::Garvevik.Types.StreamingProtocol.Tcp; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.StreamingProtocol), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// This standalone overload always writes its header, unlike the inline copy in the
	/// CaptureAudioData Write, which skips the default value.
	/// </summary>
	private static void Write(global::Garvevik.Types.AudioBitrate value, global::ProtoBuf.ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.AudioBitrate.AudioBitrate64k: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.AudioBitrate.AudioBitrate128k: ProtoWriter.WriteInt32((int)1, dest);break;
			case global::Garvevik.Types.AudioBitrate.AudioBitrate192k: ProtoWriter.WriteInt32((int)2, dest);break;
			case global::Garvevik.Types.AudioBitrate.AudioBitrate256k: ProtoWriter.WriteInt32((int)3, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Codes 0 to 3 map in order from AudioBitrate64k up to AudioBitrate256k.
	/// </summary>
	private static global::Garvevik.Types.AudioBitrate Read(global::Garvevik.Types.AudioBitrate value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.AudioBitrate result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.AudioBitrate.AudioBitrate64k; break;
			case 1: result = global::Garvevik.Types.AudioBitrate.AudioBitrate128k; break;
			case 2: result = global::Garvevik.Types.AudioBitrate.AudioBitrate192k; break;
			case 3: result = global::Garvevik.Types.AudioBitrate.AudioBitrate256k; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.AudioBitrate), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// AudioSamplingRate44k is written as 08 01.
	/// </summary>
	private static void Write(global::Garvevik.Types.AudioSamplingRate value, global::ProtoBuf.ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate32k: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate44k: ProtoWriter.WriteInt32((int)1, dest);break;
			case global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate48k: ProtoWriter.WriteInt32((int)2, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Code 2 gives AudioSamplingRate48k, and any other code beyond the table throws.
	/// </summary>
	private static global::Garvevik.Types.AudioSamplingRate Read(global::Garvevik.Types.AudioSamplingRate value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.AudioSamplingRate result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate32k; break;
			case 1: result = global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate44k; break;
			case 2: result = global::Garvevik.Types.AudioSamplingRate.AudioSamplingRate48k; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.AudioSamplingRate), rawValue);
				break;
		}
		return result;
		
	}
	/// <summary>
	/// AudioAes is written as 08 02, and any other value throws after the header.
	/// </summary>
	private static void Write(global::Garvevik.Types.AudioInPort value, global::ProtoBuf.ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch (value) {
			case global::Garvevik.Types.AudioInPort.AudioEmbedded: ProtoWriter.WriteInt32((int)0, dest);break;
			case global::Garvevik.Types.AudioInPort.AudioAnalog: ProtoWriter.WriteInt32((int)1, dest);break;
			case global::Garvevik.Types.AudioInPort.AudioAes: ProtoWriter.WriteInt32((int)2, dest);break;
			
			 default: ProtoWriter.ThrowEnumException(dest, value);
				break;
		}
	}
	/// <summary>
	/// Uses the same three-entry table as the inline port decoding in the CaptureAudioData Read.
	/// </summary>
	private static global::Garvevik.Types.AudioInPort Read(global::Garvevik.Types.AudioInPort value, global::ProtoBuf.ProtoReader source) {
		global::Garvevik.Types.AudioInPort result = default;
		int rawValue = source.ReadInt32();
		switch (rawValue) {
			case 0: result = global::Garvevik.Types.AudioInPort.AudioEmbedded; break;
			case 1: result = global::Garvevik.Types.AudioInPort.AudioAnalog; break;
			case 2: result = global::Garvevik.Types.AudioInPort.AudioAes; break;

			default: source.ThrowEnumException(typeof(global::Garvevik.Types.AudioInPort), rawValue);
				break;
		}
		return result;
		
	}
}
