namespace ValbeLia.Services.Turn;

/// <summary>
/// What the panel's TURN section polls.
/// </summary>
public sealed class TurnServerStatusDto
{
    public TurnServerState State { get; set; }

    /// <summary>The last reason `coturn` failed to start.</summary>
    public string? Error { get; set; }

    /// <summary>`coturn`'s process, when one is running.</summary>
    public int? ProcessId { get; set; }

    public DateTimeOffset? StartedAt { get; set; }

    public string? Version { get; set; }

    /// <summary>
    /// TlsActive and TlsWarning are separate fields, so a warning can be reported whatever
    /// TlsActive says.
    /// </summary>
    public bool TlsActive { get; set; }
    public string? TlsWarning { get; set; }

    /// <summary>The address `external-ip` will be pinned to, once resolved.</summary>
    public string? ExternalIp { get; set; }
    public string? ExternalWarning { get; set; }

    public int Restarts { get; set; }

    /// <summary>
    /// Nullable, so an unknown limit stays distinct from a limit of zero.
    /// </summary>
    public int? MaxSessions { get; set; }

    /// <summary>The tail of the server's log.</summary>
    public List<string> LogTail { get; set; } = new();
}
