/*
 * Serial flow control: none, the default zero, or RTS/CTS handshaking.
 */
namespace QUALETRO.Types
{
    public enum RS232FlowControl : int
    {
        UseNone = 0,
        UseRtsCts = 1
    }
}
