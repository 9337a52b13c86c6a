using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garvevik.WebServices.Tests
{
	public class HostStartTests
	{
		[Fact]
		public void HostWaitsForTheDeviceThenServesAndEndsOnSigterm()
		{
			File.Delete("/tmp/Encoder_pid");

			using (MonoProgram host = MonoProgram.Start("Garvevik.Encoder.WebServiceHost.exe"))
			{
				Assert.False(MonoProgram.WaitFor(Client.IsServing, 2), "the host serves without the device");

				using (MonoProgram.StartDevice("Garvevik.Encoder.exe"))
				{
					Assert.True(MonoProgram.WaitFor(Client.IsServing, 30), "the host does not serve");

					Assert.Equal(0, host.Stop());
					Assert.False(Client.IsServing());
				}
			}
		}
	}
}
