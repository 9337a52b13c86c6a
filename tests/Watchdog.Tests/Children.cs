using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Matrox.Watchdog;
using Utilities.Device;

namespace Watchdog.Tests
{
	/// <summary>
	/// Child processes for the watchdog to watch: shell scripts with unique names, so that the
	/// watchdog's look-up by name finds only them.
	/// </summary>
	internal static class Children
	{
		private const string Folder = "/tmp/WatchdogTests";

		public const string LongRunning = "while :; do sleep 1; done";

		/// <summary>Writes an executable script and returns its path; its file name is the process name.</summary>
		public static string Script(string body)
		{
			Directory.CreateDirectory(Folder);
			string path = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".sh");
			File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
			using (Process chmod = Process.Start("/bin/chmod", "+x " + path))
			{
				chmod.WaitForExit();
			}

			return path;
		}

		public static int? Pid(string path)
		{
			return DeviceHelper.GetProcessIdFromName(Path.GetFileName(path));
		}

		public static SolvitraWatchdogConfig Config(string path, int priority, int interval, int timeout, int exitTimeout)
		{
			return new SolvitraWatchdogConfig
			{
				Name = "Test" + priority + Path.GetFileName(path),
				MonitoredProcessPath = path,
				MonitoredProcessName = Path.GetFileName(path),
				Priority = priority,
				Interval = interval,
				Timeout = timeout,
				ExitTimeout = exitTimeout,
			};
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

				Thread.Sleep(50);
			}

			return true;
		}

		public static void Kill(string path)
		{
			int? pid = Pid(path);
			if (pid.HasValue)
			{
				using (Process process = Process.GetProcessById(pid.Value))
				{
					process.Kill();
				}
			}
		}
	}
}
