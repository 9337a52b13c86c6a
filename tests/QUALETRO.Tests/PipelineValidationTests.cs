using System;
using System.Linq;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.Extensions;
using Xunit;
using Pipeline = QUALETRO.Types.Decoder.Pipeline;
using PixelFormat = QUALETRO.Types.Decoder.PixelFormat;
using PipelineViolation = QUALETRO.Types.Decoder.PipelineViolation;
using PipelineViolationsException = QUALETRO.Types.Decoder.PipelineViolationsException;

namespace QUALETRO.Tests
{
	/// <summary>
	/// The checks the decoder runs on a pipeline it is given: unfreeze, prune, validate, freeze.
	/// </summary>
	public class PipelineValidationTests
	{
		internal static Pipeline NewStreamPipeline(out LocalVideoOut videoOut)
		{
			var pipeline = new Pipeline();
			pipeline.Modules.Add(new PipelineSettings());

			videoOut = new LocalVideoOut { Settings = new LocalVideoOutSettings { Enable = true, OutputIndex = 0 } };
			var layout = new VideoLayout();
			var panel = new VideoPanel();
			var decoder = new QUALETRO.Types.Decoder.Decoder();
			var receiver = new NetReceiver<NetReceiverSettingsRTSP>();
			receiver.Settings.Uri = new Uri("rtsp://127.0.0.1:3049/S0");
			var audioOut = new LocalAudioOut { Settings = new LocalAudioOutSettings { Enable = true, OutputIndex = 0 } };

			foreach (IModule m in new IModule[] { videoOut, layout, panel, decoder, receiver, audioOut })
				pipeline.Modules.Add(m);

			pipeline.Connect(layout, videoOut);
			pipeline.Connect(panel, layout);
			pipeline.Connect(decoder, panel);
			pipeline.Connect(decoder, audioOut);
			pipeline.Connect(receiver, decoder);
			return pipeline;
		}

		private static PipelineViolation[] CheckAsTheServiceDoes(Pipeline pipeline)
		{
			pipeline.FreezeForSerialization();
			pipeline.UnfreezeFromSerialization();
			pipeline.Prune();
			var violations = pipeline.Validate().ToArray();
			pipeline.FreezeForSerialization();
			return violations;
		}

		[Fact]
		public void AValidStreamPipelinePassesAndKeepsItsModules()
		{
			var pipeline = NewStreamPipeline(out _);

			Assert.Empty(CheckAsTheServiceDoes(pipeline));
			Assert.Equal(7, pipeline.Modules.Count);
		}

		[Fact]
		public void ABrokenRuleIsReportedWithItsModulesAndBecomesTheResponseStatus()
		{
			var pipeline = NewStreamPipeline(out var videoOut);
			videoOut.Settings.PixelFormatModeOperation = PixelFormatModeOperation.UseExplicitPixelFormat;
			videoOut.Settings.ForcedVideoOutMode = new VideoOutMode { PixelFormat = PixelFormat.YUV400_8bits };

			var violations = CheckAsTheServiceDoes(pipeline);

			var violation = Assert.Single(violations);
			Assert.Equal("The pixel format 4:0:0 is not supported with a LocalVideoOut.", violation.Message);
			Assert.Equal(new[] { videoOut.ModuleID }, violation.ModuleIDs);

			var status = new PipelineViolationsException(violations).ToResponseStatus();
			Assert.Equal(nameof(PipelineViolationsException), status.ErrorCode);
			Assert.Equal(violation.Message, Assert.Single(status.Errors).ErrorCode);
		}

		[Fact]
		public void AnUndefinedPixelFormatIsReportedAsInvalid()
		{
			var pipeline = NewStreamPipeline(out var videoOut);
			videoOut.Settings.PixelFormatModeOperation = PixelFormatModeOperation.UseExplicitPixelFormat;
			videoOut.Settings.ForcedVideoOutMode = new VideoOutMode { PixelFormat = (PixelFormat)5 };

			Assert.Equal("The pixel format in invalid.", Assert.Single(CheckAsTheServiceDoes(pipeline)).Message);
		}

		[Fact]
		public void ANullModuleIsReportedAsAViolation()
		{
			var pipeline = NewStreamPipeline(out _);
			pipeline.Modules.Insert(0, null);

			Assert.Equal("Pipeline contains null reference module (may be a deserialisation issue)", Assert.Single(CheckAsTheServiceDoes(pipeline)).Message);
		}

		[Fact]
		public void ALinkAModuleRefusesBreaksTheConnectionConstraint()
		{
			var pipeline = NewStreamPipeline(out var videoOut);
			var decoder = pipeline.Modules.OfType<QUALETRO.Types.Decoder.Decoder>().Single();
			pipeline.Disconnect(decoder, pipeline.Modules.OfType<VideoPanel>().Single());
			decoder.Outs.Add(videoOut);

			var violations = pipeline.Validate().Select(p => p.Message).ToArray();

			Assert.Contains("A module connections must respect the CanConnect constrainst", violations);
			Assert.Contains("A module connections must be reciprocal (in both directions)", violations);
		}

		[Fact]
		public void PruningDropsTheChainsThatLeadNowhere()
		{
			// Without its video output, the layout leads nowhere, and the audio output on the
			// same port loses its pair: the whole chain back to the receiver goes.
			var pipeline = NewStreamPipeline(out var videoOut);
			pipeline.DisconnectAndRemove(videoOut);

			pipeline.Prune();

			Assert.IsType<PipelineSettings>(Assert.Single(pipeline.Modules));
		}

		[Fact]
		public void PruningKeepsAnAudioOutputAboveThePairedPorts()
		{
			var pipeline = NewStreamPipeline(out var videoOut);
			var audioOut = pipeline.Modules.OfType<LocalAudioOut>().Single();
			audioOut.Settings.OutputIndex = 4;
			pipeline.DisconnectAndRemove(videoOut);

			pipeline.Prune();

			Assert.Contains(audioOut, pipeline.Modules);
			Assert.Contains(pipeline.Modules, p => p is QUALETRO.Types.Decoder.Decoder);
			Assert.DoesNotContain(pipeline.Modules, p => p is VideoLayout);
			Assert.Empty(pipeline.Validate());
		}
	}
}
