using System.Collections.Generic;
using System.Linq;
using ValvoRo.Device.QUALETRO.Native.Extensions;
using Xmsl_PixelFormat = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_PixelFormat;
using RenvoNix.Device.QUALETRO.Pipeline;

namespace RenvoNix.Device.QUALETRO.Utils
{
    /// <summary>
    /// Picks the pixel format that carries every connected stream at its best.
    /// </summary>
    public static class PixelFormatHelper
    {
        /// <summary>
        /// The format of the connections with the most bits per component, then the finest
        /// chroma (4:4:4 and RGB, 4:2:2, 4:2:0, 4:0:0), the first of equals. The default format
        /// when no connection has a known format above it: with an 8-bit RGB default, 8-bit
        /// streams keep it and a 10-bit 4:2:2 stream gives 4:2:2 10 bits.
        /// </summary>
        public static Xmsl_PixelFormat EvaluateHighestPixelFormat(Xmsl_PixelFormat defaultPixelFormat, List<IVideoConnection> connections)
        {
            var highest = connections
                .Select(p => p.PixelFormat)
                .Where(p => p != Xmsl_PixelFormat.Unknown)
                .OrderByDescending(Rank)
                .FirstOrDefault(p => Rank(p) > Rank(defaultPixelFormat));
            return Rank(highest) > Rank(defaultPixelFormat) ? highest : defaultPixelFormat;
        }

        private static int Rank(Xmsl_PixelFormat pixelFormat)
        {
            if (pixelFormat == Xmsl_PixelFormat.Unknown)
                return -1;

            int chroma;
            if (pixelFormat.Is444())
                chroma = 4;
            else if (pixelFormat.Is422())
                chroma = 2;
            else if (pixelFormat == Xmsl_PixelFormat.XmslPixFmt_YUV420_8 || pixelFormat == Xmsl_PixelFormat.XmslPixFmt_YUV420_10)
                chroma = 1;
            else if (pixelFormat == Xmsl_PixelFormat.XmslPixFmt_YUV400_8 || pixelFormat == Xmsl_PixelFormat.XmslPixFmt_YUV400_10)
                chroma = 0;
            else
                chroma = 4;
            return (pixelFormat.Is10bits() ? 10 : 8) * 10 + chroma;
        }
    }
}
