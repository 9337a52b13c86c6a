/*
 * TCP role used by the serial settings: client, server, or unspecified at zero.
 */
namespace QUALETRO.Types
{
    public enum RS232TcpMode : int
    {
        NotSpecified = 0,
        Client = 1,
        Server = 2
    }
}
