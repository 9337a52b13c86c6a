/*
 * Serializes and deserializes RS-232 port settings, decode-stream map entries and decoder video
 * output data using protobuf-net's ProtoWriter and ProtoReader, as part of a partial TypeModel.
 * Each Write overload emits field headers and values in field-number order. Each Read overload
 * loops over field headers until the reader reports none left, dispatches on the field number and
 * skips unknown fields. Enums are translated by explicit switches to fixed wire numbers, and a
 * value outside those switches raises an enum exception in either direction. Nested messages are
 * written between StartSubItem and EndSubItem, and are read by recursing into the matching Read
 * overload, which merges into an existing instance when one is given.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GarvevikDeviceTypesSerializer:  ProtoBuf.Meta.TypeModel
{
	/// <summary>
	/// Writes an RS232Data as fields 1 to 10 and omits each field that holds its default: false, an
	/// INVALID enum member, a null string or a zero port. An object whose fields all hold those
	/// values therefore writes no fields, and Read turns that empty input back into a new
	/// RS232Data.
	/// </summary>
	static void Write(global::Garvevik.Types.RS232Data value, ProtoWriter writer)
	{
		// Only the exact RS232Data type is accepted. A derived type throws through
		// ThrowUnexpectedSubtype rather than being written as its base.
		if(((object)value.GetType()) != typeof(global::Garvevik.Types.RS232Data)) TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.RS232Data), value.GetType());
		bool enable = value.Enable;
		// Enable is written only when true, so false is conveyed by the absence of field 1.
		if(enable)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(enable, writer);
		}
		else
		{
		}
		global::Garvevik.Types.RS232BaudRate baudRate = value.BaudRate;
		// Baud rates are written as the rate itself rather than as an ordinal. For example,
		// RS232_BAUD_9600 writes the varint 9600, and Read's case 9600 maps it back to the same
		// member.
		if(baudRate != global::Garvevik.Types.RS232BaudRate.RS232_BAUD__INVALID)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			switch(baudRate)
			{
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD__INVALID:
				{
					ProtoWriter.WriteInt32(0, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_75:
				{
					ProtoWriter.WriteInt32(75, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_110:
				{
					ProtoWriter.WriteInt32(110, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_300:
				{
					ProtoWriter.WriteInt32(300, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_1200:
				{
					ProtoWriter.WriteInt32(1200, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_2400:
				{
					ProtoWriter.WriteInt32(2400, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_4800:
				{
					ProtoWriter.WriteInt32(4800, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_9600:
				{
					ProtoWriter.WriteInt32(9600, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_19200:
				{
					ProtoWriter.WriteInt32(19200, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_38400:
				{
					ProtoWriter.WriteInt32(38400, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_57600:
				{
					ProtoWriter.WriteInt32(57600, writer);
					break;
				}
				case global::Garvevik.Types.RS232BaudRate.RS232_BAUD_115200:
				{
					ProtoWriter.WriteInt32(115200, writer);
					break;
				}
				// Any enum value not listed here, such as an arbitrary integer cast to
				// RS232BaudRate, makes ThrowEnumException fail the write after the field 2 header
				// has already gone out.
				default:
				{
					ProtoWriter.ThrowEnumException(writer, baudRate);
					break;
				}
			}
		}
		else
		{
		}
		global::Garvevik.Types.RS232ParityCheck parity = value.Parity;
		// Parity uses small codes, ODD as 1 and EVEN as 2, and these must stay in step with the
		// case 3 mapping in Read.
		if(parity != global::Garvevik.Types.RS232ParityCheck.RS232_PCHK_INVALID)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			switch(parity)
			{
				case global::Garvevik.Types.RS232ParityCheck.RS232_PCHK_INVALID:
				{
					ProtoWriter.WriteInt32(0, writer);
					break;
				}
				case global::Garvevik.Types.RS232ParityCheck.RS232_PCHK_ODD:
				{
					ProtoWriter.WriteInt32(1, writer);
					break;
				}
				case global::Garvevik.Types.RS232ParityCheck.RS232_PCHK_EVEN:
				{
					ProtoWriter.WriteInt32(2, writer);
					break;
				}
				default:
				{
					ProtoWriter.ThrowEnumException(writer, parity);
					break;
				}
			}
		}
		else
		{
		}
		global::Garvevik.Types.RS232DataBitCount dataBits = value.DataBits;
		// Data bit counts are written as the count itself, 5 to 8. A count outside that set, such
		// as 9, cannot be represented and throws.
		if(dataBits != global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_INVALID)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
			switch(dataBits)
			{
				case global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_INVALID:
				{
					ProtoWriter.WriteInt32(0, writer);
					break;
				}
				case global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_5:
				{
					ProtoWriter.WriteInt32(5, writer);
					break;
				}
				case global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_6:
				{
					ProtoWriter.WriteInt32(6, writer);
					break;
				}
				case global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_7:
				{
					ProtoWriter.WriteInt32(7, writer);
					break;
				}
				case global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_8:
				{
					ProtoWriter.WriteInt32(8, writer);
					break;
				}
				default:
				{
					ProtoWriter.ThrowEnumException(writer, dataBits);
					break;
				}
			}
		}
		else
		{
		}
		global::Garvevik.Types.RS232StopBitCount stopBits = value.StopBits;
		// Stop bits are written as 1 or 2, and Read's case 5 accepts only 0, 1 and 2.
		if(stopBits != global::Garvevik.Types.RS232StopBitCount.RS232_SBIT_INVALID)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
			switch(stopBits)
			{
				case global::Garvevik.Types.RS232StopBitCount.RS232_SBIT_INVALID:
				{
					ProtoWriter.WriteInt32(0, writer);
					break;
				}
				case global::Garvevik.Types.RS232StopBitCount.RS232_SBIT_1:
				{
					ProtoWriter.WriteInt32(1, writer);
					break;
				}
				case global::Garvevik.Types.RS232StopBitCount.RS232_SBIT_2:
				{
					ProtoWriter.WriteInt32(2, writer);
					break;
				}
				default:
				{
					ProtoWriter.ThrowEnumException(writer, stopBits);
					break;
				}
			}
		}
		else
		{
		}
		global::Garvevik.Types.RS232FlowControl flowControl = value.FlowControl;
		// RTSCTS, written as 1, is the only flow control value that produces field 6. INVALID is
		// omitted, and anything else throws.
		if(flowControl != global::Garvevik.Types.RS232FlowControl.RS232_FLCTL_INVALID)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
			switch(flowControl)
			{
				case global::Garvevik.Types.RS232FlowControl.RS232_FLCTL_INVALID:
				{
					ProtoWriter.WriteInt32(0, writer);
					break;
				}
				case global::Garvevik.Types.RS232FlowControl.RS232_FLCTL_RTSCTS:
				{
					ProtoWriter.WriteInt32(1, writer);
					break;
				}
				default:
				{
					ProtoWriter.ThrowEnumException(writer, flowControl);
					break;
				}
			}
		}
		else
		{
		}
		string targetDeviceAddress = value.TargetDeviceAddress;
		// A null address is omitted. On read, an absent field 7 leaves the address as it was.
		if(targetDeviceAddress != null)
		{
			ProtoWriter.WriteFieldHeader(7, WireType.String, writer);
			ProtoWriter.WriteString(targetDeviceAddress, writer);
		}
		else
		{
		}
		global::Garvevik.Types.RS232Mode mode = value.Mode;
		// Mode is written as 1 for LOCAL and 2 for TCPIP. It is encoded independently of TcpMode
		// and TcpPort, so the three fields need not agree.
		if(mode != global::Garvevik.Types.RS232Mode.RS232_INVALID)
		{
			ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
			switch(mode)
			{
				case global::Garvevik.Types.RS232Mode.RS232_INVALID:
				{
					ProtoWriter.WriteInt32(0, writer);
					break;
				}
				case global::Garvevik.Types.RS232Mode.RS232_LOCAL:
				{
					ProtoWriter.WriteInt32(1, writer);
					break;
				}
				case global::Garvevik.Types.RS232Mode.RS232_TCPIP:
				{
					ProtoWriter.WriteInt32(2, writer);
					break;
				}
				default:
				{
					ProtoWriter.ThrowEnumException(writer, mode);
					break;
				}
			}
		}
		else
		{
		}
		global::Garvevik.Types.RS232TcpMode tcpMode = value.TcpMode;
		// TcpMode is written as 1 for CLIENT and 2 for SERVER, whatever Mode holds.
		if(tcpMode != global::Garvevik.Types.RS232TcpMode.RS232_TCP_MODE_INVALID)
		{
			ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
			switch(tcpMode)
			{
				case global::Garvevik.Types.RS232TcpMode.RS232_TCP_MODE_INVALID:
				{
					ProtoWriter.WriteInt32(0, writer);
					break;
				}
				case global::Garvevik.Types.RS232TcpMode.RS232_TCP_MODE_CLIENT:
				{
					ProtoWriter.WriteInt32(1, writer);
					break;
				}
				case global::Garvevik.Types.RS232TcpMode.RS232_TCP_MODE_SERVER:
				{
					ProtoWriter.WriteInt32(2, writer);
					break;
				}
				default:
				{
					ProtoWriter.ThrowEnumException(writer, tcpMode);
					break;
				}
			}
		}
		else
		{
		}
		int tcpPort = value.TcpPort;
		// Port 0 is omitted, so it cannot be told apart from an absent port on read. A negative
		// int is still written, and under protobuf varint encoding it takes ten bytes.
		if(tcpPort != (Int32)0)
		{
			ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
			ProtoWriter.WriteInt32(tcpPort, writer);
		}
		else
		{
		}
	}
	
	/// <summary>
	/// Reads fields into value and creates a new RS232Data only when value is null. Passing an
	/// existing instance merges into it, so fields absent from the input keep their current values.
	/// </summary>
	static global::Garvevik.Types.RS232Data Read(global::Garvevik.Types.RS232Data value, ProtoReader reader)
	{
		int field;
		
		// ReadFieldHeader returns 0 at the end of the message or sub-item, which ends the loop.
		// Fields may arrive in any order, and a repeated field overwrites the earlier one.
		while((field = reader.ReadFieldHeader()) > 0)
			switch(field)
			{
				case 1:
				{
					// The object is created on the first field and registered with NoteObject so
					// the reader can track it. The same block is repeated in every case so that
					// whichever field arrives first creates the object.
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					bool enable;
					enable = reader.ReadBoolean();
					value.Enable = enable;
					break;
				}
				case 2:
				{
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					int raw;
					raw = reader.ReadInt32();
					global::Garvevik.Types.RS232BaudRate baudRate;
					// Only the exact baud numbers listed are accepted. A value such as 14400 falls
					// through to the default case and throws.
					switch(raw)
					{
						case 0:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD__INVALID;
							break;
						}
						case 75:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_75;
							break;
						}
						case 110:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_110;
							break;
						}
						case 300:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_300;
							break;
						}
						case 1200:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_1200;
							break;
						}
						case 2400:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_2400;
							break;
						}
						case 4800:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_4800;
							break;
						}
						case 9600:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_9600;
							break;
						}
						case 19200:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_19200;
							break;
						}
						case 38400:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_38400;
							break;
						}
						case 57600:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_57600;
							break;
						}
						case 115200:
						{
							baudRate = global::Garvevik.Types.RS232BaudRate.RS232_BAUD_115200;
							break;
						}
						default:
						{
							reader.ThrowEnumException(typeof(global::Garvevik.Types.RS232BaudRate), raw);
							// This assignment only satisfies C#'s definite-assignment rule,
							// because the compiler cannot see that ThrowEnumException does not
							// return. The same pattern recurs in every enum switch below.
							baudRate = default(global::Garvevik.Types.RS232BaudRate);
							break;
						}
					}
					value.BaudRate = baudRate;
					break;
				}
				case 3:
				{
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					int raw;
					raw = reader.ReadInt32();
					global::Garvevik.Types.RS232ParityCheck parity;
					// This is the inverse of the parity codes in Write: 1 becomes ODD, 2 becomes
					// EVEN, and 0 becomes INVALID.
					switch(raw)
					{
						case 0:
						{
							parity = global::Garvevik.Types.RS232ParityCheck.RS232_PCHK_INVALID;
							break;
						}
						case 1:
						{
							parity = global::Garvevik.Types.RS232ParityCheck.RS232_PCHK_ODD;
							break;
						}
						case 2:
						{
							parity = global::Garvevik.Types.RS232ParityCheck.RS232_PCHK_EVEN;
							break;
						}
						default:
						{
							reader.ThrowEnumException(typeof(global::Garvevik.Types.RS232ParityCheck), raw);
							parity = default(global::Garvevik.Types.RS232ParityCheck);
							break;
						}
					}
					value.Parity = parity;
					break;
				}
				case 4:
				{
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					int raw;
					raw = reader.ReadInt32();
					global::Garvevik.Types.RS232DataBitCount dataBits;
					// The wire value is the bit count itself. For example, 7 maps to RS232_DBIT_7,
					// and 4 throws.
					switch(raw)
					{
						case 0:
						{
							dataBits = global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_INVALID;
							break;
						}
						case 5:
						{
							dataBits = global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_5;
							break;
						}
						case 6:
						{
							dataBits = global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_6;
							break;
						}
						case 7:
						{
							dataBits = global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_7;
							break;
						}
						case 8:
						{
							dataBits = global::Garvevik.Types.RS232DataBitCount.RS232_DBIT_8;
							break;
						}
						default:
						{
							reader.ThrowEnumException(typeof(global::Garvevik.Types.RS232DataBitCount), raw);
							dataBits = default(global::Garvevik.Types.RS232DataBitCount);
							break;
						}
					}
					value.DataBits = dataBits;
					break;
				}
				case 5:
				{
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					int raw;
					raw = reader.ReadInt32();
					global::Garvevik.Types.RS232StopBitCount stopBits;
					switch(raw)
					{
						case 0:
						{
							stopBits = global::Garvevik.Types.RS232StopBitCount.RS232_SBIT_INVALID;
							break;
						}
						case 1:
						{
							stopBits = global::Garvevik.Types.RS232StopBitCount.RS232_SBIT_1;
							break;
						}
						case 2:
						{
							stopBits = global::Garvevik.Types.RS232StopBitCount.RS232_SBIT_2;
							break;
						}
						default:
						{
							reader.ThrowEnumException(typeof(global::Garvevik.Types.RS232StopBitCount), raw);
							stopBits = default(global::Garvevik.Types.RS232StopBitCount);
							break;
						}
					}
					value.StopBits = stopBits;
					break;
				}
				case 6:
				{
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					int raw;
					raw = reader.ReadInt32();
					global::Garvevik.Types.RS232FlowControl flowControl;
					// Only 0 and 1 are defined for flow control. Any other number throws instead
					// of being kept as an unnamed enum value.
					switch(raw)
					{
						case 0:
						{
							flowControl = global::Garvevik.Types.RS232FlowControl.RS232_FLCTL_INVALID;
							break;
						}
						case 1:
						{
							flowControl = global::Garvevik.Types.RS232FlowControl.RS232_FLCTL_RTSCTS;
							break;
						}
						default:
						{
							reader.ThrowEnumException(typeof(global::Garvevik.Types.RS232FlowControl), raw);
							flowControl = default(global::Garvevik.Types.RS232FlowControl);
							break;
						}
					}
					value.FlowControl = flowControl;
					break;
				}
				case 7:
				{
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					string targetDeviceAddress;
					targetDeviceAddress = reader.ReadString();
					// A null result leaves any address already on value untouched.
					if(targetDeviceAddress != null)
					{
						value.TargetDeviceAddress = targetDeviceAddress;
					}
					
					break;
				}
				case 8:
				{
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					int raw;
					raw = reader.ReadInt32();
					global::Garvevik.Types.RS232Mode mode;
					// Mode codes mirror Write: 1 becomes LOCAL and 2 becomes TCPIP.
					switch(raw)
					{
						case 0:
						{
							mode = global::Garvevik.Types.RS232Mode.RS232_INVALID;
							break;
						}
						case 1:
						{
							mode = global::Garvevik.Types.RS232Mode.RS232_LOCAL;
							break;
						}
						case 2:
						{
							mode = global::Garvevik.Types.RS232Mode.RS232_TCPIP;
							break;
						}
						default:
						{
							reader.ThrowEnumException(typeof(global::Garvevik.Types.RS232Mode), raw);
							mode = default(global::Garvevik.Types.RS232Mode);
							break;
						}
					}
					value.Mode = mode;
					break;
				}
				case 9:
				{
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					int raw;
					raw = reader.ReadInt32();
					global::Garvevik.Types.RS232TcpMode tcpMode;
					// TcpMode codes mirror Write: 1 becomes CLIENT and 2 becomes SERVER.
					switch(raw)
					{
						case 0:
						{
							tcpMode = global::Garvevik.Types.RS232TcpMode.RS232_TCP_MODE_INVALID;
							break;
						}
						case 1:
						{
							tcpMode = global::Garvevik.Types.RS232TcpMode.RS232_TCP_MODE_CLIENT;
							break;
						}
						case 2:
						{
							tcpMode = global::Garvevik.Types.RS232TcpMode.RS232_TCP_MODE_SERVER;
							break;
						}
						default:
						{
							reader.ThrowEnumException(typeof(global::Garvevik.Types.RS232TcpMode), raw);
							tcpMode = default(global::Garvevik.Types.RS232TcpMode);
							break;
						}
					}
					value.TcpMode = tcpMode;
					break;
				}
				case 10:
				{
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					int tcpPort;
					// The port is stored exactly as read, with no range check.
					tcpPort = reader.ReadInt32();
					value.TcpPort = tcpPort;
					break;
				}
				default:
				{
					// Unknown field numbers still create the object. SkipField then discards the
					// payload according to its wire type, so the following fields stay aligned.
					if(value == null)
					{
						global::Garvevik.Types.RS232Data created;
						created = new global::Garvevik.Types.RS232Data();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					reader.SkipField();
					break;
				}
			}
		// An input with no fields leaves value null after the loop, so an empty RS232Data is
		// created here. As a result, this Read never returns null.
		if(value == null)
		{
			global::Garvevik.Types.RS232Data created;
			created = new global::Garvevik.Types.RS232Data();
			ProtoReader.NoteObject(created, reader);
			value = created;
		}
		
		return value;
	}
	
	/// <summary>
	/// Writes one DecodeStreamId-to-DecodeStreamData entry as a two-field message, following the
	/// protobuf layout for map entries: the key as field 1 and the value as field 2.
	/// </summary>
	static void Write(KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.DecodeStreamData> pair, ProtoWriter writer)
	{
		global::Garvevik.Types.DecodeStreamId key = pair.Key;
		// The key is always written, even DECODE_STREAM_NONE as 0, unlike the default-skipping
		// fields of RS232Data.
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
		// Wire numbers are offset by one from the stream index, which leaves 0 for NONE.
		// DECODE_STREAM_0 writes 1, and DECODE_STREAM_8 writes 9.
		switch(key)
		{
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_NONE:
			{
				ProtoWriter.WriteInt32(0, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_0:
			{
				ProtoWriter.WriteInt32(1, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_1:
			{
				ProtoWriter.WriteInt32(2, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_2:
			{
				ProtoWriter.WriteInt32(3, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_3:
			{
				ProtoWriter.WriteInt32(4, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_4:
			{
				ProtoWriter.WriteInt32(5, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_5:
			{
				ProtoWriter.WriteInt32(6, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_6:
			{
				ProtoWriter.WriteInt32(7, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_7:
			{
				ProtoWriter.WriteInt32(8, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_8:
			{
				ProtoWriter.WriteInt32(9, writer);
				break;
			}
			default:
			{
				ProtoWriter.ThrowEnumException(writer, key);
				break;
			}
		}
		global::Garvevik.Types.DecodeStreamData data = pair.Value;
		// A null value is omitted, so the entry carries only its key.
		if(data != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			// StartSubItem and EndSubItem bracket the nested message so the writer can produce its
			// length prefix. The returned token must be passed back to close that same sub-item.
			SubItemToken token = ProtoWriter.StartSubItem(data, writer);
			Write(data, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		else
		{
		}
	}
	
	/// <summary>
	/// KeyValuePair cannot be modified in place, so the key and value are copied into locals,
	/// updated per field, and rebuilt into a new pair at the end. A field missing from the input
	/// keeps the incoming pair's key or value.
	/// </summary>
	static KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.DecodeStreamData> Read(KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.DecodeStreamData> pair, ProtoReader reader)
	{
		int field;
		global::Garvevik.Types.DecodeStreamId key = pair.Key;
		global::Garvevik.Types.DecodeStreamData data = pair.Value;
		while((field = reader.ReadFieldHeader()) > 0)
			switch(field)
			{
				case 1:
				{
					int raw;
					raw = reader.ReadInt32();
					global::Garvevik.Types.DecodeStreamId streamId;
					// This reverses Write's offset. For example, raw 3 becomes DECODE_STREAM_2,
					// and raw 10 throws.
					switch(raw)
					{
						case 0:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_NONE;
							break;
						}
						case 1:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_0;
							break;
						}
						case 2:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_1;
							break;
						}
						case 3:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_2;
							break;
						}
						case 4:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_3;
							break;
						}
						case 5:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_4;
							break;
						}
						case 6:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_5;
							break;
						}
						case 7:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_6;
							break;
						}
						case 8:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_7;
							break;
						}
						case 9:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_8;
							break;
						}
						default:
						{
							reader.ThrowEnumException(typeof(global::Garvevik.Types.DecodeStreamId), raw);
							streamId = default(global::Garvevik.Types.DecodeStreamId);
							break;
						}
					}
					key = streamId;
					break;
				}
				case 2:
				{
					// The current value is passed to the DecodeStreamData Read overload, so a
					// repeated field 2 merges into what was already read instead of replacing it.
					global::Garvevik.Types.DecodeStreamData existing = data;
					// The token from StartSubItem limits the nested Read to the sub-message's
					// length, and it must be handed to EndSubItem before the next field header is
					// read.
					SubItemToken token = ProtoReader.StartSubItem(reader);
					global::Garvevik.Types.DecodeStreamData read = Read(existing, reader);
					ProtoReader.EndSubItem(token, reader);
					// A null result keeps the previous value.
					if(read != null)
					{
						data = read;
					}
					
					break;
				}
				default:
				{
					reader.SkipField();
					break;
				}
			}
		// The rebuilt pair combines whichever key and value were last read with any parts the
		// input did not supply.
		pair = new KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.DecodeStreamData>(key, data);
		
		return pair;
	}
	
	/// <summary>
	/// Writes a DecoderVideoOutData whose only serialized member is CanvasSize, as a
	/// length-delimited sub-message in field 1. A null CanvasSize produces no fields, and a derived
	/// type throws before anything is written.
	/// </summary>
	static void Write(global::Garvevik.Types.DecoderVideoOutData value, ProtoWriter writer)
	{
		if(((object)value.GetType()) != typeof(global::Garvevik.Types.DecoderVideoOutData)) TypeModel.ThrowUnexpectedSubtype(typeof(global::Garvevik.Types.DecoderVideoOutData), value.GetType());
		global::Garvevik.Types.Size canvasSize = value.CanvasSize;
		if(canvasSize != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			SubItemToken token = ProtoWriter.StartSubItem(canvasSize, writer);
			Write(canvasSize, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		else
		{
		}
	}
	
	/// <summary>
	/// Reads a DecoderVideoOutData with the same create-on-first-field and merge rules as the
	/// RS232Data Read. An empty input still yields a new, non-null instance.
	/// </summary>
	static global::Garvevik.Types.DecoderVideoOutData Read(global::Garvevik.Types.DecoderVideoOutData value, ProtoReader reader)
	{
		int field;
		
		while((field = reader.ReadFieldHeader()) > 0)
			switch(field)
			{
				case 1:
				{
					if(value == null)
					{
						global::Garvevik.Types.DecoderVideoOutData created;
						created = new global::Garvevik.Types.DecoderVideoOutData();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					// The existing CanvasSize is passed to the Size overload of Read, so a nested
					// Size is merged into rather than rebuilt when one is already present.
					global::Garvevik.Types.Size existing = value.CanvasSize;
					SubItemToken token = ProtoReader.StartSubItem(reader);
					global::Garvevik.Types.Size read = Read(existing, reader);
					ProtoReader.EndSubItem(token, reader);
					global::Garvevik.Types.Size canvasSize = read;
					// A null Size from the nested read leaves the current CanvasSize unchanged.
					if(canvasSize != null)
					{
						value.CanvasSize = canvasSize;
					}
					
					break;
				}
				default:
				{
					if(value == null)
					{
						global::Garvevik.Types.DecoderVideoOutData created;
						created = new global::Garvevik.Types.DecoderVideoOutData();
						ProtoReader.NoteObject(created, reader);
						value = created;
					}
					reader.SkipField();
					break;
				}
			}
		// With no fields in the input, value is still null here, so an empty instance is created
		// and registered.
		if(value == null)
		{
			global::Garvevik.Types.DecoderVideoOutData created;
			created = new global::Garvevik.Types.DecoderVideoOutData();
			ProtoReader.NoteObject(created, reader);
			value = created;
		}
		
		return value;
	}
	
	/// <summary>
	/// Writes one DecodeStreamId-to-StreamAction entry. Both fields are always written, including
	/// STREAM_ACTION_START as 0, because neither is guarded by a default check.
	/// </summary>
	static void Write(KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.StreamAction> pair, ProtoWriter writer)
	{
		global::Garvevik.Types.DecodeStreamId key = pair.Key;
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
		switch(key)
		{
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_NONE:
			{
				ProtoWriter.WriteInt32(0, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_0:
			{
				ProtoWriter.WriteInt32(1, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_1:
			{
				ProtoWriter.WriteInt32(2, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_2:
			{
				ProtoWriter.WriteInt32(3, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_3:
			{
				ProtoWriter.WriteInt32(4, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_4:
			{
				ProtoWriter.WriteInt32(5, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_5:
			{
				ProtoWriter.WriteInt32(6, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_6:
			{
				ProtoWriter.WriteInt32(7, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_7:
			{
				ProtoWriter.WriteInt32(8, writer);
				break;
			}
			case global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_8:
			{
				ProtoWriter.WriteInt32(9, writer);
				break;
			}
			default:
			{
				ProtoWriter.ThrowEnumException(writer, key);
				break;
			}
		}
		global::Garvevik.Types.StreamAction action = pair.Value;
		ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
		// The action codes do not follow the order of the cases: START is 0, STOP is 1 and PAUSE
		// is 2, matching Read. Changing a number here without changing it in Read would make an
		// action read back as a different one.
		switch(action)
		{
			case global::Garvevik.Types.StreamAction.STREAM_ACTION_START:
			{
				ProtoWriter.WriteInt32(0, writer);
				break;
			}
			case global::Garvevik.Types.StreamAction.STREAM_ACTION_PAUSE:
			{
				ProtoWriter.WriteInt32(2, writer);
				break;
			}
			case global::Garvevik.Types.StreamAction.STREAM_ACTION_STOP:
			{
				ProtoWriter.WriteInt32(1, writer);
				break;
			}
			default:
			{
				ProtoWriter.ThrowEnumException(writer, action);
				break;
			}
		}
	}
	
	/// <summary>
	/// Reads a stream action entry, keeping the incoming pair's key or action for any field the
	/// input lacks. The result is returned as a freshly built pair.
	/// </summary>
	static KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.StreamAction> Read(KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.StreamAction> pair, ProtoReader reader)
	{
		int field;
		global::Garvevik.Types.DecodeStreamId key = pair.Key;
		global::Garvevik.Types.StreamAction action = pair.Value;
		while((field = reader.ReadFieldHeader()) > 0)
			switch(field)
			{
				case 1:
				{
					int raw;
					raw = reader.ReadInt32();
					global::Garvevik.Types.DecodeStreamId streamId;
					switch(raw)
					{
						case 0:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_NONE;
							break;
						}
						case 1:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_0;
							break;
						}
						case 2:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_1;
							break;
						}
						case 3:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_2;
							break;
						}
						case 4:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_3;
							break;
						}
						case 5:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_4;
							break;
						}
						case 6:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_5;
							break;
						}
						case 7:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_6;
							break;
						}
						case 8:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_7;
							break;
						}
						case 9:
						{
							streamId = global::Garvevik.Types.DecodeStreamId.DECODE_STREAM_8;
							break;
						}
						default:
						{
							reader.ThrowEnumException(typeof(global::Garvevik.Types.DecodeStreamId), raw);
							streamId = default(global::Garvevik.Types.DecodeStreamId);
							break;
						}
					}
					key = streamId;
					break;
				}
				case 2:
				{
					int raw;
					raw = reader.ReadInt32();
					global::Garvevik.Types.StreamAction streamAction;
					// This is the inverse of Write's action codes. For example, raw 2 becomes
					// PAUSE, and raw 3 throws.
					switch(raw)
					{
						case 0:
						{
							streamAction = global::Garvevik.Types.StreamAction.STREAM_ACTION_START;
							break;
						}
						case 1:
						{
							streamAction = global::Garvevik.Types.StreamAction.STREAM_ACTION_STOP;
							break;
						}
						case 2:
						{
							streamAction = global::Garvevik.Types.StreamAction.STREAM_ACTION_PAUSE;
							break;
						}
						default:
						{
							reader.ThrowEnumException(typeof(global::Garvevik.Types.StreamAction), raw);
							streamAction = default(global::Garvevik.Types.StreamAction);
							break;
						}
					}
					action = streamAction;
					break;
				}
				default:
				{
					reader.SkipField();
					break;
				}
			}
		// The new pair carries the last key and action read. A repeated field 1 or 2 overwrites
		// the earlier one.
		pair = new KeyValuePair<global::Garvevik.Types.DecodeStreamId, global::Garvevik.Types.StreamAction>(key, action);
		
		return pair;
	}
}
