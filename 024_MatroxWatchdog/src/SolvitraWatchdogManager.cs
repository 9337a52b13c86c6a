namespace Matrox.Watchdog
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using global::Utilities.Device;

    /// <summary>
    /// Manages all SolvitraWatchdog objects
    /// </summary>
    public class SolvitraWatchdogManager : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Common handle name for Global Stop request across various SOLVITRA watchdog clients
        /// </summary>
        public const string GlobalStopRequestHandleName = @"Solvitra.Watchdog.GlobalStopRequest";

        /// <summary>
        /// Common handle name for Global Reset request across various SOLVITRA watchdog clients
        /// </summary>
        public const string GlobalResetRequestHandleName = @"Solvitra.Watchdog.GlobalResetRequest";

        private Dictionary<string, SolvitraWatchdog> ascendingWatchdogDictionnary = new Dictionary<string, SolvitraWatchdog>();
        private Dictionary<string, SolvitraWatchdog> descendingWatchdogDictionnary = new Dictionary<string, SolvitraWatchdog>();
        private bool exiting;
        private bool watchdogCreated;

        /// <summary>
        /// ObjectCollection of daemon objects
        /// </summary>
        private System.Collections.ObjectModel.Collection<DaemonBase> daemonCollection = new System.Collections.ObjectModel.Collection<DaemonBase>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SolvitraWatchdogManager"/> class.
        /// </summary>
        public SolvitraWatchdogManager()
        {
            // Named events are shared system-wide, and SolvitraWatchdog opens this one with
            // OpenExisting, so the manager must be constructed before any watchdog. Manual reset
            // keeps it set until reset, so every monitoring thread sees one Set.
            GlobalStopRequestWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, GlobalStopRequestHandleName);
            GlobalResetRequestWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, GlobalResetRequestHandleName);
            
            daemonCollection.Add(new ApacheDaemon(10000));
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SolvitraWatchdogManager"/> class.
        /// </summary>
        ~SolvitraWatchdogManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Gets or sets the waithandle to close the whole application
        /// </summary>
        /// <value>WaitHandle.</value>
        public EventWaitHandle GlobalStopRequestWaitHandle { get; set; }

        /// <summary>
        /// Gets or sets the waithandle to reset the whole application
        /// </summary>
        /// <value>WaitHandle.</value>
        public EventWaitHandle GlobalResetRequestWaitHandle { get; set; }

        /// <summary>
        /// Starts all monitoring
        /// </summary>
        public void Start()
        {
            exiting = false;

            // Watchdogs are created once; a later Start reuses the same objects instead of reading
            // the configuration again.
            if (!watchdogCreated)
            {
                CreateWatchdogs();
            }

            // Daemons are started before the watchdogs and stopped after them.
            foreach (var daemon in daemonCollection)
            {
                daemon.StartDaemon();
            }

            StartWatchdogs();
        }

        /// <summary>
        /// Stops all monitoring
        /// </summary>
        public void Stop()
        {
            // The exiting flag makes Stop run its work once, even if it is called again.
            if (!exiting)
            {
                exiting = true;
                
                // Watchdogs stop in descending priority, the reverse of their start order.
                StopWatchdogs();
                StopDaemons();
            }
        }

        /// <summary>
        /// Signal that global watcdog termination is required, to be used by non-watchdog applications
        /// </summary>
        public void SignalGlobalStop()
        {
            // Each monitoring thread's WaitAny returns index 0 for this event, ends its process
            // and leaves its loop.
            GlobalStopRequestWaitHandle.Set();
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all resource used by this <see cref="Matrox.Watchdog.SolvitraWatchdogManager"/> object.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed objects are touched only when disposing; from the finalizer they may already
            // be finalized.
            if (disposing)
            {
                foreach (SolvitraWatchdog watchdog in ascendingWatchdogDictionnary.Values)
                {
                    // Disposing a watchdog also stops its monitoring thread.
                    watchdog.Dispose();
                }

                GlobalResetRequestWaitHandle.Dispose();
                GlobalStopRequestWaitHandle.Dispose();
            }
        }

        private void StopDaemons()
        {
            if (this.daemonCollection.Count > 0)
            {
                foreach (var entry in this.daemonCollection)
                {
                    entry.StopDaemon();
                }
            }
            else
            {
                SolvitraLog.Write("SolvitraWatchdogManager.StopDaemons(): daemonCollection is empty!");
            }
        }

        private void CreateWatchdogs()
        {
            SolvitraWatchdogConfigList configs = WatchdogSettings.Instance.ConfigList;
            
            try
            {
                // One ArgumentException ends the whole loop: a missing executable or a duplicate
                // Name skips every configuration after it, and the entries already added remain.
                foreach (SolvitraWatchdogConfig config in configs.ProcessConfigurations)
                {
                    this.ascendingWatchdogDictionnary.Add(config.Name, new SolvitraWatchdog(config));
                }
            }
            catch (ArgumentException e)
            {
                SolvitraLog.Write("SolvitraWatchdogManager.CreateWatchdogs(): Caught ArgumentException! " + e.Message);
            }

            // Enumeration order of these dictionaries sets start and stop order. OrderBy is
            // stable, so equal priorities keep configuration order. Example: priorities 3, 1, 2
            // start as 1, 2, 3 and stop as 3, 2, 1.
            ascendingWatchdogDictionnary = ascendingWatchdogDictionnary.OrderBy(entry => entry.Value.Config.Priority).
                ToDictionary(pair => pair.Key, pair => pair.Value);
            descendingWatchdogDictionnary = ascendingWatchdogDictionnary.OrderByDescending(entry => entry.Value.Config.Priority).
                ToDictionary(pair => pair.Key, pair => pair.Value);

            // Set even when some configurations failed, so creation is not retried.
            watchdogCreated = true;
        }

        [System.Security.SecurityCritical]
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        private void StartWatchdogs()
        {
            if (ascendingWatchdogDictionnary.Count > 0)
            {
                foreach (SolvitraWatchdog watchdog in ascendingWatchdogDictionnary.Values)
                {
                    watchdog.Start();
                }
            }
            else
            {
                SolvitraLog.Write("SolvitraWatchdogManager.StartWatchdogs(): ascendingWatchdogDictionnary is empty!");
            }
        }

        private void StopWatchdogs()
        {
            if (descendingWatchdogDictionnary.Count > 0)
            {
                exiting = true;
                foreach (SolvitraWatchdog watchdog in descendingWatchdogDictionnary.Values)
                {
                    watchdog.Stop();
                }
            }
            else
            {
                SolvitraLog.Write("SolvitraWatchdogManager.StopWatchdogs(): ascendingWatchdogDictionnary is empty!");
            }
        }
    }
}
