using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Matrox.Watchdog;
using Utilities.Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Watchdog.Tests
{
	/// <summary>
	/// The watchdog's jobs inside this process, through SolvitraWatchdogManager as Program drives it.
	/// </summary>
	public class ManagerTests
	{
		private static SolvitraWatchdogManager StartManager(params SolvitraWatchdogConfig[] configs)
		{
			WatchdogSettings.Instance.AutoSave = false;
			WatchdogSettings.Instance.ConfigList = new SolvitraWatchdogConfigList { ProcessConfigurations = configs };
			var manager = new SolvitraWatchdogManager();
			manager.Start();
			return manager;
		}

		[Fact]
		public void RestartsAWatchedProcessThatDies()
		{
			string child = Children.Script(Children.LongRunning);
			using (SolvitraWatchdogManager manager = StartManager(Children.Config(child, 1, 300, 200, 500)))
			{
				Assert.True(Children.WaitFor(() => Children.Pid(child).HasValue, 3));
				int first = Children.Pid(child).Value;

				Children.Kill(child);

				Assert.True(Children.WaitFor(() => Children.Pid(child).HasValue && Children.Pid(child) != first, 3));
			}

			// Disposing the manager stops the monitoring and ends the process.
			Assert.True(Children.WaitFor(() => !Children.Pid(child).HasValue, 3));
		}

		[Fact]
		public void ResetStopsAndStartsTheWatchedProcessAgain()
		{
			string child = Children.Script(Children.LongRunning);
			using (SolvitraWatchdogManager manager = StartManager(Children.Config(child, 1, 300, 200, 300)))
			{
				Assert.True(Children.WaitFor(() => Children.Pid(child).HasValue, 3));

				// Program's reset: Stop, then Start.
				manager.Stop();
				Assert.True(Children.WaitFor(() => !Children.Pid(child).HasValue, 3));
				manager.Start();

				Assert.True(Children.WaitFor(() => Children.Pid(child).HasValue, 3));
				int started = Children.Pid(child).Value;

				// The new monitoring loop keeps it running, and restarts it when it dies.
				Thread.Sleep(600);
				Assert.Equal(started, Children.Pid(child));
				Children.Kill(child);
				Assert.True(Children.WaitFor(() => Children.Pid(child).HasValue && Children.Pid(child) != started, 3));

				// A stop after the reset stops it as the first one did.
				manager.Stop();
				Assert.True(Children.WaitFor(() => !Children.Pid(child).HasValue, 3));
			}
		}

		[Fact]
		public void AResetAfterTheWatchedProcessEndedStillWatchesIt()
		{
			string child = Children.Script("sleep 1\necho ended");
			using (SolvitraWatchdogManager manager = StartManager(Children.Config(child, 1, 5000, 3000, 200)))
			{
				Assert.True(Children.WaitFor(() => Children.Pid(child).HasValue, 3));
				// It ends on its own, before the Timeout (3 s) that would start it again.
				Assert.True(Children.WaitFor(() => !Children.Pid(child).HasValue, 3));

				// Program's reset. Killing the ended process after ExitTimeout threw on the
				// monitoring thread, which then never ended its loop, and Start ran no new one.
				manager.Stop();
				manager.Start();

				Assert.True(Children.WaitFor(() => Children.Pid(child).HasValue, 3));
				int started = Children.Pid(child).Value;
				Assert.True(Children.WaitFor(() => Children.Pid(child).HasValue && Children.Pid(child) != started, 6));
			}
		}

		[Fact]
		public void DrainsTheOutputOfAChattyProcess()
		{
			string marker = Path.Combine("/tmp/WatchdogTests", Guid.NewGuid().ToString("N") + ".done");
			string child = Children.Script("head -c 1000000 /dev/zero\ntouch " + marker + "\n" + Children.LongRunning);
			using (SolvitraWatchdogManager manager = StartManager(Children.Config(child, 1, 1000, 5000, 300)))
			{
				// Past the pipe's 64 KiB only if the watchdog reads the output.
				Assert.True(Children.WaitFor(() => File.Exists(marker), 5));
			}
		}

		[Fact]
		public void ListenerAnswersAliveRequestsAndCleansUpOnGlobalStop()
		{
			// Named events do not cross processes under Mono: the listener runs here, under the
			// watched process's name.
			string child = Children.Script(Children.LongRunning);
			int aliveRequests = 0;
			bool cleanedUp = false;
			var listener = new WatchdogListener(Path.GetFileName(child), () => cleanedUp = true, () => Interlocked.Increment(ref aliveRequests) > 0);
			var listenerThread = new Thread(listener.Run);
			listenerThread.Start();

			try
			{
				// Rounds are Interval (100 ms) apart when life signs come, Timeout (3 s) apart when not.
				using (SolvitraWatchdogManager manager = StartManager(Children.Config(child, 1, 100, 3000, 3000)))
				{
					Assert.True(Children.WaitFor(() => Children.Pid(child).HasValue, 3));
					Assert.True(Children.WaitFor(() => aliveRequests >= 5, 2));

					manager.SignalGlobalStop();

					Assert.True(listenerThread.Join(TimeSpan.FromSeconds(2)));
					Assert.True(cleanedUp);
				}

				// Cleanup done was seen: the process was not killed after ExitTimeout.
				Assert.True(Children.Pid(child).HasValue);
			}
			finally
			{
				Children.Kill(child);
			}
		}
	}
}
