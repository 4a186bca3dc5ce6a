using ValbeLia.Models.Enums;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>One NMOS node for the table, as discovered from the node's own
/// IS-04 surface.</summary>
public class NmosNodeDto
{
    public NmosNodeSource Source { get; set; }

    /// <summary>Null for rows with no instance behind them.</summary>
    public long? QuameniaInstanceId { get; set; }

    /// <summary>Null for rows that have no stored endpoint.</summary>
    public long? EndpointId { get; set; }

    /// <summary>The endpoint's scheme://host:port, without a version segment.</summary>
    public string BaseUrl { get; set; } = "";

    public string SourceLabel { get; set; } = "";

    /// <summary>False when discovery could not produce a node for this row.</summary>
    public bool Online { get; set; }

    /// <summary>Why the node could not be reached or did not answer.</summary>
    public string? Error { get; set; }

    /// <summary>The node's id. Empty when offline.</summary>
    public string? NodeId { get; set; }

    /// <summary>The node's IS-04 `/self` label. Empty when offline.</summary>
    public string? Label { get; set; }

    public string? Hostname { get; set; }

    /// <summary>The version of the node's IS-04 API in use. Empty when offline.</summary>
    public string? ApiVersion { get; set; }
}

/// <summary>Create/update payload. Id non-null = update an existing endpoint
/// row; null = create.</summary>
public class NmosEndpointUpsertDto
{
    /// <summary>Non-null = update an existing endpoint row.</summary>
    public long? Id { get; set; }

    public string Label { get; set; } = "";

    public string BaseUrl { get; set; } = "";

    public NmosEndpointKind Kind { get; set; }

    /// <summary>
    /// Sent only on upsert; reads return HasBearerToken instead of the value.
    /// </summary>
    public string? BearerToken { get; set; }
}

/// <summary>One configured NMOS endpoint. The credential itself is never
/// returned here.</summary>
public class NmosEndpointDto
{
    public long? Id { get; set; }

    public string Label { get; set; } = "";

    public string BaseUrl { get; set; } = "";

    public NmosEndpointKind Kind { get; set; }

    /// <summary>True when a token is configured.</summary>
    public bool HasBearerToken { get; set; }
}

/// <summary>One discovered clock on an NMOS node.</summary>
public class NmosClockDto
{
    /// <summary>The clock's own reported name.</summary>
    public string Name { get; set; } = "";

    /// <summary>"internal" for a node's own clock, "ptp" for an external
    /// grandmaster it follows.</summary>
    public string RefType { get; set; } = "";

    /// <summary>
    /// The grandmaster id, for ptp clocks only.
    /// </summary>
    public string? Gmid { get; set; }

    public bool? Locked { get; set; }

    public bool? Traceable { get; set; }

    public string? Version { get; set; }
}

/// <summary>One discovered interface on an NMOS node, identified by its
/// chassis ID + port ID.</summary>
public class NmosInterfaceDto
{
    public string Name { get; set; } = "";

    public string? ChassisId { get; set; }

    public string? PortId { get; set; }
}
