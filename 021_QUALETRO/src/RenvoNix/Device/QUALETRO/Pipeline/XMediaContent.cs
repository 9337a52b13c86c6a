/*
 * Wraps one media source module (a network client or a file reader) in the device's native
 * pipeline session and manages its life through Init, Create, Start, Stop and Destroy. Init stores
 * the stream description. Create builds the source module from that description and links it to a
 * scaled external module. Start pushes extended parameters that switch audio or video decoding off
 * when nothing consumes them. Periodic calls to UpdateStreamStatistics and UpdateStreamPreview,
 * throttled by the timing constants, produce statistics snapshots, JPEG previews written under
 * /tmp and audio histograms, which readers fetch under a lock on the instance. Native failure
 * events tear the module down and schedule a restart, and for RTSP without a fixed routing scheme
 * CheckRtspAutomaticScheme steps through fallback schemes between attempts.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Collections.Generic;
using Device.QUALETRO;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Extensions;
using ValvoRo.JalriTia.Modules;
using RenvoNix.Network;
using RenvoNix.Utils;
using ServiceStack.Configuration;
using ServiceStack;

using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.Extensions;
using QUALETRO.WebServiceModel.Private;

using NativeReturnCode = ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode;
using NativeProtocol = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_NetProtocol;
using NativeClientParameters = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_NetClientParam;
using PixelFormat = QUALETRO.Types.Decoder.PixelFormat;
using StreamInformation = QUALETRO.WebServiceModel.Private.StreamInformation;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public class XMediaContent : XStream, IDisposable, IActiveStream, IStreamIdentity, IPreviewGrabber
    {
        // ==========================================================
        // Static constants

        /// <summary>
        /// The minimum period time to refresh the active stream statistics
        /// </summary>
        private static readonly TimeSpan StreamStatisticsUpdateMinPeriod = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// The minimum period time to refresh the active stream preview
        /// </summary>
        private static readonly TimeSpan StreamPreviewUpdateMinPeriod = TimeSpan.FromSeconds(3);
        /// <summary>
        /// The minimum period time to refresh the preview image
        /// </summary>
        private static readonly TimeSpan MinTimeSpanBetweenInFlightRequest = TimeSpan.FromSeconds(0.2);

        /// <summary>
        /// Start arms retryCountRTSPAutomaticScheme with this value, and CheckRtspAutomaticScheme
        /// only counts it down before any fallback. With 2, the first two calls after Start go
        /// 2→1→0. Each later call while the counter stays zero moves one step along
        /// RTSPAutomaticRoutingSchemeFallback: Unicast to Multicast to TcpInterleave, then back to
        /// Unicast through ResetRTSPRoutingScheme, since TcpInterleave has no entry.
        /// </summary>
        private const int RTSPAutomaticRoutingSchemeMaxAutomaticRetry = 2;

        /// <summary>
        /// Folder that holds the preview JPEG files. GeneratePreview concatenates it directly with
        /// the stream id, so it must end with a slash.
        /// </summary>
        private const string PreviewFolder = "/tmp/";
        /// <summary>
        /// Pattern suffix. DeletePreviewsStatic prefixes it with a stream id so that only that
        /// stream's files, named "&lt;id&gt;.&lt;random&gt;.preview.jpg", match.
        /// </summary>
        private const string PreviewFilter = "*.preview.jpg";

        // ==========================================================
        // Static auto-props

        private static readonly Dictionary<RoutingScheme, RoutingScheme> RTSPAutomaticRoutingSchemeFallback = new Dictionary<RoutingScheme, RoutingScheme>
        {
            { RoutingScheme.Unicast, RoutingScheme.Multicast },
            { RoutingScheme.Multicast, RoutingScheme.TcpInterleave }
        };

        /// <summary>
        /// Protocols that count as a per-stream net channel for NetChannelEnabled. CreateNetClient
        /// maps Rtp, Rtsp and Ts to these three when the encoder reports a per-stream net channel
        /// port.
        /// </summary>
        private static readonly NativeProtocol[] NetChannelProtocols =
        {
            NativeProtocol.XmslProtocol_RtpNetChannel, NativeProtocol.XmslProtocol_RtspNetChannel,
            NativeProtocol.XmslProtocol_TsNetChannel
        };

        // ==========================================================
        // Instances

        private readonly Guid uniqueId = Guid.NewGuid();

        /// <summary>
        /// Extended parameters this instance wants on a network client source. UpdateAimedParamsEx
        /// toggles the audio and video disable flags in it, and IsParamsExDirty compares it with
        /// what the module has applied.
        /// </summary>
        private NativeMethods.Xmsl_NetClientParamExTyped exNetClientParameters = new NativeMethods.Xmsl_NetClientParamExTyped
        {
            m_eType = NativeMethods.Xmsl_ModuleType.Src_NetClient
        };

        /// <summary>
        /// Same role for a file reader source, using the ReadFile disable flags.
        /// </summary>
        private NativeMethods.Xmsl_ReadFileParamExTyped exReadFileParameters = new NativeMethods.Xmsl_ReadFileParamExTyped
        {
            m_eType = NativeMethods.Xmsl_ModuleType.Src_ReadFile
        };

        /// <summary>
        /// Time the body of UpdateStreamPreview last ran. MinValue means never, so the next call
        /// runs at once; Create and CreateFrom reset it to force a fresh preview after scaling is
        /// set up.
        /// </summary>
        private DateTime streamPreviewUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Path of the JPEG most recently requested from the native layer and not yet read back;
        /// empty when no request is pending. DeletePreviews spares this file so a pending write is
        /// not removed.
        /// </summary>
        private string lastPreviewTempName = string.Empty;

        /// <summary>
        /// Latest audio histogram copied out of the decoder. UpdateStreamPreview replaces it with a
        /// new array under the instance lock rather than overwriting it in place, so an array a
        /// reader already holds is not changed by later updates.
        /// </summary>
        private byte[] lastAudioHistogram = new byte[100];

        // ==========================================================
        // Static methods

        private static void DeletePreviewsStatic(string[] excludeFilenames = null, Guid? sessionFilter = null)
        {
            // A null exclusion list becomes empty so the Contains check below needs no null test.
            // A missing folder means there is nothing to delete.
            excludeFilenames ??= Array.Empty<string>();
            if (!Directory.Exists(PreviewFolder)) return;

            // With a session id the pattern is "<id>*.preview.jpg" and matches only that stream's
            // files; with no id it is "*.preview.jpg" and matches every preview in the folder.
            // Exclusions are compared with the full paths Directory.GetFiles returns, so they must
            // use the same "/tmp/..." form GeneratePreview builds.
            var previewTempSearchPattern = string.Join("", (sessionFilter?.ToString() ?? string.Empty), PreviewFilter);
            var filesToDelete = Directory.GetFiles(PreviewFolder, previewTempSearchPattern, SearchOption.TopDirectoryOnly);
            foreach (var filenameToDelete in filesToDelete)
            {
                if (!excludeFilenames.Contains(filenameToDelete))
                    File.Delete(filenameToDelete);
            }
        }

        //============================================================================

        public XMediaContent(XMediaSequence media, IResolver resolver) : base(resolver)
        {
            // Builds content bound to a media sequence. The session comes from the sequence, and
            // the HDCP flag comes from the device context when the resolver offers one, otherwise
            // it is false. Media is where the connection counts and the pipeline controller are
            // read from elsewhere in this class.
            Media = media;
            XSession = media?.XSession;
            IsHDCPEnabled = resolver.TryResolve<IDeviceContext>()?.IsHDCPEnabled ?? false;
            TimeProvider = resolver.TryResolve<ITimeProvider>();

            // streamInfo is a struct in a mutable field, so Reset changes it in place to its
            // sentinel values. The external module and link are made now so later SetupScaling
            // calls can reuse them.
            streamInfo.Reset();
            CreateExternalModAndLink();
        }

        /// <summary>
        /// Session-only variant: Media stays null and HDCP is off. Paths that dereference Media
        /// need a sequence set, such as UpdateAimedParamsEx on a module with extended parameters,
        /// or CreateNetClient.
        /// </summary>
        public XMediaContent(IXSession xsession, IResolver resolver) : base(resolver)
        {
            Media = null;
            XSession = xsession;
            IsHDCPEnabled = false;
            TimeProvider = resolver.TryResolve<ITimeProvider>();

            streamInfo.Reset();
            CreateExternalModAndLink();
        }

        /// <summary>
        /// The finalizer only marks the instance disposed. Dispose(false) skips Destroy, so native
        /// modules are released only through an explicit Dispose or Destroy.
        /// </summary>
        ~XMediaContent()
        {
            Dispose(false);
        }

        /// <summary>
        /// Session that creates every native module and link of this instance. If it is null at
        /// construction, no external module or link exists and previews fall back to the source
        /// handle.
        /// </summary>
        public IXSession XSession { get; set; }

        public bool IsHDCPEnabled { get; }

        /// <summary>
        /// Clock GeneratePreview reads to throttle preview requests.
        /// </summary>
        public ITimeProvider TimeProvider { get; set; }

        //============================================================================
        #region Public Properties

        public bool NetChannelEnabled { 
            // True whenever the encoder's global device net channel has been registered, meaning
            // GlobalDeviceNetChannelParameters was set by the callback in CreateNetClient.
            // Otherwise the source must be a network client whose parameters name a non-zero net
            // channel port and one of NetChannelProtocols. A file reader, or no module at all,
            // gives false.
            get
            {
                var nativeChannelParam = SrcModule as IXNetClient;
                return !GlobalDeviceNetChannelParameters.HasValue ? nativeChannelParam != null && nativeChannelParam.Parameters.m_uiNetChannelPort > 0 && NetChannelProtocols.Contains(nativeChannelParam.Parameters.m_eProtocol) : true;
            }
        }

        public NativeMethods.Xmsl_FrameRate FrameRate => xmslFrameRate;

        public Guid StreamId => uniqueId;

        public string FriendlyName => streamInfo.StreamContent?.FriendlyName;

        public Uri Uri => streamInfo.StreamContent?.Uri;

        public override string StreamDesc => $"{FriendlyName}@{Uri}";

        public override bool IsLowLatency => isLowLatency;
        
        /// <summary>
        /// Parameters of the shared device-wide net channel client. The pipeline controller's
        /// callback in CreateNetClient stores them, and Destroy clears them when it releases the
        /// source module.
        /// </summary>
        public  NativeMethods.Xmsl_NetClientParam? GlobalDeviceNetChannelParameters { get; private set; }

        /// <summary>
        /// Returns the latest snapshot under the instance lock. GenerateStreamStatistics swaps in a
        /// new object rather than editing the old one, and Destroy sets it to null, so callers must
        /// handle null.
        /// </summary>
        public IActiveStreamStatistics Statistics
        {
            get
            {
                lock (this)
                {
                    return statistics;
                }
            }
        }

        /// <summary>
        /// No output bits are reported as used.
        /// </summary>
        public BitVector32 OutputUsed => default(BitVector32);
        
        /// <summary>
        /// HDCP details from the encoder's stream entry. Null when the encoder was not queried, the
        /// query failed, or no entry matched the stream URI.
        /// </summary>
        public IEnumerable<HDCPInformation> HDCPInformationList { get; private set; }

        /// <summary>
        /// Current source module
        /// </summary>
        public IXModule SrcModule
        {
            get
            {
                return srcModule;
            }

            // Storing a module rewires the external link: a connected link is dropped first, and
            // its source becomes the new module if that module is a video module, otherwise null.
            // Without a session only the field is set. Destroy clears the field directly,
            // bypassing this setter.
            private set
            {
                srcModule = value;
                if (null == XSession) return;
                if (ExternalModuleLink.IsConnected)
                    ExternalModuleLink.Disconnect();

                ExternalModuleLink.Source = value as IXVideoModule;
            }
        }

        /// <summary>
        /// Scaled sink that previews are taken from. SetupScaling may replace it with a module of a
        /// new frame size and point the link at the replacement.
        /// </summary>
        public IXExternal ExternalModule { get; private set; }

        /// <summary>
        /// Video link from the source module to ExternalModule. It is created once per instance and
        /// is connected only while scaling is set up.
        /// </summary>
        public IXVideoLink ExternalModuleLink { get; private set; }

        /// <summary>
        /// The content is its own current content; the setter ignores its value.
        /// </summary>
        public override XMediaContent CurrContent
        {
            get
            {
                return this;
            }

            protected set { }
        }
        
        public TimeSpan StartInterval => streamInfo.StartInterval;

        public TimeSpan EndInterval => streamInfo.EndInterval;

        public TimeSpan Duration => streamInfo.Duration;

        public IStreamContent StreamContent => streamInfo.StreamContent;

        /// <summary>
        /// Reading this has effects: IsParamsExDirty first recomputes the wanted audio and video
        /// disable flags from the current connection counts. A consumer that appears or leaves
        /// after Start therefore makes it true.
        /// </summary>
        public override bool RestartRequired
        {
            get
            {
                return restartRequired || IsParamsExDirty();
            }
            set
            {
                restartRequired = value;
            }
        }

        public override IActiveStream ActiveStream => this;

        public INetworkContext NetworkContext => Media?.PipelineController.NetworkContext;

        public global::QUALETRO.Types.Decoder.Pipeline AppliedPipeline => Media?.PipelineController.GetAppliedPipeline();

        public NativeMethods.Xmsl_Size XmslFrameSize => xmslFrameSize;

        public NativeMethods.Xmsl_PixelFormat XmslPixelFormat => xmslPixelFormat;

        #endregion

        //============================================================================
        
        private bool disposedValue;
        /// <summary>
        /// Stream description set by Init. Its Reset values mean no content, an open interval and
        /// no known duration.
        /// </summary>
        private StreamInfo streamInfo;
        private IXModule srcModule;
        /// <summary>
        /// True when the RTSP settings give no routing scheme, which lets CheckRtspAutomaticScheme
        /// move currentRTSPScheme along the fallback chain.
        /// </summary>
        private bool enableRTSPAutomaticScheme;
        /// <summary>
        /// Routing scheme GetNetClientParameters uses for RTSP when the settings leave it unset.
        /// </summary>
        private RoutingScheme currentRTSPScheme;
        /// <summary>
        /// Settings of a file source found by Create; non-null means a file reader must be built.
        /// </summary>
        private FileSettingsBase fileSettings;
        /// <summary>
        /// Explicit restart flag. Start clears it, and RestartRequired ORs it with the
        /// extended-parameter check.
        /// </summary>
        private bool restartRequired;
        private ActiveStreamStatistics statistics;
        /// <summary>
        /// Handle of the scaled external module that previews are taken from. 0 means no scaling,
        /// and UpdatePreview then uses the source module's handle instead.
        /// </summary>
        private ulong previewHandle;
        /// <summary>
        /// Time of the last accepted preview request, checked against
        /// MinTimeSpanBetweenInFlightRequest.
        /// </summary>
        private DateTime lastPreviewRequest;
        /// <summary>
        /// Bytes of the last preview read back from disk; null until the first read.
        /// </summary>
        private byte[] lastPreview;
        /// <summary>
        /// Frame size, rate and pixel format last reported by the source. Create, CreateFrom and
        /// each statistics pass fill them, and SetupScaling and GetStreamParameters read them.
        /// </summary>
        private NativeMethods.Xmsl_Size xmslFrameSize;
        private NativeMethods.Xmsl_FrameRate xmslFrameRate;
        private NativeMethods.Xmsl_PixelFormat xmslPixelFormat;
        /// <summary>
        /// Set by CreateNetClient from the encoder's stream entry; Destroy clears it.
        /// </summary>
        private bool isLowLatency;
        /// <summary>
        /// Countdown of CheckRtspAutomaticScheme calls before a fallback. Each Init overload zeroes
        /// it and Start arms it.
        /// </summary>
        private int retryCountRTSPAutomaticScheme;

        /// <summary>
        /// Returns the cached values rather than querying the source. They stay zero until Create,
        /// CreateFrom or a statistics pass reads them from the source.
        /// </summary>
        public override void GetStreamParameters(out NativeMethods.Xmsl_VideoMode streamMode, out NativeMethods.Xmsl_PixelFormat streamPixelFormat)
        {
            streamMode = new NativeMethods.Xmsl_VideoMode
            {
                m_oFrameSize = xmslFrameSize,
                m_oFrameRate = xmslFrameRate
            };
            streamPixelFormat = xmslPixelFormat;
        }

        #region Stream Management

        /// <summary>
        /// Runs once from each constructor. The link is named after uniqueId and gets its
        /// destination here; its source is set later by the SrcModule setter or by SetupScaling.
        /// Without a session both the module and the link stay null.
        /// </summary>
        private void CreateExternalModAndLink()
        {
            ExternalModule = XSession
                ?.Create<IXExternal>($"XMediaContent[{uniqueId}].ExternalModule");

            // Scale type and fps divisor are the link parameters flagged in m_uiActiveParams.
            var videoLinkParam = new NativeMethods.Xmsl_ModLinkVideoParam
            {
                m_oHdr =
            {
                m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Video
            },
                m_uiActiveParams =
                    NativeMethods.ModLinkVideoActiveParams.m_bScaleType | NativeMethods.ModLinkVideoActiveParams.m_bFpsDivisor,
                m_eScaleType = NativeMethods.Xmsl_ScaleType.XmslScType_CropAndFillMore,
                m_uiFpsDivisor = 150,
            };
            if (null != XSession)
            {
                ExternalModuleLink = XSession.CreateVideoLink(videoLinkParam);
                ExternalModuleLink.Name = $"XMediaContent[{uniqueId}].ExternalModuleLink";
                ExternalModuleLink.Destination = (IXVideoModule)ExternalModule;
            }
        }

        /// <summary>
        /// Refreshes the wanted flags first, then compares them with the module's applied extended
        /// parameters. A network client is checked against exNetClientParameters and a file reader
        /// against exReadFileParameters. Any other module, or no module, is never dirty.
        /// </summary>
        private bool IsParamsExDirty()
        {
            UpdateAimedParamsEx();
            return (srcModule is IXHasExtendedParams<NativeMethods.Xmsl_NetClientParamExTyped> netClientHasExtendedParams)
                ? netClientHasExtendedParams.ExtendedParameters != exNetClientParameters
                : (srcModule is IXHasExtendedParams<NativeMethods.Xmsl_ReadFileParamExTyped> readFileHasExtendedParams
                    && readFileHasExtendedParams.ExtendedParameters != exReadFileParameters);
        }

        /// <summary>
        /// Sets or clears the disable bits in whichever wanted struct matches the source type,
        /// leaving other bits as they are. Example: a network client with zero audio connections
        /// and two video connections gets m_bDisableAudioStream set and m_bDisableVideoStream
        /// cleared. ForceEnableVideo keeps video on even with zero video connections.
        /// </summary>
        private void UpdateAimedParamsEx()
        {
            if (srcModule is IXHasExtendedParams<NativeMethods.Xmsl_NetClientParamExTyped> netClientHasExtendedParams)
            {
                if (Media.AudioConnectionsCount == 0)
                {
                    exNetClientParameters.m_oNetClientParamEx.m_uiActiveParams |= NativeMethods.NetClientExActiveParams.m_bDisableAudioStream;
                }
                else
                {
                    exNetClientParameters.m_oNetClientParamEx.m_uiActiveParams &= ~NativeMethods.NetClientExActiveParams.m_bDisableAudioStream;
                }

                if (Media.VideoConnectionsCount == 0 && !Media.ForceEnableVideo)
                {
                    exNetClientParameters.m_oNetClientParamEx.m_uiActiveParams |= NativeMethods.NetClientExActiveParams.m_bDisableVideoStream;
                }
                else
                {
                    exNetClientParameters.m_oNetClientParamEx.m_uiActiveParams &= ~NativeMethods.NetClientExActiveParams.m_bDisableVideoStream;
                }
            }
            else if (srcModule is IXHasExtendedParams<NativeMethods.Xmsl_ReadFileParamExTyped> readFileHasExtendedParams)
            {
                if (Media.AudioConnectionsCount == 0)
                {
                    exReadFileParameters.m_oReadFileParamEx.m_uiActiveParams |= NativeMethods.ReadFileExActiveParams.m_bDisableAudio;
                }
                else
                {
                    exReadFileParameters.m_oReadFileParamEx.m_uiActiveParams &= ~NativeMethods.ReadFileExActiveParams.m_bDisableAudio;
                }

                if (Media.VideoConnectionsCount == 0 && !Media.ForceEnableVideo)
                {
                    exReadFileParameters.m_oReadFileParamEx.m_uiActiveParams |= NativeMethods.ReadFileExActiveParams.m_bDisableVideo;
                }
                else
                {
                    exReadFileParameters.m_oReadFileParamEx.m_uiActiveParams &= ~NativeMethods.ReadFileExActiveParams.m_bDisableVideo;
                }
            }
        }

        /// <summary>
        /// Called by Start just before the native start. It pushes the wanted extended parameters
        /// only when they differ from the applied ones, so an unchanged module is not reconfigured.
        /// </summary>
        private void SetParamsExBeforeStart()
        {
            if (!IsParamsExDirty())
                return;

            if (srcModule is IXHasExtendedParams<NativeMethods.Xmsl_NetClientParamExTyped> netClientHasExtendedParams)
            {
                netClientHasExtendedParams.SetExtendedParametersBeforeStart(exNetClientParameters);
            }
            else if (srcModule is IXHasExtendedParams<NativeMethods.Xmsl_ReadFileParamExTyped> readFileHasExtendedParams)
            {
                readFileHasExtendedParams.SetExtendedParametersBeforeStart(exReadFileParameters);
            }
        }

        #endregion

        /// <summary>
        /// Value type held in a field and mutated in place. Calling Reset on a local copy would
        /// leave the field unchanged.
        /// </summary>
        private struct StreamInfo
        {
            public IStreamContent StreamContent;
            public TimeSpan StartInterval;
            public TimeSpan EndInterval;
            public TimeSpan Duration;

            /// <summary>
            /// MinValue and MaxValue act as unset markers: a MinValue start and MaxValue end mean
            /// no interval limits, and a MinValue Duration means the duration is unknown.
            /// </summary>
            public void Reset()
            {
                StreamContent = null;
                StartInterval = TimeSpan.MinValue;
                EndInterval = TimeSpan.MaxValue;
                Duration = TimeSpan.MinValue;
            }

            /// <summary>
            /// Only the Init overloads taking a PlayListItem set Duration; the others leave it
            /// invalid.
            /// </summary>
            public bool IsValidDuration()
            {
                return Duration != TimeSpan.MinValue;
            }
        }

        //============================================================================
        #region Statistics

        private class ActiveStreamStatistics : IActiveStreamStatistics
        {
            /// <summary>
            /// One statistics pass. VideoStatsEx and AudioStatsEx keep the raw native counters so
            /// the next pass can compute differences from them.
            /// </summary>
            public DateTime UpdateTime { get; set; }

            public Size FrameSize { get; set; }

            public FrameRate FrameRate { get; set; }

            public PixelFormat PixelFormat { get; set; }

            public double AverageBitRate { get; set; }

            public AACProfile? AACProfile { get; set; }

            public int? AudioSamplingRate { get; set; }

            public int? NumberOfAudioChannels { get; set; }

            public global::QUALETRO.Types.Decoder.StreamState StreamState { get; set; }

            public bool NetChannelEnabled { get; set; }

            public NativeMethods.Xmsl_ModuleStatsEx VideoStatsEx { get; set; }

            public NativeMethods.Xmsl_ModuleStatsEx AudioStatsEx { get; set; }
        }

        /// <summary>
        /// Computes rates from the difference between the native counters now and those stored in
        /// the previous snapshot, then publishes a new snapshot. A module with handle 0 produces no
        /// update. Before the first snapshot the old counters default to zero, so the first rates
        /// are measured against zero counters and time.
        /// </summary>
        private void GenerateStreamStatistics(DateTime utcNow)
        {
            if (srcModule.Handle == 0)
                return;

            var oldActiveStreamStatistics = statistics;
            var oldStreamVideoStatsEx = oldActiveStreamStatistics?.VideoStatsEx ?? default;
            var oldStreamAudioStatsEx = oldActiveStreamStatistics?.AudioStatsEx ?? default;

            SrcModule.GetModuleStatsEx(out var streamVideoStatsEx, out var streamAudioStatsEx);

            // Elapsed seconds come from the microsecond clocks of the two video samples. Example:
            // 2,000,000 µs then 2,500,000 µs gives 0.5 s. A zero or negative gap skips the video
            // rates, leaving them at 0.
            var elapsedSeconds = 1.0E-6 * unchecked((long)streamVideoStatsEx.m_uiTimeUsec - (long)oldStreamVideoStatsEx.m_uiTimeUsec);

            int frameRate = 0;
            double averageFrameBitRate = 0;
            if (elapsedSeconds > 0)
            {
                var sampleCount = unchecked((long)streamVideoStatsEx.m_uiBufferCount - (long)oldStreamVideoStatsEx.m_uiBufferCount);
                // Rate in thousandths of a frame per second, matching the denominator 1000 used
                // below. Example: 15 buffers in 0.5 s gives 1000 × 15 / 0.5 = 30000, and
                // 30000/1000 is 30 fps.
                frameRate = (int)(1000 * sampleCount / elapsedSeconds);

                // The counter difference is in bytes and is multiplied by 8. Example: 250,000
                // bytes over 0.5 s gives 8 × 250000 / 0.5 = 4,000,000 bit/s after rounding.
                var localBitsPerSecond = unchecked(streamVideoStatsEx.m_uiByteCount - oldStreamVideoStatsEx.m_uiByteCount);
                averageFrameBitRate = Math.Round(8 * localBitsPerSecond / elapsedSeconds);
            }

            // Same computation for audio on its own clock. Only the bit rate is derived; it feeds
            // the Playing/Lost decision but not AverageBitRate.
            elapsedSeconds = 1.0E-6 * unchecked((long)streamAudioStatsEx.m_uiTimeUsec - (long)oldStreamAudioStatsEx.m_uiTimeUsec);
            ulong byteCount;
            var averageSampleBitRate = 0.0;
            if (elapsedSeconds > 0)
            {
                byteCount = unchecked(streamAudioStatsEx.m_uiByteCount - oldStreamAudioStatsEx.m_uiByteCount);
                averageSampleBitRate = Math.Round(8 * byteCount / elapsedSeconds);
            }

            NativeMethods.Xmsl_Size size;
            NativeMethods.Xmsl_FrameRate xmslFrameRate;
            Size frameSize = null;
            FrameRate newFrameRate;
            PixelFormat pixelFormat;
            // A module that reports frame info supplies size, rate and pixel format, and they are
            // cached in the fields. The out argument writes the field xmslPixelFormat directly,
            // and the local xmslFrameRate shadows its field, hence this. Any other module gets the
            // counted rate over 1000, an Unknown pixel format and a null frame size.
            if (SrcModule is IXVideoFrameInformable videoModule)
            {
                videoModule.GetVideoFrameInfo(out size, out xmslFrameRate, out xmslPixelFormat);
                frameSize = size.ToManaged();
                newFrameRate = xmslFrameRate.ToManaged();

                this.xmslFrameSize = size;
                this.xmslFrameRate = xmslFrameRate;
                pixelFormat = xmslPixelFormat.ToManaged();
            }
            else
            {

                newFrameRate = new FrameRate
                {
                    Numerator = frameRate,
                    Denominator = 1000
                };
                pixelFormat = global::QUALETRO.Types.Decoder.PixelFormat.Unknown;
            }

            (AACProfile? aacProfile, int? audioSamplingRate, int? audioNbChannels) extraInfo = default;
            // Audio details come from the content info of a network client or file reader, or from
            // a module's audio parameters. Each value stays null when its source gives nothing,
            // and a JalriTiaException from the last source is ignored.
            if (SrcModule is IXNetClient netModule)
            {
                netModule.GetContentInfo(out NativeMethods.Xmsl_VideoContentInfo tempVideoContentInfo, out var tempAudioContentInfo);

                SetupExtraInfoFromAudioContent(ref tempAudioContentInfo, ref extraInfo);
            }
            else if (SrcModule is IXFileReader fileReader)
            {
                fileReader.GetContentInfo(out NativeMethods.Xmsl_VideoContentInfo tempVideoContentInfo, out var tempAudioContentInfo);

                SetupExtraInfoFromAudioContent(ref tempAudioContentInfo, ref extraInfo);
            }
            else if (SrcModule is IXAudioInformable audioModule)
            {
                try
                {
                    audioModule.GetAudioParameters(out var audioParameters);

                    extraInfo.audioSamplingRate = (int)audioParameters.m_uiSampleRate;
                    extraInfo.audioNbChannels = (int)audioParameters.m_uiNbChannels;
                }
                catch (JalriTiaException)
                {
                    // cannot get info - skip
                }
            }

            // Video plus audio bit rate decides the state. Above 1 bit/s is Playing; anything else
            // is Lost, including both rates being 0 because no time elapsed.
            var overallAverageBitRate = averageFrameBitRate + averageSampleBitRate;

            // NetChannelEnabled is read before taking the lock, so only the snapshot swap runs
            // under it.
            var localNetChannelEnabled = NetChannelEnabled;
            var isTrafficStreaming = overallAverageBitRate > 1;

            // A new object replaces the reference under the lock, so readers of Statistics see
            // either the whole old snapshot or the whole new one.
            lock (this)
            {
                statistics = new ActiveStreamStatistics
                {
                    UpdateTime = utcNow,
                    FrameSize = frameSize,
                    FrameRate = newFrameRate,
                    PixelFormat = pixelFormat,
                    AverageBitRate = averageFrameBitRate,
                    AACProfile = extraInfo.aacProfile,
                    AudioSamplingRate = extraInfo.audioSamplingRate,
                    NumberOfAudioChannels = extraInfo.audioNbChannels,
                    StreamState = isTrafficStreaming ? global::QUALETRO.Types.Decoder.StreamState.Playing : global::QUALETRO.Types.Decoder.StreamState.Lost,
                    NetChannelEnabled = localNetChannelEnabled,
                    VideoStatsEx = streamVideoStatsEx,
                    AudioStatsEx = streamAudioStatsEx
                };
            }
        }

        /// <summary>
        /// Fills fields only when audio is present and the matching active-parameter flag is set.
        /// Otherwise the values passed in are kept, which are null from the caller's default tuple.
        /// </summary>
        private static void SetupExtraInfoFromAudioContent(ref NativeMethods.Xmsl_AudioContentInfo audioInformation, ref (AACProfile? aacProfile, int? audioSamplingRate, int? audioNbChannels) info)
        {
            if (audioInformation.m_bAudioPresent
                && audioInformation.m_uiActiveParams.HasFlag(NativeMethods.AudioContentInfoActiveParams.m_bAacProfile))
                info.aacProfile = audioInformation.m_eAacProfile.ToManaged();

            if (audioInformation.m_bAudioPresent
                && audioInformation.m_uiActiveParams.HasFlag(NativeMethods.AudioContentInfoActiveParams.m_bParameters))
            {
                info.audioSamplingRate = (int)audioInformation.m_oParameters.m_uiSampleRate;
                info.audioNbChannels = (int)audioInformation.m_oParameters.m_uiNbChannels;
            }
        }

        #endregion
        //============================================================================

        public void UpdateStreamStatistics(DateTime utcNow)
        {
            // Does nothing while stopped. Otherwise it regenerates only when no snapshot exists or
            // more than 500 ms have passed since the last one. Example: with the last update at
            // 10.0 s, a call at 10.4 s is skipped and a call at 10.6 s regenerates.
            if (!Started)
                return;

            if (statistics == null || utcNow - statistics.UpdateTime > StreamStatisticsUpdateMinPeriod)
                GenerateStreamStatistics(utcNow);
        }

        /*
         * Re-applies various S-M elements (ex: change histograms)
         */
        public void PostApplyRefreshFeatures()
        {
            // The decoder gets a buffer when audio consumers exist and null when none do; the log
            // text treats this as enabling or disabling the histogram. Only a started audio
            // decoder source is touched, and failures are logged at debug level and ignored. The
            // buffer here is not stored.
            var enableHistogram = Media.AudioConnectionsCount > 0;

            // audio histogram: must be set AFTER start completed (not as a param)
            if (Started && srcModule is IXAudioDecoder intxAudioDecoder)
            {
                try
                {
                    byte[] audioHistogram = new byte[100];
                    intxAudioDecoder.GetAudioDecoderHistogram(enableHistogram ? audioHistogram : null);
                }
                catch (Exception ex)
                {
                    XStream.Log.Debug($"Could not enable/disable audio histogram: {nameof(enableHistogram)}={enableHistogram}, {ex}");
                }
            }
        }

        /// <summary>
        /// Runs at most once per StreamPreviewUpdateMinPeriod (3 s) while started. The timestamp is
        /// updated before any work, so a failed attempt also waits out the full period.
        /// </summary>
        public void UpdateStreamPreview(DateTime utcNow)
        {
            if (!Started)
                return;

            if (streamPreviewUpdateTime == DateTime.MinValue || utcNow - streamPreviewUpdateTime > StreamPreviewUpdateMinPeriod)
            {
                streamPreviewUpdateTime = utcNow;

                // Video preview is generated only when something consumes video or video is
                // forced; its failures are logged and swallowed.
                if (Media.VideoConnectionsCount > 0 || Media.ForceEnableVideo)
                {
                    try
                    {
                        UpdatePreview();
                    }
                    catch(Exception ex)
                    {
                        XStream.Log.Debug($"Could not generate video preview: {ex}");
                    }
                }

                // With audio consumers the source must be an audio decoder, otherwise
                // InvalidOperationException reaches the caller. A fresh 100-byte buffer is filled
                // and stored under the lock, even if the decoder call threw.
                if (Media.AudioConnectionsCount > 0)
                {
                    //audio histogram: must be set AFTER start completed (not as a param)
                    if (srcModule is IXAudioDecoder intxAudioDecoder)
                    {
                        var audioHistogram = new byte[100];
                        try
                        {
                            intxAudioDecoder.GetAudioDecoderHistogram(audioHistogram);
                        }
                        catch (Exception ex)
                        {
                            XStream.Log.Debug($"Could not generate audio histogram: {ex}");
                        }

                        lock (this)
                        {
                            lastAudioHistogram = audioHistogram;
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException($"Module {SrcModule} isn't a supported module with an audio decoder.");
                    }
                }
            }
        }

        /// <summary>
        /// With the automatic scheme on and the countdown at zero, moves currentRTSPScheme one step
        /// along RTSPAutomaticRoutingSchemeFallback. From a scheme with no entry (TcpInterleave),
        /// ResetRTSPRoutingScheme restarts at Unicast. The countdown then drops by one if it is
        /// positive. Trace after Start with the counter at 2: call 1 leaves 1, call 2 leaves 0,
        /// call 3 turns Unicast into Multicast. The new scheme is used the next time
        /// GetNetClientParameters builds RTSP parameters.
        /// </summary>
        public void CheckRtspAutomaticScheme()
        {
            if (enableRTSPAutomaticScheme && retryCountRTSPAutomaticScheme == 0)
            {
                if (RTSPAutomaticRoutingSchemeFallback.TryGetValue(currentRTSPScheme, out var fallbackScheme))
                {
                    currentRTSPScheme = fallbackScheme;
                    XStream.Log.Info($"Automatic routing scheme, falling back to {fallbackScheme}");
                }
                else
                {
                    ResetRTSPRoutingScheme();
                    XStream.Log.Info($"Automatic routing scheme failed, falling back to {currentRTSPScheme}.");
                }
            }

            if (retryCountRTSPAutomaticScheme > 0)
                retryCountRTSPAutomaticScheme--;
        }

        /// <summary>
        /// Dispose pattern: managed teardown through Destroy runs only from Dispose, not from the
        /// finalizer, and repeated calls do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                    Destroy();

                disposedValue = true;
            }
        }

        //============================================================================
        #region Setup/Load/Unload/..
        //============================================================================
        public void Reset()
        {
            // Clearing the description is allowed only while no source module exists.
            ThrowIfAlreadyCreated();
            streamInfo.Reset();
        }

        /// <summary>
        /// Each Init overload throws while a module exists, clears the description, stores the new
        /// content and recomputes the RTSP routing state. The retry countdown is zeroed before the
        /// check, so even a call that throws clears it.
        /// </summary>
        public void Init(IStreamContent sContent)
        {
            retryCountRTSPAutomaticScheme = 0;
            ThrowIfAlreadyCreated();
            streamInfo.Reset();
            streamInfo.StreamContent = sContent;
            ResetRTSPRoutingScheme();
        }

        /// <summary>
        /// Also copies the playlist item's duration, which makes IsValidDuration true unless that
        /// duration is TimeSpan.MinValue.
        /// </summary>
        public void Init(PlayListItem item)
        {
            retryCountRTSPAutomaticScheme = 0;
            ThrowIfAlreadyCreated();
            streamInfo.Reset();
            streamInfo.StreamContent = item.StreamContent;
            streamInfo.Duration = item.Duration;
            ResetRTSPRoutingScheme();
        }

        /// <summary>
        /// Sets a start/end interval while Duration stays unknown.
        /// </summary>
        public void Init(IStreamContent sContent, TimeSpan start, TimeSpan end)
        {
            retryCountRTSPAutomaticScheme = 0;
            ThrowIfAlreadyCreated();
            streamInfo.Reset();
            streamInfo.StreamContent = sContent;
            streamInfo.StartInterval = start;
            streamInfo.EndInterval = end;
            ResetRTSPRoutingScheme();
        }

        /// <summary>
        /// Combines the playlist duration with an explicit interval.
        /// </summary>
        public void Init(PlayListItem item, TimeSpan start, TimeSpan end)
        {
            retryCountRTSPAutomaticScheme = 0;
            ThrowIfAlreadyCreated();
            streamInfo.Reset();
            streamInfo.StreamContent = item.StreamContent;
            streamInfo.Duration = item.Duration;
            streamInfo.StartInterval = start;
            streamInfo.EndInterval = end;
            ResetRTSPRoutingScheme();
        }

        public bool IsValidDuration()
        {
            return streamInfo.IsValidDuration();
        }

        /// <summary>
        /// Releases what Create built so that ThrowIfAlreadyCreated no longer blocks Init or
        /// Create. It clears tracking state, disconnects and releases the link and the external
        /// module, destroys and disposes the source, and deletes every preview file of this stream.
        /// </summary>
        public override void Destroy()
        {
            Started = false;
            isLowLatency = false;
            statistics = null;
            CleanupScaling();

            ExternalModuleLink?.Dispose();
            ExternalModule?.Destroy();

            if (srcModule != null)
            {
                srcModule.Destroy();
                srcModule.Dispose();
                srcModule = null;
                GlobalDeviceNetChannelParameters = null;
            }

            // delAll drops the exclusion for the pending file and clears lastPreviewTempName.
            DeletePreviews(true);

            // The cancellation source is replaced, so a later CreateNetClient passes a token from
            // a live source.
            Cts.Dispose();
            Cts = new CancellationTokenSource();
        }

        /// <summary>
        /// Adopts a module that already exists instead of building one. Init runs first and throws
        /// if a module is already held; the setter then links the module to the external link.
        /// Frame info is read only from a module that reports it, and a non-zero pixel count sets
        /// up scaling and resets the preview timer. Started mirrors the module's own state so that
        /// Start and Stop act correctly.
        /// </summary>
        public void CreateFrom(IXModule sourceModule, IStreamContent streamContent)
        {
            Init(streamContent);
            SrcModule = sourceModule;
            if (SrcModule is IXVideoFrameInformable videoModule)
                videoModule.GetVideoFrameInfo(out xmslFrameSize, out xmslFrameRate, out xmslPixelFormat);

            if (xmslFrameSize.PixelCount > 0)
            {
                previewHandle = SetupScaling(307200);
                // ReSharper disable once RedundantAssignment - Force update of preview
                streamPreviewUpdateTime = DateTime.MinValue;
            }

            if (SrcModule is IXStartable startableModule)
                Started = startableModule.IsStarted;
        }

        #endregion
        //============================================================================

        #region Module Creation/Start/Stop...

        /// <summary>
        /// Create XMSL module
        /// </summary>
        public override void Create()
        {
            // Creating modules requires a session; a missing one is logged and thrown as a plain
            // Exception.
            if (null == XSession)
            {
                XStream.Log.Error("Invalid JalriTia Session!");
                throw new Exception("Invalid JalriTia Session!");
            }

            ThrowIfAlreadyCreated();

            // Network receivers build the client immediately. Local-storage and USB file readers
            // only record their settings, and the reader is built afterwards. Any other content
            // builds no module.
            switch (StreamContent)
            {
                case var netReceiverModule when netReceiverModule.IsNetReceiver():
                    CreateNetClient();
                    // Reset file settings
                    fileSettings = null;
                    break;

                case FileReader<FileSettingsLocalStorage> fileReaderLocal:
                    fileSettings = fileReaderLocal.Settings;
                    break;

                case FileReader<FileSettingsUSB> fileReaderUsb:
                    fileSettings = fileReaderUsb.Settings;
                    break;

                default:
                    break;
            }

            if (fileSettings is { })
                CreateFileReader();

            // Histogram setup runs here but acts only on a started audio decoder.
            PostApplyRefreshFeatures();

            if (SrcModule is IXVideoFrameInformable videoModule)
                videoModule.GetVideoFrameInfo(out xmslFrameSize, out xmslFrameRate, out xmslPixelFormat);

            // Without a known frame size no scaling is set up, and previews come from the source
            // handle.
            if (xmslFrameSize.PixelCount <= 0) return;
            previewHandle = SetupScaling(307200);
            // ReSharper disable once RedundantAssignment - Force update of preview
            streamPreviewUpdateTime = DateTime.MinValue;
        }

        /// <summary>
        /// Starts only a startable source that is not already started, and pushes extended
        /// parameters before the native start. On success the error and restart flags clear and the
        /// RTSP countdown is armed; if the native start throws, none of these change.
        /// </summary>
        public override void Start()
        {
            if (null != SrcModule && !Started && SrcModule is IXStartable srcModule)
            {
                SetParamsExBeforeStart();

                srcModule.Start();

                IsInError = false;
                Started = true;
                restartRequired = false;
                retryCountRTSPAutomaticScheme = RTSPAutomaticRoutingSchemeMaxAutomaticRetry;
            }
        }

        /// <summary>
        /// Stops only a started, startable source. The module and its links stay in place for a
        /// later Start.
        /// </summary>
        public override void Stop()
        {
            if (null != SrcModule && Started && SrcModule is IXStartable srcModule)
            {
                srcModule.Stop();

                Started = false;
            }
        }

        #endregion
        //============================================================================

        //============================================================================
        #region External Events
        //============================================================================

        public override bool IsXmslHandleOwner(ulong xmslHandle)
        {
            // Compares the stored handle with the event's handle converted to nint; with no source
            // module the comparison is false.
            return SrcModule?.Handle == (nint)xmslHandle;
        }

        /// <summary>
        /// An end-of-stream event for this source marks it stopped and in error without any
        /// teardown. An event for another handle is only logged.
        /// </summary>
        public override void OnStoppedOnEos(ulong xmslHandle)
        {
            if (SrcModule?.Handle == (nint)xmslHandle)
            {
                XStream.Log.Info($"EOS event received: ModuleHandle: {xmslHandle}... Nothing to do...");
                Started = false;
                IsInError = true;
            }
            else
            {
                XStream.Log.Error($"Un-expected EOS event received: ModuleHandle: {xmslHandle}! CurrentHandle: {SrcModule?.Handle}!");
            }
        }

        /// <summary>
        /// A failure on this source destroys everything, then schedules ExecuteRestart: immediately
        /// when the connection was impossible, after 5 seconds otherwise. Destroy runs first, so a
        /// later Create or Init is not blocked by ThrowIfAlreadyCreated. Events for other handles
        /// are only logged.
        /// </summary>
        public override void OnStoppedOnFailure(XMSLModuleReturnCodeEventArgs eventArgs)
        {
            var xmslHandle = eventArgs.ModuleHandle;
            if (SrcModule?.Handle == (nint)xmslHandle)
            {
                Started = false;
                Destroy();
                if (eventArgs.ReturnCode == NativeReturnCode.FailConnectionImpossible)
                {
                    // Retry now
                    XStream.Log.Info($"Connection Impossible event received: [{StreamDesc}]: ModuleHandle: {xmslHandle}... Retry now with RTSP fallback...");
                    ScheduleExecution(TimeSpan.FromSeconds(0), ExecuteRestart, this);
                }
                else
                {
                    // Wait for X seconds
                    var wait = TimeSpan.FromSeconds(5);
                    XStream.Log.Info($"Failure event received: [{StreamDesc}]: ModuleHandle: {xmslHandle} RetCode={eventArgs.ReturnCode}... Retry in {wait}...");
                    ScheduleExecution(wait /* seconds to wait before Start new Stream*/, ExecuteRestart, this);
                }
            }
            else
            {
                XStream.Log.Error($"Un-expected Failure event received: ModuleHandle: {xmslHandle}! CurrentHandle: {SrcModule?.Handle}!");
            }
        }

        #endregion


        //============================================================================
        #region Preview   
        public Span<byte> GrabPreview()
        {
            // Returns a span over the stored array without copying; the lock guards only the read
            // of the reference. Before any preview has been read the field is null, which converts
            // to an empty span.
            lock (this)
            {
                return lastPreview;
            }
        }

        /// <summary>
        /// Same pattern for the audio histogram, which starts as 100 zero bytes.
        /// </summary>
        public Span<byte> GrabAudioHistogram()
        {
            lock (this)
            {
                return lastAudioHistogram;
            }
        }

        /// <summary>
        /// Two-phase preview: first collects the JPEG requested on an earlier call, then asks for a
        /// new one, so GrabPreview returns bytes one request behind. The scaled external module is
        /// the frame source when scaling is set up, otherwise the source module itself is used.
        /// </summary>
        public void UpdatePreview(bool generatePreview = true)
        {
            ReadLastPreview();

            if (generatePreview)
            {
                var handle = previewHandle != 0 ? previewHandle : (ulong)SrcModule.Handle;
                GeneratePreview(handle);
            }
        }

        /// <summary>
        /// Reads the pending file only once it exists, then deletes it and clears the name so a new
        /// request can skip the throttle. If the file is not there yet, the name stays pending.
        /// Every path ends by deleting this stream's other preview files while sparing the pending
        /// one.
        /// </summary>
        private void ReadLastPreview()
        {
            try
            {
                if (File.Exists(lastPreviewTempName))
                {
                    lock (this)
                    {
                        lastPreview = File.ReadAllBytes(lastPreviewTempName);
                    }
                    File.Delete(lastPreviewTempName);
                    lastPreviewTempName = string.Empty;
                }
            }
            catch (Exception ex)
            {
                XStream.Log.Info($"Exception while Reading preview for Stream:[{StreamDesc}]. TempFile={lastPreviewTempName} Exception Msg,Stack: {ex.Message} {ex.StackTrace}");
            }
            finally
            {
                DeletePreviews();
            }
        }

        /// <summary>
        /// Without delAll the pending file is kept. With delAll every file of this stream is
        /// deleted and the pending name is forgotten.
        /// </summary>
        private void DeletePreviews(bool delAll = false)
        {
            DeletePreviewsStatic(delAll ? null : new[] { lastPreviewTempName }, StreamId);

            if (delAll && !string.IsNullOrWhiteSpace(lastPreviewTempName))
                lastPreviewTempName = string.Empty;
        }

        /// <summary>
        /// Skips the request when one is pending and the last accepted request was less than 0.2 s
        /// ago. Otherwise a new random name is used each time, for example
        /// "/tmp/&lt;StreamId&gt;.abcd1234.xyz.preview.jpg". After a non-Ok status or an exception,
        /// the previous pending name and request time stay as they were.
        /// </summary>
        private void GeneratePreview(ulong srcModuleHandle)
        {
            var currentTime = TimeProvider.UtcNow;

            if (!string.IsNullOrWhiteSpace(lastPreviewTempName)
                && currentTime - lastPreviewRequest < MinTimeSpanBetweenInFlightRequest)
            {
                return;
            }

            var temp = Path.GetRandomFileName();
            var lastPreviewName = $"{PreviewFolder}{StreamId}.{temp}.preview.jpg";
            try
            {
                var status = NativeMethods.Xmsl_WriteNextFrameToImageFile((nint)srcModuleHandle, lastPreviewName, NativeMethods.Xmsl_ImageFileFormat.XmslImgFmt_JPEG, false);
                if (status != NativeReturnCode.Ok)
                    throw new Exception($"XMSL WriteNextFrameToImageFile failed (status code: {status}).");

                // A pending file from an older request loses its exclusion here, and the next
                // DeletePreviews removes it.
                lastPreviewTempName = lastPreviewName;
                lastPreviewRequest = currentTime;
            }
            catch (Exception ex)
            {
                XStream.Log.Info($"Exception while generating preview for Stream:[{StreamDesc}]. {ex.Message} Stack: {ex.StackTrace}");
            }
        }
        #endregion Preview


        //============================================================================
        #region Private methods

        private void ThrowIfAlreadyCreated([CallerMemberName] string callSite = "")
        {
            // Guards every operation that needs an instance with no source module. The message
            // names the calling member through CallerMemberName.
            if (SrcModule != null)
            {
                var errorMessage = $"{GetType().Name} is currently created - \"{callSite}\" should not be called. Destroy must be called first!.";
                XStream.Log.Error(errorMessage);
                throw new InvalidOperationException(errorMessage);
            }
        }

        /// <summary>
        /// Only disconnects; the external module and the link remain for reuse.
        /// </summary>
        private void CleanupScaling()
        {
            if (ExternalModuleLink != null && ExternalModuleLink.IsConnected)
                ExternalModuleLink.Disconnect();
        }

        /// <summary>
        /// Links the source to the external module, whose frame keeps the stream's aspect ratio
        /// within maxPixelCount pixels, and returns the handle of that module: the previews are
        /// taken from it. The module is made again when destroyed or when the size changes.
        /// </summary>
        private ulong SetupScaling(ulong maxPixelCount)
        {
            // Without a session-made external module and link no scaling happens, and returning 0
            // makes UpdatePreview use the source handle.
            if (ExternalModule == null || ExternalModuleLink == null)
                return 0;

            CleanupScaling();

            // The scale keeps the aspect ratio and never enlarges. Example with maxPixelCount
            // 307200 and a 1920×1080 frame (2,073,600 pixels): sqrt(0.148) ≈ 0.385 gives 739×415,
            // which the mask rounds down to even as 738×414. A frame already under the limit keeps
            // its size, rounded down to even.
            var scale = Math.Min(1.0, Math.Sqrt((double)maxPixelCount / xmslFrameSize.PixelCount));
            var frameSize = new NativeMethods.Xmsl_Size((uint)(xmslFrameSize.m_uiWidth * scale) & ~1u, (uint)(xmslFrameSize.m_uiHeight * scale) & ~1u);
            // A new external module is made only when the old one no longer exists or has a
            // different frame size. It takes the source's pixel format and frame rate, and the
            // link's destination moves to it.
            if (!ExternalModule.Exists || ExternalModule.Parameters.m_oFrameSize != frameSize)
            {
                ExternalModule.Dispose();
                ExternalModule = XSession.Create<IXExternal, NativeMethods.Xmsl_ExternalParam>(new NativeMethods.Xmsl_ExternalParam
                {
                    m_oFrameSize = frameSize,
                    m_oPixelFormatAndColorSpace = (int)xmslPixelFormat,
                    m_oFrameRate = xmslFrameRate
                }, $"XMediaContent[{uniqueId}].ExternalModule");
                ExternalModuleLink.Destination = ExternalModule;
            }

            // The link is always reconnected from the current source. The returned handle is the
            // external module's, and GeneratePreview writes frames from it.
            ExternalModuleLink.Source = SrcModule;
            ExternalModuleLink.Connect();
            return (ulong)ExternalModule.Handle;
        }

        /// <summary>
        /// RTSP settings that give a routing scheme fix it and disable automatic fallback. Settings
        /// without one turn automatic fallback on, starting from Unicast. Non-RTSP content leaves
        /// both fields as they were.
        /// </summary>
        private void ResetRTSPRoutingScheme()
        {
            var netReceiverModule = StreamContent;
            var netReceiverSettings = netReceiverModule.NetReceiverSettings();
            if (netReceiverSettings is NetReceiverSettingsRTSP netReceiverSettingsRTSP)
            {
                var netReceiverSettingsRTSPRoutingScheme = netReceiverSettingsRTSP.RoutingScheme;
                if (netReceiverSettingsRTSPRoutingScheme.HasValue)
                {
                    enableRTSPAutomaticScheme = false;
                    currentRTSPScheme = netReceiverSettingsRTSP.RoutingScheme ?? (netReceiverSettingsRTSP.SuggestedMulticastAddress != null ? RoutingScheme.Multicast : RoutingScheme.Unicast);
                }
                else
                {
                    enableRTSPAutomaticScheme = true;
                    currentRTSPScheme = RoutingScheme.Unicast;
                }
            }
        }

        /// <summary>
        /// Builds the reader once; calling this while a module exists throws. The module name
        /// includes the content's friendly name.
        /// </summary>
        private void CreateFileReader()
        {
            if (SrcModule is null)
            {
                SrcModule = XSession.Create<IXFileReader, NativeMethods.Xmsl_ReadFileParam>(GetFileReaderParameters(StreamContent), "FileReader[" + StreamContent.FriendlyName + "]", new object[]{});
            }
            else throw new Exception("Source Module Alredy Created!");
        }

        /// <summary>
        /// Both file kinds map to the same native parameters: the file path, and looping unless
        /// NoLoop is set.
        /// </summary>
        private NativeMethods.Xmsl_ReadFileParam GetFileReaderParameters(IStreamContent readerModule)
        {
            switch (readerModule)
            {
                case FileReader<FileSettingsLocalStorage> fileReaderLocal:
                    return new NativeMethods.Xmsl_ReadFileParam
                    {
                        m_szPath = fileReaderLocal.Settings.FilePath,
                        m_bLoop = !fileReaderLocal.Settings.NoLoop
                    };

                case FileReader<FileSettingsUSB> fileReaderUsb:
                    return new NativeMethods.Xmsl_ReadFileParam
                    {
                        m_szPath = fileReaderUsb.Settings.FilePath,
                        m_bLoop = !fileReaderUsb.Settings.NoLoop
                    };

                default:
                    var errorMessage = $"fileReader module specialized on unknown File setting type: {readerModule.GetType().GetGenericArguments()[0].ToString()}";
                    XStream.Log.Error(errorMessage);
                    throw new Exception(errorMessage);
            }
        }
        
        /// <summary>
        /// Builds the network client from its settings. When the content names an encoder, it first
        /// queries that encoder for private stream data, which can switch the protocol to a net
        /// channel, enable low latency and supply HDCP details. A failed query is logged, and the
        /// client is then built from the settings alone.
        /// </summary>
        private void CreateNetClient()
        {
            if (SrcModule is { }) throw new Exception("Source Module Already Created!");

            var parameters = GetNetClientParameters(StreamContent);
            StreamInformation streamInformation = null;
            ushort globalDeviceChannelPort = 0;

            isLowLatency = false;
            if (StreamContent.EncoderUri != null)
            {
                var encoderHostName = StreamContent.EncoderUri.Host;

                try
                {
                    using (var client = new JsonServiceClient("https://" + encoderHostName))
                    {
                        client.RequestFilter = req =>
                        {
                            req.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => true;
                        };

                        client.Timeout = TimeSpan.FromSeconds(7);
                        // The request waits up to 7 s and is cancelled through Cts. The stream
                        // entry is matched by equality of its URI with the content's URI.
                        var result = client.SendAsync<GetStreamsResponse>(new GetStreamsRequest(), Cts.Token).Result;
                        globalDeviceChannelPort = (ushort)result.GlobalDeviceNetChannelPort;
                        streamInformation = result.Streams.FirstOrDefault(p => p.Uri == (StreamContent.Uri));
                    }
                }
                catch (Exception ex)
                {
                    XStream.Log.Warn($"Could not fetch the encoder's private stream information. disabling support for local per-stream net channel. Exception: {ex}");
                }

                // A non-zero global port registers the device-wide net channel with the pipeline
                // controller. Its callback stores the parameters, which makes NetChannelEnabled
                // report true.
                if (globalDeviceChannelPort > 0)
                {
                    var deviceNetChannelCp  = GetDeviceNetChannelClientParameters(encoderHostName, globalDeviceChannelPort);

                    var sharableNetClient = Media.PipelineController.GetDeviceNetClient(deviceNetChannelCp, p =>
                    {
                        GlobalDeviceNetChannelParameters = p;
                    });
                }
            }

            // isProtoRtp is true for every protocol except RTSP, TS included. Parameters from
            // GetNetClientParameters always carry m_bLongUrl, so in that case the long URL is
            // replaced by the encoder's host name.
            var isProtoRtp = parameters.m_eProtocol != NativeProtocol.XmslProtocol_Rtsp;
            if (isProtoRtp && StreamContent.EncoderUri != null)
            {
                if (parameters.m_uiNetChannelOptions.HasFlag(NativeMethods.NetChannelClientOptions.m_bLongUrl))
                    parameters.m_szLongUrl = StreamContent.EncoderUri.Host;
                else
                    parameters.m_szUrl = StreamContent.EncoderUri.Host;
            }


            if (streamInformation != null)
            {
                // Low latency needs the encoder's flag plus some net channel port, per-stream or
                // global. Example: an entry with IsLowLatency true, NetChannelPort 0 and a global
                // port of 0 leaves isLowLatency false.
                isLowLatency = streamInformation.IsLowLatency && (streamInformation.NetChannelPort > 0 || globalDeviceChannelPort > 0);

                parameters.m_uiNetChannelOptions |= NativeMethods.NetChannelClientOptions.m_bForceRtcpInterval;
                parameters.m_eNetLibrary = NativeMethods.Xmsl_NetLibrary.XmslNetLib_Private;

                // A per-stream port switches the protocol to its net-channel variant; for example,
                // Rtp with port 5000 becomes RtpNetChannel on port 5000. Any other protocol throws
                // before any module is created.
                if (streamInformation.NetChannelPort > 0)
                {
                    switch (parameters.m_eProtocol)
                    {
                        case NativeProtocol.XmslProtocol_Rtp:
                            parameters.m_eProtocol = NativeProtocol.XmslProtocol_RtpNetChannel;
                            break;

                        case NativeProtocol.XmslProtocol_Rtsp:
                            parameters.m_eProtocol = NativeProtocol.XmslProtocol_RtspNetChannel;
                            break;

                        case NativeProtocol.XmslProtocol_Ts:
                            parameters.m_eProtocol = NativeProtocol.XmslProtocol_TsNetChannel;
                            break;

                        default:
                            throw new Exception($"Unsupported protocol in secure mode: {parameters.m_eProtocol}");
                    }

                    parameters.m_uiNetChannelPort = streamInformation.NetChannelPort;
                }
            }

            // HDCP info is null when no stream entry was found.
            HDCPInformationList = streamInformation?.HDCPInformationList;
            SrcModule = XSession.Create<IXNetClient, NativeClientParameters>(parameters, "NetClient[" + StreamContent.FriendlyName + "]", new object[] { });
        }

        /// <summary>
        /// Maps each receiver type to native client parameters. RTSP uses currentRTSPScheme when
        /// its settings leave the routing scheme unset, RTP and MP2TS default to Multicast, and SRT
        /// must be Unicast.
        /// </summary>
        private NativeMethods.Xmsl_NetClientParam GetNetClientParameters(IStreamContent netReceiverModule)
        {
            // Shared builder: resolves the target URI, fills in protocol, long URL, bit rate and
            // base port, and for multicast or any non-RTSP protocol resolves the address and
            // stores it in reversed byte order.
            NativeMethods.Xmsl_NetClientParam GenerateParams(NativeProtocol protocol, Uri uri, string address, RoutingScheme routingScheme, uint maxBitRate, ushort basePort)
            {
                var networkContext = Media.PipelineController.NetworkContext;
                var firstUnicastAddress = networkContext?.EthernetInterface1?.Ipv4Address ?? networkContext?.EthernetInterface1?.Ipv6Address;
                // RTSP over TCP interleave uses base port 1, whatever the caller passed.
                if (protocol == NativeProtocol.XmslProtocol_Rtsp && routingScheme == RoutingScheme.TcpInterleave)
                    basePort = 1;

                Uri uri2;
                // A given URI wins. Otherwise one is built from the protocol's scheme, the
                // configured address or the first interface address, and the base port. Build
                // errors are logged and rethrown.
                if (uri is { })
                {
                    uri2 = uri;
                }
                else
                {
                    try
                    {
                        uri2 = new UriBuilder
                        {
                            Scheme = protocol.ToManaged().ToScheme(),
                            Host = address ?? firstUnicastAddress,
                            Port = basePort,
                        }.Uri;
                    }
                    catch (Exception ex)
                    {
                        XStream.Log.Error($"Failed to build the URI. protocol = {protocol}, address = {address}, firstUnicastAddress = {firstUnicastAddress}. The exception is {ex.Message}");
                        throw;
                    }
                }

                // The bit rate is passed in thousands with integer division: 8,000,000 becomes
                // 8000, and 1,999 becomes 1.
                var parameters = new NativeMethods.Xmsl_NetClientParam
                {
                    m_eProtocol = protocol,
                    m_szLongUrl = uri2.ToString(),
                    m_uiNetChannelOptions = NativeMethods.NetChannelClientOptions.m_bLongUrl,
                    m_uiMaxBitRate = maxBitRate / 1000,
                    m_uiBasePort = basePort,
                };

                // Add unicast or multicast IP if required (need with SAP)
                if (routingScheme == RoutingScheme.Multicast
                    || protocol != NativeProtocol.XmslProtocol_Rtsp)
                {
                    // An empty address falls back by scheme. Unicast uses this device's interface
                    // address; Multicast with RTSP takes the result of
                    // GenerateDefaultMulticastAddress; Multicast with any other protocol throws.
                    var finalAddress = address;
                    if (string.IsNullOrWhiteSpace(finalAddress))
                    {
                        switch (routingScheme)
                        {
                            case RoutingScheme.Unicast:
                                finalAddress = firstUnicastAddress;
                                break;

                            case RoutingScheme.Multicast:
                                if (protocol == NativeProtocol.XmslProtocol_Rtsp)
                                {
                                    finalAddress = GenerateDefaultMulticastAddress<NetReceiverSettingsRTSP>(settings => settings.SuggestedMulticastAddress);
                                }
                                else
                                    throw new InvalidOperationException($"Unsupported protocol {protocol}");

                                break;
                        }
                    }

                    // Resolves the address (an IP literal resolves to itself) and keeps the first
                    // IPv4 result and the first IPv6 result that is not link-local.
                    var addresses = Dns.GetHostAddresses(finalAddress);
                    var firstAddressIpv4 = addresses
                        .Where(hostAddress => hostAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        .FirstOrDefault();

                    var firstValidAddressIpv6 = addresses
                        .Where(hostAddress => hostAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                        .Where(hostAddress => !hostAddress.IsIPv6LinkLocal && !hostAddress.IsIPv6LinkLocal)
                        .FirstOrDefault();

                    if (firstAddressIpv4 != null)
                        parameters.m_auiMcastAddr = firstAddressIpv4.GetAddressBytes().Reverse().ToArray();

                    // An IPv6 result is copied reversed into the fixed array and switches the
                    // client to IPv6. Both fields may be set when the name resolves to both
                    // families.
                    if (firstValidAddressIpv6 != null)
                    {
                        var addressBytesIpv6 = firstValidAddressIpv6.GetAddressBytes().Reverse().ToArray();
                        Buffer.BlockCopy(addressBytesIpv6, 0, parameters.m_auiMcastAddrIPv6, 0, addressBytesIpv6.Count());
                        parameters.m_bUseIPv6 = true;
                    }
                }

                return parameters;
            }

            switch (netReceiverModule)
            {
                case NetReceiver<NetReceiverSettingsRTSP> rtspReceiver:
                {
                    var settings = rtspReceiver.Settings;
                    // RTSP passes base port 0; with TcpInterleave, GenerateParams replaces it with
                    // 1.
                    return GenerateParams(NativeProtocol.XmslProtocol_Rtsp, settings.Uri, settings.SuggestedMulticastAddress, settings.RoutingScheme ?? currentRTSPScheme, settings.ExpectedMaxBitRate, 0);
                }

                case NetReceiver<NetReceiverSettingsRTP> rtpReceiver:
                {
                    var settings = rtpReceiver.Settings;
                    return GenerateParams(NativeProtocol.XmslProtocol_Rtp, null, settings.Address, settings.RoutingScheme ?? RoutingScheme.Multicast, settings.ExpectedMaxBitRate, settings.BasePort);
                }

                case NetReceiver<NetReceiverSettingsMP2TS> mp2tsReceiver:
                {
                    var settings = mp2tsReceiver.Settings;
                    return GenerateParams(NativeProtocol.XmslProtocol_Ts, null, settings.Address, settings.RoutingScheme ?? RoutingScheme.Multicast, settings.ExpectedMaxBitRate, settings.BasePort);
                }

                case NetReceiver<NetReceiverSettingsSRT> srtReceiver:
                {
                    var settings = srtReceiver.Settings;
                    // SRT uses the TS protocol, is unicast only, and copies its mode, latency,
                    // passphrase and key length from the settings. Any mode other than Listener
                    // adds m_bSrtSkipConfigure.
                    var computedRoutingScheme = settings.RoutingScheme ?? RoutingScheme.Unicast;
                    if (computedRoutingScheme != RoutingScheme.Unicast)
                        throw new InvalidOperationException($"SRT support only unicast routing scheme (settings {computedRoutingScheme})");

                    var pc = GenerateParams(NativeProtocol.XmslProtocol_Ts, null, settings.UnicastAddress, RoutingScheme.Unicast, settings.ExpectedMaxBitRate, settings.BasePort);

                    pc.m_bEnableSrt = true;
                    pc.m_eSrtMode = (NativeMethods.Xmsl_SrtMode)settings.Mode;
                    pc.m_uiSrtLatencyMsec = (uint)settings.Latency;
                    pc.m_szSrtPassphrase = settings.Passphrase;
                    pc.m_uiSrtKeyLength = settings.EncryptionKeyLength;

                    if (pc.m_eSrtMode != NativeMethods.Xmsl_SrtMode.XmslSrtMode_Listener)
                        pc.m_uiNetChannelOptions |= NativeMethods.NetChannelClientOptions.m_bSrtSkipConfigure;

                    return pc;
                }

                default:
                    // Unknown receiver types are logged and thrown.
                    var errorMessage = $"netReceiver module specialized on unknown NetReceiver setting type: {netReceiverModule.GetType().GetGenericArguments()[0].ToString()}";
                    XStream.Log.Error(errorMessage);
                    throw new Exception(errorMessage);
            }
        }
                
        /// <summary>
        /// Parameters for the device-wide net channel: RTP net channel with the long URL and net
        /// channel options, the encoder's host as URL, this device's first interface address
        /// reversed into m_auiMcastAddr, the global port, and base port 6. A null host gives null.
        /// The interface address must parse as an IP literal.
        /// </summary>
        private  NativeMethods.Xmsl_NetClientParam? GetDeviceNetChannelClientParameters(string deviceNetChannelAddress, ushort globalDeviceChannelPort)
        {
            NativeMethods.Xmsl_NetClientParam? clientParameters = null;
            if (deviceNetChannelAddress is { })
            {
                var networkContext = Media.PipelineController.NetworkContext;
                var firstUnicastAddress = networkContext.EthernetInterface1.Ipv4Address ?? networkContext.EthernetInterface1.Ipv6Address;

                clientParameters = new NativeMethods.Xmsl_NetClientParam
                {
                    m_eProtocol = NativeMethods.Xmsl_NetProtocol.XmslProtocol_RtpNetChannel,
                    m_uiNetChannelOptions = NativeMethods.NetChannelClientOptions.m_bLongUrl | NativeMethods.NetChannelClientOptions.m_bUseNetChannel,
                    m_szLongUrl = deviceNetChannelAddress,
                    m_auiMcastAddr = IPAddress.Parse(firstUnicastAddress).GetAddressBytes().Reverse().ToArray(),
                    m_uiNetChannelPort = globalDeviceChannelPort,
                    m_uiBasePort = 6
                };
            }

            return clientParameters;
        }

        /// <summary>
        /// Gathers hosts already in use in the applied pipeline: the URIs of stream-identity
        /// modules and the multicast addresses set in modules of the given settings type. Nulls are
        /// dropped, and this device's interface address is put first (IPv6 when available). The
        /// sequence is lazy, so it is evaluated inside IPAddressHelper.NewMulticastAddressAsString,
        /// whose result is returned. Without an interface, the helper receives null.
        /// </summary>
        private string GenerateDefaultMulticastAddress<TSettings>(Func<TSettings, string> settingsMulticastAddressGetter)
            where TSettings : NetReceiverSettingsBase, IDeepCloneable, new()
        {
            IEnumerable<string> otherUris = null;
            var ethernetInterface1 = NetworkContext?.EthernetInterface1;
            if (ethernetInterface1 != null)
            {
                var streamingUris = AppliedPipeline.Modules.Where(m => m is IStreamIdentity).Select(p => ((IStreamIdentity)p).Uri?.ToString())
                    .Concat(AppliedPipeline.Modules.Select(m => m as ModuleBase<TSettings>).Where(p => null != p).Select(p => settingsMulticastAddressGetter(p.Settings)));
                otherUris = streamingUris.Select(p => p == null ? null : new UriBuilder(p).Host)
                    .Where(p => p != null);

                if (ethernetInterface1.IsIPv6Available)
                    otherUris = otherUris.Prepend(ethernetInterface1.Ipv6Address);
                else
                    otherUris = otherUris.Prepend(ethernetInterface1.Ipv4Address);
            }

            var address = IPAddressHelper.NewMulticastAddressAsString(otherUris);
            return address;
        }
        #endregion
    }
}
