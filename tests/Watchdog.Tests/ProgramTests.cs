using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Xml.Serialization;
using Matrox.Watchdog;
using Xunit;

namespace Watchdog.Tests
{
	/// <summary>
	/// The watchdog program as a user starts it: mono Matrox.Watchdog.exe with /rw/config/Watchdog.Settings.xml,
	/// stopped over remoting.
	/// </summary>
	public class ProgramTests
	{
		private const string SettingsPath = "/rw/config/Watchdog.Settings.xml";
		private const string ManagerUrl = "ipc://IpcWatchdogChannel/SolvitraWatchdogManager";

		static ProgramTests()
		{
			ChannelServices.RegisterChannel(new IpcClientChannel(), false);
		}

		/// <summary>Runs the watchdog with the given settings file content, restoring the file afterwards.</summary>
		private static void RunWatchdog(string settings, Action<Process> whileRunning)
		{
			Directory.CreateDirectory("/rw/config");
			string saved = File.Exists(SettingsPath) ? File.ReadAllText(SettingsPath) : null;
			File.WriteAllText(SettingsPath, settings);

			// Beside the tests, with its libraries (the runner may load the assemblies from a shadow copy).
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Matrox.Watchdog.exe");
			var startInfo = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false };
			using (Process watchdog = Process.Start(startInfo))
			{
				try
				{
					whileRunning(watchdog);
				}
				finally
				{
					if (!watchdog.HasExited)
					{
						watchdog.Kill();
					}

					if (saved == null)
					{
						File.Delete(SettingsPath);
					}
					else
					{
						File.WriteAllText(SettingsPath, saved);
					}
				}
			}
		}

		private static string Settings(params SolvitraWatchdogConfig[] configs)
		{
			var settings = new WatchdogSettings();
			settings.AutoSave = false;
			settings.ConfigList = new SolvitraWatchdogConfigList { ProcessConfigurations = configs };
			using (var stream = new MemoryStream())
			{
				new XmlSerializer(typeof(WatchdogSettings)).Serialize(stream, settings);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		/// <summary>Calls SignalGlobalStop as soon as the watchdog's channel answers.</summary>
		private static void SignalGlobalStop()
		{
			var manager = (SolvitraWatchdogManager)Activator.GetObject(typeof(SolvitraWatchdogManager), ManagerUrl);
			var watch = Stopwatch.StartNew();
			while (true)
			{
				try
				{
					manager.SignalGlobalStop();
					return;
				}
				catch (Exception) when (watch.Elapsed < TimeSpan.FromSeconds(5))
				{
					System.Threading.Thread.Sleep(100);
				}
			}
		}

		[Fact]
		public void StartsTheConfiguredProcessesInPriorityOrderUnlessRunning()
		{
			string first = Children.Script(Children.LongRunning);
			string second = Children.Script(Children.LongRunning);
			string running = Children.Script(Children.LongRunning);
			string settings = Settings(
				Children.Config(second, 2, 1000, 500, 300),
				Children.Config(running, 3, 1000, 500, 300),
				Children.Config(first, 1, 1000, 500, 300));

			using (Process alreadyRunning = Process.Start(new ProcessStartInfo(running) { UseShellExecute = false }))
			{
				try
				{
					RunWatchdog(settings, watchdog =>
					{
						Assert.True(Children.WaitFor(() => Children.Pid(first).HasValue && Children.Pid(second).HasValue, 10));
						Assert.True(Children.Pid(first) < Children.Pid(second));
						Assert.Equal(alreadyRunning.Id, Children.Pid(running));

						SignalGlobalStop();
						Assert.True(watchdog.WaitForExit(10000));
					});
				}
				finally
				{
					alreadyRunning.Kill();
					Children.Kill(first);
					Children.Kill(second);
				}
			}
		}

		[Fact]
		public void GlobalStopOverRemotingEndsTheProcessesAndExits0()
		{
			string child = Children.Script(Children.LongRunning);

			RunWatchdog(Settings(Children.Config(child, 1, 1000, 500, 500)), watchdog =>
			{
				Assert.True(Children.WaitFor(() => Children.Pid(child).HasValue, 10));

				SignalGlobalStop();

				Assert.True(watchdog.WaitForExit(10000));
				Assert.Equal(0, watchdog.ExitCode);
				// No cleanup handshake across processes: killed after ExitTimeout.
				Assert.True(Children.WaitFor(() => !Children.Pid(child).HasValue, 3));
			});
		}

		[Fact]
		public void ABrokenSettingsFileStartsNothingAndKeepsRunning()
		{
			RunWatchdog("<WatchdogSettings><ConfigList><Process>", watchdog =>
			{
				SignalGlobalStop();

				Assert.True(watchdog.WaitForExit(10000));
				Assert.Equal(0, watchdog.ExitCode);
			});
		}
	}
}
