/*
 * Starts the decoder process. It picks local player mode when a test video is found on removable
 * media and otherwise initializes the decoding controller. It then publishes the remote decoder
 * object over an IPC remoting channel and hands control to a watchdog listener. The watchdog calls
 * OnIsAlive to check that remoting is registered and OnCleanup to detach the remote object and
 * dispose whichever controller Main initialized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Utilities.Device;
using Garvevik.Device;

namespace Garvevik.Decoder
{
    using System = global::System;

    /// <summary>
    /// Main Management class of the Garvevik Decoder.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// RemoteDecoder : Access to the Remote object
        /// </summary>
        public static RemoteDecoderServer RemoteDecoder { get; private set; }

        /// <summary>
        /// Set once in Main from the media search, so OnCleanup disposes the same controller that
        /// was initialized.
        /// </summary>
        private static bool LocalPlayerMode { get; set; }

        /// <summary>
        /// Called when this process is ordered (by the Watchdog Watchee) to stop... 
        /// The registered callback shall perform/initiate a gracious cleanup in this regard.
        /// </summary>
        /// <returns>Always true</returns>
        [SuppressMessage("Microsoft.Design", "CA2000:DisposeObjectsBeforeLosingScope")]
        public static bool OnCleanup()
        {
            // Detaches the remote object before disposing the controller that its calls are
            // forwarded to.
            if (RemoteDecoder != null)
                RemoteDecoder.Detach();

            if (!LocalPlayerMode)
                DecodingControl.Instance.Dispose();
            else
                PlayingControl.Instance.Dispose();

            return true;
        }

        /// <summary>
        /// "IsAlive" handler called by the watchdog.
        /// </summary>
        /// <returns>True when remote objects are registered</returns>
        public static bool OnIsAlive()
        {
            WellKnownServiceTypeEntry[] types = RemotingConfiguration.GetRegisteredWellKnownServiceTypes();
 
            // This becomes true only after Main registers the factory type, so the process reports
            // itself alive once remoting is set up.
            return (types.Length > 0); //Remote objects (name records) are registered
        }

        [SuppressMessage("Microsoft.Design", "CA1031:Do not catch general exception types")]
        [SuppressMessage("Microsoft.Design", "CA2000:DisposeObjectsBeforeLosingScope")]
        static void Main()
        {
            // Hooked first so that a failure in any later startup step is written to the log file.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            try
            {
                DeviceBase.RegisterSignals();
                DeviceBase.CreatePidFile("/tmp/Decoder_pid");

                string[] mediaFilesFound = PlayingControl.SearchForMediaFiles();
                LocalPlayerMode = mediaFilesFound.Length > 0;

                if (!LocalPlayerMode)
                {
                    DecodingControl.Instance.Init();
                }
                else
                {
                    PlayingControl.Instance.Init();
                    // Set before StartPlayerThread below, because the player thread reads this
                    // list once when it begins.
                    PlayingControl.Instance.AvailableMediaFiles = mediaFilesFound;
                }


                #region set it up
                RemoteDecoder = new RemoteDecoderServer();

                RemoteDecoder.Attach();

                // The channel name and object URI come from the factory, so clients and server use
                // the same values.
                IpcChannel srvChannel = new IpcChannel(RemoteDecoderServerFactory.ServerChannelName);

                ChannelServices.RegisterChannel(srvChannel, false); //Registers a new channel { name/address }...

                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteDecoderServerFactory),
                     RemoteDecoderServerFactory.RemoteObjectIdentifier, WellKnownObjectMode.Singleton); 

                // Written only after the channel and the service type are registered, so the file
                // signals that clients can connect.
                DeviceBase.CreateRemotingReadyFile();
                #endregion

                if (LocalPlayerMode)
                {
                    PlayingControl.StartPlayerThread();
                }
                
                #region Register to the watchdog...
                new WatchdogListener("Garvevik.Decoder.exe", OnCleanup, OnIsAlive).Run();
                #endregion
            }
            catch (Exception exp)
            {
                Console.WriteLine("\n" + exp.ToString());
                // Rethrowing keeps the original stack trace. The exception then goes unhandled,
                // and the handler writes it to the log.
                throw;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA2000:DisposeObjectsBeforeLosingScope")]
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exp = e.ExceptionObject as Exception;
            string unhandledException = String.Empty;

            if (exp != null)
                unhandledException = "Unhandled exception! : \n" + exp.ToString();
            else
                unhandledException = "Unhandled exception, not an exception type: \n" + e.ExceptionObject.ToString();

            // Passing false overwrites the log each time, so it keeps only the latest failure.
            using (StreamWriter writer = new StreamWriter("/rw/logs/Garvevik.Decoder.UnHandledException.log", false))
            {
                writer.WriteLine(unhandledException);
            }

            // Runs the sync command and waits for it to finish, so the log is flushed to storage
            // before the process ends.
            DeviceHelper.ExecuteProcess("sync", String.Empty, ProcessStartType.Wait);
        }
    }
}
