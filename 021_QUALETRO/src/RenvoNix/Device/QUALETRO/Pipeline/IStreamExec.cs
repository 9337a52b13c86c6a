/*
 * Schedules an action to run on a given stream after a delay.
 */
using System;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public interface IStreamExec
    {
        void ScheduleExecution(TimeSpan delayInterval, Action<XStream> action, XStream stream);
    }
}
