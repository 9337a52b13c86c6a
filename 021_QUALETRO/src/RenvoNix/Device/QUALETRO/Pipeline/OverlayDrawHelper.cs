/*
 * Draws a centered caption on a video connection's overlay: the stream's friendly name in a large
 * font and its address in a smaller one, each replaced by fallback text when missing. Draw redraws
 * the texts only when the connection asks for media names on screen, then always flushes and
 * starts the overlay. Texts sizes the font by measuring all lines and halving the base height
 * until the block fits, then draws each line centered horizontally and the whole block centered
 * vertically.
 */
using System;
using System.Collections.Generic;
using log4net;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia.Extensions;
using ValvoRo.JalriTia.Modules;
using QUALETRO.Types.Decoder;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public class OverlayDrawHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()!.DeclaringType!);

        private readonly IStreamIdentity? stream;
        private readonly XMediaSequence.VideoConnection videoConnection;
        private readonly Texts texts;

        public OverlayDrawHelper(XMediaSequence.VideoConnection videoConnection, IStreamIdentity? stream)
        {
            this.videoConnection = videoConnection;
            this.stream = stream;

            var streamUri = this.stream?.Uri?.ToString();
            if (string.IsNullOrWhiteSpace(streamUri))
            {
                streamUri = "(unknown stream address)";
            }

            // The first number divides the base font height, so the name uses the full height and
            // the address a third of it.
            texts = new Texts(videoConnection,
                (1, string.IsNullOrEmpty(this.stream?.FriendlyName) ? "(No friendly name)" : stream.FriendlyName!),
                (3, streamUri));
        }

        public void Draw()
        {
            if (videoConnection.DisplayMediaNamesOnScreen)
            {
                texts.Redraw();
            }

            // The overlay must be non-null even when names are not displayed.
            videoConnection.Overlay!.Flush();
            videoConnection.Overlay.Start();
        }

        private class Texts
        {
            private readonly XMediaSequence.VideoConnection videoConnection;
            private readonly IEnumerable<(int Scale, string text)> texts;
            private int baseFontHeight;
            private int yMargin;

            public Texts(XMediaSequence.VideoConnection videoConnection, params (int, string)[] texts)
            {
                this.videoConnection = videoConnection;
                this.texts = texts ?? Array.Empty<(int, string)>();
            }

            public void Redraw()
            {
                ComputeFont();
                TextsDraw();
            }

            private delegate void IterateAction(int y, int ftHeight, string textLine, NativeMethods.Xmsl_Pos textOrigin, NativeMethods.Xmsl_Pos textAdvance);

            /// <summary>
            /// Measures each line at baseFontHeight / scale and passes the action a running y, the
            /// sum of the earlier lines' vertical advances, with negative advances counted as zero.
            /// </summary>
            private void Iterate(IterateAction action)
            {
                int totalHeight = 0;
                foreach (var (scale, textLine) in texts)
                {
                    // Integer division, so a base of 120 with scale 3 gives 40.
                    var ftHeight = baseFontHeight / scale;
                    videoConnection.Overlay!.GetTextSize(textLine, (uint) ftHeight, out _, out var textOrigin, out var textAdvance);

                    action(totalHeight, ftHeight, textLine, textOrigin, textAdvance);

                    totalHeight += Math.Max(0, textAdvance.m_iY);
                }
            }

            private void ComputeFont()
            {
                var overlayFullSize = videoConnection.OverlayFullSize;

                // Starts at a third of the overlay height, so 1080 gives 360.
                baseFontHeight = (int) overlayFullSize.m_uiHeight / 3;
                yMargin = 0;

                bool tooBig;

                do
                {
                    int maxWidth = 0;
                    int maxHeight = 0;

                    Iterate((y, ftHeight, textLine, textOrigin, textAdvance) =>
                    {
                        maxWidth  = Math.Max(maxWidth,      textAdvance.m_iX);
                        maxHeight = Math.Max(maxHeight, y + textAdvance.m_iY);
                    });

                    tooBig = maxWidth > overlayFullSize.m_uiWidth || maxHeight > overlayFullSize.m_uiHeight;
                    if (tooBig)
                    {
                        // Halving rounds up, so 360 goes to 180, 90, 45, 23, 12 and then 6.
                        // Because 6 is below 10, the height is clamped to 10 and the loop stops
                        // even if the text still does not fit.
                        baseFontHeight = (baseFontHeight + 1) / 2;
                        if (baseFontHeight < 10)
                        {
                            Log.Debug("Cannot fit text with overlay!");
                            baseFontHeight = 10;
                            tooBig = false; //Stop trying, and tolerate the effect, it may look uncomfortable, but at least it is being shown!
                        }
                    }

                    if (!tooBig)
                    {
                        // Centers the block vertically; the margin is negative when the clamped
                        // text is taller than the overlay.
                        yMargin = ((int) overlayFullSize.m_uiHeight - maxHeight) / 2;
                    }
                }
                while (tooBig);
            }

            private void TextsDraw()
            {
                Iterate((y, ftHeight, textLine, textOrigin, textAdvance) =>
                {
                    var overlayFullSize = videoConnection.OverlayFullSize;
                    var gray = new NativeMethods.Xmsl_ArgbPixel
                    {
                        Red   = 128,
                        Green = 128,
                        Blue  = 128,
                        Alpha = 255,
                    };

                    var linePos = new NativeMethods.Xmsl_Pos
                    {
                        m_iX = Math.Max(0, ((int) overlayFullSize.m_uiWidth - textAdvance.m_iX) / 2),
                        m_iY = yMargin + y
                    };

                    // Adds the origin offset reported by GetTextSize to the line position.
                    var dstPlace = linePos + textOrigin;

                    videoConnection.Overlay!.DrawText(textLine, (uint) ftHeight, ref dstPlace, ref gray);
                });
            }
        }
    }
}
