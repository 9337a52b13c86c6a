namespace Matrox.Watchdog
{
    using System.IO;
    using System.Timers;
    using global::Utilities.Device;

    /// <summary>
    /// Keeps the apache web server running: started with the watchdog, checked at every interval
    /// and started again when it is not running, stopped with the watchdog.
    /// Does nothing where apache is not installed.
    /// </summary>
    internal class ApacheDaemon : DaemonBase
    {
        private const string ApacheControlPath = "/usr/sbin/apachectl";

        // The server process is named httpd or, on Debian-like systems, apache2.
        private static readonly string[] ApacheProcessNames = new string[] { "httpd", "apache2" };

        /// <summary>
        /// Initializes a new instance of the <see cref="ApacheDaemon"/> class.
        /// </summary>
        /// <param name="interval">Interval in milliseconds at which apache is checked.</param>
        public ApacheDaemon(int interval)
            : base("apache", interval)
        {
            VerifyDaemonStateTimer.Elapsed += ElapsedTimerCallback;
        }

        public override bool StartDaemon()
        {
            VerifyDaemonStateTimer.Start();

            return VerifyDaemonState();
        }

        public override bool StopDaemon()
        {
            VerifyDaemonStateTimer.Stop();

            if (!File.Exists(ApacheControlPath))
            {
                return true;
            }

            DeviceHelper.ExecuteProcess(ApacheControlPath, "stop", ProcessStartType.Wait);

            return true;
        }

        public override bool VerifyDaemonState()
        {
            if (IsApacheRunning())
            {
                return true;
            }

            if (!File.Exists(ApacheControlPath))
            {
                return false;
            }

            SolvitraLog.Write("ApacheDaemon.VerifyDaemonState(): apache is not running, starting it.");
            DeviceHelper.ExecuteProcess(ApacheControlPath, "start", ProcessStartType.Wait);

            return IsApacheRunning();
        }

        protected override void ElapsedTimerCallback(object sender, ElapsedEventArgs args)
        {
            VerifyDaemonState();
        }

        private static bool IsApacheRunning()
        {
            foreach (string processName in ApacheProcessNames)
            {
                if (DeviceHelper.IsProcessRunning(processName))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
