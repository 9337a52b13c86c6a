/*
 * Holds the settings for one watched process: its path and process name, a display name, timing
 * values and a priority, all marked serializable.
 */
using System;

namespace Matrox.Watchdog
{
    [Serializable]
    public class SolvitraWatchdogConfig
    {
        public int Interval { get; set; }

        public int Timeout { get; set; }

        public String MonitoredProcessPath { get; set; }

        public String MonitoredProcessName { get; set; }

        public String Name { get; set; }

        public int ExitTimeout { get; set; }

        public int Priority { get; set; }
    }
}
