using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using QUALETRO.Device.WebServiceHost;
using QUALETRO.WebServiceHost.Utils;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using Xunit;

namespace QUALETRO.Host.Tests
{
	/// <summary>
	/// The user authenticator host (022): its program as it starts, and its AppHost on a free
	/// 127.0.0.1 port over a database file of the test's own, given as a registered connection factory.
	/// </summary>
	public class UserAuthenticatorHostTests
	{
		private const string Password = "Test-Pass1";

		static UserAuthenticatorHostTests()
		{
			Environment.SetEnvironmentVariable(UserDatabase.DefaultAdminPasswordVariable, Password);
		}

		/// <summary>Runs the AppHost over the database file, as the program starts it, until the action ends.</summary>
		private static void RunHost(string databasePath, Action<string> whileRunning)
		{
			int port;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			string baseUrl = "http://127.0.0.1:" + port + "/";
			using (var host = new AppHost())
			{
				host.Container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(databasePath, SqliteDialect.Provider));
				host.Init().Start(baseUrl);
				whileRunning(baseUrl);
			}
		}

		private static string TempDatabase()
		{
			return Path.Combine(Path.GetTempPath(), "QUALETRO.Host.Tests." + Guid.NewGuid().ToString("N") + ".sqlite");
		}

		/// <summary>Sends a request and returns the status and the body.</summary>
		private static Tuple<int, string, WebHeaderCollection> Send(string method, string url, string json = null, string cookie = null)
		{
			var request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			if (cookie != null)
			{
				request.Headers["Cookie"] = cookie;
			}
			if (json != null)
			{
				request.ContentType = "application/json";
				byte[] body = Encoding.UTF8.GetBytes(json);
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(body, 0, body.Length);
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
				return Tuple.Create((int)response.StatusCode, reader.ReadToEnd(), response.Headers);
			}
		}

		private static string Login(string password)
		{
			return "{\"UserName\":\"" + UserDatabase.DefaultAdminUserName + "\",\"Password\":\"" + password + "\"}";
		}

		[Fact]
		public void Start_AnswersTheWatchdogThroughTheAliveRoute()
		{
			// The program runs in an application domain of its own, as its entry assembly: Main blocks
			// in the watchdog listener, which is named after the entry assembly.
			// It keeps its users in /rw/config; a database the test creates there goes with it.
			bool hadDatabase = File.Exists(UserDatabase.DatabasePath);
			string exe = typeof(AppHost).Assembly.Location;
			string processName = Path.GetFileName(exe);
			AppDomain domain = AppDomain.CreateDomain("UserAuthenticatorHost", null,
				new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(exe) });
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

			using (var aliveRequest = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.AliveRequest." + processName))
			using (var lifeSign = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.LifeSign." + processName))
			using (var stopProcess = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.StopProcess." + processName))
			{
				var watch = Stopwatch.StartNew();
				bool served = false;
				while (!served && watch.Elapsed < TimeSpan.FromSeconds(15) && program.IsAlive)
				{
					try
					{
						served = Send("GET", "http://127.0.0.1:8081/api/fwAuthenticator/alive").Item1 == 200;
					}
					catch (WebException)
					{
						Thread.Sleep(200);
					}
				}
				Assert.True(served, "the host did not answer on 8081: " + failure);

				// Once started, the life sign comes from OnIsAlive's call of the alive route.
				lifeSign.Reset();
				aliveRequest.Set();
				Assert.True(lifeSign.WaitOne(TimeSpan.FromSeconds(10)));

				stopProcess.Set();
				Assert.True(program.Join(TimeSpan.FromSeconds(10)));
				Assert.Null(failure);
				AppDomain.Unload(domain);
			}

			if (!hadDatabase)
			{
				File.Delete(UserDatabase.DatabasePath);
			}
		}

		[Fact]
		public void AliveRoute_AnswersJson_AndOtherVerbsAre404()
		{
			RunHost(TempDatabase(), baseUrl =>
			{
				var alive = Send("GET", baseUrl + "api/fwAuthenticator/alive");
				Assert.Equal(200, alive.Item1);
				Assert.StartsWith("application/json", alive.Item3["Content-Type"]);
				Assert.Contains("GetAliveResponse", alive.Item2);

				// The route takes GET only.
				var post = Send("POST", baseUrl + "api/fwAuthenticator/alive", "{}");
				Assert.Equal(404, post.Item1);
				Assert.Contains("\"ResponseStatus\"", post.Item2);
			});
		}

		[Fact]
		public void Login_AsTheDefaultAdmin_AndAWrongPasswordIsRefused()
		{
			string database = TempDatabase();
			RunHost(database, baseUrl =>
			{
				var login = Send("POST", baseUrl + "auth/credentials", Login(Password));
				Assert.Equal(200, login.Item1);
				string cookie = login.Item3["Set-Cookie"].Split(';')[0];
				Assert.StartsWith("ss-id=", cookie);

				// The session knows the user.
				var session = Send("GET", baseUrl + "auth", cookie: cookie);
				Assert.Equal(200, session.Item1);
				Assert.Contains("\"UserName\":\"defaultAdmin\"", session.Item2);

				Assert.Equal(401, Send("POST", baseUrl + "auth/credentials", Login(Password + "x")).Item1);
				Assert.Equal(401, Send("GET", baseUrl + "auth").Item1);
			});

			// The password is kept salted and hashed, not in plain text.
			Assert.DoesNotContain(Password, File.ReadAllText(database));
		}

		[Fact]
		public void UserDatabase_SurvivesRestarts_AndTheDefaultAdminIsCreatedOnlyWhenNoAdminExists()
		{
			string database = TempDatabase();
			Func<IDbConnection> open = () => new OrmLiteConnectionFactory(database, SqliteDialect.Provider).OpenDbConnection();

			RunHost(database, baseUrl => { });
			RunHost(database, baseUrl => Assert.Equal(200, Send("POST", baseUrl + "auth/credentials", Login(Password)).Item1));
			using (IDbConnection db = open())
			{
				UserAuth defaultAdmin = db.Select<UserAuth>().Single();
				Assert.Equal(new[] { UserDatabase.DefaultAdminRole }, defaultAdmin.Roles);

				// The first actual admin replaces the default admin.
				db.Delete(defaultAdmin);
				db.Insert(new UserAuth { UserName = "admin1", Roles = { "Admin" } });
			}

			RunHost(database, baseUrl => { });
			using (IDbConnection db = open())
			{
				Assert.Equal(new[] { "admin1" }, db.Select<UserAuth>().Select(u => u.UserName));
			}
		}

		[Theory]
		[InlineData("defaultadmin", CredentialValidity.UsernameError_DefaultAdmin)]
		[InlineData("abcdefghijklmnopqrstuvwxyz0123456", CredentialValidity.UsernameError_Length)]
		[InlineData("jean luc", CredentialValidity.UsernameError_InvalidCharacter)]
		[InlineData("rené", CredentialValidity.UsernameError_InvalidCharacter)]
		[InlineData("1user", CredentialValidity.UsernameError_InvalidFirstCharacter)]
		[InlineData("user!", CredentialValidity.UsernameError_Punctuation)]
		[InlineData("Operator", CredentialValidity.UsernameError_AlreadyExists)]
		[InlineData("", CredentialValidity.StringIsEmpty)]
		[InlineData("new.user_2-b", CredentialValidity.NoError)]
		public void CredentialValidity_RefusesABadUserName(string userName, CredentialValidity expected)
		{
			Assert.Equal(expected, Sv2CredentialValidation.ValidateUserName(userName, new[] { "operator" }));
		}

		[Theory]
		[InlineData("pässword1", CredentialValidity.PasswordError_Accent)]
		[InlineData("short1", CredentialValidity.PasswordError_Length)]
		[InlineData("pass word1", CredentialValidity.PasswordError_Whitespace)]
		[InlineData("User.Name1", CredentialValidity.PasswordError_SameAsUserName)]
		[InlineData(null, CredentialValidity.StringIsEmpty)]
		[InlineData("Str0ng!Pass", CredentialValidity.NoError)]
		public void CredentialValidity_RefusesAWeakPassword(string password, CredentialValidity expected)
		{
			Assert.Equal(expected, Sv2CredentialValidation.ValidatePassword("user.name1", password));
		}
	}
}
