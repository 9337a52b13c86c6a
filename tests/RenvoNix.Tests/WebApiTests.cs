using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using QUALETRO.Types;
using QUALETRO.WebServiceModel;
using QUALETRO.WebServiceModel.Decoder;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Text;
using Xunit;
using ContextResponse = QUALETRO.WebServiceModel.Decoder.ContextResponse;
using MarkMap = QUALETRO.Types.Decoder.ContextDetails.MarkMap;

namespace RenvoNix.Tests
{
    /// <summary>
    /// The web API jobs of RenvoNix behind its licence check, JSON over HTTP against the test host;
    /// and the program's own start, which ends at the licence check.
    /// </summary>
    [Collection(HostCollection.Name)]
    public class WebApiTests
    {
        private readonly TestHost host;

        public WebApiTests(TestHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Sends a JSON request as the given user (Basic), with the given cookie, or anonymously.
        /// </summary>
        private (HttpStatusCode Status, string Body, HttpResponseMessage Response) Send(HttpMethod method, string path, object body = null, string user = null, string password = null, string cookie = null)
        {
            using (var client = new HttpClient(new HttpClientHandler { UseCookies = false }))
            using (var request = new HttpRequestMessage(method, host.BaseUrl + path))
            {
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                if (user != null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
                }
                if (cookie != null)
                {
                    request.Headers.Add("Cookie", cookie);
                }
                if (body != null)
                {
                    request.Content = new StringContent(JsonSerializer.SerializeToString(body, body.GetType()), Encoding.UTF8, "application/json");
                }
                var response = client.SendAsync(request).Result;
                return (response.StatusCode, response.Content.ReadAsStringAsync().Result, response);
            }
        }

        private T Read<T>((HttpStatusCode Status, string Body, HttpResponseMessage Response) answer)
        {
            Assert.True(answer.Status == HttpStatusCode.OK, $"{answer.Status} {answer.Body}");
            return JsonSerializer.DeserializeFromString<T>(answer.Body);
        }

        private static string[] Calls(string tool) => File.Exists($"/tmp/{tool}.calls") ? File.ReadAllLines($"/tmp/{tool}.calls") : new string[0];

        private static T WaitFor<T>(Func<T> read, Func<T, bool> until, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            var value = read();
            while (!until(value) && DateTime.UtcNow < end)
            {
                Thread.Sleep(200);
                value = read();
            }
            return value;
        }

        [Fact]
        public void TheContextIsGivenInFullThenOnlyWhatChanged()
        {
            var full = host.Get<ContextResponse>("api/decoder/context").Context;

            Assert.NotNull(full.Info.StaticInformation);
            Assert.NotNull(full.Info.VersionsInformation);
            Assert.NotNull(full.Settings);
            Assert.NotNull(full.Statistics);
            Assert.True(full.MarkMap[MarkMap.SettingsKey] > 0);
            Assert.True(full.MarkMap.ContainsKey(MarkMap.GeneralBootKey));

            var marks = "{" + string.Join(",", full.MarkMap.Select(p => p.Key + ":" + p.Value)) + "}";
            var (_, body) = host.Send("GET", "api/decoder/context?MarkMap=" + Uri.EscapeDataString(marks));
            var delta = JsonSerializer.DeserializeFromString<ContextResponse>(body).Context;

            Assert.True(delta.Settings == null && delta.Info?.StaticInformation == null && delta.Info?.VersionsInformation == null, body);
            Assert.Equal(full.MarkMap[MarkMap.SettingsKey], delta.MarkMap[MarkMap.SettingsKey]);
        }

        [Fact]
        public void TheDefaultSettingsAreGiven()
        {
            var settings = host.Get<GetDefaultSettingsResponse>("api/decoder/context/settings/default").Settings;
            var current = host.Get<ContextResponse>("api/decoder/context").Context.Settings;

            Assert.NotEmpty(settings.Pipeline.Modules);
            Assert.Equal(PowerRecoveryPolicy.NoBoot, settings.PowerRecoveryPolicy);
            Assert.Equal(current.FriendlyName, settings.FriendlyName);
            Assert.NotNull(settings.TimeSettings);
        }

        [Fact]
        public void ALoginOpensTheGuardedRoutesThatItsPermissionsAllow()
        {
            host.Container.Resolve<IUserAuthRepository>().CreateUserAuth(new UserAuth { UserName = "guest", Permissions = new List<string> { "CanApply" } }, "Guest-Pass1");

            var (status, _, _) = Send(HttpMethod.Get, "api/users");
            Assert.Equal(HttpStatusCode.Unauthorized, status);
            (status, _, _) = Send(HttpMethod.Post, "auth/credentials", new Authenticate { UserName = TestHost.OperatorName, Password = "wrong-password" });
            Assert.Equal(HttpStatusCode.Unauthorized, status);

            var login = Send(HttpMethod.Post, "auth/credentials", new Authenticate { UserName = TestHost.OperatorName, Password = TestHost.OperatorPassword });
            Assert.Equal(TestHost.OperatorName, Read<AuthenticateResponse>(login).UserName);
            var cookie = login.Response.Headers.GetValues("Set-Cookie").First().Split(';')[0];
            Assert.Contains(Read<GetUsersResponse>(Send(HttpMethod.Get, "api/users", cookie: cookie)).Users, p => p.Name == TestHost.OperatorName);

            login = Send(HttpMethod.Post, "auth/credentials", new Authenticate { UserName = "guest", Password = "Guest-Pass1" });
            cookie = login.Response.Headers.GetValues("Set-Cookie").First().Split(';')[0];
            Assert.Equal(HttpStatusCode.Forbidden, Send(HttpMethod.Get, "api/users", cookie: cookie).Status);
            Assert.Equal(HttpStatusCode.Forbidden, Send(HttpMethod.Get, "api/users", user: "guest", password: "Guest-Pass1").Status);
        }

        [Fact]
        public void TheDefaultAdminMakesTheFirstAdminWhoSetsThePasswordsAndTheUserTable()
        {
            var users = Read<GetUsersResponse>(Send(HttpMethod.Get, "api/users", user: TestHost.OperatorName, password: TestHost.OperatorPassword)).Users;
            Assert.Contains(users, p => p.Name == "defaultAdmin" && p.IsDefaultAdmin);

            // Only the default admin may make the first admin, who replaces it.
            Assert.Equal(HttpStatusCode.Forbidden, Send(HttpMethod.Put, "api/first_admin", new FirstAdminUserRequest { UserName = "chief", Password = "Chief-Pass1" }, TestHost.OperatorName, TestHost.OperatorPassword).Status);
            // A name that is taken makes no admin, so the default admin stays.
            Assert.False(Read<AggregateResult>(Send(HttpMethod.Put, "api/first_admin", new FirstAdminUserRequest { UserName = TestHost.OperatorName, Password = "Chief-Pass1" }, "defaultAdmin", TestHost.AdminPassword)).IsSuccess);
            var first = Read<AggregateResult>(Send(HttpMethod.Put, "api/first_admin", new FirstAdminUserRequest { UserName = "chief", Password = "Chief-Pass1" }, "defaultAdmin", TestHost.AdminPassword));
            Assert.True(first.IsSuccess, first.Details);
            users = Read<GetUsersResponse>(Send(HttpMethod.Get, "api/users", user: "chief", password: "Chief-Pass1")).Users;
            Assert.DoesNotContain(users, p => p.Name == "defaultAdmin");
            Assert.Contains(users, p => p.Name == "chief" && p.IsAdmin && p.Permissions.Count == 3);

            // A password that breaks the rules is refused; a valid one replaces the old one.
            var result = Read<Result>(Send(HttpMethod.Post, "api/users/chief/password", new SetUserPasswordRequest { Password = "short" }, "chief", "Chief-Pass1"));
            Assert.Equal(ResultValue.OperationInvalid, result.Value);
            result = Read<Result>(Send(HttpMethod.Post, "api/users/chief/password", new SetUserPasswordRequest { Password = "Chief-Pass2" }, "chief", "Chief-Pass1"));
            Assert.True(result.IsSuccess, result.Details);
            Assert.Equal(HttpStatusCode.Unauthorized, Send(HttpMethod.Get, "api/users", user: "chief", password: "Chief-Pass1").Status);

            // The table: add two users, then edit one and leave the other out, which deletes it.
            UserEdition Edition(string name, bool isAdmin, string password, params UserPermissions[] permissions) => new UserEdition
            {
                User = new User { Name = name, IsAdmin = isAdmin, Permissions = permissions.ToList() },
                Password = password,
                OverwritePassword = false
            };
            var all = new[] { UserPermissions.CanApply, UserPermissions.CanEditUserTable, UserPermissions.CanReboot };
            var table = new SetUsersRequest
            {
                Users = new List<UserEdition>
                {
                    Edition("chief", true, null, all),
                    Edition(TestHost.OperatorName, false, null, all),
                    Edition("viewer", false, "Viewer-Pass1"),
                    Edition("visitor", false, "Visitor-Pass1", UserPermissions.CanReboot)
                }
            };
            var set = Read<SetUsersResponse>(Send(HttpMethod.Put, "api/users", table, "chief", "Chief-Pass2"));
            Assert.True(set.Result.IsSuccess, set.Result.Details);
            Assert.Contains(set.Users, p => p.Name == "visitor" && p.Permissions.SequenceEqual(new[] { UserPermissions.CanReboot }));

            table.Users.RemoveAt(3);
            table.Users[2].User.Permissions.Add(UserPermissions.CanApply);
            set = Read<SetUsersResponse>(Send(HttpMethod.Put, "api/users", table, "chief", "Chief-Pass2"));
            Assert.True(set.Result.IsSuccess, set.Result.Details);
            Assert.Equal(new[] { "chief", TestHost.OperatorName, "viewer" }, set.Users.Select(p => p.Name).OrderBy(p => p));
            Assert.Equal(new[] { UserPermissions.CanApply }, set.Users.Single(p => p.Name == "viewer").Permissions);
            Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Get, "auth/basic", user: "viewer", password: "Viewer-Pass1").Status);
        }

        [Fact]
        public void TheCommandsRunTheDeviceTools()
        {
            var reboots = Calls("SolvitraReboot").Length;
            var result = Read<Result>(Send(HttpMethod.Post, "api/command/reboot", new RebootRequest(), TestHost.OperatorName, TestHost.OperatorPassword));
            Assert.True(result.IsSuccess, result.Details);
            Assert.Equal(reboots + 1, WaitFor(() => Calls("SolvitraReboot").Length, p => p > reboots, TimeSpan.FromSeconds(10)));

            result = Read<Result>(Send(HttpMethod.Delete, "api/command/logs?Criteria=DeleteExpiredPackages", null, TestHost.OperatorName, TestHost.OperatorPassword));
            Assert.True(result.IsSuccess, result.Details);
            Assert.Equal("delete_expired", Calls("clean_logs.sh").Last());

            var packages = Read<CreateLogPackageResponse>(Send(HttpMethod.Post, "api/command/logs/package", new CreateLogPackageRequest { PackageType = LogFileType.Log | LogFileType.Audit, PackagePassword = "Package-Pass1" }, TestHost.OperatorName, TestHost.OperatorPassword)).PackagesDetails;
            Assert.Equal(new[] { "logs", "audits" }, packages.Select(p => p.LogType));
            Assert.All(packages, p => Assert.True(p.Result.IsSuccess, p.Result.Details));
            Assert.StartsWith("/files/logs/logs-", packages[0].FilePath);
            Assert.StartsWith("/files/audits/audits-", packages[1].FilePath);
            Assert.Equal(new[] { "logs", "audits password" }, Calls("compress_logs.sh").TakeLast(2));
            packages.ForEach(p => File.Delete("/usr/share/apache2/htdocs" + p.FilePath));

            var debug = Read<ConfigureDebugControlResponse>(Send(HttpMethod.Post, "api/command/debug", new ConfigureDebugControlRequest { ControlString = "trace on; rm -rf /" }, TestHost.OperatorName, TestHost.OperatorPassword));
            Assert.True(debug.Result.IsSuccess, debug.Result.Details);
            Assert.Equal("trace on rm -rf", Calls("configdebug.sh").Last());
        }

        [Fact]
        public void TheMediaFilesInTheInternalMemoryAreReportedInTheContext()
        {
            Directory.CreateDirectory("/failsafe");
            var path = $"/failsafe/renvonix-webapi-{Guid.NewGuid():N}.mp4";
            File.WriteAllBytes(path, new byte[1234]);
            try
            {
                // The media finder scans every 30 seconds.
                var found = WaitFor(() => host.Get<ContextResponse>("api/decoder/context").Context.Info.StreamsInformation.DiscoveredStreamInformationList,
                    p => p.Any(s => s.Uri.AbsolutePath == path), TimeSpan.FromSeconds(40));
                var media = found.Single(s => s.Uri.AbsolutePath == path);
                Assert.Equal(1234, media.FileSize);
                Assert.Equal("file", media.Uri.Scheme);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TheProgramStopsAtItsLicenceCheck()
        {
            // tests/RenvoNix.Tests/bin/<Configuration>/<framework>/ → 021_QUALETRO/bin/<Configuration>/<framework>/
            var testFolder = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            var root = testFolder.Parent.Parent.Parent.Parent.Parent.FullName;
            var program = Path.Combine(root, "021_QUALETRO", "bin", testFolder.Parent.Name, testFolder.Name, "RenvoNix.dll");
            var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.GetTempPath() };
            startInfo.ArgumentList.Add(program);
            startInfo.Environment.Remove("servicestack__license");

            using (var process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000), "RenvoNix did not stop");
                Assert.NotEqual(0, process.ExitCode);
                Assert.Contains("Servicestack license is missing from application configuration file.", output + error.Result);
            }
        }
    }
}
