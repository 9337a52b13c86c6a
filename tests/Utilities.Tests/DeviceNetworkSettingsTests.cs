using System;
using System.IO;
using Utilities.Device;
using Xunit;

namespace Utilities.Tests
{
	public class DeviceNetworkSettingsTests
	{
		[Fact]
		public void ConfiguresTheServiceThatOwnsAnInterface()
		{
			// A connmanctl of our own, first on the PATH: it lists two services (the wifi one under a
			// name that holds the word), describes them and records the configuration it is asked for.
			string folder = Path.Combine(Path.GetTempPath(), "connman-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string calls = Path.Combine(folder, "calls");
			File.WriteAllText(Path.Combine(folder, "connmanctl"),
				"#!/bin/sh\n" +
				"case \"$1 $2\" in\n" +
				"'services ') echo '*AO Wired ethernet_a_cable'; echo '    Home wifi            wifi_b_psk';;\n" +
				"'services --properties') [ \"$3\" = ethernet_a_cable ] && n=eth0 || n=wlan0\n" +
				"  echo \"/net/connman/service/$3\"; echo '  State = online'; echo \"  Ethernet = [ Method=auto, Interface=$n, MTU=1500 ]\";;\n" +
				"*) echo \"$@\" >> " + calls + ";;\n" +
				"esac\n");
			string path = Environment.GetEnvironmentVariable("PATH");
			try
			{
				DeviceHelper.ExecuteProcess("/bin/chmod", "+x " + Path.Combine(folder, "connmanctl"), ProcessStartType.Wait);
				Environment.SetEnvironmentVariable("PATH", folder + ":" + path);

				Assert.True(DeviceNetworkSettings.DisableIPv4("wlan0"));
				Assert.False(DeviceNetworkSettings.SetDHCP("eth9"));
				Assert.Equal(new[] { "config wifi_b_psk --ipv4 off" }, File.ReadAllLines(calls));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
				Directory.Delete(folder, true);
			}
		}
	}
}
