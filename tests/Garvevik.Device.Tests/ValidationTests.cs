using System.Linq;
using Garvevik.Types;
using Xunit;

namespace Garvevik.Device.Tests
{
	public class ValidationTests
	{
		[Fact]
		public void EachMissingPartOfTheBaseSettingsIsReportedOnItsOwn()
		{
			var settings = new EncoderSettingsData();
			Assert.Empty(DeviceBase.ValidateBase(settings, ResultValue.ErrorInvalidParamReceived, "(Received)"));

			settings.HdmiAudioOut = null;
			settings.RS232Settings = null;
			settings.HdmiDisplay.Procamps = null;

			ResultCollection results = DeviceBase.ValidateBase(settings, ResultValue.ErrorInternalComponent, "(Internal)");

			Assert.Equal(new[] { ResultSource.Settings, ResultSource.VideoDisplay, ResultSource.SerialPort }, results.Select(result => result.Source).ToArray());
			Assert.All(results, result => Assert.Equal(ResultValue.ErrorInternalComponent, result.Value));
			Assert.All(results, result => Assert.EndsWith("(Internal)", result.Details));
		}
	}
}
