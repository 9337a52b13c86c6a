using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Xml;

using Garvevik.Common.LowLevel;
using Garvevik.Device.Types;
using Garvevik.LowLevel;
using Garvevik.Types;
using Mono.Unix;
using Mono.Unix.Native;
using Utilities.Device;

using LowLevelTypes = Garvevik.LowLevel.GarvevikTypes;

namespace Garvevik.Device
{
    /// <summary>
    /// Common part of the device processes (encoder, decoder, local player): the single device
    /// instance, its info and settings with their locks and events, the saved settings file, the
    /// queue of board state changes, statistics polling, and the system helpers that go through
    /// the device's own OS tools.
    /// </summary>
    public abstract class DeviceBase : IDisposable
    {
        #region Constants

        /// <summary>
        /// Device OS tools. Each one does the system change its name says on the device.
        /// </summary>
        private const string RebootToolPath = "/usr/local/bin/SolvitraReboot";
        private const string SetTimeToolPath = "/usr/local/bin/set_time.sh";
        private const string SetTimeZoneToolPath = "/usr/local/bin/set_timezone.sh";
        private const string SetNtpToolPath = "/usr/local/bin/set_ntp.sh";
        private const string MountShareToolPath = "/usr/local/bin/mount_share.sh";
        private const string UnmountShareToolPath = "/usr/local/bin/umount_share.sh";
        private const string BootPartitionToolPath = "/usr/local/bin/boot_partition.sh";
        private const string RemoteSerialToolPath = "/usr/local/bin/remote-serial";
        private const string RemoteSerialProcessName = "remote-serial";

        /// <summary>
        /// The file the web service hosts wait for before they connect, followed by the process id.
        /// </summary>
        private const string RemotingReadyFilePrefix = "/tmp/DeviceRemotingReady.";

        /// <summary>
        /// The stop request of the watchdog listener of a process, followed by the process name.
        /// </summary>
        private const string WatchdogStopProcessEventPrefix = "Solvitra.Watchdog.StopProcess.";

        private const string MountsFilePath = "/proc/mounts";
        private const string CpuStatisticsFilePath = "/proc/stat";
        private const int StatisticsPollingPeriod = 1000;

        #endregion

        #region Fields

        private static readonly object baseInstanceSyncLock = new object();
        private static DeviceBase baseInstance;

        private readonly string settingsFile;

        private Thread deviceStateProcessingThread;
        private Thread statisticsPollingThread;
        private EventWaitHandle stopStatisticsPolling = new EventWaitHandle(false, EventResetMode.ManualReset);

        private long lastCpuTotalTime;
        private long lastCpuIdleTime;
        private TimeSpan lastProcessTime;
        private DateTime lastProcessTimeStamp = DateTime.UtcNow;

        private bool disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// The settings start empty; the subclass sets its own kind of public settings and info.
        /// </summary>
        /// <param name="settingsFile">Where the settings of this device are saved.</param>
        protected DeviceBase(string settingsFile)
        {
            this.settingsFile = settingsFile;

            SyncSettings = new ReaderWriterLockSlim();
            SyncInfo = new ReaderWriterLockSlim();
            SyncDeviceControl = new object();
            SyncDeviceStateChangesCompleted = new object();

            DeviceSettingsData = new InternalDeviceSettingsData();
            DeviceSettingsData.PublicSettings = new DeviceSettingsData();
            DeviceInfo = new DeviceInfoData();
        }

        #endregion

        #region Events

        /// <summary>
        /// The device info or status changed.
        /// </summary>
        public event EventHandler<InfoChangedEventArgs> InfoChanged;

        /// <summary>
        /// New statistics were taken.
        /// </summary>
        public event EventHandler<StatisticsCreatedEventArgs> StatisticsCreated;

        /// <summary>
        /// The device changed its settings by itself (not through Apply).
        /// </summary>
        public event EventHandler<SettingsChangedEventArgs> SettingsChangedAutonomously;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the single device instance of this process.
        /// </summary>
        public static DeviceBase BaseInstance
        {
            get
            {
                lock (baseInstanceSyncLock)
                {
                    return baseInstance;
                }
            }

            protected set
            {
                lock (baseInstanceSyncLock)
                {
                    baseInstance = value;
                }
            }
        }

        /// <summary>
        /// Gets the settings the device had when it started, before the saved ones were applied.
        /// </summary>
        public DeviceSettingsData DefaultSettings { get; protected set; }

        /// <summary>
        /// Gets whether Init completed.
        /// </summary>
        public bool Initialized { get; protected set; }

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        protected static string SerialNumber
        {
            get { return GarvevikParfile.SerialNumber; }
        }

        /// <summary>
        /// Current settings, public part and extra data, as saved. Guarded by SyncSettings.
        /// </summary>
        protected InternalDeviceSettingsData DeviceSettingsData { get; set; }

        /// <summary>
        /// Current info and status. Guarded by SyncInfo.
        /// </summary>
        protected DeviceInfoData DeviceInfo { get; set; }

        protected ReaderWriterLockSlim SyncSettings { get; private set; }

        protected ReaderWriterLockSlim SyncInfo { get; private set; }

        /// <summary>
        /// Serializes the operations that drive the board.
        /// </summary>
        protected object SyncDeviceControl { get; private set; }

        /// <summary>
        /// Taken by whoever adds to DeviceStateChanges or completes it.
        /// </summary>
        protected object SyncDeviceStateChangesCompleted { get; private set; }

        /// <summary>
        /// State changes reported by the board, handled in order by HandleDeviceStateChanged.
        /// </summary>
        protected BlockingCollection<StateChangeEntry> DeviceStateChanges { get; private set; }

        #endregion

        #region Process

        /// <summary>
        /// SIGINT and SIGTERM end the process the way the watchdog stops it: the process's
        /// watchdog listener runs its cleanup and returns.
        /// </summary>
        public static void RegisterSignals()
        {
            UnixSignal[] signals = new UnixSignal[] {
                new UnixSignal(Signum.SIGINT),
                new UnixSignal(Signum.SIGTERM),
            };

            Thread signalThread = new Thread(() =>
            {
                bool exit = false;
                while (!exit)
                {
                    int id = UnixSignal.WaitAny(signals);
                    if (id >= 0 && id < signals.Length && signals[id].IsSet)
                    {
                        exit = true;
                    }
                }

                // The handle stays open so the request holds until the listener waits on it.
                string processName = Path.GetFileName(Assembly.GetEntryAssembly().Location);
                EventWaitHandle stopProcess = new EventWaitHandle(false, EventResetMode.ManualReset, WatchdogStopProcessEventPrefix + processName);
                stopProcess.Set();
            });
            signalThread.IsBackground = true;
            signalThread.Start();
        }

        /// <summary>
        /// Writes the process id, without a new line, to the file the web service hosts read.
        /// </summary>
        public static void CreatePidFile(string pidFile)
        {
            // The hosts read the file as soon as it exists: it appears whole, by a rename.
            string temporaryFile = pidFile + ".tmp";
            File.WriteAllText(temporaryFile, Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture));
            File.Delete(pidFile);
            File.Move(temporaryFile, pidFile);
        }

        /// <summary>
        /// Tells the web service hosts that the remoting objects of this process are registered.
        /// </summary>
        public static void CreateRemotingReadyFile()
        {
            File.WriteAllText(RemotingReadyFilePrefix + Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture), string.Empty);
        }

        /// <summary>
        /// Reboots the device, unless a firmware update is being written.
        /// </summary>
        public static DeviceResult RebootDevice()
        {
            if (FirmwareUpdateInfo.IsInProgress())
            {
                return new DeviceResult(SerialNumber, ResultValue.Busy, ResultSource.Device, "Firmware update in progress");
            }

            DeviceHelper.ExecuteProcess("sync", string.Empty, ProcessStartType.Wait);
            DeviceHelper.ExecuteProcess(RebootToolPath, string.Empty, ProcessStartType.Launch);

            return new DeviceResult(SerialNumber, ResultValue.Success, ResultSource.Device);
        }

        #endregion

        #region Abstract and virtual members

        public abstract void Init();

        public abstract ResultCollection Apply(DeviceSettingsData settingsData, DeviceSettingsExtraData extraData, bool suppressRestart);

        public abstract DeviceResult SetTime(SystemTime time);

        public abstract void StartDeviceThread();

        /// <summary>
        /// Takes the statistics of the device and dispatches them.
        /// </summary>
        protected abstract void RetrieveStatistics();

        /// <summary>
        /// Called when the network addresses changed while an adapter uses DHCP.
        /// </summary>
        protected abstract void DhcpSettingsUpdated();

        protected abstract void HandleDeviceStateChanged(StateChangeEntry stateChangedArgs);

        #endregion

        #region Info and settings

        /// <summary>
        /// Returns a copy of the device info.
        /// </summary>
        public DeviceInfoData GetInfoData()
        {
            SyncInfo.EnterReadLock();

            try
            {
                return DeviceInfo.DeepClone() as DeviceInfoData;
            }
            finally
            {
                SyncInfo.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns a copy of the public settings.
        /// </summary>
        public DeviceSettingsData GetSettingsData()
        {
            SyncSettings.EnterReadLock();

            try
            {
                return DeviceSettingsData.PublicSettings.DeepClone() as DeviceSettingsData;
            }
            finally
            {
                SyncSettings.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the partition the device boots from next, as the boot loader holds it.
        /// </summary>
        public PartitionSelect GetSelectedBootPartition()
        {
            string output, error;
            PartitionSelect partition = PartitionSelect.Normal;

            if (DeviceHelper.ExecuteProcess(BootPartitionToolPath, "get", ProcessStartType.Wait, out output, false, out error) == 0)
            {
                Enum.TryParse(output.Trim(), out partition);
            }

            return partition;
        }

        /// <summary>
        /// Selects the partition the device boots from next.
        /// </summary>
        public Result SetSelectedBootPartition(PartitionSelect partitionSelect)
        {
            int exitCode = DeviceHelper.ExecuteProcess(BootPartitionToolPath, "set " + partitionSelect, ProcessStartType.Wait);

            return new DeviceResult(SerialNumber, exitCode == 0 ? ResultValue.Success : ResultValue.Failure, ResultSource.Device);
        }

        /// <summary>
        /// Reads the saved settings. Throws when the file is missing or unreadable.
        /// </summary>
        protected static InternalDeviceSettingsData LoadSetting(string fileName)
        {
            using (FileStream file = File.OpenRead(fileName))
            {
                return (InternalDeviceSettingsData)new GarvevikDeviceTypesSerializer().Deserialize(file, null, typeof(InternalDeviceSettingsData));
            }
        }

        /// <summary>
        /// Saves the current settings. The network data is not saved: it always comes from the
        /// system.
        /// </summary>
        protected void SaveInternalSettings()
        {
            InternalDeviceSettingsData settings;

            SyncSettings.EnterReadLock();

            try
            {
                settings = DeviceSettingsData.DeepClone();
            }
            finally
            {
                SyncSettings.ExitReadLock();
            }

            settings.PublicSettings.AllNetworkData.Clear();

            // Written beside and then moved over, so a power loss never leaves a partial file.
            string temporaryFile = settingsFile + ".tmp";
            using (FileStream file = File.Create(temporaryFile))
            {
                new GarvevikDeviceTypesSerializer().Serialize(file, settings);
            }

            File.Copy(temporaryFile, settingsFile, true);
            File.Delete(temporaryFile);

            DeviceHelper.ExecuteProcess("sync", string.Empty, ProcessStartType.Wait);
        }

        /// <summary>
        /// Reads the board's audio and video outputs and the system's network into the base
        /// settings, and the serial number and monitor EDID into the info.
        /// </summary>
        protected void InitDeviceBase(LowLevelDevice device)
        {
            LowLevelTypes.AudioPlaybackParam[] audioPlaybackParams;
            LowLevelTypes.ReturnCode audioReturnCode = device.GetAudioOutParam(out audioPlaybackParams);

            LowLevelTypes.DisplayParam[] displayParams;
            LowLevelTypes.ReturnCode displayReturnCode = device.GetVideoOutParam(out displayParams);

            byte[] hdmiOutEdid;
            LowLevelTypes.ReturnCode edidReturnCode = device.GetEdid(out hdmiOutEdid);

            Dictionary<string, NetworkConfigData> allNetworkData = new NetworkInfo().GetNetworkInfo();

            SyncSettings.EnterWriteLock();

            try
            {
                DeviceSettingsData settings = DeviceSettingsData.PublicSettings;

                if (audioReturnCode == LowLevelTypes.ReturnCode.Success)
                {
                    foreach (LowLevelTypes.AudioPlaybackParam audioPlaybackParam in audioPlaybackParams)
                    {
                        if (audioPlaybackParam.Port == LowLevelTypes.AudioOutPort.Hdmi)
                        {
                            settings.HdmiAudioOut = audioPlaybackParam.Convert();
                        }
                        else if (audioPlaybackParam.Port == LowLevelTypes.AudioOutPort.Analog)
                        {
                            settings.AnalogAudioOut = audioPlaybackParam.Convert();
                        }
                    }
                }

                if (displayReturnCode == LowLevelTypes.ReturnCode.Success)
                {
                    foreach (LowLevelTypes.DisplayParam displayParam in displayParams)
                    {
                        if (displayParam.Port == LowLevelTypes.VideoOutPort.Hdmi)
                        {
                            settings.HdmiDisplay = displayParam.Convert();
                        }
                    }
                }

                settings.AllNetworkData.Clear();
                foreach (KeyValuePair<string, NetworkConfigData> entry in allNetworkData)
                {
                    settings.AllNetworkData.Add(entry.Key, entry.Value);
                }
            }
            finally
            {
                SyncSettings.ExitWriteLock();
            }

            SyncInfo.EnterWriteLock();

            try
            {
                DeviceInfo.SerialNumber = SerialNumber;

                if (edidReturnCode == LowLevelTypes.ReturnCode.Success)
                {
                    DeviceInfo.HdmiOutEdid = hdmiOutEdid;
                }
            }
            finally
            {
                SyncInfo.ExitWriteLock();
            }

            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
        }

        /// <summary>
        /// Board library debug output stays off.
        /// </summary>
        protected static void ConfigureLowLevelDebug()
        {
            LowLevelDevice.ConfigDebugOutput(0, false, 0, 0, 0);
        }

        #endregion

        #region Validation and legacy settings

        /// <summary>
        /// Every part of the base settings must be present; each missing one adds its own error.
        /// </summary>
        public static ResultCollection ValidateBase(DeviceSettingsData settings, ResultValue error, string details)
        {
            ResultCollection results = new ResultCollection();

            if (settings == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.ApiParameterValidation, "DeviceSettingsData is null"));
                return results;
            }

            if (settings.FriendlyName == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.Settings, "FriendlyName " + details));
            }

            if (settings.HdmiAudioOut == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.Settings, "HdmiAudioOut " + details));
            }

            if (settings.AnalogAudioOut == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.Settings, "AnalogAudioOut " + details));
            }

            if (settings.HdmiDisplay == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.VideoDisplay, "HdmiDisplay " + details));
            }
            else if (settings.HdmiDisplay.VideoParameters == null || settings.HdmiDisplay.Procamps == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.VideoDisplay, "HdmiDisplay.VideoParameters/Procamps " + details));
            }

            if (settings.AllNetworkData == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.NetworkPorts, "AllNetworkData " + details));
            }

            if (settings.NetworkTimeProtocolServer == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.Settings, "NetworkTimeProtocolServer " + details));
            }

            if (settings.RS232Settings == null)
            {
                results.Add(new DeviceResult(SerialNumber, error, ResultSource.SerialPort, "RS232Settings " + details));
            }

            return results;
        }

        /// <summary>
        /// Converts the nodes of the legacy XML settings that belong to the base settings; the
        /// other nodes are left to the caller.
        /// </summary>
        public static void ConvertBaseLegacySettings(XmlNodeList deviceNodes, DeviceSettingsData result, TextWriter textWriter)
        {
            foreach (XmlNode deviceParameters in deviceNodes)
            {
                if (deviceParameters.Name.Equals("FriendlyName"))
                {
                    result.FriendlyName = deviceParameters.InnerText;
                }
                else if (deviceParameters.Name.Equals("TimeZone"))
                {
                    DeviceTimeZone timeZone;
                    if (Enum.TryParse(deviceParameters.InnerText, out timeZone))
                    {
                        result.TimeZone = timeZone;
                    }
                    else
                    {
                        textWriter?.WriteLine("TimeZone default value");
                    }
                }
            }
        }

        /// <summary>
        /// Parses a legacy boolean; an invalid text is logged and returns false.
        /// </summary>
        public static bool Parse(string text, string nodeName, TextWriter textWriter, out bool value)
        {
            bool parsed = bool.TryParse(text, out value);
            if (!parsed)
            {
                textWriter?.WriteLine(nodeName + " invalid value: " + text);
            }

            return parsed;
        }

        /// <summary>
        /// Parses a legacy integer; an invalid text is logged and returns false.
        /// </summary>
        public static bool Parse(string text, string nodeName, TextWriter textWriter, out int value)
        {
            bool parsed = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            if (!parsed)
            {
                textWriter?.WriteLine(nodeName + " invalid value: " + text);
            }

            return parsed;
        }

        /// <summary>
        /// Logs a node missing from the legacy settings; its value keeps the default.
        /// </summary>
        public static void WriteNullNode(string nodeName, TextWriter textWriter)
        {
            textWriter?.WriteLine(nodeName + " is missing, default value kept");
        }

        #endregion

        #region Output comparisons

        /// <summary>
        /// A running output can only change its volume (mute is volume 0); enabling or disabling
        /// it needs a reprogram.
        /// </summary>
        protected static bool IsLiveUpdatePossible(AudioOutData newSettings, AudioOutData currentSettings)
        {
            return newSettings.Enable == currentSettings.Enable;
        }

        /// <summary>
        /// A running display can only change its procamps and its enable; mode and scaling need a
        /// reprogram.
        /// </summary>
        protected static bool IsLiveUpdatePossible(VideoOutData newSettings, VideoOutData currentSettings)
        {
            return newSettings.ModeOrigin == currentSettings.ModeOrigin &&
                   newSettings.VideoParameters == currentSettings.VideoParameters &&
                   newSettings.Scaling == currentSettings.Scaling;
        }

        /// <summary>
        /// Compares two display settings without their enable state.
        /// </summary>
        protected static bool EqualsNoState(VideoOutData first, VideoOutData second)
        {
            return first.ModeOrigin == second.ModeOrigin &&
                   first.VideoParameters == second.VideoParameters &&
                   first.Scaling == second.Scaling &&
                   first.Procamps == second.Procamps;
        }

        #endregion

        #region Setters of the base settings

        /// <summary>
        /// The friendly name is the device's own setting; no hardware is involved.
        /// </summary>
        protected DeviceResult SetFriendlyName(string friendlyName)
        {
            SyncSettings.EnterWriteLock();

            try
            {
                DeviceSettingsData.PublicSettings.FriendlyName = friendlyName;
            }
            finally
            {
                SyncSettings.ExitWriteLock();
            }

            return new DeviceResult(SerialNumber, ResultValue.Success, ResultSource.Settings);
        }

        /// <summary>
        /// Programs the audio outputs: a live update only sends the volume of the changed outputs,
        /// otherwise both outputs are programmed at once and share the result.
        /// </summary>
        protected static void SetAudioPlaybackParam(LowLevelDevice device, bool liveUpdate,
                                                    bool hdmiAudioChanged, ref LowLevelTypes.AudioPlaybackParam hdmiAudioParam,
                                                    bool analogAudioChanged, ref LowLevelTypes.AudioPlaybackParam analogAudioParam,
                                                    out DeviceResult hdmiAudioResult, out DeviceResult analogAudioResult)
        {
            LowLevelTypes.ReturnCode hdmiReturnCode = LowLevelTypes.ReturnCode.Success;
            LowLevelTypes.ReturnCode analogReturnCode = LowLevelTypes.ReturnCode.Success;

            if (liveUpdate)
            {
                if (hdmiAudioChanged)
                {
                    hdmiReturnCode = device.UpdateAudioOutParam(ref hdmiAudioParam);
                }

                if (analogAudioChanged)
                {
                    analogReturnCode = device.UpdateAudioOutParam(ref analogAudioParam);
                }
            }
            else
            {
                hdmiReturnCode = analogReturnCode = device.SetAudioOutParam(ref hdmiAudioParam, ref analogAudioParam);
            }

            hdmiAudioResult = new LowLevelResult(SerialNumber, hdmiReturnCode.ToLowLevelResultErrorCode(), ResultSource.Device);
            analogAudioResult = new LowLevelResult(SerialNumber, analogReturnCode.ToLowLevelResultErrorCode(), ResultSource.Device);
        }

        /// <summary>
        /// Sets the system clock of the device (and its real time clock).
        /// </summary>
        protected DeviceResult SetTimeInternal(SystemTime time)
        {
            if (time == null)
            {
                return new DeviceResult(SerialNumber, ResultValue.ErrorInvalidParamReceived, ResultSource.Device, "SystemTime is null");
            }

            string timeText = string.Format(CultureInfo.InvariantCulture, "{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}",
                                            time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);

            return RunTool(SetTimeToolPath, "\"" + timeText + "\"", ResultSource.Device);
        }

        protected DeviceResult SetTimeZone(DeviceTimeZone timeZone)
        {
            return RunTool(SetTimeZoneToolPath, timeZone.ToString(), ResultSource.Settings);
        }

        /// <summary>
        /// Turns time synchronization on with the given server, or off.
        /// </summary>
        protected DeviceResult SetNtpServer(NetworkTimeProtocolData ntpServer)
        {
            if (ntpServer == null || (ntpServer.Enable && string.IsNullOrWhiteSpace(ntpServer.ServerAddress)) || ContainsQuoteOrControl(ntpServer.ServerAddress))
            {
                return new DeviceResult(SerialNumber, ResultValue.ErrorInvalidParamReceived, ResultSource.Settings, "NetworkTimeProtocolServer");
            }

            return RunTool(SetNtpToolPath, ntpServer.Enable ? "on \"" + ntpServer.ServerAddress + "\"" : "off", ResultSource.Settings);
        }

        /// <summary>
        /// Restarts the remote-serial bridge with the new settings, or stops it.
        /// </summary>
        protected DeviceResult SetRS232Settings(RS232Data rs232Settings)
        {
            if (rs232Settings == null || ContainsQuoteOrControl(rs232Settings.TargetDeviceAddress))
            {
                return new DeviceResult(SerialNumber, ResultValue.ErrorInvalidParamReceived, ResultSource.SerialPort, "RS232Settings");
            }

            if (DeviceHelper.IsProcessRunning(RemoteSerialProcessName))
            {
                DeviceHelper.KillProcessByName(RemoteSerialProcessName);
            }

            // Enabled: the bridge must run again with the new settings; disabled: it must be stopped.
            bool applied = false;

            if (rs232Settings.Enable)
            {
                string arguments = string.Format(CultureInfo.InvariantCulture, "\"{0}\" {1} {2} {3} {4} {5} {6} {7}",
                                                 rs232Settings.TargetDeviceAddress ?? string.Empty,
                                                 (int)rs232Settings.BaudRate,
                                                 (int)rs232Settings.StopBits,
                                                 rs232Settings.Parity == RS232ParityCheck.Odd ? "odd" : (rs232Settings.Parity == RS232ParityCheck.Even ? "even" : "none"),
                                                 (int)rs232Settings.DataBits,
                                                 rs232Settings.FlowControl == RS232FlowControl.Hardware ? "hw" : "none",
                                                 rs232Settings.TcpMode == RS232TcpMode.ClientOnly ? "client" : "server",
                                                 rs232Settings.TcpPort);

                DeviceHelper.ExecuteProcess(RemoteSerialToolPath, arguments, ProcessStartType.Launch);

                for (int iteration = 0; !applied && iteration < 10; iteration++)
                {
                    applied = DeviceHelper.IsProcessRunning(RemoteSerialProcessName);
                    if (!applied)
                    {
                        Thread.Sleep(300);
                    }
                }
            }
            else
            {
                applied = !DeviceHelper.IsProcessRunning(RemoteSerialProcessName);
            }

            return new DeviceResult(SerialNumber, applied ? ResultValue.Success : ResultValue.Failure, ResultSource.SerialPort);
        }

        /// <summary>
        /// Writes the network configuration of the device; it takes effect at the next boot.
        /// </summary>
        protected DeviceResult SetNetworkInfoData(Dictionary<string, NetworkConfigData> allNetworkData)
        {
            try
            {
                bool applied = new NetworkInfo().ApplyChanges(allNetworkData);

                return new DeviceResult(SerialNumber, applied ? ResultValue.Success : ResultValue.Failure, ResultSource.NetworkPorts);
            }
            catch (ArgumentException exception)
            {
                return new DeviceResult(SerialNumber, ResultValue.ErrorInvalidParamReceived, ResultSource.NetworkPorts, exception.Message);
            }
        }

        /// <summary>
        /// Applies the base settings that changed, in this order: time zone, remote-serial, NTP
        /// server, network. Each one the device accepts is copied into the public settings, and
        /// each result is added to the results. Returns true when the network settings were
        /// applied: they take effect only after a reboot.
        /// </summary>
        protected bool ApplyBaseSettings(DeviceSettingsData settings, bool timezoneHasChanged, bool rs232HaveChanged, bool ntpServerHasChanged, bool ipChanged, ResultCollection results)
        {
            #region Timezone

            if (timezoneHasChanged)
            {
                var setTimezoneResults = SetTimeZone(settings.TimeZone);

                if (setTimezoneResults.IsSuccess)
                {
                    SyncSettings.EnterWriteLock();

                    try
                    {
                        DeviceSettingsData.PublicSettings.TimeZone = settings.TimeZone;
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }
                }

                results.Add(setTimezoneResults.NestInDeviceResult(ResultSource.AmxDuetApiHandling));
            }

            #endregion

            #region Remote-Serial
            if (rs232HaveChanged)
            {
                var setRS232Results = SetRS232Settings(settings.RS232Settings);

                if (setRS232Results.IsSuccess)
                {
                    SyncSettings.EnterWriteLock();

                    try
                    {
                        DeviceSettingsData.PublicSettings.RS232Settings = settings.RS232Settings;
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }
                }

                results.Add(setRS232Results.NestInDeviceResult(ResultSource.AmxDuetApiHandling));
            }
            #endregion

            #region Apply NTP

            if (ntpServerHasChanged)
            {
                var setNtpServerResults = SetNtpServer(settings.NetworkTimeProtocolServer);

                if (setNtpServerResults.IsSuccess)
                {
                    SyncSettings.EnterWriteLock();

                    try
                    {
                        DeviceSettingsData.PublicSettings.NetworkTimeProtocolServer = settings.NetworkTimeProtocolServer;
                    }
                    finally
                    {
                        SyncSettings.ExitWriteLock();
                    }
                }

                results.Add(setNtpServerResults.NestInDeviceResult(ResultSource.AmxDuetApiHandling));
            }

            #endregion

            #region Network reset

            if (ipChanged)
            {
                var applyNetworkResult = SetNetworkInfoData(settings.AllNetworkData);

                results.Add(applyNetworkResult.NestInDeviceResult(ResultSource.AmxDuetApiHandling));

                return applyNetworkResult.IsSuccess;
            }

            #endregion

            return false;
        }

        #endregion

        #region Network share

        /// <summary>
        /// Mounts a network share (//server/share) on the mount point; the credentials go to the
        /// tool on its standard input.
        /// </summary>
        protected DeviceResult MountNetworkShare(string sharePath, Credentials credentials, string mountPoint, string options)
        {
            if (string.IsNullOrWhiteSpace(sharePath) || ContainsQuoteOrControl(sharePath))
            {
                return new DeviceResult(SerialNumber, ResultValue.ErrorInvalidParamReceived, ResultSource.EncodingRecording, "Recording path");
            }

            string input = string.Empty;
            if (credentials != null && !string.IsNullOrEmpty(credentials.UserName))
            {
                input = credentials.UserName + "\n" + (credentials.Password ?? string.Empty);
            }

            string output, error;
            int exitCode = DeviceHelper.ExecuteProcess(MountShareToolPath, "\"" + sharePath + "\" \"" + mountPoint + "\" \"" + options + "\"",
                                                       ProcessStartType.Wait, out output, true, out error, input);

            return new DeviceResult(SerialNumber, exitCode == 0 ? ResultValue.Success : ResultValue.Failure, ResultSource.EncodingRecording, error);
        }

        protected DeviceResult UnmountNetworkShare(string mountPoint)
        {
            return RunTool(UnmountShareToolPath, "\"" + mountPoint + "\"", ResultSource.EncodingRecording);
        }

        protected static bool IsNetworkShareMounted(string mountPoint)
        {
            return File.ReadAllLines(MountsFilePath)
                       .Select(line => line.Split(' '))
                       .Any(fields => fields.Length > 1 && fields[1] == mountPoint);
        }

        protected static DriveInfo GetDriveInfo(string path)
        {
            return new DriveInfo(path);
        }

        #endregion

        #region Device state changes

        /// <summary>
        /// Starts the thread that hands the queued board state changes to HandleDeviceStateChanged.
        /// </summary>
        protected void StartDeviceStateProcessingThread()
        {
            DeviceStateChanges = new BlockingCollection<StateChangeEntry>();

            deviceStateProcessingThread = new Thread(() =>
            {
                foreach (StateChangeEntry entry in DeviceStateChanges.GetConsumingEnumerable())
                {
                    HandleDeviceStateChanged(entry);
                }
            });
            deviceStateProcessingThread.IsBackground = true;
            deviceStateProcessingThread.Start();
        }

        #endregion

        #region Statistics

        /// <summary>
        /// Takes statistics every second until the device is disposed.
        /// </summary>
        protected void StartStatisticsPolling()
        {
            statisticsPollingThread = new Thread(() =>
            {
                do
                {
                    RetrieveStatistics();
                }
                while (!stopStatisticsPolling.WaitOne(StatisticsPollingPeriod));
            });
            statisticsPollingThread.IsBackground = true;
            statisticsPollingThread.Start();
        }

        /// <summary>
        /// Percentage of the CPU time spent busy since the previous call (since boot the first
        /// time).
        /// </summary>
        protected float GetCpuUsage()
        {
            // First line: cpu user nice system idle iowait irq softirq steal (then guest times,
            // already counted in user and nice).
            string[] fields = File.ReadLines(CpuStatisticsFilePath).First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            long[] times = fields.Skip(1).Take(8).Select(field => long.Parse(field, CultureInfo.InvariantCulture)).ToArray();

            long total = times.Sum();
            long idle = times[3] + times[4];

            long totalDelta = total - lastCpuTotalTime;
            long idleDelta = idle - lastCpuIdleTime;
            lastCpuTotalTime = total;
            lastCpuIdleTime = idle;

            return totalDelta > 0 ? (float)(100.0 * (totalDelta - idleDelta) / totalDelta) : 0f;
        }

        /// <summary>
        /// Percentage of the whole CPU used by this process since the previous call.
        /// </summary>
        protected float GetCurrentProcessUsage()
        {
            TimeSpan processTime;
            using (Process process = Process.GetCurrentProcess())
            {
                processTime = process.TotalProcessorTime;
            }

            DateTime now = DateTime.UtcNow;
            double elapsed = (now - lastProcessTimeStamp).TotalMilliseconds * Environment.ProcessorCount;
            double used = (processTime - lastProcessTime).TotalMilliseconds;
            lastProcessTime = processTime;
            lastProcessTimeStamp = now;

            return elapsed > 0 ? (float)(100.0 * used / elapsed) : 0f;
        }

        #endregion

        #region Dispatch

        protected void DispatchInfoChanged()
        {
            EventHandler<InfoChangedEventArgs> handler = InfoChanged;
            if (handler != null)
            {
                handler(this, new InfoChangedEventArgs(GetInfoData()));
            }
        }

        protected void DispatchStatisticsCreated(DeviceStatistics statistics)
        {
            EventHandler<StatisticsCreatedEventArgs> handler = StatisticsCreated;
            if (handler != null)
            {
                handler(this, new StatisticsCreatedEventArgs(statistics));
            }
        }

        protected void DispatchSettingsChangedAutonomously()
        {
            EventHandler<SettingsChangedEventArgs> handler = SettingsChangedAutonomously;
            if (handler != null)
            {
                handler(this, new SettingsChangedEventArgs(GetSettingsData()));
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops statistics polling and the state change thread, after the last queued change.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;

                stopStatisticsPolling.Set();
                if (statisticsPollingThread != null)
                {
                    statisticsPollingThread.Join();
                    statisticsPollingThread = null;
                }

                if (DeviceStateChanges != null)
                {
                    lock (SyncDeviceStateChangesCompleted)
                    {
                        DeviceStateChanges.CompleteAdding();
                    }

                    deviceStateProcessingThread.Join();
                }
            }

            disposed = true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs a device OS tool and waits for it; exit code 0 is a success.
        /// </summary>
        private static DeviceResult RunTool(string toolPath, string arguments, ResultSource source)
        {
            int exitCode = DeviceHelper.ExecuteProcess(toolPath, arguments, ProcessStartType.Wait);

            return new DeviceResult(SerialNumber, exitCode == 0 ? ResultValue.Success : ResultValue.Failure, source);
        }

        /// <summary>
        /// Values are passed to the tools inside quotes: a quote or a control character would
        /// break the argument.
        /// </summary>
        private static bool ContainsQuoteOrControl(string value)
        {
            return value != null && value.Any(character => character == '"' || char.IsControl(character));
        }

        /// <summary>
        /// Refreshes the network data from the system; a DHCP adapter may have a new lease.
        /// </summary>
        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            Dictionary<string, NetworkConfigData> allNetworkData = new NetworkInfo().GetNetworkInfo();
            bool useDhcp;

            SyncSettings.EnterWriteLock();

            try
            {
                DeviceSettingsData.PublicSettings.AllNetworkData.Clear();
                foreach (KeyValuePair<string, NetworkConfigData> entry in allNetworkData)
                {
                    DeviceSettingsData.PublicSettings.AllNetworkData.Add(entry.Key, entry.Value);
                }

                useDhcp = allNetworkData.Values.Any(networkData => networkData != null && networkData.UseDhcp);
            }
            finally
            {
                SyncSettings.ExitWriteLock();
            }

            if (useDhcp)
            {
                DhcpSettingsUpdated();
            }
        }

        #endregion
    }
}
