using System.Collections.Generic;
using QUALETRO.Types;
using QUALETRO.Types.Decoder.ContextDetails;
using QUALETRO.Types.Decoder.Extensions;
using QUALETRO.Types.Extensions;
using Xunit;
using Context = QUALETRO.Types.Decoder.Context;
using Settings = QUALETRO.Types.Decoder.ContextDetails.Settings;
using TimeSettings = QUALETRO.Types.Decoder.ContextDetails.TimeSettings;

namespace QUALETRO.Tests
{
	/// <summary>
	/// Equality, hashing and deep clone of the settings the device compares to see what changed.
	/// </summary>
	public class EqualityAndCloneTests
	{
		internal static Settings NewSettings()
		{
			var pipeline = PipelineValidationTests.NewStreamPipeline(out _);
			pipeline.FreezeForSerialization();
			return new Settings
			{
				FriendlyName = "decoder",
				Pipeline = pipeline,
				TimeSettings = new TimeSettings { NTPServerAddress = "127.0.0.1" },
				EthernetInterface = new EthernetInterface(NetworkInterfaceId.Lan1)
				{
					IpConfig = IpConfig.IPv4,
					IPv4Mode = IPv4Mode.Manual,
					Ipv4Address = "127.0.0.1",
					Ipv4NetMask = "255.0.0.0",
					DnsServers = "127.0.0.53"
				}
			};
		}

		[Fact]
		public void AClonedSettingsIsEqualHashesAlikeAndSharesNothing()
		{
			var settings = NewSettings();

			var clone = settings.DeepCloneInferred();

			Assert.Equal(settings, clone);
			// Not the whole settings: DecoderSettings hashes per instance (see its comments).
			Assert.Equal(settings.EthernetInterface.GetHashCode(), clone.EthernetInterface.GetHashCode());
			Assert.NotSame(settings.EthernetInterface, clone.EthernetInterface);
			Assert.NotSame(settings.Pipeline.Modules[1], clone.Pipeline.Modules[1]);

			clone.EthernetInterface.DnsServers = "127.0.0.1";
			Assert.NotEqual(settings, clone);
			Assert.Equal("127.0.0.53", settings.EthernetInterface.DnsServers);

			clone = settings.DeepCloneInferred();
			((QUALETRO.Types.Decoder.LocalVideoOut)clone.Pipeline.Modules[1]).Settings.OutputIndex = 2;
			Assert.NotEqual(settings, clone);
		}

		[Fact]
		public void Mpeg2TsComparesOnlyWhatItsModeUses()
		{
			var left = new MPEG2TSSettings { UnicastAddress = "127.0.0.2", Passphrase = "one" };
			var right = new MPEG2TSSettings { UnicastAddress = "127.0.0.3", Passphrase = "two" };

			// Multicast ignores the unicast target; without SRT the passphrase is ignored.
			Assert.True(left == right);
			Assert.Equal(left.GetHashCode(), right.GetHashCode());

			left.EnableSRT = right.EnableSRT = true;
			Assert.Equal(left, right);
			left.Encryption = right.Encryption = AES.AES128;
			Assert.NotEqual(left, right);

			right.Passphrase = "one";
			right.RoutingScheme = left.RoutingScheme = RoutingScheme.Unicast;
			Assert.NotEqual(left, right);
			right.UnicastAddress = "127.0.0.2";
			Assert.Equal(left, right);
			Assert.Equal(left.GetHashCode(), right.GetHashCode());
			Assert.Equal(left, left.DeepClone());
		}

		[Fact]
		public void SrtComparesThePassphraseOnlyWhenEncrypted()
		{
			var left = new SRTSettings { Passphrase = "one" };
			var right = new SRTSettings { Passphrase = "two" };
			Assert.Equal(left, right);
			Assert.Equal(left.GetHashCode(), right.GetHashCode());

			left.Encryption = right.Encryption = AES.AES256;
			Assert.NotEqual(left, right);
			Assert.Equal(left, left.DeepClone());
		}

		[Fact]
		public void InformationWithAnEthernetInterfaceComparesByValue()
		{
			GenericInformation NewInfo() => new GenericInformation
			{
				MaximumApertureSize = 256,
				EthernetInterface1 = new EthernetInterfaceInformation(NetworkInterfaceId.Lan1, "00112233AABB", "Ethernet",
					OperationalStatus.Up, "127.0.0.1", null) { Ipv6Addresses = new List<string> { "::1" } }
			};
			var info = NewInfo();
			var other = NewInfo();

			Assert.Equal(info, other);
			Assert.Equal(info.GetHashCode(), other.GetHashCode());
			Assert.Equal(info, info.DeepClone());

			other.EthernetInterface1.Ipv6Addresses.Add("::2");
			Assert.NotEqual(info, other);
			Assert.NotEqual(info.GetHashCode(), other.GetHashCode());
		}

		[Fact]
		public void AClientGetsOnlyTheSectionsThatChangedSinceItsMarks()
		{
			var cache = new Context { MarkMap = new MarkMap(), Info = new Information() };
			var device = new Context
			{
				Settings = NewSettings(),
				Info = new Information { GenericInformation = new GenericInformation { MaximumApertureSize = 256 } }
			};

			var first = cache.UpdateFromAndFillResponse(device, new MarkMap());
			Assert.Equal(device.Settings, first.Settings);
			Assert.Equal(1UL, first.MarkMap[MarkMap.SettingsKey]);

			// Same settings again: the marks stay, and a client holding them gets no settings.
			var again = cache.UpdateFromAndFillResponse(device.DeepCloneInferred(), first.MarkMap);
			Assert.Null(again.Settings);
			Assert.Null(again.Info);

			var changed = device.DeepCloneInferred();
			changed.Settings.FriendlyName = "renamed";
			var next = cache.UpdateFromAndFillResponse(changed, first.MarkMap);
			Assert.Equal("renamed", next.Settings.FriendlyName);
			Assert.Equal(2UL, next.MarkMap[MarkMap.SettingsKey]);
			Assert.Null(next.Info);
		}

		[Fact]
		public void TheLogKeepsTheNewestLinesUpToItsCap()
		{
			var cache = new Context();
			for (var i = 0; i < ContextExtensions.MaxDevCacheLogLines + 5; i++)
				cache.Log("line " + i);

			Assert.Equal(ContextExtensions.MaxDevCacheLogLines, cache.NewLogs.Length);
			Assert.Equal("line 5", cache.NewLogs[0].Message);
			Assert.Equal((ulong)ContextExtensions.MaxDevCacheLogLines + 5, cache.GetMark(MarkMap.NewLogsKey));
		}
	}
}
