/*
 * Reads a module's frame size, frame rate and pixel format through its NM interface, with fixed
 * fallbacks when the module has none.
 */
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;

namespace ValvoRo.JalriTia.Extensions
{
    public static class XVideoFrameInformableExtensions
    {
        public static void GetVideoFrameInfo(this IXVideoFrameInformable module, out NativeMethods.Xmsl_Size frameSize,
            out NativeMethods.Xmsl_FrameRate frameRate, out NativeMethods.Xmsl_PixelFormat pixelFormat)
        {
            var nm = module.GetNMInterface();

            if (nm == null)
            {
                frameSize = default(NativeMethods.Xmsl_Size);
                frameRate = default(NativeMethods.Xmsl_FrameRate);
                // The pixel format fallback is set to a named member explicitly, unlike the
                // default size and rate.
                pixelFormat = NativeMethods.Xmsl_PixelFormat.XmslPixFmt_YUV420_8;
                return;
            }

            nm.GetVideoFrameInfo(module, out frameSize, out frameRate, out pixelFormat);
        }
    }
}
