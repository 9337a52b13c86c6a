/*
 * Which Ethernet port to use, alone or first with fallback to the other.
 */
namespace Utilities.Device
{
    public enum EthernetPortPriority : int
    {
        First = 0,
        Second = 1,
        FirstThenSecond = 2,
        SecondThenFirst = 3
    }
}
