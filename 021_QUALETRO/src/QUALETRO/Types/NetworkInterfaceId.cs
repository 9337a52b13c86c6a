/*
 * Identifies a LAN interface; a default-initialized value, zero, reads as Unknown.
 */
namespace QUALETRO.Types
{
    public enum NetworkInterfaceId : int
    {
        Unknown = 0,
        Lan1 = 1,
        Lan2 = 2,
        Invalid = 3
    }
}
