/*
 * Converts rectangles given in normalized layout coordinates into pixel coordinates for a display
 * output. Both constructors end in Initialize, which stores the pixel viewport and derives one
 * scale factor per axis by dividing pixel size by normalized size. The compute methods then pass
 * their rectangles through ScaleRectangleInPixel, which applies those factors.
 * ComputeVideoLayoutInPixel unions the rectangles of the video panels in a layout before scaling,
 * while ComputePanelInPixel scales the rectangle of a single panel. Missing rectangles fall back
 * to RectangleDouble.Default.
 */
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using RenvoNix.Device.QUALETRO.IO.LocalOutput;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using System;
using System.Linq;

namespace RenvoNix.Device.Utils
{
    public class LayoutRectangleHelper
    {
        /// <summary>
        /// Pixels per normalized unit horizontally; it is set only in Initialize, so every
        /// constructor path must call it.
        /// </summary>
        private double scaleFactorWidth;
        private double scaleFactorHeight;

        public LayoutRectangleHelper(LocalDisplayOutput localDisplayOutput)
        {
            // Fallback frame size, used when the output or its compositor is null.
            uint outputViewportWidthInPixel = 1024;
            uint outputViewportHeightInPixel = 768;
            var compositor = localDisplayOutput?.Compositor;
            if (compositor != null)
            {
                outputViewportWidthInPixel = compositor.Parameters.m_oFrameSize.m_uiWidth;
                outputViewportHeightInPixel = compositor.Parameters.m_oFrameSize.m_uiHeight;
            }

            // With no output, no video out or no original rectangle, the normalized viewport
            // becomes the default rectangle.
            var OutputViewportNormalized = localDisplayOutput?.VideoOut?.Settings.OrigLayoutRect ?? RectangleDouble.Default;
            // The unsigned frame size divided by a double gives a double factor, for example 1024
            // / 0.5 = 2048.
            var scaleFactor = new SizeDouble() { Width = outputViewportWidthInPixel / OutputViewportNormalized.Width, Height = outputViewportHeightInPixel / OutputViewportNormalized.Height };
            var OutputViewportInPixel = OutputViewportNormalized.Scale(scaleFactor);

            Initialize(OutputViewportInPixel, OutputViewportNormalized);
        }

        /// <summary>
        /// Lets callers supply both viewports directly, so no compositor or output settings are
        /// read.
        /// </summary>
        public LayoutRectangleHelper(RectangleDouble outputViewportInPixel, RectangleDouble outputViewportNormalized)
        {
            Initialize(outputViewportInPixel, outputViewportNormalized);
        }

        public RectangleDouble OutputViewportInPixel { get; private set; }

        /// <summary>
        /// The input is taken as normalized, and the factors from Initialize are applied per axis.
        /// </summary>
        public RectangleDouble ScaleRectangleInPixel(RectangleDouble rectangle)
        {
            return rectangle.Scale(this.scaleFactorWidth, this.scaleFactorHeight);
        }

        /// <summary>
        /// Compute the rectangle of the layout.
        /// </summary>
        /// <param name="layout">Video layout.</param>
        /// <returns>Layout rectangle in pixel.</returns>
        /// <exception cref="Exception">VideoLayout is null in ComputeVideoLayoutInPixel().</exception>
        public RectangleDouble ComputeVideoLayoutInPixel(VideoLayout layout)
        {
            if (layout == null)
            {
                throw new Exception("VideoLayout is null in ComputeVideoLayoutInPixel()");
            }

            // Entries of Ins that are not a VideoPanel become null through "as" and are dropped,
            // so they add nothing to the union.
            var panels = layout.Ins.Select(p => p as VideoPanel).Where(p => p != null);
            // The seed is null so the first panel's rectangle starts the union. With no panels the
            // result stays null and the default rectangle is used.
            var aggregatedRect = panels.Aggregate((RectangleDouble)null, (accum, elem) =>
            {
                var rect = elem.Settings.LayoutRect ?? RectangleDouble.Default;
                return accum == null ? rect : accum.Union(rect);
            });
            return ScaleRectangleInPixel(aggregatedRect ?? RectangleDouble.Default);
        }

        /// <summary>
        /// Compute the rectangle of the panel.
        /// </summary>
        /// <param name="panelSettings">Panel settings.</param>
        /// <returns>Panel rectangle in pixel.</returns>
        /// <exception cref="Exception">VideoPanelSettings is null in ComputePanelInPixel().</exception>
        public RectangleDouble ComputePanelInPixel(VideoPanelSettings panelSettings)
        {
            if (panelSettings == null)
            {
                throw new Exception("VideoPanelSettings is null in ComputePanelInPixel()");
            }

            // A panel without its own layout rectangle is given the default one before scaling.
            var panelRect = panelSettings.LayoutRect ?? RectangleDouble.Default;
            return ScaleRectangleInPixel(panelRect);
        }

        #region Private members

        /// <summary>
        /// Initializes the viewport and the scale factors.
        /// </summary>
        /// <param name="outputViewportInPixel">Viewport rectangle in pixel.</param>
        /// <param name="outputViewportNormalized">Viewport rectangle normalized.</param>
        private void Initialize(RectangleDouble outputViewportInPixel, RectangleDouble outputViewportNormalized)
        {
            OutputViewportInPixel = outputViewportInPixel;

            // A zero normalized side would divide by zero, so in that case the pixel size itself
            // becomes the factor. For example, a pixel width of 1920 over a normalized width of
            // 0.5 gives 3840, while over 0 it gives 1920.
            if (outputViewportNormalized.Width != 0 && outputViewportNormalized.Height != 0)
            {
                this.scaleFactorWidth = OutputViewportInPixel.Width / outputViewportNormalized.Width;
                this.scaleFactorHeight = OutputViewportInPixel.Height / outputViewportNormalized.Height;
            }
            else
            {
                this.scaleFactorWidth = OutputViewportInPixel.Width;
                this.scaleFactorHeight = OutputViewportInPixel.Height;
            }
        }
        #endregion
    }
}
