/*
 * Pixel layouts with bit depth; numbering skips 4 to 7, and Unknown is -1.
 */
namespace QUALETRO.Types
{
    public enum PixelFormat : int
    {
        Unknown = -1,
        YUV420_8bits = 0,
        YUV422_8bits = 1,
        YUV444_8bits = 2,
        YUV420_10bits = 3,
        YUV400_8bits = 8,
        YUV400_10bits = 9
    }
}
