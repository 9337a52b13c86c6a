/*
 * Gathers CPU, decoder, video, memory and disk figures into one PerformanceStatistics object and
 * refreshes it at most once every two seconds. The constructor takes the performance service and
 * disk information source from the container. Each read of the PerformanceStatistics property
 * takes the lock, refreshes the figures if they are stale, and returns the same shared instance,
 * so a caller holding it sees later refreshes. Decoder and video loads are reduced to a fraction
 * from 0 to 1.
 */
using Funq;
using ValvoRo.Device.QUALETRO.Native;
using RenvoNix.FileSystem;
using System;
using System.Linq;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;

namespace RenvoNix.Device.QUALETRO.Monitoring
{
    /// <summary>
    /// Information about usage and load of the device.
    /// </summary>
    public class DevicePerformance
    {
        private readonly object syncInformation = new object();
        private readonly PerformanceStatistics performanceStatistics = new PerformanceStatistics();
        /// <summary>
        /// Starting at DateTime.MinValue makes the first read always refresh.
        /// </summary>
        private DateTime lastUpdateTime = DateTime.MinValue;

        public DevicePerformance(Container container)
        {
            PerformanceService = container.Resolve<IPerformanceService>();
            DiskInformation = container.Resolve<IDiskInformation>();
        }

        public PerformanceStatistics PerformanceStatistics
        {
            get
            {
                lock (syncInformation)
                {
                    // UpdateStatistic takes the same lock again; C# locks are re-entrant, so this
                    // nesting does not block.
                    UpdateStatistic();
                    return performanceStatistics;
                }
            }
        }

        private void UpdateStatistic()
        {
            lock (syncInformation)
            {
                var now = DateTime.UtcNow;
                // The comparison is strict, so reads within two seconds of the last refresh return
                // the cached values unchanged.
                if ((now - lastUpdateTime) > TimeSpan.FromSeconds(2))
                {
                    lastUpdateTime = DateTime.UtcNow;

                    performanceStatistics.CPUUsage = PerformanceService.CPUUsage;

                    // Load value computed from Devkit PerformanceAnalyzer class in ServiceApp library 1.22.1.
                    // DecoderLoad  = Max(AverageUsage(H264Globals.ProcUsage), AverageUsage(H264Globals.EEUsage[0], H264Globals.EEUsage[1]), AverageUsage(H264Globals.TEDFUsage))
                    // VideoLoad    = Max(M2MSInfo.VpeLoad, M2MSInfo.VpcLoad);
                    performanceStatistics.DecodingProcessUsage = ComputeDecodingProcessUsage();
                    performanceStatistics.VideoProcessUsage = ComputeVideoProcessUsage();

                    var (totalBytesForCPU, freeBytesForCPU) = PerformanceService.CPUMemory;

                    performanceStatistics.FreeBytesForCPU = freeBytesForCPU;
                    performanceStatistics.TotalBytesForCPU = totalBytesForCPU;

                    var info = PerformanceService.LocalMemoryInformation;
                    // The low region's total includes the reserved region, and free subtracts both
                    // allocations. Example: sizes 100 and 20, allocated 60 and 20, give total 120
                    // and free 40.
                    performanceStatistics.TotalBytesInLocalPhysicalLow = info.m_oLocalPhysicalLow.m_uiSize + info.m_oLocalPhysicalReserved.m_uiSize;
                    performanceStatistics.FreeBytesInLocalPhysicalLow = performanceStatistics.TotalBytesInLocalPhysicalLow - info.m_oLocalPhysicalLow.m_uiAllocated - info.m_oLocalPhysicalReserved.m_uiAllocated;
                    performanceStatistics.TotalBytesInLocalPhysicalHigh = info.m_oLocalPhysicalHigh.m_uiSize;
                    // High usage is taken as the virtual allocation beyond the low and reserved
                    // sizes. Example: high size 200, virtual allocated 170, low 100, reserved 20
                    // give 50 used and 150 free.
                    performanceStatistics.FreeBytesInLocalPhysicalHigh = performanceStatistics.TotalBytesInLocalPhysicalHigh - (info.m_oLocalVirtual.m_uiAllocated - info.m_oLocalPhysicalLow.m_uiSize - info.m_oLocalPhysicalReserved.m_uiSize);


                    var diskMemory = DiskInformation.DiskMemory;
                    // When no disk information is returned, both free and total are 0; Item1 is
                    // total and Item2 is free.
                    performanceStatistics.FreeBytesOnDisk = (ulong)(diskMemory?.Item2 ?? 0);
                    performanceStatistics.TotalBytesOnDisk = (ulong)(diskMemory?.Item1 ?? 0);
                }
            }
        }

        private double ComputeDecodingProcessUsage()
        {
            var h264Globals = this.PerformanceService.H264GlobalInformation;

            // The leading 0 keeps Max from going below zero when the other readings are missing.
            // Only the first two EE entries are averaged.
            var values = new double[]
            {
                0,
                h264Globals.m_fProcUsage?.Average() ?? 0,
                h264Globals.m_fEEUsage?.Take(2).Average() ?? 0,
                h264Globals.m_fTEDFUsage?.Average() ?? 0,
            };

            return Math.Min(values.Max(), 1);
        }

        private double ComputeVideoProcessUsage()
        {
            var engineLoad = this.PerformanceService.DrawingEngineLoad;

            var values = new double[]
            {
                0,
                engineLoad.m_uiVpe,
                engineLoad.m_uiVpc
            };

            // Both loads are read as percentages, so 85 gives 0.85 and 130 is capped to 1.
            return Math.Min(values.Max() / 100, 1);
        }

        protected IPerformanceService PerformanceService { get; }
        protected IDiskInformation DiskInformation { get; }
    }

}
