/*
 * Draws rectangular border lines around a video layout or video panel as an overlay for one
 * display output. UpdateLines turns the module into a pixel rectangle, builds border lines around
 * it and shifts them into viewport-relative coordinates. It stores those lines and creates the
 * drawing surface on its first call. Draw then erases the surface, paints each stored line,
 * flushes and updates the video link. UpdateLines must run before Draw has anything to paint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Funq;
using ValvoRo.Device.QUALETRO.Native;
using RenvoNix.Device.QUALETRO.IO.LocalOutput;
using RenvoNix.Device.Utils;
using RenvoNix.Utils;
using QUALETRO.Types;
using NativeMethods = ValvoRo.Device.QUALETRO.Native.NativeMethods;

namespace RenvoNix.Device.OSD
{
    public class OSDBorderPart : OSDBaseDrawing
    {
        /// <summary>
        /// Border rectangles in drawing-surface coordinates, replaced on each UpdateLines call;
        /// starts empty so that Draw only clears until lines exist.
        /// </summary>
        private IEnumerable<RectangleDouble> lines = Enumerable.Empty<RectangleDouble>();

        /// <summary>
        /// Uses the OSD border compositor port, and the name ends with the output index: output 2
        /// gives OSDBorderPart2, and a null output gives OSDBorderPart0.
        /// </summary>
        public OSDBorderPart(Container container, LocalDisplayOutput localDisplayOutput) :
            base(
                container,
                CompositorPortsMgr.OSDBorderPortIndex,
                $"OSDBorderPart{localDisplayOutput?.OutputIdx ?? 0}")
        {
            LocalDisplayOutput = localDisplayOutput;
        }

        /// <summary>
        /// The LocalDisplayOutput to wich the OSDBorder must be attached.
        /// </summary>
        public LocalDisplayOutput LocalDisplayOutput { get; private set; }

        /// <summary>
        /// Built anew on every read: the destination rectangle and both transparency settings are
        /// marked active, and the z-order is the largest UInt32 value.
        /// </summary>
        protected override NativeMethods.Xmsl_ModLinkVideoParam LinkVideoParameters => new NativeMethods.Xmsl_ModLinkVideoParam()
                                                                {
                                                                        m_oHdr =
                                                                                new NativeMethods.Xmsl_ModLinkParamHdr()
                                                                                {
                                                                                        m_eType =
                                                                                                NativeMethods
                                                                                                        .Xmsl_MediaType
                                                                                                        .XmslMediaType_Video
                                                                                },
                                                                        m_uiActiveParams =
                                                                                NativeMethods
                                                                                        .ModLinkVideoActiveParams
                                                                                        .m_bDstRect |
                                                                                NativeMethods.ModLinkVideoActiveParams
                                                                                        .m_bTransparency |
                                                                                NativeMethods.ModLinkVideoActiveParams
                                                                                        .m_bSrcTransparency,
                                                                        m_uiZOrder = UInt32.MaxValue
                                                                };

        public void UpdateLines(IModule module)
        {
            if (LocalDisplayOutput == null)
            {
                throw new Exception(
                    $"{nameof(OSDBorderPart)}.{nameof(UpdateLines)}() failed to update the lines. {nameof(LocalDisplayOutput)} is null.");
            }

            var layoutRectangleHelper = new LayoutRectangleHelper(LocalDisplayOutput);

            RectangleDouble rectangleLayout;
            // Only VideoLayout and VideoPanel modules are accepted; for a panel, only its Settings
            // feed the pixel computation, and any other module type throws.
            if (module is global::QUALETRO.Types.Decoder.VideoLayout layout)
            {
                rectangleLayout = layoutRectangleHelper.ComputeVideoLayoutInPixel(layout);
            } else if (module is global::QUALETRO.Types.Decoder.VideoPanel panel)
            {
                rectangleLayout = layoutRectangleHelper.ComputePanelInPixel(panel.Settings);
            }
            else
            {
                throw new Exception(
                    $"{nameof(OSDBorderPart)}.{nameof(UpdateLines)}() failed to update the lines. IModule not supported.");

            }

            var builder = new BorderLinesBuilder(rectangleLayout, 10d);

            var borderLines = builder.ComputeLines(layoutRectangleHelper.OutputViewportInPixel).ToList();

            // Fix for lines which are not drawn to the top left corner of the screen.
            foreach (var borderLine in borderLines)
            {
                // The builder works in output pixel space, but the drawing surface covers only the
                // viewport, so every edge is shifted by the viewport origin; a viewport at (1920,
                // 0) moves a line with Left 1930 to Left 10.
                borderLine.Left -= layoutRectangleHelper.OutputViewportInPixel.Position.X;
                borderLine.Right -= layoutRectangleHelper.OutputViewportInPixel.Position.X;
                borderLine.Top -= layoutRectangleHelper.OutputViewportInPixel.Position.Y;
                borderLine.Bottom -= layoutRectangleHelper.OutputViewportInPixel.Position.Y;
            }

            lines = borderLines;

            // The surface is created once, sized to the viewport at the first update; later calls
            // keep that first size.
            if (Drawing == null)
            {
                InitializeDrawing(new NativeMethods.Xmsl_Size((uint)layoutRectangleHelper.OutputViewportInPixel.Size.Width, (uint)layoutRectangleHelper.OutputViewportInPixel.Size.Height));
            }
        }

        public void Draw()
        {	
			if (LocalDisplayOutput == null)
			{
				throw new Exception(
					$"{nameof(OSDBorderPart)}.{nameof(Draw)}() failed to draw the lines. {nameof(LocalDisplayOutput)} is null.");
            }

            // With no stored lines the overlay is cleared instead of drawn, which is also what
            // happens before the first UpdateLines.
            if (lines.Count() > 0)
            {
		        if (Drawing == null)
                {
                    throw new Exception($"{nameof(OSDBorderPart)}.{nameof(DrawLine)}() failed to draw the lines. The {nameof(Drawing)} module is null.");
                }

                var rect = new NativeMethods.Xmsl_Rect()
                {
                    m_oPos = new NativeMethods.Xmsl_Pos(0,0),
                    m_oSize = Drawing.Parameters.m_oFrameSize
                };

                // Fully transparent black painted over the whole frame erases the lines of the
                // previous Draw before the new ones are painted.
                var clear = new NativeMethods.Xmsl_ArgbPixel()
                {
                    Red = 0,
                    Green = 0,
                    Blue = 0,
                    Alpha = 0
                };

                Drawing.DrawSolidRectangle(ref rect, ref clear );

                foreach (var line in lines)
                {
                    Log.Debug(
                            $"{DeclaringType.Name}.{nameof(Draw)}() " +
                            $"{nameof(LocalDisplayOutput)}: {LocalDisplayOutput.OutputIdx}, " +
                            $"Line: {line}");
                    DrawLine(line);
                }
                // All lines are flushed together, and only then is the video link refreshed for
                // this output.
                Drawing.Flush();

                UpdateVideoLinkWith(LocalDisplayOutput);
            }
            else
            {
                Clear();
            }
        }

        private void DrawLine(RectangleDouble line)
        {
            // Lines with zero width or zero height are skipped, so degenerate edges draw nothing.
            if (line.Size.Width == 0 || line.Size.Height == 0)
            {
                return;
            }

            // The casts truncate fractions: Left 12.7 and Width 3.9 give position 12 and size 3.
            var rect = new NativeMethods.Xmsl_Rect()
            {
                    m_oPos = new NativeMethods.Xmsl_Pos((int) line.Left, (int) line.Top),
                    m_oSize = new NativeMethods.Xmsl_Size((uint) line.Width, (uint) line.Height)
            };

            // Lines use a fixed, fully opaque colour (Alpha 255), unlike the transparent clear in
            // Draw.
            var gray = new NativeMethods.Xmsl_ArgbPixel()
            {
                    Red = 57,
                    Green = 114,
                    Blue = 206,
                    Alpha = 255
            };

            Drawing.DrawSolidRectangle(ref rect, ref gray);
        }
    }
}
