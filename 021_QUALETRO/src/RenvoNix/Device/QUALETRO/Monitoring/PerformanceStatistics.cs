/*
 * Holds one snapshot of device load: three usage figures, plus free and total byte pairs for CPU
 * memory, the low and high local physical memory regions, and disk. ToString renders the snapshot
 * on a single line.
 */
namespace RenvoNix.Device.QUALETRO.Monitoring {
    public class PerformanceStatistics
    {
        public double CPUUsage { get; set; }
        public double DecodingProcessUsage { get; set; }
        public double VideoProcessUsage { get; set; }
        public ulong FreeBytesForCPU { get; set; }
        public ulong TotalBytesForCPU { get; set; }
        public ulong FreeBytesInLocalPhysicalLow { get; set; }
        public ulong TotalBytesInLocalPhysicalLow { get; set; }
        public ulong FreeBytesInLocalPhysicalHigh { get; set; }
        public ulong TotalBytesInLocalPhysicalHigh { get; set; }
        public ulong FreeBytesOnDisk { get; set; }
        public ulong TotalBytesOnDisk { get; set; }

        /// <summary>
        /// Each pair prints free first, then total, and the parts are joined by commas with no
        /// space, e.g. "CPU usage: 12.5,DecodingProcessUsage: 3,...,Disk space: 100 / 500".
        /// </summary>
        public override string ToString()
        {
            return 
                $"CPU usage: {CPUUsage}," +
                $"DecodingProcessUsage: {DecodingProcessUsage}," +
                $"VideoProcessUsage: {VideoProcessUsage}," +
                $"Memory CPU: {FreeBytesForCPU} / {TotalBytesForCPU}," +
                $"Memory Local Low: {FreeBytesInLocalPhysicalLow} / {TotalBytesInLocalPhysicalLow}," +
                $"Memory Local High: {FreeBytesInLocalPhysicalHigh} / {TotalBytesInLocalPhysicalHigh}," +
                $"Disk space: {FreeBytesOnDisk} / {TotalBytesOnDisk}";
        }
    }
}
