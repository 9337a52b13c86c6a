/*
 * Exposes the device's thermometers as a list for temperature monitoring.
 */
using QUALETRO.Types;
using System.Collections.Generic;

namespace RenvoNix.Device.QUALETRO.Monitoring
{
    public interface ITemperatureService
    {
        List<Thermometer> Thermometers { get; }
    }
}
