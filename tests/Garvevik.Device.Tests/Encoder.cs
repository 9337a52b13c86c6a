using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using Garvevik.Device.Types;
using Garvevik.Types;
using Mono.Unix.Native;
using Xunit;

namespace Garvevik.Device.Tests
{
	/// <summary>
	/// Garvevik.Encoder.exe run under Mono from the test's output folder, as a user starts it,
	/// reached over its IPC channel the way the DebugTool and the web service host reach it.
	/// </summary>
	internal sealed class Encoder : IDisposable
	{
		public const string Url = "ipc://MatroxRemoteEncoderServerIpc/MatroxRemoteEncoderServer.rem";
		public const string SettingsFile = "/rw/config/Encoder.Settings.bin";
		public const string PidFile = "/tmp/Encoder_pid";

		private readonly Process process;

		static Encoder()
		{
			// The device OS tools the encoder calls are the stand-ins, in the place the code names.
			foreach (string tool in Directory.GetFiles(Path.Combine(Folder, "stubs")))
			{
				string target = Path.Combine("/usr/local/bin", Path.GetFileName(tool));
				File.Copy(tool, target, true);
				Syscall.chmod(target, FilePermissions.ACCESSPERMS);
			}

			Directory.CreateDirectory("/rw/config");
			Directory.CreateDirectory("/rw/logs");

			// A server side, so the encoder can call back the event handlers of this process.
			var properties = new Hashtable { { "name", "GarvevikDeviceTests" }, { "portName", "GarvevikDeviceTests." + Process.GetCurrentProcess().Id } };
			var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
			ChannelServices.RegisterChannel(new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);
		}

		private Encoder(Process process)
		{
			this.process = process;
		}

		public static string Folder
		{
			get { return Path.GetDirectoryName(new Uri(typeof(Encoder).Assembly.CodeBase).LocalPath); }
		}

		public int Pid
		{
			get { return process.Id; }
		}

		public IRemoteEncoderServer Remote
		{
			get { return ((IRemoteEncoderServerFactory)Activator.GetObject(typeof(IRemoteEncoderServerFactory), Url)).Instance; }
		}

		/// <summary>Starts the encoder and waits for its remoting ready file.</summary>
		public static Encoder Start()
		{
			var encoder = new Encoder(Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "Garvevik.Encoder.exe") + "\"") { UseShellExecute = false }));
			Assert.True(WaitFor(() => File.Exists("/tmp/DeviceRemotingReady." + encoder.Pid) || encoder.process.HasExited, 30), "no ready file");
			Assert.False(encoder.process.HasExited, "the encoder ended at start");
			return encoder;
		}

		/// <summary>Sends SIGTERM and returns the exit code, or -1 if it did not end in time.</summary>
		public int Stop()
		{
			Syscall.kill(process.Id, Signum.SIGTERM);
			return process.WaitForExit(20000) ? process.ExitCode : -1;
		}

		public void Dispose()
		{
			if (!process.HasExited && Stop() == -1)
			{
				process.Kill();
			}

			process.Dispose();
		}

		public static bool WaitFor(Func<bool> condition, double seconds)
		{
			var watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > seconds)
				{
					return false;
				}

				Thread.Sleep(100);
			}

			return true;
		}
	}

	/// <summary>
	/// Receives the encoder's events in this process.
	/// </summary>
	public sealed class Listener : MarshalByRefObject
	{
		public readonly BlockingCollection<EncoderInfoData> Infos = new BlockingCollection<EncoderInfoData>();
		public readonly BlockingCollection<EncoderStatistics> Statistics = new BlockingCollection<EncoderStatistics>();

		public void OnInfoChanged(object sender, InfoChangedEventArgs e)
		{
			Infos.Add((EncoderInfoData)e.Info);
		}

		public void OnStatisticsCreated(object sender, StatisticsCreatedEventArgs e)
		{
			Statistics.Add((EncoderStatistics)e.Statistics);
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>Waits for an item that matches, dropping the others.</summary>
		public static bool WaitFor<T>(BlockingCollection<T> items, Func<T, bool> match, double seconds)
		{
			var watch = Stopwatch.StartNew();
			T item;
			while (items.TryTake(out item, TimeSpan.FromSeconds(Math.Max(0, seconds - watch.Elapsed.TotalSeconds))))
			{
				if (match(item))
				{
					return true;
				}
			}

			return false;
		}
	}
}
