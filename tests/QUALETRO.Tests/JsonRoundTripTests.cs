using System;
using System.Collections.Generic;
using System.Linq;
using QUALETRO.Types;
using QUALETRO.Types.Decoder.ContextDetails;
using QUALETRO.Types.Decoder.Extensions;
using ServiceStack.Text;
using Xunit;
using Context = QUALETRO.Types.Decoder.Context;

namespace QUALETRO.Tests
{
	/// <summary>
	/// The context goes through ServiceStack.Text with type names included, as the hosts set it.
	/// </summary>
	public class JsonRoundTripTests
	{
		private static T RoundTrip<T>(T value, out string json)
		{
			using (JsConfig.With(new Config { IncludeTypeInfo = true }))
			{
				json = JsonSerializer.SerializeToString(value);
				return JsonSerializer.DeserializeFromString<T>(json);
			}
		}

		private static Context NewContext()
		{
			var context = new Context
			{
				MarkMap = new MarkMap { [MarkMap.SettingsKey] = 3 },
				Settings = EqualityAndCloneTests.NewSettings(),
				Info = new Information
				{
					GenericInformation = new GenericInformation
					{
						EthernetInterface1 = new EthernetInterfaceInformation(NetworkInterfaceId.Lan1, "00112233AABB", "Ethernet",
							OperationalStatus.Up, "127.0.0.1", new List<string> { "127.0.0.53" })
					}
				}
			};
			context.Log("started");
			return context;
		}

		[Fact]
		public void AContextWithItsPipelineModulesComesBackEqual()
		{
			var context = NewContext();

			var back = RoundTrip(context, out var json);

			Assert.Contains("\"__type\":\"QUALETRO.Types.Decoder.NetReceiver`1[[QUALETRO.Types.Decoder.NetReceiverSettingsRTSP", json);
			Assert.Equal(context.Settings.Pipeline.Modules.Select(p => p.GetType()), back.Settings.Pipeline.Modules.Select(p => p.GetType()));
			Assert.Equal(context, back);
			Assert.Equal("started", Assert.Single(back.NewLogs).Message);
			Assert.Equal("127.0.0.53", Assert.Single(back.Info.GenericInformation.EthernetInterface1.DnsAddresses));

			// The links come back as markers, and unfreezing restores them to the modules.
			back.Settings.Pipeline.UnfreezeFromSerialization();
			var decoder = back.Settings.Pipeline.Modules.OfType<QUALETRO.Types.Decoder.Decoder>().Single();
			Assert.Same(back.Settings.Pipeline.Modules.OfType<QUALETRO.Types.Decoder.NetReceiver<QUALETRO.Types.Decoder.NetReceiverSettingsRTSP>>().Single(), decoder.In);
			Assert.Equal(new Uri("rtsp://127.0.0.1:3049/S0"), ((QUALETRO.Types.Decoder.IStreamContent)decoder.In).Uri);
		}
	}
}
