/*
 * Sub-device kind; zero is Invalid, while Unknown is the separate value 3.
 */
namespace QUALETRO.Types
{
    public enum SubDeviceType : int
    {
        Invalid = 0,
        Sv2Chip = 1,
        Fpga = 2,
        Unknown = 3
    }
}
