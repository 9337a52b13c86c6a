/*
 * Runs a hardware video encoder as a single shared device object. Init reads the board's current
 * parameters into the settings and keeps a copy as defaults. It then loads the saved settings, or
 * converts the older XML file, and pushes them through Apply. Apply compares the requested
 * settings with the stored ones, stops streaming when a change cannot be made live, sends each
 * changed group to LowLevelEncoder and stores only what the board accepted. A background loop
 * started by StartDeviceThread calls AutoStartStopInternal and AutoStartRS232 every two seconds to
 * start or stop the stream, delayed recordings and the remote-serial process. Board callbacks
 * arrive through OnStateChanged and are queued as StateChangeEntry items; the SyncDeviceControl
 * monitor is always taken before the SyncSettings and SyncInfo reader-writer locks.
 */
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
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

using Bitmap = System.Drawing.Bitmap;
using Rectangle = System.Drawing.Rectangle;

#endregion

namespace Garvevik.Encoder
{
    #region Class/Struct Declarations

    public class StreamingControl : DeviceBase
    {
        #region idata Declarations

        #region const Declarations

        /// <summary>
        /// Path passed to the base constructor and read back by LoadSetting in Init. The XML file
        /// below is read only when loading this one throws.
        /// </summary>
        private const string SettingsFile = @"/rw/config/Encoder.Settings.bin";
        /// <summary>
        /// Older XML settings file. Init converts it once through ConvertEncoderLegacySettings and
        /// then deletes it, so later starts never see it again.
        /// </summary>
        private const string LegacySettingsFile = @"/rw/config/Encoder.Settings.xml";
        /// <summary>
        /// Mount option passed with every MountNetworkShare call for the recording share at
        /// /media/net, both for the check in Apply and for the real mount before a recording
        /// starts.
        /// </summary>
        private const string EncoderMountOption = "forcedirectio";
        /// <summary>
        /// The full path is used to launch the serial bridge process. The bare name below is what
        /// IsProcessRunning and KillProcessByName match on, so both must refer to the same program.
        /// </summary>
        private const string RemoteSerialProcessFullPath = @"/usr/local/bin/remote-serial";
        private const string RemoteSerialProcessName = @"remote-serial";

        #endregion

        #region var Declarations

        /// <summary>
        /// Thread running AutoStartStopLoopWorker. It is null until StartDeviceThread, which uses
        /// the null check to start it only once, and Dispose sets it back to null after joining it.
        /// </summary>
        private Thread autoStartStopLoopThread;
        /// <summary>
        /// Manual-reset, so once Dispose sets it, it stays signaled and the loop's WaitOne returns
        /// true on its next wait, ending the loop.
        /// </summary>
        private EventWaitHandle stopAutoStartThread = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Canvas size of the HDMI output as reported by GetVideoParam in Init. Apply passes it to
        /// the display conversions. It keeps its default value when that query fails.
        /// </summary>
        private Garvevik.Types.Size canvasSize;
        /// <summary>
        /// Set in Init when the loaded settings ask for Start. It is passed to the first low-level
        /// Start call and cleared right after, so only the first start after Init passes true.
        /// </summary>
        private bool startShouldWaitCPUNotBusy;
        /// <summary>
        /// Handle to the board, created in Init and stopped, destroyed and nulled in Dispose. Most
        /// callers check it for null and report Failure when it is missing.
        /// </summary>
        private LowLevelEncoder lowLevelEncoder;
        // The board calls back through this delegate for the life of the encoder, so it is kept
        // referenced here; a delegate made on the fly could be collected while still in use.
        private static readonly StateChangeCB stateChangedCallback = OnStateChanged;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so the only instance is the one Instance creates. The encoder-specific settings
        /// and info objects set here are what the rest of the class downcasts with as
        /// EncoderSettingsData and as EncoderInfoData.
        /// </summary>
        private StreamingControl()
            : base(SettingsFile)
        {
            DeviceSettingsData.PublicSettings = new EncoderSettingsData();
            DeviceInfo = new EncoderInfoData();
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Native callback. It only records the change as a StateChangeEntry in DeviceStateChanges
        /// and returns, leaving all handling to the code that consumes that queue. The entry is
        /// dropped when the queue is null or closed for adding. The data pointer is never read.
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
                // SyncDeviceStateChangesCompleted is held around both the check and the Add, so
                // they act as one step for any code that takes the same lock. The lockTaken flag
                // lets finally release the lock only if Enter actually acquired it.
                Monitor.Enter(Instance.SyncDeviceStateChangesCompleted, ref lockTaken);

                if (Instance.DeviceStateChanges != null && Instance.DeviceStateChanges.IsAddingCompleted == false)
                {
                    // streamAddress has already been marshaled from a native C string because of
                    // the LPStr attribute, so only managed data is stored in the entry.
                    Instance.DeviceStateChanges.Add(new StateChangeEntry(streamIndex,
                                                                         oldState,
                                                                         newState,
                                                                         returnCode,
                                                                         streamAddress));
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

        #region StreamingControl

        /// <summary>
        /// The first access creates the instance and stores it in BaseInstance. Every access casts
        /// that stored base instance back, so BaseInstance must hold a StreamingControl for this to
        /// work.
        /// </summary>
        public static StreamingControl Instance
        {
            get
            {
                if (BaseInstance == null)
                {
                    var instance = new StreamingControl();
                    BaseInstance = instance;
                }

                return (StreamingControl)BaseInstance;
            }
        }

        /// <summary>
        /// Order matters here. The state-processing thread is started before the encoder exists,
        /// and the encoder exists before InitDeviceBase and the capture and network queries. The
        /// board's live parameters are written into the settings before DefaultSettings is cloned,
        /// so the defaults reflect the hardware and not any saved file.
        /// </summary>
        public override void Init()
        {
            ConfigureLowLevelDebug();

            // OnStateChanged discards entries while DeviceStateChanges is null or closed. That is
            // why this runs before the encoder is created with the callback on the next step.
            StartDeviceStateProcessingThread();

            lowLevelEncoder = new LowLevelEncoder(stateChangedCallback);

            InitDeviceBase(lowLevelEncoder);
            // Serial bridge defaults set before anything is loaded: custom mode, TCP server on
            // port 11999. The loaded settings receive the same values further down when theirs are
            // Unknown or zero.
            DeviceSettingsData.PublicSettings.RS232Settings.Mode = RS232Mode.Custom;
            DeviceSettingsData.PublicSettings.RS232Settings.TcpMode = RS232TcpMode.Server;
            DeviceSettingsData.PublicSettings.RS232Settings.TcpPort = 11999;

            // Queries the capture input once. This fills the HDMI presence info and makes the
            // detected audio input the initial AudioIn setting.
            InitCaptureInfoAndDefaultAudioSettings();

            // Fills NetworkStatusByPort. It calls lowLevelEncoder without a null check, so it must
            // come after the encoder has been created.
            InitNetworkPortInfo();

            #region HDMI Controls

            // Fallback divider used when GetVideoParam fails.
            CaptureFpsDivider hdmiVideoInFpsDivider = CaptureFpsDivider.Div1;

            #endregion

            bool hdmiEnable = false;
            HdmiSignalPath hdmiPathSignal = HdmiSignalPath.Encoding;

            // Fresh objects used as they are when GetVideoParam fails. serialSettings is never
            // filled from the board.
            var multicastSettings = new MulticastData();
            var encodingSettings = new EncodingData();
            var rtspSettings = new RtspData();
            var recordingSettings = new RecordingData();
            var serialSettings = new RS232Data();

            CaptureParam captureParam;
            EncodingParam encodingParam;
            DisplayParam[] displayParams;
            // One query returns the capture, encoding and per-output display parameters. Every
            // value taken from them inside the success check is skipped when the query fails.
            ReturnCode videoParamReturnCode = lowLevelEncoder.GetVideoParam(out captureParam,
                                                                            out encodingParam,
                                                                            out displayParams);

            if (videoParamReturnCode == ReturnCode.Success)
            {
                //Capture
                hdmiVideoInFpsDivider = captureParam.FrameRateDiv.Convert();

                //Encoding

                encodingSettings = encodingParam.Convert();

                // The HDMI entry supplies canvasSize, which Apply later uses when it converts
                // display settings for either output.
                foreach (DisplayParam displayParam in displayParams)
                {
                    if (displayParam.Port == VideoOutPort.Hdmi)
                    {
                        canvasSize = new Garvevik.Types.Size((int)displayParam.CanvasSize.Width, (int)displayParam.CanvasSize.Height);
                    }
                    else if (displayParam.Port == VideoOutPort.Vga)
                    {
                        hdmiEnable = displayParam.Enable;
                    }
                }

                // The board holds the multicast address as bytes, and BytesToIPAddressString turns
                // them into the string the settings keep. The (int) casts of the unsigned TTL,
                // port and record time change a value only if it exceeds int.MaxValue.
                multicastSettings.MulticastIPAddress = encodingParam.MulticastAddress.BytesToIPAddressString();
                multicastSettings.MulticastTimeToLive = (int)encodingParam.MulticastTtl;

                rtspSettings.Path = encodingParam.RtspPath;
                rtspSettings.Port = (int)encodingParam.RtspPort;

                recordingSettings.Enable = encodingParam.EnableRecording;
                recordingSettings.MaxFileDuration = (int)encodingParam.MaxRecordTimeInSeconds;

                // Publishes an RTSP URL for every interface that has an IPv4 address.
                // InitStreamAddress overwrites StreamAddress each time, so with several such
                // interfaces the last one enumerated is the address shown.
                foreach (var networkConfig in DeviceSettingsData.PublicSettings.AllNetworkData)
                {
                    if (networkConfig.Value != null && !string.IsNullOrWhiteSpace(networkConfig.Value.Ipv4Address))
                    {
                        InitStreamAddress(networkConfig.Value.Ipv4Address, rtspSettings);
                    }
                }
            }

            // Read outside the GetVideoParam check, so the signal path reflects the board even
            // when the video query failed.
            hdmiPathSignal = (lowLevelEncoder.IsPassThrougEnabled() ? HdmiSignalPath.PassThrough : HdmiSignalPath.Encoding);

            //Get EDID before write lock to simplify code
            byte[] hdmiInEdid = null;

            // A failed read stores null instead of whatever the out parameter held. The same array
            // is later copied into the loaded settings.
            if (lowLevelEncoder.GetInputEdid(out hdmiInEdid) != ReturnCode.Success)
            {
                hdmiInEdid = null;
            }

            //Save video information in normal setting
            SyncSettings.EnterWriteLock();

            try
            {
                // Writes the hardware-derived values into the live settings; the pattern test
                // skips all of it if PublicSettings is not EncoderSettingsData. Action is forced
                // to Stop and DefaultBitmapPath to empty, so the defaults cloned below never start
                // a stream by themselves.
                if (DeviceSettingsData.PublicSettings is EncoderSettingsData encoderSettingsSource)
                {
                    encoderSettingsSource.CaptureData.HdmiVideoInFpsDivider = hdmiVideoInFpsDivider;
                    encoderSettingsSource.CaptureData.NoSignalDelay = (int)captureParam.NoSignalDelay;
                    // This class stores "do not stop on signal loss" as a NoSignalDelay of
                    // UInt32.MaxValue, which is what Apply sends when the flag is off. A delay of
                    // 5 therefore gives true here, and MaxValue gives false. The unchecked int
                    // cast just above stores MaxValue as -1.
                    encoderSettingsSource.CaptureData.StopCaptureOnInputSignalLoss = (captureParam.NoSignalDelay != UInt32.MaxValue);
                    encoderSettingsSource.HdmiInEdid = hdmiInEdid;
                    encoderSettingsSource.DefaultBitmapPath = String.Empty;
                    encoderSettingsSource.EncoderVideoOut = new EncoderVideoOutData(hdmiPathSignal, hdmiEnable);
                    encoderSettingsSource.Multicast = multicastSettings;
                    encoderSettingsSource.RTSP = rtspSettings;
                    encoderSettingsSource.EncodingData = encodingSettings;
                    encoderSettingsSource.Action = StreamAction.Stop;
                    encoderSettingsSource.Recording = recordingSettings;
                    encoderSettingsSource.RS232 = serialSettings;
                }
            }
            finally
            {
                SyncSettings.ExitWriteLock();
            }

            //Save applied settings as default settings
            SyncSettings.EnterReadLock();

            try
            {
                // Deep copy taken under the read lock, so later edits to the live settings never
                // change the defaults. ConvertEncoderLegacySettings starts from this copy.
                DefaultSettings = DeviceSettingsData.PublicSettings.DeepClone() as EncoderSettingsData;
            }
            finally
            {
                SyncSettings.ExitReadLock();
            }

            //Apply initial settings
            bool applySeetings = true;

            // Replaced by the result of LoadSetting on success. On failure only its PublicSettings
            // matters, and the legacy conversion sets it.
            InternalDeviceSettingsData currentSettingsToApply = new InternalDeviceSettingsData();

            currentSettingsToApply.PublicSettings = new EncoderSettingsData();
            try
            {
                // Any exception while loading or patching the loaded settings goes to the catch.
                // The catch then falls back to the legacy file or applies nothing.
                currentSettingsToApply = LoadSetting(SettingsFile);

                //Restore values from network config file into the one we load form our personal persistence method
                //Network Data value are never stored in the Garvevik persistence method
                Dictionary<string, NetworkConfigData> allNetworkData = DeviceSettingsData.PublicSettings.AllNetworkData;

                // Network settings are never taken from the file. The loaded dictionary is emptied
                // and refilled with the live entries read by the base class.
                currentSettingsToApply.PublicSettings.AllNetworkData.Clear();

                foreach (var entry in allNetworkData)
                {
                    currentSettingsToApply.PublicSettings.AllNetworkData.Add(entry.Key, entry.Value);
                }

                var encoderSettingsLoaded = currentSettingsToApply.PublicSettings as EncoderSettingsData;

                if (hdmiInEdid != null)
                {
                    //Clone the EDID in the current settings instead of the old one.
                    //This will avoid an additional content update during Apply.
                    encoderSettingsLoaded.HdmiInEdid = new byte[hdmiInEdid.Length];
                    hdmiInEdid.CopyTo(encoderSettingsLoaded.HdmiInEdid, 0);
                }

                // The board's current signal path replaces the stored one. The startup Apply
                // therefore sees no pass-through change and keeps whatever mode the board is in.
                encoderSettingsLoaded.EncoderVideoOut.HdmiSignalPath = hdmiPathSignal;


                //Initialize setting in case is not present in current settings xml
                if (currentSettingsToApply.PublicSettings.RS232Settings.Mode == RS232Mode.Unknown)
                {
                    currentSettingsToApply.PublicSettings.RS232Settings.Mode = RS232Mode.Custom;
                    currentSettingsToApply.PublicSettings.RS232Settings.Enable = encoderSettingsLoaded.RS232.Enable;
                    currentSettingsToApply.PublicSettings.RS232Settings.TargetDeviceAddress = encoderSettingsLoaded.RS232.TargetDeviceAddress;
                    currentSettingsToApply.PublicSettings.RS232Settings.Parity = encoderSettingsLoaded.RS232.Parity;
                    currentSettingsToApply.PublicSettings.RS232Settings.StopBits = encoderSettingsLoaded.RS232.StopBits;
                    currentSettingsToApply.PublicSettings.RS232Settings.FlowControl = encoderSettingsLoaded.RS232.FlowControl;
                    currentSettingsToApply.PublicSettings.RS232Settings.DataBits = encoderSettingsLoaded.RS232.DataBits;
                    currentSettingsToApply.PublicSettings.RS232Settings.BaudRate = encoderSettingsLoaded.RS232.BaudRate;
                }

                // An Unknown TcpMode and a TcpPort of 0 are both treated as unset and get the same
                // Server and 11999 defaults used earlier in Init.
                if (currentSettingsToApply.PublicSettings.RS232Settings.TcpMode == RS232TcpMode.Unknown)
                {
                    currentSettingsToApply.PublicSettings.RS232Settings.TcpMode = RS232TcpMode.Server;
                }

                if (currentSettingsToApply.PublicSettings.RS232Settings.TcpPort == 0)
                {
                    currentSettingsToApply.PublicSettings.RS232Settings.TcpPort = 11999;
                }
            }
            catch (Exception)
            {
                // Legacy path: the XML is converted on top of the hardware defaults and then
                // deleted, so it is converted at most once, and the result is applied like a
                // loaded file. If neither file can be read, nothing is applied and the board keeps
                // the parameters read above.
                if (File.Exists(LegacySettingsFile))
                {
                    currentSettingsToApply.PublicSettings = ConvertEncoderLegacySettings(DefaultSettings as EncoderSettingsData);
                    applySeetings = true;

                    File.Delete(LegacySettingsFile);
                }
                else
                {
                    applySeetings = false;
                }
            }

            if (applySeetings)
            {
                var currentEncoderSettings = currentSettingsToApply.PublicSettings as EncoderSettingsData;

                // Recorded before Apply, so the first low-level Start after Init receives true for
                // startShouldWaitCPUNotBusy, whichever path starts the stream.
                startShouldWaitCPUNotBusy = (currentEncoderSettings.Action == StreamAction.Start);

                // suppressRestart is true, so Apply does not call AutoStartStopInternal itself.
                // Starting the stream is left to AutoStartStopLoopWorker.
                Apply(currentSettingsToApply.PublicSettings, currentSettingsToApply.ExtraData, true);
            }

            // Set last, and set even when no settings were applied.
            Initialized = true;
        }

        /// <summary>
        /// The null check makes repeated calls harmless. The background flag keeps this thread from
        /// holding the process open at exit. Statistics polling is started inside the same guarded
        /// block, so it also starts only once.
        /// </summary>
        public override void StartDeviceThread()
        {
            if (autoStartStopLoopThread == null)
            {
                autoStartStopLoopThread = new Thread(AutoStartStopLoopWorker);
                autoStartStopLoopThread.IsBackground = true;
                autoStartStopLoopThread.Start();

                StartStatisticsPolling();
            }
        }

        /// <summary>
        /// Reads the cached EncoderInfoData.State, not the board. Starting, Started and Stopping
        /// count as streaming, so a stop is still issued while the board is winding down. Every
        /// other state counts as not streaming.
        /// </summary>
        public bool IsStreaming()
        {
            SyncInfo.EnterReadLock();

            try
            {
                var deviceState = (DeviceInfo as EncoderInfoData).State;

                return ( deviceState == EncoderState.Starting ||
                         deviceState == EncoderState.Started  ||
                         deviceState == EncoderState.Stopping );
            }
            finally
            {
                SyncInfo.ExitReadLock();
            }
        }

        /// <summary>
        /// Runs in three phases under SyncDeviceControl. First it compares the request with the
        /// stored settings under a read lock and flags what changed and whether it can change live.
        /// If anything cannot, it stops the stream and unmounts the share. Then it sends each
        /// changed group and, on success, copies it into the stored settings under a write lock. A
        /// group that failed keeps its old stored value, so a later Apply sees it as changed again.
        /// settingsData itself may be modified.
        /// </summary>
        public override ResultCollection Apply(DeviceSettingsData settingsData, DeviceSettingsExtraData extraData, bool suppressRestart)
        {
            var lockTaken = false;
            var results = new ResultCollection();

            try
            {
                Monitor.Enter(SyncDeviceControl, ref lockTaken);

                if (lowLevelEncoder == null)
                {
                    // Returns before any comparison, leaving the stored settings untouched.
                    results.Add(new DeviceResult(SerialNumber, ResultValue.ErrorInternalComponent, ResultSource.AmxDuetApiHandling, "Low level encoder handle is null"));
                    return results;
                }

                var encoderSettings = settingsData as EncoderSettingsData;

                //Live update flag
                bool OSDSettingsHaveChanged = false;
                bool hdmiAudioChanged = false;
                bool hdmiAudioLiveUpdate = true;
                bool analogAudioChanged = false;
                bool analogAudioLiveUpdate = true;
                bool equalsNoState = true;
                bool displayLiveUpdate = false;
                bool procampsChanged = false;
                bool vgaEnableChanged = false;
                bool videoOutEnableChanged = false;
                bool captureAudioSettingsHaveChanged = false;
                bool captureVideoConfigurationHaveChanged = false;
                bool encodingVideoConfigurationChanged = false;
                bool multicastChanged = false;
                bool rtspChanged = false;
                bool ipChanged = false;
                bool pathsignalChanged = false;
                bool hostnameChanged = false;
                bool hdmiInEdidChanged = false;
                bool defaultBitmapPathChanged = false;
                bool totalReprogram = false;

                // Any non-null extra data forces a full reprogram. It also sends the record-path
                // block through a mount check with the supplied credentials.
                bool externalNetworkDataNotStored = (extraData != null);

                bool recordingChanged = false;
                bool recordHaveChanged = false;
                bool recordPathHaveChanged = false;
                bool recordDelayedSettingHaveChanged = false;
                bool actionHasChanged = false;
                bool ntpServerHasChanged = false;
                bool timezoneHasChanged = false;
                bool serialSettingsChanged = false;
                bool rs232HaveChanged = false;

                EncoderSettingsData currentSettings = null;

                SyncSettings.EnterReadLock();

                try
                {
                    currentSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;

                    //Validate
                    results = Validate(encoderSettings, ResultValue.ErrorInvalidParamReceived, "(Received)");

                    if (results.IsFailurePresent())
                    {
                        return results;
                    }

                    results = Validate(currentSettings, ResultValue.ErrorInternalComponent, "(Internal)");

                    if (results.IsFailurePresent())
                    {
                        return results;
                    }

                    #region Reserve values

                    // Adjusts the request before comparing. A Start that asks for a delayed
                    // recording while stopped becomes Stop, so the auto-start loop starts it
                    // inside the delayed window instead of now. A Stop while a delayed recording
                    // is streaming clears IsDelayed, so that window can no longer restart the
                    // stream.
                    switch (encoderSettings.Action)
                    {
                        case StreamAction.Start:
                            //Issue applicative, if we change a value in the middle of the record, there should have an able to stop the recording manually
                            if (currentSettings.Action == StreamAction.Stop &&
                                encoderSettings.Recording != null &&
                                encoderSettings.Recording.Enable &&
                                encoderSettings.Recording.IsDelayed)
                            {
                                encoderSettings.Action = StreamAction.Stop;
                            }
                            break;
                        case StreamAction.Stop:
                            if (IsStreaming() &&
                                currentSettings.Recording != null &&
                                currentSettings.Recording.Enable &&
                                currentSettings.Recording.IsDelayed)
                            {
                                //Issue applicative, if we change a value in the middle of the record, there should have an able to stop the recording manually
                                encoderSettings.Recording.IsDelayed = false;
                            }
                            break;
                    }
                    #endregion

                    //Compare everything and check if we can change it on the fly
                    actionHasChanged = encoderSettings.Action != currentSettings.Action;

                    if (actionHasChanged)
                    {
                        totalReprogram = true;
                    }

                    // Only the friendly name counts as the OSD change.
                    OSDSettingsHaveChanged = encoderSettings.FriendlyName != currentSettings.FriendlyName;
                    // Only interfaces in the request are walked, and the first difference ends the
                    // loop. A key missing from the stored settings counts as a change. When both
                    // sides use DHCP, only the link configuration is compared, so differing
                    // addresses do not count; otherwise the entries are compared with !=. An
                    // interface present only in the stored settings is not noticed.
                    foreach (var settings in encoderSettings.AllNetworkData)
                    {
                        NetworkConfigData network;
                        if (!currentSettings.AllNetworkData.TryGetValue(settings.Key, out network))
                        {
                            ipChanged = true;
                            break;
                        }
                        else
                        {
                            if ((settings.Value.UseDhcp == true) && network.UseDhcp)
                            {
                                if (settings.Value.NetworkLinkConfiguration == network.NetworkLinkConfiguration)
                                {
                                    continue;
                                }
                                else
                                {
                                    ipChanged = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (settings.Value != network)
                                {
                                    ipChanged = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (ipChanged)
                    {
                        totalReprogram = true;
                    }

                    // A changed audio output forces a reprogram only when IsLiveUpdatePossible
                    // says the difference cannot be applied while streaming.
                    hdmiAudioChanged = encoderSettings.HdmiAudioOut != currentSettings.HdmiAudioOut;

                    if (hdmiAudioChanged)
                    {
                        hdmiAudioLiveUpdate = IsLiveUpdatePossible(encoderSettings.HdmiAudioOut, currentSettings.HdmiAudioOut);

                        if (!hdmiAudioLiveUpdate)
                        {
                            totalReprogram = true;
                        }
                    }

                    analogAudioChanged = encoderSettings.AnalogAudioOut != currentSettings.AnalogAudioOut;

                    if (analogAudioChanged)
                    {
                        analogAudioLiveUpdate = IsLiveUpdatePossible(encoderSettings.AnalogAudioOut, currentSettings.AnalogAudioOut);

                        if (!analogAudioLiveUpdate)
                        {
                            totalReprogram = true;
                        }
                    }

                    //OSD
                    videoOutEnableChanged = !(encoderSettings.HdmiDisplay.Enable == currentSettings.HdmiDisplay.Enable);

                    // The Enable flag is tracked separately just above and never forces a
                    // reprogram. Only when EqualsNoState reports a difference is
                    // IsLiveUpdatePossible consulted, and procamp changes are noted for the live
                    // path further down.
                    equalsNoState = EqualsNoState(encoderSettings.HdmiDisplay, currentSettings.HdmiDisplay);

                    if (!equalsNoState)
                    {
                        displayLiveUpdate = IsLiveUpdatePossible(encoderSettings.HdmiDisplay, currentSettings.HdmiDisplay);
                        procampsChanged = encoderSettings.HdmiDisplay.Procamps != currentSettings.HdmiDisplay.Procamps;

                        if (!displayLiveUpdate)
                        {
                            totalReprogram = true;
                        }
                    }
                    else
                    {
                        // No difference means nothing needs to be sent, so live update is treated
                        // as possible.
                        displayLiveUpdate = true;
                    }

                    //Audio capture
                    captureAudioSettingsHaveChanged = encoderSettings.CaptureData.AudioIn != currentSettings.CaptureData.AudioIn;

                    // Any change to audio capture forces a reprogram, and so does any change to
                    // the video capture fields below.
                    if (captureAudioSettingsHaveChanged)
                    {
                        totalReprogram = true;
                    }

                    //Video
                    captureVideoConfigurationHaveChanged = ((encoderSettings.CaptureData.HdmiVideoInFpsDivider != currentSettings.CaptureData.HdmiVideoInFpsDivider) ||
                                                            (encoderSettings.CaptureData.NoSignalDelay != currentSettings.CaptureData.NoSignalDelay) ||
                                                            (encoderSettings.CaptureData.StopCaptureOnInputSignalLoss != currentSettings.CaptureData.StopCaptureOnInputSignalLoss));

                    // StopCaptureOnInputSignalLoss is compared separately from NoSignalDelay. When
                    // it is off, the stored delay is kept but the board is sent UInt32.MaxValue.
                    if (captureVideoConfigurationHaveChanged)
                    {
                        totalReprogram = true;
                    }

                    // Null against null is no change, and null against an array is a change. Two
                    // arrays are compared byte by byte, so { 0x00, 0xFF } against a separate {
                    // 0x00, 0xFF } counts as unchanged.
                    if (encoderSettings.HdmiInEdid == null)
                    {
                        hdmiInEdidChanged = (currentSettings.HdmiInEdid != null);
                    }
                    else
                    {
                        if (currentSettings.HdmiInEdid == null)
                        {
                            hdmiInEdidChanged = true;
                        }
                        else
                        {
                            hdmiInEdidChanged = !(encoderSettings.HdmiInEdid.SequenceEqual(currentSettings.HdmiInEdid));
                        }
                    }

                    if (hdmiInEdidChanged)
                    {
                        totalReprogram = true;
                    }

                    // An empty request matches both a null and an empty stored value: "" against
                    // null is no change, but "a.bmp" against null is a change. The path is only
                    // stored; InternalStart reads the file at the next start, so the change forces
                    // a reprogram.
                    if (String.IsNullOrEmpty(encoderSettings.DefaultBitmapPath))
                    {
                        defaultBitmapPathChanged = !String.IsNullOrEmpty(currentSettings.DefaultBitmapPath);
                    }
                    else
                    {
                        defaultBitmapPathChanged = encoderSettings.DefaultBitmapPath != currentSettings.DefaultBitmapPath;
                    }

                    if (defaultBitmapPathChanged)
                    {
                        totalReprogram = true;
                    }

                    //Encoding
                    vgaEnableChanged = (encoderSettings.EncoderVideoOut.EnableVgaOut != currentSettings.EncoderVideoOut.EnableVgaOut);
                    // VGA enable and signal path are compared but never force a reprogram. Each is
                    // sent on its own further down.
                    pathsignalChanged = (encoderSettings.EncoderVideoOut.HdmiSignalPath != currentSettings.EncoderVideoOut.HdmiSignalPath);

                    // Any change to multicast, RTSP or encoding parameters forces a reprogram. All
                    // three reach the board together in one SetEncodingParam call.
                    multicastChanged = encoderSettings.Multicast != currentSettings.Multicast;

                    if (multicastChanged)
                    {
                        totalReprogram = true;
                    }

                    rtspChanged = encoderSettings.RTSP != currentSettings.RTSP;

                    if (rtspChanged)
                    {
                        totalReprogram = true;
                    }

                    encodingVideoConfigurationChanged = encoderSettings.EncodingData != currentSettings.EncodingData;

                    if (encodingVideoConfigurationChanged)
                    {
                        totalReprogram = true;
                    }

                    // Any recording difference forces a reprogram, but the sending is split.
                    // Enable, BaseName and MaxFileDuration go out with the encoding parameters.
                    // Path goes through a mount check. The delayed fields are only stored for the
                    // auto-start loop.
                    recordingChanged = encoderSettings.Recording != currentSettings.Recording;

                    if (recordingChanged)
                    {
                        recordHaveChanged = ((encoderSettings.Recording.Enable != currentSettings.Recording.Enable) ||
                                             (encoderSettings.Recording.BaseName != currentSettings.Recording.BaseName) ||
                                             (encoderSettings.Recording.MaxFileDuration != currentSettings.Recording.MaxFileDuration));

                        recordPathHaveChanged = (encoderSettings.Recording.Path != currentSettings.Recording.Path);

                        recordDelayedSettingHaveChanged = ((encoderSettings.Recording.IsDelayed != currentSettings.Recording.IsDelayed) ||
                                                           (encoderSettings.Recording.DelayedDuration != currentSettings.Recording.DelayedDuration) ||
                                                           (encoderSettings.Recording.DelayedStartTime != currentSettings.Recording.DelayedStartTime));

                        totalReprogram = true;
                    }

                    // A time zone or NTP change forces a reprogram. Both are passed on through
                    // ApplyBaseSettings near the end.
                    ntpServerHasChanged = encoderSettings.NetworkTimeProtocolServer != currentSettings.NetworkTimeProtocolServer;
                    timezoneHasChanged = encoderSettings.TimeZone != currentSettings.TimeZone;

                    if (timezoneHasChanged || ntpServerHasChanged)
                    {
                        totalReprogram = true;
                    }

                    // Neither serial comparison forces a reprogram. RS232Settings is compared only
                    // when the request gives it a Mode, so a request with Mode Unknown never
                    // counts as a change to it.
                    serialSettingsChanged = encoderSettings.RS232 != currentSettings.RS232;
                    rs232HaveChanged = encoderSettings.RS232Settings.Mode != RS232Mode.Unknown ? encoderSettings.RS232Settings != currentSettings.RS232Settings : false;

                }
                finally
                {
                    SyncSettings.ExitReadLock();
                }


                //We always restart if extra data are provided
                if (externalNetworkDataNotStored)
                {
                    totalReprogram = true;
                }

                // Stopping first means the groups below reach an idle board. When the board is
                // already idle, a stored error result is reset to Success so an old failure does
                // not outlive the new configuration. The change is announced after the info lock
                // is released.
                if (totalReprogram)
                {
                    bool clearLastState = false;

                    //Stop streaming if we need to reprogram something
                    if (IsStreaming())
                    {
                        results.Add(StopStreaming());
                    }
                    else
                    {
                        // The upgradeable read lets the result be checked without blocking plain
                        // readers, and it is upgraded to a write only when there is an error to
                        // clear.
                        SyncInfo.EnterUpgradeableReadLock();

                        try
                        {
                            var deviceInfo = DeviceInfo as EncoderInfoData;

                            if (!deviceInfo.Result.IsSuccess)
                            {
                                SyncInfo.EnterWriteLock();

                                try
                                {
                                    //Reset eeror
                                    deviceInfo.Result = new Result(ResultValue.Success, ResultSource.InternalState);
                                    clearLastState = true;
                                }
                                finally
                                {
                                    SyncInfo.ExitWriteLock();
                                }
                            }
                        }
                        finally
                        {
                            SyncInfo.ExitUpgradeableReadLock();
                        }
                    }

                    if (clearLastState)
                    {
                        DispatchInfoChanged();
                    }

                    // The recording share is released whenever a reprogram happens.
                    // AutoStartStopInternal mounts it again before a recording starts.
                    if (IsNetworkShareMounted("/media/net"))
                    {
                        UnmountNetworkShare("/media/net");
                    }
                }

                #region Port name

                // The friendly name is sent at once and is not copied into the stored settings
                // here. SetFriendlyName's own result is nested under the API source.
                if (OSDSettingsHaveChanged)
                {
                    var result = SetFriendlyName(encoderSettings.FriendlyName);

                    results.Add(result.NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                }

                #endregion

                #region Audio

                //Audio-Out
                if (hdmiAudioChanged || analogAudioChanged)
                {
                    // Both outputs are converted and handed over in one call, with a flag per
                    // output saying whether it changed. They are updated live only if the stream
                    // is running and both outputs allow it. Each output's new settings are stored
                    // only if its own result is a success.
                    AudioPlaybackParam hdmiAudioParam = encoderSettings.HdmiAudioOut.Convert(true);
                    AudioPlaybackParam analogParam = encoderSettings.AnalogAudioOut.Convert(false);

                    SetAudioPlaybackParam(lowLevelEncoder,
                                          (IsStreaming() && hdmiAudioLiveUpdate && analogAudioLiveUpdate), hdmiAudioChanged, ref hdmiAudioParam,
                                          analogAudioChanged, ref analogParam,
                                          out DeviceResult hdmiAudioLatecyResult, out DeviceResult analogAudioLatecyResult);

                    SyncSettings.EnterWriteLock();

                    try
                    {
                        var currentEncoderSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;

                        if (hdmiAudioChanged)
                        {
                            if (hdmiAudioLatecyResult.IsSuccess)
                            {
                                currentEncoderSettings.HdmiAudioOut = encoderSettings.HdmiAudioOut;
                            }

                            results.Add(hdmiAudioLatecyResult.NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                        }

                        if (analogAudioChanged)
                        {
                            if (analogAudioLatecyResult.IsSuccess)
                            {
                                currentEncoderSettings.AnalogAudioOut = encoderSettings.AnalogAudioOut;
                            }

                            results.Add(analogAudioLatecyResult.NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                        }
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }
                }

                #endregion

                #region Video-Out/OSD

                // Entered for an HDMI enable change, a VGA enable change or any other display
                // difference.
                if (videoOutEnableChanged || vgaEnableChanged || equalsNoState == false)
                {
                    LowLevelResult videoDisplayResult = new LowLevelResult(SerialNumber, LowLevelErrorCode.None, ResultSource.VideoDisplay);
                    LowLevelResult videoDisplay2Result = new LowLevelResult(SerialNumber, LowLevelErrorCode.None, ResultSource.VideoDisplay2);

                    // Live path: procamps, HDMI enable and VGA enable are sent one after another.
                    // A failed procamp update sets both return codes to that failure, so neither
                    // enable update is tried. A result for a step that was not tried keeps its
                    // initial None code.
                    if (IsStreaming() && displayLiveUpdate != false)
                    {
                        ReturnCode setProcAmpParamsReturnCode = ReturnCode.Success;
                        ReturnCode setEnableVideoOutReturnCode = ReturnCode.Success;

                        if (procampsChanged)
                        {
                            setProcAmpParamsReturnCode = ReturnCode.Failure;
                            setEnableVideoOutReturnCode = ReturnCode.Failure;

                            if (lowLevelEncoder != null)
                            {
                                Procamp displayParam = encoderSettings.HdmiDisplay.Procamps.Convert();

                                //Some parameters may not be supported, the orher ones were applied
                                setEnableVideoOutReturnCode = setProcAmpParamsReturnCode = lowLevelEncoder.UpdateProcAmps(ref displayParam, true);
                            }
                        }

                        if (setProcAmpParamsReturnCode == ReturnCode.Success)
                        {
                            if (videoOutEnableChanged)
                            {
                                setProcAmpParamsReturnCode = ReturnCode.Failure;

                                if (lowLevelEncoder != null)
                                {
                                    setProcAmpParamsReturnCode = lowLevelEncoder.UpdateEnabledVideoOut(encoderSettings.HdmiDisplay.Enable, true);
                                }

                                videoDisplayResult = new LowLevelResult(SerialNumber, setProcAmpParamsReturnCode.ToLowLevelResultErrorCode(), ResultSource.VideoDisplay);
                            }
                        }

                        if (setEnableVideoOutReturnCode == ReturnCode.Success)
                        {
                            if (vgaEnableChanged)
                            {
                                setEnableVideoOutReturnCode = ReturnCode.Failure;

                                if (lowLevelEncoder != null)
                                {
                                    setEnableVideoOutReturnCode = lowLevelEncoder.UpdateEnabledVideoOut(encoderSettings.EncoderVideoOut.EnableVgaOut, false);
                                }

                                videoDisplay2Result = new LowLevelResult(SerialNumber, setEnableVideoOutReturnCode.ToLowLevelResultErrorCode(), ResultSource.VideoDisplay2);
                            }
                        }
                    }
                    else
                    {
                        //Not streaming
                        ReturnCode setVideoOutParamsReturnCode = ReturnCode.Failure;

                        // Idle path: one SetVideoOutParam call sets both outputs. The VGA side
                        // reuses the HDMI display settings with only Enable replaced by
                        // EnableVgaOut, so both outputs share every other display setting, and
                        // both results carry the same return code.
                        VideoOutData displaySettings = encoderSettings.HdmiDisplay.DeepClone() as VideoOutData;
                        displaySettings.Enable = encoderSettings.EncoderVideoOut.EnableVgaOut;

                        if (lowLevelEncoder != null)
                        {
                            DisplayParam hdmiDisplayParam = encoderSettings.HdmiDisplay.Convert(true, canvasSize);
                            DisplayParam vgaDisplayParam = displaySettings.Convert(false, canvasSize);

                            setVideoOutParamsReturnCode = lowLevelEncoder.SetVideoOutParam(ref hdmiDisplayParam, ref vgaDisplayParam);
                        }

                        videoDisplayResult = new LowLevelResult(SerialNumber, setVideoOutParamsReturnCode.ToLowLevelResultErrorCode(), ResultSource.VideoDisplay);
                        videoDisplay2Result = new LowLevelResult(SerialNumber, setVideoOutParamsReturnCode.ToLowLevelResultErrorCode(), ResultSource.VideoDisplay2);
                    }

                    // Stored when either result is a success. Each block is stored only if its own
                    // change flag is set.
                    if (videoDisplayResult.IsSuccess || videoDisplay2Result.IsSuccess)
                    {
                        SyncSettings.EnterWriteLock();

                        try
                        {
                            if (videoOutEnableChanged || equalsNoState == false)
                            {
                                DeviceSettingsData.PublicSettings.HdmiDisplay = encoderSettings.HdmiDisplay;
                            }

                            if (vgaEnableChanged)
                            {
                                var localCurrentSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;

                                localCurrentSettings.EncoderVideoOut.EnableVgaOut = encoderSettings.EncoderVideoOut.EnableVgaOut;
                            }
                        }
                        finally
                        {
                            SyncSettings.ExitWriteLock();

                        }
                    }

                    // A result is reported for an output only when its enable flag changed, or
                    // when its settings changed while it is enabled. Changes to a disabled output
                    // therefore add no result entry.
                    if (videoOutEnableChanged || (equalsNoState == false && encoderSettings.HdmiDisplay.Enable))
                    {
                        results.Add(videoDisplayResult.NestInLowLevelResult(ResultSource.AmxDuetApiHandling));
                    }

                    if (vgaEnableChanged || (equalsNoState == false && encoderSettings.EncoderVideoOut.EnableVgaOut))
                    {
                        results.Add(videoDisplay2Result.NestInLowLevelResult(ResultSource.AmxDuetApiHandling));
                    }
                }

                #endregion

                #region Capture Audio

                // Sent and stored only on success. The result is reported either way.
                if (captureAudioSettingsHaveChanged)
                {
                    ReturnCode captureAudioParamResult = ReturnCode.Failure;

                    if (lowLevelEncoder != null)
                    {
                        AudioCaptureParam audioCaptureParam = encoderSettings.CaptureData.AudioIn.Convert();

                        captureAudioParamResult = lowLevelEncoder.SetAudioCaptureParam(ref audioCaptureParam);
                    }

                    results.Add(new LowLevelResult(SerialNumber, captureAudioParamResult.ToLowLevelResultErrorCode(),
                                                   ResultSource.AudioCapture).NestInLowLevelResult(ResultSource.AmxDuetApiHandling));

                    if (captureAudioParamResult == ReturnCode.Success)
                    {
                        SyncSettings.EnterWriteLock();

                        try
                        {
                            var currentEncoderSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                            currentEncoderSettings.CaptureData.AudioIn = encoderSettings.CaptureData.AudioIn;
                        }
                        finally
                        {
                            SyncSettings.ExitWriteLock();
                        }
                    }
                }

                #endregion

                #region Capture

                if (captureVideoConfigurationHaveChanged)
                {
                    ReturnCode captureParamResult = ReturnCode.Failure;

                    //SetVideoCaptureParam
                    CaptureParam captureParam = new CaptureParam();
                    captureParam.Port = VideoInPort.Hdmi;
                    captureParam.FrameRateDiv = encoderSettings.CaptureData.HdmiVideoInFpsDivider.Convert();

                    // With StopCaptureOnInputSignalLoss off, the board gets NoSignalDelay
                    // UInt32.MaxValue, the same value Init reads back as "off". With it on, a
                    // stored delay of 10 is sent as 10.
                    if (encoderSettings.CaptureData.StopCaptureOnInputSignalLoss)
                    {
                        captureParam.NoSignalDelay = (uint)encoderSettings.CaptureData.NoSignalDelay;
                    }
                    else
                    {
                        captureParam.NoSignalDelay = UInt32.MaxValue;
                    }

                    if (lowLevelEncoder != null)
                    {
                        captureParamResult = lowLevelEncoder.SetVideoCaptureParam(ref captureParam);
                    }

                    results.Add(new LowLevelResult(SerialNumber, captureParamResult.ToLowLevelResultErrorCode(),
                                                   ResultSource.VideoCapture).NestInLowLevelResult(ResultSource.AmxDuetApiHandling));

                    //If shit happend in the middle of the change....
                    if (captureParamResult == ReturnCode.Success)
                    {
                        SyncSettings.EnterWriteLock();

                        try
                        {
                            var currentEncoderSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                            currentEncoderSettings.CaptureData.HdmiVideoInFpsDivider = encoderSettings.CaptureData.HdmiVideoInFpsDivider;
                            currentEncoderSettings.CaptureData.NoSignalDelay = encoderSettings.CaptureData.NoSignalDelay;
                            currentEncoderSettings.CaptureData.StopCaptureOnInputSignalLoss = encoderSettings.CaptureData.StopCaptureOnInputSignalLoss;
                        }
                        finally
                        {
                            SyncSettings.ExitWriteLock();
                        }
                    }
                }

                #endregion

                #region Capture Edid

                //Hdmi In Edid
                if (hdmiInEdidChanged)
                {
                    // Reported under VideoCapture and stored only when the board accepts the new
                    // EDID.
                    ReturnCode hdmiInEdidResult = ReturnCode.Failure;

                    if (lowLevelEncoder != null)
                    {
                        hdmiInEdidResult = lowLevelEncoder.SetInputEdid(encoderSettings.HdmiInEdid);
                    }

                    results.Add(new LowLevelResult(SerialNumber, hdmiInEdidResult.ToLowLevelResultErrorCode(),
                                                   ResultSource.VideoCapture).NestInLowLevelResult(ResultSource.AmxDuetApiHandling));

                    //If shit happend in the middle of the change....
                    if (hdmiInEdidResult == ReturnCode.Success)
                    {
                        SyncSettings.EnterWriteLock();

                        try
                        {
                            var currentEncoderSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                            currentEncoderSettings.HdmiInEdid = encoderSettings.HdmiInEdid;
                        }
                        finally
                        {
                            SyncSettings.ExitWriteLock();
                        }
                    }
                }

                #endregion

                // Nothing is sent to the board here. The path is stored and a None result
                // reported, and InternalStart loads the file at the next stream start.
                if (defaultBitmapPathChanged)
                {
                    SyncSettings.EnterWriteLock();

                    try
                    {
                        var encoderCurrentSetting = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                        encoderCurrentSetting.DefaultBitmapPath = encoderSettings.DefaultBitmapPath;
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }

                    results.Add(new LowLevelResult(SerialNumber, LowLevelErrorCode.None,
                                                   ResultSource.VideoCapture).NestInLowLevelResult(ResultSource.AmxDuetApiHandling));
                }

                #region Pass-Through

                // The board takes a plain on or off: true for PassThrough, false for Encoding.
                if (pathsignalChanged)
                {
                    ReturnCode pathResult = ReturnCode.Failure;

                    if (lowLevelEncoder != null)
                    {
                        pathResult = lowLevelEncoder.SetPassThroughMode(encoderSettings.EncoderVideoOut.HdmiSignalPath == HdmiSignalPath.PassThrough);
                    }

                    results.Add(new LowLevelResult(SerialNumber, pathResult.ToLowLevelResultErrorCode(),
                                                   ResultSource.VideoOutPassThroughMode).NestInLowLevelResult(ResultSource.AmxDuetApiHandling));

                    if (pathResult == ReturnCode.Success)
                    {
                        SyncSettings.EnterWriteLock();

                        try
                        {
                            var encoderCurrentSetting = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                            encoderCurrentSetting.EncoderVideoOut.HdmiSignalPath = encoderSettings.EncoderVideoOut.HdmiSignalPath;
                        }
                        finally
                        {
                            SyncSettings.ExitWriteLock();
                        }
                    }
                }

                #endregion

                // Credentials come from the request's extra data when given, otherwise from the
                // stored extra data. With recording enabled, the share is mounted once to check
                // the path and credentials and then unmounted; the real mount happens when a
                // recording starts. The path is stored even if that check fails, and credentials
                // are kept only where stored extra data exists.
                if (recordPathHaveChanged || externalNetworkDataNotStored)
                {
                    Credentials credential = null;
                    DeviceResult recordPathResult = new DeviceResult();

                    if ((extraData != null) && (extraData.NetworkShareCredentials != null))
                    {
                        credential = extraData.NetworkShareCredentials;
                    }
                    else
                    {
                        SyncSettings.EnterReadLock();

                        try
                        {
                            if (DeviceSettingsData.ExtraData != null)
                            {
                                credential = DeviceSettingsData.ExtraData.NetworkShareCredentials;
                            }
                        }
                        finally
                        {
                            SyncSettings.ExitReadLock();
                        }
                    }

                    if (encoderSettings.Recording.Enable)
                    {
                        recordPathResult = MountNetworkShare(encoderSettings.Recording.Path, credential, "/media/net", EncoderMountOption);

                        results.Add(recordPathResult.NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                    }

                    if (IsNetworkShareMounted("/media/net"))
                    {
                        UnmountNetworkShare("/media/net");
                    }

                    SyncSettings.EnterWriteLock();

                    try
                    {
                        if (DeviceSettingsData.ExtraData != null)
                        {
                            DeviceSettingsData.ExtraData.NetworkShareCredentials = credential;
                        }

                        if (recordPathHaveChanged)
                        {
                            var currentEncoderSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                            currentEncoderSettings.Recording.Path = encoderSettings.Recording.Path;
                        }
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }
                }

                #region Encoding

                // Multicast, encoding, RTSP and the recording fields reach the board in one
                // SetEncodingParam call. Its single return code is reported once under each group
                // that changed. Nothing is sent unless both multicast and RTSP are valid, even
                // when only another group changed.
                if (multicastChanged || encodingVideoConfigurationChanged || rtspChanged || recordHaveChanged)
                {
                    bool isParaemterConfigurationsValid = encoderSettings.Multicast.IsValid() && encoderSettings.RTSP.IsValid();

                    if (isParaemterConfigurationsValid)
                    {
                        ReturnCode setParamResult = ReturnCode.Failure;

                        EncodingParam param = encoderSettings.EncodingData.Convert(encoderSettings.Multicast,
                                                                                   encoderSettings.RTSP,
                                                                                   encoderSettings.Recording);

                        if (lowLevelEncoder != null)
                        {
                            setParamResult = lowLevelEncoder.SetEncodingParam(ref param);
                        }

                        if (multicastChanged)
                        {
                            results.Add(new LowLevelResult(SerialNumber, setParamResult.ToLowLevelResultErrorCode(), ResultSource.Multicast).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                        }

                        if (encodingVideoConfigurationChanged)
                        {
                            results.Add(new LowLevelResult(SerialNumber, setParamResult.ToLowLevelResultErrorCode(), ResultSource.Encoding).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                        }

                        if (rtspChanged)
                        {
                            results.Add(new LowLevelResult(SerialNumber, setParamResult.ToLowLevelResultErrorCode(), ResultSource.Rtsp).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                        }

                        if (recordHaveChanged)
                        {
                            results.Add(new LowLevelResult(SerialNumber, setParamResult.ToLowLevelResultErrorCode(), ResultSource.EncodingRecording).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                        }

                        if (setParamResult == ReturnCode.Success)
                        {
                            SyncSettings.EnterWriteLock();

                            try
                            {
                                var encoderCurrentSetting = DeviceSettingsData.PublicSettings as EncoderSettingsData;

                                if (multicastChanged)
                                {
                                    encoderCurrentSetting.Multicast = encoderSettings.Multicast;
                                }

                                if (encodingVideoConfigurationChanged)
                                {
                                    encoderCurrentSetting.EncodingData = encoderSettings.EncodingData;
                                }

                                if (rtspChanged)
                                {
                                    encoderCurrentSetting.RTSP = encoderSettings.RTSP;

                                    // The published stream URL is rebuilt from each interface's
                                    // IPv4 address and the new RTSP port and path. The last
                                    // qualifying interface decides the final value.
                                    foreach (var networkConfig in DeviceSettingsData.PublicSettings.AllNetworkData)
                                    {
                                        if (networkConfig.Value != null && !string.IsNullOrWhiteSpace(networkConfig.Value.Ipv4Address))
                                        {
                                            InitStreamAddress(networkConfig.Value.Ipv4Address, encoderSettings.RTSP);
                                        }
                                    }
                                }

                                if (recordHaveChanged)
                                {
                                    encoderCurrentSetting.Recording = encoderSettings.Recording;
                                }
                            }
                            finally
                            {
                                SyncSettings.ExitWriteLock();
                            }
                        }
                    }
                    else
                    {
                        // Only invalid groups that actually changed get an InvalidParamReceived
                        // result. An invalid but unchanged group adds nothing.
                        if (multicastChanged && !encoderSettings.Multicast.IsValid())
                        {
                            results.Add(new LowLevelResult(SerialNumber, LowLevelErrorCode.InvalidParamReceived, ResultSource.Multicast).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                        }

                        if (rtspChanged && !encoderSettings.RTSP.IsValid())
                        {
                            results.Add(new LowLevelResult(SerialNumber, LowLevelErrorCode.InvalidParamReceived, ResultSource.Rtsp).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                        }
                    }
                }

                // Stored without touching the board. The auto-start loop reads these fields on its
                // next pass.
                if (recordDelayedSettingHaveChanged)
                {
                    SyncSettings.EnterWriteLock();

                    try
                    {
                        var encoderCurrentSetting = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                        encoderCurrentSetting.Recording.IsDelayed = encoderSettings.Recording.IsDelayed;
                        encoderCurrentSetting.Recording.DelayedStartTime = encoderSettings.Recording.DelayedStartTime;
                        encoderCurrentSetting.Recording.DelayedDuration = encoderSettings.Recording.DelayedDuration;
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }
                }

                #endregion

                #region Action

                // Stored before the closing AutoStartStopInternal call, which starts or stops the
                // stream according to it.
                if (actionHasChanged)
                {
                    SyncSettings.EnterWriteLock();

                    try
                    {
                        var encoderCurrentSetting = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                        encoderCurrentSetting.Action = encoderSettings.Action;
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }
                }

                #endregion

                #region Timezone

                // Only the time zone part of the base settings is applied here. The serial, NTP
                // and network parts follow in the second call below, whose return value decides
                // whether the device reboots.
                ApplyBaseSettings(encoderSettings, timezoneHasChanged, false, false, false, results);

                #endregion

                #region Serial2

                // The stored RS232 fields are copied one by one only when the bridge process
                // reached the requested state. A failure leaves them as they were and is reported
                // as a serial port failure.
                if (serialSettingsChanged)
                {
                    var encoderCurrentSetting = DeviceSettingsData.PublicSettings as EncoderSettingsData;

                    if (ApplyRS232Settings(encoderSettings.RS232, encoderCurrentSetting.RS232))
                    {
                        SyncSettings.EnterWriteLock();

                        try
                        {
                            encoderCurrentSetting.RS232.Enable = encoderSettings.RS232.Enable;
                            encoderCurrentSetting.RS232.TargetDeviceAddress = encoderSettings.RS232.TargetDeviceAddress;
                            encoderCurrentSetting.RS232.BaudRate = encoderSettings.RS232.BaudRate;
                            encoderCurrentSetting.RS232.Parity = encoderSettings.RS232.Parity;
                            encoderCurrentSetting.RS232.DataBits = encoderSettings.RS232.DataBits;
                            encoderCurrentSetting.RS232.StopBits = encoderSettings.RS232.StopBits;
                            encoderCurrentSetting.RS232.FlowControl = encoderSettings.RS232.FlowControl;
                        }
                        finally
                        {
                            SyncSettings.ExitWriteLock();
                        }

                        results.Add(new DeviceResult(SerialNumber, ResultValue.Success, ResultSource.SerialPort).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                    }
                    else
                    {
                        results.Add(new DeviceResult(SerialNumber, ResultValue.Failure, ResultSource.SerialPort).NestInDeviceResult(ResultSource.AmxDuetApiHandling));
                    }
                }

                #endregion

                #region Remote-Serial, NTP, Network reset

                // A true return means the change takes effect only after a reboot, and
                // hostnameChanged carries that into the reboot branch.
                if (ApplyBaseSettings(encoderSettings, false, rs232HaveChanged, ntpServerHasChanged, ipChanged, results))
                {
                    //We need a reboot to take effect
                    hostnameChanged = true;
                }

                #endregion

                #region Force save if something has change

                // Saves when anything changed and at least one result is a success. A partly
                // failed Apply therefore still saves the groups that were stored.
                if (actionHasChanged ||
                   OSDSettingsHaveChanged ||
                   vgaEnableChanged ||
                   hdmiAudioChanged ||
                   analogAudioChanged ||
                   videoOutEnableChanged ||
                   equalsNoState == false ||
                   captureAudioSettingsHaveChanged ||
                   captureVideoConfigurationHaveChanged ||
                   hdmiInEdidChanged ||
                   defaultBitmapPathChanged ||
                   pathsignalChanged ||
                   multicastChanged ||
                   rtspChanged ||
                   encodingVideoConfigurationChanged ||
                   ipChanged ||
                   recordingChanged ||
                   recordPathHaveChanged ||
                   timezoneHasChanged ||
                   ntpServerHasChanged ||
                   serialSettingsChanged ||
                   rs232HaveChanged)
                {
                    if (results.IsSuccessPresent())
                    {
                        SaveInternalSettings();
                    }
                }

                #endregion

                // The reboot runs on its own thread after three seconds, so this call can return
                // its results first. No auto start is attempted in this case.
                if (hostnameChanged)
                {
                    // A foreground thread, so it is not cut short by process shutdown before the
                    // reboot. The log line and sync are best effort, and the reboot happens even
                    // if they throw.
                    Thread progressiveRebootThread = new Thread(() =>
                    {
                        //Give some time for the UI to return to the client.
                        Thread.Sleep(3000);
                        try
                        {
                            var message = String.Format("{0} Encoder Apply() caused reboot.", DateTime.Now);
                            File.WriteAllLines("/rw/logs/reboot.log", new string[] { message });
                            DeviceHelper.ExecuteProcess("sync", String.Empty, ProcessStartType.Wait);
                        }
                        catch (Exception)
                        {
                            //Best effort to log reboot entry
                        }

                        RebootDevice();
                    });
                    progressiveRebootThread.Start();

                    return results;
                }
                else if (suppressRestart == false)
                {
                    // Unless suppressed, the new Action takes effect now instead of on the loop's
                    // next pass. Passing false stops that call from saving or announcing settings
                    // itself. SyncDeviceControl is still held here, and the nested Enter inside
                    // succeeds because Monitor locks are reentrant.
                    var result = AutoStartStopInternal(false);
                    results.AddRange(result);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(SyncDeviceControl);
                }
            }

            return results;
        }

        /// <summary>
        /// Stops any stream before changing the clock, under the control lock, so no auto start can
        /// run between the stop and the time change. The stop result is discarded, and only the
        /// time result is returned.
        /// </summary>
        public override DeviceResult SetTime(SystemTime time)
        {
            var lockTaken = false;
            DeviceResult result;

            try
            {
                Monitor.Enter(SyncDeviceControl, ref lockTaken);

                StopStreaming();

                result = SetTimeInternal(time);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(SyncDeviceControl);
                }
            }

            return result;
        }

        #endregion

        #endregion

        #region Protected Methods

        /// <summary>
        /// Always reports CPU and process usage. Stream figures are added only while IsStreaming is
        /// true and the encoder exists. The unsigned board counters are cast to long.
        /// </summary>
        protected override void RetrieveStatistics()
        {
            var stats = new EncoderStatistics();
            stats.CpuUsage = GetCpuUsage();
            stats.ProcessUsage = GetCurrentProcessUsage();

            if (IsStreaming())
            {
                var currentStreamStatistics = default(EncodingStatistics);

                if (lowLevelEncoder != null)
                {
                    lowLevelEncoder.RetrieveStatistics(out currentStreamStatistics);

                    // Instance is this object, so these are the same SyncSettings and settings
                    // used elsewhere. The state is converted with the stored Recording.Enable
                    // flag, as in HandleDeviceStateChanged.
                    Instance.SyncSettings.EnterReadLock();

                    bool recordEnable;

                    try
                    {
                        recordEnable = (Instance.DeviceSettingsData.PublicSettings as EncoderSettingsData).Recording.Enable;
                    }
                    finally
                    {
                        Instance.SyncSettings.ExitReadLock();
                    }

                    var newStreamStatistics = new EncodingStreamStatistics();
                    newStreamStatistics.CurrentState = currentStreamStatistics.CurrentState.Convert(recordEnable);
                    newStreamStatistics.ElapsedTime = (long)currentStreamStatistics.ElapsedTimeUsec;
                    newStreamStatistics.BitCountInLastSecond = (long)currentStreamStatistics.BitCountInLastSecond;
                    newStreamStatistics.TotalBitCount = (long)currentStreamStatistics.TotalBitCount;
                    newStreamStatistics.FrameCountInLastSecond = (long)currentStreamStatistics.FrameCountInLastSecond;
                    newStreamStatistics.TotalFrameCount = (long)currentStreamStatistics.TotalFrameCount;

                    stats.StreamStatistics = newStreamStatistics;
                }
            }

            DispatchStatisticsCreated(stats);
        }

        /// <summary>
        /// Shutdown order: signal the loop, wait up to 120 seconds for it to finish its current
        /// pass, dispose the event, then stop and destroy the encoder. This keeps the loop from
        /// calling into an encoder that is gone, unless the wait times out. The stop passes 0 as
        /// the last-file minimum.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //Stop Auto-Start/stop
                if (stopAutoStartThread != null)
                {
                    stopAutoStartThread.Set();
                }

                if (autoStartStopLoopThread != null)
                {
                    autoStartStopLoopThread.Join(120 * 1000);
                    autoStartStopLoopThread = null;
                }

                if (stopAutoStartThread != null)
                {
                    stopAutoStartThread.Dispose();
                    stopAutoStartThread = null;
                }

                if (lowLevelEncoder != null)
                {
                    lowLevelEncoder.Stop(0);
                    lowLevelEncoder.Destroy();
                    lowLevelEncoder = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Refreshes the published RTSP URL after a DHCP update. Only the first interface decides
        /// whether DHCP is in use. Its IPv4 address is used, or the second interface's address when
        /// the first has none. The RTSP settings are cloned under the read lock, and the URL is
        /// built after that lock is released.
        /// </summary>
        protected override void DhcpSettingsUpdated()
        {
            var lockTaken = false;

            try
            {
                Monitor.Enter(SyncDeviceControl, ref lockTaken);

                bool useDhcp = false;
                RtspData rtsp = null;
                string address = string.Empty;

                SyncSettings.EnterReadLock();

                try
                {
                    // First() throws when there are no interfaces, so at least one network entry
                    // must exist.
                    var firstInterfaceData = DeviceSettingsData.PublicSettings.AllNetworkData.First();
                    var intefaceData = firstInterfaceData.Value;

                    if (intefaceData != null && intefaceData.UseDhcp == true)
                    {
                        var settings = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                        useDhcp = intefaceData.UseDhcp;

                        if (!string.IsNullOrWhiteSpace(intefaceData.Ipv4Address))
                        {
                            //Use the first IP address
                            address = intefaceData.Ipv4Address;
                        }
                        else if (DeviceSettingsData.PublicSettings.AllNetworkData.Count > 1)
                        {
                            //Otherwise use the second interface's IP
                            var secondInterfaceData = DeviceSettingsData.PublicSettings.AllNetworkData.ElementAtOrDefault(1);

                            if (secondInterfaceData.Value != null)
                            {
                                address = secondInterfaceData.Value.Ipv4Address;
                            }
                        }

                        rtsp = settings.RTSP.DeepClone() as RtspData;
                    }
                }
                finally
                {
                    SyncSettings.ExitReadLock();
                }

                // Nothing is published without DHCP, RTSP data and a non-blank address. The
                // autonomous settings notification below is still sent in every case.
                if (useDhcp && rtsp != null && !String.IsNullOrWhiteSpace(address))
                {
                    InitStreamAddress(address, rtsp);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(SyncDeviceControl);
                }
            }

            //Notify listener that an API change-deviceAutonomousSettingsChanged occurred.
            DispatchSettingsChangedAutonomously();
        }

        /// <summary>
        /// Turns one queued board state change into the reported info. State and Result are each
        /// written only when they differ, under a short write lock taken from the upgradeable read.
        /// All changes are announced by a single DispatchInfoChanged at the end, after every lock
        /// is released.
        /// </summary>
        protected override void HandleDeviceStateChanged(StateChangeEntry stateChangedArgs)
        {
            bool recordEnable = false;

            SyncSettings.EnterReadLock();

            try
            {
                recordEnable = (DeviceSettingsData.PublicSettings as EncoderSettingsData).Recording.Enable;
            }
            finally
            {
                SyncSettings.ExitReadLock();
            }

            // The same raw board state converts differently depending on whether recording is
            // enabled, so the flag is read from the stored settings first.
            EncoderState newState = stateChangedArgs.NewState.Convert(recordEnable);
            LowLevelResult result = new LowLevelResult(SerialNumber,
                                                       stateChangedArgs.ReturnCode.ToLowLevelResultErrorCode(), ResultSource.InternalState);

            SyncInfo.EnterUpgradeableReadLock();

            var dispatchInfoChanged = false;

            try
            {
                var encoderInfo = DeviceInfo as EncoderInfoData;

                if (encoderInfo.State != newState)
                {
                    SyncInfo.EnterWriteLock();

                    try
                    {
                        encoderInfo.State = newState;
                    }
                    finally
                    {
                        SyncInfo.ExitWriteLock();
                    }

                    dispatchInfoChanged = true;
                }

                if (encoderInfo.Result != result)
                {
                    SyncInfo.EnterWriteLock();

                    try
                    {
                        encoderInfo.Result = result;
                    }
                    finally
                    {
                        SyncInfo.ExitWriteLock();
                    }

                    dispatchInfoChanged = true;
                }
            }
            finally
            {
                SyncInfo.ExitUpgradeableReadLock();
            }

            // Some return codes carry a side effect. AudioInConfigChanged refreshes the capture
            // info, NetworkLinkDown refreshes the port status, and Failure stops the encoder
            // through InternalStop.
            switch (stateChangedArgs.ReturnCode)
            {
                case ReturnCode.AudioInConfigChanged:
                    {
                        //Update capture audio info
                        AudioCaptureParam captureAudioParam = new AudioCaptureParam();
                        UpdateCaptureInfo(ref captureAudioParam);
                        dispatchInfoChanged = true;
                    }
                    break;
                case ReturnCode.NetworkLinkDown:
                    {
                        InitNetworkPortInfo();
                        dispatchInfoChanged = true;
                    }
                    break;
                case ReturnCode.Failure: //Stop encoding because something failed
                    {
                        InternalStop();
                    }
                    break;
            }

            if (dispatchInfoChanged)
            {
                DispatchInfoChanged();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Collects every problem instead of stopping at the first. The exception is a null object,
        /// which returns a single result at once. Base checks come first, then each encoder block
        /// must be non-null, and AudioIn is checked only when CaptureData exists. An empty EDID
        /// array or an empty bitmap path passes; only null fails.
        /// </summary>
        private static ResultCollection Validate(EncoderSettingsData encoderSettings, ResultValue error, string details)
        {
            var results = new ResultCollection();

            if (encoderSettings == null)
            {
                results.Add(new DeviceResult(GarvevikParfile.SerialNumber,
                                             error,
                                             ResultSource.ApiParameterValidation,
                                             "EncoderSettingsData is null"));

                return results;
            }

            //Base class settings
            results = Device.DeviceBase.ValidateBase(encoderSettings, error, details);


            if (encoderSettings.CaptureData == null)
            {
                results.Add(new DeviceResult(GarvevikParfile.SerialNumber,
                                             error,
                                             ResultSource.Capture,
                                             "CaptureData " + details));
            }
            else if (encoderSettings.CaptureData.AudioIn == null)
            {
                results.Add(new DeviceResult(GarvevikParfile.SerialNumber,
                                             error,
                                             ResultSource.AudioCapture,
                                             "CaptureData.AudioIn " + details));
            }

            if (encoderSettings.HdmiInEdid == null)
            {
                results.Add(new DeviceResult(GarvevikParfile.SerialNumber,
                                            error,
                                            ResultSource.VideoCaptureEdid,
                                            "HdmiInEdid " + details));
            }

            if (encoderSettings.DefaultBitmapPath == null)
            {
                results.Add(new DeviceResult(GarvevikParfile.SerialNumber,
                                             error,
                                             ResultSource.DefaultBitmap,
                                             "DefaultBitmapPath " + details));
            }

            if (encoderSettings.EncoderVideoOut == null)
            {
                results.Add(new DeviceResult(GarvevikParfile.SerialNumber,
                                             error,
                                             ResultSource.EncoderVideoOut,
                                             "EncoderVideoOut " + details));
            }

            if (encoderSettings.Multicast == null)
            {
                results.Add(new DeviceResult(GarvevikParfile.SerialNumber,
                                             error,
                                             ResultSource.Multicast,
                                             "Multicast " + details));
            }

            if (encoderSettings.EncodingData == null)
            {
                results.Add(new DeviceResult(GarvevikParfile.SerialNumber,
                                             error,
                                             ResultSource.Encoding,
                                             "EncodingData " + details));
            }

            return results;
        }

        /// <summary>
        /// Builds settings from the legacy XML on top of a copy of the defaults. Every node that is
        /// missing or fails to parse keeps its default, and the gap is noted in the migration log.
        /// An IO or XML error while loading returns the defaults unchanged, with no log. Elements
        /// are matched by exact, case-sensitive name, and unknown elements are ignored.
        /// </summary>
        private static EncoderSettingsData ConvertEncoderLegacySettings(EncoderSettingsData defaultSettings)
        {
            EncoderSettingsData result = defaultSettings.DeepClone() as EncoderSettingsData;

            XmlDocument document = new XmlDocument();
            // With no resolver, the document cannot pull in external entities or DTDs while
            // loading.
            document.XmlResolver = null;
            try
            {
                document.Load(LegacySettingsFile);
            }
            catch (IOException)
            {
                return result;
            }
            catch (XmlException)
            {
                return result;
            }

            // The migration log is created or overwritten on each conversion.
            using (StreamWriter textWriter = new StreamWriter("/rw/config/Encoder.Settings.Migration.log"))
            {
                XmlNode deviceNode = document.SelectSingleNode("/StreamingControl");
                // Base-class fields are converted first from the same child nodes. The loop below
                // then handles the encoder-specific elements.
                Device.DeviceBase.ConvertBaseLegacySettings(deviceNode.ChildNodes, result, textWriter);

                foreach (XmlNode deviceParameters in deviceNode.ChildNodes)
                {
                    // Only entries whose Port reads exactly Vga change anything, and they only set
                    // EnableVgaOut.
                    if (deviceParameters.Name.Equals("VideoParametersEntries"))
                    {
                        foreach (XmlNode videoParametersEntry in deviceParameters.ChildNodes)
                        {
                            XmlNode xmlValue = videoParametersEntry.SelectSingleNode("Value");
                            if (xmlValue != null)
                            {
                                XmlNode xmlPort = xmlValue.SelectSingleNode("Port");
                                if (xmlPort != null)
                                {
                                    if (xmlPort.InnerText == "Vga")
                                    {
                                        XmlNode xmlEnable = xmlValue.SelectSingleNode("Enable");
                                        if (xmlEnable != null)
                                        {
                                            bool value = false;

                                            if (Device.DeviceBase.Parse(xmlEnable.InnerText, "VideoParametersEntries - Value - Port - Enable", textWriter, out value))
                                            {
                                                result.EncoderVideoOut.EnableVgaOut = value;
                                            }
                                        }
                                        else
                                        {
                                            Device.DeviceBase.WriteNullNode("VideoParametersEntries - Value - Port - Enable", textWriter);
                                        }
                                    }

                                    //Hdmi already set by default
                                }
                                else
                                {
                                    Device.DeviceBase.WriteNullNode("VideoParametersEntries - Value - Port", textWriter);
                                }
                            }
                            else
                            {
                                Device.DeviceBase.WriteNullNode("VideoParametersEntries - Value", textWriter);
                            }
                        }
                    }
                    else if (deviceParameters.Name.Equals("VideoCaptureParameters"))
                    {
                        XmlNode fpsDivisorNode = deviceParameters.SelectSingleNode("FpsDivisor");

                        if (fpsDivisorNode != null)
                        {
                            // Known divisor names map one to one. Any other text falls back to
                            // Div1 and is logged. The match is case-sensitive, so "div2" also
                            // falls back.
                            switch (fpsDivisorNode.InnerText)
                            {
                                case "Div1":
                                    result.CaptureData.HdmiVideoInFpsDivider = CaptureFpsDivider.Div1;
                                    break;
                                case "Div2":
                                    result.CaptureData.HdmiVideoInFpsDivider = CaptureFpsDivider.Div2;
                                    break;
                                case "Div3":
                                    result.CaptureData.HdmiVideoInFpsDivider = CaptureFpsDivider.Div3;
                                    break;
                                case "Div5":
                                    result.CaptureData.HdmiVideoInFpsDivider = CaptureFpsDivider.Div5;
                                    break;
                                case "Div6":
                                    result.CaptureData.HdmiVideoInFpsDivider = CaptureFpsDivider.Div6;
                                    break;
                                case "Div10":
                                    result.CaptureData.HdmiVideoInFpsDivider = CaptureFpsDivider.Div10;
                                    break;
                                case "Div15":
                                    result.CaptureData.HdmiVideoInFpsDivider = CaptureFpsDivider.Div15;
                                    break;
                                case "Div30":
                                    result.CaptureData.HdmiVideoInFpsDivider = CaptureFpsDivider.Div30;
                                    break;
                                default:
                                    //Default value
                                    result.CaptureData.HdmiVideoInFpsDivider = CaptureFpsDivider.Div1;

                                    textWriter?.WriteLine("Default value of FpsDivisor");
                                    break;
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("VideoCaptureParameters - FpsDivisor", textWriter);
                        }
                    }
                    else if (deviceParameters.Name.Equals("EncodingParameters"))
                    {
                        // All nodes are looked up first. Each one is then handled on its own, so a
                        // missing node never skips the others.
                        XmlNode xmlUseCaptureSize = deviceParameters.SelectSingleNode("UseCaptureSize");
                        XmlNode xmlFrameSize = deviceParameters.SelectSingleNode("FrameSize");
                        XmlNode xmlTargetBitrate = deviceParameters.SelectSingleNode("TargetBitrate");
                        XmlNode xmlEncodingPreset = deviceParameters.SelectSingleNode("EncodingPreset");
                        XmlNode xmlGop = deviceParameters.SelectSingleNode("Gop");
                        XmlNode xmlRateControl = deviceParameters.SelectSingleNode("RateControl");
                        XmlNode xmlMulticastTtl = deviceParameters.SelectSingleNode("MulticastTtl");
                        XmlNode xmlMulticastAddress = deviceParameters.SelectSingleNode("MulticastAddress");

                        if (xmlUseCaptureSize != null)
                        {
                            bool value = false;

                            if (Device.DeviceBase.Parse(xmlUseCaptureSize.InnerText, "EncodingParameters - UseCaptureSize", textWriter, out value))
                            {
                                // UseCaptureSize true maps to FrameSizeOrigin.Capture and false to
                                // UserDefined. A value that does not parse keeps the default
                                // origin.
                                result.EncodingData.FrameSizeOrigin = value ? FrameSizeOrigin.Capture : FrameSizeOrigin.UserDefined;
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("EncodingParameters - UseCaptureSize", textWriter);
                        }

                        // Width and Height are taken only when the origin, after UseCaptureSize
                        // above, is UserDefined. With Capture, the frame size stays at its default
                        // even if the XML has one.
                        if (xmlFrameSize != null)
                        {
                            if (result.EncodingData.FrameSizeOrigin == FrameSizeOrigin.UserDefined)
                            {
                                XmlNode xmlWidth = xmlFrameSize.SelectSingleNode("Width");
                                XmlNode xmlHeight = xmlFrameSize.SelectSingleNode("Height");

                                if (xmlWidth != null)
                                {
                                    int videoFrameWidth = 0;

                                    if (Device.DeviceBase.Parse(xmlWidth.InnerText, "EncodingParameters - FrameSize - Width", textWriter, out videoFrameWidth))
                                    {
                                        result.EncodingData.FrameSize.Width = videoFrameWidth;
                                    }
                                }
                                else
                                {
                                    Device.DeviceBase.WriteNullNode("EncodingParameters - FrameSize - Width", textWriter);
                                }

                                if (xmlHeight != null)
                                {
                                    int videoFrameHeight = 0;

                                    if (Device.DeviceBase.Parse(xmlHeight.InnerText, "EncodingParameters - FrameSize - Height", textWriter, out videoFrameHeight))
                                    {
                                        result.EncodingData.FrameSize.Height = videoFrameHeight;
                                    }
                                }
                                else
                                {
                                    Device.DeviceBase.WriteNullNode("EncodingParameters - FrameSize - Height", textWriter);
                                }
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("EncodingParameters - FrameSize", textWriter);
                        }

                        if (xmlTargetBitrate != null)
                        {
                            int bitrate = 0;

                            if (Device.DeviceBase.Parse(xmlTargetBitrate.InnerText, "EncodingParameters - TargetBitrate", textWriter, out bitrate))
                            {
                                result.EncodingData.TargetBitrate = bitrate;
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("EncodingParameters - TargetBitrate", textWriter);
                        }

                        // Only the exact text BetterQuality selects that preset. Any other text,
                        // including an empty element, selects LowLatency.
                        if (xmlEncodingPreset != null)
                        {
                            if (xmlEncodingPreset.InnerText.Equals("BetterQuality"))
                            {
                                result.EncodingData.Preset = Garvevik.Types.EncodingPreset.BetterQuality;
                            }
                            else
                            {
                                result.EncodingData.Preset = Garvevik.Types.EncodingPreset.LowLatency;
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("EncodingParameters - EncodingPreset", textWriter);
                        }

                        if (xmlGop != null)
                        {
                            XmlNode xmlIFrameInterval = xmlGop.SelectSingleNode("IFrameInterval");
                            XmlNode xmlPFrameInterval = xmlGop.SelectSingleNode("PFrameInterval");

                            if (xmlIFrameInterval != null)
                            {
                                int value = 0;

                                if (Device.DeviceBase.Parse(xmlIFrameInterval.InnerText, "EncodingParameters - Gop - IFrameInterval", textWriter, out value))
                                {
                                    result.EncodingData.Gop.IFrameInterval = value;
                                }
                            }
                            else
                            {
                                Device.DeviceBase.WriteNullNode("EncodingParameters - Gop - IFrameInterval", textWriter);
                            }


                            if (xmlPFrameInterval != null)
                            {
                                int value = 0;

                                if (Device.DeviceBase.Parse(xmlPFrameInterval.InnerText, "EncodingParameters - Gop - PFrameInterval", textWriter, out value))
                                {
                                    result.EncodingData.Gop.PFrameInterval = value;
                                }
                            }
                            else
                            {
                                Device.DeviceBase.WriteNullNode("EncodingParameters - Gop - PFrameInterval", textWriter);
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("EncodingParameters - Gop", textWriter);
                        }

                        // The QP bounds are read only when the Enable child parses as true, and in
                        // that case frame skipping is turned off. With Enable missing, false or
                        // not parsable, the rate-control defaults stay.
                        if (xmlRateControl != null)
                        {
                            XmlNode xmlEnable = xmlRateControl.SelectSingleNode("Enable");
                            bool rateControlIsEnable = false;

                            if (xmlEnable != null)
                            {
                                Device.DeviceBase.Parse(xmlEnable.InnerText, "EncodingParameters - RateControl - Enable", textWriter, out rateControlIsEnable);
                            }
                            else
                            {
                                Device.DeviceBase.WriteNullNode("EncodingParameters - RateControl", textWriter);
                            }

                            if (rateControlIsEnable) //Use QP
                            {
                                XmlNode xmlQpit = xmlRateControl.SelectSingleNode("QPMinI");
                                XmlNode xmlQpmi = xmlRateControl.SelectSingleNode("QPMaxI");
                                XmlNode xmlQpip = xmlRateControl.SelectSingleNode("QPMinP");
                                XmlNode xmlQpmp = xmlRateControl.SelectSingleNode("QPMaxP");
                                XmlNode xmlQpib = xmlRateControl.SelectSingleNode("QPMinB");
                                XmlNode xmlQpmb = xmlRateControl.SelectSingleNode("QPMaxB");

                                if (xmlQpit != null)
                                {
                                    int value = 0;

                                    if (Device.DeviceBase.Parse(xmlQpit.InnerText, "EncodingParameters - RateControl - QPMinI", textWriter, out value))
                                    {
                                        result.EncodingData.RateControl.QPMinI = value;
                                    }
                                }
                                else
                                {
                                    Device.DeviceBase.WriteNullNode("EncodingParameters - RateControl - QPMinI", textWriter);
                                }


                                if (xmlQpmi != null)
                                {
                                    int value = 0;

                                    if (Device.DeviceBase.Parse(xmlQpmi.InnerText, "EncodingParameters - RateControl - QPMaxI", textWriter, out value))
                                    {
                                        result.EncodingData.RateControl.QPMaxI = value;
                                    }
                                }
                                else
                                {
                                    Device.DeviceBase.WriteNullNode("EncodingParameters - RateControl - QPMaxI ", textWriter);
                                }

                                if (xmlQpip != null)
                                {
                                    int value = 0;

                                    if (Device.DeviceBase.Parse(xmlQpip.InnerText, "EncodingParameters - RateControl - QPMinP", textWriter, out value))
                                    {
                                        result.EncodingData.RateControl.QPMinP = value;
                                    }
                                }
                                else
                                {
                                    Device.DeviceBase.WriteNullNode("EncodingParameters - RateControl - QPMinP", textWriter);
                                }

                                if (xmlQpmp != null)
                                {
                                    int value = 0;

                                    if (Device.DeviceBase.Parse(xmlQpmp.InnerText, "EncodingParameters - RateControl - QPMaxP", textWriter, out value))
                                    {
                                        result.EncodingData.RateControl.QPMaxP = value;
                                    }
                                }
                                else
                                {
                                    Device.DeviceBase.WriteNullNode("EncodingParameters - RateControl - QPMaxP", textWriter);
                                }

                                if (xmlQpib != null)
                                {
                                    int value = 0;

                                    if (Device.DeviceBase.Parse(xmlQpib.InnerText, "EncodingParameters - RateControl - QPMinB", textWriter, out value))
                                    {
                                        result.EncodingData.RateControl.QPMinB = value;
                                    }
                                }
                                else
                                {
                                    Device.DeviceBase.WriteNullNode("EncodingParameters - RateControl - QPMinB", textWriter);
                                }

                                if (xmlQpmb != null)
                                {
                                    int value = 0;

                                    if (Device.DeviceBase.Parse(xmlQpmb.InnerText, "EncodingParameters - RateControl - QPMaxB", textWriter, out value))
                                    {
                                        result.EncodingData.RateControl.QPMaxB = value;
                                    }
                                }
                                else
                                {
                                    Device.DeviceBase.WriteNullNode("EncodingParameters - RateControl - QPMaxB", textWriter);
                                }

                                result.EncodingData.RateControl.AllowFrameSkipping = false;
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("EncodingParameters - RateControl", textWriter);
                        }

                        if (xmlMulticastTtl != null)
                        {
                            int ttl = 0;
                            if (Device.DeviceBase.Parse(xmlMulticastTtl.InnerText, "EncodingParameters - MulticastTtl", textWriter, out ttl))
                            {
                                result.Multicast.MulticastTimeToLive = ttl;
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("EncodingParameters - MulticastTtl", textWriter);
                        }

                        // The address is stored as a signed 32-bit number. Its bytes, in the
                        // machine's byte order from BitConverter.GetBytes, form the IPv4 address.
                        // On a little-endian machine, 16777343 (0x0100007F) gives the bytes 7F 00
                        // 00 01 and so 127.0.0.1.
                        if (xmlMulticastAddress != null)
                        {
                            int address = 0;
                            if (Device.DeviceBase.Parse(xmlMulticastAddress.InnerText, "EncodingParameters - MulticastAddress", textWriter, out address))
                            {
                                IPAddress ip = new IPAddress(BitConverter.GetBytes(address));
                                result.Multicast.MulticastIPAddress = ip.ToString();
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("EncodingParameters - MulticastAddress", textWriter);
                        }
                    }
                    else if (deviceParameters.Name.Equals("AudioCaptureParameters"))
                    {
                        XmlNode xmlPort = deviceParameters.SelectSingleNode("Port");
                        XmlNode xmlBitrate = deviceParameters.SelectSingleNode("Bitrate");
                        XmlNode xmlSamplingRate = deviceParameters.SelectSingleNode("SamplingRate");

                        // Only the exact text Hdmi selects the HDMI input. Any other text selects
                        // the analog input.
                        if (xmlPort != null)
                        {
                            if (xmlPort.InnerText.Equals("Hdmi"))
                            {
                                result.CaptureData.AudioIn.Port = Garvevik.Types.AudioInPort.Hdmi;
                            }
                            else
                            {
                                result.CaptureData.AudioIn.Port = Garvevik.Types.AudioInPort.Analog;
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("AudioCaptureParameters - Port", textWriter);
                        }

                        if (xmlBitrate != null)
                        {
                            // Unrecognized bitrate names fall back to 128K and the fallback is
                            // logged.
                            switch (xmlBitrate.InnerText)
                            {
                                case "Bitrate96K":
                                    result.CaptureData.AudioIn.Bitrate = Garvevik.Types.AudioBitrate.Bitrate96K;
                                    break;
                                case "Bitrate128K":
                                    result.CaptureData.AudioIn.Bitrate = Garvevik.Types.AudioBitrate.Bitrate128K;
                                    break;
                                case "Bitrate192K":
                                    result.CaptureData.AudioIn.Bitrate = Garvevik.Types.AudioBitrate.Bitrate192K;
                                    break;
                                case "Bitrate256K":
                                    result.CaptureData.AudioIn.Bitrate = Garvevik.Types.AudioBitrate.Bitrate256K;
                                    break;
                                default:
                                    result.CaptureData.AudioIn.Bitrate = Garvevik.Types.AudioBitrate.Bitrate128K;
                                    if (textWriter != null)
                                    {
                                        textWriter.WriteLine("AudioCaptureParameters - Bitrate default value");
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("AudioCaptureParameters - Bitrate", textWriter);
                        }

                        if (xmlSamplingRate != null)
                        {
                            // Names must use the uppercase HZ suffix. Anything else, such as
                            // "SamplingRate48000Hz", falls back to 48000 Hz and is logged.
                            switch (xmlSamplingRate.InnerText)
                            {
                                case "SamplingRate32000HZ":
                                    result.CaptureData.AudioIn.SamplingRate = Garvevik.Types.AudioSamplingRate.SamplingRate32000Hz;
                                    break;
                                case "SamplingRate44100HZ":
                                    result.CaptureData.AudioIn.SamplingRate = Garvevik.Types.AudioSamplingRate.SamplingRate44100Hz;
                                    break;
                                case "SamplingRate48000HZ":
                                    result.CaptureData.AudioIn.SamplingRate = Garvevik.Types.AudioSamplingRate.SamplingRate48000Hz;
                                    break;
                                default:
                                    result.CaptureData.AudioIn.SamplingRate = Garvevik.Types.AudioSamplingRate.SamplingRate48000Hz;
                                    if (textWriter != null)
                                    {
                                        textWriter.WriteLine("AudioCaptureParameters - SamplingRate default value");
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            Device.DeviceBase.WriteNullNode("AudioCaptureParameters - SamplingRate", textWriter);
                        }
                    }
                    else if (deviceParameters.Name.Equals("PassThroughModeEnabled"))
                    {
                        bool value = false;

                        // true gives PassThrough and false gives Encoding. An unparsable value
                        // keeps the default path.
                        if (Device.DeviceBase.Parse(deviceParameters.InnerText, "PassThroughModeEnabled", textWriter, out value))
                        {
                            result.EncoderVideoOut.HdmiSignalPath = value ? HdmiSignalPath.PassThrough : HdmiSignalPath.Encoding;
                        }
                    }
                    else if (deviceParameters.Name.Equals("UserAction"))
                    {
                        // Only the exact text Start stores Start. Anything else stores Stop.
                        if (deviceParameters.InnerText.Equals("Start"))
                        {
                            result.Action = StreamAction.Start;
                        }
                        else
                        {
                            result.Action = StreamAction.Stop;
                        }
                    }
                    else if (deviceParameters.Name.Equals("DefaultBitmapPath"))
                    {
                        // Taken verbatim. Whether the file exists is checked only when a stream
                        // starts.
                        result.DefaultBitmapPath = deviceParameters.InnerText;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns whether the new configuration reached its target: a running bridge when enabled,
        /// no bridge when disabled. When an enabled bridge is reconfigured, the old process is
        /// killed first. If the new one does not come up, the old settings are relaunched after 500
        /// ms and the result stays false. The caller then keeps its stored settings, which match
        /// the relaunched process.
        /// </summary>
        private static bool ApplyRS232Settings(RS232Data newSettings, RS232Data currentSettings)
        {
            var result = false;

            var serialWasEnabled = currentSettings.Enable;

            if (newSettings.Enable)
            {
                if (serialWasEnabled)
                {
                    DisableRS232Connection();
                }

                result = EnableRS232Connection(newSettings);

                //Backup settings if new setting fails and old setting was enable
                if (serialWasEnabled && result == false)
                {
                    Thread.Sleep(500);

                    EnableRS232Connection(currentSettings);
                }
            }
            else
            {
                result = DisableRS232Connection();
            }

            return result;
        }

        /// <summary>
        /// Launches the bridge and waits until a process with its name exists. Disabled settings
        /// return false without launching anything.
        /// </summary>
        private static bool EnableRS232Connection(RS232Data rs232Settings)
        {
            if (rs232Settings.Enable == false)
            {
                return false;
            }

            //Only plain address characters may reach the process arguments
            var targetDeviceAddress = System.Convert.ToString(rs232Settings.TargetDeviceAddress, CultureInfo.InvariantCulture) ?? String.Empty;

            if (targetDeviceAddress.Any(character => !Char.IsLetterOrDigit(character) && ".:-_[]".IndexOf(character) < 0))
            {
                return false;
            }

            // Parity becomes odd, even or none, and flow control becomes hw or none. Any other
            // enum value falls back to none.
            var parity = "none";
            if (rs232Settings.Parity == RS232ParityCheck.Odd)
            {
                parity = "odd";
            }
            else if (rs232Settings.Parity == RS232ParityCheck.Even)
            {
                parity = "even";
            }

            var flowControl = "none";
            if (rs232Settings.FlowControl == RS232FlowControl.Hardware)
            {
                flowControl = "hw";
            }

            // Arguments in order are address, baud rate, stop bits, parity, data bits and flow
            // control. Numeric enums are written as their integer values in invariant culture, so
            // the format never depends on the device locale.
            var args = new StringBuilder();
            args.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
                              rs232Settings.TargetDeviceAddress,
                              ((int)rs232Settings.BaudRate).ToString(CultureInfo.InvariantCulture),
                              ((int)rs232Settings.StopBits).ToString(CultureInfo.InvariantCulture),
                              parity,
                              ((int)rs232Settings.DataBits).ToString(CultureInfo.InvariantCulture),
                              flowControl);

            // Launched on a task so this thread can poll. Each check that finds no process is
            // followed by a 300 ms pause, so the wait lasts at most ten checks and about three
            // seconds.
            Task.Factory.StartNew(() =>
            {
                DeviceHelper.ExecuteProcess(RemoteSerialProcessFullPath, args.ToString(), ProcessStartType.Launch);
            });

            var running = false;

            // Any process with that name counts, including one that was already running before
            // this call.
            for (int iteration = 0; !running && iteration < 10; iteration++)
            {
                running = DeviceHelper.IsProcessRunning(RemoteSerialProcessName);
                if (!running)
                {
                    Thread.Sleep(300);
                }
            }

            return running;
        }

        /// <summary>
        /// Returns true when no bridge process remains. That is immediate if none was running;
        /// otherwise it follows a kill and up to ten checks 300 ms apart. The final check after the
        /// loop lets a process that exits late still count as stopped.
        /// </summary>
        private static bool DisableRS232Connection()
        {
            if (DeviceHelper.IsProcessRunning(RemoteSerialProcessName))
            {
                DeviceHelper.KillProcessByName(RemoteSerialProcessName);

                var exisit = true;

                for (int iteration = 0; exisit && iteration < 10; iteration++)
                {
                    exisit = DeviceHelper.IsProcessRunning(RemoteSerialProcessName);
                    if (exisit)
                    {
                        Thread.Sleep(300);
                    }
                }
            }

            return (DeviceHelper.IsProcessRunning(RemoteSerialProcessName) == false);
        }

        /// <summary>
        /// Starts the encoder, with the default bitmap when its file exists. The path is read and
        /// the bitmap loaded under the settings read lock. The encoder call runs after that lock is
        /// released but still under SyncDeviceControl. Returns Failure when there is no encoder.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        private ReturnCode InternalStart()
        {
            ReturnCode returnCode = ReturnCode.Failure;

            var lockTaken = false;

            try
            {
                Monitor.Enter(SyncDeviceControl, ref lockTaken);

                Bitmap bitmap = null;
                string bitmapPath = String.Empty;

                SyncSettings.EnterReadLock();

                try
                {
                    var encoderSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;

                    if (encoderSettings != null)
                    {
                        bitmapPath = encoderSettings.DefaultBitmapPath;
                    }

                    if (!String.IsNullOrWhiteSpace(bitmapPath) && File.Exists(bitmapPath))
                    {
                        bitmap = new Bitmap(bitmapPath);
                    }
                }
                finally
                {
                    SyncSettings.ExitReadLock();
                }

                // The pixels are locked read-only, and their address is given to the encoder as
                // the Pixmap buffer with Id 0 and the bitmap's own size. That address is valid
                // only until UnlockBits, which runs right after Start returns.
                if (bitmap != null)
                {
                    var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                    var data = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);

                    var encoderBitmap = new Pixmap();
                    encoderBitmap.Id = 0;
                    encoderBitmap.Size.Height = (uint)bitmap.Size.Height;
                    encoderBitmap.Size.Width = (uint)bitmap.Size.Width;
                    encoderBitmap.Buffer = data.Scan0;

                    if (lowLevelEncoder != null)
                    {
                        returnCode = lowLevelEncoder.Start(ref encoderBitmap, startShouldWaitCPUNotBusy);
                        // Cleared after the first attempt, whatever its result, so only the first
                        // start after Init can pass true.
                        startShouldWaitCPUNotBusy = false;
                    }

                    bitmap.UnlockBits(data);
                    bitmap.Dispose();
                }
                else if (lowLevelEncoder != null)
                {
                    returnCode = lowLevelEncoder.Start(startShouldWaitCPUNotBusy);
                    startShouldWaitCPUNotBusy = false;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(SyncDeviceControl);
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Takes the same control lock as InternalStart, so a start and a stop never overlap.
        /// Because the lock is reentrant, callers that already hold it, such as
        /// AutoStartStopInternal, can call straight in. recordingLastFileMinDuration is passed to
        /// the encoder's Stop unchanged.
        /// </summary>
        private ReturnCode InternalStop(int recordingLastFileMinDuration = 0)
        {
            var returnCode = ReturnCode.Failure;

            var lockTaken = false;

            try
            {
                Monitor.Enter(SyncDeviceControl, ref lockTaken);

                if (lowLevelEncoder != null)
                {
                    returnCode = lowLevelEncoder.Stop(recordingLastFileMinDuration);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(SyncDeviceControl);
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Queries the capture input and, on success, writes signal presence, video mode and audio
        /// presence into the info. Audio presence follows the port the board reports: HDMI sets
        /// HdmiInAudioPresent, analog sets AnalogInAudioPresent, and no detected audio clears both.
        /// audioCaptureParam receives the board's audio parameters for the caller. On failure, or
        /// with no encoder, the info is left unchanged.
        /// </summary>
        private LowLevelResult UpdateCaptureInfo(ref AudioCaptureParam audioCaptureParam)
        {
            ReturnCode returnCode = ReturnCode.Failure;

            var lockTaken = false;

            try
            {
                Monitor.Enter(SyncDeviceControl, ref lockTaken);

                var captureSignalPresent = false;
                var captureAudioDectected = false;
                var mode = default(Garvevik.LowLevel.GarvevikTypes.VideoMode);

                if (lowLevelEncoder != null)
                {
                    returnCode = lowLevelEncoder.GetCaptureSignalInfos(out captureSignalPresent,
                                                                              out mode,
                                                                              out captureAudioDectected,
                                                                              out audioCaptureParam);
                }

                if (returnCode == ReturnCode.Success)
                {
                    SyncInfo.EnterWriteLock();

                    try
                    {
                        var encoderInfo = DeviceInfo as EncoderInfoData;

                        encoderInfo.HdmiInVideoPresent = captureSignalPresent;
                        encoderInfo.HdmiInVideoMode = mode.Convert(true);

                        if (captureAudioDectected)
                        {
                            encoderInfo.HdmiInAudioPresent = audioCaptureParam.Port == Garvevik.LowLevel.GarvevikTypes.AudioInPort.Hdmi;
                            encoderInfo.AnalogInAudioPresent = audioCaptureParam.Port == Garvevik.LowLevel.GarvevikTypes.AudioInPort.Analog;
                        }
                        else
                        {
                            encoderInfo.HdmiInAudioPresent = false;
                            encoderInfo.AnalogInAudioPresent = false;
                        }
                    }
                    finally
                    {
                        SyncInfo.ExitWriteLock();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(SyncDeviceControl);
                }
            }

            return new LowLevelResult(SerialNumber, returnCode.ToLowLevelResultErrorCode(), ResultSource.Capture);
        }

        /// <summary>
        /// The detected audio input becomes the AudioIn setting only when the query succeeded and
        /// the reported port, read as an int, is not -1. Otherwise AudioIn keeps its earlier value.
        /// </summary>
        private LowLevelResult InitCaptureInfoAndDefaultAudioSettings()
        {
            AudioCaptureParam audioCaptureParams = new AudioCaptureParam();
            var result = UpdateCaptureInfo(ref audioCaptureParams);

            if (result.IsSuccess && !((int)audioCaptureParams.Port).Equals(-1))
            {
                SyncSettings.EnterWriteLock();

                try
                {
                    if (DeviceSettingsData.PublicSettings is EncoderSettingsData currentSettings)
                    {
                        currentSettings.CaptureData.AudioIn = audioCaptureParams.Convert();
                    }
                }
                finally
                {
                    SyncSettings.ExitWriteLock();
                }
            }

            return result;
        }

        private void InitStreamAddress(string address, RtspData rtsp)
        {
            var dispatch = false;

            SyncInfo.EnterUpgradeableReadLock();

            try
            {
                var path = string.Format(CultureInfo.InvariantCulture, "rtsp://{0}:{1}/{2}", address, rtsp.Port, rtsp.Path);
                EncoderInfoData deviceInfo = DeviceInfo as EncoderInfoData;

                //Update StreamAddress
                if (path != deviceInfo.StreamAddress)
                {
                    SyncInfo.EnterWriteLock();
                    try
                    {
                        deviceInfo.StreamAddress = path;
                        dispatch = true;
                    }
                    finally
                    {
                        SyncInfo.ExitWriteLock();
                    }
                }
            }
            finally
            {
                SyncInfo.ExitUpgradeableReadLock();
            }

            if (dispatch)
            {
                DispatchInfoChanged();
            }
        }

        /// <summary>
        /// Each pass runs the auto start/stop check, then the serial bridge watchdog, then waits
        /// two seconds on the stop event. The first pass runs at once, and a stop signaled mid-pass
        /// ends the loop once that pass is done. Passing true lets settings changed by the loop be
        /// saved and announced.
        /// </summary>
        private void AutoStartStopLoopWorker()
        {
            bool exit = false;

            do
            {
                AutoStartStopInternal(true);
                AutoStartRS232();
                exit = stopAutoStartThread.WaitOne(2000);
            }
            while (!exit);
        }

        /// <summary>
        /// Decides at most one start or stop from a snapshot of the settings and info. It starts
        /// when idle and Action is Start or a delayed recording's window is open. It stops at the
        /// end of a delayed recording, or stops a recording stream whose share is running out of
        /// space. Only one of these three branches runs per call.
        /// </summary>
        private ResultCollection AutoStartStopInternal(bool notifyIfSettingsChanged)
        {
            var lockTaken = false;
            var results = new ResultCollection();

            bool dispatchInfoChange = false;
            bool settingsChanged = false;

            try
            {
                Monitor.Enter(SyncDeviceControl, ref lockTaken);

                StreamAction action = StreamAction.Unknown;
                RecordingData recordingSettings = null;
                Credentials credentials = null;

                SyncSettings.EnterReadLock();

                try
                {
                    EncoderSettingsData encoderSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                    action = encoderSettings.Action;
                    // The recording settings are deep-cloned, so the checks below work on a stable
                    // copy after the read lock is released.
                    recordingSettings = encoderSettings.Recording.DeepClone() as RecordingData;

                    //Crendentials can be null, null if not connected
                    if ((DeviceSettingsData.ExtraData != null))
                    {
                        credentials = DeviceSettingsData.ExtraData.NetworkShareCredentials;
                    }
                }
                finally
                {
                    SyncSettings.ExitReadLock();
                }

                bool isHdmiInVideoPresent = false;

                SyncInfo.EnterReadLock();

                try
                {
                    EncoderInfoData infoData = DeviceInfo as EncoderInfoData;
                    isHdmiInVideoPresent = infoData.HdmiInVideoPresent;
                }
                finally
                {
                    SyncInfo.ExitReadLock();
                }

                bool applyUserPreference = false;

                bool streaming = IsStreaming();

                // Read once, so every window test in this pass compares against the same
                // local-time instant.
                var now = DateTime.Now;

                // The delayed window opens five seconds before DelayedStartTime and closes
                // DelayedDuration seconds after it. A start of 10:00:00 with a duration of 600
                // opens at 09:59:55 and closes at 10:10:00, and 10:10:00 itself is outside. This
                // is checked only while idle with a delayed recording enabled.
                if (!streaming && recordingSettings != null && recordingSettings.Enable && recordingSettings.IsDelayed && recordingSettings.DelayedStartTime != null)
                {
                    //User preference, we want to be able to start streaming 5 seconds before the delayed start.
                    if (now >= recordingSettings.DelayedStartTime.DateTime.Subtract(TimeSpan.FromSeconds(5)))
                    {
                        if (now < recordingSettings.DelayedStartTime.DateTime.AddSeconds(recordingSettings.DelayedDuration))
                        {
                            applyUserPreference = true;
                        }
                    }
                }

                //User preference, we want to stop streaming once the delayed ending is reached.
                bool issueUserPreference = (recordingSettings != null && recordingSettings.DelayedStartTime != null && now >= recordingSettings.DelayedStartTime.DateTime.AddSeconds(recordingSettings.DelayedDuration));
                // issueUserPreference is true from the window's end onward, whatever the recording
                // flags. issueUserPreference2 also requires an enabled delayed recording, and
                // issueUserPreference2b also requires a running stream. In the example window
                // above, 10:10:00 while streaming a delayed recording makes all three true.
                bool issueUserPreference2 = ((recordingSettings == null || !recordingSettings.Enable || !recordingSettings.IsDelayed) ? false : issueUserPreference);
                bool issueUserPreference2b = (!streaming ? false : issueUserPreference2);

                //Check if an auto start or auto stop needs to happen

                //-----------------------------------------------------------------
                if (!streaming && (action == StreamAction.Start || applyUserPreference))
                {
                    // Start branch. The live signal query below also refreshes the cached capture
                    // info when HDMI presence differs from the snapshot.
                    bool hasChanged = false;
                    bool hdmiSourcePresent = false;
                    bool captureAudioDectected = false;
                    bool captureSignalInfosRetrieved = false;
                    var videoMode = default(Garvevik.LowLevel.GarvevikTypes.VideoMode);
                    var audioCaptureParam = default(AudioCaptureParam);

                    if (lowLevelEncoder != null)
                    {
                        var returnCode = lowLevelEncoder.GetCaptureSignalInfos(out hdmiSourcePresent,
                                                                               out videoMode,
                                                                               out captureAudioDectected,
                                                                               out audioCaptureParam);

                        results.Add(new LowLevelResult(SerialNumber, returnCode.ToLowLevelResultErrorCode(),
                            ResultSource.VideoCapture).NestInLowLevelResult(ResultSource.StreamStart));

                        captureSignalInfosRetrieved = (returnCode == ReturnCode.Success);
                    }

                    if (isHdmiInVideoPresent != hdmiSourcePresent)
                    {
                        AudioCaptureParam captureAudioParams = new AudioCaptureParam();
                        UpdateCaptureInfo(ref captureAudioParams);
                        hasChanged = true;
                    }

                    //We want to start a recording... so we need a source first
                    if (captureSignalInfosRetrieved && hdmiSourcePresent)
                    {
                        // A stream starts only when the signal query succeeded and an HDMI source
                        // is present. With no source nothing is tried, and the loop tries again on
                        // the next pass.
                        bool mustStart = true;
                        //Record to network share
                        if (recordingSettings != null && recordingSettings.Enable)
                        {
                            DeviceResult mountResult = null;

                            // The share is mounted only if it is not mounted already. mountResult
                            // stays null in that case, and null counts as success.
                            if (!IsNetworkShareMounted("/media/net"))
                            {
                                mountResult = MountNetworkShare(recordingSettings.Path, credentials, "/media/net", EncoderMountOption);
                                results.Add(mountResult.NestInDeviceResult(ResultSource.StreamStart));
                            }

                            if (mountResult == null || mountResult.IsSuccess)
                            {
                                //Validate enough space remaining
                                DriveInfo info = GetDriveInfo("/media/net");

                                // Below 18750000 bytes of free space the start is refused, and
                                // RecordNotEnoughSpaceAvailable is stored as the device result.
                                // 18000000 free bytes refuses the start; 20000000 allows it.
                                if (info.AvailableFreeSpace < 18750000L)
                                {
                                    var result = new LowLevelResult(SerialNumber, LowLevelErrorCode.RecordNotEnoughSpaceAvailable, ResultSource.EncodingRecording);
                                    SyncInfo.EnterWriteLock();

                                    try
                                    {
                                        var encoderInfo = DeviceInfo as EncoderInfoData;
                                        encoderInfo.Result = result;
                                    }
                                    finally
                                    {
                                        SyncInfo.ExitWriteLock();
                                    }

                                    //Prevent stream to start
                                    mustStart = false;
                                    dispatchInfoChange = true;
                                    hasChanged = true;
                                }
                            }
                            else
                            {
                                // A failed mount is stored as the device result and the start is
                                // refused. The next pass tries to mount again.
                                SyncInfo.EnterWriteLock();

                                try
                                {
                                    var encoderInfo = DeviceInfo as EncoderInfoData;
                                    encoderInfo.Result = mountResult;
                                }
                                finally
                                {
                                    SyncInfo.ExitWriteLock();
                                }

                                mustStart = false;
                                dispatchInfoChange = true;
                                hasChanged = true;
                            }
                        }

                        if (mustStart)
                        {
                            //Now we now that the system has no problem, we can start the stream! Yay!
                            var startResult = InternalStart();

                            results.Add(new LowLevelResult(SerialNumber, startResult.ToLowLevelResultErrorCode(),
                                ResultSource.StreamStart).NestInLowLevelResult(ResultSource.StreamStart));

                            // For a recording, a successful start inside the delayed window writes
                            // Action Start into the settings so later passes keep the stream
                            // running, and marks DelayedRecordingInProgress. A failed start
                            // unmounts the share so it does not stay mounted while idle.
                            if (recordingSettings.Enable)
                            {
                                if (startResult == ReturnCode.Success)
                                {
                                    if (applyUserPreference)
                                    {
                                        SyncSettings.EnterWriteLock();

                                        try
                                        {
                                            EncoderSettingsData encoderSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                                            encoderSettings.Action = StreamAction.Start;
                                            settingsChanged = true;
                                        }
                                        finally
                                        {
                                            SyncSettings.ExitWriteLock();
                                        }

                                        SyncInfo.EnterWriteLock();

                                        try
                                        {
                                            EncoderInfoData encoderInfo = DeviceInfo as EncoderInfoData;
                                            encoderInfo.DelayedRecordingInProgress = true;
                                            dispatchInfoChange = true;
                                        }
                                        finally
                                        {
                                            SyncInfo.ExitWriteLock();
                                        }
                                    }
                                }
                                else
                                {
                                    //Avoid network share mounted
                                    if (IsNetworkShareMounted("/media/net"))
                                    {
                                        UnmountNetworkShare("/media/net");
                                    }
                                }
                            }
                        }
                    }

                    if (hasChanged)
                    {
                        dispatchInfoChange = true;
                    }
                }
                //-----------------------------------------------------------------
                else if (issueUserPreference2b)
                {
                    // Stops at the end of a delayed recording, passing 7 as
                    // recordingLastFileMinDuration. On success, Action becomes Stop, the
                    // in-progress flag is cleared and the share is unmounted. IsDelayed is cleared
                    // further down whether or not the stop succeeded, so the window will not open
                    // again.
                    ReturnCode retCode = InternalStop(7);

                    results.Add((new LowLevelResult(SerialNumber, retCode.ToLowLevelResultErrorCode(), ResultSource.StreamStop)).NestInLowLevelResult(ResultSource.StreamStop));

                    //Set StreamAction to Stop
                    if (retCode == ReturnCode.Success)
                    {
                        SyncSettings.EnterWriteLock();

                        try
                        {
                            EncoderSettingsData encoderSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                            encoderSettings.Action = StreamAction.Stop; //Stop after recording
                            settingsChanged = true;
                        }
                        finally
                        {
                            SyncSettings.ExitWriteLock();
                        }

                        SyncInfo.EnterWriteLock();

                        try
                        {
                            EncoderInfoData encoderInfo = DeviceInfo as EncoderInfoData;
                            encoderInfo.DelayedRecordingInProgress = false;
                            dispatchInfoChange = true;
                        }
                        finally
                        {
                            SyncInfo.ExitWriteLock();
                        }

                        if (IsNetworkShareMounted("/media/net"))
                        {
                            UnmountNetworkShare("/media/net");
                        }
                    }

                    if (issueUserPreference2)
                    {
                        SyncSettings.EnterWriteLock();

                        try
                        {
                            EncoderSettingsData encoderSettings = DeviceSettingsData.PublicSettings as EncoderSettingsData;
                            encoderSettings.Recording.IsDelayed = false;
                            settingsChanged = true;
                        }
                        finally
                        {
                            SyncSettings.ExitWriteLock();
                        }

                    }
                }
                //-----------------------------------------------------------------
                else if (streaming && recordingSettings != null && recordingSettings.Enable && lowLevelEncoder != null)
                {
                    // While a recording streams, free space must stay at or above 11250000 bytes
                    // plus 40 bytes per frame encoded so far. At 100000 frames that is 11250000 +
                    // 4000000 = 15250000. Falling below stops the encoder without changing Action,
                    // so while Action is Start the next pass tries to start again and meets the
                    // 18750000-byte check.
                    EncodingStatistics stats = new EncodingStatistics();
                    lowLevelEncoder.RetrieveStatistics(out stats);

                    DriveInfo info = GetDriveInfo("/media/net");

                    //Stop if we do not have enought space for worst case scenario
                    if (info.AvailableFreeSpace < (long)(11250000UL + (stats.TotalFrameCount * 40UL)))
                    {
                        InternalStop();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(SyncDeviceControl);
                }
            }

            //Notify listener that an API change-deviceAutonomousSettingsChanged occurred.
            if (settingsChanged)
            {
                // The save and the autonomous notification happen after the control lock is
                // released. With notifyIfSettingsChanged false, as when Apply calls this method,
                // neither happens here.
                if (notifyIfSettingsChanged)
                {
                    SaveInternalSettings();

                    DispatchSettingsChangedAutonomously();
                }
            }

            if (dispatchInfoChange)
            {
                DispatchInfoChanged();
            }

            // Callers always get at least one entry: a None result under InternalState when no
            // branch produced any.
            if (results.Count() == 0)
            {
                results.Add(new LowLevelResult(SerialNumber, LowLevelErrorCode.None, ResultSource.InternalState));
            }

            return results;
        }

        /// <summary>
        /// Watchdog for the serial bridge. On each loop pass it relaunches the bridge while RS232
        /// is enabled and no process of that name is running. A deep copy of the settings is taken
        /// under the read lock, so the launch happens without holding it.
        /// </summary>
        private void AutoStartRS232()
        {
            EncoderSettingsData currentSettings = null;

            SyncSettings.EnterReadLock();

            try
            {
                currentSettings = DeviceSettingsData.PublicSettings.DeepClone() as EncoderSettingsData;
            }
            finally
            {
                SyncSettings.ExitReadLock();
            }

            if (currentSettings.RS232.Enable)
            {
                if (!DeviceHelper.IsProcessRunning(RemoteSerialProcessName))
                {
                    EnableRS232Connection(currentSettings.RS232);
                }
            }
        }

        /// <summary>
        /// Rebuilds NetworkStatusByPort from the board. The map is cleared first; on success it
        /// holds a single Network1 entry taken from the one-element status array. On failure it
        /// stays empty and the board's code is returned. lowLevelEncoder is used without a null
        /// check, so the encoder must already exist.
        /// </summary>
        private Result InitNetworkPortInfo()
        {
            Result result = new DeviceResult(SerialNumber, ResultValue.Failure, ResultSource.NetworkPorts);
            Garvevik.LowLevel.GarvevikTypes.NetworkStatus[] networkInfoStructure = new Garvevik.LowLevel.GarvevikTypes.NetworkStatus[1];

            //Get current network information
            ReturnCode returnCode = lowLevelEncoder.GetNetworkStatus(ref networkInfoStructure);

            SyncInfo.EnterWriteLock();

            try
            {
                DeviceInfo.NetworkStatusByPort.Clear();

                if (returnCode == ReturnCode.Success)
                {
                    DeviceInfo.NetworkStatusByPort.Add(NetworkPort.Network1, networkInfoStructure[0].Convert());
                    result.Value = ResultValue.Success;
                }
                else
                {
                    result = new LowLevelResult(SerialNumber,
                                                returnCode.ToLowLevelResultErrorCode(), ResultSource.NetworkPorts);
                }
            }
            finally
            {
                SyncInfo.ExitWriteLock();
            }

            return result;
        }

        /// <summary>
        /// Stops only when IsStreaming is true; otherwise nothing is stopped and the ErrorBusy
        /// result created at the top is returned. A successful stop clears any stored error and the
        /// delayed-recording flag, and the change is announced after the lock is released. The
        /// recording share is unmounted in every case.
        /// </summary>
        private Result StopStreaming()
        {
            var result = new DeviceResult(SerialNumber, ResultValue.ErrorBusy, ResultSource.StreamStop);

            bool dispatchInfoChanged = false;

            if (IsStreaming())
            {
                ReturnCode returnCode = InternalStop(0);

                if (returnCode == ReturnCode.Success)
                {
                    SyncInfo.EnterUpgradeableReadLock();

                    try
                    {
                        var encoderInfo = DeviceInfo as EncoderInfoData;

                        //Reset error in memory, in case of power cycle, we want to be able to validate if the device crash in the middle od an event.
                        if (!encoderInfo.Result.IsSuccess ||
                            encoderInfo.DelayedRecordingInProgress)
                        {
                            SyncInfo.EnterWriteLock();

                            try
                            {
                                encoderInfo.Result = new Result(ResultValue.Success, ResultSource.InternalState);
                                encoderInfo.DelayedRecordingInProgress = false;
                                dispatchInfoChanged = true;
                            }
                            finally
                            {
                                SyncInfo.ExitWriteLock();
                            }
                        }
                    }
                    finally
                    {
                        SyncInfo.ExitUpgradeableReadLock();
                    }
                }

                result = new LowLevelResult(SerialNumber, returnCode.ToLowLevelResultErrorCode(), ResultSource.StreamStop);
            }

            if (dispatchInfoChanged)
            {
                DispatchInfoChanged();
            }

            if (IsNetworkShareMounted("/media/net"))
            {
                UnmountNetworkShare("/media/net");
            }

            return result;
        }

        #endregion

        #endregion
    }

    #endregion
}
