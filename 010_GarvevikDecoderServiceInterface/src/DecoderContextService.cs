/*
 * Serves a decoder device's context, settings, decode streams and fail-safe file edits to
 * ServiceStack requests. Context reads come from the DeviceContextHelper singleton. Stream
 * lookups, settings writes and file operations go through the remote device from WebServiceUtils,
 * once EnsureInitDone succeeds. Every remote call sits in the same loop: a RemotingException
 * resets remoting and allows one more attempt, while any other exception is logged and rethrown.
 * Uploads share one static FileUploadHelper, so no new upload can begin until End is called with
 * the session key that Begin returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Garvevik.Device.ServiceInterface;
using Garvevik.Device.Types;
using Garvevik.Types;
using Garvevik.WebServiceModel;
using Garvevik.WebServiceUtils;
using ServiceStack.ServiceInterface;

using WebServiceModel = Garvevik.WebServiceModel;

using Utilities.Device;

namespace Garvevik.Decoder.ServiceInterface
{
    public class DecoderContextService : Service
    {
        #region Get

        /// <summary>
        /// Builds a full context snapshot. Each section is fetched with the caller's boot mark and
        /// that section's own mark. The helper hands back a current mark through the out parameter,
        /// and that mark is copied into General alongside the boot and user-account marks.
        /// </summary>
        public DecoderContextRequestResponse Get(DecoderContextRequest request)
        {
            var response = new DecoderContextRequestResponse();

            var contextData = new DecoderContextData();
            // The Failed value set here does not reach the caller, because Value is replaced with
            // the helper's InitResult before the response is returned.
            var result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Failed, ResultSource.DECODERWEBSERVICE);
            long infoMark;
            contextData.Info = DeviceContextHelper.Instance.GetInfoData(request.BootMark, request.InfoMark, out infoMark) as DecoderInfoData;
            long settingsMark;
            contextData.Settings = DeviceContextHelper.Instance.GetSettingsData(request.BootMark, request.SettingsMark, out settingsMark) as DecoderSettingsData;
            List<DecoderStatistics> statistics = new List<DecoderStatistics>();
            long statisticsMark;
            var stats = DeviceContextHelper.Instance.GetStatistics(request.BootMark, request.StatisticsMark, out statisticsMark);
            // Each entry is cast with as, so a statistic that is not a DecoderStatistics becomes a
            // null element in the array rather than throwing.
            foreach (var stat in stats)
            {
                statistics.Add(stat as DecoderStatistics);
            }
            contextData.Statistics = statistics.ToArray();

            contextData.General.InfoMark = infoMark;
            contextData.General.SettingsMark = settingsMark;
            contextData.General.StatisticsMark = statisticsMark;

            contextData.General.BootMark = DeviceContextHelper.Instance.BootMark;
            long bootPartitionMark;
            // The boot partition is fetched with GeneralMark as its mark, and the mark it returns
            // is stored back as GeneralMark.
            contextData.General.BootPartition = DeviceContextHelper.Instance.GetSelectedBootPartition(request.BootMark, request.GeneralMark, out bootPartitionMark);
            contextData.General.GeneralMark = bootPartitionMark;
            contextData.General.UserAccountMark = DeviceContextHelper.Instance.UserAccountMark;

            result.Value = DeviceContextHelper.Instance.InitResult;

            response.ContextData = contextData;
            // The time is stamped in local time after the rest of the snapshot has been assembled.
            response.ContextData.General.Time = new SystemTime(DateTime.Now);
            response.Result = result;
            return response;
        }

        #endregion Get

        #region UpdateSettings

        /// <summary>
        /// Returns the settings held by DeviceContextHelper without contacting the remote device,
        /// and reports the helper's InitResult as the result value.
        /// </summary>
        public GetDecoderSettingsRequestResponse Get(GetDecoderSettingsRequest request)
        {
            var response = new GetDecoderSettingsRequestResponse();
            response.DeviceSettings = DeviceContextHelper.Instance.GetSettingsData() as DecoderSettingsData;
            response.Result = new Result(DeviceContextHelper.Instance.InitResult, ResultSource.DECODERWEBSERVICE);
            return response;
        }

        #endregion UpdateSettings

        #region StreamSettings

        /// <summary>
        /// Reads settings from the remote device through GetDecoderSettingsData and copies its
        /// stream dictionary only when that call succeeded. On failure Streams is left unset and
        /// the failure result is passed through.
        /// </summary>
        public GetAllDecodeStreamsResponse Get(GetAllDecodeStreams request)
        {
            GetAllDecodeStreamsResponse response = new GetAllDecodeStreamsResponse();
            GetDecoderDataResponse deviceDataResponse = GetDecoderSettingsData();
            DeviceResult result = deviceDataResponse.Result;

            if (result.IsSuccess)
            {
                response.Streams = deviceDataResponse.Data.StreamDataByStreamId;
            }

            response.Result = result;

            return response;
        }

        /// <summary>
        /// Looks up request.Id in the stream dictionary from a fresh remote settings read. A
        /// missing id turns a success into NotFound, and any earlier failure is returned unchanged.
        /// </summary>
        public GetDecodeStreamResponse Get(GetDecodeStream request)
        {
            GetDecodeStreamResponse response = new GetDecodeStreamResponse();
            GetDecoderDataResponse deviceDataResponse = GetDecoderSettingsData();
            DeviceResult result = deviceDataResponse.Result;

            if (result.IsSuccess)
            {
                DecodeStreamData data = new DecodeStreamData();
                if (!deviceDataResponse.Data.StreamDataByStreamId.TryGetValue(request.Id, out data)) 
                {
                    result.Value = ResultValue.NotFound;
                }
            }

            response.Result = result;
            return response;
        }

        /// <summary>
        /// Pushes new settings to the remote device. When at least one returned result reports
        /// success, it reads the settings back, stores them in DeviceContextHelper, and returns a
        /// context built by the context Get handler.
        /// </summary>
        [Authenticate]
        public SetDecoderSettingsRequestResponse Put(SetDecoderSettingsRequest request)
        {
            SetDecoderSettingsRequestResponse response = new SetDecoderSettingsRequestResponse();
            // This result object is shared across retry attempts. It is only added to Results on
            // the not-ready path or after the final remoting failure.
            DeviceResult result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Failed, ResultSource.DECODERWEBSERVICE);

            // retry starts false, so the first RemotingException flips it to true and the loop
            // runs again. A second one flips it back to false, adds the failure and exits.
            // Example: two remoting failures in a row give two attempts and one
            // RemotingServicesFailure in Results.
            bool retry = false;

            do
            {
                try
                {
                    if (WebServiceUtils.WebServiceUtils.EnsureInitDone())
                    {
                        response.Results = WebServiceUtils.WebServiceUtils.RemoteBaseDevice.SetSettingsData(request.DeviceSettings, request.ExtraData);
                        // save device settings only if device was properly configured
                        if (response.Results.IsSuccessPresent())
                        {
                            // The settings are reread from the device rather than taken from the
                            // request, so the helper stores the device's values after the update.
                            var deviceSettings = WebServiceUtils.WebServiceUtils.RemoteBaseDevice.GetSettingsData();
                            DeviceContextHelper.Instance.UpdateSettingsData(deviceSettings);

                            // The context is built after UpdateSettingsData, so it includes the
                            // settings just stored.
                            DecoderContextRequestResponse contextResponse = Get(new DecoderContextRequest());
                            response.ContextData = contextResponse.ContextData;
                        }
                    }
                    else
                    {
                        result.Value = ResultValue.WebServiceNotReady;
                        response.Results.Add(result);
                    }
                    retry = false;
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    result.Value = ResultValue.RemotingServicesFailure;
                    WebServiceUtils.WebServiceUtils.ResetRemoting(); // reset for next try out
                    retry = !retry;
                    if (retry == false)
                    {
                        response.Results.Add(result);
                    }
                }
                catch (Exception ex)
                {
                    // Non-remoting errors are not retried: they are written to the log file and
                    // rethrown to the framework.
                    result.Details = ex.ToString();
                    response.Results.Add(result);
                    LogException(ex);
                    throw;
                }
            } while (retry);



            return response;
        }

        #endregion StreamSettings

        #region File Access

        /// <summary>
        /// Because it is static, one upload session is shared by every instance of this service in
        /// the process. The string is the destination folder reported back to clients.
        /// </summary>
        static FileUploadHelper fileSafeUploadHelper = new FileUploadHelper("failsafe");

        [Authenticate]
        public BeginFileUploadResponse Post(BeginFileUpload request)
        {
            BeginFileUploadResponse response = new BeginFileUploadResponse();

            // Begin returns an empty string while another upload is in progress, which sends the
            // request to the Busy result below instead of to the device.
            var sessionKey = fileSafeUploadHelper.Begin();
            Result result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Busy, ResultSource.FILEUPLOAD, "File upload already in progress");
            if (!string.IsNullOrEmpty(sessionKey))
            {
                response.SessionKey = sessionKey;
                response.UploadFolder = fileSafeUploadHelper.DestinationFolder;

                bool retry = false;

                do
                {
                    try
                    {
                        if (WebServiceUtils.WebServiceUtils.EnsureInitDone())
                        {
                            IRemoteDecoderServer decoderDevice = WebServiceUtils.WebServiceUtils.RemoteBaseDevice as IRemoteDecoderServer;
                            // File edition is opened on the device, and then the existing
                            // fail-safe files are removed. The results of that removal are not
                            // added to the response.
                            response.Results = decoderDevice.BeginFileEdition();

                            decoderDevice.RemoveAllFailSafeFiles();
                        }
                        else
                        {
                            result.Value = ResultValue.WebServiceNotReady;
                            response.Results.Add(result);
                        }
                        retry = false;
                    }
                    catch (System.Runtime.Remoting.RemotingException)
                    {
                        result.Value = ResultValue.RemotingServicesFailure;
                        WebServiceUtils.WebServiceUtils.ResetRemoting(); // reset for next try out
                        retry = !retry;
                        if (retry == false)
                        {
                            response.Results.Add(result);
                        }
                    }
                    catch (Exception ex)
                    {
                        result.Details = ex.ToString();
                        response.Results.Add(result);
                        LogException(ex);
                        throw;
                    }
                } while (retry);
            }
            else
            {
                response.Results.Add(result);
            }
            return response;

        }

        /// <summary>
        /// Ends the upload session and then closes file edition on the device and returns the
        /// latest context. An empty or mismatched key skips the device entirely and returns the
        /// response with no results added. If no upload is in progress, End returns true, so
        /// EndFileEdition still runs.
        /// </summary>
        [Authenticate]
        public EndFileUploadResponse Post(EndFileUpload request)
        {
            EndFileUploadResponse response = new EndFileUploadResponse();

            if (!string.IsNullOrEmpty(request.SessionKey))
            {
                if (fileSafeUploadHelper.End(request.SessionKey))
                {

                    DeviceResult result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Failed, ResultSource.DECODERWEBSERVICE);

                    bool retry = false;

                    do
                    {
                        try
                        {
                            if (WebServiceUtils.WebServiceUtils.EnsureInitDone())
                            {
                                IRemoteDecoderServer decoderDevice = WebServiceUtils.WebServiceUtils.RemoteBaseDevice as IRemoteDecoderServer;
                                response.Results = decoderDevice.EndFileEdition();

                                response.ContextData = GetLatestContext();
                            }
                            else
                            {
                                result.Value = ResultValue.WebServiceNotReady;
                                response.Results.Add(result);
                            }
                            retry = false;
                        }
                        catch (System.Runtime.Remoting.RemotingException)
                        {
                            result.Value = ResultValue.RemotingServicesFailure;
                            WebServiceUtils.WebServiceUtils.ResetRemoting(); // reset for next try out
                            retry = !retry;
                            if (retry == false)
                            {
                                response.Results.Add(result);
                            }
                        }
                        catch (Exception ex)
                        {
                            result.Details = ex.ToString();
                            response.Results.Add(result);
                            LogException(ex);
                            throw;
                        }
                    } while (retry);
                }
            }
            return response;
        }

        /// <summary>
        /// Deletes one fail-safe file by bracketing the removal between BeginFileEdition and
        /// EndFileEdition. All three result sets are appended in that order, and the upload session
        /// helper is not touched.
        /// </summary>
        [Authenticate]
        public DeleteFileResponse Delete(DeleteFile request)
        {
            DeleteFileResponse response = new DeleteFileResponse();


            DeviceResult result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Failed, ResultSource.DECODERWEBSERVICE);

            bool retry = false;

            do
            {
                try
                {
                    if (WebServiceUtils.WebServiceUtils.EnsureInitDone())
                    {
                        IRemoteDecoderServer decoderDevice = WebServiceUtils.WebServiceUtils.RemoteBaseDevice as IRemoteDecoderServer;
                        var beginResult = decoderDevice.BeginFileEdition();

                        response.Results.AddRange(beginResult);

                        var deleteResult = decoderDevice.RemoveFailSafeFile(request.FileName);

                        response.Results.AddRange(deleteResult);

                        var endResult = decoderDevice.EndFileEdition();

                        response.Results.AddRange(endResult);

                        response.ContextData = GetLatestContext();
                    }
                    else
                    {
                        result.Value = ResultValue.WebServiceNotReady;
                        response.Results.Add(result);
                    }
                    retry = false;
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    result.Value = ResultValue.RemotingServicesFailure;
                    WebServiceUtils.WebServiceUtils.ResetRemoting(); // reset for next try out
                    retry = !retry;
                    if (retry == false)
                    {
                        response.Results.Add(result);
                    }
                }
                catch (Exception ex)
                {
                    result.Details = ex.ToString();
                    response.Results.Add(result);
                    LogException(ex);
                    throw;
                }
            } while (retry);


            return response;
        }

        /// <summary>
        /// Uses the same bracket as the single-file delete, but removes every fail-safe file.
        /// </summary>
        [Authenticate]
        public DeleteFilesResponse Delete(DeleteFiles request)
        {
            DeleteFilesResponse response = new DeleteFilesResponse();

            DeviceResult result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Failed, ResultSource.DECODERWEBSERVICE);

            bool retry = false;

            do
            {
                try
                {
                    if (WebServiceUtils.WebServiceUtils.EnsureInitDone())
                    {
                        IRemoteDecoderServer decoderDevice = WebServiceUtils.WebServiceUtils.RemoteBaseDevice as IRemoteDecoderServer;
                        var beginResult = decoderDevice.BeginFileEdition();

                        response.Results.AddRange(beginResult);

                        var deleteResult = decoderDevice.RemoveAllFailSafeFiles();

                        response.Results.AddRange(deleteResult);

                        var endResult = decoderDevice.EndFileEdition();

                        response.Results.AddRange(endResult);

                        response.ContextData = GetLatestContext();
                    }
                    else
                    {
                        result.Value = ResultValue.WebServiceNotReady;
                        response.Results.Add(result);
                    }
                    retry = false;
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    result.Value = ResultValue.RemotingServicesFailure;
                    WebServiceUtils.WebServiceUtils.ResetRemoting(); // reset for next try out
                    retry = !retry;
                    if (retry == false)
                    {
                        response.Results.Add(result);
                    }
                }
                catch (Exception ex)
                {
                    result.Details = ex.ToString();
                    response.Results.Add(result);
                    LogException(ex);
                    throw;
                }
            } while (retry);

            return response;
        }

        #endregion File Access

        /// <summary>
        /// Writes the exception after a sortable local timestamp. The writer opens with append set
        /// to false, so each call replaces the file and it holds only the latest exception.
        /// </summary>
        static void LogException(Exception ex)
        {
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter("/rw/logs/Garvevik.Decoder.WebService.log", false))
            {
                sw.WriteLine(DateTime.Now.ToString("s") + " " + ex.ToString());
            }
        }
        #region Additional Methods

        /// <summary>
        /// Reads settings straight from the remote device and maps the outcome to one result. It
        /// gives Success for DecoderSettingsData, NoData when the cast yields null,
        /// WebServiceNotReady before init, and RemotingServicesFailure after two remoting failures.
        /// </summary>
        private GetDecoderDataResponse GetDecoderSettingsData()
        {
            var response = new GetDecoderDataResponse();
            var result = new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Failed, ResultSource.DECODERWEBSERVICE);

            bool retry = false;

            do
            {
                try
                {
                    if (WebServiceUtils.WebServiceUtils.EnsureInitDone())
                    {
                        var deviceSettings = WebServiceUtils.WebServiceUtils.RemoteBaseDevice.GetSettingsData();
                        response.Data = deviceSettings as DecoderSettingsData;
                        if (response.Data != null)
                        {
                            result.Value = ResultValue.Success;
                        }
                        else
                        {
                            result.Value = ResultValue.NoData;
                        }
                    }
                    else
                    {
                        result.Value = ResultValue.WebServiceNotReady;
                    }
                    retry = false;
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    result.Value = ResultValue.RemotingServicesFailure;
                    WebServiceUtils.WebServiceUtils.ResetRemoting(); // reset for next try out
                    // The failure is not appended anywhere here; it reaches the caller through
                    // response.Result after the loop ends.
                    retry = !retry;
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    throw;
                }
            } while (retry);

            response.Result = result;
            return response;
        }

        /// <summary>
        /// Assembles the context the same way as the context Get handler, but passes zero for every
        /// mark instead of taking marks from a request, and produces no result. The file handlers
        /// call it to return the context alongside their results.
        /// </summary>
        public DecoderContextData GetLatestContext()
        {
            var contextData = new DecoderContextData();
            long infoMark;
            contextData.Info = DeviceContextHelper.Instance.GetInfoData(0, 0, out infoMark) as DecoderInfoData;
            long settingsMark;
            contextData.Settings = DeviceContextHelper.Instance.GetSettingsData(0, 0, out settingsMark) as DecoderSettingsData;
            List<DecoderStatistics> statistics = new List<DecoderStatistics>();
            long statisticsMark;
            var stats = DeviceContextHelper.Instance.GetStatistics(0, 0, out statisticsMark);
            foreach (var stat in stats)
            {
                statistics.Add(stat as DecoderStatistics);
            }
            contextData.Statistics = statistics.ToArray();

            contextData.General.InfoMark = infoMark;
            contextData.General.SettingsMark = settingsMark;
            contextData.General.StatisticsMark = statisticsMark;

            contextData.General.BootMark = DeviceContextHelper.Instance.BootMark;

            long bootPartitionMark;
            contextData.General.BootPartition = DeviceContextHelper.Instance.GetSelectedBootPartition(0, 0, out bootPartitionMark);
            contextData.General.GeneralMark = bootPartitionMark;
            contextData.General.UserAccountMark = DeviceContextHelper.Instance.UserAccountMark;

            contextData.General.Time = new SystemTime(DateTime.Now);

            return contextData;
        }

        #endregion Additional Methods
    }
}
