#region Using Directives

using Utilities.Device;

using Garvevik.Common.LowLevel;
using Garvevik.Device;
using Garvevik.Device.Types;
using Garvevik.LowLevel;
using static Garvevik.LowLevel.GarvevikTypes;
using Garvevik.Types;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

#endregion

namespace Garvevik.Decoder
{
    /// <summary>
    /// The decoder device: decodes the network streams of its settings on the board, one board
    /// stream per DecodeStreamId (DecodeStream1 is board stream 0), and keeps the fail-safe files,
    /// the media played in place of a stream, in the fail-safe folder.
    /// </summary>
    public class DecodingControl : DeviceBase
    {
        #region Constants

        private const string SettingsFile = @"/rw/config/Decoder.Settings.bin";
        private const string FailsafeFolder = @"/failsafe";

        #endregion

        #region Fields

        private LowLevelDecoder lowLevelDecoder;
        // The board calls back through this delegate for the life of the decoder, so it is kept
        // referenced here; a delegate made on the fly could be collected while still in use.
        private static readonly StateChangeCB stateChangedCallback = OnStateChanged;
        private bool deviceThreadStarted;
        private bool fileEditionInProgress;

        #endregion

        #region Constructors

        private DecodingControl()
            : base(SettingsFile)
        {
            DeviceSettingsData.PublicSettings = new DecoderSettingsData();
            DeviceInfo = new DecoderInfoData();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The single decoder of the process; null when the process runs another device (the local
        /// player).
        /// </summary>
        public static DecodingControl Instance
        {
            get
            {
                if (BaseInstance == null)
                {
                    BaseInstance = new DecodingControl();
                }

                return BaseInstance as DecodingControl;
            }
        }

        /// <summary>
        /// Called from the low-level decoder when a stream changes state. It only queues the
        /// change; the processing thread started in Init handles it.
        /// </summary>
        public static void OnStateChanged(uint streamIndex,
                                          Garvevik.LowLevel.GarvevikTypes.State oldState,
                                          Garvevik.LowLevel.GarvevikTypes.State newState,
                                          Garvevik.LowLevel.GarvevikTypes.ReturnCode returnCode,
                                          [MarshalAs(UnmanagedType.LPStr)] string streamAddress,
                                          ref IntPtr data)
        {
            var lockTaken = false;

            try
            {
                Monitor.Enter(Instance.SyncDeviceStateChangesCompleted, ref lockTaken);

                // During startup or shutdown the queue can be null or already completed, and the
                // change is then dropped.
                if (Instance.DeviceStateChanges != null && Instance.DeviceStateChanges.IsAddingCompleted == false)
                {
                    Instance.DeviceStateChanges.Add(new StateChangeEntry(streamIndex, oldState, newState, returnCode, streamAddress));
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(Instance.SyncDeviceStateChangesCompleted);
                }
            }
        }

        /// <summary>
        /// Reads the board's outputs and its first stream into the settings, keeps them as
        /// DefaultSettings, then applies the saved settings without starting any stream (the
        /// streams start with the device thread).
        /// </summary>
        public override void Init()
        {
            ConfigureLowLevelDebug();

            // Started before the decoder exists, because the callback handed to LowLevelDecoder
            // queues entries that this thread consumes.
            StartDeviceStateProcessingThread();

            lowLevelDecoder = new LowLevelDecoder(stateChangedCallback);

            InitDeviceBase(lowLevelDecoder);

            InitNetworkPortInfo();

            Garvevik.Types.Size canvasSize = new Garvevik.Types.Size();
            DisplayParam[] displayParams;

            if (lowLevelDecoder.GetVideoOutParam(out displayParams) == ReturnCode.Success)
            {
                foreach (DisplayParam displayParam in displayParams)
                {
                    if (displayParam.Port == VideoOutPort.Hdmi)
                    {
                        canvasSize = new Garvevik.Types.Size((int)displayParam.CanvasSize.Width, (int)displayParam.CanvasSize.Height);
                    }
                }
            }

            DecodingParam decodingParam;
            ReturnCode decodingParamReturnCode = lowLevelDecoder.GetDecodingParam(StreamIndex(DecodeStreamId.DecodeStream1), out decodingParam);

            SyncSettings.EnterWriteLock();

            try
            {
                var decoderSettings = DeviceSettingsData.PublicSettings as DecoderSettingsData;

                decoderSettings.DecoderVideoOut = new DecoderVideoOutData(canvasSize);

                if (decodingParamReturnCode == ReturnCode.Success)
                {
                    decoderSettings.StreamDataByStreamId[DecodeStreamId.DecodeStream1] = decodingParam.Convert();
                    decoderSettings.ActionByStreamId[DecodeStreamId.DecodeStream1] = StreamAction.Stop;
                }
            }
            finally
            {
                SyncSettings.ExitWriteLock();
            }

            SyncInfo.EnterWriteLock();

            try
            {
                var decoderInfo = DeviceInfo as DecoderInfoData;

                decoderInfo.State = DecoderState.Stopped;

                if (decodingParamReturnCode == ReturnCode.Success)
                {
                    decoderInfo.InfoByStreamId[DecodeStreamId.DecodeStream1] = NewStreamInfo();
                }
            }
            finally
            {
                SyncInfo.ExitWriteLock();
            }

            SyncSettings.EnterReadLock();

            try
            {
                DefaultSettings = DeviceSettingsData.PublicSettings.DeepClone() as DecoderSettingsData;
            }
            finally
            {
                SyncSettings.ExitReadLock();
            }

            InternalDeviceSettingsData savedSettings = null;

            try
            {
                savedSettings = LoadSetting(SettingsFile);
            }
            catch (Exception)
            {
                // No settings saved yet, or unreadable: the board state read above stays.
            }

            if (savedSettings != null && savedSettings.PublicSettings is DecoderSettingsData)
            {
                // Network data is never saved: it always comes from the system.
                SyncSettings.EnterReadLock();

                try
                {
                    savedSettings.PublicSettings.AllNetworkData.Clear();

                    foreach (var entry in DeviceSettingsData.PublicSettings.AllNetworkData)
                    {
                        savedSettings.PublicSettings.AllNetworkData.Add(entry.Key, entry.Value);
                    }
                }
                finally
                {
                    SyncSettings.ExitReadLock();
                }

                Apply(savedSettings.PublicSettings, savedSettings.ExtraData, true);
            }

            UpdateFailsafeInfo();

            Initialized = true;
        }

        /// <summary>
        /// Brings the streams to their actions and starts taking statistics, once.
        /// </summary>
        public override void StartDeviceThread()
        {
            lock (SyncDeviceControl)
            {
                if (!deviceThreadStarted)
                {
                    deviceThreadStarted = true;

                    StartStopStreams();
                    StartStatisticsPolling();
                }
            }
        }

        /// <summary>
        /// Compares the received settings with the current ones and programs each changed part on
        /// the board; a part is copied into the current settings only when the board took it. A
        /// stream whose data changed is stopped and, unless suppressRestart is set, started again
        /// with the new data when its action says so. Settings are saved when at least one result
        /// succeeded. A successful network change reboots the device.
        /// </summary>
        public override ResultCollection Apply(DeviceSettingsData settingsData, DeviceSettingsExtraData extraData, bool suppressRestart)
        {
            var results = new ResultCollection();

            lock (SyncDeviceControl)
            {
                if (lowLevelDecoder == null)
                {
                    results.Add(new DeviceResult(SerialNumber, ResultValue.ErrorInternalComponent, ResultSource.AmxDuetApiHandling, "Low level decoder handle is null"));
                    return results;
                }

                var decoderSettings = settingsData as DecoderSettingsData;

                bool friendlyNameChanged = false;
                bool hdmiAudioChanged = false;
                bool analogAudioChanged = false;
                bool audioLiveUpdate = true;
                bool displayChanged = false;
                bool timezoneChanged = false;
                bool ntpServerChanged = false;
                bool rs232Changed = false;
                bool ipChanged = false;
                bool failsafeChanged = false;
                bool actionsChanged = false;
                bool rebootNeeded = false;
                var changedStreams = new List<DecodeStreamId>();
                var removedStreams = new List<DecodeStreamId>();
                var restartedStreams = new List<DecodeStreamId>();

                SyncSettings.EnterReadLock();

                try
                {
                    var currentSettings = DeviceSettingsData.PublicSettings as DecoderSettingsData;

                    results = Validate(decoderSettings, ResultValue.ErrorInvalidParamReceived, "(Received)");

                    if (results.IsFailurePresent())
                    {
                        return results;
                    }

                    results = Validate(currentSettings, ResultValue.ErrorInternalComponent, "(Internal)");

                    if (results.IsFailurePresent())
                    {
                        return results;
                    }

                    friendlyNameChanged = decoderSettings.FriendlyName != currentSettings.FriendlyName;

                    hdmiAudioChanged = decoderSettings.HdmiAudioOut != currentSettings.HdmiAudioOut;
                    analogAudioChanged = decoderSettings.AnalogAudioOut != currentSettings.AnalogAudioOut;
                    audioLiveUpdate = (!hdmiAudioChanged || IsLiveUpdatePossible(decoderSettings.HdmiAudioOut, currentSettings.HdmiAudioOut)) &&
                                      (!analogAudioChanged || IsLiveUpdatePossible(decoderSettings.AnalogAudioOut, currentSettings.AnalogAudioOut));

                    displayChanged = decoderSettings.HdmiDisplay != currentSettings.HdmiDisplay ||
                                     decoderSettings.DecoderVideoOut != currentSettings.DecoderVideoOut;

                    timezoneChanged = decoderSettings.TimeZone != currentSettings.TimeZone;
                    ntpServerChanged = decoderSettings.NetworkTimeProtocolServer != currentSettings.NetworkTimeProtocolServer;
                    // Settings sent with Mode Unknown mean remote-serial is not configured in the
                    // request, and they are never compared or applied.
                    rs232Changed = decoderSettings.RS232Settings.Mode != RS232Mode.Unknown && decoderSettings.RS232Settings != currentSettings.RS232Settings;
                    ipChanged = IsNetworkChanged(decoderSettings.AllNetworkData, currentSettings.AllNetworkData);

                    failsafeChanged = decoderSettings.EnableFailsafe != currentSettings.EnableFailsafe ||
                                      decoderSettings.FailsafeDelay != currentSettings.FailsafeDelay;

                    foreach (var stream in decoderSettings.StreamDataByStreamId)
                    {
                        DecodeStreamData currentStream;

                        if (!currentSettings.StreamDataByStreamId.TryGetValue(stream.Key, out currentStream) || stream.Value != currentStream)
                        {
                            changedStreams.Add(stream.Key);
                        }
                    }

                    removedStreams.AddRange(currentSettings.StreamDataByStreamId.Keys.Where(streamId => !decoderSettings.StreamDataByStreamId.ContainsKey(streamId)));

                    foreach (var action in decoderSettings.ActionByStreamId)
                    {
                        StreamAction currentAction;

                        if (!currentSettings.ActionByStreamId.TryGetValue(action.Key, out currentAction) || action.Value != currentAction)
                        {
                            actionsChanged = true;

                            // Refresh decodes as Start does; asking for it restarts the stream.
                            if (action.Value == StreamAction.Refresh)
                            {
                                restartedStreams.Add(action.Key);
                            }
                        }
                    }

                    actionsChanged |= currentSettings.ActionByStreamId.Keys.Any(streamId => !decoderSettings.ActionByStreamId.ContainsKey(streamId));
                }
                finally
                {
                    SyncSettings.ExitReadLock();
                }

                #region Streams

                // A running stream takes new data only when it starts, so it is stopped first; the
                // restart below starts it again. A removed stream is stopped whatever its state.
                foreach (DecodeStreamId streamId in removedStreams.Concat(changedStreams).Concat(restartedStreams))
                {
                    if (removedStreams.Contains(streamId) || IsDecoding(streamId))
                    {
                        results.Add(StopStream(streamId));
                    }
                }

                foreach (DecodeStreamId streamId in removedStreams)
                {
                    SyncSettings.EnterWriteLock();

                    try
                    {
                        var currentSettings = DeviceSettingsData.PublicSettings as DecoderSettingsData;
                        currentSettings.StreamDataByStreamId.Remove(streamId);
                        currentSettings.ActionByStreamId.Remove(streamId);
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }

                    SyncInfo.EnterWriteLock();

                    try
                    {
                        var decoderInfo = DeviceInfo as DecoderInfoData;
                        decoderInfo.InfoByStreamId.Remove(streamId);

                        // The board's stop of this stream may be handled after its info is gone.
                        if (!decoderInfo.InfoByStreamId.Values.Any(pair => pair.State.State == DecoderState.Decoding))
                        {
                            decoderInfo.State = DecoderState.Stopped;
                        }
                    }
                    finally
                    {
                        SyncInfo.ExitWriteLock();
                    }

                    results.Add(new LowLevelStreamResult(SerialNumber, LowLevelErrorCode.None, ResultSource.Configuration, streamId).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                }

                foreach (DecodeStreamId streamId in changedStreams)
                {
                    DecodeStreamData streamData = decoderSettings.StreamDataByStreamId[streamId];
                    DecodingParam decodingParam = streamData.Convert((int)StreamIndex(streamId));

                    ReturnCode returnCode = lowLevelDecoder.SetDecodingParam(ref decodingParam);

                    if (returnCode == ReturnCode.Success)
                    {
                        SyncSettings.EnterWriteLock();

                        try
                        {
                            (DeviceSettingsData.PublicSettings as DecoderSettingsData).StreamDataByStreamId[streamId] = streamData;
                        }
                        finally
                        {
                            SyncSettings.ExitWriteLock();
                        }

                        SyncInfo.EnterWriteLock();

                        try
                        {
                            var decoderInfo = DeviceInfo as DecoderInfoData;

                            if (!decoderInfo.InfoByStreamId.ContainsKey(streamId))
                            {
                                decoderInfo.InfoByStreamId.Add(streamId, NewStreamInfo());
                            }
                        }
                        finally
                        {
                            SyncInfo.ExitWriteLock();
                        }
                    }

                    results.Add(new LowLevelStreamResult(SerialNumber, returnCode.ToLowLevelResultErrorCode(), ResultSource.Configuration, streamId).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                }

                // The actions are kept for the streams the decoder holds; a stream the board
                // refused has no action.
                if (actionsChanged)
                {
                    SyncSettings.EnterWriteLock();

                    try
                    {
                        var currentSettings = DeviceSettingsData.PublicSettings as DecoderSettingsData;

                        currentSettings.ActionByStreamId.Clear();

                        foreach (var action in decoderSettings.ActionByStreamId)
                        {
                            if (currentSettings.StreamDataByStreamId.ContainsKey(action.Key))
                            {
                                currentSettings.ActionByStreamId.Add(action.Key, action.Value);
                            }
                        }
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }

                    results.Add(new DeviceResult(SerialNumber, ResultValue.Success, ResultSource.Configuration).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                }

                #endregion

                #region Fail-safe

                if (failsafeChanged)
                {
                    SyncSettings.EnterWriteLock();

                    try
                    {
                        var currentSettings = DeviceSettingsData.PublicSettings as DecoderSettingsData;
                        currentSettings.EnableFailsafe = decoderSettings.EnableFailsafe;
                        currentSettings.FailsafeDelay = decoderSettings.FailsafeDelay;
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }

                    results.Add(new DeviceResult(SerialNumber, ResultValue.Success, ResultSource.Settings).NestInDeviceResult(ResultSource.AmxDuetApiHandling));

                    UpdateFailsafeInfo();
                }

                #endregion

                #region Port name

                if (friendlyNameChanged)
                {
                    results.Add(SetFriendlyName(decoderSettings.FriendlyName).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                }

                #endregion

                #region Audio

                if (hdmiAudioChanged || analogAudioChanged)
                {
                    AudioPlaybackParam hdmiAudioParam = decoderSettings.HdmiAudioOut.Convert(true);
                    AudioPlaybackParam analogAudioParam = decoderSettings.AnalogAudioOut.Convert(false);
                    DeviceResult hdmiAudioResult;
                    DeviceResult analogAudioResult;

                    // The volumes alone are sent while decoding when both outputs allow it;
                    // otherwise both outputs are programmed.
                    SetAudioPlaybackParam(lowLevelDecoder, IsAnyStreamDecoding() && audioLiveUpdate,
                                          hdmiAudioChanged, ref hdmiAudioParam,
                                          analogAudioChanged, ref analogAudioParam,
                                          out hdmiAudioResult, out analogAudioResult);

                    SyncSettings.EnterWriteLock();

                    try
                    {
                        if (hdmiAudioChanged)
                        {
                            if (hdmiAudioResult.IsSuccess)
                            {
                                DeviceSettingsData.PublicSettings.HdmiAudioOut = decoderSettings.HdmiAudioOut;
                            }

                            results.Add(hdmiAudioResult.NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                        }

                        if (analogAudioChanged)
                        {
                            if (analogAudioResult.IsSuccess)
                            {
                                DeviceSettingsData.PublicSettings.AnalogAudioOut = decoderSettings.AnalogAudioOut;
                            }

                            results.Add(analogAudioResult.NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                        }
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }
                }

                #endregion

                #region Video-Out

                // The HDMI display is programmed on the decoder's canvas.
                if (displayChanged)
                {
                    DisplayParam hdmiDisplayParam = decoderSettings.HdmiDisplay.Convert(true, decoderSettings.DecoderVideoOut.CanvasSize);

                    ReturnCode returnCode = lowLevelDecoder.SetVideoOutParam(ref hdmiDisplayParam);

                    if (returnCode == ReturnCode.Success)
                    {
                        SyncSettings.EnterWriteLock();

                        try
                        {
                            var currentSettings = DeviceSettingsData.PublicSettings as DecoderSettingsData;
                            currentSettings.HdmiDisplay = decoderSettings.HdmiDisplay;
                            currentSettings.DecoderVideoOut = decoderSettings.DecoderVideoOut;
                        }
                        finally
                        {
                            SyncSettings.ExitWriteLock();
                        }
                    }

                    results.Add(new LowLevelResult(SerialNumber, returnCode.ToLowLevelResultErrorCode(), ResultSource.VideoDisplay).NestInLowLevelResult(ResultSource.AmxDuetApiHandling));
                }

                #endregion

                #region Timezone, Remote-Serial, NTP, Network

                // Network changes take effect only after a reboot.
                rebootNeeded = ApplyBaseSettings(decoderSettings, timezoneChanged, rs232Changed, ntpServerChanged, ipChanged, results);

                #endregion

                if (changedStreams.Count > 0 || removedStreams.Count > 0 || actionsChanged || failsafeChanged ||
                    friendlyNameChanged || hdmiAudioChanged || analogAudioChanged || displayChanged ||
                    timezoneChanged || rs232Changed || ntpServerChanged || ipChanged)
                {
                    // A partial success still saves, so the parts committed above persist even
                    // when others failed.
                    if (results.IsSuccessPresent())
                    {
                        SaveInternalSettings();
                    }
                }

                if (changedStreams.Count > 0 || removedStreams.Count > 0)
                {
                    DispatchInfoChanged();
                }

                if (rebootNeeded)
                {
                    // The reboot runs on its own thread after 3 seconds so this call can return
                    // its results to the client first.
                    Thread rebootThread = new Thread(() =>
                    {
                        Thread.Sleep(3000);
                        try
                        {
                            File.WriteAllLines("/rw/logs/reboot.log", new string[] { String.Format("{0} Decoder Apply() caused reboot.", DateTime.Now) });
                            DeviceHelper.ExecuteProcess("sync", String.Empty, ProcessStartType.Wait);
                        }
                        catch (Exception)
                        {
                            //Best effort to log reboot entry
                        }

                        RebootDevice();
                    });
                    rebootThread.Start();
                }
                else if (!suppressRestart)
                {
                    results.AddRange(StartStopStreams());
                }
            }

            return results;
        }

        public override DeviceResult SetTime(SystemTime time)
        {
            lock (SyncDeviceControl)
            {
                return SetTimeInternal(time);
            }
        }

        #region File edition

        /// <summary>
        /// The fail-safe files are about to change: the fail-safe is not used until the edition
        /// ends.
        /// </summary>
        public ResultCollection BeginFileEdition()
        {
            lock (SyncDeviceControl)
            {
                fileEditionInProgress = true;
            }

            UpdateFailsafeInfo();

            return new ResultCollection(new DeviceResult(SerialNumber, ResultValue.Success, ResultSource.Settings));
        }

        /// <summary>
        /// The fail-safe files are settled: the fail-safe info is taken again from the folder.
        /// </summary>
        public ResultCollection EndFileEdition()
        {
            lock (SyncDeviceControl)
            {
                fileEditionInProgress = false;
            }

            UpdateFailsafeInfo();

            return new ResultCollection(new DeviceResult(SerialNumber, ResultValue.Success, ResultSource.Settings));
        }

        /// <summary>
        /// One result per file of the fail-safe folder, named in the details: a success when the
        /// player can play it, an invalid parameter otherwise; NotFound when the folder holds no
        /// file.
        /// </summary>
        public ResultCollection ValidateFailsafeFiles()
        {
            var results = new ResultCollection();

            foreach (string file in GetFailsafeFiles())
            {
                bool supported = LowLevelPlayer.IsFileSupported(file);

                results.Add(new DeviceResult(SerialNumber, supported ? ResultValue.Success : ResultValue.ErrorInvalidParamReceived, ResultSource.Settings, Path.GetFileName(file)));
            }

            if (results.Count == 0)
            {
                results.Add(new DeviceResult(SerialNumber, ResultValue.NotFound, ResultSource.Settings, "No fail-safe file"));
            }

            UpdateFailsafeInfo();

            return results;
        }

        /// <summary>
        /// Deletes every file of the fail-safe folder; false when one could not be deleted or the
        /// folder is missing.
        /// </summary>
        public static bool RemoveAllFailsafeFiles()
        {
            try
            {
                foreach (string file in Directory.GetFiles(FailsafeFolder))
                {
                    File.Delete(file);
                }

                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes one file of the fail-safe folder, named without its folder; false when there is
        /// no such file or it could not be deleted.
        /// </summary>
        public static bool RemoveFailsafeFile(string fileName)
        {
            string file = Path.Combine(FailsafeFolder, Path.GetFileName(fileName ?? String.Empty));

            if (!File.Exists(file))
            {
                return false;
            }

            try
            {
                File.Delete(file);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        #endregion

        #endregion

        #region Protected Methods

        /// <summary>
        /// CPU usage, and the statistics of each stream being decoded.
        /// </summary>
        protected override void RetrieveStatistics()
        {
            var statistics = new DecoderStatistics();
            statistics.CpuUsage = GetCpuUsage();
            statistics.ProcessUsage = GetCurrentProcessUsage();

            List<DecodeStreamId> streamIds;

            SyncSettings.EnterReadLock();

            try
            {
                streamIds = (DeviceSettingsData.PublicSettings as DecoderSettingsData).StreamDataByStreamId.Keys.ToList();
            }
            finally
            {
                SyncSettings.ExitReadLock();
            }

            foreach (DecodeStreamId streamId in streamIds)
            {
                DecodingStatistics streamStatistics;
                lowLevelDecoder.RetrieveStatistics(StreamIndex(streamId), out streamStatistics);

                if (streamStatistics.CurrentState != State.Closed)
                {
                    statistics.StatisticsByStreamId[streamId] = new DecodingStreamStatistics
                    {
                        CurrentState = streamStatistics.CurrentState.Convert(),
                        StreamId = streamId,
                        // Kept in the microseconds the decoder reports, as the encoder does.
                        ElapsedTime = (long)streamStatistics.ElapsedTimeUsec,
                        TotalBitCount = (long)streamStatistics.TotalBitCount,
                        TotalFrameCount = (long)streamStatistics.TotalFrameCount,
                        TotalPacketCount = (long)streamStatistics.TotalPacketCount,
                        DroppedPacketCount = (long)streamStatistics.DroppedPacketCount,
                        IncompleteFrameCount = (long)streamStatistics.IncompleteFrameCount,
                        LateFrameCount = (long)streamStatistics.LateFrameCount,
                    };
                }
            }

            DispatchStatisticsCreated(statistics);
        }

        protected override void DhcpSettingsUpdated()
        {
            DispatchSettingsChangedAutonomously();
        }

        /// <summary>
        /// Records the new state of a stream, with the result the board gave and what the stream
        /// carries, and the state of the decoder: decoding while any stream decodes.
        /// </summary>
        protected override void HandleDeviceStateChanged(StateChangeEntry stateChangedArgs)
        {
            var streamId = (DecodeStreamId)(stateChangedArgs.StreamIndex + 1);
            DecoderState newState = stateChangedArgs.NewState.Convert();
            Result result = new LowLevelStreamResult(SerialNumber, stateChangedArgs.ReturnCode.ToLowLevelResultErrorCode(), ResultSource.InternalState, streamId);

            StreamInfo streamInfo;
            ReturnCode streamInfoReturnCode = lowLevelDecoder.GetStreamInfo(stateChangedArgs.StreamIndex, out streamInfo);

            bool dispatchInfoChanged = false;

            SyncInfo.EnterWriteLock();

            try
            {
                var decoderInfo = DeviceInfo as DecoderInfoData;
                DecodeStreamInfoPair streamInfoPair;

                // A stream removed from the settings no longer has info.
                if (decoderInfo.InfoByStreamId.TryGetValue(streamId, out streamInfoPair))
                {
                    streamInfoPair.State = new DecodeStreamState { State = newState, Result = result };

                    if (streamInfoReturnCode == ReturnCode.Success)
                    {
                        streamInfoPair.Information = new DecodeStreamInfo
                        {
                            FrameSize = new Garvevik.Types.Size((int)streamInfo.FrameSize.Width, (int)streamInfo.FrameSize.Height),
                            FrameRate = streamInfo.FrameRate,
                            AudioOn = streamInfo.AudioOn,
                            Address = streamInfo.Address ?? String.Empty,
                        };
                    }

                    decoderInfo.State = decoderInfo.InfoByStreamId.Values.Any(pair => pair.State.State == DecoderState.Decoding) ? DecoderState.Decoding : newState;

                    dispatchInfoChanged = true;
                }
            }
            finally
            {
                SyncInfo.ExitWriteLock();
            }

            if (dispatchInfoChanged)
            {
                DispatchInfoChanged();
            }
        }

        /// <summary>
        /// Stops every stream, lets the state changes already queued be handled, then destroys the
        /// decoder.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && lowLevelDecoder != null)
            {
                lock (SyncDeviceControl)
                {
                    for (uint streamIndex = 0; streamIndex < MaxNbStreams; streamIndex++)
                    {
                        lowLevelDecoder.Stop(streamIndex);
                    }
                }
            }

            base.Dispose(disposing);

            if (disposing && lowLevelDecoder != null)
            {
                lowLevelDecoder.Destroy();
                lowLevelDecoder = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A null object returns one error at once. Otherwise the base checks run and every invalid
        /// part of the decoder settings adds its own error: a stream id the board does not have, a
        /// missing stream part, an address longer than the board takes, an action for a stream
        /// that is not in the settings or that is not Start, Stop or Refresh.
        /// </summary>
        private static ResultCollection Validate(DecoderSettingsData decoderSettings, ResultValue error, string details)
        {
            var results = new ResultCollection();

            if (decoderSettings == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.ApiParameterValidation, "DecoderSettingsData is null"));

                return results;
            }

            results = ValidateBase(decoderSettings, error, details);

            if (decoderSettings.DecoderVideoOut == null || decoderSettings.DecoderVideoOut.CanvasSize == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.VideoDisplay, "DecoderVideoOut " + details));
            }

            foreach (var stream in decoderSettings.StreamDataByStreamId)
            {
                if ((uint)stream.Key - 1u >= MaxNbStreams)
                {
                    results.Add(new DeviceResult(SerialNumber, error, ResultSource.Configuration, "StreamId " + stream.Key + " " + details));
                }
                else if (stream.Value == null || stream.Value.StreamAddress == null || stream.Value.Viewport == null || stream.Value.DisplayWindow == null)
                {
                    results.Add(new DeviceResult(SerialNumber, error, ResultSource.Configuration, stream.Key + " " + details));
                }
                else if (stream.Value.StreamAddress.Length >= MaxStreamAddressSize)
                {
                    results.Add(new DeviceResult(SerialNumber, error, ResultSource.Configuration, stream.Key + ".StreamAddress " + details));
                }
            }

            foreach (var action in decoderSettings.ActionByStreamId)
            {
                if (!decoderSettings.StreamDataByStreamId.ContainsKey(action.Key) ||
                    (action.Value != StreamAction.Start && action.Value != StreamAction.Stop && action.Value != StreamAction.Refresh))
                {
                    results.Add(new DeviceResult(SerialNumber, error, ResultSource.Configuration, "Action of " + action.Key + " " + details));
                }
            }

            return results;
        }

        /// <summary>
        /// An interface present in the new data but not in the current one is a change; when both
        /// sides use DHCP only the link configuration is compared, since the leased addresses may
        /// differ.
        /// </summary>
        private static bool IsNetworkChanged(Dictionary<string, NetworkConfigData> newData, Dictionary<string, NetworkConfigData> currentData)
        {
            foreach (var settings in newData)
            {
                NetworkConfigData network;

                if (!currentData.TryGetValue(settings.Key, out network))
                {
                    return true;
                }

                if (settings.Value.UseDhcp && network.UseDhcp)
                {
                    if (settings.Value.NetworkLinkConfiguration != network.NetworkLinkConfiguration)
                    {
                        return true;
                    }
                }
                else if (settings.Value != network)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The link of the network port, as the board reports it; none when the board does not
        /// answer.
        /// </summary>
        private void InitNetworkPortInfo()
        {
            Garvevik.LowLevel.GarvevikTypes.NetworkStatus[] networkStatus = new Garvevik.LowLevel.GarvevikTypes.NetworkStatus[1];

            ReturnCode returnCode = lowLevelDecoder.GetNetworkStatus(ref networkStatus);

            SyncInfo.EnterWriteLock();

            try
            {
                DeviceInfo.NetworkStatusByPort.Clear();

                if (returnCode == ReturnCode.Success)
                {
                    DeviceInfo.NetworkStatusByPort.Add(NetworkPort.Network1, networkStatus[0].Convert());
                }
            }
            finally
            {
                SyncInfo.ExitWriteLock();
            }
        }

        /// <summary>
        /// Board stream of a stream id: DecodeStream1 is board stream 0.
        /// </summary>
        private static uint StreamIndex(DecodeStreamId streamId)
        {
            return (uint)streamId - 1;
        }

        private static DecodeStreamInfoPair NewStreamInfo()
        {
            var streamInfoPair = new DecodeStreamInfoPair();
            streamInfoPair.State = new DecodeStreamState { State = DecoderState.Stopped, Result = new Result(ResultValue.Success, ResultSource.InternalState) };
            return streamInfoPair;
        }

        /// <summary>
        /// Whether the board runs the stream, as its statistics say.
        /// </summary>
        private bool IsDecoding(DecodeStreamId streamId)
        {
            DecodingStatistics streamStatistics;
            lowLevelDecoder.RetrieveStatistics(StreamIndex(streamId), out streamStatistics);

            return streamStatistics.CurrentState != State.Closed;
        }

        private bool IsAnyStreamDecoding()
        {
            SyncSettings.EnterReadLock();

            try
            {
                return (DeviceSettingsData.PublicSettings as DecoderSettingsData).StreamDataByStreamId.Keys.Any(IsDecoding);
            }
            finally
            {
                SyncSettings.ExitReadLock();
            }
        }

        /// <summary>
        /// Starts the streams whose action is Start or Refresh and stops the others.
        /// </summary>
        private ResultCollection StartStopStreams()
        {
            var results = new ResultCollection();

            lock (SyncDeviceControl)
            {
                var addressByStreamId = new Dictionary<DecodeStreamId, string>();
                var actionByStreamId = new Dictionary<DecodeStreamId, StreamAction>();

                SyncSettings.EnterReadLock();

                try
                {
                    var currentSettings = DeviceSettingsData.PublicSettings as DecoderSettingsData;

                    foreach (var stream in currentSettings.StreamDataByStreamId)
                    {
                        StreamAction action;

                        addressByStreamId.Add(stream.Key, stream.Value.StreamAddress);
                        actionByStreamId.Add(stream.Key, currentSettings.ActionByStreamId.TryGetValue(stream.Key, out action) ? action : StreamAction.Stop);
                    }
                }
                finally
                {
                    SyncSettings.ExitReadLock();
                }

                foreach (var action in actionByStreamId)
                {
                    bool decode = action.Value == StreamAction.Start || action.Value == StreamAction.Refresh;
                    bool decoding = IsDecoding(action.Key);

                    if (decode && !decoding)
                    {
                        results.Add(StartStream(action.Key, addressByStreamId[action.Key]));
                    }
                    else if (!decode && decoding)
                    {
                        results.Add(StopStream(action.Key));
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// A start the board refuses is kept as the result of the stream in the info.
        /// </summary>
        private Result StartStream(DecodeStreamId streamId, string streamAddress)
        {
            ReturnCode returnCode = lowLevelDecoder.Start(StreamIndex(streamId), streamAddress, false);
            var result = new LowLevelStreamResult(SerialNumber, returnCode.ToLowLevelResultErrorCode(), ResultSource.StreamStart, streamId);

            if (returnCode != ReturnCode.Success)
            {
                bool dispatchInfoChanged = false;

                SyncInfo.EnterWriteLock();

                try
                {
                    DecodeStreamInfoPair streamInfoPair;

                    if ((DeviceInfo as DecoderInfoData).InfoByStreamId.TryGetValue(streamId, out streamInfoPair))
                    {
                        streamInfoPair.State = new DecodeStreamState { State = DecoderState.Stopped, Result = result };
                        dispatchInfoChanged = true;
                    }
                }
                finally
                {
                    SyncInfo.ExitWriteLock();
                }

                if (dispatchInfoChanged)
                {
                    DispatchInfoChanged();
                }
            }

            return result;
        }

        private Result StopStream(DecodeStreamId streamId)
        {
            ReturnCode returnCode = lowLevelDecoder.Stop(StreamIndex(streamId));

            return new LowLevelStreamResult(SerialNumber, returnCode.ToLowLevelResultErrorCode(), ResultSource.StreamStop, streamId);
        }

        /// <summary>
        /// Files of the fail-safe folder in name order; none when the folder is missing.
        /// </summary>
        private static string[] GetFailsafeFiles()
        {
            string[] files = Directory.Exists(FailsafeFolder) ? Directory.GetFiles(FailsafeFolder) : new string[0];

            Array.Sort(files, StringComparer.Ordinal);

            return files;
        }

        /// <summary>
        /// The fail-safe file is the first file of the folder the player can play; the fail-safe
        /// is active when it is enabled, such a file is there and no edition is in progress.
        /// </summary>
        private void UpdateFailsafeInfo()
        {
            var failsafeInfo = new DecoderFailsafeInfo();
            bool enableFailsafe;
            bool editing;

            SyncSettings.EnterReadLock();

            try
            {
                enableFailsafe = (DeviceSettingsData.PublicSettings as DecoderSettingsData).EnableFailsafe;
            }
            finally
            {
                SyncSettings.ExitReadLock();
            }

            lock (SyncDeviceControl)
            {
                editing = fileEditionInProgress;
            }

            string failsafeFile = GetFailsafeFiles().FirstOrDefault(LowLevelPlayer.IsFileSupported);

            if (failsafeFile != null)
            {
                failsafeInfo.FileName = Path.GetFileName(failsafeFile);
                failsafeInfo.FileSize = new FileInfo(failsafeFile).Length;
            }

            if (Directory.Exists(FailsafeFolder))
            {
                DriveInfo driveInfo = GetDriveInfo(FailsafeFolder);
                failsafeInfo.FreeSpaceSize = driveInfo.AvailableFreeSpace;
                failsafeInfo.TotalSize = driveInfo.TotalSize;
            }

            failsafeInfo.Active = enableFailsafe && failsafeFile != null && !editing;

            bool changed;

            SyncInfo.EnterWriteLock();

            try
            {
                var decoderInfo = DeviceInfo as DecoderInfoData;
                changed = decoderInfo.FailsafeInfo != failsafeInfo;
                decoderInfo.FailsafeInfo = failsafeInfo;
            }
            finally
            {
                SyncInfo.ExitWriteLock();
            }

            if (changed)
            {
                DispatchInfoChanged();
            }
        }

        #endregion
    }
}
