/*
 * Supplies the current UTC time, the time elapsed since the start of the current week, and timers
 * that track whether they were started, so stopping an unstarted one does nothing.
 */
using System;

namespace RenvoNix.Device
{
    public class TimeProvider : ITimeProvider
    {
        public DateTime UtcNow => DateTime.UtcNow;

        public TimeSpan GetWeekTimeInterval()
        {
            var utcToday = DateTime.Today.ToUniversalTime();
            // Intervals count from Monday 00:00 local time (see ScheduleItem).
            var firstDayOfTheWeek = utcToday.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            var diff = UtcNow - firstDayOfTheWeek;
            return diff;
        }

        public ITimer NewTimer()
        {
            return new Timer(this);
        }

        public class Timer : System.Timers.Timer, ITimer
        {
            private ITimeProvider timeProvider;

            public Timer(ITimeProvider timeProviderInt)
            {
                timeProvider = timeProviderInt;
            }
            public bool Started { get; private set; }

            /// <summary>
            /// Because this hides the base method, a call made through a System.Timers.Timer
            /// reference skips the Started flag.
            /// </summary>
            public new void Start()
            {
                base.Start();
                Started = true;
            }

            public new void Stop()
            {
                if (Started)
                {
                    base.Stop();
                    Started = false;
                }
            }
        }
    }
}
