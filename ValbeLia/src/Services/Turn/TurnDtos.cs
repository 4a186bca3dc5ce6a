namespace ValbeLia.Services.Turn;

// Written from TurnServerController, which reads and fills them.

/// <summary>The stored settings as the panel edits them; the secret never travels here.</summary>
public sealed class TurnServerSettingsDto
{
    public bool Enabled { get; set; }
    public int ListenPort { get; set; }
    public int? TlsPort { get; set; }
    public int RelayPortMin { get; set; }
    public int RelayPortMax { get; set; }
    public string? ListeningAddress { get; set; }
    public string? ExternalAddress { get; set; }
    public string? Realm { get; set; }
    public bool AllowPrivatePeers { get; set; }
    public int MaxBandwidthKbps { get; set; }
}

/// <summary>Everything the panel's TURN section shows.</summary>
public sealed class TurnServerOverviewDto
{
    public TurnServerSettingsDto Settings { get; set; } = new();
    public bool Installed { get; set; }
    public bool SecretConfigured { get; set; }
    public long SecretCreatedUnixMs { get; set; }
    public TurnServerStatusDto Status { get; set; } = new();
    /// <summary>The host the cores hand to players; null when none can be worked out.</summary>
    public string? AdvertisedHost { get; set; }
    public List<string> Urls { get; set; } = new();
    public List<CoreTurnStatusDto> Cores { get; set; } = new();
}

/// <summary>Whether one core uses the server, as the panel sets it.</summary>
public sealed class CoreTurnUseDto
{
    public long InstanceId { get; set; }
    public bool UseAdminTurn { get; set; }
}

/// <summary>One core's use of the server and the outcome of the last push to it.</summary>
public sealed class CoreTurnStatusDto
{
    public long InstanceId { get; set; }
    public string Name { get; set; } = "";
    public bool UseAdminTurn { get; set; }
    /// <summary>Applied, Failed, Unsupported, Unreachable, or null before the first push.</summary>
    public string? State { get; set; }
    public string? Error { get; set; }
    public DateTimeOffset? UpdatedAt { get; set; }
}

/// <summary>One relay session as the server's console lists it.</summary>
public sealed class TurnAllocationDto
{
    public string Id { get; set; } = "";
    public string? User { get; set; }
    public string? ClientAddress { get; set; }
    public string? RelayAddress { get; set; }
    public string? Protocol { get; set; }
    public string? Started { get; set; }
}
