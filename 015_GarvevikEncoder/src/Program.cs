using System;
using System.Text;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

using Utilities.Device;
using Garvevik.Device;
using Garvevik.Device.Types;


/// \file
///\brief Encoder process.
namespace Garvevik.Encoder
{
      static class Program
      {
          /// <summary>
          /// The Remote encoder server object used to connect to the clients and handle the common processing.
          /// </summary>
        public static RemoteEncoderServer RemoteEncoder
        {
            get;
            private set;
        }

        /// <summary>
        /// called to cleanup all resources (done on cmd kill)
        /// </summary>
        /// <returns>true to tell we completed, false if nothing done</returns>
        static public bool OnCleanup()
        {
            // Detach comes before the streaming control is disposed, the reverse of startup order
            // in Main.
            if (RemoteEncoder != null)
            {
                RemoteEncoder.Detach();
            }
            
            StreamingControl.Instance.Dispose();

            return true;
        }

        /// <summary>
        /// Whether the watchdog contacts this for liveness.
        /// </summary>
        /// <returns>true if alive</returns>
        static public bool OnIsAlive()
        {
            // Liveness is judged only by whether a well-known remoting service is registered; the
            // count is non-zero only once Main has reached the RegisterWellKnownServiceType call.
            WellKnownServiceTypeEntry[] entries = RemotingConfiguration.GetRegisteredWellKnownServiceTypes();
            return (entries.Length > 0) ? true : false;
        }

        /// <summary>
        /// Main entry point for the encoding process.
        /// </summary>
          static void Main()
          {
              // Registered before anything else so a failure anywhere in startup, or later on a
              // worker thread, still reaches the crash log.
              System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

              try
              {
                  // setup quit signals
                  DeviceBase.RegisterSignals();
                  // create the pid file.
                  DeviceBase.CreatePidFile("/tmp/Encoder_pid");

                  // initialize the streaming control
                  StreamingControl.Instance.Init();
                  
                  // The server is created and attached only after StreamingControl.Instance.Init,
                  // so it never attaches before the hardware is prepared.
                  RemoteEncoder = new RemoteEncoderServer();
                  RemoteEncoder.Attach();

                  IpcChannel ipcChannel = new IpcChannel(RemoteEncoderServerFactory.ServerChannelName);
                  ChannelServices.RegisterChannel(ipcChannel, false);

                  // Singleton mode means all clients connecting through the IPC channel share one
                  // RemoteEncoderServerFactory instance.
                  RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteEncoderServerFactory), RemoteEncoderServerFactory.RemoteObjectIdentifier, WellKnownObjectMode.Singleton);

                  // The ready file is written only after the channel and service are registered,
                  // so clients waiting on it can connect at once.
                  DeviceBase.CreateRemotingReadyFile();

                  // this never quits for here on...
                  WatchdogListener watchDog = new WatchdogListener("Garvevik.Encoder.exe", OnCleanup, OnIsAlive);
                  // Run blocks; Main returns only if it throws.
                  watchDog.Run();
              }
              catch (Exception ex)
              {
                  Console.WriteLine("\n" + ex.ToString());
                  // Rethrowing lets the exception reach the unhandled-exception handler, which
                  // writes the log file.
                  throw;
              }

          }

        /// <summary>
        /// Catch all unhandled exceptions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"> args</param>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            string errMsg = String.Empty;
            if (ex != null)
            {
                errMsg = "Unhandled exception! : \n" + ex.ToString();
            }
            else
            {
                errMsg = "Unhandled exception, not an exception type: \n" + e.ExceptionObject.ToString();
            }
            // Opening with append false overwrites the log, so it holds only the most recent
            // crash.
            using (System.IO.StreamWriter fileLog = new System.IO.StreamWriter("/rw/logs/Garvevik.Encoder.UnHandledException.log", false))
            {
                fileLog.WriteLine(errMsg);
            }

            // Runs sync so the log reaches storage before the process dies.
            DeviceHelper.ExecuteProcess("sync", string.Empty, default(ProcessStartType));
        }
      }
}
