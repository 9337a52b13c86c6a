/*
 * Runs one local video output: a display module fed by a compositor, with links, a fallback
 * drawing source and an on-screen drawing board, all created in the constructor and wired by
 * Enable or Disable. BeginApplyChanges rebuilds the list of media connections from a VideoLayout.
 * FinalizeApplyChanges then picks the display sync group, applies settings and connects the links.
 * The output can also show another output's compositor instead of its own (cloning). A periodic
 * Update switches between the fallback source and live streams, toggles low-latency mode, adapts
 * the video mode to a single source, refreshes the speaker icon and flags overloaded modules from
 * sampled frame counts. Network content shares a fixed pool of 16 reference-counted compositor
 * sync groups.
 */
using Device.QUALETRO;
using log4net;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Extensions;
using ValvoRo.JalriTia.Modules;
using RenvoNix.Device.QUALETRO.Pipeline;
using RenvoNix.Device.QUALETRO.Utils;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.Extensions;
using QUALETRO.Types.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using static RenvoNix.Device.QUALETRO.Pipeline.DwgBoard;
using static RenvoNix.Device.QUALETRO.Pipeline.XMediaSequence;
using Xmsl_PixelFormat = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_PixelFormat;
using ScalingType = QUALETRO.Types.Decoder.ScalingType;

namespace RenvoNix.Device.QUALETRO.IO.LocalOutput
{
    using Xmsl_VideoMode = NativeMethods.Xmsl_VideoMode;
    using VideoConnection = XMediaSequence.VideoConnection;

    public partial class LocalDisplayOutput : IDisposable
    {
        /// <summary>
        /// Resolved by reflection so the static logger is named after this class.
        /// </summary>
        private static readonly Type DeclaringType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
        private static readonly ILog Log = LogManager.GetLogger(DeclaringType);

        /// <summary>
        /// Tolerance passed to PpmCompare when matching frame rates in sync groups and in the
        /// low-latency check. It is also the relative margin in the resolution search: a 60 fps
        /// stream accepts modes of at least 60 × (1 − 0.00025) = 59.985 fps.
        /// </summary>
        public const double FrameRateTolerance = 0.00025;
        public const uint AudioVideoBaseSyncGroup = 0x00000000;
        /// <summary>
        /// Added to a port index in ApplyVideoSyncGroup, so port 0 maps to display sync group 4 and
        /// port 1 to 5.
        /// </summary>
        public const uint DisplayBaseSyncGroup = 0x00000004;
        /// <summary>
        /// Added to OutputIdx to give the first compositor sync group. Each later group in the pool
        /// is 4 higher.
        /// </summary>
        public const uint CompositionBaseSyncGroup = 0x00000008;
        /// <summary>
        /// Tolerance for IsLoopbackEn's check of whether a single stream runs slower than the
        /// compositor.
        /// </summary>
        public const double ToleranceSingleStreamLoopbackFPS = 0.0005;
        /// <summary>
        /// Size of syncGroupsArray. Every group is created up front by ResetCompositorSyncGroups.
        /// </summary>
        private static readonly uint CompositorSyncGroupsCnt = 16;

        /// <summary>
        /// Hands out compositor destination port indices. Calls to it are serialized with
        /// lock(this).
        /// </summary>
        private readonly CompositorPortsMgr portsMgr = new CompositorPortsMgr();
        /// <summary>
        /// Link from the source compositor (own or a cloned master's) to the display. Whether it is
        /// connected is what IsEnabled reports.
        /// </summary>
        private readonly IXVideoLink displayLink;
        /// <summary>
        /// Feeds the display back into the compositor's loopback port, so the output timing drives
        /// the compositor when several streams are composed.
        /// </summary>
        private readonly IXVideoLink loopbackLink;
        private readonly PipelineController pipelineCtrl;
        private readonly ITimeProvider timeProvider;
        private readonly IXCompositor compositor;
        private IXDisplay display;
        /// <summary>
        /// 1x1 drawing source that keeps the compositor producing frames when no live stream drives
        /// it. It is created by SetupCompFallbackMaster.
        /// </summary>
        private IXDrawing fallbackMaster;
        private IXVideoLink fallbackMasterVideoLink;
        /// <summary>
        /// On-screen drawing layer on the compositor. It shows the speaker icon driven by
        /// UpdateOSD.
        /// </summary>
        private DwgBoard dwgBoard;
        /// <summary>
        /// Set by TryCloneMode and MarkDetachClone when the connected display link's source
        /// compositor is about to change.
        /// </summary>
        private bool forceUpdateOSD = false;

        /// <summary>
        /// Display link parameters. Together with exCompParameters, they store the low-latency flag
        /// read and written by IsLowLatencyEnabled.
        /// </summary>
        private NativeMethods.Xmsl_ModLinkVideoParam displayLinkParam;

        public byte[] MonitorEdid { get; private set; } = new byte[0];
        public string MonitorManufacturer { get; private set; } = string.Empty;
        public string MonitorModel { get; private set; } = string.Empty;
        public string HdmiRev { get; private set; } = string.Empty;

        private bool disposedValue;

        private static readonly Xmsl_PixelFormat DefaultDisplayPixelFormat = Xmsl_PixelFormat.XmslPixFmt_ABGR_8;
        /// <summary>
        /// Holds a single speaker item. UpdateOSD reaches it as index 0 and sets its ImageFileName
        /// to one of the three cached images, or to null to hide it.
        /// </summary>
        private readonly List<DwgItem> dwgBoardItems = new List<DwgItem>
        {
             new DwgItem
             {
                  Name = "speaker_Audio_NoAudio_Silence",
                  DrawSize = DwgItem.DwgSize.Relative,
                  RelativeSize = new SizeDouble{ Width = 0.05, Height = 0.088 },
                  ImageCacheFilenames = new List<string>{ "speaker_audio.png", "speaker_noaudio.png", "speaker_muted.png" }, 
             }
        };
        /// <summary>
        /// Connections for the panels of the current layout. UpdatePipeline replaces the list as a
        /// whole, and Update's steps all iterate it.
        /// </summary>
        private List<VideoConnection> curMediaConnections = new List<VideoConnection>();

        private Xmsl_VideoMode currentVideoMode;
        /// <summary>
        /// Display sync group chosen by ApplyVideoSyncGroup, or null before any has been chosen.
        /// </summary>
        private uint? videoOutSyncGroupIdx = null;
        /// <summary>
        /// Index of the master output whose compositor this output shows. Null while not cloning.
        /// </summary>
        private uint? clonedOutputIndex;
        /// <summary>
        /// Connection shown full screen. Null means no fullscreen mode; ResetFullScreenMode clears
        /// it.
        /// </summary>
        private VideoConnection fullscreenConnection;
        /// <summary>
        /// Copied from the layout settings in UpdatePipeline. It gates the automatic resolution
        /// search.
        /// </summary>
        private bool matchSourceResolutionWhenPossible;

        /// <summary>
        /// Extended compositor parameters handed to the compositor before start. The constructor
        /// sets only the background-screen flag, and IsLowLatencyEnabled adds or removes the
        /// low-latency flag.
        /// </summary>
        private NativeMethods.Xmsl_CompositorParamExTyped exCompParameters = new NativeMethods.Xmsl_CompositorParamExTyped()
        {
            m_eType = NativeMethods.Xmsl_ModuleType.Compositor,
        };

        /// <summary>
        /// Guards syncGroupsArray and the reference counts of its groups.
        /// </summary>
        private object syncGroupsMutex = new object();
        private CompositorSyncGroup[] syncGroupsArray = new CompositorSyncGroup[CompositorSyncGroupsCnt];

        /// <summary>
        /// Two fullscreen links used alternately. FirstFrameReady disconnects the one not in use
        /// once the current link's compositor port delivers its first frame, so the previous link
        /// is kept until then.
        /// </summary>
        private IXVideoLink[] fullscreenVLinks = new IXVideoLink[2];
        private int currFullscreenLinkIdx = 1;

        /// <summary>
        /// One compositor sync group value bound to a single encoder URI and frame rate, with a
        /// count of the contents currently using it. SyncGroupValue is fixed at construction; Reset
        /// only clears the binding and the count.
        /// </summary>
        private class CompositorSyncGroup
        {
            private Uri encoderHostUri;
            private NativeMethods.Xmsl_FrameRate xmslFrameRate;

            public CompositorSyncGroup(uint syncGroupValue)
            {
                SyncGroupValue = syncGroupValue;
                Reset();
            }

            public uint SyncGroupValue { get; private set; } = uint.MaxValue;

            public uint RefCount { get; set; }

            public void Reset()
            {
                RefCount = 0;
                xmslFrameRate = default;
                encoderHostUri = null;
            }

            /// <summary>
            /// Decides whether the content may join this group, binding the group when it is free.
            /// Only network content (net channel enabled or global net parameters set) can join. A
            /// group with no URI or a zero RefCount adopts the content's encoder URI and frame
            /// rate. A bound group accepts only the same encoder whose frame rate passes
            /// PpmCompare. A different encoder gives false. RefCount is not changed here; the
            /// caller increments it.
            /// </summary>
            public bool TrySync(XMediaContent content)
            {
                var ret = false;
                if (content.NetChannelEnabled || content.GlobalDeviceNetChannelParameters != null)
                {
                    if (encoderHostUri == null || RefCount == 0) // Active the switch to new encoder URL
                    {
                        encoderHostUri = content.StreamContent.EncoderUri;
                        xmslFrameRate = content.FrameRate;
                        ret = true;
                    }
                    else if (encoderHostUri == content.StreamContent.EncoderUri) // when encoder does not change,
                    {                                                            // perform re-config.
                        var currentRate = xmslFrameRate.AsDouble();
                        var newRate = content.FrameRate.AsDouble();
                        // At least one rate must exceed 1 fps; two rates of 0 or 1 would otherwise
                        // compare as equal. For example, a bound rate of 0 and a new rate of 0
                        // throw instead of syncing.
                        if (currentRate > 1 || newRate > 1)
                            ret = currentRate.PpmCompare(newRate, FrameRateTolerance);
                        else
                            throw new Exception("Invalid FrameRate in SyncGroup!");
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Audio/video sync group equals the output index itself; the base value is 0.
        /// </summary>
        public uint AudioVideoSyncGroup => OutputIdx;
        /// <summary>
        /// For OutputIdx 1 this is 9; the pool then uses 9, 13, 17, … up to 69.
        /// </summary>
        public uint CompositionSyncGroup => OutputIdx + CompositionBaseSyncGroup;
        internal global::Device.QUALETRO.LowLevelFrontEnd LowLevelFrontEnd { get; set; }

        /// <summary>
        /// Reports true if either the display link or the compositor parameters carry the
        /// low-latency flag. The setter keeps the two in step, and turning it on also sets a slice
        /// count of 1. Only the stored parameter structs change here.
        /// </summary>
        internal bool IsLowLatencyEnabled
        {
            get
            {
                return (displayLinkParam.m_uiActiveParams.HasFlag(NativeMethods.ModLinkVideoActiveParams.m_bLowLatency) ||
                       (exCompParameters.m_oCompositorParamEx.m_uiActiveParams.HasFlag(NativeMethods.CompositorExActiveParams.m_bLowLatency)));
            }
            set
            {
                if (value)
                {
                    displayLinkParam.m_uiActiveParams |= NativeMethods.ModLinkVideoActiveParams.m_bLowLatency;
                    exCompParameters.m_oCompositorParamEx.m_oLowLatency.m_uiSliceCount = 1;
                    exCompParameters.m_oCompositorParamEx.m_uiActiveParams |= NativeMethods.CompositorExActiveParams.m_bLowLatency;
                }
                else
                {
                    displayLinkParam.m_uiActiveParams &= ~NativeMethods.ModLinkVideoActiveParams.m_bLowLatency;
                    exCompParameters.m_oCompositorParamEx.m_uiActiveParams &= ~NativeMethods.CompositorExActiveParams.m_bLowLatency;
                }
            }
        }

        /// <summary>
        /// Highest pixel format among the current connections, with ABGR_8 as the starting point.
        /// UpdateAutoVideoMode compares it with the display input format.
        /// </summary>
        internal Xmsl_PixelFormat HighestPixelFormat => PixelFormatHelper.EvaluateHighestPixelFormat(DefaultDisplayPixelFormat, curMediaConnections.Select(p => (IVideoConnection)p).ToList());

        /// <summary>
        /// Construction order matters. The display is created before UpdateDisplayInformation
        /// queries it. VideoMode, PixelFormat and BackGroundColor are set before
        /// GetNewCompositorParam reads them. OutputIdx is set before the sync group values are
        /// derived from it. The compositor exists before the links and the drawing board that
        /// target it.
        /// </summary>
        public LocalDisplayOutput(
            Funq.Container container,
            uint outputIdx,
            PipelineController controller)
        {
            var deviceContext = container.TryResolve<IDeviceContext>();
            deviceContext?.AddLog($"LocalDisplayOutput[{outputIdx}]: initialization begins");

            XSession = container.TryResolve<XSession<ISV2Architecture>>();
            LowLevelFrontEnd = container.TryResolve<global::Device.QUALETRO.LowLevelFrontEnd>();

            OutputIdx = outputIdx;
            pipelineCtrl = controller;
            timeProvider = controller.TimeProvider;

            // Create display and compositor modules
            {
                var displayParams = new NativeMethods.Xmsl_DisplayParam()
                {
                    m_oParamHdr = new NativeMethods.Xmsl_ModuleParamHdr()
                    {
                        m_eType = NativeMethods.Xmsl_ModuleType.Dst_Display,
                    },
                    m_eInPixelFormat = DefaultDisplayPixelFormat,
                    m_eOutPixelFormat = (Xmsl_PixelFormat)(-1), // Autonomous pixel format
                    m_uiPortIndex = outputIdx
                };
                display = XSession.Create<IXDisplay, NativeMethods.Xmsl_DisplayParam>(displayParams, $"DisplayOutput[{OutputIdx}].display", (int)OutputIdx);
            }
            // Also sets currentVideoMode and PixelFormat. The returned frame size becomes the
            // drawing board's area.
            var currVidMode = UpdateDisplayInformation(); // Assumes the display is created

            // Plain assignment rather than OR, so background screen is the only extended flag at
            // start. GetTargetFrameRate relies on this flag to treat the compositor as driven by
            // its top source.
            exCompParameters.m_oCompositorParamEx.m_uiActiveParams = NativeMethods.CompositorExActiveParams.m_bUseBackgroundScreen;

            BackGroundColor = new NativeMethods.Xmsl_ArgbPixel { Alpha = 0x01, Red = 0x00, Green = 0x00, Blue = 0x00 };
            compositor = XSession.Create<IXCompositor, NativeMethods.Xmsl_CompositorParam>(GetNewCompositorParam(), $"DisplayOutput[{OutputIdx}].compositor");
            // Must be applied before the compositor starts, so it is done right after creation.
            compositor.SetExtendedParametersBeforeStart(exCompParameters);
            // Creates all 16 CompositorSyncGroup objects, since CompositionSyncGroup is now
            // defined.
            ResetCompositorSyncGroups();

            // Setup display link
            displayLinkParam = new NativeMethods.Xmsl_ModLinkVideoParam()
            {
                m_oHdr = new NativeMethods.Xmsl_ModLinkParamHdr()
                {
                    m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Video,
                },
                m_uiActiveParams = NativeMethods.ModLinkVideoActiveParams.m_bDisplayFlags,
                m_uiSyncGroupId = AudioVideoSyncGroup
            };
            // Created with no source or destination. Enable connects it.
            displayLink = XSession.CreateVideoLink(displayLinkParam);
            displayLink.Name = $"DisplayOutput[{outputIdx}].displayLink";
            
            // Setup OSD and loopback link
            // This link is always CONNECTED to the compositor either for bypassing or displaying OSD
            var loopbackLinkParam = new NativeMethods.Xmsl_ModLinkVideoParam()
            {
                m_oHdr = new NativeMethods.Xmsl_ModLinkParamHdr()
                {
                    m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Video,
                },
                m_uiActiveParams = NativeMethods.ModLinkVideoActiveParams.m_bSyncGroupId | NativeMethods.ModLinkVideoActiveParams.m_bZOrder,
                m_uiZOrder = ZOrder.OutputMasterZOrder
            };
            loopbackLink = XSession.CreateVideoLink(loopbackLinkParam);
            loopbackLink.Name = $"DisplayOutput[{outputIdx}].loopbackLink";

            // This always must be configured independent of the display's output
            // Set this Local Video Out's master compositor's fallback display link
            SetupFullscreenLinks();

            // Setup fallback (master) layer (onto the destination's master compositor).
            SetupCompFallbackMaster();

            // Setup OSD (onto the OSD compositor) and this DisplayOutput's master compositor.
            // When OSD compositor is bypassed, OSD layer is hidden (not drawn).
            // Constructor assigns the board's DwgRectBoundary: current DwgArea (full screen) or PresentWindow. 
            var displaySize = currVidMode;
            dwgBoard = new DwgBoard(XSession);
            // The board is placed on the compositor at its dedicated port and z-order.
            dwgBoard.Initialize(displaySize, $"OSD[{OutputIdx}]", compositor, CompositorPortsMgr.DwgBoardPortIndex, ZOrder.DwgBoardZOrder);
            dwgBoard.SetDwgItems(dwgBoardItems);

            deviceContext?.AddLog($"LocalDisplayOutput[{outputIdx}]: initialization ends");
        }

        /// <summary>
        /// The finalizer passes false, which only marks the object disposed. Native modules and
        /// links are released only through Dispose().
        /// </summary>
        ~LocalDisplayOutput()
        {
            Dispose(false);
        }

        public IXSession XSession { get; set; }
        // ReSharper disable once InconsistentNaming
        public Xmsl_VideoMode VideoMode => currentVideoMode;
        public bool IsEnabled => displayLink?.IsConnected ?? false;
        /// <summary>
        /// Null while no display module exists.
        /// </summary>
        public IEnumerable<NativeMethods.Xmsl_VideoParameters> SupportedVideoParameters => display?.GetSupportedVideoParams();
        public Xmsl_PixelFormat PixelFormat { get; private set; }
        public NativeMethods.Xmsl_ArgbPixel BackGroundColor { get; private set; }

        public uint OutputIdx { get; private set; }

        /// <summary>
        /// Without a configured label, the 1-based letter form is used: OutputIdx 0 gives "A1".
        /// </summary>
        public string DeviceLabel => VideoOut?.Settings?.DeviceLabel ?? $"A{OutputIdx + 1}";

        public IXCompositor Compositor => compositor;

        public IXDisplay Display => display;

        public LocalVideoOut VideoOut { get; private set; }

        public bool MonitorPlugged { get; private set; }

        public bool IsHDCPCapable { get; private set; }

        public Xmsl_VideoMode RecommendedVideoMode { get; private set; }

        public uint VideoOutLatency { get; private set; }
        public bool IsVideoOutLatencyOptimal { get; private set; }

        public static NativeMethods.Xmsl_FrameRate GetDefaultDwgFrameRate()
        {
            // 30 fps, expressed as 30/1.
            return new NativeMethods.Xmsl_FrameRate(30, 1);
        }

        public bool IsClone()
        {
            return clonedOutputIndex != null;
        }

        public bool IsCloneOf(uint masterIdx)
        {
            // True only while cloning and only for that exact master index.
            return clonedOutputIndex != null && clonedOutputIndex == masterIdx;
        }

        /// <summary>
        /// Clones take the master's compositor from the controller's output list, indexed by the
        /// master output index.
        /// </summary>
        public IXCompositor GetSourceCompositor()
        {
            IXCompositor sourceCompositor = compositor;
            if (IsClone())
                sourceCompositor = pipelineCtrl.LocalVideoOutputs[(int)clonedOutputIndex].compositor;
            return sourceCompositor;
        }

        public bool IsFullscreenMode()
        {
            return fullscreenConnection != null;
        }

        public bool IsFullscreen(VideoConnection vidConnection)
        {
            // Compared by reference. Two nulls give false because IsFullscreenMode must also hold.
            return fullscreenConnection == vidConnection && IsFullscreenMode();
        }

        /// <summary>
        /// Decides whether the compositor is driven by display loopback rather than by one stream.
        /// Two or more connections always need loopback. With one connection that has current
        /// content, loopback is skipped if the stream already matches the output pixel format and
        /// frame size with a plain NoScale panel, or if its frame rate is below the compositor's.
        /// For example, a 1920x1080 stream in the output's pixel format on a 1080p output with
        /// NoScale gives false. No connections, or no content, also gives false.
        /// </summary>
        public bool IsLoopbackEn()
        {
            if (curMediaConnections.Count > 1)
                return true;
            var curContent = curMediaConnections.FirstOrDefault()?.Media?.XStream?.CurrContent;
            if ((curMediaConnections.Count == 1) && (curContent != null))
            {
                var panel = curMediaConnections.First().VideoPanel;
                curContent.GetStreamParameters(out var streamVidMode, out var streamPixelFmt);
                var isMatched = streamPixelFmt == PixelFormat &&
                                streamVidMode.m_oFrameSize == currentVideoMode.m_oFrameSize &&
                                panel.Settings == new VideoPanelSettings
                                {
                                     ScalingType = ScalingType.NoScale 
                                };
                if (isMatched ||
                    curContent.FrameRate.AsDouble().PpmLessThanCompare(compositor.Parameters.m_oFrameRate.AsDouble(), ToleranceSingleStreamLoopbackFPS))
                {
                    return false;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// uint.MaxValue means no port index was free. It is logged here and returned, so the
        /// caller must check for it.
        /// </summary>
        public uint AcquireStreamDstPortIndex()
        {
            var ret = uint.MaxValue;
            lock (this)
            {
                ret = portsMgr.AcquireStreamDstPortIndex();
            }
            if (ret == uint.MaxValue)
                Log.Error($"DisplayOutput[{OutputIdx}]: Exhausted Destination Port Indices!");
            return ret;
        }

        public void ReleaseStreamDstPortIndex(int index)
        {
            lock (this)
            {
                portsMgr.ReleaseStreamDstPortIndex(index);
            }
        }

        /// <summary>
        /// On plug, the monitor data is refreshed. If a LocalVideoOut is assigned, cloning and low
        /// latency are also dropped, the display sync group is recomputed and settings are
        /// reapplied for the new monitor. On unplug, the monitor data returns to its empty defaults
        /// and the recommended mode falls back to the first supported mode.
        /// </summary>
        public void MonitorHotPlugDetected(bool isPlugged)
        {
            if (isPlugged)
            {
                GetMonitorInfo(isPlugged);
                if (VideoOut != null)
                {
                    MarkDetachClone();
                    IsLowLatencyEnabled = false;
                    ApplyVideoSyncGroup();
                    UpdateSettings();
                }
            }
            else
            {
                MonitorPlugged = false;
                MonitorManufacturer = string.Empty;
                MonitorModel = string.Empty;
                HdmiRev = "N/A";
                // With an empty mode list, FirstOrDefault yields the default struct, so the
                // recommended mode is all zeros.
                RecommendedVideoMode = SupportedVideoParameters.FirstOrDefault().m_oMode;
                MonitorEdid = new byte[0];
                IsHDCPCapable = false;
            }
        }

        /// <summary>
        /// Handles only events from this compositor on the port of the fullscreen link now in use.
        /// Once that link shows its first frame, the alternate link is disconnected.
        /// </summary>
        public void FirstFrameReady(XMSLFirstFrameReadyEventArgs evt)
        {
            if (((nint)evt.ModuleHandle == compositor.Handle) &&
                (evt.InputIndex == CompositorPortsMgr.FullscreenPortIndices[currFullscreenLinkIdx]))
            {
                var UnusedLinkIdx = (currFullscreenLinkIdx == 0) ? (1) : (0);
                if (fullscreenVLinks[UnusedLinkIdx].IsConnected)
                    fullscreenVLinks[UnusedLinkIdx].Disconnect();
            }
        }

        public void UpdateLatencyStat(XmslLatencyStatEventArgs args)
        {
            VideoOutLatency = args.LatencyUSec;
            IsVideoOutLatencyOptimal = args.OptimalPipeline;
        }

        /// <summary>
        /// First of two phases when configuration changes. Low latency, cloning and fullscreen are
        /// reset on every call. With no layout, no module or a disabled module, the links are
        /// disconnected and every connection is removed from its media. Otherwise the connections
        /// are rebuilt from the layout's panels. VideoOut is stored here, and FinalizeApplyChanges
        /// checks it, so this call must come first.
        /// </summary>
        public void BeginApplyChanges(LocalVideoOut localVidOutModule)
        {
            IsLowLatencyEnabled = false;
            var videoLayout = localVidOutModule?.In as VideoLayout;
            VideoOut = localVidOutModule;
            MarkDetachClone();
            ResetFullScreenMode();
            if ((videoLayout == null) ||
                (localVidOutModule == null) ||
                (!localVidOutModule.Settings.Enable))
            {
                Disable();

                foreach (var connection in curMediaConnections)
                {
                    connection.Media.RemoveConnection(connection);
                }

                curMediaConnections.Clear();
            }
            else
            {
                UpdatePipeline(videoLayout);
                UpdateSettings();
            }
        }

        /// <summary>
        /// Second phase: chooses the display sync group, reapplies settings, tells every connected
        /// media that the display changed, and connects the links. If VideoOut or the module is
        /// missing or disabled, the output is disabled instead.
        /// </summary>
        public void FinalizeApplyChanges(LocalVideoOut localVidOutModule)
        {
            if ((VideoOut != null) &&
                (localVidOutModule != null) &&
                (localVidOutModule.Settings.Enable))
            {
                ApplyVideoSyncGroup();
                UpdateSettings();
                OnDisplayChanged();
                Enable();
            }
            else
            {
                Disable();
            }
        }

        /// <summary>
        /// Connects the links for the current mode. A display link still attached to a different
        /// compositor, as after cloning starts or stops, is disconnected first so it can be
        /// reconnected to the right source. Without cloning, the compositor is driven either by
        /// loopback (fallback link dropped) or by the fallback source (loopback dropped). When
        /// cloning, the display shows the master's compositor and this output's own inputs are all
        /// disconnected.
        /// </summary>
        public void Enable()
        {
            var source = GetSourceCompositor();
            if (displayLink.IsConnected && displayLink.Source != source)
                displayLink.Disconnect();

            if (!IsClone())
            {
                var loopback = IsLoopbackEn();
                if (loopback)
                {
                    if (!loopbackLink.IsConnected)
                    {
                        Log.Info($"DisplayOut[{OutputIdx}]: Compositor is driven by " + (loopback ? "the output (loopback)" : "1 source stream."));

                        // The display feeds the compositor's loopback port, so output timing paces
                        // the composition.
                        loopbackLink.Connect(display, compositor, CompositorPortsMgr.OutputLoopbackPortIndex);
                    }

                    if (fallbackMasterVideoLink.IsConnected)
                        fallbackMasterVideoLink.Disconnect();
                }
                else
                {
                    if (loopbackLink.IsConnected)
                        loopbackLink.Disconnect();

                    if (!fallbackMasterVideoLink.IsConnected)
                        fallbackMasterVideoLink.Connect();
                }

                if (!displayLink.IsConnected)
                {
                    Log.Debug($"DisplayOutput[{OutputIdx}]: DisplayCompositorParams = {displayLink.Parameters}");
                    displayLink.Connect(source, display);
                }
            }
            else
            {
                if (!displayLink.IsConnected)
                {
                    Log.Debug($"Cloning this DisplayOutput[{OutputIdx}] from Displayoutput[{clonedOutputIndex.Value}]: DisplayCompositorParams = {displayLink.Parameters}");
                    displayLink.Connect(source, display);
                }

                if (loopbackLink.IsConnected)
                    loopbackLink.Disconnect();

                if (fallbackMasterVideoLink.IsConnected)
                    fallbackMasterVideoLink.Disconnect();
            }
        }

        /// <summary>
        /// Disconnects all three links, then asks the controller to redraw the on-screen view so
        /// labels reflect the disabled output.
        /// </summary>
        public void Disable()
        {
            if (displayLink.IsConnected)
                displayLink.Disconnect();

            if (loopbackLink.IsConnected)
                loopbackLink.Disconnect();

            if (fallbackMasterVideoLink.IsConnected)
                fallbackMasterVideoLink.Disconnect();

            pipelineCtrl.RedrawOSDView();
        }

        /// <summary>
        /// Periodic refresh. The fallback source is settled before low latency is evaluated, and
        /// stats are sampled last.
        /// </summary>
        public void Update()
        {
            UpdateFallbackMaster();
            UpdateLowLatency();
            UpdateAutoVideoMode();
            UpdateOSD();
            UpdateOverloadedStat();
        }

        /// <summary>
        /// Cloning is accepted only when the master's video mode and pixel format equal this
        /// output's. The display link is rewired later by Enable through GetSourceCompositor.
        /// </summary>
        public void TryCloneMode(uint masterOutputIndex)
        {
            var canClone = CheckCloneVideoMode(masterOutputIndex);
            if (canClone)
            {
                Log.Info($"Output[{OutputIdx}]: will clone composition of master Ouput[{masterOutputIndex}].");
                var srcCompo = pipelineCtrl.LocalVideoOutputs[(int)masterOutputIndex].Compositor;
                if (displayLink.IsConnected && displayLink.Source != srcCompo)
                    forceUpdateOSD = true;
                clonedOutputIndex = masterOutputIndex;
            }
        }

        /// <summary>
        /// Clears the clone state. If the connected display link is not fed by this output's own
        /// compositor, forceUpdateOSD is set.
        /// </summary>
        public void MarkDetachClone()
        {
            if (clonedOutputIndex != null)
            {
                Log.Info($"Output[{OutputIdx}]: cloning will be detached from master Output[{clonedOutputIndex.Value}].");
                clonedOutputIndex = null;
            }
            if (displayLink.IsConnected && displayLink.Source != compositor)
                forceUpdateOSD = true;
        }

        /// <summary>
        /// Only the fullscreen link currently in use is disconnected. The alternate one is left to
        /// FirstFrameReady.
        /// </summary>
        public void ResetFullScreenMode()
        {
            if (fullscreenConnection != null)
            {
                Log.Info($"Reset FullScreenPanel[{OutputIdx}].");
                fullscreenConnection = null;
                pipelineCtrl.RedrawOSDView(true);
            }
            var idx = currFullscreenLinkIdx;
            if (fullscreenVLinks[idx].IsConnected)
                fullscreenVLinks[idx].Disconnect();
        }

        /// <summary>
        /// Groups are tried in array order, and the first whose TrySync accepts the content wins
        /// and gains a reference. A group with a zero RefCount accepts any network content.
        /// Non-network content, or content no group accepts, returns null.
        /// </summary>
        public uint? AcquireCompositorSyncGroup(XMediaContent content)
        {
            uint? ret = null;
            // This lock not required at the moment since this *member is 
            // accepting calls from one thread (the XLib one) overall currently.
            if (content.NetChannelEnabled || content.GlobalDeviceNetChannelParameters != null)
            {
                lock (syncGroupsMutex)
                {
                    foreach (var grp in syncGroupsArray)
                    {
                        if (grp.TrySync(content))
                        {
                            ret = grp.SyncGroupValue;
                            grp.RefCount++;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// First throws if no group has this value. Releasing a group already at zero throws. A
        /// group at zero keeps its old URI and rate, but TrySync treats it as free.
        /// </summary>
        public void ReleaseCompositorSyncGroup(uint syncGroupValue)
        {
            lock (syncGroupsMutex)
            {
                var found = syncGroupsArray.First(p => p.SyncGroupValue == syncGroupValue);
                if (found.RefCount == 0)
                    throw new Exception("Invalid releases of syncgroup.");
                else found.RefCount--;                     
            }
        }

        #region Implementation
        private void OnDisplayChanged()
        {
            foreach (var connection in curMediaConnections)
            {
                /// <summary>
                /// Refresh graphic board resources connected to a
                /// display.
                /// It is mainly to estimate area of shrinking.
                /// </summary>
                connection.Media.OnConfigurationChanged();
            }
        }

        /// <summary>
        /// The fallback drawing runs and feeds the compositor only when nothing else drives it.
        /// That means not cloning, not in loopback, and no connection whose stream has started
        /// without error. For example, one connection whose stream is in error on a non-clone
        /// output without loopback starts the fallback.
        /// </summary>
        private void UpdateFallbackMaster()
        {
            var noConnectedSources = IsClone() ||
                                     IsLoopbackEn() ||
                                     curMediaConnections.Any(p => !p.Media.XStream.IsInError && p.Media.XStream.Started);
            if (!noConnectedSources)
            {
                if (!fallbackMaster.IsStarted)
                    fallbackMaster.Start();
                if (!fallbackMasterVideoLink.IsConnected)
                    fallbackMasterVideoLink.Connect();
            }
            else
            {
                if (fallbackMaster.IsStarted)
                    fallbackMaster.Stop();
                if (fallbackMasterVideoLink.IsConnected)
                    fallbackMasterVideoLink.Disconnect();
            }
        }

        /// <summary>
        /// Chooses the speaker image: none when the setting is off, otherwise muted or playing when
        /// audio is connected, and the no-audio image when it is not. The board is redrawn only
        /// when the image, the enable state or forceUpdate differs. Clones keep the board disabled.
        /// An audio output with the same index must exist, or First throws.
        /// </summary>
        private void UpdateOSD(bool forceUpdate = false)
        {
            var displayAudioInfoEnable = pipelineCtrl.PipelineSettings.Settings.DisplayAudioIconOnScreen;
            var localAudio = pipelineCtrl.LocalAudioOutputs.First(aud => aud.OutputIdx == OutputIdx);
            var audioStatuMuted = localAudio.AudioInfo.m_bMuted;
            var audioStatusConnected = localAudio.IsAudioConnected();

            string audioIconFilenameToShow;
            if (displayAudioInfoEnable == false)
            {
                audioIconFilenameToShow = null;
            }
            else if (audioStatusConnected)
            {
                audioIconFilenameToShow = audioStatuMuted ? "speaker_muted.png" : "speaker_audio.png";
            }
            else
            {
                audioIconFilenameToShow = "speaker_noaudio.png";
            }

            var state = displayAudioInfoEnable && !IsClone();

            var dwgItemSpeaker = dwgBoardItems[0];
            if (audioIconFilenameToShow != dwgItemSpeaker.ImageFileName || forceUpdate || state != dwgBoard.IsEnabled)
            {
                Log.Debug($"OSD[{OutputIdx}]: DisplayAudioIcon={displayAudioInfoEnable}: AudioConnected={audioStatusConnected}, AudioMuted={audioStatuMuted}");

                dwgItemSpeaker.ImageFileName = audioIconFilenameToShow;
                dwgBoard.UpdateDrawing(state);

            }
        }

        /// <summary>
        /// Low latency is used only when a single real-time stream qualifies and no audio output
        /// plays that stream. A change of state disables the output, flips both parameter sets,
        /// reapplies settings and redraws the view. Each call then gives every connection the
        /// eligibility result and reconnects it, and audio outputs playing the stream are told
        /// about it too.
        /// </summary>
        private void UpdateLowLatency()
        {
            // condition for enabling low-latency mode to be present if:
            // - Source is a file
            //     - file is a low latency file
            // - display native resolution exactly matches the file video resolution
            // - display refresh rate exactly matches the file video rate
            // - OSD shall not be rendered

            bool IsStreamEligibleForLowLatencyMode(out XStream xstream)
            {
                // Stays null when eligibility fails early, so the audio query below then matches
                // outputs using a null stream.
                xstream = null;
                // feature only in real-time
                if (pipelineCtrl.IsOSDEnabled || display.Handle == 0)
                    return false; // OSD shall not be rendered

                // A stream is taken only when there is exactly one connection.
                var connection = (curMediaConnections.Count == 1) ?
                    curMediaConnections[0]?.Media?.XStream : null;
                if (connection == null)
                    return false; // Source is a file

                xstream = connection;

                // The controller can veto low latency for this output.
                if (!pipelineCtrl.IsLowLatencyCompatible(this))
                    return false;

                if ((xstream?.IsLowLatency) != true)
                    return false; // file is a low latency file

                // The display's refresh rate must match the stream's rate within the frame-rate
                // tolerance.
                display.GetDisplayVideoParameters(out var dspVideoPartams);
                xstream.GetStreamParameters(out var vidMode, out var _);

                var displayRate = dspVideoPartams.m_oMode.m_oFrameRate.AsDouble();
                var streamRate = vidMode.m_oFrameRate.AsDouble();

                var isEqual = false;
                if (displayRate > 1 || streamRate > 1) // avoid both values being 0, thus identical
                    isEqual = displayRate.PpmCompare(streamRate, FrameRateTolerance);

                return isEqual; // display refresh rate exactly matches the file video rate
            }

            var isActive = IsStreamEligibleForLowLatencyMode(out var xstream);

            // audio outputs playing the low latency stream
            var lowLatencyAudios = pipelineCtrl.LocalAudioOutputs.Where(aud => aud.UseStream(xstream));

            // when audio is attached to the low latency stream, switch back to normal
            var enableLowLatency = isActive && lowLatencyAudios.Count() == 0;
            // XOR is true only when the current and wanted states differ, so the output is rebuilt
            // only on a real change.
            if (IsLowLatencyEnabled ^ enableLowLatency)
            {
                Disable();
                IsLowLatencyEnabled = enableLowLatency;
                UpdateSettings();

                // Lazy approach to update the OSD labels, when this display
                // gets disabled.
                pipelineCtrl.RedrawOSDView();
            }

            foreach (var connection in curMediaConnections)
            {
                if (connection.IsLowLatencyEnabled != isActive)
                {
                    connection.IsLowLatencyEnabled = isActive;
                }
                connection.Reconnect(); // see comment in SetVideoSyncGroupIdx()
            }

            foreach (var audLink in lowLatencyAudios)
                audLink.UpdateLowLatency(isActive);
        }

        /// <summary>
        /// Clone compatibility means exactly equal video mode and pixel format on both outputs. The
        /// result is logged.
        /// </summary>
        private bool CheckCloneVideoMode(uint masterOutputIndex)
        {
            var isMatched = false;
            var mode = pipelineCtrl.LocalVideoOutputs[(int)masterOutputIndex].VideoMode;
            var pixFmt = pipelineCtrl.LocalVideoOutputs[(int)masterOutputIndex].PixelFormat;
            isMatched = (mode == VideoMode && pixFmt == PixelFormat);
            var match = isMatched ? "MATCH" : "DON'T MATCH";
            Log.Debug($"Clone candidate Vout[({OutputIdx}): Mode={VideoMode}, PixFmt={PixelFormat}] {match} Master candidate Vout[({masterOutputIndex}): Mode={mode}, PixFmt={pixFmt}].");
            return isMatched;
        }

        /// <summary>
        /// Always stores the value and returns whether it changed. A change is logged, with null
        /// reported as disabled.
        /// </summary>
        private bool SetVideoSyncGroupIdx(uint? value)
        {
            var ret = videoOutSyncGroupIdx != value;
            /// <summary>
            /// This comparison does not take into account the following
            /// use case: The user has two screen for the session, 1) HDMI screen and 2) IP display.
            /// Suppose the user sets the auto change resolution: When the refesh rate of display is updated,
            /// the software will automatically change the resolution of image. Therefore, we need
            /// to update the display sync group to the new one. However, if the IP display does not sync, HDMI
            /// screen hangs because two screens should have the same sync group.
            /// To resolve this user case, we reconnect display link to display again.
            /// </summary>
            if (ret)
            {
                var valueText = value.HasValue ? $"Enabled,Id={value.Value}." : "Disabled.";
                Log.Info($"Output[{OutputIdx}]: will use DisplayVideoSyncGroup={valueText}");
            }
            videoOutSyncGroupIdx = value;
            return ret;
        }

        /// <summary>
        /// Reads the display's current frame size, rate and pixel format into the cached mode and
        /// PixelFormat, and returns the frame size.
        /// </summary>
        private NativeMethods.Xmsl_Size UpdateDisplayInformation()
        {
            display.GetVideoFrameInfo(out var frameSize, out var frameRate, out var pixelFormat);

            currentVideoMode.m_oFrameSize = frameSize;
            currentVideoMode.m_oFrameRate = frameRate;
            PixelFormat = pixelFormat;
            Log.Debug($"VideoMode[{OutputIdx}]={currentVideoMode}, PixelFormat={PixelFormat}");
            return frameSize;
        }

        /// <summary>
        /// Without a LowLevelFrontEnd, the fields get empty strings, "N/A", an empty EDID and no
        /// HDCP. The low-level plugged state is only logged; MonitorPlugged takes the argument.
        /// </summary>
        private void GetMonitorInfo(bool isPlugged)
        {
            var monitorManufacturer = string.Empty;
            var monitorModel = string.Empty;
            var connectorRev = "N/A";
            var edid = new byte[0];
            bool isHdcp = false;
            if (LowLevelFrontEnd != null)
            {
                var voutId = new NativeMethods.Xmsl_VoutId()
                {
                    // hardcoded type for v4L2 VO
                    m_eVoutType = NativeMethods.Xmsl_VoutType.XmslVoutType_Display,
                    m_uiVoutIndex = OutputIdx
                };
                LowLevelFrontEnd.GetVideoOutputInformation(voutId, out var pluggedState, out monitorModel, out monitorManufacturer,
                    out var monitorIdentifier, out var edidLength, out edid, out isHdcp);

                // A zero EDID length forces an empty array whatever the call returned.
                if (edidLength == 0)
                    edid = new byte[0];
                
                connectorRev = LowLevelFrontEnd.GetVoutConnectorRev(voutId);
                Log.Debug($"LowLevel OutputInfo[{OutputIdx}], connectorRev[{connectorRev}]: Plugged[{pluggedState}]");
            }
            MonitorPlugged = isPlugged;
            MonitorManufacturer = monitorManufacturer;
            MonitorModel = monitorModel;
            HdmiRev = connectorRev;
            MonitorEdid = edid;
            IsHDCPCapable = isHdcp;
        }

        /// <summary>
        /// Reconfigures the output when a better-fitting mode for the single source is found, or
        /// when the highest pixel format is enforced and differs from the display input format. In
        /// that case settings are reapplied, the view is redrawn and every connection is
        /// reconnected. Nothing happens without a configured LocalVideoOut.
        /// </summary>
        private void UpdateAutoVideoMode()
        {
            if (VideoOut?.Settings == null)
            {
                return;
            }

            // Condition for automatic output video resolution/rate configuration:
            // ALL the following output pipeline conditions MUST be met:
            // - only 1 video source
            // - the source video filters are not "video overlay" (= windows layouts 0,0,1,1)
            // - user has configured this display as MatchSourceResolutionWhenPossible
            var noVideFilterStates = TryMatchResolutionSingleStream(out var videoParams);
             
            // A found mode triggers a change unless the display already forces exactly those
            // parameters.
            var doVideoParamChange = noVideFilterStates &&
                ( // avoid changing from/to "force (=model-drive=)" <--> "auto (=adaptive-to-source=)" mode
                 !display.Parameters.m_bForceVideoParams ||
                 // if model-drive mode, do not overwe model-drive/it if "searched" mode == configured values
                 display.Parameters.m_oVideoParams != videoParams
                );

            // force output video mode to highest resolution
            var pixelFormatModeOperation = VideoOut.Settings.PixelFormatModeOperation;
            var overridePixFormat = (pixelFormatModeOperation == PixelFormatModeOperation.EnforceHighest) &&
                                    !((display.Parameters.m_eInPixelFormat == HighestPixelFormat));

            if (doVideoParamChange || overridePixFormat)
            {
                UpdateSettings();
                pipelineCtrl.RedrawOSDView();

                // reconnect video, 
                // if resolution changes "on-the-fly", the compositor stops
                // if it is not disconnect and link again
                foreach (var connection in curMediaConnections)
                {
                    connection.Reconnect();
                }
            }
        }

        /// <summary>
        /// Searches the display's modes for one that fits a single full-window source. Candidates
        /// are connections whose panel layout is the default rectangle and whose media has a
        /// current module. The search runs only when the layout asks for it and exactly one
        /// candidate exists that reports frame info. Modes that fit both size and frame rate are
        /// preferred, then modes that fit size only. Returns false with default parameters when
        /// nothing fits.
        /// </summary>
        private bool TryMatchResolutionSingleStream(out NativeMethods.Xmsl_VideoParameters videoParams)
        {
            var found = false;
            videoParams = default;

            // shortcut ...
            var modules = curMediaConnections
                .Where(c => c.VideoPanel != null)
                .Where(c => (c.VideoPanel.Settings.LayoutRect ?? RectangleDouble.Default) == RectangleDouble.Default)
                .Select(p => p.Media?.CurrXModule)
                .Where(p => p != null);

            var settings = VideoOut;
            if (matchSourceResolutionWhenPossible && modules.Count() == 1)
            {
                if (modules.First() is IXVideoFrameInformable informable && settings != null)
                {
                    var displayMode = settings?.Settings?.OrigLayoutRect ?? RectangleDouble.Default;

                    informable.GetVideoFrameInfo(out var streamSize, out var streamFrameRate, out var pixelFormat);

                    // Sorted by pixel clock, highest first. The later OrderBy is stable, so pixel
                    // clock remains the last tie-breaker.
                    var availModes = SupportedVideoParameters
                        .OrderBy(p => -(long)p.m_uiPixelClock);

                    // Area to cover: layout size times stream size. A 0.5 x 0.5 layout with a
                    // 1920x1080 stream needs 960x540.
                    var sectionSize = new SizeDouble
                    {
                        Width = displayMode.Size.Width * streamSize.m_uiWidth,
                        Height = displayMode.Size.Height * streamSize.m_uiHeight
                    };

                    // Smallest excess area first, with each dimension's excess floored at 1, then
                    // closest frame rate with the gap floored at 1. For 960x540, a 1280x720 mode
                    // scores 320 × 180 = 57600, against 518400 for 1920x1080. For a 50 fps stream,
                    // 50 Hz scores 1 and 60 Hz scores 10.
                    IOrderedEnumerable<NativeMethods.Xmsl_VideoParameters> Reorder(IEnumerable<NativeMethods.Xmsl_VideoParameters> enumOfVals)
                    {
                        return enumOfVals
                            .OrderBy(p => Math.Max(1, p.m_oMode.m_oFrameSize.m_uiWidth - sectionSize.Width) *
                                                     Math.Max(1, p.m_oMode.m_oFrameSize.m_uiHeight - sectionSize.Height))
                            .ThenBy(p => Math.Max(1, Math.Abs(p.m_oMode.m_oFrameRate.AsDouble() - streamFrameRate.AsDouble())));
                    }
                    
                    IEnumerable<NativeMethods.Xmsl_VideoParameters> GetMatchingModes(Func<NativeMethods.Xmsl_VideoParameters, bool> predicate)
                    {
                        return Reorder(availModes.Where(predicate));
                    }

                    // Modes at least as large as the area and no slower than the stream minus the
                    // tolerance.
                    var matchingModes = GetMatchingModes(p => (p.m_oMode.m_oFrameSize.m_uiWidth >= sectionSize.Width) &&
                        (p.m_oMode.m_oFrameSize.m_uiHeight >= sectionSize.Height) &&
                        (p.m_oMode.m_oFrameRate.AsDouble() >= (streamFrameRate.AsDouble() * (1 - FrameRateTolerance))));
                    
                    // Size-only fallback: the source would be shown at the mode's rate instead.
                    var cropMatch = GetMatchingModes(p => (p.m_oMode.m_oFrameSize.m_uiWidth >= sectionSize.Width) &&
                        (p.m_oMode.m_oFrameSize.m_uiHeight >= sectionSize.Height));
                        
                    if (matchingModes.Any() || cropMatch.Any())
                    {
                        videoParams = matchingModes.Any() ? matchingModes.First() : cropMatch.First();
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// For each VideoPanel input, a decoder fed by a stream gets a media connection from the
        /// controller. A TextLine, or a decoder fed by anything else, throws; other inputs are
        /// skipped. Old connections with no new counterpart (same source module and same panel) are
        /// removed from their media before the list is replaced.
        /// </summary>
        private void UpdatePipeline(VideoLayout videoLayout)
        {
            // Match IModules -> MediaConnections 
            var newMediaConnectionList = new List<VideoConnection>();

            // Find matched mediaconnections and update it 
            if (videoLayout != null)
            {
                matchSourceResolutionWhenPossible = videoLayout.Settings.MatchSourceResolutionWhenPossible;
                foreach (var panel in videoLayout.Ins.Select(p => p as VideoPanel).Where(p => p != null))
                {
                    var input = panel.In;

                    if (input is TextLine textline)
                    {
                        throw new NotImplementedException("TextLine JalriTia implementation not done yet!");
                    }
                    if (input is global::QUALETRO.Types.Decoder.Decoder decoder)
                    {
                        if (decoder.In is IStream stream)
                        {
                            XMediaSequence media = null;
                            pipelineCtrl.RefMedia(decoder.In, ref media);
                            var connection = media.AddConnection(this, panel);
                            newMediaConnectionList.Add(connection);
                            // audio will attach to connections
                            connection.DisableAVSync();
                            // if a stream is being accessed now, when we reconnect the Decoder output,
                            // we want the loop function to restart. The problem is that the video
                            // connection is not active yet (we add it only in Decoder.SourceChanged),
                            // so we do that in here.
                            if (media.XStream?.CurrContent?.StreamContent.IsFileReader() ?? false)
                                media.XStream.RestartRequired = true;
                        }
                        else
                            throw new Exception("Un-expected/Invalid Decoder Pipeline In module: " + decoder.In?.ToString());
                    }
                }
            }

            // Remove (=disconnect) mediaconnctions that do not exist
            var removeGhosts = curMediaConnections
                .Where(c => !newMediaConnectionList.Exists(c2 => c2.Media.SourceModule.Equals(c.Media.SourceModule) && c2.VideoPanel == c.VideoPanel))
                .ToList();

            // Only connections with no match in the new list are removed here. Matched ones are
            // dropped from this list but not removed from their media.
            foreach (var connection in removeGhosts)
            {
                connection.Media.RemoveConnection(connection);
            }

            curMediaConnections = newMediaConnectionList;
        }

        /// <summary>
        /// Shares one display sync group among outputs of the same layout that run identical modes.
        /// The start index is the clone master's index when cloning, otherwise this output's port.
        /// Any lower-port, non-clone output with equal mode and pixel format lowers the index, so
        /// the lowest such port wins whatever the order of Outs. For example, output 1 matching
        /// output 0 uses 4 + 0 = 4. VideoOut must be set, and port indices index the controller's
        /// output list.
        /// </summary>
        private void ApplyVideoSyncGroup()
        {
            var syncIdx = IsClone() ? (int)clonedOutputIndex : VideoOut.PortIndex;
            var vl = VideoOut.In as VideoLayout;
            foreach (LocalVideoOut localVidOut in vl?.Outs ?? Enumerable.Empty<IModule>())
            {
                if (localVidOut.PortIndex < syncIdx)
                {
                    var cloned = pipelineCtrl.LocalVideoOutputs[localVidOut.PortIndex].IsClone();
                    var mode = pipelineCtrl.LocalVideoOutputs[localVidOut.PortIndex].VideoMode;
                    var pixFmt = pipelineCtrl.LocalVideoOutputs[localVidOut.PortIndex].PixelFormat;
                    if (mode == VideoMode && pixFmt == PixelFormat && !cloned)
                        syncIdx = localVidOut.PortIndex;
                }
            }

            var value = DisplayBaseSyncGroup + (uint)(syncIdx);
            SetVideoSyncGroupIdx(value);
        }

        /// <summary>
        /// Built from the cached video mode, pixel format and background color. These must be set
        /// before the call.
        /// </summary>
        private NativeMethods.Xmsl_CompositorParam GetNewCompositorParam()
        {
            var param = new NativeMethods.Xmsl_CompositorParam()
            {
                m_oParamHdr = new NativeMethods.Xmsl_ModuleParamHdr()
                {
                    m_eType = NativeMethods.Xmsl_ModuleType.Compositor,
                },
                m_oFrameSize = VideoMode.m_oFrameSize,
                m_oPixFmt = PixelFormat,
                m_oFrameRate = VideoMode.m_oFrameRate,
                m_oBkColor = BackGroundColor
            };
            return param;
        }

        /// <summary>
        /// Creates the 1x1, 15 fps drawing source and its link into the compositor's fallback port.
        /// Each is recreated only when it is missing or its parameters differ, so repeat calls keep
        /// existing objects. The drawing is started here; the link is only configured, and Enable
        /// or UpdateFallbackMaster connect it.
        /// </summary>
        private void SetupCompFallbackMaster()
        {
            // -- Standard "OUTPUT MASTER" ----
            // All supported ports of "Default" compositor have 2 shared attributes:
            // Source : DisplayOutput::fallbackMaster DRWG output
            // DestSyncGroup : 0 (Master board syncgroup - for all audio and video)
            // ZOrder : MASTER_ZORDER (Lowest, compositor renders base color if no video else)
            var fallbackMName = $"fallbackMaster{OutputIdx}";
            {
                // Adding fallback input to the default compositor to always guarantee compositor output.
                var param = new NativeMethods.Xmsl_DrawingParam()
                {
                    m_oParamHdr = new NativeMethods.Xmsl_ModuleParamHdr()
                    {
                        m_eType = NativeMethods.Xmsl_ModuleType.Src_Drawing
                    },
                    m_oFrameRate = new NativeMethods.Xmsl_FrameRate(15, 1),
                    m_oFrameSize = new NativeMethods.Xmsl_Size(1, 1)
                };
                if (fallbackMaster == null || !fallbackMaster.Parameters.Equals(param))
                {
                    fallbackMaster?.Dispose();
                    fallbackMaster = null;
                    fallbackMaster = XSession.Create<IXDrawing, NativeMethods.Xmsl_DrawingParam>(param, fallbackMName);
                    fallbackMaster.Start();
                }

                var videoParams = new NativeMethods.Xmsl_ModLinkVideoParam()
                {
                    m_oHdr = new NativeMethods.Xmsl_ModLinkParamHdr()
                    {
                        m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Video
                    },
                    m_uiActiveParams = NativeMethods.ModLinkVideoActiveParams.m_bStopSyncGroup |
                                       NativeMethods.ModLinkVideoActiveParams.m_bSyncGroupId |
                                       NativeMethods.ModLinkVideoActiveParams.m_bZOrder,
                    m_uiZOrder = ZOrder.FallbackMasterZOrder,
                };

                if (fallbackMasterVideoLink == null || !fallbackMasterVideoLink.Parameters.Equals(videoParams))
                {
                    fallbackMasterVideoLink?.Dispose();
                    fallbackMasterVideoLink   = null;
                    fallbackMasterVideoLink   = XSession.CreateVideoLink(videoParams);
                    fallbackMasterVideoLink.Name = fallbackMName + "Link";
                    fallbackMasterVideoLink.Source = fallbackMaster;
                    fallbackMasterVideoLink.Destination = compositor;
                    fallbackMasterVideoLink.DestinationPortIndex = CompositorPortsMgr.FallbackMasterPortIndex;
                }
            }
        }

        /// <summary>
        /// Both links share the same parameters except z-order, and each targets its own fullscreen
        /// port. Neither gets a source here.
        /// </summary>
        private void SetupFullscreenLinks()
        {
            var framLink0and1Param = new NativeMethods.Xmsl_ModLinkVideoParam()
            {
                m_oHdr = new NativeMethods.Xmsl_ModLinkParamHdr()
                {
                    m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Video
                },
                m_uiActiveParams = NativeMethods.ModLinkVideoActiveParams.m_bSyncGroupId |
                                   NativeMethods.ModLinkVideoActiveParams.m_bZOrder,
                m_uiZOrder = ZOrder.FullScreenLinksZOrder[0]
            };
            fullscreenVLinks[0] = XSession.CreateVideoLink(framLink0and1Param);
            fullscreenVLinks[0].Name = $"DisplayOutput[{OutputIdx}].fullscreenVLink[0]";
            fullscreenVLinks[0].DestinationPortIndex = CompositorPortsMgr.FullscreenPortIndices[0];

            framLink0and1Param.m_uiZOrder = ZOrder.FullScreenLinksZOrder[1];
            fullscreenVLinks[1] = XSession.CreateVideoLink(framLink0and1Param);
            fullscreenVLinks[1].Name = $"DisplayOutput[{OutputIdx}].fullscreenVLink[1]";
            fullscreenVLinks[1].DestinationPortIndex = CompositorPortsMgr.FullscreenPortIndices[1];
        }

        /// <summary>
        /// Creates any missing groups, then resets all of them. Group i gets CompositionSyncGroup +
        /// 4i; for OutputIdx 0 that is 8, 12, … , 68. Existing groups keep their values and lose
        /// their bindings and counts.
        /// </summary>
        private void ResetCompositorSyncGroups()
        {
            lock (syncGroupsMutex)
            {
                for (var i = 0; i < CompositorSyncGroupsCnt; i++)
                {
                    if (syncGroupsArray[i] == null)
                    {
                        syncGroupsArray[i] = new CompositorSyncGroup(CompositionSyncGroup + (uint)(i * 4));
                    }
                    syncGroupsArray[i].Reset();
                }
            }
        }

        /// <summary>
        /// Two causes of overload: video processing that cannot keep up, and a network source
        /// delivering below real time.
        /// </summary>
        public struct OverloadState
        {
            public bool IsVideoProcessingOverloaded { get; set; }

            public bool IsSourceSlowerThanRealtime { get; set; }

            public bool IsOverloaded => IsVideoProcessingOverloaded || IsSourceSlowerThanRealtime;
        }

        /// <summary>
        /// Built from the last stats walk. Overloaded network client modules count as a slow
        /// source, and any other overloaded module as processing overload.
        /// </summary>
        internal OverloadState OverloadCurrentState =>
            new OverloadState
            {
                IsVideoProcessingOverloaded = moduleStatsList.Any(p => p.IsOverLoaded && !(p.Module is IXNetClient)),
                IsSourceSlowerThanRealtime = moduleStatsList.Any(p => p.IsOverLoaded && (p.Module is IXNetClient)),
            };

        /// <summary>
        /// Samples module stats at most once every 3 seconds, measured from the display's last
        /// sample; a display with no entry yet is sampled at once. Nothing happens while the
        /// display has no handle. With no video connected, all samples are cleared so a rate is
        /// never computed across the gap. Entries not refreshed within 10 seconds are dropped after
        /// each walk.
        /// </summary>
        void UpdateOverloadedStat()
        {
            if ((Display?.Handle ?? 0) == 0) return;

            if (curMediaConnections.Count(p => p.IsVideoConnected) == 0)
            {
                moduleStatsList.ForEach(p => { ResetModuleLastStats(p.Module); });
            }

            var utcNow = timeProvider.UtcNow;
            if (GetModuleStatsElapsedSeconds(Display, utcNow, out var seconds))
            {
                if (seconds <= UpdateStatsThreshold.TotalSeconds)
                    return;
            }

            UpdateStatsInternals(utcNow);
            GarbageCollectStatsInternals(utcNow);
        }

        private static readonly TimeSpan StatsGarbageCollectThreshold = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan UpdateStatsThreshold = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Per-module record holding at most the two latest samples, from which a frame rate is
        /// estimated.
        /// </summary>
        private class ModuleStats
        {
            public IXModule Module { get; set; }

            public DateTime UpdateTime { get; internal set; }

            public bool IsOverLoaded { get; set; }

            /// <summary>
            /// Buffers per second between the two samples. For example, samples 1,000,000 µs apart
            /// whose counts differ by 60 give 60 fps. Null with fewer than two samples.
            /// </summary>
            public double? EstimatedFrameRate
            {
                get
                {
                    if (Stats.Count() > 1)
                    {
                        var timeDelta = 1e-6 * (Stats[1].m_uiTimeUsec - Stats[0].m_uiTimeUsec);
                        var frameDelta = Stats[1].m_uiBufferCount - Stats[0].m_uiBufferCount;
                        return frameDelta / timeDelta;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Clears the samples and the overload flag. The module and UpdateTime are kept.
            /// </summary>
            public void Reset()
            {
                Stats = Array.Empty<NativeMethods.Xmsl_ModuleStatsEx>();
                IsOverLoaded = false;
            }

            /// <summary>
            /// Only time, buffer count and byte count are copied. A sample not later than the
            /// previous one clears the history, so a restart yields no rate until a second sample
            /// arrives. Otherwise the previous sample and the new one are kept.
            /// </summary>
            public void Add(ref NativeMethods.Xmsl_ModuleStatsEx stat)
            {
                var add = new NativeMethods.Xmsl_ModuleStatsEx
                {
                    m_uiTimeUsec = stat.m_uiTimeUsec,
                    m_uiBufferCount = stat.m_uiBufferCount,
                    m_uiByteCount = stat.m_uiByteCount
                };

                if (Stats.Length > 0)
                {
                    var last = Stats[Stats.Length - 1];
                    if (last.m_uiTimeUsec >= add.m_uiTimeUsec)
                        Stats = Array.Empty<NativeMethods.Xmsl_ModuleStatsEx>();
                }

                if (Stats.Length >= 1)
                {
                    Stats = new[] { Stats.Last(), add};
                }
                else
                {
                    Stats = new[] { add };
                }
           }

            public NativeMethods.Xmsl_ModuleStatsEx[] Stats { get; set; } = Array.Empty<NativeMethods.Xmsl_ModuleStatsEx>();

            public double TargetFrameRate { get; internal set; }
        }

        private List<ModuleStats> moduleStatsList = new List<ModuleStats>();

        private ModuleStats GetModuleLastStats(IXModule module) =>
            moduleStatsList.FirstOrDefault(p => p.Module == module);

        private void ResetModuleLastStats(IXModule module)
        {
            var stats = GetModuleLastStats(module);

            stats?.Reset();
        }

        /// <summary>
        /// Creates the record on the first sample from a module, then appends the sample and stamps
        /// the time.
        /// </summary>
        private void SetModuleLastStats(IXModule module, DateTime utcNow, ref NativeMethods.Xmsl_ModuleStatsEx stats)
        {
            var last = GetModuleLastStats(module);
            if (last is null)
            {
                last = new ModuleStats
                {
                    Module = module
                };
                moduleStatsList.Add(last);
            }
            last.Add(ref stats);
            last.UpdateTime = utcNow;
        }

        /// <summary>
        /// False with 0 seconds when the module has no record yet.
        /// </summary>
        private bool GetModuleStatsElapsedSeconds(IXModule module, DateTime utcNow, out double secondsSinceLast)
        {
            var last = GetModuleLastStats(module);
            if (last != null)
            {
                secondsSinceLast = (utcNow - last.UpdateTime).TotalSeconds;
                return true;
            }
            secondsSinceLast = 0;
            return false;
        }

        /// <summary>
        /// Compares the estimated rate with the target using PpmCompare at 0.04. Warnings are
        /// logged only on transitions into and out of overload. Without an estimate or a target,
        /// the previous flag is returned unchanged. A record must already exist, as it does after
        /// SetModuleLastStats in the stats walk.
        /// </summary>
        private bool UpdateModuleOverLoadedState(IXModule module)
        {
            var stats = GetModuleLastStats(module);

            var modFrameRate = stats?.EstimatedFrameRate;

            if (modFrameRate != null)
            {
                var targetFrameRate = GetTargetFrameRate(module);

                if (targetFrameRate != null)
                {
                    var tol = targetFrameRate.Value.PpmCompare(modFrameRate.Value, 0.04);

                    stats.TargetFrameRate = targetFrameRate.Value;

                    if (!tol && !stats.IsOverLoaded)
                    {
                        Log.Warn($"{module.Name} is overloaded (estFPS={stats.EstimatedFrameRate}, targetFPS={stats.TargetFrameRate}).");
                    }
                    if (tol && stats.IsOverLoaded)
                    {
                        Log.Warn($"{module.Name} is back to normal.");
                    }
                    stats.IsOverLoaded = !tol;
                }
            }

            return stats.IsOverLoaded;
        }

        /// <summary>
        /// Expected frame rate of a module. A background-screen compositor takes the rate of its
        /// topmost connected source link that carries both sync group and z-order flags, divided by
        /// the link's fps divisor when set: a 60 fps source with divisor 2 gives 30. A display has
        /// no target. Any other module not stopped, with sources or being a source itself, reports
        /// its own frame rate. Otherwise the result is null.
        /// </summary>
        private double? GetTargetFrameRate(IXModule module)
        {
            if (module is IXCompositor comp &&
                (comp.ExtendedParameters.m_oCompositorParamEx.m_uiActiveParams.HasFlag(NativeMethods.CompositorExActiveParams.m_bUseBackgroundScreen)))
            {
                var sources = comp.GetSourceVideoLinks()
                      .Where(p => p.IsConnected && (p.Source?.Handle ?? 0) != 0)
                      .Where(p => p.Parameters.m_uiActiveParams.HasFlag(NativeMethods.ModLinkVideoActiveParams.m_bSyncGroupId))
                      .Where(p => p.Parameters.m_uiActiveParams.HasFlag(NativeMethods.ModLinkVideoActiveParams.m_bZOrder)).OrderBy(p => p.Parameters.m_uiZOrder);

                // The list is in ascending z-order, so the last entry is the top layer.
                var top = sources.LastOrDefault();

                if (top != null)
                {
                    var targetFrameRate = GetTargetFrameRate(top.Source);
                    if (top.Parameters.m_uiActiveParams.HasFlag(NativeMethods.ModLinkVideoActiveParams.m_bFpsDivisor))
                    {
                        targetFrameRate = targetFrameRate / top.Parameters.m_uiFpsDivisor;
                    }

                    return targetFrameRate;
                }
            }
            else if (module is IXDisplay)
            {
                return null;
            }
            // This is *not* the module's running state, but rather it hints whether
            // what we are trying to discover has a loop callback launched.
            if (!(module is IXStartable startable) || startable.IsStarted)
            {
                if (module.IsSourceNode() || module.GetSources().Any())
                {
                    if (module is IXVideoFrameInformable infoable)
                    {
                        infoable.GetVideoFrameInfo(out var frameSize, out var frameRate, out var _);
                        return frameRate.AsDouble();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the graph upstream from the display, depth first, with sources handled before the
        /// module that consumes them. The set of visited modules is shared for the whole walk, so
        /// each module is sampled once even when reached twice. Modules that report frame info are
        /// sampled. When an upstream module is already overloaded, the downstream one is marked
        /// normal, so only the most upstream slow module is flagged.
        /// </summary>
        private void UpdateStatsInternals(DateTime utcNow)
        {
            IModuleInterconnectHelper moduleInterc = Display.GetModulesInterconnect();
            bool UpdateStatsOfModuleRecurse(IXModule module, HashSet<IXModule> path)
            {
                var ret = false;
                if (path == null)
                    path = new HashSet<IXModule>();
                if (path.Contains(module))
                    return ret; // cycle detection

                path.Add(module);
                foreach (var source in moduleInterc.GetSources(module))
                {
                    ret |= UpdateStatsOfModuleRecurse(source, path);
                }

                if (module is IXVideoFrameInformable)
                {
                    module.GetModuleStatsEx(out var latest, out var _);
                    SetModuleLastStats(module, utcNow, ref latest);

                    // Save the recursion driving us from overload
                    if (ret)
                    {
                        GetModuleLastStats(module).IsOverLoaded = false;
                    }
                    else
                    {
                        ret = UpdateModuleOverLoadedState(module);
                    }
                }
                return ret;
            }

            UpdateStatsOfModuleRecurse(Display, null);
        }

        /// <summary>
        /// Drops records not refreshed within the 10-second threshold, such as modules that left
        /// the graph.
        /// </summary>
        private void GarbageCollectStatsInternals(DateTime utcNow)
        {
            moduleStatsList.RemoveAll(p => (utcNow - p.UpdateTime) > StatsGarbageCollectThreshold);
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Managed disposal releases the display, compositor, every link, the fallback drawing and
        /// the drawing board. Later calls do nothing because of disposedValue.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    display.Dispose();
                    compositor.Dispose();
                    displayLink.Dispose();
                    loopbackLink.Dispose();
                    fullscreenVLinks[0].Dispose();
                    fullscreenVLinks[1].Dispose();
                    fallbackMaster.Dispose();
                    fallbackMasterVideoLink.Dispose();
                    dwgBoard.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
