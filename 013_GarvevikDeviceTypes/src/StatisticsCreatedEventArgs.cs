/*
 * Event payload for newly created device statistics; only the constructor assigns the
 * private-setter property.
 */
using System;
using Garvevik.Types;

namespace Garvevik.Device.Types
{
    [Serializable]
    public class StatisticsCreatedEventArgs : EventArgs
    {
        public StatisticsCreatedEventArgs(DeviceStatistics statistics)
        {
            Statistics = statistics;
        }

        public DeviceStatistics Statistics { get; private set; }
    }
}
