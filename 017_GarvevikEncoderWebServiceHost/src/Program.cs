/*
 * Starts the encoder web service host once an external remoting process signals it is ready, then
 * blocks until SIGINT or SIGTERM arrives. Startup reads a pid from one file, waits for a ready
 * file named with that pid, and then brings up the host and device context. Only after that does
 * it listen on loopback and start device processing. Unhandled exceptions are written to a log
 * file and flushed to disk with sync.
 */
using System;
using System.Text;
using System.Threading;
using System.IO;

using Funq;
using ServiceStack.ServiceInterface;
using ServiceStack.ServiceInterface.Cors;
using ServiceStack.WebHost.Endpoints;

using Garvevik.Device.ServiceInterface;
using Garvevik.Types;
using Garvevik.WebServiceUtils;

using Utilities.Device;

using Mono.Unix;
using Mono.Unix.Native;


namespace Garvevik.Encoder.WebServiceHost
{
    //Entry point for the application.
    public class Program
    {
        private static void Main()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //Wait for remoting to signal ready before connecting
            string pifile = "/tmp/Encoder_pid";
            // Polls every 100 ms with no timeout, so startup waits for as long as the pid file is
            // missing.
            while( !File.Exists( pifile ) )
            {
                Thread.Sleep( 100 );
            }
            string pid = File.ReadAllText( pifile );

            // ReadAllText returns the file content unchanged, so the suffix is the exact text of
            // the pid file.
            string readyFile = "/tmp/DeviceRemotingReady." + pid;
            while( !File.Exists( readyFile ) )
            {
                Thread.Sleep( 100 );
            }

            //Initialize AppHost
            AppHost appHost = new AppHost();
            // Init must run before Start so that routes, auth and CORS are set up before requests
            // arrive.
            appHost.Init();

            //Initialize WebServiceUtils
            WebServiceUtils.WebServiceUtils.InitDeviceType( DeviceType.ENC );

            //Initialize DeviceContextHelper
            DeviceContextHelper.Instance.Init();

            appHost.Start( "http://127.0.0.1:8080/" );

            //Start device processing
            DeviceContextHelper.Instance.StartDeviceProcessingThread();

            //Register for aborting signal
            UnixSignal[] signals = new UnixSignal[] {
                new UnixSignal( Signum.SIGINT ),
                new UnixSignal( Signum.SIGTERM ),
            };

            bool exit = false;
            while( !exit )
            {
                // WaitAny blocks until one of the signals fires and returns its index.
                int id = UnixSignal.WaitAny( signals );
                if( id >= 0 && id < signals.Length )
                {
                    if( signals[id].IsSet )
                    { 
                        // Leaving the loop ends Main and the process.
                        exit = true;
                    }
                }
            }
        }

        private static void CurrentDomain_UnhandledException( object sender, UnhandledExceptionEventArgs e )
        {
            string str = string.Empty;
            Exception ex = e.ExceptionObject as Exception;
            if( ex != null )
            {
                str = "Unhandled exception! : \n" + ex.ToString();
            }
            else
            {
                str = "Unhandled exception, not an exception type: \n" + e.ExceptionObject.ToString();
            }

            // Passing false overwrites the log, so only the most recent unhandled exception is
            // kept.
            using( StreamWriter sw = new StreamWriter( "/rw/logs/Garvevik.Encoder.WebServiceHost.UnHandledException.log", false ) )
            {
                sw.WriteLine( str );
            }
            DeviceHelper.ExecuteProcess( "sync", string.Empty, ProcessStartType.Launch );
        }
    }
}
