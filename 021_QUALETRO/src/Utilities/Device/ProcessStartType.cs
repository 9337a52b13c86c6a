/*
 * Launch or Wait when starting a process; zero, the default, is Launch.
 */
namespace Utilities.Device
{
    public enum ProcessStartType : int
    {
        Launch = 0,
        Wait = 1
    }
}
