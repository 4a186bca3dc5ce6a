using ValbeLia.WebServer.Services;

// Routing notes section of the network report.

namespace ValbeLia.WebServer.DataTransferObjects;

public class RoutingNoteDto
{
    public RoutingNoteKind Kind { get; set; }

    /// <summary>Null for local (loopback or unresolved) targets.</summary>
    public long? FromInstanceId { get; set; }

    public string? FromName { get; set; }

    /// <summary>As configured — a hostname or virtual IP is never resolved to an IP.</summary>
    public string? FromAddress { get; set; }

    public long? ToInstanceId { get; set; }

    public string? ToName { get; set; }

    public string? ToAddress { get; set; }

    /// <summary>The feature that produced it, e.g. "SRT AUDIO INPUT redundancy" or "intermesh_distributor export 12".</summary>
    public string? Detail { get; set; }
}
