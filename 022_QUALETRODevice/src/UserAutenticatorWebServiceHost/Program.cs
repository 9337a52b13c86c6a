/*
 * Runs the web service under a watchdog. Main registers a crash handler, creates a
 * WatchdogListener with OnIsAlive as its health callback, starts the AppHost on the local port,
 * marks startup complete and then hands control to the listener's Run. OnIsAlive reports the
 * startup tracker's own state until Complete has been called, and after that it probes the
 * service's alive route over HTTP.
 */
using System;
using log4net;
using ServiceStack;
using QUALETRO.Device.UserAuthenticator.Types;
using QUALETRO.Device.WebServiceHost;
using Utilities.Device;

namespace QUALETRO.Device.UserAutenticatorWebServiceHost
{
    class Program
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Program));
        private static WatchdogProcessInit initProcess = new WatchdogProcessInit();
        /// <summary>
        /// A single request with no parameters, reused by every probe.
        /// </summary>
        private static GetAliveRequest request = new GetAliveRequest();
        private static JsonServiceClient client = new JsonServiceClient("http://127.0.0.1:8081/");

        public static bool OnIsAlive()
        {
            // Until Main calls Complete, the HTTP server may not be listening yet, so liveness
            // comes from the startup tracker.
            if (initProcess.InitCompleted == false)
            {
                return initProcess.IsAlive;
            }

            // Each probe gets its own client, which is disposed when the probe finishes.
            using (JsonServiceClient client = new JsonServiceClient("http://127.0.0.1:8081/"))
            {
                try
                {
                    // Any exception, such as a refused connection, a timeout or an error status,
                    // counts as not alive.
                    client.Get(request);
                    return true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return false;
                }

            }
        }

        static void Main(string[] args)
        {
            // Registered first, so failures during startup are also logged.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // Each StartStep opens a timed phase: 2 s for creating the listener, then 5 s for
            // starting the host.
            initProcess.StartStep(TimeSpan.FromSeconds(2.0));
            WatchdogListener watchdogListener = new WatchdogListener(OnIsAlive);

            initProcess.StartStep(TimeSpan.FromSeconds(5.0));
            new AppHost()
            .Init()
            .Start("http://127.0.0.1:8081/");

            initProcess.Complete();

            watchdogListener.Run();
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so the fallback branch logs the event args
            // instead.
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                Log.Fatal("Unhandled exception - process crash", ex);
                Console.WriteLine("Unhandled exception - process crash: " + ex.ToString());
            }
            else
            {
                Log.Fatal("Unhandled exception, not an exception type: " + e.ToString());
                Console.WriteLine("Unhandled exception, not an exception type: " + e.ToString());
            }

            // Both branches end the process with exit code -1 after logging.
            Environment.Exit(-1);
        }

    }
}
