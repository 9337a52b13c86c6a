using System;
using System.Linq;
using QUALETRO.Types;
using Xunit;

namespace QUALETRO.Tests
{
	/// <summary>
	/// HLS ladder levels and the URLs and defaults of the streaming protocol settings.
	/// </summary>
	public class StreamingSettingsTests
	{
		private static string Sizes(System.Collections.Generic.IEnumerable<Size> sizes) =>
			string.Join(" ", sizes.Select(p => p.Width + "x" + p.Height));

		[Fact]
		public void A16by9LadderKeepsTheSourceTheLargestPresetsAndTheSmallest()
		{
			var levels = HLSLadderLevelsHelper.GetLadderLevels(4, new Size { Width = 1920, Height = 1080 }, 5000000);

			Assert.Equal("1920x1080 1280x720 960x540 256x144", Sizes(levels.Select(p => p.LadderVideoSize)));
			Assert.Equal(new[] { 5000000, 2417000, 1512000, 432000 }, levels.Select(p => p.VideoBitRate));
			Assert.Equal(new[] { 0, 1, 2, 3 }, levels.Select(p => p.LadderIndex));
			Assert.All(levels, p => Assert.Equal(4, p.LadderCount));
			Assert.Equal(levels[2], HLSLadderLevelsHelper.GetLadderLevel(2, 4, new Size { Width = 1920, Height = 1080 }, 5000000));
		}

		[Fact]
		public void ANonStandardSourceShrinksBySquareRootOfTwoOnMultiplesOf16()
		{
			Assert.Equal("1000x700 720x496 512x352", Sizes(HLSLadderLevelsHelper.BuildLadderSizes(3, new Size { Width = 1000, Height = 700 })));
		}

		[Fact]
		public void ASmallSourceIsPaddedWithItsLastSize()
		{
			Assert.Equal("640x360 480x270 416x234 256x144 256x144", Sizes(HLSLadderLevelsHelper.BuildLadderSizes(5, new Size { Width = 640, Height = 360 })));
		}

		[Fact]
		public void ALevelPastTheCountIsRefused()
		{
			Assert.Throws<ArgumentOutOfRangeException>(() => HLSLadderLevelsHelper.GetLadderLevel(3, 3, new Size { Width = 1920, Height = 1080 }, 5000000));
		}

		[Fact]
		public void StreamUrlsFollowEachProtocol()
		{
			var rtsp = new RTSPSettings { PathSuffix = "S0" };
			Assert.Equal("rtsp://127.0.0.1:3049/S0", rtsp.GetStreamURL("127.0.0.1"));
			Assert.Equal("rtsp://[::1]:3049/S0", rtsp.GetStreamURL("::1"));
			Assert.Equal(string.Empty, rtsp.GetStreamURL(" "));

			Assert.Equal("http://[::1]/live/master.html", new HLSSettings { HlsMaster = "master" }.GetStreamURL("::1"));
			Assert.Equal("rtmp://127.0.0.1/live", new RTMPSettings { PushLocation = "rtmp://127.0.0.1/live" }.GetStreamURL("127.0.0.1"));
			Assert.Throws<NotSupportedException>(() => new RTPSettings().GetStreamURL("127.0.0.1"));
		}

		[Fact]
		public void Mpeg2TsUrlsUseTheGroupOrTargetOfTheActiveIpVersion()
		{
			var ts = new MPEG2TSSettings();
			Assert.Equal("mpeg2ts://224.30.20.10:15000", ts.GetStreamURL("127.0.0.1"));

			ts.IsNetworkInterfaceIPv6 = true;
			Assert.Equal("mpeg2ts://[ff05::30:20:10]:15000", ts.GetStreamURL("127.0.0.1"));

			ts.RoutingScheme = RoutingScheme.Unicast;
			ts.IPv6UnicastAddress = "::1";
			Assert.Equal("mpeg2ts://[::1]:15000", ts.GetStreamURL("127.0.0.1"));

			ts.IsNetworkInterfaceIPv6 = false;
			Assert.Equal(string.Empty, ts.GetStreamURL("127.0.0.1"));
		}

		[Fact]
		public void SrtUrlsPointAtTheListener()
		{
			var srt = new SRTSettings { BasePort = 16000, UnicastAddress = "127.0.0.2" };
			Assert.Equal("srt://127.0.0.2:16000", srt.GetStreamURL("127.0.0.1"));

			srt.SrtConnectionMode = SrtConnectionMode.Listener;
			Assert.Equal("srt://127.0.0.1:16000", srt.GetStreamURL("127.0.0.1"));
			Assert.Equal(string.Empty, srt.GetStreamURL(null));
		}

		[Fact]
		public void TheSrtSummaryTellsOfThePassphraseWithoutShowingIt()
		{
			var srt = new SRTSettings { Encryption = AES.AES128, Passphrase = "stream secret 1" };
			Assert.Contains("AES = AES128, Latency = 40, Passphrase = ", srt.ToString());
			Assert.DoesNotContain("stream secret 1", srt.ToString());
		}

		[Fact]
		public void EachProtocolStartsWithItsOwnDefaults()
		{
			var rtsp = new RTSPSettings();
			Assert.Equal(StreamingProtocol.RTSP, rtsp.Protocol);
			Assert.Equal((15000, 4, 3049, "224.30.20.10"), (rtsp.BasePort, rtsp.BasePortRangeToReserve, rtsp.RTSPPort, rtsp.MulticastAddress));

			var srt = new SRTSettings();
			Assert.Equal((StreamingProtocol.SRT, RoutingScheme.Unicast, SrtConnectionMode.Caller, 40, 1), (srt.Protocol, srt.RoutingScheme, srt.SrtConnectionMode, srt.Latency, srt.BasePortRangeToReserve));

			var ts = new MPEG2TSSettings();
			Assert.Equal((StreamingProtocol.MPEG2TS, RoutingScheme.Multicast, 16, NetworkInterfaceId.Lan1, UserAction.Start), (ts.Protocol, ts.RoutingScheme, ts.TimeToLive, ts.NetworkInterface, ts.UserAction));
		}

		[Fact]
		public void TheStreamerModuleGivesItsProtocolSettings()
		{
			var streamer = new Streamer<SRTSettings>();

			Assert.Same(streamer.Settings, StreamingProtocolSettingsBase.GetStreamBaseSettings(streamer));
			Assert.Null(StreamingProtocolSettingsBase.GetStreamBaseSettings(new QUALETRO.Types.Decoder.Decoder()));
		}
	}
}
