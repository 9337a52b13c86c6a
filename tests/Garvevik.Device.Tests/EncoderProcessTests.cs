using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Garvevik.Device.Types;
using Garvevik.Types;
using Xunit;

namespace Garvevik.Device.Tests
{
	/// <summary>
	/// The jobs of the encoder process, each with its own Garvevik.Encoder.exe. They share the
	/// pid file, the IPC channel name and the settings file, so they run one at a time.
	/// </summary>
	[Collection("Encoder process")]
	public class EncoderProcessTests : IDisposable
	{
		const string DecoderSettingsFile = "/rw/config/Decoder.Settings.bin";

		public EncoderProcessTests()
		{
			File.Delete(Encoder.SettingsFile);
		}

		public void Dispose()
		{
			File.Delete(Encoder.SettingsFile);
		}

		[Fact]
		public void StartWritesPidAndReadyFilesServesRemotingAndEndsOnSigterm()
		{
			using (Encoder encoder = Encoder.Start())
			{
				Assert.Equal(encoder.Pid.ToString(), File.ReadAllText(Encoder.PidFile));
				Assert.True(File.Exists("/tmp/DeviceRemotingReady." + encoder.Pid));
				Assert.Equal(DeviceType.Encoder, encoder.Remote.GetInfoData().DeviceType);

				Assert.Equal(0, encoder.Stop());
			}
		}

		[Fact]
		public void DebugToolShowsInfoSettingsAndSavedConfigurationAndIgnoresNonNumbers()
		{
			using (Encoder encoder = Encoder.Start())
			{
				string serialNumber = encoder.Remote.GetInfoData().SerialNumber;

				string output = RunDebugTool("1\n1\n2\nabc\n5\n0\n");

				Assert.Contains("Device information:", output);
				Assert.Contains("SerialNumber: " + serialNumber, output);
				Assert.Contains("Device settings: ", output);
				Assert.Contains("StreamAddress: rtsp://", output);
				// One prompt per line typed after the device type: the non-number only prompts again.
				Assert.Equal(5, Regex.Matches(output, "Select operation:").Count);
				if (!File.Exists(DecoderSettingsFile))
				{
					Assert.Contains("Settings file not found", output);
				}

				var settings = (EncoderSettingsData)encoder.Remote.GetSettingsData();
				settings.FriendlyName = "Saved by the encoder";
				Assert.True(encoder.Remote.SetSettingsData(settings, null).IsSuccessPresent());

				output = RunDebugTool("1\n5\n0\n");

				Assert.Contains("FriendlyName: Saved by the encoder", output);
			}
		}

		[Fact]
		public void RemoteGettersReturnTheBoardStateAsSettingsAndDefaults()
		{
			using (Encoder encoder = Encoder.Start())
			{
				IRemoteEncoderServer remote = encoder.Remote;

				var info = Assert.IsType<EncoderInfoData>(remote.GetInfoData());
				var settings = Assert.IsType<EncoderSettingsData>(remote.GetSettingsData());
				var defaults = Assert.IsType<EncoderSettingsData>(remote.GetDefaultSettings());

				Assert.False(string.IsNullOrEmpty(info.SerialNumber));
				Assert.True(info.HdmiInVideoPresent);
				Assert.Equal(EncoderState.Closed, info.State);
				Assert.True(info.NetworkStatusByPort.ContainsKey(NetworkPort.Network1));
				Assert.NotEmpty(info.HdmiOutEdid);
				Assert.NotEmpty(settings.HdmiInEdid);
				Assert.NotEmpty(settings.AllNetworkData);
				Assert.Equal(StreamAction.Stop, settings.Action);
				Assert.True(settings == defaults);
			}
		}

		[Fact]
		public void SetSettingsDataAppliesSavesAndKeepsAcrossRestartAndRefusesInvalidSettings()
		{
			EncoderSettingsData applied;

			using (Encoder encoder = Encoder.Start())
			{
				IRemoteEncoderServer remote = encoder.Remote;
				applied = (EncoderSettingsData)remote.GetSettingsData();
				applied.FriendlyName = "Lobby encoder";
				applied.EncodingData.TargetBitrate = applied.EncodingData.TargetBitrate == 4000 ? 6000 : 4000;

				ResultCollection results = remote.SetSettingsData(applied, null);

				Assert.False(results.IsFailurePresent(), results.ToString());
				Assert.True(File.Exists(Encoder.SettingsFile));

				var invalid = (EncoderSettingsData)remote.GetSettingsData();
				invalid.FriendlyName = "Refused";
				invalid.HdmiAudioOut = null;

				Result refused = Assert.Single(remote.SetSettingsData(invalid, null));

				Assert.Equal(ResultValue.ErrorInvalidParamReceived, refused.Value);
				Assert.Equal(ResultSource.Settings, refused.Source);
				Assert.Equal("Lobby encoder", remote.GetSettingsData().FriendlyName);
				Assert.Equal(0, encoder.Stop());
			}

			using (Encoder encoder = Encoder.Start())
			{
				var restarted = (EncoderSettingsData)encoder.Remote.GetSettingsData();

				Assert.Equal("Lobby encoder", restarted.FriendlyName);
				Assert.True(applied.EncodingData == restarted.EncodingData);
			}
		}

		[Fact]
		public void ActionStartsAndStopsStreamingWithStateEventsAndStatistics()
		{
			using (Encoder encoder = Encoder.Start())
			{
				IRemoteEncoderServer remote = encoder.Remote;
				var listener = new Listener();
				remote.InfoChanged += listener.OnInfoChanged;
				remote.StaticticsCreated += listener.OnStatisticsCreated;
				remote.StartDeviceThread();

				var settings = (EncoderSettingsData)remote.GetSettingsData();
				settings.Action = StreamAction.Start;
				Assert.False(remote.SetSettingsData(settings, null).IsFailurePresent());

				Assert.True(Listener.WaitFor(listener.Infos, info => info.State == EncoderState.Started, 10), "no Started event");
				Assert.True(Listener.WaitFor(listener.Statistics, statistics => statistics.StreamStatistics != null && statistics.StreamStatistics.TotalFrameCount > 0, 10), "no stream statistics");

				settings.Action = StreamAction.Stop;
				Assert.False(remote.SetSettingsData(settings, null).IsFailurePresent());

				Assert.True(Listener.WaitFor(listener.Infos, info => info.State == EncoderState.Opened, 10), "no stop event");
				Assert.Equal(EncoderState.Opened, ((EncoderInfoData)remote.GetInfoData()).State);
				remote.InfoChanged -= listener.OnInfoChanged;
				remote.StaticticsCreated -= listener.OnStatisticsCreated;
			}
		}

		[Fact]
		public void SetTimeAndBootPartitionGoThroughTheDeviceTools()
		{
			File.Delete("/tmp/set_time.sh.calls");
			File.Delete("/tmp/boot_partition.state");

			using (Encoder encoder = Encoder.Start())
			{
				IRemoteEncoderServer remote = encoder.Remote;

				Assert.True(remote.SetTime(new SystemTime(new DateTime(2024, 2, 29, 13, 45, 7))).IsSuccess);
				Assert.Equal("2024-02-29 13:45:07", File.ReadAllText("/tmp/set_time.sh.calls").Trim());

				Assert.Equal(PartitionSelect.Normal, remote.GetPartitionSelect());
				Assert.True(remote.SetPartitionSelect(PartitionSelect.FirmwareUpdate).IsSuccess);
				Assert.Equal(PartitionSelect.FirmwareUpdate, remote.GetPartitionSelect());
			}
		}

		[Fact]
		public void UnreadableSettingsFileStartsFromTheBoardState()
		{
			File.WriteAllBytes(Encoder.SettingsFile, new byte[] { 0x0a, 0xff, 0x01 });

			using (Encoder encoder = Encoder.Start())
			{
				Assert.True(encoder.Remote.GetSettingsData() == encoder.Remote.GetDefaultSettings());
			}
		}

		static string RunDebugTool(string input)
		{
			var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Encoder.Folder, "DebugTool.exe") + "\"")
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
