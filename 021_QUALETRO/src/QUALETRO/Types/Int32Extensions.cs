namespace QUALETRO.Types
{
    public static class Int32Extensions
    {
        /// <summary>
        /// Rotates the bits left: the bits shifted out at the top come back in at the bottom, so
        /// hash steps keep every bit. For example, 0x40000001 rotated by 2 gives 0x00000005.
        /// </summary>
        public static int RotateLeft(this int value, int count)
        {
            return (int)(((uint)value << count) | ((uint)value >> (32 - count)));
        }
    }
}
