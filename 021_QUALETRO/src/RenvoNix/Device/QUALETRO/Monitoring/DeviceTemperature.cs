using QUALETRO.Types;
using RenvoNix.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RenvoNix.Device.QUALETRO.Monitoring
{
    /// <summary>
    /// The thermometers of the device, sampled in the background from the temperature service.
    /// </summary>
    public class DeviceTemperature : IDisposable
    {
        private readonly object syncObject = new object();
        private readonly ITemperatureService temperatureService;
        private readonly IBackgroundTaskManager backgroundTaskManager;
        private List<Thermometer> thermometers = new List<Thermometer>();

        /// <summary>
        /// sampleRate is the time between two samples, in seconds.
        /// </summary>
        public DeviceTemperature(Funq.Container container, double sampleRate)
        {
            temperatureService = container.Resolve<ITemperatureService>();
            backgroundTaskManager = container.Resolve<IBackgroundTaskManager>();
            backgroundTaskManager.Add(UpdateThread, TimeSpan.FromSeconds(sampleRate), TimeSpan.Zero);
        }

        /// <summary>
        /// The last sample of each thermometer.
        /// </summary>
        public List<Thermometer> Thermometers
        {
            get
            {
                lock (syncObject)
                {
                    return thermometers.ToList();
                }
            }
        }

        /// <summary>
        /// The highest temperature of the last sample; 0 before the first one.
        /// </summary>
        public double MaximumTemperature
        {
            get
            {
                lock (syncObject)
                {
                    return thermometers.Select(p => p.Temperature).DefaultIfEmpty(0.0).Max();
                }
            }
        }

        public void Dispose()
        {
            backgroundTaskManager.Remove(UpdateThread);
        }

        private async Task UpdateThread(SubTask task, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var samples = temperatureService.Thermometers;
            lock (syncObject)
            {
                thermometers = samples;
            }
            await Task.CompletedTask;
        }
    }
}
