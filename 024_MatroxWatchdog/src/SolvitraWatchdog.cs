namespace Matrox.Watchdog
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using global::Utilities.Device;

    /// <summary>
    /// Monitor Matrox processes.
    /// </summary>
    /// <remarks>
    /// Test if the monitored process is alive. If it is not restart it.
    /// Restarts the process if it has crashed.
    /// </remarks>
    internal class SolvitraWatchdog : IDisposable
    {
        private const string EventLogSource = "Solvitra Watchdog";
        private const string EventLogName = "Garvevik Application";

        private static object lockerObject = new object();

        private SolvitraWatchdogConfig watchdogConfig;

        private EventWaitHandle processAliveRequestWaitHandle;
        private EventWaitHandle processLifeSignWaitHandle;
        private EventWaitHandle stopRequestWaitHandle;
        private EventWaitHandle globalStopRequestWaitHandle;
        private EventWaitHandle stopProcessWaitHandle;
        private EventWaitHandle cleanupDoneWaitHandle;

        private Thread monitoringThread;
        private Process monitoredProcess;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolvitraWatchdog"/> class.
        /// </summary>
        /// <param name="config">Watchdog configuration.</param>
        public SolvitraWatchdog(SolvitraWatchdogConfig config)
        {
            // Thrown before any handle is created; the manager catches this ArgumentException.
            if (!File.Exists(config.MonitoredProcessPath))
            {
                throw new ArgumentException("File does not exist! Verify the path of the process to monitor.");
            }

            if (!EventLog.SourceExists(SolvitraWatchdog.EventLogSource))
            {
                EventLog.CreateEventSource(SolvitraWatchdog.EventLogSource, SolvitraWatchdog.EventLogName);
            }

            watchdogConfig = config;

            // Names are built from MonitoredProcessName so the monitored process can open the same
            // events. Configurations with the same process name share these events.
            processAliveRequestWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.AliveRequest." + watchdogConfig.MonitoredProcessName);
            processLifeSignWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.LifeSign." + watchdogConfig.MonitoredProcessName);
            stopRequestWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.StopRequest." + watchdogConfig.MonitoredProcessName);
            cleanupDoneWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.CleanupDone." + watchdogConfig.MonitoredProcessName);
            stopProcessWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Solvitra.Watchdog.StopProcess." + watchdogConfig.MonitoredProcessName);
            // Throws if the manager has not created the global stop event yet.
            globalStopRequestWaitHandle = EventWaitHandle.OpenExisting("Solvitra.Watchdog.GlobalStopRequest");

            monitoringThread = new Thread(new ThreadStart(MonitorProcess));
            // A background thread does not keep the host process alive.
            monitoringThread.IsBackground = true;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SolvitraWatchdog"/> class.
        /// </summary>
        ~SolvitraWatchdog()
        {
            Dispose(false);
        }

        /// <summary>
        /// Gets or sets the config.
        /// </summary>
        /// <value>The config.</value>
        public SolvitraWatchdogConfig Config
        {
            get
            {
                return watchdogConfig;
            }

            set
            {
                // Interval must be strictly greater than Timeout; equal values are rejected. The
                // constructor writes the field directly, so this check applies only to later
                // assignments.
                if (value.Interval > value.Timeout)
                {
                    watchdogConfig = value;
                }
                else
                {
                    var message = string.Format(CultureInfo.CurrentCulture, "Process {0}: check interval must be longer than the timeout interval!", value.Name);
                    SolvitraLog.Write(message);
                    throw new ArgumentException(message);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
        public bool IsRunning
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the model monitored process.
        /// </summary>
        /// <value>The model monitored process.</value>
        [System.Security.SecurityCritical]
        public static Process GetExistingProcess(string name)
        {
            Process monitoredProcess;
            // No id means the process is not running. If the process exits between this lookup and
            // GetProcessById, the result is also null.
            var mId = DeviceHelper.GetProcessIdFromName(name);
            
            if (mId.HasValue)
            {
                try
                {
                    monitoredProcess = Process.GetProcessById(mId.Value);
                }
                catch (ArgumentException)
                {
                    string errMsg = string.Format(
                        CultureInfo.InvariantCulture,
                        "SolvitraWatchdog.GetExistingProcess: Unable to get the process object instance associated with PID: {0}",
                        mId);
                    SolvitraLog.Write(errMsg);
                    monitoredProcess = null;
                }
            }
            else
            {
                // Watched process was not running
                return null;
            }

            return monitoredProcess;
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        /// <returns><c>true</c> if this instance is started, <c>false</c> otherwise.</returns>
        [System.Security.SecurityCritical]
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        public bool Start()
        {
            bool watchdogStarted = false;
            try
            {
                monitoredProcess = GetExistingProcess(watchdogConfig.MonitoredProcessName);

                if (monitoredProcess == null)
                {
                    // A new process is launched only when no running one is found.
                    ProcessStartInfo processToWatch = new ProcessStartInfo(watchdogConfig.MonitoredProcessPath);
                    // Redirecting standard output requires UseShellExecute to be false.
                    processToWatch.UseShellExecute = false;
                    processToWatch.RedirectStandardOutput = true;
                    processToWatch.CreateNoWindow = true;
                    monitoredProcess = new Process();
                    monitoredProcess.StartInfo = processToWatch;

                    watchdogStarted = monitoredProcess.Start();
                    // The redirected output is read and dropped, or a chatty process blocks once
                    // the pipe is full.
                    monitoredProcess.BeginOutputReadLine();
                }

                // RestartProcess calls Start from the monitoring thread while IsRunning is true,
                // so the thread is not started a second time. After a Stop (reset) the loop has
                // ended: a Thread can be started only once, so a new one runs the loop, and the
                // stop request that ended the previous one is cleared.
                if (watchdogStarted && !IsRunning)
                {
                    if (monitoringThread.ThreadState != System.Threading.ThreadState.Unstarted)
                    {
                        monitoringThread = new Thread(new ThreadStart(MonitorProcess));
                        monitoringThread.IsBackground = true;
                    }

                    stopRequestWaitHandle.Reset();
                    monitoringThread.Start();
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                SolvitraLog.Write("SolvitraWatchdog.Start(): Caught Win32Exception! Unable to start process.");
                watchdogStarted = false;
            }
            catch (System.InvalidOperationException)
            {
                SolvitraLog.Write("SolvitraWatchdog.Start(): Caught InvalidOperationException! Unable to start process.");
                watchdogStarted = false;
            }

            return watchdogStarted;
        }

        /// <summary>
        /// Waits for termination of the monitoring thread.
        /// </summary>
        public bool Stop()
        {
            // Nothing to signal when the monitoring loop never ran or has already exited.
            if (!IsRunning)
            {
                return true;
            }

            stopRequestWaitHandle.Set();

            bool success = true;
            try
            {
                // Waits for the loop to see the stop request (within a Timeout round) and to end
                // the process (up to ExitTimeout milliseconds); both are in milliseconds.
                if (!monitoringThread.Join(TimeSpan.FromMilliseconds(Config.Timeout + Config.ExitTimeout)))
                {
                    SolvitraLog.Write("SolvitraWatchdog.Stop(): monitoringThread.Join() Timed out! Forcing thread abortion");
                    success = false;
                    monitoringThread.Abort();
                }
            }
            catch (System.Threading.ThreadStateException)
            {
                success = false;
                SolvitraLog.Write("SolvitraWatchdog.Stop(): Caught ThreadStateException! unable to stop a thread that was not started!");
            }

            return success;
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
        /// Releases all resource used by this <see cref="Matrox.Watchdog.SolvitraWatchdog"/> object.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> also disposes member waithandles and processes.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The monitoring thread is stopped first so it no longer waits on the handles
                // disposed below.
                if (!Stop())
                {
                    SolvitraLog.Write("SolvitraWatchdog.Dispose(): Unable to stop the monitoring process.");
                }

                processAliveRequestWaitHandle.Dispose();
                processLifeSignWaitHandle.Dispose();
                stopRequestWaitHandle.Dispose();
                stopProcessWaitHandle.Dispose();
                globalStopRequestWaitHandle.Dispose();
                cleanupDoneWaitHandle.Dispose();

                monitoredProcess?.Dispose();
            }
        }

        /// <summary>
        /// Restarts the (crashed) process
        /// </summary>
        [System.Security.SecurityCritical]
        protected void RestartProcess()
        {
            Start();
        }

        /// <summary>
        /// Monitors the process.
        /// </summary>
        [System.Security.SecurityCritical]
        protected void MonitorProcess()
        {
            // WaitAny returns the lowest index when several handles are set, so the global stop
            // wins over the stop request, and both win over a life sign. Position 1 is
            // stopRequestWaitHandle.
            var handles = new EventWaitHandle[]
                {
                    globalStopRequestWaitHandle,
                    stopRequestWaitHandle, 
                    processLifeSignWaitHandle
                };

            bool exitLoop = false;
            while (!exitLoop)
            {
                IsRunning = true;

                DateTime iterationStart = DateTime.Now;

                // The life sign is cleared before the alive request is raised, so a sign left from
                // the previous round is not taken as this round's answer.
                processLifeSignWaitHandle.Reset();
                processAliveRequestWaitHandle.Set();

                const int WaitHandleGlobalResetRequestIndex = 1;
                const int WaitHandleGlobalStopRequestIndex = 0;
                const int WaitHandleProcessLifeSignRequestIndex = 2;

                // Timeout is in milliseconds.
                int waitHandleIndex = WaitHandle.WaitAny(handles, Config.Timeout);

                if (waitHandleIndex == WaitHandleProcessLifeSignRequestIndex)
                {
                    processLifeSignWaitHandle.Reset();
                    // Keeps rounds Interval apart from the start of each round. Example: Interval
                    // 5000 and an answer after 1200 ms gives a 3800 ms wait; an answer after more
                    // than 5000 ms gives 0.
                    var waitDelay = Config.Interval - (int)(DateTime.Now - iterationStart).TotalMilliseconds;
                    // A stop request seen during this wait exits the loop without EndProcess.
                    if (stopRequestWaitHandle.WaitOne(Math.Max(0, waitDelay)))
                    {
                        exitLoop = true;
                    }
                }
                else if ((waitHandleIndex == WaitHandleGlobalResetRequestIndex) || (waitHandleIndex == WaitHandleGlobalStopRequestIndex))
                {
                    // Blocks this thread for up to ExitTimeout milliseconds.
                    EndProcess();

                    exitLoop = true;
                }
                else if (waitHandleIndex == WaitHandle.WaitTimeout)
                {
                    // Signal if the process has timed out.
                    lock (lockerObject)
                    {
                        string warningMessage = string.Format(
                            CultureInfo.InvariantCulture,
                            "SolvitraWatchdog.MonitorProcess(): Timeout has been reached! Monitored process is non-responsive! Process Name: {0}",
                            monitoredProcess.StartInfo.FileName);
                        SolvitraLog.Write(warningMessage);
                        
                        // lockerObject is static, so restarts are serialized across all watchdogs.
                        // The loop keeps running after a restart.
                        RestartProcess();
                    }
                }
            }

            // Cleared after the loop so a later Stop returns true at once.
            IsRunning = false;
        }

        private void EndProcess()
        {
            // Send signal to cleanly shutdown
            stopProcessWaitHandle.Set();

            // Wait for CleanupDone to be signalled.
            bool WaitHandleExitedSuccessfully = cleanupDoneWaitHandle.WaitOne(Config.ExitTimeout);

            // If we timed out then kill the process
            if (!WaitHandleExitedSuccessfully && !monitoredProcess.HasExited)
            {
                // Killed only when the process has not signalled CleanupDone within ExitTimeout
                // milliseconds and is still running: Kill throws on a process that has exited.
                monitoredProcess.Kill();
            }
        }
    }
}
