using ValbeLia.WebServer.Services;

// Firewall section of the network report.

namespace ValbeLia.WebServer.DataTransferObjects;

public class FirewallPartyDto
{
    public FirewallPartyKind Kind { get; set; }

    /// <summary>Null for <see cref="FirewallPartyKind.Unknown"/> parties.</summary>
    public long? InstanceId { get; set; }

    public string? Name { get; set; }

    /// <summary>
    /// The address as configured — possibly a virtual IP, hostname or ``0.0.0.0``,
    /// which prints as-is and is never resolved.
    /// </summary>
    public string? Address { get; set; }
}

/// <summary>
/// One firewall rule the operator should create.
/// </summary>
public class FirewallRuleDto
{
    public string Id { get; set; } = "";

    /// <summary>Where the party's own address came from.</summary>
    public NetworkValueSource Source { get; set; }

    public FirewallPartyDto From { get; set; } = new();

    public FirewallPartyDto To { get; set; } = new();

    /// <summary>tcp or udp.</summary>
    public string Protocol { get; set; } = "";

    /// <summary>The ports as configured — "400", "5000-5002" or a comma list.</summary>
    public string Ports { get; set; } = "";

    public FirewallPurpose Purpose { get; set; }

    /// <summary>The feature/channel the rule serves, e.g. "SRT AUDIO INPUT".</summary>
    public string? Detail { get; set; }

    /// <summary>
    /// Defaults to true; a rule is optional only when it says so.
    /// </summary>
    public bool Required { get; set; } = true;
}
