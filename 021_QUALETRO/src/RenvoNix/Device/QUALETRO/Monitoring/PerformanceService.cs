using log4net;
using ValvoRo.Device.QUALETRO.Native;
using RenvoNix.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace RenvoNix.Device.QUALETRO.Monitoring
{
    public class PerformanceService : IPerformanceService, IDisposable
    {
        #region -- Data members --
        private const string MemAvailableKey = "MemAvailable";
        private const string MemTotalKey = "MemTotal";
        private readonly IBackgroundTaskManager backgroundTaskManager;

        private ulong totalCPU;
        private ulong busyCPU;
        private ulong lastTotalCPU;
        private ulong lastBusyCPU;

        private NativeMethods.Liberatus_LocalMemoryInfo lastLocalMemoryInfo;
        private NativeMethods.Liberatus_H264GlobalInfo lastGlobalInfo;
        private NativeMethods.Xmsl_EngineLoad lastEngineLoad;

        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly object syncObject = new object();
        #endregion

        #region -- Constructors --

        public PerformanceService(Funq.Container container)
        {
            LowLevelFrontEnd = container.Resolve<global::Device.QUALETRO.LowLevelFrontEnd>();
            LowLevelFrontEnd.AddPreDisposeItem(this);

            backgroundTaskManager = container.Resolve<IBackgroundTaskManager>();
            // The one-second period is the sampling interval that CPUUsage is based on.
            backgroundTaskManager.Add(UpdateThread, TimeSpan.FromSeconds(1));
        }

        ~PerformanceService()
        {
            Dispose();
        }
        #endregion

        #region -- Properties --

        /// <summary> 1 = 100%. Based on the sampling period of 1s. </summary>
        public double CPUUsage
        {
            get
            {
                lock (this.syncObject)
                {
                    // Both counters are cumulative, so usage is the busy delta over the total
                    // delta between the last two samples. For example, busy 1000→1150 and total
                    // 2000→2200 gives 150 / 200 = 0.75. Before two samples exist, both deltas are
                    // 0 and the result is NaN.
                    var result = Math.Round((double)(busyCPU - lastBusyCPU) / (totalCPU - lastTotalCPU), 4);
                    return result;
                }
            }
        }

        /// <summary>
        /// Reads memory information from /proc/meminfo and returns current free and total memory.
        /// </summary>
        /// <returns>A tuple containing the current free and total memory in units of bytes.</returns>
        public (ulong Total, ulong Free) CPUMemory
        {
            get
            {
                // If /proc/meminfo is absent, both values stay 0. A missing key or a non-kB unit
                // leaves only that value at 0.
                ulong Total = 0, Free = 0;
                if (File.Exists("/proc/meminfo"))
                {
                    var readText = File.ReadAllText("/proc/meminfo");

                    var lines = readText.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // A line such as "MemTotal:   16384 kB" becomes ["MemTotal", "16384", "kB"].
                    var listOfLines = lines.Select(l => l.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToArray());

                    // This constructor throws on a duplicate key, so a repeated first token fails
                    // the whole read.
                    var dictionary = new Dictionary<string, string[]>(
                        listOfLines.Select(l => new KeyValuePair<string, string[]>(l[0], l.Skip(1).ToArray())));

                    if (TryGetIntegerValueWithKB(MemTotalKey, out ulong value, dictionary))
                    {
                        Total = value;
                    }

                    if (TryGetIntegerValueWithKB(MemAvailableKey, out ulong availValue, dictionary))
                    {
                        // In production, it is noticed the difference between MemAvailable and
                        // MemTotal - MemUsed, the difference is more than 100MB.
                        // Further, some of the sections in /proc/meminfo are involved after the
                        // kernel core version 2.6.36 (MemAvailable, Active(file), Inactive(file) ).
                        // Therefore, we use MemAvailable for calculating the free memory.
                        // Extract from https://access.redhat.com/solutions/406773, the Calculating
                        // Available Memory section.
                        Free = availValue;
                    }
                }

                return (Total, Free);
            }
        }

        /// <inheritdoc cref="IPerformanceService.LocalMemoryInformation"/>
        public NativeMethods.Liberatus_LocalMemoryInfo LocalMemoryInformation
        {
            get
            {
                lock (this.syncObject)
                {
                    return this.lastLocalMemoryInfo;
                }
            }
        }

        /// <inheritdoc cref="IPerformanceService.H264GlobalInformation"/>
        public NativeMethods.Liberatus_H264GlobalInfo H264GlobalInformation
        {
            get
            {
                lock (this.syncObject)
                {
                    return this.lastGlobalInfo;
                }
            }
        }

        /// <inheritdoc cref="IPerformanceService.DrawingEngineLoad"/>
        public NativeMethods.Xmsl_EngineLoad DrawingEngineLoad
        {
            get
            {
                lock (this.syncObject)
                {
                    return this.lastEngineLoad;
                }
            }
        }

        internal global::Device.QUALETRO.LowLevelFrontEnd LowLevelFrontEnd { get; set; }
        #endregion

        #region -- Functions --

        public void Dispose()
        {
            backgroundTaskManager.Remove(UpdateThread);
            LowLevelFrontEnd?.RemovePreDisposeItem(this);
        }

        async Task UpdateThread(SubTask task, CancellationToken token)
        {
            try
            {
                // The first line of /proc/stat is the aggregate "cpu" line summed over all cores.
                var cputime = File.ReadLines("/proc/stat").First();
                // The aggregate line is padded with two spaces after "cpu", so splitting on one
                // space yields empty entries that are filtered out next.
                var x = cputime.Split(" ", StringSplitOptions.None);
                var fields = x.Where(p => !string.IsNullOrEmpty(p)).ToArray();
                token.ThrowIfCancellationRequested();

                var totalCPUNow = lastTotalCPU;
                var busyCPUNow = lastBusyCPU;
                // fields[0] is the "cpu" label. Fields 1–8 are user, nice, system, idle, iowait,
                // irq, softirq and steal, in clock ticks.
                if (fields.Count() >= 9)
                {
                    var userCPU = Convert.ToUInt64(fields[1]);
                    var niceCPU = Convert.ToUInt64(fields[2]);
                    var systemCPU = Convert.ToUInt64(fields[3]);
                    var idleCPU = Convert.ToUInt64(fields[4]);
                    var iowaitCPU = Convert.ToUInt64(fields[5]);
                    var irqCPU = Convert.ToUInt64(fields[6]);
                    var softirqCPU = Convert.ToUInt64(fields[7]);
                    var stealCPU = Convert.ToUInt64(fields[8]);
                    totalCPUNow = userCPU + niceCPU + systemCPU + idleCPU + iowaitCPU + irqCPU + softirqCPU + stealCPU;
                    // Idle and iowait both count as not busy.
                    busyCPUNow = totalCPUNow - idleCPU - iowaitCPU;
                }

                // The CPU counters only advance when the front end is set and all three native
                // queries succeed. Otherwise every field keeps its previous sample.
                if (LowLevelFrontEnd != null)
                {
                    var result = NativeMethods.LDeviceMemory_GetLocalMemoryInfo(LowLevelFrontEnd.DeviceHandle, out var localMemInfo);
                    if (result != NativeMethods.LStatus.OK)
                    {
                        throw new Exception($"LDeviceMemory_GetLocalMemoryInfo returns {result}!");
                    }

                    result = NativeMethods.LH264_GetGlobalInfo(LowLevelFrontEnd.DeviceHandle, out var globalInfo);
                    if (result != NativeMethods.LStatus.OK)
                    {
                        throw new Exception($"LDeviceMemory_GetLocalMemoryInfo returns {result}!");
                    }

                    var engineLoad = new NativeMethods.Xmsl_EngineLoad();
                    var lsRet = NativeMethods.Xmsl_GetRunningEngineLoad(LowLevelFrontEnd.SessionHandle, ref engineLoad);
                    if (lsRet != LowLevelReturnCode.Ok)
                    {
                        throw new Exception($"Xmsl_GetRunningEngineLoad returns {lsRet}!");
                    }

                    // All fields are replaced together under the lock, so readers always get CPU
                    // and device values from the same sample.
                    lock (this.syncObject)
                    {
                        this.lastTotalCPU = this.totalCPU;
                        this.lastBusyCPU = this.busyCPU;
                        this.totalCPU = totalCPUNow;
                        this.busyCPU = busyCPUNow;
                        this.lastLocalMemoryInfo = localMemInfo;
                        this.lastGlobalInfo = globalInfo;
                        this.lastEngineLoad = engineLoad;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so the periodic task keeps running and the
                // next tick retries.
                Log.Warn("Failed to fetch /proc/stat with this exception: " + e.Message);
            }

            // Nothing here is awaited. This only satisfies the async task signature.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Expects the entry as [number, unit]. An entry without a unit element throws on line[1].
        /// Example: 16384 kB gives 16384 × 1024 = 16,777,216 bytes.
        /// </summary>
        private static bool TryGetIntegerValueWithKB(string key, out ulong value, Dictionary<string, string[]> dictionary)
        {
            var success = false;
            value = 0;
            string[] line;
            if (dictionary.TryGetValue(key, out line))
            {
                // The unit comparison ignores case.
                if (line[1].ToUpper() == "KB" && ulong.TryParse(line[0], out value))
                {
                    value *= 1024;
                    success = true;
                }
                else
                {
                    Log.Debug($"Unexpected unit {line[1]} for {key}");
                }
            }

            return success;
        }
        #endregion

    }
}
