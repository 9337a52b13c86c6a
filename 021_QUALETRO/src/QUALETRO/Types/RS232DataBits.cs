/*
 * Data bits per serial character; each value equals its bit count, zero unset.
 */
namespace QUALETRO.Types
{
    public enum RS232DataBits : int
    {
        Uninitialized = 0,
        Use5 = 5,
        Use6 = 6,
        Use7 = 7,
        Use8 = 8
    }
}
