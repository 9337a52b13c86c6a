using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Unix.Native;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garvevik.WebServices.Tests
{
	/// <summary>
	/// A program of the test's output folder (the device process or its web service host), run
	/// under Mono as a user starts it.
	/// </summary>
	internal sealed class MonoProgram : IDisposable
	{
		private readonly Process process;

		static MonoProgram()
		{
			// The device OS tools the programs call are the stand-ins, in the place the code names.
			foreach (string tool in Directory.GetFiles(Path.Combine(Folder, "stubs")))
			{
				string target = Path.Combine("/usr/local/bin", Path.GetFileName(tool));
				File.Copy(tool, target, true);
				Syscall.chmod(target, FilePermissions.ACCESSPERMS);
			}

			Directory.CreateDirectory("/rw/config");
			Directory.CreateDirectory("/rw/logs");
			Directory.CreateDirectory("/rw/firmware");
		}

		private MonoProgram(Process process)
		{
			this.process = process;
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
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, program) + "\"") { UseShellExecute = false };
			foreach (var variable in environment.Select(v => v.Split(new[] { '=' }, 2)))
			{
				start.EnvironmentVariables[variable[0]] = variable[1];
			}
			return new MonoProgram(Process.Start(start));
		}

		/// <summary>Starts a device process and waits for its remoting ready file.</summary>
		public static MonoProgram StartDevice(string program)
		{
			var device = Start(program);
			Assert.True(WaitFor(() => File.Exists("/tmp/DeviceRemotingReady." + device.Pid) || device.HasExited, 30), "no ready file");
			Assert.False(device.HasExited, program + " ended at start");
			return device;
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
