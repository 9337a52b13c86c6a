/*
 * Converts three device types to and from the protocol buffers wire format through protobuf-net's
 * ProtoWriter and ProtoReader. Each Write overload rejects subclasses, then writes only the
 * members that are not null or zero, under fixed field numbers. Each Read overload loops over
 * field headers, creates the target object lazily, and skips field numbers it does not know.
 * Nested objects are framed as sub-items whose StartSubItem and EndSubItem calls must pair in
 * order. The UserRepository reader builds its list by calling the UserCredential reader once per
 * element.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using global::Garvevik.Device.Types;
using global::System.IO;
using global::System.Text;

public sealed partial class GarvevikDeviceTypesSerializer: TypeModel
{
	#region Fields

	/// <summary>
	/// Static and readonly, so one dictionary is shared by every instance of this model. Its
	/// entries can still change after type initialization.
	/// </summary>
	private static readonly Dictionary<Type,int> knownTypes;

	#endregion

	#region Static Methods
	private static void Write(Garvevik.Device.Types.InternalDeviceSettingsData instance, ProtoWriter writer)
	{
		var type  = instance.GetType();
		// Only the exact type is accepted, since the members written below cover this class alone.
		// A derived object throws here and is never partly written.
		if (type != typeof(global::Garvevik.Device.Types.InternalDeviceSettingsData))
		{
			ThrowUnexpectedSubtype(typeof(global::Garvevik.Device.Types.InternalDeviceSettingsData), type);
		}
		var tmp0 = instance.PublicSettings;
		// A null member writes nothing at all, so reading the data back leaves that property as it
		// was.
		if (tmp0 != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			// The token returned here must be passed to the matching EndSubItem after the nested
			// write. The writer needs it to close the length-prefixed block.
			var token0 = ProtoWriter.StartSubItem(tmp0, writer);
			Write(tmp0, writer);
			ProtoWriter.EndSubItem(token0, writer);
		}
		var tmp1 = instance.ExtraData;
		if (tmp1 != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			var token1 = ProtoWriter.StartSubItem(tmp1, writer);
			Write(tmp1, writer);
			ProtoWriter.EndSubItem(token1, writer);
		}
	}

	/// <summary>
	/// The instance may be null or an existing object to merge into. The loop stops when
	/// ReadFieldHeader returns zero at the end of the current sub-item or stream.
	/// </summary>
	private static Garvevik.Device.Types.InternalDeviceSettingsData Read(Garvevik.Device.Types.InternalDeviceSettingsData instance, ProtoReader reader)
	{
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
				case 1:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.InternalDeviceSettingsData();
						// NoteObject registers the new object with the reader as soon as it
						// exists, before any nested read runs.
						ProtoReader.NoteObject(instance, reader);
					}
					var tmp = instance.PublicSettings;
					var token0 = ProtoReader.StartSubItem(reader);
					// The current value is passed in so the nested read can merge into it rather
					// than replace it.
					var tmp0 = Read(tmp, reader);
					ProtoReader.EndSubItem(token0, reader);
					var value0 = tmp0;
					// A null result leaves the existing property untouched.
					if (value0 != null)
					{
						instance.PublicSettings = value0;
					}
					continue;
				}
				case 2:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.InternalDeviceSettingsData();
						ProtoReader.NoteObject(instance, reader);
					}
					var tmp = instance.ExtraData;
					var token1 = ProtoReader.StartSubItem(reader);
					var tmp1 = Read(tmp, reader);
					ProtoReader.EndSubItem(token1, reader);
					var value1 = tmp1;
					if (value1 != null)
					{
						instance.ExtraData = value1;
					}
					continue;
				}
				default:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.InternalDeviceSettingsData();
						ProtoReader.NoteObject(instance, reader);
					}
					// Unknown field numbers are skipped, so data carrying extra fields still
					// loads. The instance is created first, so a message with only unknown fields
					// still yields an object.
					reader.SkipField();
					continue;
				}
			}
		}
		// An empty message runs no loop iteration, and this still returns a fresh object rather
		// than null.
		if (instance == null)
		{
			instance = new global::Garvevik.Device.Types.InternalDeviceSettingsData();
			ProtoReader.NoteObject(instance, reader);
		}
		return instance;
	}

	private static void Write(Garvevik.Device.Types.UserCredential instance, ProtoWriter writer)
	{
		var type  = instance.GetType();
		if (type != typeof(global::Garvevik.Device.Types.UserCredential))
		{
			ThrowUnexpectedSubtype(typeof(global::Garvevik.Device.Types.UserCredential), type);
		}
		var tmp0 = instance.Id;
		// An Id of 0 is omitted. For example, Id = 0 writes no bytes for field 1, and reading
		// leaves Id at its default.
		if (tmp0 != default(int))
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			var value0 = tmp0;
			ProtoWriter.WriteInt32(value0, writer);
		}
		var tmp1 = instance.UserName;
		if (tmp1 != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			var value1 = tmp1;
			ProtoWriter.WriteString(value1, writer);
		}
		var tmp2 = instance.PasswordHash;
		if (tmp2 != null)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
			var value2 = tmp2;
			ProtoWriter.WriteString(value2, writer);
		}
		var tmp3 = instance.Salt;
		if (tmp3 != null)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
			var value3 = tmp3;
			ProtoWriter.WriteString(value3, writer);
		}
		var tmp4 = instance.DigestHa1Hash;
		if (tmp4 != null)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
			var value4 = tmp4;
			ProtoWriter.WriteString(value4, writer);
		}
		var tmp5 = instance.DisplayName;
		if (tmp5 != null)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
			var value5 = tmp5;
			ProtoWriter.WriteString(value5, writer);
		}
		var tmp6 = instance.Role;
		// A role equal to default(UserRole) is not written, so it comes back as that default.
		if (tmp6 != default(global::Garvevik.Types.UserRole))
		{
			ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
			var value6 = tmp6;
			// Each named role maps to a fixed wire number (Operator writes 2) whatever the enum's
			// underlying values are. Any other value throws.
			switch (value6)
			{
				case global::Garvevik.Types.UserRole.Anonymous:
				{
					ProtoWriter.WriteInt32((int)0, writer);
					break;
				}
				case global::Garvevik.Types.UserRole.Default:
				{
					ProtoWriter.WriteInt32((int)1, writer);
					break;
				}
				case global::Garvevik.Types.UserRole.Operator:
				{
					ProtoWriter.WriteInt32((int)2, writer);
					break;
				}
				case global::Garvevik.Types.UserRole.Admin:
				{
					ProtoWriter.WriteInt32((int)3, writer);
					break;
				}
				default: ProtoWriter.ThrowEnumException(writer, value6); break;
			}
		}
	}

	private static Garvevik.Device.Types.UserCredential Read(Garvevik.Device.Types.UserCredential instance, ProtoReader reader)
	{
		// Declared outside the loop and overwritten on each field 7 before it is assigned, so the
		// last role in the data wins.
		global::Garvevik.Types.UserRole tmp0 = default(global::Garvevik.Types.UserRole);
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
				case 1:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.UserCredential();
						ProtoReader.NoteObject(instance, reader);
					}
					int value0;
					value0 = reader.ReadInt32();
					instance.Id = value0;
					continue;
				}
				case 2:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.UserCredential();
						ProtoReader.NoteObject(instance, reader);
					}
					string value1;
					value1 = reader.ReadString();
					if (value1 != null)
					{
						instance.UserName = value1;
					}
					continue;
				}
				case 3:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.UserCredential();
						ProtoReader.NoteObject(instance, reader);
					}
					string value2;
					value2 = reader.ReadString();
					if (value2 != null)
					{
						instance.PasswordHash = value2;
					}
					continue;
				}
				case 4:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.UserCredential();
						ProtoReader.NoteObject(instance, reader);
					}
					string value3;
					value3 = reader.ReadString();
					if (value3 != null)
					{
						instance.Salt = value3;
					}
					continue;
				}
				case 5:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.UserCredential();
						ProtoReader.NoteObject(instance, reader);
					}
					string value4;
					value4 = reader.ReadString();
					if (value4 != null)
					{
						instance.DigestHa1Hash = value4;
					}
					continue;
				}
				case 6:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.UserCredential();
						ProtoReader.NoteObject(instance, reader);
					}
					string value5;
					value5 = reader.ReadString();
					if (value5 != null)
					{
						instance.DisplayName = value5;
					}
					continue;
				}
				case 7:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.UserCredential();
						ProtoReader.NoteObject(instance, reader);
					}
					var helperEnumValue6 =  reader.ReadInt32();
					switch (helperEnumValue6)
					{
						case (int)0: tmp0 = global::Garvevik.Types.UserRole.Anonymous; break;
						case (int)1: tmp0 = global::Garvevik.Types.UserRole.Default; break;
						case (int)2: tmp0 = global::Garvevik.Types.UserRole.Operator; break;
						case (int)3: tmp0 = global::Garvevik.Types.UserRole.Admin; break;
						// An unmapped wire value, for example 7, throws instead of producing an
						// undefined role.
						default: reader.ThrowEnumException(typeof(global::Garvevik.Types.UserRole), helperEnumValue6); break;
					}
					var value6 =  tmp0;
					instance.Role = value6;
					continue;
				}
				default:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.UserCredential();
						ProtoReader.NoteObject(instance, reader);
					}
					reader.SkipField();
					continue;
				}
			}
		}
		if (instance == null)
		{
			instance = new global::Garvevik.Device.Types.UserCredential();
			ProtoReader.NoteObject(instance, reader);
		}
		return instance;
	}

	private static void Write(Garvevik.Device.Types.UserRepository instance, ProtoWriter writer)
	{
		var type  = instance.GetType();
		if (type != typeof(global::Garvevik.Device.Types.UserRepository))
		{
			ThrowUnexpectedSubtype(typeof(global::Garvevik.Device.Types.UserRepository), type);
		}
		var tmp0 = instance.Users;
		if (tmp0 != null)
		{
			// Each element is written as its own field 1 entry, not as a packed block. Null and
			// empty lists both write nothing.
			var tmp0Iterator = tmp0.GetEnumerator();
			while (tmp0Iterator.MoveNext())
			{
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				var token0 = ProtoWriter.StartSubItem(tmp0Iterator.Current, writer);
				Write(tmp0Iterator.Current, writer);
				ProtoWriter.EndSubItem(token0, writer);
			}
		}
	}

	private static Garvevik.Device.Types.UserRepository Read(Garvevik.Device.Types.UserRepository instance, ProtoReader reader)
	{
		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
				case 1:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.UserRepository();
						ProtoReader.NoteObject(instance, reader);
					}
					var tmp = instance.Users;
					var val0 = tmp;
					// An existing list is reused, so elements read here are appended to it. A new
					// list is made only when Users is null.
					if (tmp == null)
					{
						tmp = new global::System.Collections.Generic.List<global::Garvevik.Device.Types.UserCredential>();
					}
					// The do/while consumes every consecutive field 1 entry in one pass.
					// TryReadFieldHeader advances only when the next header carries the same
					// number. A later, non-adjacent field 1 re-enters this case and appends to the
					// same list.
					var fieldNumber = reader.FieldNumber;
					do
					{
						var token0 = ProtoReader.StartSubItem(reader);
						// Each element is read from null, so every entry becomes a new
						// UserCredential.
						var tmp0 = Read((global::Garvevik.Device.Types.UserCredential)null, reader);
						ProtoReader.EndSubItem(token0, reader);
						tmp.Add(tmp0);
					} while (reader.TryReadFieldHeader(fieldNumber));
					// If the existing list was filled in place, val0 becomes null and no
					// assignment happens. Only a newly created list is stored. For example, Users
					// null plus two entries assigns a new two-element list.
					val0 = tmp == val0 ? null : tmp;
					if (val0 != null)
					{
						instance.Users = val0;
					}
					continue;
				}
				default:
				{
					if (instance == null)
					{
						instance = new global::Garvevik.Device.Types.UserRepository();
						ProtoReader.NoteObject(instance, reader);
					}
					reader.SkipField();
					continue;
				}
			}
		}
		// As with the other readers, input with no fields still returns a new, empty repository.
		if (instance == null)
		{
			instance = new global::Garvevik.Device.Types.UserRepository();
			ProtoReader.NoteObject(instance, reader);
		}
		return instance;
	}

	#endregion
}
