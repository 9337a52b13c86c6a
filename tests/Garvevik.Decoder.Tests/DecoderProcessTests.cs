using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Garvevik.Device.Types;
using Garvevik.Types;
using ProtoBuf;
using Xunit;

namespace Garvevik.Decoder.Tests
{
	/// <summary>
	/// The jobs of the decoder process, each with its own Garvevik.Decoder.exe. They share the
	/// pid file, the IPC channel name, the settings file and the media folders, so they run one at
	/// a time.
	/// </summary>
	[Collection("Decoder process")]
	public class DecoderProcessTests
	{
		const string EncoderSettingsFile = "/rw/config/Encoder.Settings.bin";
		const string FailsafeFolder = "/failsafe";

		public DecoderProcessTests()
		{
			File.Delete(Decoder.SettingsFile);
		}

		[Fact]
		public void StartWithoutTestMediaDecodesWritesPidAndReadyFilesServesRemotingAndEndsOnSigterm()
		{
			using (Decoder decoder = Decoder.Start())
			{
				Assert.Equal(decoder.Pid.ToString(), File.ReadAllText(Decoder.PidFile));
				Assert.True(File.Exists("/tmp/DeviceRemotingReady." + decoder.Pid));

				var info = Assert.IsType<DecoderInfoData>(decoder.Remote.GetInfoData());
				Assert.Equal(DecoderState.Stopped, info.State);
				Assert.Equal(DecoderState.Stopped, info.InfoByStreamId[DecodeStreamId.DecodeStream1].State.State);
				Assert.True(info.NetworkStatusByPort.ContainsKey(NetworkPort.Network1));
				var defaults = Assert.IsType<DecoderSettingsData>(decoder.Remote.GetDefaultSettings());
				Assert.Equal(StreamAction.Stop, defaults.ActionByStreamId[DecodeStreamId.DecodeStream1]);
				Assert.True(defaults == decoder.Remote.GetSettingsData());

				Assert.Equal(0, decoder.Stop());
			}
		}

		[Fact]
		public void TestMediaStartsTheLocalPlayerWhichLoopsTheFileAndEndsOnSigterm()
		{
			const string mediaFolder = "/media/mmcblk0";
			bool createdFolder = !Directory.Exists(mediaFolder);
			Directory.CreateDirectory(mediaFolder);
			File.WriteAllBytes(Path.Combine(mediaFolder, "GarvevikTest.mp4"), Decoder.Mp4(1000));

			try
			{
				using (Decoder decoder = Decoder.Start())
				{
					IRemoteDecoderServer remote = decoder.Remote;
					var listener = new Listener();
					remote.InfoChanged += listener.OnInfoChanged;

					// Playing, the end of the track, and playing again.
					Assert.True(Listener.WaitFor(listener.Infos, info => info.State == DecoderState.Started, 10), "not playing");
					Assert.True(Listener.WaitFor(listener.Infos, info => info.State == DecoderState.Stopped, 10), "no end of track");
					Assert.True(Listener.WaitFor(listener.Infos, info => info.State == DecoderState.Started, 10), "not looping");

					// The player has no fail-safe files.
					Assert.Equal(ResultValue.Failure, Assert.Single(remote.BeginFileEdition()).Value);

					remote.InfoChanged -= listener.OnInfoChanged;
					Assert.Equal(0, decoder.Stop());
				}
			}
			finally
			{
				File.Delete(Path.Combine(mediaFolder, "GarvevikTest.mp4"));
				if (createdFolder)
				{
					Directory.Delete(mediaFolder);
				}
			}
		}

		[Fact]
		public void DebugToolShowsDecoderInfoSettingsAndSavedConfiguration()
		{
			using (Decoder decoder = Decoder.Start())
			{
				var settings = (DecoderSettingsData)decoder.Remote.GetSettingsData();
				settings.FriendlyName = "Saved by the decoder";
				settings.StreamDataByStreamId[DecodeStreamId.DecodeStream1].StreamAddress = "udp://239.1.2.3:5000";
				Assert.False(decoder.Remote.SetSettingsData(settings, null).IsFailurePresent());

				bool encoderSaved = File.Exists(EncoderSettingsFile);
				string output = RunDebugTool("2\n1\n2\n5\n0\n");
				encoderSaved |= File.Exists(EncoderSettingsFile);

				Assert.Contains("DeviceType: Decoder", output);
				Assert.Contains("StreamId: DecodeStream1", output);
				Assert.Contains("Fail-safe on: False", output);
				Assert.Contains("Stream address: udp://239.1.2.3:5000", output);
				// The tool shows the encoder's saved file when both devices saved theirs.
				Assert.True(output.Contains("FriendlyName: Saved by the decoder\n") || encoderSaved, output);
			}
		}

		[Fact]
		public void SetSettingsDataWithStreamsDecodesSavesReportsBackKeepsAcrossRestartAndRefusesAnInvalidStream()
		{
			DecoderSettingsData applied;

			using (Decoder decoder = Decoder.Start())
			{
				IRemoteDecoderServer remote = decoder.Remote;
				applied = (DecoderSettingsData)remote.GetSettingsData();
				applied.StreamDataByStreamId[DecodeStreamId.DecodeStream1].StreamAddress = "udp://239.1.2.3:5000";
				applied.StreamDataByStreamId[DecodeStreamId.DecodeStream1].Latency = 300;
				applied.StreamDataByStreamId.Add(DecodeStreamId.DecodeStream2, new DecodeStreamData { StreamAddress = "rtsp://127.0.0.1/live", UseDisplayWindow = true, DisplayWindow = new Bounds(0, 0, 960, 540) });
				applied.ActionByStreamId[DecodeStreamId.DecodeStream1] = StreamAction.Start;
				applied.ActionByStreamId.Add(DecodeStreamId.DecodeStream2, StreamAction.Stop);

				ResultCollection results = remote.SetSettingsData(applied, null);

				Assert.False(results.IsFailurePresent(), results.ToString());
				Assert.True(applied == remote.GetSettingsData());
				Assert.True(Decoder.WaitFor(() => ((DecoderInfoData)remote.GetInfoData()).InfoByStreamId[DecodeStreamId.DecodeStream1].State.State == DecoderState.Decoding, 10), "not decoding");
				var info = (DecoderInfoData)remote.GetInfoData();
				Assert.Equal(DecoderState.Decoding, info.State);
				Assert.Equal("udp://239.1.2.3:5000", info.InfoByStreamId[DecodeStreamId.DecodeStream1].Information.Address);
				Assert.Equal(DecoderState.Stopped, info.InfoByStreamId[DecodeStreamId.DecodeStream2].State.State);
				using (FileStream file = File.OpenRead(Decoder.SettingsFile))
				{
					var saved = (DecoderSettingsData)Serializer.Deserialize<InternalDeviceSettingsData>(file).PublicSettings;
					Assert.Equal("rtsp://127.0.0.1/live", saved.StreamDataByStreamId[DecodeStreamId.DecodeStream2].StreamAddress);
				}

				var invalid = (DecoderSettingsData)remote.GetSettingsData();
				invalid.StreamDataByStreamId[DecodeStreamId.DecodeStream2].StreamAddress = "rtsp://127.0.0.1/" + new string('a', 128);

				Result refused = Assert.Single(remote.SetSettingsData(invalid, null));

				Assert.Equal(ResultValue.ErrorInvalidParamReceived, refused.Value);
				Assert.Equal(ResultSource.Configuration, refused.Source);
				Assert.True(applied == remote.GetSettingsData());
				Assert.Equal(0, decoder.Stop());
			}

			using (Decoder decoder = Decoder.Start())
			{
				IRemoteDecoderServer remote = decoder.Remote;
				var listener = new Listener();
				remote.StaticticsCreated += listener.OnStatisticsCreated;

				Assert.True(applied == remote.GetSettingsData());

				// The saved Start takes effect with the device thread.
				remote.StartDeviceThread();

				Assert.True(Listener.WaitFor(listener.Statistics, statistics => statistics.StatisticsByStreamId.ContainsKey(DecodeStreamId.DecodeStream1) && statistics.StatisticsByStreamId[DecodeStreamId.DecodeStream1].TotalFrameCount > 0, 10), "no stream statistics");
				remote.StaticticsCreated -= listener.OnStatisticsCreated;
			}
		}

		[Fact]
		public void ARunningStreamIsRestartedWithNewDataAndStoppedWhenRemoved()
		{
			using (Decoder decoder = Decoder.Start())
			{
				IRemoteDecoderServer remote = decoder.Remote;
				var settings = (DecoderSettingsData)remote.GetSettingsData();
				settings.StreamDataByStreamId[DecodeStreamId.DecodeStream1].StreamAddress = "udp://239.1.2.3:5000";
				settings.ActionByStreamId[DecodeStreamId.DecodeStream1] = StreamAction.Start;
				Assert.False(remote.SetSettingsData(settings, null).IsFailurePresent());

				settings.StreamDataByStreamId[DecodeStreamId.DecodeStream1].StreamAddress = "udp://239.1.2.4:5000";
				Assert.False(remote.SetSettingsData(settings, null).IsFailurePresent());

				Assert.True(Decoder.WaitFor(() => ((DecoderInfoData)remote.GetInfoData()).InfoByStreamId[DecodeStreamId.DecodeStream1].Information.Address == "udp://239.1.2.4:5000", 10), "not restarted with the new address");

				settings.StreamDataByStreamId.Remove(DecodeStreamId.DecodeStream1);
				settings.ActionByStreamId.Remove(DecodeStreamId.DecodeStream1);
				Assert.False(remote.SetSettingsData(settings, null).IsFailurePresent());

				Assert.True(Decoder.WaitFor(() => ((DecoderInfoData)remote.GetInfoData()).State == DecoderState.Stopped, 10), "still decoding");
				Assert.Empty(((DecoderInfoData)remote.GetInfoData()).InfoByStreamId);
				Assert.Empty(((DecoderSettingsData)remote.GetSettingsData()).StreamDataByStreamId);
			}
		}

		[Fact]
		public void FailSafeFilesAreEditedValidatedAndRemoved()
		{
			bool createdFolder = !Directory.Exists(FailsafeFolder);
			Directory.CreateDirectory(FailsafeFolder);
			foreach (string file in Directory.GetFiles(FailsafeFolder))
			{
				File.Delete(file);
			}

			byte[] movie = Decoder.Mp4(5000);
			File.WriteAllBytes(Path.Combine(FailsafeFolder, "a.mp4"), movie);
			File.WriteAllText(Path.Combine(FailsafeFolder, "b.txt"), "not a movie");

			try
			{
				using (Decoder decoder = Decoder.Start())
				{
					IRemoteDecoderServer remote = decoder.Remote;
					var settings = (DecoderSettingsData)remote.GetSettingsData();
					settings.EnableFailsafe = true;
					settings.FailsafeDelay = 2000;
					Assert.False(remote.SetSettingsData(settings, null).IsFailurePresent());
					Assert.True(((DecoderInfoData)remote.GetInfoData()).FailsafeInfo.Active);

					Assert.True(remote.BeginFileEdition().IsCompleteSuccess());
					Assert.False(((DecoderInfoData)remote.GetInfoData()).FailsafeInfo.Active);

					ResultCollection validation = remote.ValidateFailSafeFiles();
					Assert.Equal(new[] { "a.mp4", "b.txt" }, validation.Select(result => result.Details).ToArray());
					Assert.Equal(new[] { ResultValue.Success, ResultValue.ErrorInvalidParamReceived }, validation.Select(result => result.Value).ToArray());

					Assert.True(remote.RemoveFailSafeFile("b.txt").IsCompleteSuccess());
					Assert.False(File.Exists(Path.Combine(FailsafeFolder, "b.txt")));
					Assert.False(remote.RemoveFailSafeFile("b.txt").IsSuccessPresent());

					Assert.True(remote.EndFileEdition().IsCompleteSuccess());
					DecoderFailsafeInfo failsafe = ((DecoderInfoData)remote.GetInfoData()).FailsafeInfo;
					Assert.True(failsafe.Active);
					Assert.Equal("a.mp4", failsafe.FileName);
					Assert.Equal(movie.Length, failsafe.FileSize);
					Assert.True(failsafe.TotalSize > 0);

					Assert.True(remote.BeginFileEdition().IsCompleteSuccess());
					Assert.True(remote.RemoveAllFailSafeFiles().IsCompleteSuccess());
					Assert.Empty(Directory.GetFiles(FailsafeFolder));
					Assert.Equal(ResultValue.NotFound, Assert.Single(remote.ValidateFailSafeFiles()).Value);
					Assert.True(remote.EndFileEdition().IsCompleteSuccess());
					Assert.False(((DecoderInfoData)remote.GetInfoData()).FailsafeInfo.Active);
				}
			}
			finally
			{
				if (createdFolder)
				{
					Directory.Delete(FailsafeFolder, true);
				}
			}
		}

		static string RunDebugTool(string input)
		{
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Decoder.Folder, "DebugTool.exe") + "\"")
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
			};

			using (Process debugTool = Process.Start(start))
			{
				debugTool.StandardInput.Write(input);
				debugTool.StandardInput.Close();
				string output = debugTool.StandardOutput.ReadToEnd();
				Assert.True(debugTool.WaitForExit(30000));
				Assert.Equal(0, debugTool.ExitCode);
				return output;
			}
		}
	}
}
