/*
 * A minimal IVideoConnection for tests that holds only a settable pixel format.
 */
using ServiceStack;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;

namespace RenvoNix.Device.QUALETRO.Pipeline.Tests
{
    public class VideoConnectionMock : IVideoConnection
    {
        public Xmsl_PixelFormat PixelFormat { get; set; }
    }
}
