namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// Numbers match QUALETRO.Types.PixelFormat, including the gap from 3 to 8, so a cast between the
    /// two keeps the meaning.
    /// </summary>
    public enum PixelFormat : int
    {
        Unknown = -1,

        YUV420_8bits = 0,
        YUV422_8bits = 1,
        YUV444_8bits = 2,
        YUV420_10bits = 3,

        YUV400_8bits = 8,
        YUV400_10bits = 9,
    };
};
