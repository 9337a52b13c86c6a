/*
 * How stream packets are routed: unicast, multicast or interleaved over TCP.
 */
namespace QUALETRO.Types
{
    public enum RoutingScheme : int
    {
        Unicast = 0,
        Multicast = 1,
        TcpInterleave = 2
    }
}
