using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Text;
using Garvevik.Device.Tests;
using Garvevik.Device.Types;
using Garvevik.Types;
using Garvevik.WebServices.Tests;

namespace Garvevik.Decoder.Tests
{
	/// <summary>
	/// Garvevik.Decoder.exe run under Mono from the test's output folder, as a user starts it,
	/// reached over its IPC channel the way the DebugTool and the web service host reach it.
	/// </summary>
	internal sealed class Decoder : MonoProgram
	{
		public const string Url = "ipc://MatroxRemoteDecoderServerIpc/MatroxRemoteDecoderServer.rem";
		public const string SettingsFile = "/rw/config/Decoder.Settings.bin";
		public const string PidFile = "/tmp/Decoder_pid";

		static Decoder()
		{
			// A server side, so the decoder can call back the event handlers of this process.
			var properties = new Hashtable { { "name", "GarvevikDecoderTests" }, { "portName", "GarvevikDecoderTests." + Process.GetCurrentProcess().Id } };
			var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
			ChannelServices.RegisterChannel(new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);
		}

		private Decoder()
			: base("Garvevik.Decoder.exe")
		{
		}

		public IRemoteDecoderServer Remote
		{
			get { return ((IRemoteDecoderServerFactory)Activator.GetObject(typeof(IRemoteDecoderServerFactory), Url)).Instance; }
		}

		/// <summary>Starts the decoder and waits for its remoting ready file.</summary>
		public static Decoder Start()
		{
			var decoder = new Decoder();
			decoder.WaitForReadyFile("the decoder");
			return decoder;
		}

		/// <summary>
		/// A movie file as the board reads it: an ftyp box, and a moov box with the duration in
		/// its mvhd and one video track.
		/// </summary>
		public static byte[] Mp4(uint durationMilliseconds)
		{
			byte[] mvhd = new byte[100];
			BigEndian(mvhd, 12, 1000);
			BigEndian(mvhd, 16, durationMilliseconds);
			byte[] hdlr = new byte[25];
			Encoding.ASCII.GetBytes("vide").CopyTo(hdlr, 8);

			using (var stream = new MemoryStream())
			{
				Box(stream, "ftyp", Encoding.ASCII.GetBytes("isom\0\0\x02\0"));
				Box(stream, "moov", Concat(Box("mvhd", mvhd), Box("trak", Box("mdia", Box("hdlr", hdlr)))));
				return stream.ToArray();
			}
		}

		private static byte[] Box(string type, byte[] payload)
		{
			using (var stream = new MemoryStream())
			{
				Box(stream, type, payload);
				return stream.ToArray();
			}
		}

		private static void Box(Stream stream, string type, byte[] payload)
		{
			byte[] header = new byte[8];
			BigEndian(header, 0, (uint)(8 + payload.Length));
			Encoding.ASCII.GetBytes(type).CopyTo(header, 4);
			stream.Write(header, 0, header.Length);
			stream.Write(payload, 0, payload.Length);
		}

		private static byte[] Concat(byte[] first, byte[] second)
		{
			return first.Concat(second).ToArray();
		}

		private static void BigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}
	}

	/// <summary>
	/// Receives the decoder's events in this process.
	/// </summary>
	public sealed class Listener : DeviceListener<DecoderInfoData, DecoderStatistics>
	{
	}
}
