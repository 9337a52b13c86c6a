/*
 * Builds a Funq container for DevicePerformance tests in which the performance service and disk
 * information are NSubstitute fakes. It also offers helpers that re-stub those fakes so a test can
 * set each reading. Setup must run first: it registers the fakes before constructing
 * DevicePerformance with the container. Every Update helper then resolves the registered fakes
 * from the container it is given. Each helper replaces the stubbed return for one property, so a
 * later call for the same property overrides an earlier one.
 */
using RenvoNix.Device.QUALETRO.Monitoring;
using RenvoNix.FileSystem;
using NSubstitute;

namespace RenvoNix.Device.QUALETRO.Monitoring.Tests.Utils
{
    public class DevicePerformanceUtils
    {
        public static Funq.Container Setup()
        {
            var container = new Funq.Container();

            // Starting values are zero CPU usage, a (0, 0) memory tuple and a default local memory
            // structure, so a fresh DevicePerformance sees an idle, empty device.
            var performanceService = Substitute.For<IPerformanceService>();
            performanceService.CPUUsage.Returns(0.0);
            performanceService.CPUMemory.Returns((0UL, 0UL));
            performanceService.LocalMemoryInformation.Returns(new ValvoRo.Device.QUALETRO.Native.NativeMethods.Liberatus_LocalMemoryInfo());
            container.Register(performanceService);

            // Registered through a factory rather than as an instance; the substitute it returns
            // has no stubbed members until UpdateDiskMemory sets one.
            container.Register<IDiskInformation>(c => {
                var diskInformation = Substitute.For<IDiskInformation>();
                return diskInformation;
            });
            
            // Constructed only after both fakes are registered, because it receives the container
            // through which they are found.
            var devicePerformance = new DevicePerformance(container);
            container.Register(devicePerformance);

            return container;
        }

        public static void UpdateCPUUsage(Funq.Container container, double cpuUsage)
        {
            var performanceService = container.Resolve<IPerformanceService>();
            performanceService.CPUUsage.Returns(cpuUsage);
        }

        public static void UpdateCPUMemory(Funq.Container container, ulong free, ulong total)
        {
            var performanceService = container.Resolve<IPerformanceService>();
            // The tuple is built with total first and free second, the reverse of the parameter
            // order; with free 2 and total 8 the stub returns (8, 2).
            performanceService.CPUMemory.Returns((total, free));
        }

        public static void UpdateLocalPhysicalHigh(Funq.Container container, ulong allocated, ulong size, ulong largestFreeBlock)
        {
            var performanceService = container.Resolve<IPerformanceService>();
            // Starts from the value the stub currently returns, so fields set by an earlier call
            // for another region, such as UpdateLocalPhysicalLow, carry over into the new stubbed
            // value.
            var memoryInformation = performanceService.LocalMemoryInformation;
            memoryInformation.m_oLocalPhysicalHigh.m_uiAllocated = allocated;
            memoryInformation.m_oLocalPhysicalHigh.m_uiSize = size;
            memoryInformation.m_oLocalPhysicalHigh.m_uiLargestFreeBlock = largestFreeBlock;
            // Only this re-stubbing makes the changed fields visible to later reads of the
            // property.
            performanceService.LocalMemoryInformation.Returns(memoryInformation);
        }

        public static void UpdateLocalPhysicalLow(Funq.Container container, ulong allocated, ulong size, ulong largestFreeBlock)
        {
            var performanceService = container.Resolve<IPerformanceService>();
            var memoryInformation = performanceService.LocalMemoryInformation;
            memoryInformation.m_oLocalPhysicalLow.m_uiAllocated = allocated;
            memoryInformation.m_oLocalPhysicalLow.m_uiSize = size;
            memoryInformation.m_oLocalPhysicalLow.m_uiLargestFreeBlock = largestFreeBlock;
            performanceService.LocalMemoryInformation.Returns(memoryInformation);
        }

        public static void UpdateLocalPhysicalReserved(Funq.Container container, ulong allocated, ulong size, ulong largestFreeBlock)
        {
            var performanceService = container.Resolve<IPerformanceService>();
            var memoryInformation = performanceService.LocalMemoryInformation;
            memoryInformation.m_oLocalPhysicalReserved.m_uiAllocated = allocated;
            memoryInformation.m_oLocalPhysicalReserved.m_uiSize = size;
            memoryInformation.m_oLocalPhysicalReserved.m_uiLargestFreeBlock = largestFreeBlock;
            performanceService.LocalMemoryInformation.Returns(memoryInformation);
        }

        public static void UpdateLocalVirtual(Funq.Container container, ulong allocated, ulong size, ulong largestFreeBlock)
        {
            var performanceService = container.Resolve<IPerformanceService>();
            var memoryInformation = performanceService.LocalMemoryInformation;
            memoryInformation.m_oLocalVirtual.m_uiAllocated = allocated;
            memoryInformation.m_oLocalVirtual.m_uiSize = size;
            memoryInformation.m_oLocalVirtual.m_uiLargestFreeBlock = largestFreeBlock;
            performanceService.LocalMemoryInformation.Returns(memoryInformation);
        }

        public static void UpdateDiskMemory(Funq.Container container, ulong free, ulong total)
        {
            var diskInformation = container.Resolve<IDiskInformation>();
            // Uses the same total-then-free order as UpdateCPUMemory.
            diskInformation.DiskMemory.Returns((total, free));
        }

        public static void UpdateH264GlobalInfo(Funq.Container container, float[] entropyUsages, float[] predictionUsages, float[] transformUsages, float[] armsUsages)
        {
            // A fresh structure is built on each call, so only the four usage arrays are set and
            // all other fields keep their defaults; an earlier H264 stub is replaced, not merged.
            var h264GlobalInfo = new ValvoRo.Device.QUALETRO.Native.NativeMethods.Liberatus_H264GlobalInfo();
            h264GlobalInfo.m_fEEUsage = entropyUsages;
            h264GlobalInfo.m_fPEUsage = predictionUsages;
            h264GlobalInfo.m_fTEDFUsage = transformUsages;
            h264GlobalInfo.m_fProcUsage = armsUsages;
            var performanceService = container.Resolve<IPerformanceService>();
            performanceService.H264GlobalInformation.Returns(h264GlobalInfo);
        }

        public static void UpdateDrawingEngineLoad(Funq.Container container, uint ceUsage, uint gpuUsage, uint vpcUsage, uint vpeUsage)
        {
            // Likewise builds a fresh engine-load structure with just the four load counters set,
            // replacing any earlier stub.
            var drawingEngineLoad = new ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_EngineLoad();
            drawingEngineLoad.m_uiCe = ceUsage;
            drawingEngineLoad.m_uiGpu = gpuUsage;
            drawingEngineLoad.m_uiVpc = vpcUsage;
            drawingEngineLoad.m_uiVpe = vpeUsage;
            var performanceService = container.Resolve<IPerformanceService>();
            performanceService.DrawingEngineLoad.Returns(drawingEngineLoad);
        }
    }
}
