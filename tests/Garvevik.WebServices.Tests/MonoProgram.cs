using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Unix.Native;
using Xunit;

namespace Garvevik.WebServices.Tests
{
	/// <summary>
	/// A program of the test's output folder (the device process or its web service host), run
	/// under Mono as a user starts it. The encoder and decoder test projects compile this file
	/// too: their Encoder and Decoder are device processes reached over their IPC channel.
	/// </summary>
	internal class MonoProgram : IDisposable
	{
		private readonly Process process;

		static MonoProgram()
		{
			// The device OS tools the programs call are the stand-ins, in the place the code names.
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
			Directory.CreateDirectory("/rw/firmware");
		}

		/// <summary>Starts the program with the environment variables given as NAME=value.</summary>
		protected MonoProgram(string program, params string[] environment)
		{
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, program) + "\"") { UseShellExecute = false };
			foreach (var variable in environment.Select(v => v.Split(new[] { '=' }, 2)))
			{
				start.EnvironmentVariables[variable[0]] = variable[1];
			}
			process = Process.Start(start);
		}

		public static string Folder
		{
			get { return Path.GetDirectoryName(new Uri(typeof(MonoProgram).Assembly.CodeBase).LocalPath); }
		}

		public int Pid
		{
			get { return process.Id; }
		}

		public bool HasExited
		{
			get { return process.HasExited; }
		}

		/// <summary>Starts the program with the environment variables given as NAME=value.</summary>
		public static MonoProgram Start(string program, params string[] environment)
		{
			return new MonoProgram(program, environment);
		}

		/// <summary>Starts a device process and waits for its remoting ready file.</summary>
		public static MonoProgram StartDevice(string program)
		{
			var device = Start(program);
			device.WaitForReadyFile(program);
			return device;
		}

		/// <summary>
		/// Waits for the remoting ready file of this device process, just started; the name is how
		/// a failure names the process.
		/// </summary>
		protected void WaitForReadyFile(string name)
		{
			// A ready file left by an earlier process of the same id would pass for this one's.
			File.Delete("/tmp/DeviceRemotingReady." + Pid);
			Assert.True(WaitFor(() => File.Exists("/tmp/DeviceRemotingReady." + Pid) || HasExited, 30), "no ready file");
			Assert.False(HasExited, name + " ended at start");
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
}
