/*
 * Copies a process's CPU percentage, resident memory, thread count and uptime from the
 * Protos.ProcessResourceInfo message into a plain object with settable properties.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class ProcessResourceInfoWebSocketDto
{
    public double CpuUsagePercent { get; set; }
    public ulong ResidentMemoryBytes { get; set; }
    public uint ThreadCount { get; set; }
    public long UptimeSeconds { get; set; }

    public static ProcessResourceInfoWebSocketDto FromProto(Protos.ProcessResourceInfo p) => new()
    {
        CpuUsagePercent = p.CpuUsagePercent,
        ResidentMemoryBytes = p.ResidentMemoryBytes,
        ThreadCount = p.ThreadCount,
        UptimeSeconds = p.UptimeSeconds
    };
}
