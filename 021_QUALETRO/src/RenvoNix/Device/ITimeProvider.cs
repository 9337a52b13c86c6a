/*
 * Abstracts the clock: current UTC time, a week-long interval, and new timers.
 */
using System;

namespace RenvoNix.Device
{
    public interface ITimeProvider
    {
        DateTime UtcNow { get; }
        TimeSpan GetWeekTimeInterval();
        ITimer NewTimer();
    }
}
