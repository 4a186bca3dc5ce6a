namespace ValbeLia.Services.Licensing;

/// <summary>
/// How far the last licensing sync is behind, measured against the allowance in force.
/// </summary>
public sealed record OfflineAllowance
{
    /// <summary>
    /// Shared default instance: no cap, no source and nothing remaining, and it is not exceeded.
    /// </summary>
    public static readonly OfflineAllowance Unlimited = new();

    /// <summary>The allowance in force. Null when nothing caps offline use.</summary>
    public int? MaxOfflineDays { get; init; }

    public OfflineAllowanceSource Source { get; init; } = OfflineAllowanceSource.Unlimited;

    /// <summary>
    /// Whole days of allowance still unused by the cached license. Null when the cap is
    /// absent, unreadable, or there is no sync to measure from. Negative once exceeded, so
    /// the UI can phrase "2 days over" exactly.
    /// </summary>
    public int? DaysRemaining { get; init; }

    public bool IsExceeded { get; init; }
}
