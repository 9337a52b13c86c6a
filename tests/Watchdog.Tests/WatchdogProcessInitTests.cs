using System;
using System.Threading;
using Utilities.Device;
using Xunit;

namespace Watchdog.Tests
{
	public class WatchdogProcessInitTests
	{
		[Fact]
		public void IsAliveWithinTheStepTimeAndCompletedAfterComplete()
		{
			var init = new WatchdogProcessInit();

			init.StartStep(TimeSpan.FromMilliseconds(300));
			Assert.True(init.IsAlive);
			Thread.Sleep(400);
			Assert.False(init.IsAlive);

			// A new step gives new time.
			init.StartStep(TimeSpan.FromSeconds(5));
			Assert.True(init.IsAlive);

			Assert.False(init.InitCompleted);
			init.Complete();
			Assert.True(init.InitCompleted);
		}
	}
}
