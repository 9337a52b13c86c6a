using System.Linq;
using Device.QUALETRO;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia.Modules;
using ValvoRo.JalriTia.Extensions;
using RenvoNix.Device.QUALETRO.Extensions;
using RenvoNix.Device.QUALETRO.Pipeline;
using QUALETRO.Types.Decoder;
using Xmsl_PixelFormat = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_PixelFormat;

namespace RenvoNix.Device.QUALETRO.IO.LocalOutput
{
    using VideoConnection = XMediaSequence.VideoConnection;

    public partial class LocalDisplayOutput
    {
        /// <summary>
        /// Applies the settings of VideoOut to the display and its link, then enables the output.
        /// The video mode is the one matched to a single full-window stream when the layout asks
        /// for it, else the explicit one, else the monitor's preferred one. The display is created
        /// again when its parameters change, which the board only takes at creation.
        /// </summary>
        public void UpdateSettings()
        {
            var settings = VideoOut?.Settings;
            if (settings == null || !settings.Enable)
                return;

            var displayParams = display.Parameters;
            if (TryMatchResolutionSingleStream(out var matchedVideoParams))
            {
                displayParams.m_bForceVideoParams = true;
                displayParams.m_oVideoParams = matchedVideoParams;
            }
            else if (settings.ModeOperation == VideoOutModeOperation.UseExplicitVideoParameters && settings.ForcedVideoOutMode?.VideoMode != null)
            {
                var mode = settings.ForcedVideoOutMode.VideoMode.ToNative();
                // The monitor's timings of that mode when it has it.
                var supported = SupportedVideoParameters.Where(p => p.m_oMode == mode).ToList();
                displayParams.m_bForceVideoParams = true;
                displayParams.m_oVideoParams = supported.Count > 0 ? supported[0] : new NativeMethods.Xmsl_VideoParameters { m_oMode = mode };
            }
            else
            {
                displayParams.m_bForceVideoParams = false;
                displayParams.m_oVideoParams = default;
            }

            switch (settings.PixelFormatModeOperation)
            {
                case PixelFormatModeOperation.UseExplicitPixelFormat when (settings.ForcedVideoOutMode?.PixelFormat ?? global::QUALETRO.Types.Decoder.PixelFormat.Unknown) != global::QUALETRO.Types.Decoder.PixelFormat.Unknown:
                    displayParams.m_eInPixelFormat = settings.ForcedVideoOutMode.PixelFormat.ToNative();
                    break;

                case PixelFormatModeOperation.EnforceHighest:
                    displayParams.m_eInPixelFormat = HighestPixelFormat;
                    break;

                default:
                    displayParams.m_eInPixelFormat = DefaultDisplayPixelFormat;
                    break;
            }

            displayLinkParam.m_uiSyncGroupId = videoOutSyncGroupIdx ?? AudioVideoSyncGroup;

            var displayChanged = displayParams != display.Parameters;
            if (displayChanged || displayLinkParam != displayLink.Parameters)
            {
                Disable();
                if (displayChanged)
                {
                    Log.Info($"DisplayOutput[{OutputIdx}]: ForceVideoParams={displayParams.m_bForceVideoParams}, VideoParams={displayParams.m_oVideoParams}, InPixelFormat={displayParams.m_eInPixelFormat}");
                    display.Dispose();
                    display = XSession.Create<IXDisplay, NativeMethods.Xmsl_DisplayParam>(displayParams, $"DisplayOutput[{OutputIdx}].display", (int)OutputIdx);
                    UpdateDisplayInformation();
                }
                displayLink.Parameters = displayLinkParam;
                compositor.SetExtendedParametersBeforeStart(exCompParameters);
            }

            Enable();
        }

        /// <summary>
        /// Shows the connection's stream over the whole output, on the fullscreen link not in use:
        /// the other one is released once this one gives its first frame (FirstFrameReady).
        /// </summary>
        public void ShowFullscreen(VideoConnection connection)
        {
            var source = connection.Media.CurrXModule;
            if (source == null || source.Handle == System.IntPtr.Zero)
                return;

            currFullscreenLinkIdx = (currFullscreenLinkIdx == 0) ? 1 : 0;
            var link = fullscreenVLinks[currFullscreenLinkIdx];
            if (link.IsConnected)
                link.Disconnect();

            link.Parameters.m_uiActiveParams |= NativeMethods.ModLinkVideoActiveParams.m_bDstRect | NativeMethods.ModLinkVideoActiveParams.m_bScaleType;
            link.Parameters.m_oDstRect = new NativeMethods.Xmsl_Rect { m_oSize = currentVideoMode.m_oFrameSize };
            link.Parameters.m_eScaleType = (connection.VideoPanel?.Settings?.ScalingType ?? ScalingType.ScaleToFit).ToXmslScalingType();
            link.Parameters.m_uiSyncGroupId = AudioVideoSyncGroup;
            link.Connect(source, compositor, CompositorPortsMgr.FullscreenPortIndices[currFullscreenLinkIdx]);

            Log.Info($"FullScreenPanel[{OutputIdx}]: {connection.Media.XStream.StreamDesc}.");
            fullscreenConnection = connection;
            pipelineCtrl.RedrawOSDView();
        }
    }
}
