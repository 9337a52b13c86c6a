/*
 * Defines the z-order bands for compositing. The fallback master is 0, streams sit between 1 and
 * just below the drawing board, and full-screen links and the output master take the top of the
 * uint range.
 */
using System;
using QUALETRO.Types.Decoder;

namespace RenvoNix.Device.QUALETRO.IO.LocalOutput
{
    public static class ZOrder
    {
        public static readonly uint FallbackMasterZOrder = 0;
        public static readonly uint StreamMinZOrder = FallbackMasterZOrder + 1;
        public static readonly uint DwgBoardZOrder = 2147483631;
        public static readonly uint StreamMaxZOrder = DwgBoardZOrder - 1;
        public static readonly uint[] FullScreenLinksZOrder = { 4294967294, 4294967293 };
        public static readonly uint OutputMasterZOrder = 4294967295;

        public static uint GetStreamZOrder(VideoPanel panel)
        {
            // Shifts the panel's setting up by one, past the fallback master, and clamps it. A
            // setting of 5 gives 6, and anything higher than the band gives 2147483630.
            var zorder = (uint)panel.Settings.ZOrder + StreamMinZOrder;
            return Math.Min(zorder, StreamMaxZOrder);
        }
    }
}
