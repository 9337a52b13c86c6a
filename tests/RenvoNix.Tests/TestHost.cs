using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using Funq;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Configuration;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using ServiceStack.Text;
using ServiceStack.Web;
using QUALETRO.WebServiceHost.Utils;
using RenvoNix.Device;
using RenvoNix.Device.QUALETRO;
using RenvoNix.FileSystem.MediaFinder;
using RenvoNix.Network.PowerStreamWebAPI;
using RenvoNix.Network.PowerStreamWebAPI.Interfaces;
using ValvoRo.JalriTia;
using Xunit;

namespace RenvoNix.Tests
{
    /// <summary>
    /// The tests that use the host run one after the other: there is one board.
    /// </summary>
    [CollectionDefinition(Name)]
    public class HostCollection : ICollectionFixture<TestHost>
    {
        public const string Name = "RenvoNix host";
    }

    /// <summary>
    /// A web API host of the tests: it configures itself with RenvoNix's own
    /// PowerStreamWebAPIHostExtensions.Configure and serves RenvoNix's services on a free
    /// 127.0.0.1 port, over the board stand-in. It is not the program's host, whose licence check
    /// stays as it is. Its users live in a database file of its own. The device context is
    /// registered here with the services it needs but none of the system's D-Bus services (the
    /// date, time and systemd contexts stay null), so that nothing of this machine's clock or
    /// configuration is read or changed.
    /// </summary>
    public sealed class TestHost : AppSelfHostBase, IPowerStreamWebAPIHost
    {
        public const string AdminPassword = "Test-Admin1";
        public const string OperatorName = "operator";
        public const string OperatorPassword = "Test-Operator1";

        private readonly string databasePath = Path.Combine(Path.GetTempPath(), "RenvoNix.Tests." + Guid.NewGuid().ToString("N") + ".sqlite");

        public TestHost() : base("RenvoNix test host", typeof(PowerStreamWebAPIService).Assembly)
        {
            Environment.SetEnvironmentVariable(UserDatabase.DefaultAdminPasswordVariable, AdminPassword);

            // The program's log goes to RenvoNix.Tests.log beside the tests.
            var appender = new log4net.Appender.FileAppender
            {
                File = Path.Combine(AppContext.BaseDirectory, "RenvoNix.Tests.log"),
                AppendToFile = false,
                Layout = new log4net.Layout.PatternLayout("%date [%thread] %-5level %logger - %message%newline%exception")
            };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(SV2DeviceContext).Assembly), appender);

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";

            Init();
            Start(BaseUrl);
        }

        public string BaseUrl { get; }

        public override void Configure(Container container)
        {
            container.Register<IDbConnectionFactory>(new OrmLiteConnectionFactory(databasePath, SqliteDialect.Provider));
            container.Register<IDeviceContext>(NewDeviceContext).InitializedBy((c, i) => i.Initialize(c)).ReusedWithin(ReuseScope.Container);

            PowerStreamWebAPIHostExtensions.Configure(this, container);

            // A user allowed everything the routes ask for.
            var repository = container.Resolve<IUserAuthRepository>();
            repository.CreateUserAuth(new UserAuth
            {
                UserName = OperatorName,
                Permissions = new List<string> { "CanApply", "CanEditUserTable", "CanReboot" }
            }, OperatorPassword);
        }

        /// <summary>
        /// The device context, given what the container would set on it, except the D-Bus
        /// services of the system.
        /// </summary>
        private static IDeviceContext NewDeviceContext(Container container)
        {
            var deviceContext = new SV2DeviceContext(container);
            typeof(SV2DeviceContext).GetProperty(nameof(SV2DeviceContext.Container)).SetValue(deviceContext, container);
            typeof(SV2DeviceContext).GetProperty(nameof(SV2DeviceContext.MediaFinderContext)).SetValue(deviceContext, container.Resolve<IMediaFinderContext>());
            return deviceContext;
        }

        /// <summary>
        /// Sends a JSON request as the operator (or without credentials) and returns the status and
        /// the body.
        /// </summary>
        public (int Status, string Body) Send(string method, string path, object body = null, bool authenticated = true)
        {
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl + path.TrimStart('/'));
            request.Method = method;
            request.Accept = "application/json";
            request.Timeout = 60000;
            if (authenticated)
            {
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(OperatorName + ":" + OperatorPassword));
            }
            if (body != null)
            {
                request.ContentType = "application/json";
                var bytes = Encoding.UTF8.GetBytes(body as string ?? JsonSerializer.SerializeToString(body, body.GetType()));
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
            {
                response = errorResponse;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return ((int)response.StatusCode, reader.ReadToEnd());
            }
        }

        public T Get<T>(string path)
        {
            var (status, body) = Send("GET", path);
            Assert.True(status == 200, $"GET {path}: {status} {body}");
            return JsonSerializer.DeserializeFromString<T>(body);
        }

        IAppSettings IPowerStreamWebAPIHost.AppSettings { get => base.AppSettings; set => base.AppSettings = value; }

        HostConfig IPowerStreamWebAPIHost.Config { get => base.Config; set => base.Config = value; }

        List<IPlugin> IPowerStreamWebAPIHost.Plugins { get => base.Plugins; set => base.Plugins = value; }

        List<Action<IRequest, IResponse>> IPowerStreamWebAPIHost.PreRequestFilters { get => base.PreRequestFilters; set => base.PreRequestFilters = value; }

        /// <summary>
        /// The device (with its pipeline) and the modules of the session go before the container
        /// ends the board's session, which would leave them without their native modules.
        /// </summary>
        public override void Dispose()
        {
            (Container.TryResolve<IDeviceContext>() as IDisposable)?.Dispose();
            Container.TryResolve<XSession<ISV2Architecture>>()?.Dispose();
            base.Dispose();
            File.Delete(databasePath);
        }
    }
}
