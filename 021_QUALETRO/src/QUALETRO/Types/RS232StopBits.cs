/*
 * Serial stop bits, valued by their count; zero marks an uninitialized setting.
 */
namespace QUALETRO.Types
{
    public enum RS232StopBits : int
    {
        Uninitialized = 0,
        Use1 = 1,
        Use2 = 2
    }
}
