/*
 * Exposes a decoder device to the rest of the program. It wires up hardware services, reports a
 * snapshot of device state, and applies settings changes. The constructor checks for the native
 * library. When it loads, it opens a low-level session and registers the device services in the
 * Funq container. Initialize must then be called as a second phase: it starts the health watchdog
 * thread, resolves services such as ISettingsContext, and builds the fixed StaticInformation.
 * After that, the Settings property and the Context snapshot are built on demand, and both are
 * serialized by one lock object.
 */
using Device.QUALETRO;
using Funq;
using log4net;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Utils;
using ValvoRo.JalriTia;
using RenvoNix.Device.OSD;
using RenvoNix.Device.QUALETRO.Monitoring;
using RenvoNix.Device.QUALETRO.Pipeline;
using RenvoNix.Device.QUALETRO.Utils;
using RenvoNix.FileSystem.MediaFinder;
using RenvoNix.FileSystem.Settings;
using RenvoNix.Network;
using RenvoNix.Network.DateTimeContext;
using RenvoNix.Network.PowerStreamWebAPI;
using RenvoNix.Utils;
using ServiceStack;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.ContextDetails;
using QUALETRO.Types.Decoder.Extensions;
using QUALETRO.Types.Extensions;
using QUALETRO.WebServiceModel.Decoder;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Utilities.Device;
using Context = QUALETRO.Types.Decoder.Context;
using LowLevelReturnCode = ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode;
using ActiveStreamInformation = QUALETRO.Types.Decoder.ContextDetails.ActiveStreamInformation;
using PixelFormat = QUALETRO.Types.Decoder.PixelFormat;
using StreamInformation = QUALETRO.Types.Decoder.ContextDetails.StreamInformation;
using OutputInformation = QUALETRO.Types.Decoder.ContextDetails.OutputInformation;

namespace RenvoNix.Device.QUALETRO
{
    /// <summary>
    /// Implements IDeviceContext on top of the native front end. When the native library is absent
    /// on Windows, every hardware-backed field stays null, and the members below fall back to
    /// defaults through null checks.
    /// </summary>
    public class SV2DeviceContext : IDeviceContext, IInitializableService, IDisposable
    {
        /// <summary>
        /// Registrations here are factory lambdas, so most services are only created when first
        /// resolved. ReusedWithin(ReuseScope.Container) makes each of them a single shared instance
        /// within this container.
        /// </summary>
        public SV2DeviceContext(Container container)
        {
            this.AddLog("SV2DeviceContext: Initialization begins");
            // Without the native library, construction carries on only on Windows. There it leaves
            // lowLevelFrontEnd and sv2DeviceHDCP null. On any other OS it throws.
            if (!SV2DeviceContext.IsNativeAvaillable())
            {
                if (!System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    throw new Exception("Critical: Cannot use NativeMethods.");
            }
            else
            {
                NativeMethods.Xmsl_Version version = NativeMethods.Xmsl_GetVersion();
                // Any native version other than major 1, minor 101 is only logged as an error.
                // Construction still continues with that library.
                if (version.m_uiMajor != 1 || version.m_uiMinor != 101)
                    SV2DeviceContext.Log.Error("Error: Unsupported XMSL version.");
                // The front end is created and its session started here. This happens before
                // anything below reads its DeviceHandle or SessionHandle.
                this.lowLevelFrontEnd = new LowLevelFrontEnd(0, 2U);
                this.lowLevelFrontEnd.StartSession();
                // Registers the already-built instance, so every resolve of LowLevelFrontEnd
                // returns this same object.
                container.Register<LowLevelFrontEnd>(c => this.lowLevelFrontEnd).ReusedWithin(ReuseScope.Container);
                // Dispose(bool) undoes this registration by calling RemovePreDisposeItem,
                // including on the finalizer path.
                this.lowLevelFrontEnd.AddPreDisposeItem(this);
                container.Register<IButtonProvider>(c => new SV2DeviceOSDButtonProxy(c)).ReusedWithin(ReuseScope.Container);
                this.sv2DeviceHDCP = new SV2DeviceHDCPHelper(this.lowLevelFrontEnd.DeviceHandle);
                NativeMethods.Xmsl_SetMsgLogOptions(2U, true);
                container.Register<XSession<ISV2Architecture>>(c => new XSession<ISV2Architecture>(this.lowLevelFrontEnd.SessionHandle, false)).ReusedWithin(ReuseScope.Container);
                // AsyncStreamMgr and several later registrations capture the outer container
                // rather than the lambda argument c.
                container.Register<IStreamExec>(c => new AsyncStreamMgr(container)).ReusedWithin(ReuseScope.Container);
                container.Register<OSDBorder>(c => new OSDBorder(c)).ReusedWithin(ReuseScope.Container);
                // IOSDView and IOSDBorder are registered only when nothing registered them
                // earlier, so an earlier registration wins. The concrete OSDBorder registration
                // above is unconditional.
                if (!container.Exists<IOSDView>())
                    container.Register<IOSDView>(c => new OSDView(c)).ReusedWithin(ReuseScope.Container);
                if (!container.Exists<IOSDBorder>())
                    container.Register<IOSDBorder>(c => new OSDBorder(c)).ReusedWithin(ReuseScope.Container);
                // InitializedBy makes Funq call Initialize on the pipeline controller right after
                // it is constructed on first resolve.
                container.Register<IPipelineController>(c => new PipelineController(container, true)).InitializedBy((c, i) => i.Initialize(c)).ReusedWithin(ReuseScope.Container);
                container.Register<ITemperatureService>(c => new TemperatureService(c)).ReusedWithin(ReuseScope.Container);
                container.Register<DeviceTemperature>(c => new DeviceTemperature(container, 1.0)).ReusedWithin(ReuseScope.Container);
                container.Register<IPerformanceService>(c => new PerformanceService(container)).ReusedWithin(ReuseScope.Container);
                container.Register<DevicePerformance>(c => new DevicePerformance(container));
            }
            // AddLog writes into logsContext, which GetContext later merges into every snapshot.
            // This message therefore shows up in reported contexts.
            this.AddLog("SV2DeviceContext: Initialization completed");
        }

        /// <summary>
        /// The finalizer path skips the managed cleanup. It only marks the object disposed and
        /// unregisters it from the front end.
        /// </summary>
        ~SV2DeviceContext() => this.Dispose(false);

        /// <summary>
        /// Reads go through GetSettings, which lazily builds and refreshes a cached object. Writes
        /// go through SetSettings, which pushes each changed field to the device and audits it.
        /// </summary>
        public global::QUALETRO.Types.Decoder.ContextDetails.Settings Settings
        {
            get => this.GetSettings();
            set => this.SetSettings(value);
        }

        /// <summary>
        /// Every read builds a fresh snapshot under syncObject, so repeated reads re-query the
        /// network interfaces, streams, performance and temperatures.
        /// </summary>
        public Context Context => this.GetContext();

        public Container Container { get; internal set; }

        public RenvoNix.Network.ISystemdContext SystemdContext { get; internal set; }

        public IDateTimeContext DateTimeContext { get; internal set; }

        public IDateTimeService DateTimeService { get; internal set; }

        /// <summary>
        /// Assigned in Initialize. SetSettings and GetSettings depend on it, so Initialize must run
        /// before Settings is used.
        /// </summary>
        public ISettingsContext SettingsContext { get; private set; }

        public IMediaFinderContext MediaFinderContext { get; private set; }

        public StaticInformation StaticInformation { get; private set; }

        /// <summary>
        /// Read live from the HDCP helper rather than from the cached settings.
        /// </summary>
        public bool IsHDCPEnabled => this.sv2DeviceHDCP.IsHDCPEnabled;

        /// <summary>
        /// Reports false when no DateTimeService has been assigned.
        /// </summary>
        public bool IsNTPSynchronized => this.DateTimeService?.IsNTPSynchronized ?? false;

        /// <summary>
        /// Lists the DllImport libraries of NativeMethods that do not resolve locally. On systems
        /// with /usr/lib, it drops each one found there as "&lt;name&gt;.so". It returns true only
        /// when none remain. For example, one unresolved library that exists under /usr/lib leaves
        /// an empty set, which gives true.
        /// </summary>
        public static bool IsNativeAvaillable()
        {
            IEnumerable<string> source = typeof(NativeMethods).DLLImportUnresolvedLocally();
            if (Directory.Exists("/usr/lib/"))
                source = source.Where(p => !System.IO.File.Exists("/usr/lib//" + p + ".so"));
            return !source.Any();
        }

        /// <summary>
        /// This is the second construction phase. The watchdog thread starts first, but it sleeps
        /// one second before touching the container, and meanwhile the services below are resolved.
        /// </summary>
        public void Initialize(Container container)
        {
            this.AddLog("SV2DeviceContext: Initialization finalization begins");
            this.healthMonitoringThread = new Thread(new ParameterizedThreadStart(this.HealthMonitoringThreadProc))
            {
                Name = "HealthMonitoringThread",
                IsBackground = true
            };
            this.healthMonitoringThread.Start();
            // Resolve throws when ISettingsContext is not registered. The TryResolve calls that
            // follow yield null instead.
            this.SettingsContext = container.Resolve<ISettingsContext>();
            this.pipelineController = container.TryResolve<IPipelineController>();
            this.deviceTemperature = container.TryResolve<DeviceTemperature>();
            PerformanceService performanceService = container.TryResolve<PerformanceService>();
            this.devicePerformance = container.TryResolve<DevicePerformance>();
            if (this.lowLevelFrontEnd != null)
            {
                // The PCB revision packs the major number in bits 8–15 and the minor in bits 0–7.
                // For example, 0x0203 gives major 2 and minor 3, reported below as "2.3".
                int pcbRevisionMajor = (int)(this.lowLevelFrontEnd.DeviceInformation.m_uiPcbRev >> 8) & (int)byte.MaxValue;
                int pcbRevisionMinor = (int)this.lowLevelFrontEnd.DeviceInformation.m_uiPcbRev & (int)byte.MaxValue;
                PerformanceStatistics performanceStatistics = this.devicePerformance?.PerformanceStatistics;
                // Only Id, Name and Type are copied. GetContext later uses these Ids as the keys
                // of its temperature readings.
                global::QUALETRO.Types.Decoder.ContextDetails.Thermometer[] thermometers = this.deviceTemperature.Thermometers.Select(p => new global::QUALETRO.Types.Decoder.ContextDetails.Thermometer()
                {
                    Id = p.Id,
                    Name = p.Name,
                    Type = p.Type
                }).ToArray();
                // Built once here and reused unchanged by every GetContext call.
                StaticInformation staticInformation = new StaticInformation()
                {
                    SerialNumber = this.persistentInfo.SerialNumber,
                    ProductName = this.persistentInfo.ProductName,
                    DeviceType = DeviceType.Decoder,
                    VendorID = this.lowLevelFrontEnd?.DeviceInformation.m_uiVendorId ?? 0,
                    DeviceID = this.lowLevelFrontEnd?.DeviceInformation.m_uiDeviceId ?? 0,
                    SubsystemID = (int)(this.lowLevelFrontEnd?.DeviceInformation.m_uiSubSystemId ?? 0U),
                    PCBNumber = this.lowLevelFrontEnd?.DeviceInformation.m_szPcbNumber ?? string.Empty,
                    PCBRevision = string.Format("{0}.{1}", pcbRevisionMajor, pcbRevisionMinor),
                    LocalMemorySize = (int)(this.lowLevelFrontEnd?.DeviceInformation.m_uiLocalMemorySize ?? 0U),
                    SystemMemorySize = (int)(this.lowLevelFrontEnd?.DeviceInformation.m_uiSystemMemorySize ?? 0U),
                    AVProcCount = (int)(this.lowLevelFrontEnd?.DeviceInformation.m_uiChipCount ?? 0U),
                    Components = UnitComponents.Ethernet | UnitComponents.Osd | (this.sv2DeviceHDCP.IsHDCPCapable ? UnitComponents.SupportHDCP : UnitComponents.None),
                    TotalBytesForCPU = performanceStatistics.TotalBytesForCPU,
                    TotalBytesInLocalPhysicalLow = performanceStatistics.TotalBytesInLocalPhysicalLow,
                    TotalBytesInLocalPhysicalHigh = performanceStatistics.TotalBytesInLocalPhysicalHigh,
                    TotalBytesOnDisk = performanceStatistics.TotalBytesOnDisk,
                    Thermometers = thermometers
                };
                this.StaticInformation = staticInformation;
                // Event monitoring starts last, after StaticInformation is in place.
                this.lowLevelFrontEnd.StartEventsMonitoring();
            }
            this.AddLog("SV2DeviceContext: Initialization finalization ends");
        }

        /// <summary>
        /// Serializes writers to the shared log context, because messages can arrive from several
        /// threads.
        /// </summary>
        public void AddLog(params string[] messages)
        {
            lock (this.logsContext)
                this.logsContext.Log(messages);
        }

        public void Dispose() => this.Dispose(true);

        /// <summary>
        /// Applies one setting and records the outcome. When the current value is non-null and
        /// equal to the new one, nothing happens. Otherwise applySetting runs. On true, settingSet
        /// stores the value, and the callers' settingSet lambdas write the success audit line. On
        /// false or an exception, a failure audit line is written and a LowLevelException is
        /// queued. A null current value always triggers an attempt.
        /// </summary>
        private static void TryApplySetting<T>(T settingValue, Action<T> settingSet, T newValue, string description, Func<T, bool> applySetting, List<Exception> exceptions, StringBuilder auditText)
        {
            // Equality uses the type's own Equals. For a reference type without an override, that
            // means identity, so a distinct but equal object is still applied.
            if ((object)settingValue != null && settingValue.Equals((object)newValue))
                return;
            SV2DeviceContext.Log.Debug(string.Format("Changing {0}: {1}", description, newValue));
            bool applied = false;
            try
            {
                applied = applySetting(newValue);
            }
            catch (Exception ex)
            {
                // An exception from the device call is kept and also counted as a failure. The
                // caller therefore gets both the original exception and the LowLevelException
                // below.
                applied = false;
                exceptions.Add(ex);
            }
            if (applied)
                settingSet(newValue);
            else
            {
                // For example, changing FriendlyName from "A" to "  " fails its whitespace check.
                // The result is the line "[Audit] FriendlyName : From "A" to "  " [Failure]", and
                // the name stays "A".
                auditText.AppendLine(string.Format("[Audit] {0} : From \"{1}\" to \"{2}\" [Failure]", description, settingValue, newValue));
                exceptions.Add(new LowLevelException(string.Format("Failed to set new {0} to {1}", description, newValue), LowLevelReturnCode.Fail));
            }
        }

        /// <summary>
        /// Applies every field of the incoming settings under syncObject. A failure in one field
        /// does not stop the later ones. Failures are gathered and thrown together at the end,
        /// after any reboot has been scheduled.
        /// </summary>
        private void SetSettings(global::QUALETRO.Types.Decoder.ContextDetails.Settings value)
        {
            lock (this.syncObject)
            {
                List<Exception> exceptions = new List<Exception>();
                StringBuilder auditText = new StringBuilder();
                bool rebootNeeded = false;
                if (value != null)
                {
                    // The friendly name is only checked to be non-whitespace. On success it is
                    // stored in SettingsContext, not in the cached settings object.
                    SV2DeviceContext.TryApplySetting<string>(this.SettingsContext.FriendlyName, (Action<string>)(p =>
                    {
                        auditText.AppendLine("[Audit] FriendlyName : From \"" + this.SettingsContext.FriendlyName + "\" to \"" + p + "\" [Success]");
                        this.SettingsContext.FriendlyName = p;
                    }), value.FriendlyName, "FriendlyName", (Func<string, bool>)(p => !string.IsNullOrWhiteSpace(p)), exceptions, auditText);
                    // Power, wake-on-LAN, forced-reboot and HDCP settings are attempted only when
                    // the native front end exists. Otherwise they are skipped without error.
                    if (this.lowLevelFrontEnd != null)
                    {
                        // Reading this.Settings here re-enters GetSettings. Monitor locks are
                        // reentrant, so the nested lock on syncObject from the same thread does
                        // not block.
                        SV2DeviceContext.TryApplySetting<PowerRecoveryPolicy>(this.Settings.PowerRecoveryPolicy, (Action<PowerRecoveryPolicy>)(p =>
                        {
                            auditText.AppendLine(string.Format("[Audit] PowerRecoveryPolicy : From \"{0}\" to \"{1}\" [Success]", this.Settings.PowerRecoveryPolicy, p));
                            this.Settings.PowerRecoveryPolicy = p;
                        }), value.PowerRecoveryPolicy, "PowerRecoveryPolicy", (Func<PowerRecoveryPolicy, bool>)(p => this.lowLevelFrontEnd.SetPowerRecoveryPolicy(p)), exceptions, auditText);
                        // The flag is inverted for the device: DisablePowerButton true calls
                        // SetPowerButtonState(false).
                        SV2DeviceContext.TryApplySetting<bool>(this.Settings.DisablePowerButton, (Action<bool>)(p =>
                        {
                            auditText.AppendLine(string.Format("[Audit] DisablePowerButton : From \"{0}\" to \"{1}\" [Success]", this.Settings.DisablePowerButton, p));
                            this.Settings.DisablePowerButton = p;
                        }), value.DisablePowerButton, "DisablePowerButton", (Func<bool, bool>)(p => this.lowLevelFrontEnd.SetPowerButtonState(!p)), exceptions, auditText);
                        SV2DeviceContext.TryApplySetting<bool>(this.Settings.EnableWakeOnLan, (Action<bool>)(p =>
                        {
                            auditText.AppendLine(string.Format("[Audit] EnableWakeOnLan : From \"{0}\" to \"{1}\" [Success]", this.Settings.EnableWakeOnLan, p));
                            this.Settings.EnableWakeOnLan = p;
                        }), value.EnableWakeOnLan, "EnableWakeOnLan", (Func<bool, bool>)(p => this.lowLevelFrontEnd.SetWakeOnLanState(p)), exceptions, auditText);
                        // The systemd call is awaited synchronously with .Result while syncObject
                        // is held.
                        SV2DeviceContext.TryApplySetting<bool>(this.Settings.AllowForceReboot, (Action<bool>)(p =>
                        {
                            auditText.AppendLine(string.Format("[Audit] AllowForceReboot : From \"{0}\" to \"{1}\" [Success]", this.Settings.AllowForceReboot, p));
                            this.Settings.AllowForceReboot = p;
                        }), value.AllowForceReboot, "AllowForceReboot", (Func<bool, bool>)(p => this.SetAllowForceRebootAsync(p).Result), exceptions, auditText);
                        // The HDCP change is always reported as successful. It also sets
                        // rebootNeeded, because the new state is applied by the reboot scheduled
                        // below.
                        SV2DeviceContext.TryApplySetting<bool>(this.Settings.EnableHDCP, (Action<bool>)(p =>
                        {
                            auditText.AppendLine(string.Format("[Audit] EnableHDCP : From \"{0}\" to \"{1}\" [Success]", this.Settings.EnableHDCP, p));
                            this.Settings.EnableHDCP = p;
                        }), value.EnableHDCP, "EnableHDCP", (Func<bool, bool>)(p =>
                        {
                            this.sv2DeviceHDCP.IsHDCPEnabled = p;
                            rebootNeeded = true;
                            return true;
                        }), exceptions, auditText);
                    }
                    // Time settings are considered only when supplied. SetDeviceTimeSettings
                    // returns nothing, so failures reach the audit only as exceptions caught by
                    // TryApplySetting.
                    if (value.TimeSettings != null)
                        SV2DeviceContext.TryApplySetting<global::QUALETRO.Types.Decoder.ContextDetails.TimeSettings>(this.settings.TimeSettings, (Action<global::QUALETRO.Types.Decoder.ContextDetails.TimeSettings>)(p =>
                        {
                            auditText.AppendLine(string.Format("[Audit] TimeSettings : From \"{0}\" to \"{1}\" [Success]", this.settings.TimeSettings, p));
                            this.settings.TimeSettings = p;
                        }), value.TimeSettings, "TimeSettings", (Func<global::QUALETRO.Types.Decoder.ContextDetails.TimeSettings, bool>)(p =>
                        {
                            this.SetDeviceTimeSettings(p);
                            return true;
                        }), exceptions, auditText);
                    // Casting both sides to PipelineBase selects that type's != operator. Only a
                    // pipeline that differs by that test reaches TryApplySetting.
                    if ((PipelineBase)value.Pipeline != (PipelineBase)this.settings.Pipeline)
                        SV2DeviceContext.TryApplySetting<global::QUALETRO.Types.Decoder.Pipeline>(this.settings.Pipeline, (Action<global::QUALETRO.Types.Decoder.Pipeline>)(p =>
                        {
                            auditText.AppendLine(string.Format("[Audit] Pipeline : From \"{0}\" to \"{1}\" [Success]", this.settings.Pipeline, p));
                            // The cached settings keep a deep clone, so later changes to the
                            // caller's pipeline object do not alter the stored one.
                            // SettingsContext receives the object as given.
                            this.settings.Pipeline = p?.DeepCloneInferred<global::QUALETRO.Types.Decoder.Pipeline>();
                            this.SettingsContext.Pipeline = p;
                        }), value.Pipeline, "Pipeline", (Func<global::QUALETRO.Types.Decoder.Pipeline, bool>)(p =>
                        {
                            this.pipelineController?.SetNewPipeline(value);
                            return true;
                        }), exceptions, auditText);
                }
                // The reboot runs on a fire-and-forget task. It waits one second, runs sync, then
                // launches the reboot program, so this method returns or throws first.
                if (rebootNeeded)
                {
                    Task.Run((Func<Task>)(async () =>
                    {
                        SV2DeviceContext.Log.Debug("Needs a reboot to apply new settings... rebooting!");
                        await Task.Delay(1000).ConfigureAwait(false);
                        DeviceHelper.ExecuteProcess("/bin/sync", string.Empty, ProcessStartType.Launch);
                        DeviceHelper.ExecuteProcess("/usr/local/bin/SolvitraReboot", string.Empty, ProcessStartType.Launch);
                    }));
                }
                // Throwing here comes before the audit log. When any field failed, the collected
                // audit lines, including the success lines, are not written to the audit logger.
                if (exceptions.Count > 0)
                    throw new AggregateException((IEnumerable<Exception>)exceptions);
                if (!auditText.ToString().IsNullOrEmpty())
                    SV2DeviceContext.LogAudit.Info((object)auditText.ToString());
            }
        }

        /// <summary>
        /// The settings object is built once from the device and the settings context, then reused.
        /// Every call still refreshes FriendlyName, makes sure the pipeline has a PipelineSettings
        /// module, and refreshes the time fields at most every three seconds. Callers receive the
        /// shared cached instance itself.
        /// </summary>
        private global::QUALETRO.Types.Decoder.ContextDetails.Settings GetSettings()
        {
            lock (this.syncObject)
            {
                if (this.settings == null)
                    this.settings = new global::QUALETRO.Types.Decoder.ContextDetails.Settings()
                    {
                        TimeSettings = new global::QUALETRO.Types.Decoder.ContextDetails.TimeSettings(),
                        Pipeline = this.SettingsContext?.Pipeline ?? new global::QUALETRO.Types.Decoder.Pipeline(),
                        PowerRecoveryPolicy = this.lowLevelFrontEnd?.GetPowerRecoveryPolicy() ?? PowerRecoveryPolicy.Unknown,
                        DisablePowerButton = this.lowLevelFrontEnd?.IsPowerButtonEnabled() == false,
                        EnableWakeOnLan = this.lowLevelFrontEnd?.IsWakeOnLanEnabled() ?? false,
                        AllowForceReboot = this.GetAllowForceRebootAsync().Result,
                        EnableHDCP = this.sv2DeviceHDCP?.IsHDCPEnabled ?? false
                    };
                // When no friendly name is set, the serial number is reported in its place.
                this.settings.FriendlyName = this.SettingsContext.FriendlyName ?? this.persistentInfo.SerialNumber;
                if (this.settings.Pipeline.Settings() == null)
                    this.settings.Pipeline.Modules.Add((IModule)new global::QUALETRO.Types.Decoder.PipelineSettings());
                this.RefreshDeviceTimeSettings();
                return this.settings;
            }
        }

        /// <summary>
        /// Builds a full snapshot of device information and statistics under syncObject. It also
        /// embeds the current Settings, which re-enters the same lock.
        /// </summary>
        private Context GetContext()
        {
            lock (this.syncObject)
            {
                // Loopback and unknown interfaces are excluded and the rest are sorted by MAC
                // address. This keeps the interface at index 0 stable between calls, and only that
                // first one is reported.
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces().Where(p => p.NetworkInterfaceType != NetworkInterfaceType.Loopback && p.NetworkInterfaceType != NetworkInterfaceType.Unknown).OrderBy(p => p.GetPhysicalAddress().ToString()).ToArray();
                // The list is null when there is no pipeline controller. Streams without
                // statistics report pixel format -1, state Ready, NetChannelEnabled false, and
                // null measurements.
                ActiveStreamInformation[] activeStreams = this.pipelineController?.ActiveStreams?.Select(p =>
                {
                    IActiveStreamStatistics statistics = p.Statistics;
                    return new ActiveStreamInformation()
                    {
                        StreamId = p.StreamId,
                        DiscoveredInformation = new DiscoveredStreamInformation()
                        {
                            FriendlyName = p.FriendlyName,
                            Uri = p.Uri
                        },
                        FrameSize = statistics?.FrameSize,
                        FrameRate = statistics?.FrameRate,
                        PixelFormat = statistics != null ? statistics.PixelFormat : (PixelFormat)(-1),
                        AverageBitRate = statistics != null ? new double?(statistics.AverageBitRate) : new double?(),
                        AACProfile = statistics?.AACProfile,
                        AudioSamplingRate = statistics?.AudioSamplingRate,
                        NumberOfAudioChannels = statistics?.NumberOfAudioChannels,
                        StreamState = new StreamState?(statistics != null ? statistics.StreamState : StreamState.Ready),
                        NetChannelEnabled = statistics != null && statistics.NetChannelEnabled,
                        OutputPortsUsed = p.OutputUsed.Data
                    };
                })?.ToArray();
                // USB media come first and internal memory media after them, all in one flat
                // array. Each path becomes a file URI on host localhost.
                DiscoveredStreamInformation[] discoveredStreams = new List<IEnumerable<DiscoveredStreamInformation>>()
                {
                    this.MediaFinderContext.USBMedias.Select(p => new DiscoveredStreamInformation()
                    {
                        FriendlyName = p.FriendlyName,
                        Uri = new UriBuilder()
                        {
                            Scheme = "file",
                            Host = "localhost",
                            Path = p.Path
                        }.Uri,
                        FileSize = new long?(p.FileSize)
                    }),
                    this.MediaFinderContext.InternalMemoryMedias.Select(p => new DiscoveredStreamInformation()
                    {
                        FriendlyName = p.FriendlyName,
                        Uri = new UriBuilder()
                        {
                            Scheme = "file",
                            Host = "localhost",
                            Path = p.Path
                        }.Uri,
                        FileSize = new long?(p.FileSize)
                    })
                }.SelectMany(p => p).ToArray();
                StreamInformation entity = new StreamInformation()
                {
                    ActiveStreamInformationList = activeStreams,
                    DiscoveredStreamInformationList = discoveredStreams
                };
                IEnumerable<OutputInformation> outputsInformation = this.pipelineController?.OutputsInformation;
                Context context = new Context()
                {
                    Info = new global::QUALETRO.Types.Decoder.ContextDetails.Information()
                    {
                        StaticInformation = this.StaticInformation,
                        VersionsInformation = new InformationVersions()
                        {
                            AVProcRevision = (int)(this.lowLevelFrontEnd?.DeviceInformation.m_uiAsicRev ?? 0U),
                            FirmwareRevision = this.lowLevelFrontEnd?.DeviceInformation.m_szFirmwareVersion ?? string.Empty,
                            ImageVersion = this.persistentInfo.GetValueFromCombinedPersistentInfo("GARVEVIK2DECPACK", "?"),
                            PINSReleaseDate = this.lowLevelFrontEnd?.DeviceInformation.m_szPinsReleaseDate ?? string.Empty
                        },
                        GenericInformation = new GenericInformation()
                        {
                            CPUConfiguration = this.lowLevelFrontEnd?.CPUConfiguration ?? CPUConfiguration.LocalCPUOnly,
                            MaximumApertureSize = (int)(this.lowLevelFrontEnd?.DeviceInformation.m_uiMaxApertureSize ?? 0U),
                            EthernetInterface1 = networkInterfaces.Count() > 0 ? this.GetNetWorkInterface(0, networkInterfaces) : (EthernetInterfaceInformation)null,
                            MaximumTemperature = this.deviceTemperature?.MaximumTemperature ?? 0.0
                        },
                        PipelineInformation = new PipelineInformation()
                        {
                            OutputsInformation = outputsInformation != null ? outputsInformation.ToArray() : (OutputInformation[])null
                        },
                        StreamsInformation = entity
                    },
                    Statistics = new global::QUALETRO.Types.Decoder.ContextDetails.Statistics()
                    {
                        // The UTC offset defaults to zero when no DateTimeContext is assigned.
                        UtcTime = new SystemTime(DateTime.UtcNow),
                        NtpSynchronized = this.IsNTPSynchronized,
                        UtcOffset = this.DateTimeContext?.UtcOffset ?? new TimeSpan()
                    }
                };
                // Merges the messages collected through AddLog into this snapshot.
                context.UpdateFrom(this.logsContext);
                PerformanceStatistics performanceStatistics = this.devicePerformance?.PerformanceStatistics;
                // Both flags stay false when no performance data is available. The snapshot's
                // usage and free-memory statistics then keep their defaults.
                bool videoProcessingOverloaded = false;
                bool videoDecodingOverloaded = false;
                if (performanceStatistics != null)
                {
                    // Both thresholds use a strict greater-than, so a usage of exactly 0.98 is not
                    // flagged.
                    videoProcessingOverloaded = performanceStatistics.VideoProcessUsage > VideoProcessingOverloadedThreshold;
                    videoDecodingOverloaded = performanceStatistics.DecodingProcessUsage > VideoDecodingOverloadedThreshold;
                    context.Statistics.CPUUsage = performanceStatistics.CPUUsage;
                    context.Statistics.VideoDecoding = performanceStatistics.DecodingProcessUsage;
                    context.Statistics.VideoProcessing = performanceStatistics.VideoProcessUsage;
                    context.Statistics.FreeBytesForCPU = performanceStatistics.FreeBytesForCPU;
                    context.Statistics.FreeBytesInLocalPhysicalLow = performanceStatistics.FreeBytesInLocalPhysicalLow;
                    context.Statistics.FreeBytesInLocalPhysicalHigh = performanceStatistics.FreeBytesInLocalPhysicalHigh;
                    context.Statistics.FreeBytesOnDisk = performanceStatistics.FreeBytesOnDisk;
                }
                // Only one cause is reported, in priority order: decoding overload, then
                // processing overload, then the controller's own source and output flags. For
                // example, decoding 0.99 with processing 0.99 sets only IsVideoDecodingOverloaded.
                if (videoDecodingOverloaded)
                {
                    context.Statistics.IsVideoDecodingOverloaded = true;
                    context.Statistics.IsVideoProcessingOverloaded = false;
                    context.Statistics.IsSourceSlowerThanRealtime = false;
                }
                else
                {
                    context.Statistics.IsVideoDecodingOverloaded = false;
                    if (videoProcessingOverloaded)
                    {
                        context.Statistics.IsVideoProcessingOverloaded = true;
                        context.Statistics.IsSourceSlowerThanRealtime = false;
                    }
                    else
                    {
                        bool sourceSlowerThanRealtime = this.pipelineController?.HasSourceSlowerThanRealtime ?? false;
                        bool hasOverloadedOutputs = this.pipelineController?.HasOverloadedOutputs ?? false;
                        context.Statistics.IsSourceSlowerThanRealtime = sourceSlowerThanRealtime;
                        // When the source is slower than real time, overloaded outputs are not
                        // reported as a processing overload.
                        context.Statistics.IsVideoProcessingOverloaded = !sourceSlowerThanRealtime & hasOverloadedOutputs;
                    }
                }
                if (this.deviceTemperature != null)
                {
                    List<global::QUALETRO.Types.Thermometer> thermometers = this.deviceTemperature.Thermometers;
                    // Readings are keyed by the thermometer Ids captured in StaticInformation. An
                    // Id missing from the live list reads 0.0.
                    context.Statistics.ThermometerTemperatures = new Dictionary<int, double>(this.StaticInformation.Thermometers.Select(p => KeyValuePair.Create<int, double>(p.Id, thermometers.FirstOrDefault(e => e.Id == p.Id)?.Temperature ?? 0.0)));
                }
                Dictionary<uint, uint> videoLatency = this.pipelineController?.VideoOutputsLatency ?? new Dictionary<uint, uint>();
                Dictionary<uint, uint> audioLatency = this.pipelineController?.AudioOutputsLatency ?? new Dictionary<uint, uint>();
                // Every output key found in either map gets the larger of its video and audio
                // latency, with 0 for the missing side. For example, video {1:40} and audio {1:60,
                // 2:20} give {1:60, 2:20}.
                context.Statistics.Latencies = new Dictionary<uint, uint>(videoLatency.Keys.Union<uint>((IEnumerable<uint>)audioLatency.Keys).Select<uint, KeyValuePair<uint, uint>>((Func<uint, KeyValuePair<uint, uint>>)(key => KeyValuePair.Create<uint, uint>(key, Math.Max(videoLatency.GetValueOrDefault<uint, uint>(key), audioLatency.GetValueOrDefault<uint, uint>(key))))));
                context.Settings = this.Settings;
                return context;
            }
        }

        /// <summary>
        /// Only index 0 is supported and maps to Lan1. Any other index throws. The status is Up
        /// only when the OS reports Up, and every other state becomes Down. The address is the
        /// first IPv4 unicast address, or empty when there is none. No DNS list is filled in.
        /// </summary>
        private EthernetInterfaceInformation GetNetWorkInterface(
          int nicIdx,
          NetworkInterface[] allNics)
        {
            NetworkInterface allNic = allNics[nicIdx];
            NetworkInterfaceId interfaceId;
            if (nicIdx == 0)
                interfaceId = NetworkInterfaceId.Lan1;
            else
                throw new Exception("Unsupported network interface index (NIC index)");
            global::QUALETRO.Types.OperationalStatus operationalStatus = allNic.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up ? global::QUALETRO.Types.OperationalStatus.Up : global::QUALETRO.Types.OperationalStatus.Down;
            UnicastIPAddressInformation ipAddressInformation = allNic.GetIPProperties().UnicastAddresses.FirstOrDefault(p => p.Address.AddressFamily == AddressFamily.InterNetwork);
            NetworkInterfaceId id = interfaceId;
            string physicalAddress = allNic.GetPhysicalAddress().ToString();
            string type = allNic.NetworkInterfaceType.ToString();
            global::QUALETRO.Types.OperationalStatus status = operationalStatus;
            string str = ipAddressInformation?.Address?.ToString() ?? string.Empty;
            List<string> dnsAddresses = (List<string>)null;
            return new EthernetInterfaceInformation(id, physicalAddress, type, status, str, dnsAddresses);
        }

        /// <summary>
        /// Returns false without systemd access. Otherwise it returns true only when the unit's
        /// UnitFileState contains "enabled" and its ActiveState is exactly "active". Because the
        /// check is a substring test, a state such as "enabled-runtime" also counts.
        /// </summary>
        private async Task<bool> GetAllowForceRebootAsync()
        {
            if (this.SystemdContext == null)
                return false;
            RenvoNix.Network.SystemdContext.DBus.ISystemD1Unit unit = await ((RenvoNix.Network.SystemdContext.DBus.ISystemD1Manager)this.SystemdContext).GetUnitAsync(ResetOnLanExeService);
            string unitFileState = await unit.GetAsync<string>("UnitFileState");
            string activeState = await unit.GetAsync<string>("ActiveState");
            bool allowForceReboot = unitFileState.Contains("enabled") && activeState.Equals("active");
            SV2DeviceContext.Log.Debug(string.Format("AllowForceRebootAsync is {0}", allowForceReboot));
            return allowForceReboot;
        }

        /// <summary>
        /// Acts only when the unit file is enabled, and returns false otherwise. Enabling writes
        /// the flag file and starts the unit. Disabling deletes the file and stops the unit. It
        /// then polls ActiveState up to ten times, 100 ms apart, while the unit is not active.
        /// </summary>
        private async Task<bool> SetAllowForceRebootAsync(bool rebootOnWOL)
        {
            if (this.SystemdContext == null)
            {
                SV2DeviceContext.Log.Debug(string.Format("Fail to set AllowForceRebootAsync to {0}", rebootOnWOL));
                return false;
            }
            RenvoNix.Network.SystemdContext.DBus.ISystemD1Unit unit = await ((RenvoNix.Network.SystemdContext.DBus.ISystemD1Manager)this.SystemdContext).GetUnitAsync(ResetOnLanExeService);
            string unitFileState = await unit.GetAsync<string>("UnitFileState");
            bool succeeded = false;
            if (unitFileState.Contains("enabled"))
            {
                if (rebootOnWOL)
                    this.WriteResetOnLanFile(rebootOnWOL);
                else
                    System.IO.File.Delete(ResetOnLanFilePath);
                // This short pause sits between changing the flag file and starting or stopping
                // the unit.
                await Task.Delay(100).ConfigureAwait(false);
                if (rebootOnWOL)
                    await unit.StartAsync("replace");
                else
                    await unit.StopAsync("replace");
                // The loop ends early only once the unit is active. For example, when stopping, a
                // unit that reads "inactive" every time is polled all ten times, about one second,
                // and then counts as success.
                int tryCount = 10;
                bool isActive;
                do
                {
                    string serviceState = await unit.GetAsync<string>("ActiveState");
                    isActive = serviceState.Equals("active");
                    if (!isActive)
                    {
                        await Task.Delay(100).ConfigureAwait(false);
                        --tryCount;
                    }
                }
                while (tryCount > 0 && !isActive);
                // Enabling succeeds only when the unit ended up active. Disabling succeeds only
                // when it did not.
                succeeded = rebootOnWOL ? isActive : !isActive;
                if (isActive)
                    SV2DeviceContext.Log.Debug(string.Format("set AllowForceRebootAsync to {0}", rebootOnWOL));
                else
                    SV2DeviceContext.Log.Debug(string.Format("Fail to set AllowForceRebootAsync to {0}", rebootOnWOL));
            }
            return succeeded;
        }

        /// <summary>
        /// Writes the key line followed by a newline. IO, permission and security errors are
        /// swallowed, so the caller goes on to start the unit even if the write failed.
        /// </summary>
        private void WriteResetOnLanFile(bool enable)
        {
            string contents = enable ? "ResetOnLan=true" : "ResetOnLan=false";
            try
            {
                System.IO.File.WriteAllText(ResetOnLanFilePath, contents + "\n");
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is System.Security.SecurityException)
            {
            }
        }

        /// <summary>
        /// Throttled to once every three seconds. The first call always runs because
        /// lastDeviceRefreshTime starts at DateTime.MinValue.
        /// </summary>
        private void RefreshDeviceTimeSettings()
        {
            if (!(DateTime.UtcNow > this.lastDeviceRefreshTime + TimeSpan.FromSeconds(3.0)))
                return;
            this.lastDeviceRefreshTime = DateTime.UtcNow;
            // Without a DateTimeService, the cached time settings get a fixed default time zone
            // and an empty NTP server.
            if (this.DateTimeService == null)
            {
                SV2DeviceContext.Log.Warn("Warning: DateTimeContext unavailable!");
                this.settings.TimeSettings.TimeZone = DeviceTimeZone.America_New_York;
                this.settings.TimeSettings.NTPServerAddress = string.Empty;
            }
            else
            {
                this.settings.TimeSettings.TimeZone = this.DateTimeService.TimeZone;
                this.settings.TimeSettings.NTPServerAddress = this.DateTimeService.NTPServerAddress;
            }
        }

        /// <summary>
        /// Pushes the time zone and NTP server to DateTimeContext, and also the clock when the
        /// device is not NTP-synchronized and a reference time is given. It throws on Windows. The
        /// cached values are updated before each service call.
        /// </summary>
        private void SetDeviceTimeSettings(global::QUALETRO.Types.Decoder.ContextDetails.TimeSettings timeSettings)
        {
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                throw new Exception("Cannot set Device TimeSettings (DateTimeContext unavailable!)");
            bool hasChanged = false;
            // A manual time is applied only while unsynchronized. NTP is switched off first, so
            // that the clock can be set to the reference time.
            if (!this.IsNTPSynchronized && timeSettings.ReferenceTimeUtc != null)
            {
                bool enable = this.DateTimeContext.GetNTPAsync().Result;
                this.DateTimeContext.SetNTPAsync(false).Wait();
                this.DateTimeContext.SetTimeAsync(timeSettings.ReferenceTimeUtc.DateTime).Wait();
                hasChanged = true;
            }
            DeviceTimeZone? timeZone = this.settings?.TimeSettings?.TimeZone;
            if (timeZone != timeSettings.TimeZone)
            {
                this.settings.TimeSettings.TimeZone = timeSettings.TimeZone;
                this.DateTimeContext.SetTimezoneAsync(TimeDate1Extensions.FromTimeZone(timeSettings.TimeZone)).Wait();
                hasChanged = true;
            }
            if (this.settings?.TimeSettings?.NTPServerAddress != timeSettings.NTPServerAddress)
            {
                this.settings.TimeSettings.NTPServerAddress = timeSettings.NTPServerAddress;
                this.DateTimeContext.SetNTPServerAddressAsync(timeSettings.NTPServerAddress).Wait();
                hasChanged = true;
            }
            // When nothing changed, NTP is not restarted.
            if (!hasChanged)
                return;
            // Waits for the previous restart to finish, so two off/on toggles never overlap. The
            // new restart is not awaited here.
            Task task = this.lastNtpRestartTask;
            if (task != null)
                task.Wait();
            // Toggling NTP off and then on restarts synchronization with the new settings. It also
            // turns NTP back on after a manual time was set above.
            this.lastNtpRestartTask = Task.Run((Func<Task>)(async () =>
            {
                await this.DateTimeContext.SetNTPAsync(false).ConfigureAwait(false);
                await this.DateTimeContext.SetNTPAsync(true).ConfigureAwait(false);
            }));
        }

        /// <summary>
        /// The managed cleanup runs only once. It cancels the watchdog, waits for its thread to
        /// exit, then disposes the token source, temperature service and pipeline controller. The
        /// front-end unregistration below runs on every call, including from the finalizer.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Cancelling wakes the watchdog thread from its token-aware delay, so Join
                    // returns instead of waiting out a full period.
                    this.healthMonitoringCTS.Cancel();
                    this.healthMonitoringThread?.Join();
                    this.healthMonitoringCTS.Dispose();
                    this.healthMonitoringCTS = (CancellationTokenSource)null;
                    this.deviceTemperature?.Dispose();
                    ((PipelineController)this.pipelineController)?.Dispose();
                }
                this.disposedValue = true;
            }
            this.lowLevelFrontEnd?.RemovePreDisposeItem((IDisposable)this);
        }

        /// <summary>
        /// Feeds the systemd watchdog while the web API reports healthy. It waits a second,
        /// resolves the web API service, and loops while that service exists. An unhealthy reply is
        /// logged only on the change from healthy. Cancellation surfaces as an exception from the
        /// delay, and the catch logs it and ends the thread.
        /// </summary>
        private void HealthMonitoringThreadProc(object obj)
        {
            Thread.Sleep(TimeSpan.FromSeconds(1.0));
            try
            {
                CancellationToken token = this.healthMonitoringCTS.Token;
                using (PowerStreamWebAPIService streamWebApiService = this.Container.TryResolve<PowerStreamWebAPIService>())
                {
                    int result;
                    // The systemd watchdog interval is given in microseconds, with 10,000,000 as
                    // the default when the variable is absent.
                    if (!int.TryParse(Environment.GetEnvironmentVariable("WATCHDOG_USEC"), out result))
                        result = 10000000;
                    SV2DeviceContext.Log.Debug(string.Format("Health monitoring thread is started: WATCHDOG_USEC={0}, service={1}", result, streamWebApiService));
                    bool wasHealthy = true;
                    while (streamWebApiService != null)
                    {
                        token.ThrowIfCancellationRequested();
                        GetHealthStatusResponse response = streamWebApiService.Get(new GetHealthStatusRequest());
                        if (response.IsHealthy)
                        {
                            if (RenvoNix.Device.QUALETRO.SystemD.NativeMethods.IsAvaillable)
                                RenvoNix.Device.QUALETRO.SystemD.NativeMethods.sd_notify(0, "WATCHDOG=1");
                            wasHealthy = true;
                        }
                        else if (wasHealthy)
                        {
                            SV2DeviceContext.Log.Debug("Health monitoring thread received a non-healthy response: " + response.ToJson<GetHealthStatusResponse>());
                            wasHealthy = false;
                        }
                        // Dividing microseconds by 2000 gives milliseconds at half the interval.
                        // For example, the default 10,000,000 µs gives a 5000 ms period, so the
                        // watchdog is pinged twice per interval.
                        Task.Delay(TimeSpan.FromMilliseconds((double)result / 2000.0), token).Wait();
                    }
                }
            }
            catch (Exception ex)
            {
                SV2DeviceContext.Log.Debug(string.Format("Health monitoring thread died with exception {0}", ex));
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Receives the audit lines gathered by SetSettings, through a logger named AuditLogger for
        /// the entry assembly.
        /// </summary>
        private static readonly Log4NetExt LogAudit = new Log4NetExt(LogManager.GetLogger(Assembly.GetEntryAssembly(), "AuditLogger"));
        private const int DeviceIndex = 0;
        /// <summary>
        /// Usage values above these limits mark video processing or decoding as overloaded in
        /// GetContext.
        /// </summary>
        private const double VideoProcessingOverloadedThreshold = 0.98;
        private const double VideoDecodingOverloadedThreshold = 0.98;
        /// <summary>
        /// The systemd unit and flag file behind the AllowForceReboot setting.
        /// </summary>
        private const string ResetOnLanExeService = "SolvitraResetOnLan.service";
        private const string ResetOnLanFilePath = "/rw/config/SolvitraResetOnLan.txt";
        private LowLevelFrontEnd lowLevelFrontEnd;
        private SV2DeviceHDCPHelper sv2DeviceHDCP;
        private readonly DevicePersistentInfo persistentInfo = new DevicePersistentInfo();
        /// <summary>
        /// Guards the cached settings and the building of Context snapshots.
        /// </summary>
        private readonly object syncObject = new object();
        private DevicePerformance devicePerformance;
        private DeviceTemperature deviceTemperature;
        /// <summary>
        /// Collects AddLog messages, which are merged into every Context snapshot.
        /// </summary>
        private Context logsContext = new Context();
        /// <summary>
        /// Time of the last time-settings refresh, used for the three-second throttle.
        /// </summary>
        private DateTime lastDeviceRefreshTime = DateTime.MinValue;
        private IPipelineController pipelineController;
        private Thread healthMonitoringThread;
        /// <summary>
        /// Cancelled in Dispose to stop the health monitoring thread.
        /// </summary>
        private CancellationTokenSource healthMonitoringCTS = new CancellationTokenSource();
        private bool disposedValue;
        /// <summary>
        /// Lazily built by GetSettings and updated in place by SetSettings.
        /// </summary>
        private global::QUALETRO.Types.Decoder.ContextDetails.Settings settings;
        /// <summary>
        /// The latest NTP off/on restart, which the next restart waits for.
        /// </summary>
        private Task lastNtpRestartTask;
    }
}
