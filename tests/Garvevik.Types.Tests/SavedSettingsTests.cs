using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garvevik.Device.Types;
using Garvevik.Types;
using ProtoBuf;
using Xunit;

namespace Garvevik.Types.Tests
{
	public class SavedSettingsTests
	{
		static EncoderSettingsData Encoder()
		{
			var settings = new EncoderSettingsData();
			Common(settings);
			settings.CaptureData.AudioIn = new CaptureAudioData { Bitrate = AudioBitrate.Bitrate256K, SamplingRate = AudioSamplingRate.SR44, Port = AudioInPort.Analog };
			settings.CaptureData.HdmiVideoInFpsDivider = CaptureFpsDivider.Div5;
			settings.CaptureData.NoSignalDelay = 7;
			settings.CaptureData.StopCaptureOnInputSignalLoss = true;
			settings.HdmiInEdid = new byte[] { 0, 255, 255, 1 };
			settings.DefaultBitmapPath = "/media/default.bmp";
			settings.EncoderVideoOut.HdmiSignalPath = HdmiSignalPath.PassThrough;
			settings.EncoderVideoOut.EnableVgaOut = true;
			settings.Multicast.MulticastIPAddress = "239.1.2.3";
			settings.Multicast.MulticastTimeToLive = 4;
			settings.EncodingData.FrameSizeOrigin = FrameSizeOrigin.UserDefined;
			settings.EncodingData.FrameSize = new Size(1280, 720);
			settings.EncodingData.Preset = EncodingPreset.HighQuality;
			settings.EncodingData.Gop = new GroupOfPictures(30, 3);
			settings.EncodingData.RateControl = new RateControl { AllowFillingBits = true, QPMinI = 1, QPMaxI = 2, QPMinP = 3, QPMaxP = 4, QPMinB = 5, QPMaxB = 6 };
			settings.EncodingData.TargetBitrate = 4000000;
			settings.RTSP.Path = "live";
			settings.RTSP.Port = 554;
			settings.Action = StreamAction.Stop;
			settings.Recording.Enable = true;
			settings.Recording.BaseName = "rec";
			settings.Recording.IsDelayed = true;
			settings.Recording.DelayedStartTime = new SystemTime(new DateTime(2024, 2, 29, 13, 14, 15));
			settings.Recording.DelayedDuration = 600;
			settings.Recording.MaxFileDuration = 60;
			return settings;
		}

		static DecoderSettingsData Decoder()
		{
			var settings = new DecoderSettingsData();
			Common(settings);
			settings.StreamDataByStreamId.Add(DecodeStreamId.DecodeStream1, new DecodeStreamData { StreamAddress = "udp://239.1.2.3:5000", StreamingProtocol = StreamingProtocol.Unicast, EnableViewport = true, Viewport = new Bounds(1, 2, 3, 4), Latency = 300, ZOrder = 2, AudioOn = true });
			settings.StreamDataByStreamId.Add(DecodeStreamId.DecodeStream3, new DecodeStreamData { StreamAddress = "rtsp://127.0.0.1/live", UseDisplayWindow = true, DisplayWindow = new Bounds(0, 0, 640, 480), MaxLateness = 20, RenderDelay = 5 });
			settings.ActionByStreamId.Add(DecodeStreamId.DecodeStream1, StreamAction.Stop);
			settings.ActionByStreamId.Add(DecodeStreamId.DecodeStream3, StreamAction.PauseStream);
			settings.DecoderVideoOut.CanvasSize = new Size(1920, 1080);
			settings.EnableFailsafe = true;
			settings.FailsafeDelay = 12;
			return settings;
		}

		static void Common(DeviceSettingsData settings)
		{
			settings.FriendlyName = "Lobby";
			settings.HdmiAudioOut = new AudioOutData { Enable = true, Volume = 80 };
			settings.AnalogAudioOut = new AudioOutData { Mute = true, Volume = 10 };
			settings.HdmiDisplay.Enable = true;
			settings.HdmiDisplay.ModeOrigin = DisplayModeOrigin.Custom;
			settings.HdmiDisplay.Scaling = DisplayScaling.Clip;
			settings.HdmiDisplay.Procamps = new ProcampsData(50, 60, 70, -5);
			settings.HdmiDisplay.VideoParameters.Mode = new VideoMode(new Size(1920, 1080), 60, true);
			settings.HdmiDisplay.VideoParameters.PixelClock = 148500;
			settings.HdmiDisplay.VideoParameters.HorizontalSync = 44;
			settings.HdmiDisplay.VideoParameters.VerticalBackPorch = 36;
			settings.AllNetworkData.Add("eth0", new NetworkConfigData { AdapterName = "eth0", Ipv4Address = "192.168.1.20", Ipv4Metric = 3, UseDhcp = true, NetworkLinkConfiguration = NetworkLinkConfiguration.Full });
			settings.NetworkTimeProtocolServer = new NetworkTimeProtocolData { Enable = true, ServerAddress = "127.0.0.1" };
			settings.TimeZone = DeviceTimeZone.Paris;
			settings.RS232Settings = new RS232Data { Enable = true, BaudRate = RS232BaudRate.b9600, Parity = RS232ParityCheck.Even, DataBits = RS232DataBitCount.b7, StopBits = RS232StopBitCount.b2, FlowControl = RS232FlowControl.Hardware, TargetDeviceAddress = "127.0.0.1", Mode = RS232Mode.Custom, TcpMode = RS232TcpMode.Server, TcpPort = 12000 };
		}

		static byte[] Write(ProtoBuf.Meta.TypeModel model, object value)
		{
			using (var stream = new MemoryStream())
			{
				model.Serialize(stream, value);
				return stream.ToArray();
			}
		}

		static T Read<T>(ProtoBuf.Meta.TypeModel model, byte[] bytes)
		{
			using (var stream = new MemoryStream(bytes))
			{
				return (T)model.Deserialize(stream, null, typeof(T));
			}
		}

		static T ReadRuntime<T>(byte[] bytes)
		{
			using (var stream = new MemoryStream(bytes))
			{
				return Serializer.Deserialize<T>(stream);
			}
		}

		public static IEnumerable<object[]> SavedSettings()
		{
			yield return new object[] { Encoder() };
			yield return new object[] { Decoder() };
		}

		[Theory]
		[MemberData(nameof(SavedSettings))]
		public void SavedSettingsReadBackEqualThroughBothModels(DeviceSettingsData publicSettings)
		{
			var saved = new InternalDeviceSettingsData { PublicSettings = publicSettings };
			saved.ExtraData.NetworkShareCredentials = new Credentials { UserName = "share", Password = "secret" };
			var model = new GarvevikDeviceTypesSerializer();

			byte[] bytes = Write(model, saved);

			Assert.Equal(bytes, Write(ProtoBuf.Meta.RuntimeTypeModel.Default, saved));
			foreach (var read in new[] { Read<InternalDeviceSettingsData>(model, bytes), ReadRuntime<InternalDeviceSettingsData>(bytes) })
			{
				Assert.Equal(publicSettings.GetType(), read.PublicSettings.GetType());
				Assert.True(publicSettings == read.PublicSettings);
				Assert.True(saved.ExtraData.NetworkShareCredentials == read.ExtraData.NetworkShareCredentials);
			}
		}

		[Fact]
		public void SavedUsersReadBackEqualThroughBothModels()
		{
			var users = new UserRepository();
			users.Users.Add(new UserCredential { Id = 1, UserName = "admin", PasswordHash = "h1", Salt = "s1", DigestHa1Hash = "d1", DisplayName = "Admin", Role = UserRole.Admin });
			users.Users.Add(new UserCredential { Id = 2, UserName = "op", PasswordHash = "h2", Salt = "s2", Role = UserRole.Operator });
			users.Users.Add(new UserCredential { Id = 3, UserName = "guest", Role = UserRole.Anonymous });
			var model = new GarvevikDeviceTypesSerializer();

			byte[] bytes = Write(model, users);

			Assert.Equal(bytes, Write(ProtoBuf.Meta.RuntimeTypeModel.Default, users));
			foreach (var read in new[] { Read<UserRepository>(model, bytes), ReadRuntime<UserRepository>(bytes) })
			{
				Assert.Equal(
					users.Users.Select(u => new { u.Id, u.UserName, u.PasswordHash, u.Salt, u.DigestHa1Hash, u.DisplayName, u.Role }),
					read.Users.Select(u => new { u.Id, u.UserName, u.PasswordHash, u.Salt, u.DigestHa1Hash, u.DisplayName, u.Role }));
			}
		}

		[Fact]
		public void TruncatedSettingsStreamThrows()
		{
			var model = new GarvevikDeviceTypesSerializer();
			byte[] bytes = Write(model, new InternalDeviceSettingsData { PublicSettings = Encoder() });

			Assert.Throws<EndOfStreamException>(() => Read<InternalDeviceSettingsData>(model, bytes.Take(bytes.Length - 3).ToArray()));
		}

		[Fact]
		public void SettingsCloneEqualsItsSourceAndChangesApart()
		{
			EncoderSettingsData encoder = Encoder();
			DecoderSettingsData decoder = Decoder();
			var encoderClone = (EncoderSettingsData)encoder.DeepClone();
			var decoderClone = (DecoderSettingsData)decoder.DeepClone();

			Assert.True(encoder == encoderClone);
			Assert.True(decoder == decoderClone);
			Assert.False((DeviceSettingsData)encoder == Decoder());

			encoderClone.HdmiDisplay.VideoParameters.Mode.FrameRate = 50;
			encoderClone.RS232Settings.BaudRate = RS232BaudRate.b115200;
			decoderClone.StreamDataByStreamId[DecodeStreamId.DecodeStream1].Viewport.Right = 99;

			Assert.False(encoder == encoderClone);
			Assert.False(decoder == decoderClone);
			Assert.Equal(60, encoder.HdmiDisplay.VideoParameters.Mode.FrameRate);
			Assert.Equal(3, decoder.StreamDataByStreamId[DecodeStreamId.DecodeStream1].Viewport.Right);
		}
	}
}
