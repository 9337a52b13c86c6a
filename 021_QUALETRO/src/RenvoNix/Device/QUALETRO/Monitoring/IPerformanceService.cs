/*
 * Exposes device load figures: CPU usage, total and free CPU memory, native local memory and H.264
 * global information, and drawing engine load; disposable.
 */
using ValvoRo.Device.QUALETRO.Native;
using System;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;

namespace RenvoNix.Device.QUALETRO.Monitoring
{
    public interface IPerformanceService : IDisposable
    {
        double CPUUsage { get; }
        (ulong Total, ulong Free) CPUMemory { get; }
        Liberatus_LocalMemoryInfo LocalMemoryInformation { get; }
        Liberatus_H264GlobalInfo H264GlobalInformation { get; }
        Xmsl_EngineLoad DrawingEngineLoad { get; }
    }
}
