using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Unix.Native;
using QUALETRO.Device.Remoting.Utils;
using QUALETRO.Device.ServiceInterface;
using QUALETRO.Device.WebServiceHost;
using QUALETRO.Types;
using QUALETRO.WebServiceHost.Utils;
using QUALETRO.WebServiceModel;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using ServiceStack.Text;
using Xunit;

namespace QUALETRO.DeviceHost.Tests
{
	/// <summary>
	/// The device web service host (023): its program as it starts against the stand-in device, and
	/// its AppHost on a free 127.0.0.1 port over a user database of the test's own. The settings file
	/// in /rw/config is set aside during each test and put back after it.
	/// </summary>
	[Collection("DeviceHost")]
	public class DeviceHostTests : IDisposable
	{
		private const string Password = "Test-Pass1";
		private const string ReadyFile = "/tmp/DeviceWebServiceReady";
		private const string RebootCalls = "/tmp/SolvitraReboot.calls";

		private readonly byte[] keptSettings;

		static DeviceHostTests()
		{
			Environment.SetEnvironmentVariable(UserDatabase.DefaultAdminPasswordVariable, Password);
			Directory.CreateDirectory("/rw/config");
			Directory.CreateDirectory("/rw/logs");

			// The reboot tool the host calls is the stand-in, in the place the code names.
			File.Copy(Path.Combine(Folder, "stubs", "SolvitraReboot"), "/usr/local/bin/SolvitraReboot", true);
			Syscall.chmod("/usr/local/bin/SolvitraReboot", FilePermissions.ACCESSPERMS);
		}

		public DeviceHostTests()
		{
			keptSettings = File.Exists(DeviceContextHelper.SettingsPath) ? File.ReadAllBytes(DeviceContextHelper.SettingsPath) : null;
			File.Delete(DeviceContextHelper.SettingsPath);
		}

		public void Dispose()
		{
			if (keptSettings != null)
			{
				File.WriteAllBytes(DeviceContextHelper.SettingsPath, keptSettings);
			}
			else
			{
				File.Delete(DeviceContextHelper.SettingsPath);
			}
		}

		private static string Folder
		{
			get { return Path.GetDirectoryName(new Uri(typeof(DeviceHostTests).Assembly.CodeBase).LocalPath); }
		}

		#region Helpers

		/// <summary>Starts the stand-in device, which writes its pid and ready files.</summary>
		private static Process StartDevice()
		{
			return Process.Start(new ProcessStartInfo("/bin/sh", "\"" + Path.Combine(Folder, "stubs", "QUALETRODevice.sh") + "\"") { UseShellExecute = false });
		}

		private static void Stop(Process process, Signum signal)
		{
			if (!process.HasExited)
			{
				Syscall.kill(process.Id, signal);
				process.WaitForExit(5000);
			}
		}

		private static bool WaitFor(Func<bool> condition, double seconds)
		{
			var watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > seconds)
				{
					return false;
				}
				Thread.Sleep(100);
			}
			return true;
		}

		/// <summary>
		/// The program serves on 8080, as the Garvevik web service hosts do: waits until no other
		/// program listens there.
		/// </summary>
		private static void WaitForPort8080()
		{
			Assert.True(WaitFor(() =>
			{
				try
				{
					using (new TcpClient("127.0.0.1", 8080))
					{
						return false;
					}
				}
				catch (SocketException)
				{
					return true;
				}
			}, 120), "another program keeps port 8080");
		}

		/// <summary>Runs the AppHost as the program starts it, over a new user database, until the action ends.</summary>
		private static void RunHost(Action<string, IUserAuthRepository> whileRunning)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			string baseUrl = "http://127.0.0.1:" + port + "/";
			string database = Path.Combine(Path.GetTempPath(), "QUALETRO.DeviceHost.Tests." + Guid.NewGuid().ToString("N") + ".sqlite");
			DeviceContextHelper.Instance.Init();
			using (var host = new AppHost())
			{
				host.Container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(database, SqliteDialect.Provider));
				host.Init().Start(baseUrl);
				whileRunning(baseUrl, host.Container.Resolve<IUserAuthRepository>());
			}
		}

		private static void AddUser(IUserAuthRepository repository, string name, bool isAdmin, params UserPermissions[] permissions)
		{
			var user = new UserAuth { UserName = name, Permissions = permissions.Select(p => p.ToString()).ToList() };
			if (isAdmin)
			{
				user.Roles.Add("Admin");
			}
			repository.CreateUserAuth(user, Password);
		}

		/// <summary>Sends a request and returns the status and the body.</summary>
		private static Tuple<int, string> Send(string method, string url, object body = null, string cookie = null)
		{
			var request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			if (cookie != null)
			{
				request.Headers["Cookie"] = cookie;
			}
			if (method != "GET")
			{
				// Mono's HttpListener wants a length, also of an empty body.
				request.ContentType = "application/json";
				byte[] bytes = Encoding.UTF8.GetBytes(body == null ? string.Empty : body as string ?? JsonSerializer.SerializeToString(body, body.GetType()));
				request.ContentLength = bytes.Length;
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
				}
			}

			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException ex) when (ex.Response != null)
			{
				response = (HttpWebResponse)ex.Response;
			}

			using (response)
			using (var reader = new StreamReader(response.GetResponseStream()))
			{
				return Tuple.Create((int)response.StatusCode, reader.ReadToEnd());
			}
		}

		private static T Get<T>(string url, string cookie = null)
		{
			var answer = Send("GET", url, cookie: cookie);
			Assert.Equal(200, answer.Item1);
			return JsonSerializer.DeserializeFromString<T>(answer.Item2);
		}

		private static string Login(string baseUrl, string userName, string password = Password)
		{
			var request = (HttpWebRequest)WebRequest.Create(baseUrl + "auth/credentials");
			request.Method = "POST";
			request.ContentType = "application/json";
			byte[] body = Encoding.UTF8.GetBytes("{\"UserName\":\"" + userName + "\",\"Password\":\"" + password + "\"}");
			using (Stream stream = request.GetRequestStream())
			{
				stream.Write(body, 0, body.Length);
			}
			using (var response = (HttpWebResponse)request.GetResponse())
			{
				return response.Headers["Set-Cookie"].Split(';')[0];
			}
		}

		private static Settings SettingsWith(params IModule[] modules)
		{
			var settings = new Settings { FriendlyName = "Studio A" };
			settings.Pipeline.Modules.AddRange(modules);
			return settings;
		}

		#endregion
		#region The program

		[Fact]
		public void Start_WaitsForTheDevice_ServesAndAnswersTheWatchdog()
		{
			// The program runs in an application domain of its own, as its entry assembly: Main blocks
			// in the watchdog listener, which is named after the entry assembly.
			WaitForPort8080();
			File.Delete(InitHandShake.PidFile);
			File.Delete(ReadyFile);
			bool hadDatabase = File.Exists(UserDatabase.DatabasePath);
			string exe = typeof(AppHost).Assembly.Location;
			string processName = Path.GetFileName(exe);
			AppDomain domain = AppDomain.CreateDomain("DeviceWebServiceHost", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(exe) });
			Exception failure = null;
			var program = new Thread(() =>
			{
				try
				{
					domain.ExecuteAssembly(exe);
				}
				catch (Exception ex)
				{
					failure = ex;
				}
			}) { IsBackground = true };
			program.Start();

			Process device = null;
			using (var aliveRequest = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.AliveRequest." + processName))
			using (var lifeSign = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.LifeSign." + processName))
			using (var stopProcess = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.StopProcess." + processName))
			{
				try
				{
					// Until the device is ready the host waits.
					Thread.Sleep(2000);
					Assert.False(File.Exists(ReadyFile));

					device = StartDevice();
					Assert.True(WaitFor(() => File.Exists(ReadyFile) || !program.IsAlive, 30), "no ready file");
					Assert.True(program.IsAlive, "the program ended: " + failure);
					Assert.Contains("Web server init succeeded", File.ReadAllText("/rw/logs/initweb.log"));
					var context = Send("GET", "http://127.0.0.1:8080/api/context");
					Assert.Equal(200, context.Item1);
					Assert.Contains("\"Settings\":{", context.Item2);

					// Once started, the life sign comes from OnIsAlive's call of the friendly name route.
					lifeSign.Reset();
					aliveRequest.Set();
					Assert.True(lifeSign.WaitOne(TimeSpan.FromSeconds(10)));

					stopProcess.Set();
					Assert.True(program.Join(TimeSpan.FromSeconds(10)));
					Assert.Null(failure);
				}
				finally
				{
					stopProcess.Set();
					AppDomain.Unload(domain);
					if (device != null)
					{
						Stop(device, Signum.SIGTERM);
					}
				}
			}

			if (!hadDatabase)
			{
				File.Delete(UserDatabase.DatabasePath);
			}
		}

		[Fact]
		public void Sigterm_BeforeTheDeviceIsReady_EndsTheStart()
		{
			File.Delete(InitHandShake.PidFile);
			File.Delete(ReadyFile);
			string exe = typeof(AppHost).Assembly.Location;
			var host = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false });
			Process device = null;
			try
			{
				Thread.Sleep(2000);
				Syscall.kill(host.Id, Signum.SIGTERM);
				Thread.Sleep(500);

				// A device that gets ready afterwards is no longer waited for.
				device = StartDevice();
				Assert.False(WaitFor(() => File.Exists(ReadyFile), 4));
			}
			finally
			{
				Stop(host, Signum.SIGKILL);
				if (device != null)
				{
					Stop(device, Signum.SIGTERM);
				}
			}
		}

		#endregion
		#region The routes

		[Fact]
		public void Context_IsFullFirst_ThenOnlyWhatChanged()
		{
			RunHost((baseUrl, users) =>
			{
				AddUser(users, "admin1", true);
				DeviceContextHelper.Instance.StartDeviceProcessingThread();
				Thread.Sleep(1500);

				var full = Get<ContextResponse>(baseUrl + "api/context").Context;
				Assert.NotNull(full.Info.StaticInformation.SerialNumber);
				Assert.Equal(full.Info.StaticInformation.SerialNumber, full.Settings.FriendlyName);
				var sample = Assert.Single(full.Statistics);

				string marks = string.Format("BootMark={0}&InfoMark={1}&SettingsMark={2}&StatisticsMark={3}",
					full.General.BootKey, full.General.InfoKey, full.General.SettingsKey, sample.Mark);
				var unchanged = Get<ContextResponse>(baseUrl + "api/context?" + marks).Context;
				Assert.Equal(full.General, unchanged.General);
				Assert.Null(unchanged.Info);
				Assert.Null(unchanged.Settings);

				// A new settings mark brings the settings back; the statistics come as new samples are taken.
				Assert.Equal(200, Send("PUT", baseUrl + "api/context/settings/friendly_name", "{\"FriendlyName\":\"Studio B\"}", Login(baseUrl, "admin1")).Item1);
				Thread.Sleep(1200);
				var changed = Get<ContextResponse>(baseUrl + "api/context?" + marks).Context;
				Assert.Null(changed.Info);
				Assert.Equal("Studio B", changed.Settings.FriendlyName);
				Assert.True(Assert.Single(changed.Statistics).Mark > sample.Mark);

				// Marks of another boot ask for everything.
				Assert.NotNull(Get<ContextResponse>(baseUrl + "api/context?" + marks.Replace("BootMark=", "BootMark=1")).Context.Info);
			});
		}

		[Fact]
		public void Settings_AreKept_AndSettingsThatBreakAPipelineRuleAreRefused()
		{
			RunHost((baseUrl, users) =>
			{
				AddUser(users, "admin1", true);
				AddUser(users, "viewer", false);
				string admin = Login(baseUrl, "admin1");
				var streamer = new Streamer<RTSPSettings>();
				streamer.Settings.PathSuffix = "S0";

				var set = Send("PUT", baseUrl + "api/context/settings", new SetSettingsRequest { Settings = SettingsWith(streamer) }, admin);
				Assert.Equal(200, set.Item1);
				Assert.Contains("\"IsSuccess\":true", set.Item2);
				Assert.Equal("Studio A", Get<FriendlyNameRequestResponse>(baseUrl + "api/context/settings/friendly_name").FriendlyName);

				// Two video captures on one port.
				var refused = Send("PUT", baseUrl + "api/context/settings", new SetSettingsRequest { Settings = SettingsWith(new VideoCapture(), new VideoCapture()) }, admin);
				Assert.Contains("PipelineRuleViolationFailure", refused.Item2);
				Assert.Contains("\"IsSuccess\":false", refused.Item2);

				// The friendly name route; changes take CanApply.
				Assert.Equal(403, Send("PUT", baseUrl + "api/context/settings/friendly_name", "{\"FriendlyName\":\"Studio C\"}", Login(baseUrl, "viewer")).Item1);
				Assert.Equal(401, Send("PUT", baseUrl + "api/context/settings", new SetSettingsRequest { Settings = SettingsWith() }).Item1);
				Send("PUT", baseUrl + "api/context/settings/friendly_name", "{\"FriendlyName\":\"Studio C\"}", admin);
				Assert.Equal("Studio C", Get<FriendlyNameRequestResponse>(baseUrl + "api/context/settings/friendly_name").FriendlyName);
			});

			// The kept settings come back at the next start, with the types of their modules.
			DeviceContextHelper.Instance.Init();
			var settings = DeviceContextHelper.Instance.GetSettings();
			Assert.Equal("Studio C", settings.FriendlyName);
			Assert.IsType<Streamer<RTSPSettings>>(Assert.Single(settings.Pipeline.Modules));
		}

		[Fact]
		public void Users_TheDefaultAdminAddsTheFirstAdmin_WhoManagesTheUsers()
		{
			RunHost((baseUrl, users) =>
			{
				// The host made the default admin at its start, with the password of the environment.
				string defaultAdmin = Login(baseUrl, UserDatabase.DefaultAdminUserName);
				Assert.Contains("OperationInvalid", Send("PUT", baseUrl + "api/users/op", new UserRequest { Name = "op", Password = "Oper-Pass1" }, defaultAdmin).Item2);
				var first = Send("PUT", baseUrl + "api/users/admin1", new UserRequest { Name = "admin1", Password = "Admin-Pass1", IsAdmin = true }, defaultAdmin);
				Assert.Contains("\"IsSuccess\":true", first.Item2);

				// The first admin replaces the default admin, whose session ends.
				Assert.Null(users.GetUserAuthByUserName(UserDatabase.DefaultAdminUserName));
				Assert.Equal(401, Send("GET", baseUrl + "api/users", cookie: defaultAdmin).Item1);

				string admin = Login(baseUrl, "admin1", "Admin-Pass1");
				Assert.Contains("PasswordError_Length", Send("PUT", baseUrl + "api/users/op", new UserRequest { Name = "op", Password = "short" }, admin).Item2);
				Send("PUT", baseUrl + "api/users/op", new UserRequest { Name = "op", Password = "Oper-Pass1" }, admin);
				Send("POST", baseUrl + "api/users/op/edit", new EditUserRequest { Name = "op", Permissions = { UserPermissions.CanReboot } }, admin);
				var op = Get<GetUsersResponse>(baseUrl + "api/users", admin).Users.Single(u => u.Name == "op");
				Assert.Equal("CanReboot", string.Join(",", op.Permissions));
				Assert.False(op.IsAdmin);
				// The path alone names the user to edit.
				Send("POST", baseUrl + "api/users/op/edit", "{\"Permissions\":[\"CanApply\"]}", admin);
				Assert.Equal("CanApply", string.Join(",", Get<GetUsersResponse>(baseUrl + "api/users", admin).Users.Single(u => u.Name == "op").Permissions));

				// A user changes their own password, and may not list the users without CanEditUserTable.
				string user = Login(baseUrl, "op", "Oper-Pass1");
				Assert.Contains("\"IsSuccess\":true", Send("POST", baseUrl + "api/users/op/password", "{\"Password\":\"New-Pass22\"}", user).Item2);
				Assert.Equal(403, Send("GET", baseUrl + "api/users", cookie: Login(baseUrl, "op", "New-Pass22")).Item1);

				Assert.Contains("\"IsSuccess\":true", Send("DELETE", baseUrl + "api/users/op", cookie: admin).Item2);
				Assert.Equal(new[] { "admin1" }, Get<GetUsersResponse>(baseUrl + "api/users", admin).Users.Select(u => u.Name));
			});
		}

		[Fact]
		public void Users_RulesOfTheAdminRole()
		{
			RunHost((baseUrl, users) =>
			{
				AddUser(users, "admin1", true);
				AddUser(users, "editor", false, UserPermissions.CanEditUserTable);
				string admin = Login(baseUrl, "admin1");
				string editor = Login(baseUrl, "editor");

				// Only an admin deals with admins, and the last admin stays.
				Assert.Contains("OperationInvalid", Send("PUT", baseUrl + "api/users/boss", new UserRequest { Name = "boss", Password = "Boss-Pass1", IsAdmin = true }, editor).Item2);
				Assert.Contains("OperationInvalid", Send("POST", baseUrl + "api/users/editor/edit", new EditUserRequest { Name = "editor", IsAdmin = true }, editor).Item2);
				Assert.Contains("OperationInvalid", Send("POST", baseUrl + "api/users/admin1/password", "{\"Password\":\"Other-Pass1\"}", editor).Item2);
				Assert.Contains("OperationInvalid", Send("DELETE", baseUrl + "api/users/admin1", cookie: editor).Item2);
				Assert.Contains("Tried to delete the last admin", Send("DELETE", baseUrl + "api/users/admin1", cookie: admin).Item2);
				Assert.Contains("LookupFailed", Send("DELETE", baseUrl + "api/users/nobody", cookie: admin).Item2);

				// A user table change moves the user account mark.
				ulong before = DeviceContextHelper.Instance.GetContext(new ContextRequest()).General.UserAccountKey;
				Send("POST", baseUrl + "api/users/editor/edit", new EditUserRequest { Name = "editor", IsAdmin = true }, admin);
				Assert.True(users.GetUserAuthByUserName("editor").Roles.Contains("Admin"));
				Assert.Equal(before + 1, DeviceContextHelper.Instance.GetContext(new ContextRequest()).General.UserAccountKey);
			});
		}

		[Fact]
		public void Reboot_RunsTheRebootTool_AndTheStreamsAreThoseOfTheStreamers()
		{
			RunHost((baseUrl, users) =>
			{
				AddUser(users, "admin1", true);
				AddUser(users, "viewer", false, UserPermissions.CanApply);
				var streamer = new Streamer<RTSPSettings>();
				streamer.Settings.PathSuffix = "S0";
				Send("PUT", baseUrl + "api/context/settings", new SetSettingsRequest { Settings = SettingsWith(streamer, new Streamer<RTPSettings>()) }, Login(baseUrl, "admin1"));

				var streams = Get<QUALETRO.WebServiceModel.Private.GetStreamsResponse>(baseUrl + "api/private/encoder/streams");
				Assert.Equal(new[] { new Uri("rtsp://127.0.0.1:3049/S0") }, streams.Streams.Select(s => s.Uri));

				int calls = File.Exists(RebootCalls) ? File.ReadAllLines(RebootCalls).Length : 0;
				Assert.Equal(403, Send("POST", baseUrl + "api/command/reboot", cookie: Login(baseUrl, "viewer")).Item1);
				var reboot = Send("POST", baseUrl + "api/command/reboot", cookie: Login(baseUrl, "admin1"));
				Assert.Contains("\"IsSuccess\":true", reboot.Item2);
				Assert.True(WaitFor(() => File.Exists(RebootCalls) && File.ReadAllLines(RebootCalls).Length > calls, 5));
			});
		}

		#endregion
	}
}
