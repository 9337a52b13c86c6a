/*
 * Manages the system clock, time zone and NTP settings through systemd's timedate1 D-Bus service
 * and its timesyncd.conf file. The constructor connects to the system bus, builds a proxy, then
 * blocks on reading the NTP server; when that read yields nothing, it writes a fixed default host.
 * The D-Bus setters and property accessors forward straight to the proxy. NTP server addresses are
 * read from and written to the config file directly. Disposing releases the bus connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ValvoRo.Utils;
using RenvoNix.Network.DateTimeContext.DBus;
using Tmds.DBus;

namespace RenvoNix.Network.DateTimeContext
{
	public class DateTimeContext : IDateTimeContext, ITimeDate1
	{
		private const string TimeDateCtlCommand = "/usr/bin/timedatectl";
		private const string NTPServerFilePath = "/etc/systemd/timesyncd.conf";
		private readonly ITimeDate1 interfaceProxy;
		private static readonly Log4NetExt Log = new Log4NetExt(log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));
		private Connection dbusConnection;
		private bool disposedValue;
		/// <summary>
		/// Only checks that the timedatectl binary exists; the D-Bus service itself is not probed.
		/// </summary>
		public static bool IsAvailable => File.Exists(TimeDateCtlCommand);

		public ObjectPath ObjectPath => interfaceProxy.ObjectPath;

		/// <summary>
		/// Recomputed on every read, so it follows time zone changes once the cache is cleared.
		/// </summary>
		public TimeSpan UtcOffset => TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);

		public DateTimeContext()
		{
			dbusConnection = new Connection(Address.System);
			// Blocks until connected, because the proxy is created right after on this connection.
			dbusConnection.ConnectAsync().Wait();
			interfaceProxy = dbusConnection.CreateProxy<ITimeDate1>("org.freedesktop.timedate1", new ObjectPath("/org/freedesktop/timedate1"));
			string address = GetNTPServerAddressAsync().Result;
			if (string.IsNullOrEmpty(address))
			{
				SetNTPServerAddressAsync("time.matrox.example").ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		~DateTimeContext()
		{
			// Passes false so the finalizer never touches the managed connection; only Dispose()
			// releases it.
			Dispose(disposing: false);
		}

		private void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					dbusConnection?.Dispose();
					dbusConnection = null;
				}
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
		}

		public Task SetTimeAsync(long usecUtc, bool relative, bool userInteraction)
		{
			return interfaceProxy.SetTimeAsync(usecUtc, relative, userInteraction);
		}

		public async Task SetTimezoneAsync(string timezone, bool userInteraction)
		{
			await interfaceProxy.SetTimezoneAsync(timezone, userInteraction);
			// Runs after the D-Bus call completes so TimeZoneInfo.Local and UtcOffset pick up the
			// new zone instead of a cached one.
			TimeZoneInfo.ClearCachedData();
		}

		public Task SetLocalRTCAsync(bool localRtc, bool fixSystem, bool userInteraction)
		{
			return interfaceProxy.SetLocalRTCAsync(localRtc, fixSystem, userInteraction);
		}

		public Task SetNTPAsync(bool useNtp, bool userInteraction)
		{
			return interfaceProxy.SetNTPAsync(useNtp, userInteraction);
		}

		public Task<IDictionary<string, object>> GetAllAsync()
		{
			return interfaceProxy.GetAllAsync();
		}

		public Task<T> GetAsync<T>(string prop)
		{
			return interfaceProxy.GetAsync<T>(prop);
		}

		public Task<IDisposable> WatchPropertiesAsync(Action<PropertyChanges> handler)
		{
			return interfaceProxy.WatchPropertiesAsync(handler);
		}

		public async Task<string> GetNTPServerAddressAsync()
		{
			string address = string.Empty;
			string fallbackAddress = string.Empty;
			if (!File.Exists("/etc/systemd/timesyncd.conf"))
			{
				Log.Warn("/etc/systemd/timesyncd.conf was not found. Cannot read NTP server address.");
				return address;
			}
			using StreamReader timeSyncFile = new StreamReader("/etc/systemd/timesyncd.conf");
			string line;
			// The first line starting exactly with NTP= wins and ends the scan, even if its value
			// is empty, in which case any FallbackNTP= read before it is returned. Otherwise the
			// last FallbackNTP= line is used; indented or commented lines never match.
			while ((line = await timeSyncFile.ReadLineAsync().ConfigureAwait(continueOnCapturedContext: false)) != null)
			{
				if (!string.IsNullOrWhiteSpace(line) && line.StartsWith("NTP="))
				{
					address = line.Substring("NTP=".Length);
					break;
				}
				if (!string.IsNullOrWhiteSpace(line) && line.StartsWith("FallbackNTP="))
				{
					fallbackAddress = line.Substring("FallbackNTP=".Length);
				}
			}
			return string.IsNullOrWhiteSpace(address) ? fallbackAddress : address;
		}

		public async Task<bool> SetNTPServerAddressAsync(string address)
		{
			StringBuilder content = new StringBuilder();
			content.AppendLine("[Time]");
			content.AppendFormat("NTP={0}\n", address);
			content.AppendLine("FallbackNTP=time.matrox.example");
			if (!File.Exists("/etc/systemd/timesyncd.conf"))
			{
				Log.Warn("/etc/systemd/timesyncd.conf was not found. Cannot change NTP server address.");
				return false;
			}
			// Replaces the whole file with a single [Time] section, so any other settings in it
			// are lost.
			using (StreamWriter streamWriter = new StreamWriter("/etc/systemd/timesyncd.conf"))
			{
				await streamWriter.WriteAsync(content.ToString()).ConfigureAwait(continueOnCapturedContext: false);
			}
			return true;
		}
	}
}
