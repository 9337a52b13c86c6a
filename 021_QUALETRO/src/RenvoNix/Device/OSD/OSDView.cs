/*
 * Draws the OSD menu as an overlay: the entries of the current menu, listed top to bottom on a
 * translucent black panel, with the selected entry on a dark grey bar. Redraw compares the
 * context's current and selected menus with cached copies, sizes the drawing from the local video
 * outputs, rebuilds the drawing and font size when the menu changes or a resolution change is
 * seen, then draws and flushes. Each pass ends by updating a video link for every local output of
 * the pipeline controller and removing links that are not connected. Drawing a non-empty menu
 * needs the pipeline controller.
 */
using Funq;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using RenvoNix.Device.OSD;
using RenvoNix.Device.QUALETRO.IO.LocalOutput;
using RenvoNix.Device.QUALETRO.Pipeline;
using System;
using System.Linq;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;

namespace RenvoNix.Device.OSD
{
    public class OSDView : OSDBaseDrawing, IOSDView
    {
        #region Constructors
        /// <summary>
        /// Registers on the OSD view compositor port; the OSD context is required, while the
        /// pipeline controller is resolved optionally and kept only if it is the concrete
        /// PipelineController, otherwise the field is null.
        /// </summary>
        public OSDView(Container container) : base(container, CompositorPortsMgr.OSDViewPortIndex, "OSDView")
        {
            this.context = container.Resolve<IOSDContext>();
            this.pipelineController = container.TryResolve<IPipelineController>() as PipelineController;
        }
        #endregion
        #region Fields
        /// <summary>
        /// Alpha of the menu background, 208 out of 255, so the video stays partly visible behind
        /// the panel.
        /// </summary>
        const byte MenuAlpha = 208;
        readonly IOSDContext context;
        readonly PipelineController pipelineController;
        /// <summary>
        /// Font size in thousandths of the frame height, set to 400 divided by the entry count
        /// whenever the drawing is rebuilt; DrawMenu converts it to pixels.
        /// </summary>
        uint menuFontSize;
        /// <summary>
        /// Menu and selection last drawn; Redraw compares the context against these with != to
        /// decide whether anything changed.
        /// </summary>
        MenuEntryContext currentlyDrawnMenu;
        MenuEntryContext currentlySelectedMenu;
        #endregion
        #region Properties
        /// <summary>
        /// Overlay link settings: fit scaling with the destination rectangle and scale type active,
        /// and the highest Z order.
        /// </summary>
        protected override Xmsl_ModLinkVideoParam LinkVideoParameters
        {
            get
            {
                return new Xmsl_ModLinkVideoParam()
                {
                    m_oHdr = new Xmsl_ModLinkParamHdr()
                    {
                        m_eType = Xmsl_MediaType.XmslMediaType_Video,
                    },
                    m_uiActiveParams = ModLinkVideoActiveParams.m_bDstRect | ModLinkVideoActiveParams.m_bScaleType,
                    m_uiZOrder = uint.MaxValue, //draw it on top 
                    m_eScaleType = Xmsl_ScaleType.XmslScType_Fit,
                };
            }
        }

        /// <summary>
        /// True when any video link reports it is not connected; Redraw pairs it with a size change
        /// as the sign that the output resolution changed.
        /// </summary>
        bool AnyVideoLinksDisconnected => this.VideoLinkList.Any(p => !p.IsConnected);
        #endregion
        #region Methods

        public void Redraw()
        {
            // A change of either the shown menu or the selected entry forces a redraw even when
            // the drawing itself is kept.
            var objectsChanged =
                this.context?.CurrentMenu != this.currentlyDrawnMenu ||
                this.context?.SelectedMenu != this.currentlySelectedMenu;

            // Evaluated before the cache update, so a newly shown menu resets the drawing and
            // its font size; the resolution check below can also request a reset.
            var shouldResetBorderDrawing = context != null && context.CurrentMenu != this.currentlyDrawnMenu;

            // The cache is updated before sizing because ResolveDrawingSize reads
            // currentlyDrawnMenu.
            this.currentlyDrawnMenu = context?.CurrentMenu;
            this.currentlySelectedMenu = context?.SelectedMenu;

            var drawingSize = this.ResolveDrawingSize();

            //When video changes resolution, we need to update clipping test etc.
            if (this.AnyVideoLinksDisconnected && this.Drawing != null && drawingSize != this.Drawing.Parameters.m_oFrameSize)
            {
                shouldResetBorderDrawing = true;
            }

            // Draws when there is no drawing yet, it must be rebuilt, or the menu or selection
            // changed; otherwise only the link maintenance below runs.
            var isReady = this.Drawing == null || shouldResetBorderDrawing || objectsChanged;
            if (isReady)
            {
                // A null menu or null submenu list gives a null count, and null > 0 is false, so
                // those cases and an empty list all clear the view.
                var subMenuCount = this.currentlyDrawnMenu?.SubMenus?.Count;
                if (subMenuCount > 0)
                {
                    if (this.pipelineController == null)
                    {
                        throw new Exception("Failed to fetch the Pipeline Controller!");
                    }

                    if (this.Drawing == null || shouldResetBorderDrawing)
                    {
                        // Example: 4 entries give 400 / 4 = 100, a tenth of the frame height; 3
                        // entries give 133 by integer division.
                        this.menuFontSize = 400u / (uint)this.currentlyDrawnMenu.SubMenus.Count;
                        InitializeDrawing(drawingSize);
                    }

                    this.DrawMenu();
                    this.Drawing?.Flush();
                }
                else
                {
                    this.Clear();
                }
            }

            //update and connect to new video mode
            if (this.pipelineController != null)
            {
                // Each local output gets its link updated, which can connect the overlay to a new
                // video mode.
                foreach (var pipelineOutput in this.pipelineController.LocalVideoOutputs)
                {
                    this.UpdateVideoLinkWith(pipelineOutput);
                }
            }
            //remove disconnected links
            var videoLinksToRemove = this.VideoLinkList.Where(vl => !vl.IsConnected).ToList();
            foreach (var videoLinkToRemove in videoLinksToRemove)
            {
                this.RemoveVideoLinkFrom(videoLinkToRemove);
            }
        }
        /// <summary>
        /// Sizes the menu drawing from the largest output width, with both dimensions derived from
        /// that width: 800 per 1920 wide, and 90 per 1920 high for each entry. With a 1920-wide
        /// output and 4 entries this gives 800 by 360; with 3840 it gives 1600 by 720. Returns
        /// default(Xmsl_Size) when no submenu list is drawn.
        /// </summary>
        protected Xmsl_Size ResolveDrawingSize()
        {
            var subMenus = this.currentlyDrawnMenu?.SubMenus;
            if (subMenus == null)
            {
                return default;
            }

            // Running maxima over all outputs, starting from an empty size, so with no outputs the
            // width stays 0 and so does the result.
            var videoOutputWidthUnion = new Xmsl_Size();
            foreach (var localVideoOutput in this.pipelineController.LocalVideoOutputs)
            {
                videoOutputWidthUnion.m_uiWidth = (uint)Math.Max(videoOutputWidthUnion.m_uiWidth, localVideoOutput.VideoMode.m_oFrameSize.m_uiWidth);
                videoOutputWidthUnion.m_uiHeight = (uint)Math.Max(videoOutputWidthUnion.m_uiHeight, localVideoOutput.VideoMode.m_oFrameSize.m_uiHeight);
            }

            return new Xmsl_Size((videoOutputWidthUnion.m_uiWidth * 800 / 1920),
                (uint)(videoOutputWidthUnion.m_uiWidth * 90 * subMenus.Count) / 1920);
        }

        /// <summary>
        /// Paints the whole frame with the translucent background, then one row per entry with the
        /// frame height split evenly between entries. Each title is centred horizontally and
        /// vertically in its row; unselected titles are light grey, the selected one is brighter on
        /// a darker bar as wide as the widest title plus 20 and 20 taller than its text.
        /// </summary>
        private void DrawMenu()
        {
            if (this.Drawing == null)
            {
                throw new Exception("Failed to draw a border! The Drawing module is null.");
            }

            Log.Error($"OSDView.DrawMenu: Id:{this.currentlyDrawnMenu.Id}, Title: {this.currentlyDrawnMenu.Title}");
            // Example: a 360-pixel-high frame with menuFontSize 100 gives 36-pixel text.
            var fontSize = (this.Drawing.Parameters.m_oFrameSize.m_uiHeight * this.menuFontSize) / 1000u;
            Xmsl_Rect rect = new Xmsl_Rect()
            {
                m_oPos = new Xmsl_Pos(0, 0),
                m_oSize = Drawing.Parameters.m_oFrameSize,
            };
            Xmsl_ArgbPixel backgroundColor = new Xmsl_ArgbPixel() { Red = 0, Green = 0, Blue = 0, Alpha = MenuAlpha };
            // Row height: a 360-high frame with 4 entries gives 90-pixel rows.
            var subMenuRectHeight = (int)(this.Drawing.Parameters.m_oFrameSize.m_uiHeight / this.currentlyDrawnMenu.SubMenus.Count);
            var i = 0;
            var hoverRectangleWidth = 0;
            // First pass measures every title; ToList runs the lambda immediately, so
            // hoverRectangleWidth already holds the widest title when the draw loop starts, and i
            // is reset afterwards for that loop.
            var subMenuInfos = this.currentlyDrawnMenu.SubMenus.Select(subMenu =>
            {
                Drawing.GetTextSize(subMenu.Title, fontSize, out Xmsl_Size textSize, out Xmsl_Pos offsetInHoverRect, out Xmsl_Pos textSizeWithOffset);
                var textPos = new Xmsl_Pos()
                {
                    m_iY = i * subMenuRectHeight + (subMenuRectHeight - (int)textSize.m_uiHeight) / 2,
                };
                textPos.m_iX = ((int)(this.Drawing.Parameters.m_oFrameSize.m_uiWidth - textSizeWithOffset.m_iX) / 2);
                var textRect = new Xmsl_Rect()
                {
                    m_oPos = textPos,
                    m_oSize = textSize,
                };
                // Adding 20 leaves 10 pixels of bar on each side of the widest title.
                hoverRectangleWidth = Math.Max(hoverRectangleWidth, (int)textRect.m_oSize.m_uiWidth + 20);
                ++i;
                return (textRect, offsetInHoverRect);
            }).ToList();

            // Background is painted after measuring and before any text, so every entry sits on
            // it.
            Drawing.DrawSolidRectangle(ref rect, ref backgroundColor);

            i = 0;
            foreach (var subMenu in this.currentlyDrawnMenu.SubMenus)
            {
                var subMenuInfo = subMenuInfos[i];
                var textRect = subMenuInfo.textRect;
                var hoverOffset = subMenuInfo.Item2;
                // Text is drawn at its row position shifted by the offset GetTextSize reported.
                var textPosInHoverRect = textRect.m_oPos + hoverOffset;

                // Entries match the selection by Id rather than by the entry object.
                if (subMenu.Id != this.currentlySelectedMenu?.Id)
                {
                    Xmsl_ArgbPixel subMenuTextColor = new Xmsl_ArgbPixel() { Red = 160, Green = 160, Blue = 160, Alpha = 255 };
                    Drawing.DrawText(subMenu.Title,
                        fontSize,
                        ref textPosInHoverRect,
                        ref subMenuTextColor);
                }
                else
                {
                    // The bar uses the shared hover width, centred in the frame, and reaches 10
                    // pixels above and below the text rectangle.
                    var hoverRect = textRect;
                    hoverRect.m_oPos.m_iX = ((int)(this.Drawing.Parameters.m_oFrameSize.m_uiWidth - hoverRectangleWidth) / 2);
                    hoverRect.m_oPos.m_iY -= 10;
                    hoverRect.m_oSize.m_uiWidth = (uint)hoverRectangleWidth;
                    hoverRect.m_oSize.m_uiHeight += 20;

                    Xmsl_ArgbPixel selectedLineColor = new Xmsl_ArgbPixel() { Red = 48, Green = 48, Blue = 48, Alpha = 255 };
                    // The bar is drawn before the text so the text stays visible on top of it.
                    Drawing.DrawSolidRectangle(ref hoverRect, ref selectedLineColor);

                    Xmsl_ArgbPixel subMenuTextColor = new Xmsl_ArgbPixel() { Red = 208, Green = 208, Blue = 208, Alpha = 255 };
                    Drawing.DrawText(subMenu.Title,
                        fontSize,
                        ref textPosInHoverRect,
                        ref subMenuTextColor);
                }
                ++i;
            }
        }

        #endregion
    }
}
