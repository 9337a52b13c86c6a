/*
 * Serves the device context over REST. The read-only GETs answer from the snapshot held by the
 * DeviceContextHelper singleton, each paired with the helper's InitResult. The PUTs forward
 * changes to the remote base device and, on success, update that snapshot. The combined context
 * GET passes the client's marks to the helper per category and reports the current marks back.
 * Each PUT resets the remoting connection and retries once on a RemotingException. Any other
 * exception is logged and rethrown.
 */
using System;
using System.IO;

using ServiceStack.ServiceInterface;

using Garvevik.Types;
using Garvevik.WebServiceModel;
using Utilities.Device;
using Garvevik.WebServiceUtils;


namespace Garvevik.Device.ServiceInterface
{
  using WebServiceUtils = Garvevik.WebServiceUtils.WebServiceUtils;

  public class ContextService : Service
  {
    // *****************       Read-only commands      *******************
    #region Read-only commands

    public ContextRequestResponse Get(ContextRequest request)
    {
      // Builds the full context. Each category is fetched with the client's boot mark and that
      // category's mark, and the helper hands back the current mark through the out argument.
      var theResult = new ContextRequestResponse();

      // Prepare the device context.
      var devData = new ContextData();

      // Prepare the get result
      var getResult = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.General, ResultSource.WebService);

      // These receive each category's current mark, which is copied into General so the client can
      // send it back on its next call.
      long infoMark;
      long settingsMark;
      long statisticsMark;

      // Validate the data according to what marks are provided
      devData.Info = DeviceContextHelper.Instance.GetInfoData(request.BootMark, request.InfoMark, out infoMark);
      devData.Settings = DeviceContextHelper.Instance.GetSettingsData(request.BootMark, request.SettingsMark, out settingsMark);
      devData.Statistics = DeviceContextHelper.Instance.GetStatistics(request.BootMark, request.StatisticsMark, out statisticsMark);

      // Update the marks
      devData.General.InfoMark = infoMark;
      devData.General.SettingsMark = settingsMark;
      devData.General.StatisticsMark = statisticsMark;

      // Always put this data
      devData.General.BootMark = DeviceContextHelper.Instance.BootMark;

      // The boot partition select is part of the general category.
      // FSBL updates the general mark when the boot partition has changed.
      long generalMark;
      devData.General.BootPartition = DeviceContextHelper.Instance.GetSelectedBootPartition(request.BootMark, request.GeneralMark, out generalMark);

      // Update general category mark
      devData.General.GeneralMark = generalMark;

      // Always put this data
      devData.General.UserAccountMark = DeviceContextHelper.Instance.UserAccountMark;

      // Always put this data
      devData.General.Time = new SystemTime(DateTime.Now);

      // Setup the result
      getResult.Value = DeviceContextHelper.Instance.InitResult;

      // Finalize the context object
      theResult.ContextData = devData;
      // The reported value is the helper's InitResult, whatever each category call returned.
      theResult.Result = getResult;

      return theResult;
    }

    /// <summary>
    /// Returns the whole info snapshot with no mark checking.
    /// </summary>
    public InfoRequestResponse Get(InfoRequest request)
    {
      var theResult = new InfoRequestResponse();
      theResult.Info = DeviceContextHelper.Instance.GetInfoData();
      theResult.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService);

      return theResult;
    }

    public MonitorEdidRequestResponse Get(MonitorEdidRequest request)
    {
      var theResult = new MonitorEdidRequestResponse();

      // The EDID is read from the same info snapshot, not queried separately.
      var info = DeviceContextHelper.Instance.GetInfoData();
      theResult.EDID = info.HdmiOutEdid;
      theResult.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService);

      return theResult;
    }

    /// <summary>
    /// Settings come from the cached snapshot. They reflect the device as of the last cache update,
    /// such as the one made after a successful settings PUT.
    /// </summary>
    public GetSettingsRequestResponse Get(GetSettingsRequest request)
    {
      return new GetSettingsRequestResponse
      {
        DeviceSettings = DeviceContextHelper.Instance.GetSettingsData(),
        Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService)
      };
    }

    public FriendlyNameRequestResponse Get(GetFriendlyNameRequest request)
    {
      var theResult = new FriendlyNameRequestResponse();

      var settings = DeviceContextHelper.Instance.GetSettingsData();
      theResult.FriendlyName = settings.FriendlyName;
      
      theResult.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService);

      return theResult;
    }

    /// <summary>
    /// Returns analog and HDMI audio output together; the two routes below return one each.
    /// </summary>
    public AudioOutRequestResponse Get(AudioOutRequest request)
    {
      var theResult = new AudioOutRequestResponse();

      var settings = DeviceContextHelper.Instance.GetSettingsData();
      theResult.AnalogAudioOut = settings.AnalogAudioOut;
      theResult.HdmiAudioOut = settings.HdmiAudioOut;

      theResult.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService);

      return theResult;
    }

    public AnalogAudioOutRequestResponse Get(AnalogAudioOutRequest request)
    {
      var theResult = new AnalogAudioOutRequestResponse();

      var settings = DeviceContextHelper.Instance.GetSettingsData();
      theResult.AudioOut = settings.AnalogAudioOut;

      theResult.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService);

      return theResult;
    }

    public HdmiAudioOutRequestResponse Get(HdmiAudioOutRequest request)
    {
      var theResult = new HdmiAudioOutRequestResponse();

      var settings = DeviceContextHelper.Instance.GetSettingsData();
      theResult.AudioOut = settings.HdmiAudioOut;

      theResult.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService);

      return theResult;
    }

    public VideoOutRequestResponse Get(VideoOutRequest request)
    {
      var theResult = new VideoOutRequestResponse();

      var settings = DeviceContextHelper.Instance.GetSettingsData();
      // The video-out route reports the HDMI display settings.
      theResult.VideoOut = settings.HdmiDisplay;
      
      theResult.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService);

      return theResult;
    }

    public ProcampsRequestResponse Get(ProcampsRequest request)
    {
      var theResult = new ProcampsRequestResponse();

      var settings = DeviceContextHelper.Instance.GetSettingsData();
      // Procamps are read from the HDMI display part of the settings.
      theResult.Procamps = settings.HdmiDisplay.Procamps;

      theResult.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService);

      return theResult;
    }

    /// <summary>
    /// Unlike the other reads, this one needs an authenticated Admin.
    /// </summary>
    [Authenticate]
    [RequiredRole("Admin")]
    public BootPartitionRequestResponse Get(GetBootPartitionRequest request)
    {
      return new BootPartitionRequestResponse
        {
          Partition = DeviceContextHelper.Instance.GetSelectedBootPartition(),
          Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService)
        };
    }

    public NetworkRequestResponse Get(GetNetworkRequest request)
    {
      var theResult = new NetworkRequestResponse();

      var settings = DeviceContextHelper.Instance.GetSettingsData();
      // Returns every network interface held in the settings snapshot.
      theResult.Interfaces = settings.AllNetworkData;

      theResult.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService);

      return theResult;
    }

    /// <summary>
    /// Returns the default settings kept by the helper, not the current ones.
    /// </summary>
    public GetDeviceSettingsRequestResponse Get(GetDefaultSettingsRequest request)
    {
      return new GetDeviceSettingsRequestResponse
        {
          Settings = DeviceContextHelper.Instance.DefaultSettings,
          Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.WebService)
        };
    }

    #endregion


    // *****************       Modification commands      *******************
    #region Modification commands

    [Authenticate]
    public SetSettingsRequestResponse Put(SetSettingsRequest request)
    {
      // Results receives the per-item results returned by the remote device.
      var theResult = new SetSettingsRequestResponse();
      var result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.General, ResultSource.WebService);

      // tryAgain flips on each RemotingException. The first exception sets it true, so the loop
      // runs again after the reset. A second sets it false, adds the ErrorNoRemoting result and
      // ends the loop. A normal pass always clears it.
      bool tryAgain = false;
      do
      {
        try
        {
          if (WebServiceUtils.EnsureInitDone())
          {
            theResult.Results = WebServiceUtils.RemoteBaseDevice.SetSettingsData(request.DeviceSettings, request.ExtraData);

            // Only when at least one item succeeded is the cache refreshed from the device and the
            // full context attached to the response.
            if (theResult.Results.IsSuccessPresent())
            {
              var refreshedSettings = WebServiceUtils.RemoteBaseDevice.GetSettingsData();
              DeviceContextHelper.Instance.UpdateSettingsData(refreshedSettings);

              // Reuses the context GET with a new request whose marks are left at their defaults.
              var ctxResponse = Get(new ContextRequest());
              theResult.ContextData = ctxResponse.ContextData;
            }
          }
          else
          {
            // When the service is not initialised, a single ErrorNoService result is added and
            // nothing is sent to the device.
            result.Value = ResultValue.ErrorNoService;
            theResult.Results.Add(result);
          }

          tryAgain = false;
        }
        catch (System.Runtime.Remoting.RemotingException)
        {
          // Try to reset the remoting connection, if it still fail after resetting it ..return an error.
          result.Value = ResultValue.ErrorNoRemoting;
          WebServiceUtils.ResetRemoting();

          tryAgain = !tryAgain;

          if (!tryAgain)
          {
            theResult.Results.Add(result);
          }
        }
        catch (Exception e)
        {
          // The details are recorded, but because of the rethrow this response object is never
          // returned.
          result.Details = e.ToString();
          theResult.Results.Add(result);

          LogException(e);
          throw;
        }

      } while (tryAgain);

      return theResult;
    }

    [Authenticate]
    [RequiredRole("Admin")]
    public BootPartitionRequestResponse Put(SetBootPartitionRequest request)
    {
      var theResult = new BootPartitionRequestResponse();
      // Starts as General and is overwritten by the device's code, ErrorNoService or
      // ErrorNoRemoting.
      theResult.Result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.General, ResultSource.WebService);

      bool tryAgain = false;
      do
      {
        try
        {
          if (WebServiceUtils.EnsureInitDone())
          {
            // The device's return code is cast directly to ResultValue.
            theResult.Result.Value = (ResultValue)WebServiceUtils.RemoteBaseDevice.SetPartitionSelect(request.Partition);

            if (theResult.Result.IsSuccess)
            {
              // Updating the cache means later GETs and the context report the new partition
              // without asking the device.
              DeviceContextHelper.Instance.UpdateSelectedBootPartition(request.Partition);
              theResult.Partition = request.Partition;
            }
          }
          else
          {
            theResult.Result.Value = ResultValue.ErrorNoService;
          }

          tryAgain = false;
        }
        catch (System.Runtime.Remoting.RemotingException)
        {
          // Try to reset the remoting connection, if it still fail after resetting it ..return an error.
          theResult.Result.Value = ResultValue.ErrorNoRemoting;
          WebServiceUtils.ResetRemoting();

          // This is the same single retry as the settings PUT. If the retry also fails, the loop
          // ends with ErrorNoRemoting in the result.
          tryAgain = !tryAgain;
        }
        catch (Exception ex)
        {
          LogException(ex);
          throw;
        }
      } while (tryAgain);

      return theResult;
    }

    [Authenticate]
    public Result Put(TimeRequest request)
    {
      Result putResult = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.General, ResultSource.WebService);

      bool tryAgain = false;
      do
      {
        try
        {
          if (WebServiceUtils.EnsureInitDone())
          {
            // On success, the Result returned by the device replaces the initial one.
            putResult = WebServiceUtils.RemoteBaseDevice.SetTime(request.Time);
          }
          else
          {
            putResult.Value = ResultValue.ErrorNoService;
          }

          tryAgain = false;
        }
        catch (System.Runtime.Remoting.RemotingException)
        {
          // Try to reset the remoting connection, if it still fail after resetting it ..return an error.
          putResult.Value = ResultValue.ErrorNoRemoting;
          WebServiceUtils.ResetRemoting();

          // First failure: retry after the reset. Second failure: return ErrorNoRemoting.
          tryAgain = !tryAgain;
        }
        catch (Exception ex)
        {
          LogException(ex);
          throw;
        }
      } while (tryAgain);

      return putResult;
    }

    #endregion

    private static void LogException(Exception ex)
    {
      // A StreamWriter opened on a path overwrites the file, so the log keeps only the latest
      // exception, stamped with the local time in sortable format.
      using (var logFile = new StreamWriter(@"/rw/logs/Garvevik.Device.WebService.log"))
      {
        logFile.WriteLine(DateTime.Now.ToString("s") + " " + ex);
      }
    }
  }
}
