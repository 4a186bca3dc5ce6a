/*
 * Immutable snapshot of one allocation check: licensed and assigned counts per item key, the items
 * over their limit, how many instances were counted, the grace-window timing and the message to
 * show.
 */
namespace ValbeLia.Services.Licensing;

public sealed record LicenseAllocationState
{
    public bool IsOverAllocated { get; init; }

    public IReadOnlyDictionary<string, int> Licensed { get; init; } = new Dictionary<string, int>();
    public IReadOnlyDictionary<string, int> Assigned { get; init; } = new Dictionary<string, int>();
    public IReadOnlyList<LicenseItemOverage> OverItems { get; init; } = Array.Empty<LicenseItemOverage>();

    public int InstanceCount { get; init; }

    public DateTimeOffset? OverAllocatedSince { get; init; }
    public DateTimeOffset? GraceEndsAt { get; init; }
    public int GraceMinutesRemaining { get; init; }
    public bool GraceExpired { get; init; }
    public bool InstancesMarkedExpired { get; init; }

    public string Message { get; init; } = string.Empty;

    /// <summary>
    /// Leaves IsOverAllocated false, every grace field null, zero or false, OverItems empty and
    /// Message empty, so only the counts carry data.
    /// </summary>
    public static LicenseAllocationState Healthy(
        IReadOnlyDictionary<string, int> licensed,
        IReadOnlyDictionary<string, int> assigned, int instanceCount) =>
        new() { Licensed = licensed, Assigned = assigned, InstanceCount = instanceCount };
}
