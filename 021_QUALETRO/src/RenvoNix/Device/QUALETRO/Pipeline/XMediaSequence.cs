using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using log4net;
using ServiceStack.Configuration;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Modules;
using RenvoNix.Device.QUALETRO.Extensions;
using RenvoNix.Device.QUALETRO.IO.LocalOutput;
using RenvoNix.Utils;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Extensions;
using Device.QUALETRO;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    /// <summary>
    /// One source module of the applied pipeline (a file, a network stream, a play list or a
    /// scheduler) with the stream that plays it and its connections: a video link per panel that
    /// shows it on a local display output, an audio link per local audio output that plays it.
    /// The links follow the stream's current content.
    /// </summary>
    public class XMediaSequence : IMediaSequenceInformation, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly List<VideoConnection> videoConnections = new List<VideoConnection>();
        private readonly List<AudioConnection> audioConnections = new List<AudioConnection>();
        private bool disposedValue;

        public XMediaSequence(PipelineController pipelineController, IStream sourceModule, IResolver resolver)
        {
            PipelineController = pipelineController;
            SourceModule = sourceModule;
            // The session must be known before the stream: its contents create their modules in it.
            XSession = resolver.TryResolve<XSession<ISV2Architecture>>();

            switch (sourceModule)
            {
                case PlayList playList:
                    XStream = new XPlayList(this, playList, resolver);
                    break;

                case StreamScheduler streamScheduler:
                    XStream = new XStreamScheduler(this, streamScheduler, resolver);
                    break;

                case IStreamContent streamContent:
                    var content = new XMediaContent(this, resolver);
                    content.Init(streamContent);
                    XStream = content;
                    break;

                default:
                    throw new Exception("Un-expected/Invalid stream module: " + sourceModule);
            }
        }

        ~XMediaSequence()
        {
            Dispose(false);
        }

        public PipelineController PipelineController { get; }

        public IXSession XSession { get; }

        /// <summary>
        /// The pipeline module this sequence plays; an equal module of a new pipeline keeps it.
        /// </summary>
        public IStream SourceModule { get; }

        public XStream XStream { get; }

        public IStreamIdentity StreamIdentity => (IStreamIdentity)XStream.CurrContent ?? SourceModule as IStreamIdentity;

        /// <summary>
        /// The source module of the current content, null until it is created.
        /// </summary>
        public IXModule CurrXModule => XStream.CurrContent?.SrcModule;

        public int VideoConnectionsCount => videoConnections.Count;

        public int AudioConnectionsCount => audioConnections.Count;

        /// <summary>
        /// Keeps the video decoded when no output of this device shows it, so that its preview
        /// still works: set while a video panel of the pipeline takes the stream.
        /// </summary>
        public bool ForceEnableVideo { get; set; }

        /// <summary>
        /// One bit per output index that shows or plays the stream.
        /// </summary>
        public BitVector32 OutputUsed
        {
            get
            {
                var outputUsed = new BitVector32(0);
                foreach (var connection in videoConnections.Where(p => p.IsVideoConnected))
                    outputUsed[1 << (int)connection.Output.OutputIdx] = true;
                foreach (var connection in audioConnections.Where(p => p.IsConnected))
                    outputUsed[1 << (int)connection.Output.OutputIdx] = true;
                return outputUsed;
            }
        }

        internal IEnumerable<VideoConnection> VideoConnections => videoConnections;

        /// <summary>
        /// The connection of the panel on the output; an equal panel of a new pipeline keeps its
        /// connection.
        /// </summary>
        public VideoConnection AddConnection(LocalDisplayOutput output, VideoPanel videoPanel)
        {
            var connection = videoConnections.FirstOrDefault(p => p.Output == output && p.VideoPanel == videoPanel);
            if (connection == null)
            {
                connection = new VideoConnection(this, output, videoPanel);
                videoConnections.Add(connection);
            }
            else
            {
                connection.VideoPanel = videoPanel;
            }
            return connection;
        }

        public AudioConnection AddConnection(LocalAudioOutput output, IAudioSource audioSource)
        {
            var connection = audioConnections.FirstOrDefault(p => p.Output == output && p.AudioSource == audioSource);
            if (connection == null)
            {
                connection = new AudioConnection(this, output, audioSource);
                audioConnections.Add(connection);
            }
            else
            {
                connection.AudioSource = audioSource;
            }
            return connection;
        }

        public void RemoveConnection(VideoConnection connection)
        {
            if (videoConnections.Remove(connection))
                connection.Dispose();
        }

        public void RemoveConnection(LocalAudioOutput output, IAudioSource audioSource)
        {
            foreach (var connection in audioConnections.Where(p => p.Output == output && p.AudioSource == audioSource).ToList())
            {
                audioConnections.Remove(connection);
                connection.Dispose();
            }
        }

        public bool IsConnected(IXAudioPlayback audioPlayback)
        {
            return audioConnections.Any(p => p.Destination == audioPlayback && p.IsConnected);
        }

        public AudioConnection FindAudioConnection(Func<AudioConnection, bool> predicate)
        {
            return audioConnections.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Links the source module of the content (the current one when null) to every output.
        /// Links already on that module are left as they are.
        /// </summary>
        public void ConnectAll(XMediaContent content)
        {
            var source = (content ?? XStream.CurrContent)?.SrcModule;
            if (source == null || source.Handle == IntPtr.Zero)
                return;

            foreach (var connection in videoConnections)
                connection.Connect(source);
            foreach (var connection in audioConnections)
                connection.Connect(source);
        }

        public void DisconnectAll()
        {
            foreach (var connection in videoConnections)
                connection.Disconnect();
            foreach (var connection in audioConnections)
                connection.Disconnect();
        }

        /// <summary>
        /// The display of an output changed: the video links take its new frame size.
        /// </summary>
        public void OnConfigurationChanged()
        {
            foreach (var connection in videoConnections)
                connection.Reconnect();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the stream's pending work, then drops the links and destroys the stream's modules.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    XStream.NotifyPendingDestruction();
                    XStream.EndPendingTask();
                    foreach (var connection in videoConnections)
                        connection.Dispose();
                    videoConnections.Clear();
                    foreach (var connection in audioConnections)
                        connection.Dispose();
                    audioConnections.Clear();
                    XStream.Destroy();
                    XStream.Dispose();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// The link of the stream to a panel of a local display output: into one of the output's
        /// compositor ports, placed, cropped and scaled as the panel says, with an overlay above it
        /// for the media names when the pipeline shows them.
        /// </summary>
        public class VideoConnection : IVideoConnection, IDisposable
        {
            private readonly IXVideoLink link;
            private readonly uint portIndex;
            private IXVideoLink overlayLink;
            private uint overlayPortIndex = uint.MaxValue;
            private uint? compositorSyncGroup;
            private bool avSyncEnabled = true;
            private bool isLowLatencyEnabled;

            public VideoConnection(XMediaSequence media, LocalDisplayOutput output, VideoPanel videoPanel)
            {
                Media = media;
                Output = output;
                VideoPanel = videoPanel;
                portIndex = output.AcquireStreamDstPortIndex();
                if (portIndex == uint.MaxValue)
                    throw new Exception($"DisplayOutput[{output.OutputIdx}]: no compositor port left for a stream.");

                link = media.XSession.CreateVideoLink(new NativeMethods.Xmsl_ModLinkVideoParam
                {
                    m_oHdr = { m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Video }
                });
                link.Name = $"Media[{media.SourceModule.ModuleID}].VideoLink{output.OutputIdx}.{portIndex}";
            }

            public XMediaSequence Media { get; }

            public LocalDisplayOutput Output { get; }

            public VideoPanel VideoPanel { get; set; }

            public NativeMethods.Xmsl_PixelFormat PixelFormat => Media.XStream.CurrContent?.XmslPixelFormat ?? NativeMethods.Xmsl_PixelFormat.Unknown;

            public bool IsVideoConnected => link.IsConnected;

            /// <summary>
            /// Takes effect at the next (re)connection.
            /// </summary>
            public bool IsLowLatencyEnabled
            {
                get => isLowLatencyEnabled;
                set => isLowLatencyEnabled = value;
            }

            public bool DisplayMediaNamesOnScreen => Media.PipelineController.PipelineSettings?.Settings?.DisplayMediaNamesOnScreen ?? false;

            /// <summary>
            /// The drawing of the media names, null while they are not shown.
            /// </summary>
            public IXDrawing Overlay { get; private set; }

            /// <summary>
            /// The size of the stream's picture on the output, which the overlay covers.
            /// </summary>
            public NativeMethods.Xmsl_Size OverlayFullSize { get; private set; }

            /// <summary>
            /// The output's audio/video sync group is left to the audio that attaches to the
            /// stream; the link then only syncs with the streams of the same encoder.
            /// </summary>
            public void DisableAVSync()
            {
                avSyncEnabled = false;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            public void Connect(IXModule source)
            {
                if (link.IsConnected && link.Source == source)
                    return;

                Disconnect();

                var content = Media.XStream.CurrContent;
                if (content != null && content.SrcModule == source)
                    compositorSyncGroup = Output.AcquireCompositorSyncGroup(content);

                if (!TryGetParameters(source, out var parameters, out var panelSize))
                    return;

                link.Parameters = parameters;
                link.Connect(source, Output.Compositor, portIndex);
                ConnectOverlay(parameters, panelSize);
            }

            /// <summary>
            /// Links again when the parameters the panel and the output give now differ from those
            /// of the link, and links a created source that is not linked yet. The output's periodic
            /// update calls it while the stream's own thread may be linking: one at a time.
            /// </summary>
            [MethodImpl(MethodImplOptions.Synchronized)]
            public void Reconnect()
            {
                var source = link.IsConnected ? link.Source : Media.CurrXModule;
                if (source == null || source.Handle == IntPtr.Zero)
                    return;

                if (link.IsConnected && TryGetParameters(source, out var parameters, out _) && parameters == link.Parameters)
                    return;

                Disconnect();
                Connect(source);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            public void Disconnect()
            {
                if (link.IsConnected)
                    link.Disconnect();
                if (compositorSyncGroup.HasValue)
                {
                    Output.ReleaseCompositorSyncGroup(compositorSyncGroup.Value);
                    compositorSyncGroup = null;
                }
                DisconnectOverlay();
            }

            public void Dispose()
            {
                Disconnect();
                link.Dispose();
                overlayLink?.Dispose();
                overlayLink = null;
                if (overlayPortIndex != uint.MaxValue)
                    Output.ReleaseStreamDstPortIndex((int)overlayPortIndex);
                Output.ReleaseStreamDstPortIndex((int)portIndex);
            }

            /// <summary>
            /// Places the panel on the output: the output shows its part (OrigLayoutRect) of the
            /// layout, the panel takes its LayoutRect of the layout, the source region of the
            /// stream is scaled into it. False when the panel falls outside the output or the
            /// source gives no frame size.
            /// </summary>
            private bool TryGetParameters(IXModule source, out NativeMethods.Xmsl_ModLinkVideoParam parameters, out NativeMethods.Xmsl_Size panelSize)
            {
                parameters = default;
                panelSize = default;

                var settings = VideoPanel.Settings;
                var outputSize = Output.VideoMode.m_oFrameSize;
                var streamSize = default(NativeMethods.Xmsl_Size);
                if (source is IXVideoFrameInformable informable)
                    ValvoRo.JalriTia.Extensions.XVideoFrameInformableExtensions.GetVideoFrameInfo(informable, out streamSize, out _, out _);
                if (outputSize.PixelCount == 0 || streamSize.PixelCount == 0)
                    return false;

                var streamRect = new RectangleDouble { Right = streamSize.m_uiWidth, Bottom = streamSize.m_uiHeight };
                var sourceRegion = (settings.SourceRegion ?? RectangleDouble.Default).Scale(streamRect);
                var outputRect = Output.VideoOut?.Settings?.OrigLayoutRect ?? RectangleDouble.Default;

                // In layout coordinates scaled by the stream size, so that NoScale keeps the
                // stream's pixels.
                var layoutSpace = new RectangleDouble { Right = outputSize.m_uiWidth / outputRect.Width, Bottom = outputSize.m_uiHeight / outputRect.Height };
                var builder = new PanelCoordinatesBuilder(sourceRegion, (settings.LayoutRect ?? RectangleDouble.Default).Scale(layoutSpace), layoutSpace);
                builder.AddOutput((int)Output.OutputIdx, outputRect.Scale(layoutSpace));
                var coordinates = builder.GetOutputCoordinates(settings.ScalingType).First();
                if (coordinates.DestinationRegion == null || coordinates.DestinationRegion.IsEmpty)
                    return false;

                var dstRect = coordinates.DestinationRegion.Scale(layoutSpace).ToXmslRect();
                var srcRect = coordinates.SourceRegion.Scale(sourceRegion.Size).Offset(sourceRegion.Position).ToXmslRect();
                panelSize = dstRect.m_oSize;

                parameters = new NativeMethods.Xmsl_ModLinkVideoParam
                {
                    m_oHdr = { m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Video },
                    m_uiActiveParams = NativeMethods.ModLinkVideoActiveParams.m_bSrcRect | NativeMethods.ModLinkVideoActiveParams.m_bDstRect |
                                       NativeMethods.ModLinkVideoActiveParams.m_bScaleType | NativeMethods.ModLinkVideoActiveParams.m_bZOrder |
                                       NativeMethods.ModLinkVideoActiveParams.m_bPivot | NativeMethods.ModLinkVideoActiveParams.m_bFlip |
                                       NativeMethods.ModLinkVideoActiveParams.m_bProcAmp,
                    m_oSrcRect = srcRect,
                    m_oDstRect = dstRect,
                    // The rectangles above already place the scaled source.
                    m_eScaleType = NativeMethods.Xmsl_ScaleType.XmslScType_Fill,
                    m_ePivot = settings.Pivot.ToNative(),
                    m_eFlip = settings.Flip.ToNative(),
                    m_oProcAmp = (settings.ProcAmps ?? new ProcAmps()).ToNative(),
                    m_uiZOrder = ZOrder.GetStreamZOrder(VideoPanel),
                };
                if (settings.Opacity < 1000)
                {
                    parameters.m_uiActiveParams |= NativeMethods.ModLinkVideoActiveParams.m_bTransparency;
                    parameters.m_uiTransparency = (uint)Math.Max(0, 1000 - settings.Opacity);
                }
                var syncGroup = compositorSyncGroup ?? (avSyncEnabled ? Output.AudioVideoSyncGroup : (uint?)null);
                if (syncGroup.HasValue)
                {
                    parameters.m_uiActiveParams |= NativeMethods.ModLinkVideoActiveParams.m_bSyncGroupId;
                    parameters.m_uiSyncGroupId = syncGroup.Value;
                }
                if (isLowLatencyEnabled)
                    parameters.m_uiActiveParams |= NativeMethods.ModLinkVideoActiveParams.m_bLowLatency;
                return true;
            }

            /// <summary>
            /// Draws the media names over the stream's picture, just above it.
            /// </summary>
            private void ConnectOverlay(NativeMethods.Xmsl_ModLinkVideoParam streamParameters, NativeMethods.Xmsl_Size panelSize)
            {
                if (!DisplayMediaNamesOnScreen || panelSize.PixelCount == 0)
                    return;

                if (overlayPortIndex == uint.MaxValue)
                    overlayPortIndex = Output.AcquireStreamDstPortIndex();
                if (overlayPortIndex == uint.MaxValue)
                    return;

                OverlayFullSize = panelSize;
                Overlay = Media.XSession.Create<IXDrawing, NativeMethods.Xmsl_DrawingParam>(new NativeMethods.Xmsl_DrawingParam
                {
                    m_oParamHdr = { m_eType = NativeMethods.Xmsl_ModuleType.Src_Drawing },
                    m_oFrameSize = panelSize,
                    m_oFrameRate = LocalDisplayOutput.GetDefaultDwgFrameRate()
                }, $"{link.Name}.Overlay");

                var overlayParameters = new NativeMethods.Xmsl_ModLinkVideoParam
                {
                    m_oHdr = { m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Video },
                    m_uiActiveParams = NativeMethods.ModLinkVideoActiveParams.m_bDstRect | NativeMethods.ModLinkVideoActiveParams.m_bZOrder |
                                       NativeMethods.ModLinkVideoActiveParams.m_bSrcTransparency,
                    m_oDstRect = new NativeMethods.Xmsl_Rect { m_oPos = streamParameters.m_oDstRect.m_oPos, m_oSize = panelSize },
                    m_uiZOrder = Math.Min(streamParameters.m_uiZOrder + 1, ZOrder.StreamMaxZOrder),
                };
                overlayLink = Media.XSession.CreateVideoLink(overlayParameters);
                overlayLink.Name = $"{link.Name}.OverlayLink";
                overlayLink.Connect(Overlay, Output.Compositor, overlayPortIndex);

                new OverlayDrawHelper(this, Media.StreamIdentity).Draw();
            }

            private void DisconnectOverlay()
            {
                overlayLink?.Dispose();
                overlayLink = null;
                Overlay?.Dispose();
                Overlay = null;
            }
        }

        /// <summary>
        /// The audio link of the stream to the playback of a local audio output.
        /// </summary>
        public class AudioConnection : IDisposable
        {
            private readonly IXAudioLink link;

            public AudioConnection(XMediaSequence media, LocalAudioOutput output, IAudioSource audioSource)
            {
                Media = media;
                Output = output;
                AudioSource = audioSource;
                link = media.XSession.CreateAudioLink(new NativeMethods.Xmsl_ModLinkAudioParam
                {
                    m_oHdr = { m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Audio }
                });
                link.Name = $"Media[{media.SourceModule.ModuleID}].AudioLink{output.OutputIdx}";
            }

            public XMediaSequence Media { get; }

            public LocalAudioOutput Output { get; }

            public IAudioSource AudioSource { get; set; }

            public IXAudioModule Destination => Output.AudioPlayback;

            public bool IsConnected => link.IsConnected;

            /// <summary>
            /// In the output's sync group when it has one, and bound to the display the output
            /// shares its index with while that output runs in low latency.
            /// </summary>
            public void Connect(IXModule source)
            {
                if (link.IsConnected && link.Source == source)
                    return;

                Disconnect();
                if (!(source is IXAudioModule audioSource))
                    return;

                var parameters = new NativeMethods.Xmsl_ModLinkAudioParam
                {
                    m_oHdr = { m_eType = NativeMethods.Xmsl_MediaType.XmslMediaType_Audio }
                };
                if (Output.AudioVideoSyncGroupIdx.HasValue)
                {
                    parameters.m_uiActiveParams |= NativeMethods.ModLinkAudioActiveParams.m_bSyncGroupId;
                    parameters.m_uiSyncGroupId = Output.AudioVideoSyncGroupIdx.Value;
                }
                if (Output.IsLowLatencyEnabled)
                {
                    parameters.m_uiActiveParams |= NativeMethods.ModLinkAudioActiveParams.m_bLowLatencyVout;
                    parameters.m_uiLowLatencyVout = Output.OutputIdx;
                }
                link.Parameters = parameters;
                link.Connect(audioSource, Output.AudioPlayback);
            }

            public void Reconnect()
            {
                var source = link.IsConnected ? link.Source : Media.CurrXModule;
                Disconnect();
                if (source != null && source.Handle != IntPtr.Zero)
                    Connect(source);
            }

            public void Disconnect()
            {
                if (link.IsConnected)
                    link.Disconnect();
            }

            public void Dispose()
            {
                link.Dispose();
            }
        }
    }
}
