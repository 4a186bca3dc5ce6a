/*
 * Flattens a GetSystemInfoStreamResponse into WebSocket DTOs covering an instance's OS, CPU,
 * memory, disks, network usage and process figures. The top-level FromProto tags the result with
 * the caller's instance Id and hands each section to that section's own FromProto. The OS, CPU,
 * memory and process sections become null when the message lacks them, while the disk and
 * interface lists are mapped in every case and come out empty when nothing was reported.
 */
using ValbeLia.Protos;


namespace ValbeLia.WebServer.DataTransferObjects
{
    public class OperatingSystemInfoWebSocketDto
    {
        public string OsName { get; set; } = "";
        public string OsVersion { get; set; } = "";
        public string KernelVersion { get; set; } = "";
        public string Hostname { get; set; } = "";
        public string Architecture { get; set; } = "";
        public ulong SystemUptimeSeconds { get; set; }
        public bool InContainer { get; set; }
        public string ContainerHostOs { get; set; } = "";
        public bool ContainerHostNetwork { get; set; }

        /// <summary>
        /// Null strings from the message become empty; the booleans and uptime copy straight
        /// across.
        /// </summary>
        public static OperatingSystemInfoWebSocketDto FromProto(OperatingSystemInfo o) => new()
        {
            OsName = o.OsName ?? "",
            OsVersion = o.OsVersion ?? "",
            KernelVersion = o.KernelVersion ?? "",
            Hostname = o.Hostname ?? "",
            Architecture = o.Architecture ?? "",
            SystemUptimeSeconds = o.SystemUptimeSeconds,
            InContainer = o.InContainer,
            ContainerHostOs = o.ContainerHostOs ?? "",
            ContainerHostNetwork = o.ContainerHostNetwork
        };
    }

    public class CpuInfoWebSocketDto
    {
        public string ModelName { get; set; } = "";
        public uint LogicalCoreCount { get; set; }
        public double UsagePercent { get; set; }
        /// <summary>
        /// FromProto copies the per-core figures into a new list, keeping the message's order.
        /// </summary>
        public List<double> PerCoreUsagePercent { get; set; } = new();
        public double LoadAverage1m { get; set; }
        public double LoadAverage5m { get; set; }
        public double LoadAverage15m { get; set; }

        public static CpuInfoWebSocketDto FromProto(CpuInfo c) => new()
        {
            ModelName = c.ModelName ?? "",
            LogicalCoreCount = c.LogicalCoreCount,
            UsagePercent = c.UsagePercent,
            PerCoreUsagePercent = c.PerCoreUsagePercent.ToList(),
            LoadAverage1m = c.LoadAverage1M,
            LoadAverage5m = c.LoadAverage5M,
            LoadAverage15m = c.LoadAverage15M
        };
    }

    public class MemoryInfoWebSocketDto
    {
        /// <summary>
        /// All byte counts and UsedPercent are copied as reported; UsedPercent is not recomputed
        /// from UsedBytes over TotalBytes.
        /// </summary>
        public ulong TotalBytes { get; set; }
        public ulong AvailableBytes { get; set; }
        public ulong UsedBytes { get; set; }
        public double UsedPercent { get; set; }
        public ulong SwapTotalBytes { get; set; }
        public ulong SwapUsedBytes { get; set; }

        public static MemoryInfoWebSocketDto FromProto(MemoryInfo m) => new()
        {
            TotalBytes = m.TotalBytes,
            AvailableBytes = m.AvailableBytes,
            UsedBytes = m.UsedBytes,
            UsedPercent = m.UsedPercent,
            SwapTotalBytes = m.SwapTotalBytes,
            SwapUsedBytes = m.SwapUsedBytes
        };
    }

    public class InstanceSystemInfoWebSocketDto
    {
        public int InstanceId { get; set; }
        public long TimestampUnixMs { get; set; }
        /// <summary>
        /// A section missing from the message leaves its property null rather than a DTO of zeros,
        /// so readers must handle null for these four sections.
        /// </summary>
        public OperatingSystemInfoWebSocketDto? Os { get; set; }
        public CpuInfoWebSocketDto? Cpu { get; set; }
        public MemoryInfoWebSocketDto? Memory { get; set; }
        /// <summary>
        /// Both lists start empty and FromProto replaces them with mapped lists, so they are not
        /// null whether the DTO comes from FromProto or from a plain new.
        /// </summary>
        public List<DiskInfoWebSocketDto> Disks { get; set; } = new();
        public List<NetworkInterfaceUsageWebSocketDto> NetworkInterfaces { get; set; } = new();
        public ProcessResourceInfoWebSocketDto? Process { get; set; }

        /// <summary>
        /// Example: a message with Cpu and Memory set but Os and Process unset gives Os and Process
        /// null, Cpu and Memory filled, and Disks as an empty list if no disks were reported.
        /// </summary>
        public static InstanceSystemInfoWebSocketDto FromProto(int instanceId, GetSystemInfoStreamResponse r) => new()
        {
            InstanceId = instanceId,
            TimestampUnixMs = r.TimestampUnixMs,
            Os = r.Os is null ? null : OperatingSystemInfoWebSocketDto.FromProto(r.Os),
            Cpu = r.Cpu is null ? null : CpuInfoWebSocketDto.FromProto(r.Cpu),
            Memory = r.Memory is null ? null : MemoryInfoWebSocketDto.FromProto(r.Memory),
            Disks = r.Disks.Select(DiskInfoWebSocketDto.FromProto).ToList(),
            NetworkInterfaces = r.NetworkInterfaces.Select(NetworkInterfaceUsageWebSocketDto.FromProto).ToList(),
            Process = r.Process is null ? null : ProcessResourceInfoWebSocketDto.FromProto(r.Process)
        };
    }
}
