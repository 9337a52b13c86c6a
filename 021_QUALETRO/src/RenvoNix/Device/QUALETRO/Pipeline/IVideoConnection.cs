/*
 * A video connection exposing its native pixel format, which PixelFormatHelper reads to pick the
 * highest format.
 */
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public interface IVideoConnection
    {
        Xmsl_PixelFormat PixelFormat { get; }
    }
}
