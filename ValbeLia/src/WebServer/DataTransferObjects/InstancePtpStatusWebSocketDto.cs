/*
 * Copies a PtpStatusResponse into a WebSocket shape tagged with the instance Id supplied by the
 * caller. Numeric and boolean fields pass through unchanged, and null master or interface-name
 * strings become empty so the payload never carries null for them.
 */
using ValbeLia.Protos;


namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// WebSocket relay DTO for live PTP status from an Ather instance.
/// Matches the client-side InstancePtpStatusWebSocketEvent.
/// </summary>
public class InstancePtpStatusWebSocketDto
{
    public int InstanceId { get; set; }
    public string PtpMaster { get; set; } = "";
    public bool Synced { get; set; }
    /// <summary>
    /// Offsets and delays stay doubles exactly as reported; the mapping does no unit conversion.
    /// </summary>
    public double OffsetNs { get; set; }
    public long SampleTimeUnixMs { get; set; }
    public double MeanPathDelayNs { get; set; }
    public uint Domain { get; set; }
    public string PtpInterfaceName { get; set; } = "";
}

public static class InstancePtpStatusWebSocketDtoExtensions
{
    public static InstancePtpStatusWebSocketDto ToWebSocketDto(
        this PtpStatusResponse p, int instanceId) => new()
        {
            InstanceId = instanceId,
            PtpMaster = p.PtpMaster ?? "",
            Synced = p.Synced,
            OffsetNs = p.OffsetNs,
            SampleTimeUnixMs = p.SampleTimeUnixMs,
            MeanPathDelayNs = p.MeanPathDelayNs,
            Domain = p.Domain,
            PtpInterfaceName = p.PtpInterfaceName ?? ""
        };
}
