/*
 * Immutable allocation snapshot built from init-only properties; the dictionary and list
 * properties default to empty collections rather than null, so an instance created with only a few
 * properties set can still be read without null checks.
 */
namespace ValbeLia.Services.Licensing;

/// <summary>
/// Snapshot of how the master license is allocated across Ather instances.
/// </summary>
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
    public string? Message { get; init; }

    /// <summary>
    /// Sets only the licensed and assigned totals and the instance count, leaving IsOverAllocated
    /// false, OverItems empty, the grace fields zero or null, and Message null.
    /// </summary>
    public static LicenseAllocationState Healthy(
        IReadOnlyDictionary<string, int> licensed,
        IReadOnlyDictionary<string, int> assigned,
        int instanceCount)
        => new() { Licensed = licensed, Assigned = assigned, InstanceCount = instanceCount };
}
