/*
 * Handles an admin-only reboot request. Unless a firmware update is under way, it writes a
 * one-line note to the reboot log, runs sync and queues the reboot program on a pool thread behind
 * a one-second pause, then returns a device result. Exceptions are written to the service log and
 * rethrown.
 */
using System;
using System.IO;
using System.Threading;
using ServiceStack.ServiceInterface;

using Garvevik.Types;
using Garvevik.WebServiceModel;
using Utilities.Device;


namespace Garvevik.Device.ServiceInterface
{
  public class CommandService : Service
  {
    [Authenticate]
    [RequiredRole("Admin")]
    public object Post(CommandReboot request)
    {
      return Reboot();
    }

    private static DeviceResult Reboot()
    {
      ResultValue value = ResultValue.General;

      try
      {
        // While a firmware update is in progress nothing is done, and the result keeps the General
        // value.
        if (!FirmwareUpdateInfo.IsInProgress())
        {
          var text = string.Format("{0} reboot requested by a remote web service client.", DateTime.Now);
          File.WriteAllLines(@"/rw/logs/reboot.log", new[] { text });

          DeviceHelper.ExecuteProcess("sync", string.Empty);

          // Running the reboot on a pool thread after a pause lets this method return its Ok
          // result before the reboot program starts.
          ThreadPool.QueueUserWorkItem(o =>
                                       {
                                         Thread.Sleep(1000);
                                         DeviceHelper.ExecuteProcess(@"/usr/local/bin/SolvitraReboot", string.Empty);
                                       });

          value = ResultValue.Ok;
        }
      }
      catch (Exception ex)
      {
        LogException(ex);
        throw;
      }

      return new DeviceResult(GarvevikParfile.SerialNumber, value, ResultSource.WebService);
    }

    private static void LogException(Exception ex)
    {
      using (var logFile = new StreamWriter(@"/rw/logs/Garvevik.Device.WebService.log"))
      {
        logFile.WriteLine(DateTime.Now.ToString("s") + " " + ex);
      }
    }
  }
}
