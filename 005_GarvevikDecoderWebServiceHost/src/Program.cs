/*
 * Starts the decoder web service only after another process signals readiness. It waits for a pid
 * file, then for a ready file named with that pid, initialises the host and device context, and
 * listens on loopback port 8080. It then blocks until SIGINT or SIGTERM. Unhandled exceptions are
 * written to a log file and flushed to disk with sync.
 */
using System;
using System.Threading;
using Garvevik.Device.ServiceInterface;
using Garvevik.Types;
using Garvevik.WebServiceUtils;
using Mono.Unix;
using Mono.Unix.Native;

namespace Garvevik.Decoder.WebServiceHost
{
    class Program
    {
		private static void Main()
		{
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			String exporterStarterPid = "/tmp/Decoder_pid";
			// Polls every 100 ms with no timeout, so startup blocks until the pid file exists.
			while(!System.IO.File.Exists(exporterStarterPid))
			{
				Thread.Sleep(100);
			}
			String pidValue = System.IO.File.ReadAllText(exporterStarterPid);
			String fileToWaitFor = "/tmp/DeviceRemotingReady.";
			// The pid text is appended untrimmed, so content 1234 gives
			// /tmp/DeviceRemotingReady.1234.
			fileToWaitFor += pidValue;
			while(!System.IO.File.Exists(fileToWaitFor))
			{
				Thread.Sleep(100);
			}
			
			AppHost appHost = new AppHost();
			// Init runs AppHost.Configure; the device type and device context are set up before
			// Start opens the listener.
			appHost.Init();
			
			WebServiceUtils.WebServiceUtils.InitDeviceType(DeviceType.kDecoder);
            DeviceContextHelper.Instance.Init();
			
			appHost.Start("http://127.0.0.1:8080/");
			DeviceContextHelper.Instance.StartDeviceProcessingThread();
			
            var signals = new[] { 
                new UnixSignal(Signum.SIGINT),
                new UnixSignal(Signum.SIGTERM),
            };
            var exit = false;
            while(!exit)
            {
              // Wait for a signal to be delivered
              var id = UnixSignal.WaitAny (signals);
              // Only an index into signals counts as delivery; any other result loops back to wait
              // again.
              if(id >= 0 && id < signals.Length)
              {
                  if(signals[id].IsSet)
                  {
                      exit = true;
                  }
              }
            }
		}
		
		private static  void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception ex = e.ExceptionObject as Exception;
			String toLog = String.Empty;
			if (ex != null)
			{
				toLog = "Unhandled exception! : \n" + ex.ToString();
			}
			else
			{
				toLog = "Unhandled exception, not an exception type: \n" + e.ExceptionObject.ToString();
			}
			// Passing false overwrites the file, so it keeps only the latest unhandled exception.
			using (var sw = new System.IO.StreamWriter("/rw/logs/Garvevik.Decoder.WebServiceHost.UnHandledException.log", false))
			{
				sw.WriteLine(toLog);
			}
            
            // Flush file system buffers so the log reaches the disk
			Utilities.Device.DeviceHelper.ExecuteProcess("sync", String.Empty, Utilities.Device.ProcessStartType.Wait);
		}
    }
}
