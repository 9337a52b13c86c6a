/*
 * Builds a device-information text panel for one display index. UpdateDrawingElements turns the
 * DeviceInfoState in the OSD context into a list of text elements. UpdateVideoLinks links the
 * panel to every local output with this index and drops links that have disconnected.
 * ResolveDrawingSize sizes the panel from the widest of those outputs. All three are overrides of
 * TextInfoViewBase hooks, and they share the targeted-output query with the disconnection check.
 */
using System.Collections.Generic;
using System.Linq;
using Funq;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;
using ValvoRo.JalriTia;
using RenvoNix.Device.OSD.SubMenuStates;
using RenvoNix.Device.QUALETRO.IO.LocalOutput;
using RenvoNix.Device.QUALETRO.Pipeline;

namespace RenvoNix.Device.OSD
{
    public class DeviceInfoView : TextInfoViewBase
    {
        /// <summary>
        /// Opaque near-white colour, used only for the title line.
        /// </summary>
        private static readonly Xmsl_ArgbPixel BoldFontColor = new Xmsl_ArgbPixel
        {
            Alpha = 255,
            Red = 240,
            Green = 240,
            Blue = 240
        };

        private readonly int displayIndex;

        private readonly PipelineController pipelineController;

        public DeviceInfoView(Container container, int displayIndex)
            : base(container, CompositorPortsMgr.OSDSubMenuViewPortIndex, "OSDView")
        {
            // Dark grey background at alpha 208 out of 255, so the video behind stays slightly
            // visible.
            BackgroundColor = new Xmsl_ArgbPixel
            {
                Alpha = 208,
                Red = 16,
                Green = 16,
                Blue = 16
            };

            this.displayIndex = displayIndex;
            // Becomes null when no controller is registered or when it is not a
            // PipelineController. The members below use it directly.
            pipelineController = container.TryResolve<IPipelineController>() as PipelineController;
        }

        /// <summary>
        /// The query is re-run on every access, so it always reflects the controller's current
        /// outputs.
        /// </summary>
        private IEnumerable<LocalDisplayOutput> TargettedVideoOuts =>
            pipelineController.LocalVideoOutputs.Where(s => s.OutputIdx == displayIndex);

        /// <summary>
        /// True when a link has dropped, or when some targeted output has no link whose destination
        /// is it.
        /// </summary>
        protected override bool AnyVideoLinksDisconnected =>
            VideoLinkList.Any(p => !p.IsConnected) ||
            TargettedVideoOuts.Any
            (
                vo => !VideoLinkList.Any
                (
                    p => p.Destination == vo.Compositor
                )
            );

        protected override void UpdateDrawingElements()
        {
            // The list is created on first use and then reused across updates.
            if (DrawElements == null)
            {
                DrawElements = new List<DrawElement>();
            }

            // When the menu state is not device information, the method returns before clearing,
            // so the previously built elements stay as they were.
            if (!(Context.MenuState is DeviceInfoState displayState))
            {
                return;
            }

            // Elements are rebuilt from scratch on each call, in display order: title, product
            // fields, monitor, then streams.
            DrawElements.Clear();
            DrawElements.Add(new DrawElement
            {
                Text = "Device Information",
                Margin = (0, 20, 0, 20),
                FontSize = 40,
                FontColor = BoldFontColor,
                HorizontalAlignement = HorizontalAlignement.Center
            });

            DrawElements.Add(new DrawElement
            {
                Text = $"Product: {displayState.ProductName}",
                FontSize = 25
            });

            DrawElements.Add(new DrawElement
            {
                Text = $"Serial number: {displayState.ProductSerialNumber}",
                FontSize = 25
            });

            DrawElements.Add(new DrawElement
            {
                Text = $"IP addresses: {displayState.NetworkAddresses}",
                FontSize = 25
            });

            DrawElements.Add(new DrawElement
            {
                Text = $"Date and time: {displayState.Time}",
                FontSize = 25
            });

            DrawElements.Add(new DrawElement
            {
                Text = $"HDCP support: {displayState.HDCPInformation}",
                FontSize = 25
            });

            // Materialised once so the count check and the indexer see the same data. The guard
            // only skips null or empty lists; the indexer expects an entry at displayIndex.
            var monitorInfoList = displayState.MonitorsInformation?.ToList();
            if (monitorInfoList != null && monitorInfoList.Count > 0)
            {
                DrawElements.Add(new DrawElement
                {
                    Text = $"Monitor information: {monitorInfoList[displayIndex]}",
                    Margin = (10, 0, 0, 0),
                    FontSize = 25
                });
            }

            if (displayState.StreamsInformations != null)
            {
                DrawElements.Add(new DrawElement
                {
                    Text = $"Stream information:",
                    Margin = (10, 10, 0, 0),
                    FontSize = 25
                });

                foreach (var streamsInformation in displayState.StreamsInformations)
                {
                    // Item1 is a display mask, and Item2 holds the text lines for one source: a
                    // heading first, then details.
                    var displayMask = streamsInformation.Item1;
                    var streamInformations = streamsInformation.Item2;

                    // The mask is indexed with the single-bit value 1 << displayIndex. For display
                    // 2 the lookup is at 4.
                    if (displayMask[1 << displayIndex])
                    {
                        // The first line is shown as the source heading at indent 30, and the
                        // remaining lines at indent 50. An empty sequence adds nothing.
                        var sourcePanel = streamInformations.Take(1).FirstOrDefault();

                        if (sourcePanel != null)
                        {
                            DrawElements.Add(new DrawElement
                            {
                                Text = $"- {sourcePanel}",
                                Margin = (30, 0, 0, 0),
                                FontSize = 25
                            });

                            foreach (var streamInfo in streamInformations.Skip(1))
                            {
                                DrawElements.Add(new DrawElement
                                {
                                    Text = streamInfo,
                                    Margin = (50, 0, 0, 0),
                                    FontSize = 25
                                });
                            }
                        }
                    }
                }
            }
        }

        protected override void UpdateVideoLinks()
        {
            // Links are added or refreshed for each targeted output first, and only then are the
            // links that are no longer connected removed.
            foreach (var localVideoOut in TargettedVideoOuts)
            {
                UpdateVideoLinkWith(localVideoOut);
            }

            var videoLinksToRemove = VideoLinkList.Where(vl => !vl.IsConnected).ToList();
            foreach (var videoLink in videoLinksToRemove)
            {
                RemoveVideoLinkFrom(videoLink);
            }
        }

        protected override Xmsl_Size ResolveDrawingSize()
        {
            var drawingSize = new Xmsl_Size();
            // Takes the largest width and the largest height across the targeted outputs. When
            // there are none, the size stays at zero.
            foreach (var localVideoOut in pipelineController.LocalVideoOutputs.Where(s => s.OutputIdx == displayIndex))
            {
                drawingSize.m_uiWidth = System.Math.Max(drawingSize.m_uiWidth, localVideoOut.VideoMode.m_oFrameSize.m_uiWidth);
                drawingSize.m_uiHeight= System.Math.Max(drawingSize.m_uiHeight, localVideoOut.VideoMode.m_oFrameSize.m_uiHeight);
            }

            // Scales a 1920-wide frame to 800x600. Both results come from the width, so a
            // 3840-wide output gives 1600x1200 whatever its height.
            return new Xmsl_Size(drawingSize.m_uiWidth * 800 / 1920, drawingSize.m_uiWidth * 600 / 1920);
        }
    }
}
