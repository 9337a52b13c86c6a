using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Funq;
using log4net;
using Device.QUALETRO;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Modules;
using RenvoNix.Device.OSD;
using RenvoNix.Device.QUALETRO.IO.LocalOutput;
using RenvoNix.Network;
using RenvoNix.Utils;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.ContextDetails;
using QUALETRO.Types.Decoder.Extensions;
using QUALETRO.Types.Extensions;
using Settings = QUALETRO.Types.Decoder.ContextDetails.Settings;
using OutputInformation = QUALETRO.Types.Decoder.ContextDetails.OutputInformation;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    /// <summary>
    /// Builds the device's decoding pipeline from the applied settings: one local display output
    /// per video output of the board and one local audio output per audio output, one media
    /// sequence per stream source the outputs show or play. It starts the streams, hands them the
    /// board's events, refreshes their statistics and previews and the outputs, reports its health
    /// and moves the full-screen selection of the on-screen menu.
    /// </summary>
    public class PipelineController : IPipelineController, IFullscreenFeatureController, IKSVOwnerPrivateAPI, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// How often streams and outputs are refreshed; the streams keep their own, longer periods
        /// for statistics and previews.
        /// </summary>
        private static readonly TimeSpan UpdatePeriod = TimeSpan.FromMilliseconds(500);

        private readonly Container container;
        private readonly bool updatePeriodically;
        private readonly object syncObject = new object();
        private readonly List<XMediaSequence> medias = new List<XMediaSequence>();
        private readonly Dictionary<(int xpos, string displayConnectorName, int streamIndex), KsvLink> ksvLinks = new Dictionary<(int, string, int), KsvLink>();
        private readonly Dictionary<string, IXNetClient> deviceNetClients = new Dictionary<string, IXNetClient>();
        private readonly LowLevelFrontEnd lowLevelFrontEnd;
        private IBackgroundTaskManager backgroundTaskManager;
        private global::QUALETRO.Types.Decoder.Pipeline appliedPipeline;
        private VideoLayout selectedLayout;
        private VideoPanel selectedPanel;
        private bool disposedValue;

        /// <param name="container">Services of the device.</param>
        /// <param name="updatePeriodically">Whether Initialize starts the periodic refresh of the
        /// streams and outputs.</param>
        public PipelineController(Container container, bool updatePeriodically)
        {
            var deviceContext = container.TryResolve<IDeviceContext>();
            deviceContext?.AddLog("PipelineController: initialization begins");

            this.container = container;
            this.updatePeriodically = updatePeriodically;
            TimeProvider = container.TryResolve<ITimeProvider>() ?? new TimeProvider();
            StreamAsyncManager = container.TryResolve<IStreamExec>();
            lowLevelFrontEnd = container.TryResolve<LowLevelFrontEnd>();

            var deviceInformation = lowLevelFrontEnd?.DeviceInformation ?? default;
            for (uint i = 0; i < deviceInformation.m_uiAoutCount; i++)
                LocalAudioOutputs.Add(new LocalAudioOutput(container, i));
            for (uint i = 0; i < deviceInformation.m_uiVoutCount; i++)
                LocalVideoOutputs.Add(new LocalDisplayOutput(container, i, this));

            // Later changes come as hot plug events.
            foreach (var output in LocalVideoOutputs)
            {
                var plugged = false;
                lowLevelFrontEnd.GetVideoOutputInformation(
                    new NativeMethods.Xmsl_VoutId { m_eVoutType = NativeMethods.Xmsl_VoutType.XmslVoutType_Display, m_uiVoutIndex = output.OutputIdx },
                    out plugged, out _, out _, out _, out _, out _, out _);
                output.MonitorHotPlugDetected(plugged);
            }

            deviceContext?.AddLog("PipelineController: initialization ends");
        }

        ~PipelineController()
        {
            Dispose(false);
        }

        #region Properties

        public ITimeProvider TimeProvider { get; }

        public IStreamExec StreamAsyncManager { get; }

        /// <summary>
        /// Null where the device has no network manager.
        /// </summary>
        public INetworkContext NetworkContext => container.TryResolve<INetworkContext>();

        /// <summary>
        /// Indexed by output index.
        /// </summary>
        public List<LocalDisplayOutput> LocalVideoOutputs { get; } = new List<LocalDisplayOutput>();

        /// <summary>
        /// Indexed by output index; the first ones share their index with a video output.
        /// </summary>
        public List<LocalAudioOutput> LocalAudioOutputs { get; } = new List<LocalAudioOutput>();

        /// <summary>
        /// The global settings of the applied pipeline, their defaults when it has none.
        /// </summary>
        public PipelineSettings PipelineSettings { get; private set; } = new PipelineSettings();

        /// <summary>
        /// A menu is open. Read from the menu's context rather than through the menu's lock: the
        /// outputs ask this with the pipeline locked, and the menu calls the pipeline under its lock.
        /// </summary>
        public bool IsOSDEnabled => container.TryResolve<IOSDContext>()?.CurrentMenu != null;

        public IEnumerable<IActiveStream> ActiveStreams
        {
            get
            {
                lock (syncObject)
                {
                    return medias.Select(p => new ActiveStreamInformation(p.XStream.ActiveStream, p)).ToList();
                }
            }
        }

        public IEnumerable<OutputInformation> OutputsInformation
        {
            get
            {
                lock (syncObject)
                {
                    var outputs = new List<OutputInformation>();
                    foreach (var audioOutput in LocalAudioOutputs)
                    {
                        var videoOutput = LocalVideoOutputs.FirstOrDefault(p => p.OutputIdx == audioOutput.OutputIdx);
                        var information = new OutputInformation
                        {
                            DeviceLabel = videoOutput?.DeviceLabel ?? $"A{audioOutput.OutputIdx + 1}",
                            PortIndex = (int)audioOutput.OutputIdx,
                            AVSupport = videoOutput != null ? AVCombination.AudioAndVideo : AVCombination.Audio,
                            AVPresence = (audioOutput.IsAudioConnected() ? AVCombination.Audio : AVCombination.None) |
                                         (videoOutput?.IsEnabled == true ? AVCombination.Video : AVCombination.None),
                            AudioOutputType = videoOutput != null ? AudioSignalType.Digital : AudioSignalType.Analog,
                            AudioMuted = audioOutput.AudioInfo.m_bMuted,
                            AudioVolumeLevel = audioOutput.CurrentVolumeLevel,
                        };
                        if (videoOutput != null)
                            AddVideoInformation(information, videoOutput);
                        outputs.Add(information);
                    }
                    foreach (var videoOutput in LocalVideoOutputs.Where(p => LocalAudioOutputs.All(a => a.OutputIdx != p.OutputIdx)))
                    {
                        var information = new OutputInformation
                        {
                            DeviceLabel = videoOutput.DeviceLabel,
                            PortIndex = (int)videoOutput.OutputIdx,
                            AVSupport = AVCombination.Video,
                            AVPresence = videoOutput.IsEnabled ? AVCombination.Video : AVCombination.None,
                        };
                        AddVideoInformation(information, videoOutput);
                        outputs.Add(information);
                    }
                    return outputs.OrderBy(p => p.PortIndex).ToList();
                }
            }
        }

        /// <summary>
        /// Microseconds, by output index.
        /// </summary>
        public Dictionary<uint, uint> VideoOutputsLatency
        {
            get
            {
                lock (syncObject)
                {
                    return LocalVideoOutputs.Where(p => p.IsEnabled).ToDictionary(p => p.OutputIdx, p => p.VideoOutLatency);
                }
            }
        }

        public Dictionary<uint, uint> AudioOutputsLatency
        {
            get
            {
                lock (syncObject)
                {
                    return LocalAudioOutputs.Where(p => p.IsEnabled).ToDictionary(p => p.OutputIdx, p => p.Latency);
                }
            }
        }

        public bool HasOverloadedOutputs
        {
            get
            {
                lock (syncObject)
                {
                    return LocalVideoOutputs.Any(p => p.OverloadCurrentState.IsVideoProcessingOverloaded);
                }
            }
        }

        public bool HasSourceSlowerThanRealtime
        {
            get
            {
                lock (syncObject)
                {
                    return LocalVideoOutputs.Any(p => p.OverloadCurrentState.IsSourceSlowerThanRealtime);
                }
            }
        }

        /// <summary>
        /// Unhealthy while a stream is in error, or stopped without its source after a failure
        /// (until it is restarted).
        /// </summary>
        public HealthStatus HealthStatus
        {
            get
            {
                lock (syncObject)
                {
                    var messages = new List<string>();
                    foreach (var media in medias)
                    {
                        var stream = media.XStream;
                        if (stream.IsInError)
                            messages.Add($"Stream [{stream.StreamDesc}] is in error.");
                        else if (!stream.Started && stream.CurrContent?.SrcModule == null)
                            messages.Add($"Stream [{stream.StreamDesc}] is not running.");
                    }
                    return new HealthStatus
                    {
                        Name = nameof(PipelineController),
                        IsHealthy = messages.Count == 0,
                        Messages = messages
                    };
                }
            }
        }

        #endregion

        #region IPipelineController

        public void Initialize(Container container)
        {
            if (lowLevelFrontEnd != null)
            {
                lowLevelFrontEnd.StoppedOnEndOfStream += OnStoppedOnEndOfStream;
                lowLevelFrontEnd.StoppedOnFailure += OnStoppedOnFailure;
                lowLevelFrontEnd.FirstFrameReadyEvent += OnFirstFrameReady;
                lowLevelFrontEnd.LatencyStatEvent += OnLatencyStat;
                lowLevelFrontEnd.MonitorHotPlugDetected += OnMonitorHotPlugDetected;
                lowLevelFrontEnd.HeadphoneCableDetected += OnHeadphoneCableDetected;
            }

            if (updatePeriodically)
            {
                backgroundTaskManager = container.TryResolve<IBackgroundTaskManager>();
                backgroundTaskManager?.Add(UpdateAsync, UpdatePeriod);
            }
        }

        public void SetNewPipeline(Settings newSettings)
        {
            ApplyChanges(newSettings?.Pipeline);
        }

        /// <summary>
        /// Sources and panels equal to those already applied keep their streams and links; the
        /// others are built, the ones left unused are destroyed. Outputs that are not on the board
        /// are ignored.
        /// </summary>
        public void ApplyChanges(global::QUALETRO.Types.Decoder.Pipeline newPipeline)
        {
            lock (syncObject)
            {
                var pipeline = newPipeline?.DeepCloneInferred() ?? new global::QUALETRO.Types.Decoder.Pipeline();
                pipeline.UnfreezeFromSerialization();
                appliedPipeline = pipeline;
                PipelineSettings = pipeline.Settings() ?? new PipelineSettings();
                selectedLayout = null;
                selectedPanel = null;

                var videoOuts = LocalVideoOutputs.Select(output => pipeline.Modules.OfType<LocalVideoOut>().FirstOrDefault(p => p.PortIndex == output.OutputIdx)).ToList();
                var audioOuts = LocalAudioOutputs.Select(output => pipeline.Modules.OfType<LocalAudioOut>().FirstOrDefault(p => p.PortIndex == output.OutputIdx)).ToList();

                for (var i = 0; i < LocalVideoOutputs.Count; i++)
                    LocalVideoOutputs[i].BeginApplyChanges(videoOuts[i]);
                for (var i = 0; i < LocalAudioOutputs.Count; i++)
                    LocalAudioOutputs[i].BeginApplyChanges(this, audioOuts[i]);

                // An output showing the whole of a layout that a lower output also shows whole
                // shows that output's composition.
                for (var i = 0; i < LocalVideoOutputs.Count; i++)
                {
                    var master = LocalVideoOutputs.Take(i).FirstOrDefault(p => IsSameView(videoOuts[(int)p.OutputIdx], videoOuts[i]));
                    if (master != null)
                        LocalVideoOutputs[i].TryCloneMode(master.OutputIdx);
                }

                foreach (var media in medias.Where(p => p.VideoConnectionsCount == 0 && p.AudioConnectionsCount == 0).ToList())
                {
                    Log.Info($"Media of [{media.XStream.StreamDesc}] is no longer used.");
                    medias.Remove(media);
                    media.Dispose();
                }

                for (var i = 0; i < LocalVideoOutputs.Count; i++)
                    LocalVideoOutputs[i].FinalizeApplyChanges(videoOuts[i]);
                for (var i = 0; i < LocalAudioOutputs.Count; i++)
                    LocalAudioOutputs[i].FinalizeApplyChanges(this, audioOuts[i]);

                var videoStreams = pipeline.Modules.OfType<global::QUALETRO.Types.Decoder.Decoder>()
                    .Where(p => p.Outs.Any(o => o is VideoPanel)).Select(p => p.In).ToList();
                var streamsToStart = new List<XStream>();
                foreach (var media in medias)
                {
                    media.ForceEnableVideo = videoStreams.Any(p => p != null && p.Equals(media.SourceModule));
                    if (media.XStream.Started)
                        media.XStream.CurrContent?.PostApplyRefreshFeatures();
                    if (media.XStream.Started && !media.XStream.RestartRequired)
                        continue;

                    // The content of a play list or a scheduler is chosen here: the start is
                    // scheduled on it. When even that fails, the stream stays stopped.
                    if (media.XStream.CurrContent == null)
                    {
                        try
                        {
                            media.XStream.Create();
                        }
                        catch (Exception ex)
                        {
                            Log.Error($"Could not create stream of [{media.SourceModule}]: {ex.Message}");
                        }
                    }
                    if (media.XStream.CurrContent != null)
                        streamsToStart.Add(media.XStream);
                }

                // Scheduling waits for the stream's pending work (such as the delay to its next
                // switch), which must not hold the caller.
                foreach (var stream in streamsToStart)
                    Task.Run(() => stream.ScheduleExecution(TimeSpan.Zero, XStream.ExecuteStart, stream));

                RedrawOSDView(true);
            }
        }

        public global::QUALETRO.Types.Decoder.Pipeline GetAppliedPipeline()
        {
            return appliedPipeline;
        }

        /// <summary>
        /// The media sequence of the stream module, made when no applied one is equal to it.
        /// </summary>
        public void RefMedia(IModule streamModule, ref XMediaSequence media)
        {
            media = medias.FirstOrDefault(p => p.SourceModule.Equals(streamModule));
            if (media == null)
            {
                media = new XMediaSequence(this, (IStream)streamModule, container);
                medias.Add(media);
            }
        }

        /// <summary>
        /// A display can take a stream in low latency when nothing else shows that stream and no
        /// other output clones the display.
        /// </summary>
        public bool IsLowLatencyCompatible(LocalDisplayOutput output)
        {
            if (LocalVideoOutputs.Any(p => p.IsCloneOf(output.OutputIdx)))
                return false;
            var shown = medias.Where(p => p.VideoConnections.Any(c => c.Output == output)).ToList();
            return shown.Count == 1 && shown[0].VideoConnections.All(c => c.Output == output);
        }

        /// <summary>
        /// The network channel client of the device that the parameters name, shared by the
        /// streams that use it; created on first use. The callback is given the parameters in use,
        /// null when there are none.
        /// </summary>
        public IXNetClient GetDeviceNetClient(NativeMethods.Xmsl_NetClientParam? parameters, Action<NativeMethods.Xmsl_NetClientParam?> onParameters)
        {
            if (!parameters.HasValue)
            {
                onParameters?.Invoke(null);
                return null;
            }

            var key = $"{parameters.Value.m_szLongUrl}:{parameters.Value.m_uiNetChannelPort}";
            lock (deviceNetClients)
            {
                if (!deviceNetClients.TryGetValue(key, out var netClient))
                {
                    var session = container.TryResolve<XSession<ISV2Architecture>>();
                    netClient = session.Create<IXNetClient, NativeMethods.Xmsl_NetClientParam>(parameters, $"DeviceNetClient[{key}]");
                    deviceNetClients.Add(key, netClient);
                }
                onParameters?.Invoke(netClient.Parameters);
                return netClient;
            }
        }

        /// <summary>
        /// The link of the key, made on first use; disposing it returns it.
        /// </summary>
        public KsvLink GetKsvLink((int xpos, string displayConnectorName, int streamIndex) key)
        {
            lock (ksvLinks)
            {
                if (!ksvLinks.TryGetValue(key, out var ksvLink))
                {
                    ksvLink = new KsvLink(this, key);
                    ksvLinks.Add(key, ksvLink);
                }
                return ksvLink;
            }
        }

        public void FreeKsvLink(KsvLink ksvLink)
        {
            lock (ksvLinks)
            {
                if (ksvLinks.TryGetValue(ksvLink.Key, out var known) && known == ksvLink)
                    ksvLinks.Remove(ksvLink.Key);
            }
        }

        #endregion

        #region IFullscreenFeatureController

        public void ResetOSDFullscreenFeatures()
        {
            lock (syncObject)
            {
                ExitFullscreen();
                selectedLayout = null;
                selectedPanel = null;
                container.TryResolve<IOSDController>()?.RedrawOSDBorder(null, null);
            }
        }

        /// <summary>
        /// Borders the selected layout, the first shown one when none is selected.
        /// </summary>
        public void DrawLayoutBorder()
        {
            lock (syncObject)
            {
                selectedLayout ??= ShownLayouts().FirstOrDefault();
                selectedPanel = null;
                container.TryResolve<IOSDController>()?.RedrawOSDBorder(selectedLayout, null);
            }
        }

        public void SelectNextLayout()
        {
            SelectLayout(1);
        }

        public void SelectPreviousLayout()
        {
            SelectLayout(-1);
        }

        public void SelectNextPanel(bool enterFullscreen)
        {
            SelectPanel(1, enterFullscreen);
        }

        public void SelectPreviousPanel(bool enterFullscreen)
        {
            SelectPanel(-1, enterFullscreen);
        }

        /// <summary>
        /// Shows the selected panel (the first of the selected layout when none is) over the whole
        /// of each output of its layout.
        /// </summary>
        public void ShowPanelInFullScreen()
        {
            lock (syncObject)
            {
                selectedLayout ??= ShownLayouts().FirstOrDefault();
                if (selectedLayout == null)
                    return;
                selectedPanel ??= selectedLayout.Ins.OfType<VideoPanel>().FirstOrDefault();
                if (selectedPanel == null)
                    return;

                foreach (var output in LocalVideoOutputs.Where(p => p.VideoOut != null && selectedLayout.Outs?.Contains(p.VideoOut) == true))
                {
                    var connection = medias.SelectMany(p => p.VideoConnections).FirstOrDefault(p => p.Output == output && p.VideoPanel == selectedPanel);
                    if (connection != null)
                        output.ShowFullscreen(connection);
                    else
                        output.ResetFullScreenMode();
                }
                container.TryResolve<IOSDController>()?.RedrawOSDBorder(selectedLayout, selectedPanel);
            }
        }

        public void ExitFullscreen()
        {
            lock (syncObject)
            {
                foreach (var output in LocalVideoOutputs)
                    output.ResetFullScreenMode();
            }
        }

        /// <summary>
        /// Redraws the menu views; resetting also clears the border of the selection. Called with
        /// the pipeline locked (from the outputs), the menu is redrawn on another thread: the menu
        /// takes its own lock, under which it calls this controller.
        /// </summary>
        public void RedrawOSDView(bool resetOSD = false)
        {
            if (Monitor.IsEntered(syncObject))
            {
                Task.Run(() => RedrawOSDView(resetOSD));
                return;
            }

            var osdController = container.TryResolve<IOSDController>();
            if (osdController == null)
                return;
            if (resetOSD)
                osdController.RedrawOSDBorder(null, null);
            osdController.RedrawOSD();
        }

        #endregion

        #region Events of the board

        /// <summary>
        /// The stream handles its end on another thread: switching schedules work that may wait
        /// for the stream's pending work, which must hold neither the board's events nor the
        /// pipeline.
        /// </summary>
        private void OnStoppedOnEndOfStream(object sender, XMSLModuleEventArgs e)
        {
            var stream = FindStream(e.ModuleHandle);
            if (stream == null)
            {
                Log.Debug($"EOS of an unknown module: {e.ModuleHandle}");
                return;
            }
            Task.Run(() => HandleStreamEvent(stream, () => stream.OnStoppedOnEos(e.ModuleHandle)));
        }

        private void OnStoppedOnFailure(object sender, XMSLModuleReturnCodeEventArgs e)
        {
            var stream = FindStream(e.ModuleHandle);
            if (stream == null)
            {
                Log.Debug($"Failure {e.ReturnCode} of an unknown module: {e.ModuleHandle}");
                return;
            }
            Task.Run(() => HandleStreamEvent(stream, () => stream.OnStoppedOnFailure(e)));
        }

        private XStream FindStream(ulong moduleHandle)
        {
            lock (syncObject)
            {
                return medias.FirstOrDefault(p => p.XStream.IsXmslHandleOwner(moduleHandle))?.XStream;
            }
        }

        private static void HandleStreamEvent(XStream stream, Action handle)
        {
            try
            {
                handle();
            }
            catch (Exception ex)
            {
                Log.Error($"Stream [{stream.StreamDesc}] could not handle a board event: {ex.Message}");
            }
        }

        private void OnFirstFrameReady(object sender, XMSLFirstFrameReadyEventArgs e)
        {
            lock (syncObject)
            {
                foreach (var output in LocalVideoOutputs)
                    output.FirstFrameReady(e);
            }
        }

        private void OnLatencyStat(object sender, XmslLatencyStatEventArgs e)
        {
            lock (syncObject)
            {
                foreach (var output in LocalVideoOutputs.Where(p => (ulong)p.Display.Handle == e.ModuleHandle || (ulong)p.Compositor.Handle == e.ModuleHandle))
                    output.UpdateLatencyStat(e);
                foreach (var output in LocalAudioOutputs.Where(p => (ulong)p.AudioPlayback.Handle == e.ModuleHandle))
                    output.UpdateLatencyStat(e);
            }
        }

        private void OnMonitorHotPlugDetected(object sender, XMSLMonitorHotPlugDetectedEventArgs e)
        {
            lock (syncObject)
            {
                // The port of the event is the output's.
                LocalVideoOutputs.FirstOrDefault(p => p.OutputIdx == e.VideoInPortIndex)?.MonitorHotPlugDetected(e.IsPlugged);
            }
            RedrawOSDView();
        }

        private void OnHeadphoneCableDetected(object sender, XMSLAnalogAoutCableDetectedEventArgs e)
        {
            lock (syncObject)
            {
                LocalAudioOutputs.FirstOrDefault(p => p.OutputIdx == e.PortIndex)?.HeadphoneCableDetected(e.IsPlugged);
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    backgroundTaskManager?.Remove(UpdateAsync);
                    if (lowLevelFrontEnd != null)
                    {
                        lowLevelFrontEnd.StoppedOnEndOfStream -= OnStoppedOnEndOfStream;
                        lowLevelFrontEnd.StoppedOnFailure -= OnStoppedOnFailure;
                        lowLevelFrontEnd.FirstFrameReadyEvent -= OnFirstFrameReady;
                        lowLevelFrontEnd.LatencyStatEvent -= OnLatencyStat;
                        lowLevelFrontEnd.MonitorHotPlugDetected -= OnMonitorHotPlugDetected;
                        lowLevelFrontEnd.HeadphoneCableDetected -= OnHeadphoneCableDetected;
                    }

                    lock (syncObject)
                    {
                        foreach (var media in medias)
                            media.Dispose();
                        medias.Clear();
                        foreach (var netClient in deviceNetClients.Values)
                            netClient.Dispose();
                        deviceNetClients.Clear();
                        foreach (var output in LocalVideoOutputs)
                            output.Dispose();
                        foreach (var output in LocalAudioOutputs)
                            output.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Refreshes the statistics and previews of the streams, then the outputs. A failure of one
        /// is logged and does not stop the others.
        /// </summary>
        private Task UpdateAsync(SubTask task, CancellationToken token)
        {
            lock (syncObject)
            {
                var utcNow = TimeProvider.UtcNow;
                foreach (var media in medias)
                {
                    try
                    {
                        var content = media.XStream.CurrContent;
                        content?.UpdateStreamStatistics(utcNow);
                        content?.UpdateStreamPreview(utcNow);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"Could not update stream [{media.XStream.StreamDesc}]: {ex.Message}");
                    }
                }

                foreach (var output in LocalVideoOutputs.Where(p => p.VideoOut?.Settings?.Enable == true))
                {
                    try
                    {
                        output.Update();
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"Could not update output {output.OutputIdx}: {ex.Message}");
                    }
                }
            }
            return Task.CompletedTask;
        }

        private static void AddVideoInformation(OutputInformation information, LocalDisplayOutput videoOutput)
        {
            information.Manufacturer = videoOutput.MonitorManufacturer;
            information.Model = videoOutput.MonitorModel;
            information.IsHDCPCapable = videoOutput.IsHDCPCapable;
            information.HdmiRevision = videoOutput.HdmiRev;
            information.VideoMode = videoOutput.MonitorPlugged ? videoOutput.VideoMode.ToManaged() : null;
            information.SupportedVideoParameters = videoOutput.SupportedVideoParameters?.Select(p => p.ToManaged()).ToList();
        }

        /// <summary>
        /// Both outputs show the whole of the same layout.
        /// </summary>
        private static bool IsSameView(LocalVideoOut first, LocalVideoOut second)
        {
            return first != null && second != null && first.Settings.Enable && second.Settings.Enable &&
                   first.In != null && first.In == second.In &&
                   (first.Settings.OrigLayoutRect ?? RectangleDouble.Default) == (second.Settings.OrigLayoutRect ?? RectangleDouble.Default);
        }

        /// <summary>
        /// The layouts of the applied pipeline that an output of the board shows.
        /// </summary>
        private List<VideoLayout> ShownLayouts()
        {
            return LocalVideoOutputs.Where(p => p.IsEnabled && p.VideoOut?.In is VideoLayout)
                .Select(p => (VideoLayout)p.VideoOut.In).Distinct().ToList();
        }

        private void SelectLayout(int offset)
        {
            lock (syncObject)
            {
                var layouts = ShownLayouts();
                if (layouts.Count == 0)
                    return;
                var index = layouts.IndexOf(selectedLayout);
                selectedLayout = index < 0 ? layouts[0] : layouts[(layouts.Count + index + offset) % layouts.Count];
                selectedPanel = null;
                container.TryResolve<IOSDController>()?.RedrawOSDBorder(selectedLayout, null);
            }
        }

        private void SelectPanel(int offset, bool enterFullscreen)
        {
            lock (syncObject)
            {
                selectedLayout ??= ShownLayouts().FirstOrDefault();
                var panels = selectedLayout?.Ins.OfType<VideoPanel>().ToList();
                if (panels == null || panels.Count == 0)
                    return;
                var index = panels.IndexOf(selectedPanel);
                selectedPanel = index < 0 ? panels[0] : panels[(panels.Count + index + offset) % panels.Count];
                if (enterFullscreen)
                    ShowPanelInFullScreen();
                else
                    container.TryResolve<IOSDController>()?.RedrawOSDBorder(selectedLayout, selectedPanel);
            }
        }

        #endregion
    }
}
