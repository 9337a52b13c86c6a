/*
 * Hardware feature flags for a unit, one bit each, combined with bitwise OR; None means no
 * features.
 */
using System;

namespace QUALETRO.Types
{
    [Flags]
    public enum UnitComponents : int
    {
        None = 0,
        HasPowerButton = 0x1,
        HasLcdDisplay = 0x2,
        HasWakeOnLanHardware = 0x4,
        HasPhysicalButtons = 0x8,
        SupportHDCP = 0x10,
        Ethernet = 0x20,
        Osd = 0x40
    }
}
