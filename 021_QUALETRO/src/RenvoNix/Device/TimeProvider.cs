using System;

namespace RenvoNix.Device
{
    public class TimeProvider : ITimeProvider
    {
        public DateTime UtcNow => DateTime.UtcNow;

        public TimeSpan GetWeekTimeInterval()
        {
            var utcToday = DateTime.Today.ToUniversalTime();
            var firstDayOfTheWeek = utcToday.AddDays(-(int)utcToday.DayOfWeek);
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
