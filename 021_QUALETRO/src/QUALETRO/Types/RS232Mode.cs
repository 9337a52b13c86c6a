/*
 * How a serial port is exposed; zero means no mode was specified.
 */
namespace QUALETRO.Types
{
    public enum RS232Mode : int
    {
        NotSpecified = 0,
        Conduit = 1,
        Tcp = 2,
        Local = 3
    }
}
