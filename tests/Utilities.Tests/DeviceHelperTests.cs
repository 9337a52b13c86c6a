using System;
using System.Diagnostics;
using Utilities.Device;
using Xunit;

namespace Utilities.Tests
{
	public class DeviceHelperTests
	{
		[Fact]
		public void RunsAProcessAndWaitsForItsOutput()
		{
			string output, error;
			int exitCode = DeviceHelper.ExecuteProcess("/bin/sh", "-c \"echo out; echo err >&2; exit 3\"", ProcessStartType.Wait, out output, true, out error);

			Assert.Equal(3, exitCode);
			Assert.Equal("out", output.Trim());
			Assert.Equal("err", error.Trim());
		}

		[Fact]
		public void KillsAProcessPastItsTimeout()
		{
			string output, error;
			int exitCode;
			var watch = Stopwatch.StartNew();
			bool endedOnTime = DeviceHelper.ExecuteProcess("/bin/sleep", "30", ProcessStartType.Wait, out output, false, out error, TimeSpan.FromMilliseconds(300), out exitCode);

			Assert.False(endedOnTime);
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
		}

		[Fact]
		public void FindsAProcessByName()
		{
			using (Process sleeper = Process.Start("/bin/sleep", "31.25"))
			{
				try
				{
					Assert.Equal(sleeper.Id, DeviceHelper.GetProcessIdFromName("sleep 31.25"));
					Assert.True(DeviceHelper.IsProcessRunning(sleeper.Id));
					Assert.Null(DeviceHelper.GetProcessIdFromName("no-such-process-name-here"));
				}
				finally
				{
					sleeper.Kill();
				}
			}
		}
	}
}
