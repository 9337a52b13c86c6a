/*
 * Sets up logging, exposes the watchdog manager type over an IPC remoting channel, starts the
 * manager, and then blocks on the manager's stop and reset signals. A reset request stops the
 * manager and starts it again without leaving the loop. A stop request stops the manager, ends the
 * loop, disposes it and unregisters the channel. Any unhandled exception is written to a fixed
 * file and flushed to storage before the process goes down.
 */
#region Using Declarations
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;

using Matrox.Utilities;
using Utilities.Device;
#endregion

namespace Matrox.Watchdog
{
    static class Program
    {
        #region Main
        static int Main()
        {
            // Subscribed before anything else so that failures during logging, channel or manager
            // setup also reach the handler.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // Start the log
            SolvitraLog.LogConfig = new SolvitraLogConfig("/var/log/mono/Watchdog/SolvitraLogs.log", "SolvitraWatchdog");

            // Create the main manager.
            SolvitraWatchdogManager solvitraWatchdogManager = new SolvitraWatchdogManager();

            // Reuse an Ipc channel if existing
            IChannel channel = ChannelServices.GetChannel("IpcWatchdogChannel");

            // GetChannel gives null when no channel of this name is registered yet; registering a
            // second channel under the same name would throw.
            if (channel == null) //then create a new IpcWatchdogChannel
            {
                channel = new IpcServerChannel("IpcWatchdogChannel");
                ChannelServices.RegisterChannel(channel, false);
            }

            //Register the manager as a remoting service
            RemotingConfiguration.RegisterWellKnownServiceType( typeof(SolvitraWatchdogManager),
                                                                "SolvitraWatchdogManager",
                                                                WellKnownObjectMode.Singleton);

            //Start the manager for the first time
            solvitraWatchdogManager.Start();

            // WaitAny returns the index of the signalled handle, so these positions must match the
            // eIndex values the switch compares against; if both are set at once, WaitAny reports
            // the lower index, the stop handle.
            EventWaitHandle[] handles = new EventWaitHandle[2];
            handles[0] = solvitraWatchdogManager.GlobalStopRequestWaitHandle;
            handles[1] = solvitraWatchdogManager.GlobalResetRequestWaitHandle;

            bool bRun = true;
            while (bRun)
            {
                int eventHandleIndex = WaitHandle.WaitAny(handles);

                switch (eventHandleIndex)
                {
                    // Stop requested. 
                    case (int)eIndex.Stop:
                        solvitraWatchdogManager.Stop();
                        bRun = false;
                        break;

                    // Reset requested. 
                    case (int)eIndex.Reset:
                        // The reset handle is cleared before restarting so that the next WaitAny
                        // does not report the same request again.
                        solvitraWatchdogManager.GlobalResetRequestWaitHandle.Reset();
                        solvitraWatchdogManager.Stop();
                        solvitraWatchdogManager.Start();
                        break;
                }
            }

            solvitraWatchdogManager.Dispose();

            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
            }

            return 0;
        }

        /// <summary>
        /// Handles the unhandle exceptions for this application.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.UnhandledExceptionEventArgs"/> instance containing the event data.</param>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject can be any object, not only an Exception, so the cast may give null.
            Exception ex = e.ExceptionObject as Exception;
            string message = string.Empty;

            if (ex != null)
            {
                message = "Unhandled exception! : \n" + ex.ToString();
            }
            else
            {
                message = "Unhandled exception, not an exception type: \n" + e.ExceptionObject.ToString();
            }

            // Passing false overwrites the file, so only the most recent unhandled exception is
            // kept.
            using (StreamWriter sw = new StreamWriter("/rw/logs/Watchdog.UnHandledException.log", false))
            {
                sw.WriteLine(message);
            }

            // Runs the system sync command and waits for it, so the log file is flushed to storage
            // before the runtime ends the process.
            DeviceHelper.ExecuteProcess("sync", String.Empty, ProcessStartType.Wait);
        }
        #endregion Main
    }
}
