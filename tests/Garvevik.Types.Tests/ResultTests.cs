using Garvevik.Types;
using Xunit;

namespace Garvevik.Types.Tests
{
	public class ResultTests
	{
		const string Serial = "SN0001";

		[Fact]
		public void NestingKeepsTheInnerResultAndMapsLowLevelErrors()
		{
			var failed = new LowLevelResult(Serial, LowLevelErrorCode.FailBadParameter, ResultSource.VideoCapture);
			var ok = new LowLevelResult(Serial, LowLevelErrorCode.OK, ResultSource.VideoCapture);

			DeviceResult outer = failed.NestInDeviceResult(ResultSource.AmxDuetApiHandling);
			LowLevelResult lowOuter = failed.NestInLowLevelResult(ResultSource.Capture);

			Assert.Equal(ResultValue.DeviceErrorInternalBoardError, outer.Value);
			Assert.Same(failed, outer.InnerResult);
			Assert.Equal(Serial, outer.SerialNumber);
			Assert.Equal(ResultSource.AmxDuetApiHandling, outer.Source);
			Assert.Equal(LowLevelErrorCode.FailBadParameter, lowOuter.Error);
			Assert.False(lowOuter.IsSuccess);
			Assert.True(ok.NestInDeviceResult(ResultSource.Encoding).IsSuccess);
			Assert.True(new DeviceResult(Serial, ResultValue.Ok, ResultSource.WebService).NestInDeviceResult(ResultSource.Settings).IsSuccess);
			Assert.True(new LowLevelResult(Serial, LowLevelErrorCode.None, ResultSource.InternalState).IsSuccess);
		}

		[Fact]
		public void CollectionTellsSuccessFromFailure()
		{
			var success = new DeviceResult(Serial, ResultValue.Success, ResultSource.Settings);
			var failure = new DeviceResult(Serial, ResultValue.Failure, ResultSource.Settings);
			var mixed = new ResultCollection(success);
			mixed.Add(failure);
			var failures = new ResultCollection(failure);
			var empty = new ResultCollection();

			Assert.True(mixed.IsSuccessPresent());
			Assert.True(mixed.IsFailurePresent());
			Assert.False(mixed.IsCompleteSuccess());
			Assert.False(mixed.IsTotalFailure());
			Assert.False(failures.IsSuccessPresent());
			Assert.True(failures.IsTotalFailure());
			Assert.True(empty.IsSuccessPresent());
			Assert.False(empty.IsFailurePresent());
			Assert.Equal("Success", new ResultCollection(success).ToString());
		}
	}
}
