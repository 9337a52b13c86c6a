using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Text;
using System.Threading;
using Garvevik.Device.Types;
using Garvevik.Types;
using Mono.Unix.Native;
using Xunit;

namespace Garvevik.Decoder.Tests
{
	/// <summary>
	/// Garvevik.Decoder.exe run under Mono from the test's output folder, as a user starts it,
	/// reached over its IPC channel the way the DebugTool and the web service host reach it.
	/// </summary>
	internal sealed class Decoder : IDisposable
	{
		public const string Url = "ipc://MatroxRemoteDecoderServerIpc/MatroxRemoteDecoderServer.rem";
		public const string SettingsFile = "/rw/config/Decoder.Settings.bin";
		public const string PidFile = "/tmp/Decoder_pid";

		private readonly Process process;

		static Decoder()
		{
			// The device OS tools the decoder calls are the stand-ins, in the place the code names.
			// A tool already there as it is stays: another test run may be running it.
			foreach (string tool in Directory.GetFiles(Path.Combine(Folder, "stubs")))
			{
				string target = Path.Combine("/usr/local/bin", Path.GetFileName(tool));
				if (!File.Exists(target) || !File.ReadAllBytes(target).SequenceEqual(File.ReadAllBytes(tool)))
				{
					File.Copy(tool, target, true);
				}

				Syscall.chmod(target, FilePermissions.ACCESSPERMS);
			}

			Directory.CreateDirectory("/rw/config");
			Directory.CreateDirectory("/rw/logs");

			// A server side, so the decoder can call back the event handlers of this process.
			var properties = new Hashtable { { "name", "GarvevikDecoderTests" }, { "portName", "GarvevikDecoderTests." + Process.GetCurrentProcess().Id } };
			var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
			ChannelServices.RegisterChannel(new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);
		}

		private Decoder(Process process)
		{
			this.process = process;
		}

		public static string Folder
		{
			get { return Path.GetDirectoryName(new Uri(typeof(Decoder).Assembly.CodeBase).LocalPath); }
		}

		public int Pid
		{
			get { return process.Id; }
		}

		public IRemoteDecoderServer Remote
		{
			get { return ((IRemoteDecoderServerFactory)Activator.GetObject(typeof(IRemoteDecoderServerFactory), Url)).Instance; }
		}

		/// <summary>Starts the decoder and waits for its remoting ready file.</summary>
		public static Decoder Start()
		{
			var decoder = new Decoder(Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "Garvevik.Decoder.exe") + "\"") { UseShellExecute = false }));
			Assert.True(WaitFor(() => File.Exists("/tmp/DeviceRemotingReady." + decoder.Pid) || decoder.process.HasExited, 30), "no ready file");
			Assert.False(decoder.process.HasExited, "the decoder ended at start");
			return decoder;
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
	public sealed class Listener : MarshalByRefObject
	{
		public readonly BlockingCollection<DecoderInfoData> Infos = new BlockingCollection<DecoderInfoData>();
		public readonly BlockingCollection<DecoderStatistics> Statistics = new BlockingCollection<DecoderStatistics>();

		public void OnInfoChanged(object sender, InfoChangedEventArgs e)
		{
			Infos.Add((DecoderInfoData)e.Info);
		}

		public void OnStatisticsCreated(object sender, StatisticsCreatedEventArgs e)
		{
			Statistics.Add((DecoderStatistics)e.Statistics);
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
