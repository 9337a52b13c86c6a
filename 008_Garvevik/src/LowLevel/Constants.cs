namespace Garvevik.LowLevel
{
    /// <summary>
    /// Sizes fixed by the board library.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// One EDID block is 128 bytes.
        /// </summary>
        public const uint EDID_BLOCK_SIZE = 128;
    }
}
