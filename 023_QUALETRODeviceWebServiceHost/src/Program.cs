using System;
using System.IO;
using System.Threading;
using Nito.AsyncEx;
using ServiceStack;
using QUALETRO.Device.ServiceInterface;
using System.Threading.Tasks;
using Mono.Unix;
using Mono.Unix.Native;
using System.Timers;
using QUALETRO.Device.Remoting.Utils;
using Utilities.Device;
using System.Reflection;

namespace QUALETRO.Device.WebServiceHost
{
    class Program
    {
        static readonly Log4netExt Log = new Log4netExt(log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
        private static WatchdogProcessInit initProcess = new WatchdogProcessInit();

        /// <summary>
        /// Watchdog health callback. Until init completes, it reports the init step state. After
        /// that it calls the local web service, and any exception, including a refused connection,
        /// counts as not alive.
        /// </summary>
        public static bool OnIsAlive()
        {
            // if after the initialization, we want to check for the web services as well.
            if (initProcess.InitCompleted)
            {
                // This will let it know the web services are still up and running.
                using (var client = new JsonServiceClient("http://127.0.0.1:8080/"))
                {
                    var request = new QUALETRO.WebServiceModel.GetFriendlyNameRequest();
                    try
                    {
                        var response = client.Get(request);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // in this instance this will cause the watch dog not to trip during the initialization.
                return initProcess.IsAlive;
            }
        }

        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // The next step creates the Self-Hosted web service - There is a 2 second wait for the operating
            // system itself to get connected to the network.
            initProcess.StartStep(TimeSpan.FromSeconds(2));
            var watchdog = new WatchdogListener(OnIsAlive);

            // Second step is to start the watchdog timer - this gets started AFTER the network initialiation
            // wait, but BEFORE the WaitForInit wait.
            initProcess.StartStep(TimeSpan.FromSeconds(1));
            // Forces a full collection once an hour: 1000 * 60 * 60 = 3,600,000 ms.
            using (var nativeGcTimer = new System.Timers.Timer(1000 * 60 * 60))
            {
                nativeGcTimer.Elapsed += (sender, e) =>
                {
                    GC.Collect();
                };
                nativeGcTimer.Start();

                AsyncContext.Run(async () =>
                {
                    using (var cancelToken = new CancellationTokenSource())
                    {
                        // New Init Procedure - Step 3
                        // The next step is to wait for the init of the device to be complete - this waits for about 10 seconds.
                        initProcess.StartStep(TimeSpan.FromSeconds(10));

                        var taskWaitForDeviceReady = InitHandShake.WaitForDeviceReadyAsync(cancelToken.Token);


                        initProcess.StartStep(TimeSpan.FromSeconds(2));
                        var taskWaitForExitSignal = Task.Factory.StartNew(() =>
                        {
                            var aSignal = new UnixSignal(Signum.SIGTERM);
                            //wait for SIGTERM signal
                            TimeSpan timeout = TimeSpan.FromMilliseconds(50);
                            // On timeout WaitAny returns the timeout value of 50, so the loop
                            // polls every 50 ms and only leaves on SIGTERM or cancellation.
                            while (UnixSignal.WaitAny(new[] { aSignal }, timeout) == timeout.Milliseconds)
                            {
                                if (cancelToken.IsCancellationRequested)
                                    break;
                            }

                            // Signals shutdown through the shared token, which is also passed to
                            // the device-ready wait.
                            cancelToken.Cancel();

                        }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

                        initProcess.StartStep(TimeSpan.FromSeconds(15));

                        // If SIGTERM arrives first, or the device-ready task faults or is
                        // cancelled, the whole start-up sequence is skipped and execution goes
                        // straight to completing init and running the watchdog.
                        if ((await Task.WhenAny(taskWaitForDeviceReady, taskWaitForExitSignal).ConfigureAwait(false)) == taskWaitForDeviceReady)
                        {
                            if (!taskWaitForDeviceReady.IsCanceled && !taskWaitForDeviceReady.IsFaulted)
                            {
                                // Stops the signal-polling loop so the task can be awaited; it
                                // exits within one 50 ms poll.
                                cancelToken.Cancel();
                                await taskWaitForExitSignal.ConfigureAwait(false);
                                taskWaitForExitSignal.Dispose();
                                taskWaitForExitSignal = null;

                                // This will wait for the ready signal to be completed, or it will cause an
                                // exception.
                                await taskWaitForDeviceReady.ConfigureAwait(false);
                                taskWaitForDeviceReady.Dispose();
                                taskWaitForDeviceReady = null;


                                // Step 4 - tells the device that it has completed the BOOT operation. 
                                initProcess.StartStep(TimeSpan.FromSeconds(10));

                                // We want to prefer to create the AppHost before the device is initiated, but for now
                                // the device NEEDS to go first.
                                DeviceContextHelper.Instance.Init();

                                // Step 5 - create the web services host
                                initProcess.StartStep(TimeSpan.FromSeconds(5));
                                // The host must be listening before the warm-up requests below,
                                // which target this same address.
                                new AppHost().Init().Start("http://127.0.0.1:8080/");

                                // Step 6 - starts the device surface communications
                                initProcess.StartStep(TimeSpan.FromSeconds(5));
                                DeviceContextHelper.Instance.StartDeviceProcessingThread();

                                // Step 7
                                initProcess.StartStep(TimeSpan.FromSeconds(5));
                                await InitWebEntryPointAsync().ConfigureAwait(false);

                                // This marker file is written only on the device-ready path, after
                                // the warm-up loop returns, whether or not a warm-up request
                                // succeeded.
                                File.Create("/tmp/DeviceWebServiceReady");
                            }
                        }
                    }
                }); // Closes the AsyncContext.Run

                // Final step is to complete the watchdog initialization
                initProcess.Complete();

                // this will block until watchdog stop gets called.
                watchdog.Run();
                nativeGcTimer.Stop();
            }
        }

        /// <summary>
        /// Calling the Web Server will cause the web server to finish being loaded...
        /// so this will cause the Web server to be loaded before enabling the UI on the device
        /// </summary>
        private static async Task InitWebEntryPointAsync()
        {            
            using (var client = new JsonServiceClient("http://127.0.0.1:8080/"))
            {
                var request = new QUALETRO.WebServiceModel.ContextRequest
                {
                    BootMark = 0,
                    GeneralMark = 0,
                    InfoMark = 0,
                    SettingsMark = 0,
                    StatisticsMark = 0
                };
                // Up to 10 attempts with a 5 s pause after each failure, so at most about 50 s of
                // waiting plus request time; giving up does not throw.
                var retryCount = 10;
                var initialRetryCount = retryCount;

                bool success = false;
                do
                {
                    try
                    {
                        // The attempt number counts from 1: retryCount 10 gives attempt 1, and
                        // retryCount 1 gives attempt 10.
                        var message = string.Format("{0}: Web server init attempt {1}\n", DateTime.Now, (initialRetryCount - retryCount) + 1);
                        File.AppendAllText("/rw/logs/initweb.log", message);
                        await client.GetAsync(request).ConfigureAwait(false);
                        File.AppendAllText("/rw/logs/initweb.log", string.Format("{0}: Web server init succeeded\n", DateTime.Now));
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        File.AppendAllText("/rw/logs/initweb.log", string.Format("{0}: Web server init attempt failed: {1}\n", DateTime.Now, ex.ToString()));
                    }

                    if (!success)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(5)).ConfigureAwait(false);
                    }

                    if (success)
                    {
                        break;
                    }

                } while (--retryCount > 0);
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exp = e.ExceptionObject as Exception;
            if (exp != null)
            {
                Log.Fatal("Unhandled exception - process crash", exp);
            }
            else
            {
                Log.Fatal("Unhandled exception, not an exception type: " + e.ToString());
            }
            // Ends the process with code -1 after logging, whether or not the thrown object was an
            // Exception.
            Environment.Exit(-1);
        }
    }
}
