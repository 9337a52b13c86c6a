using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using Garvevik.Device.Types;
using Garvevik.Types;
using Garvevik.WebServices.Tests;

namespace Garvevik.Device.Tests
{
	/// <summary>
	/// Garvevik.Encoder.exe run under Mono from the test's output folder, as a user starts it,
	/// reached over its IPC channel the way the DebugTool and the web service host reach it.
	/// </summary>
	internal sealed class Encoder : MonoProgram
	{
		public const string Url = "ipc://MatroxRemoteEncoderServerIpc/MatroxRemoteEncoderServer.rem";
		public const string SettingsFile = "/rw/config/Encoder.Settings.bin";
		public const string PidFile = "/tmp/Encoder_pid";

		static Encoder()
		{
			// A server side, so the encoder can call back the event handlers of this process.
			var properties = new Hashtable { { "name", "GarvevikDeviceTests" }, { "portName", "GarvevikDeviceTests." + Process.GetCurrentProcess().Id } };
			var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
			ChannelServices.RegisterChannel(new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);
		}

		private Encoder()
			: base("Garvevik.Encoder.exe")
		{
		}

		public IRemoteEncoderServer Remote
		{
			get { return ((IRemoteEncoderServerFactory)Activator.GetObject(typeof(IRemoteEncoderServerFactory), Url)).Instance; }
		}

		/// <summary>Starts the encoder and waits for its remoting ready file.</summary>
		public static Encoder Start()
		{
			var encoder = new Encoder();
			encoder.WaitForReadyFile("the encoder");
			return encoder;
		}
	}

	/// <summary>
	/// Receives the encoder's events in this process.
	/// </summary>
	public sealed class Listener : DeviceListener<EncoderInfoData, EncoderStatistics>
	{
	}
}
