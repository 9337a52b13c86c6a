/*
 * Serves encoder context and settings over ServiceStack, answering each request type with its own
 * Get or Put overload. The full context and whole-settings reads come from the DeviceContextHelper
 * singleton, while the per-section settings reads fetch fresh settings from the remote device
 * through GetEncoderSettingsData. A settings write goes to the remote device first; only if some
 * result reports success are the helper's settings refreshed and a rebuilt context returned.
 * Remote calls that throw RemotingException reset remoting and are tried once more, so each
 * request makes at most two attempts.
 */
using System;
using System.Collections.Generic;
using Utilities.Device;
using Garvevik.WebServiceModel;

namespace Garvevik.Encoder.ServiceInterface
{
    using Garvevik.Device.ServiceInterface;
    using Garvevik.Types;
    using System.IO;
    using System.Runtime.Remoting;
    using Garvevik.WebServiceUtils;
    using ServiceStack.ServiceInterface;

    public class EncoderContextService : Service
    {
        #region Context

        /// <summary>
        /// Builds the whole context snapshot: for info, settings, statistics and general data the
        /// helper gets the caller's boot mark and section mark and reports the mark it actually
        /// used through an out parameter, and these are copied into General so the response carries
        /// the marks its data belongs to.
        /// </summary>
        public EncoderContextRequestResponse Get(EncoderContextRequest request)
        {
            EncoderContextRequestResponse response = new EncoderContextRequestResponse();
            EncoderContextData contextData = new EncoderContextData();

            // Starts as Fail and is overwritten below by the helper's InitResult, so the context
            // data is filled in whatever that result says.
            DeviceResult result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Fail, ResultSource.GarvevikEncoderWebService);

            long actualInfoMark;
            // The as cast yields null rather than throwing if the helper holds info of another
            // type; the same holds for settings below.
            contextData.Info = DeviceContextHelper.Instance.GetInfoData(request.BootMark, request.InfoMark, out actualInfoMark) as EncoderInfoData;

            long actualSettingsMark;
            contextData.Settings = DeviceContextHelper.Instance.GetSettingsData(request.BootMark, request.SettingsMark, out actualSettingsMark) as EncoderSettingsData;

            long actualStatisticsMark, actualGeneralMark;
            var statLst = new List<EncoderStatistics>();
            DeviceStatistics[] stat = DeviceContextHelper.Instance.GetStatistics(request.BootMark, request.StatisticsMark, out actualStatisticsMark);
            foreach (DeviceStatistics s in stat)
            {
                // Elements that are not EncoderStatistics become null entries, so the array length
                // always matches what the helper returned.
                statLst.Add(s as EncoderStatistics);
            }
            contextData.Statistics = statLst.ToArray();

            contextData.General.InfoMark = actualInfoMark;
            contextData.General.SettingsMark = actualSettingsMark;
            contextData.General.StatisticsMark = actualStatisticsMark;
            contextData.General.BootMark = DeviceContextHelper.Instance.BootMark;
            contextData.General.BootPartition = DeviceContextHelper.Instance.GetSelectedBootPartition(request.BootMark, request.GeneralMark, out actualGeneralMark);
            contextData.General.GeneralMark = actualGeneralMark;
            contextData.General.UserAccountMark = DeviceContextHelper.Instance.UserAccountMark;

            result.Value = DeviceContextHelper.Instance.InitResult;

            response.ContextData = contextData;
            // Stamped with local time at the moment the response is built, not when the data was
            // cached.
            response.ContextData.General.Time = new SystemTime(DateTime.Now);
            response.Result = result;

            return response;
        }

        #endregion

        #region GET

        /// <summary>
        /// Returns the helper's settings, not a live read from the device, paired with the helper's
        /// InitResult.
        /// </summary>
        public GetEncoderSettingsRequestResponse Get(GetEncoderSettingsRequest request)
        {
            var response = new GetEncoderSettingsRequestResponse();

            response.DeviceSettings = DeviceContextHelper.Instance.GetSettingsData() as EncoderSettingsData;
            response.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.GarvevikEncoderWebService);

            return response;
        }

        /// <summary>
        /// Like the section getters below, this fetches the full settings from the device and
        /// copies out one part; on failure Data stays unset and only the failing result is
        /// returned.
        /// </summary>
        public GetCaptureResponse Get(GetCapture request)
        {
            var response = new GetCaptureResponse();

            GetEncoderDataResponse r = GetEncoderSettingsData();
            DeviceResult result = r.Result;
            if (result.IsSuccess)
            {
                response.Data = r.Data.CaptureData;
            }
            response.Result = result;

            return response;
        }

        public GetAudioCaptureResponse Get(GetAudioCapture request)
        {
            var response = new GetAudioCaptureResponse();

            GetEncoderDataResponse r = GetEncoderSettingsData();
            DeviceResult result = r.Result;
            if (result.IsSuccess)
            {
                response.Data = r.Data.CaptureData.AudioIn;
            }
            response.Result = result;

            return response;
        }

        public GetVideoCaptureResponse Get(GetVideoCapture request)
        {
            var response = new GetVideoCaptureResponse();

            GetEncoderDataResponse r = GetEncoderSettingsData();
            DeviceResult result = r.Result;
            if(result.IsSuccess)
            {
                response.FpsDivider = r.Data.CaptureData.HdmiVideoInFpsDivider;
                response.NoSignalDelay = r.Data.CaptureData.NoSignalDelay;
            }
            response.Result = result;

            return response;
        }

        public GetHdmiEdidResponse Get(GetHdmiEdid request)
        {
            var response = new GetHdmiEdidResponse();

            GetEncoderDataResponse r = GetEncoderSettingsData();
            DeviceResult result = r.Result;
            if(result.IsSuccess)
            {
                response.HdmiEdid = r.Data.HdmiInEdid;
            }
            response.Result = result;

            return response;
        }

        public GetDefaultImageResponse Get(GetDefaultImage request)
        {
            var response = new GetDefaultImageResponse();

            GetEncoderDataResponse r = GetEncoderSettingsData();
            DeviceResult result = r.Result;
            if (result.IsSuccess)
            {
                response.DefaultImagePath = r.Data.DefaultBitmapPath;
            }
            response.Result = result;

            return response;
        }

        public GetEncoderVideoOutputResponse Get(GetEncoderVideoOutput request)
        {
            var response = new GetEncoderVideoOutputResponse();

            GetEncoderDataResponse r = GetEncoderSettingsData();
            DeviceResult result = r.Result;
            if (result.IsSuccess)
            {
                response.Data = r.Data.EncoderVideoOut;
            }
            response.Result = result;

            return response;
        }

        public GetMultiCastResponse Get(GetMultiCast request)
        {
            var response = new GetMultiCastResponse();

            GetEncoderDataResponse r = GetEncoderSettingsData();
            DeviceResult result = r.Result;
            if(result.IsSuccess)
            {
                response.Data = r.Data.Multicast;
            }
            response.Result = result;

            return response;
        }

        public GetEncodingResponse Get(GetEncoding request)
        {
            var response = new GetEncodingResponse();

            GetEncoderDataResponse r = GetEncoderSettingsData();
            DeviceResult result = r.Result;
            if(result.IsSuccess)
            {
                response.Data = r.Data.EncodingData;
            }
            response.Result = result;

            return response;
        }

        #endregion

        #region PUT

        /// <summary>
        /// ServiceStack rejects this call unless the request is authenticated.
        /// </summary>
        [Authenticate]
        public SetEncoderSettingsRequestResponse Put(SetEncoderSettingsRequest request)
        {
            var response = new SetEncoderSettingsRequestResponse();
            var result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Fail, ResultSource.GarvevikEncoderWebService);

            // Toggled by the RemotingException handler: the first timeout sets it to true for one
            // retry, a second sets it back to false and ends the loop with a RemotingTimeOut
            // result.
            bool oneMoreTry = false;

            do
            {
                try
                {
                    if (WebServiceUtils.EnsureInitDone())
                    {
                        response.Results = WebServiceUtils.RemoteBaseDevice.SetSettingsData(request.DeviceSettings, request.ExtraData);

                        // The helper's settings are updated before the context is rebuilt, so the
                        // returned context already contains the settings just written.
                        if (response.Results.IsSuccessPresent())
                        {
                            var settings = WebServiceUtils.RemoteBaseDevice.GetSettingsData();
                            DeviceContextHelper.Instance.UpdateSettingsData(settings);

                            // Reuses the context Get with a default request rather than building
                            // the context here.
                            EncoderContextRequestResponse ctx = Get(new EncoderContextRequest());
                            response.ContextData = ctx.ContextData;
                        }
                    }
                    else
                    {
                        result.Value = ResultValue.RemotingError;
                        response.Results.Add(result);
                    }
                    // Reached after any attempt that did not throw, including the not-initialised
                    // branch, so only a RemotingException causes a retry.
                    oneMoreTry = false;
                }
                catch (RemotingException)
                {
                    result.Value = ResultValue.RemotingTimeOut;
                    WebServiceUtils.ResetRemoting();
                    oneMoreTry = !oneMoreTry;
                    // The timeout result is added only after the second failure; after the first,
                    // the retry may still succeed.
                    if (!oneMoreTry)
                    {
                        response.Results.Add(result);
                    }
                }
                catch (Exception ex)
                {
                    // The result is recorded with the exception text, but the rethrow below means
                    // this response is not returned to the caller.
                    result.Details = ex.ToString();
                    response.Results.Add(result);
                    LogException(ex);
                    throw;
                }
            } while (oneMoreTry == true);

            return response;
        }

        static void LogException(Exception ex)
        {
            // Opened with append false, so each logged exception replaces the file's previous
            // contents.
            using (var w = new StreamWriter("/rw/logs/Garvevik.Encoder.WebService.log", false))
            {
                w.WriteLine(DateTime.Now.ToString("s") + " " + ex);
            }
        }

        #endregion

        #region Aux

        /// <summary>
        /// Fetches the live settings from the remote device and maps the outcome to a result:
        /// Success with data, FailNoData when the cast gives null, RemotingError when
        /// initialisation is not done, RemotingTimeOut after two remoting failures.
        /// </summary>
        private GetEncoderDataResponse GetEncoderSettingsData()
        {
            var response = new GetEncoderDataResponse();
            var result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Fail, ResultSource.GarvevikEncoderWebService);
            bool oneMoreTry = false;

            do
            {
                try
                {
                    if (WebServiceUtils.EnsureInitDone())
                    {
                        response.Data = WebServiceUtils.RemoteBaseDevice.GetSettingsData() as EncoderSettingsData;

                        if (response.Data != null)
                        {
                            result.Value = ResultValue.Success;
                        }
                        else
                        {
                            result.Value = ResultValue.FailNoData;
                        }
                    }
                    else
                    {
                        result.Value = ResultValue.RemotingError;
                    }
                    oneMoreTry = false;
                }
                catch (RemotingException)
                {
                    result.Value = ResultValue.RemotingTimeOut;
                    WebServiceUtils.ResetRemoting();
                    // Same one-retry toggle as in Put: true after the first timeout, false after
                    // the second, which leaves the result at RemotingTimeOut.
                    oneMoreTry = !oneMoreTry;
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    throw;
                }
            } while (oneMoreTry == true);

            // Attached after the loop so only the outcome of the last attempt is reported.
            response.Result = result;

            return response;
        }

        #endregion
    }
}
