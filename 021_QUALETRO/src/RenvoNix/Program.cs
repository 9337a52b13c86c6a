/*
 * Starts the web service: the working directory is set to the folder holding the assembly, and
 * ServiceStack logging is routed through log4net. It then builds and runs an ASP.NET Core host
 * that uses the PowerStreamWebAPI startup class and listens on port 8080 on every interface.
 */
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using RenvoNix.Network.PowerStreamWebAPI;
using log4net.Config;
using ServiceStack.Logging;
using ServiceStack.Logging.Log4Net;

namespace RenvoNix
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var binLocationdid = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // This must come before the logging setup, because "log4net.config" is a relative path
            // resolved against the working directory.
            Directory.SetCurrentDirectory(binLocationdid);

            LogManager.LogFactory = new Log4NetFactory("log4net.config");

            var host = BuildWebHost(args);
                // Run blocks until the host shuts down.
                host.Run();
             
        }

        public static IWebHost BuildWebHost(string[] args) =>
            WebHost.CreateDefaultBuilder(args)
                .UseStartup<PowerStreamWebAPI>()
                .UseUrls("http://*:8080")
                .Build();
    }
}
