/*
 * Network context exposing read-write settings and a read-only first Ethernet interface.
 */
using QUALETRO.Types;
using QUALETRO.Types.Decoder.ContextDetails;
using Settings = QUALETRO.Types.Decoder.ContextDetails.Settings;

namespace RenvoNix.Network
{
    public interface INetworkContext
    {
        Settings Settings { get; set; }
        EthernetInterface EthernetInterface1 { get; }
    }
}
