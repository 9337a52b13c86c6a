/*
 * Abstracts a disposable timer raising System.Timers Elapsed events, with interval, auto-reset,
 * start and stop.
 */
using System;
using System.Timers;

namespace RenvoNix.Device
{
    public interface ITimer : IDisposable
    {
        event ElapsedEventHandler Elapsed;

        bool AutoReset { get; set; }
        double Interval { get; set; }
        bool Started { get; }
        void Start();

        void Stop();
    }
}
