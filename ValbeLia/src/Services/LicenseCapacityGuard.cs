using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services.Licensing;

namespace ValbeLia.Services;

/// <summary>
/// Where an instance's licensed capacity came from, for error messages.
/// </summary>
public enum LicenseCapacitySource
{
    /// <summary>Read live from the instance's Core <c>GetLicenceInfo</c>.</summary>
    Core,

    /// <summary>Admin's record of the licence assigned to the instance (<c>InstanceLicense.ExtraJson</c>).</summary>
    AdminAssignedLicense,

    /// <summary>No licence record could be read.</summary>
    Unknown
}

/// <summary>
/// Result of a capacity check: the instance's sealed licence limits per item, the
/// reported consumption, and — when a licence is on record — the limits Admin assigned
/// and the instance's consumption of its own equipment.
/// </summary>
public sealed class LicenseCapacityResult
{
    /// <summary>Where <see cref="Capacity"/> came from.</summary>
    public LicenseCapacitySource Source { get; init; }

    /// <summary>True if a usable limit was found (from the instance's reported licence or Admin's record).</summary>
    public bool CapacityKnown { get; init; }

    /// <summary>True when the instance's Core has no licence at all (demo mode: no use/server/domain rights).</summary>
    public bool IsDemo { get; init; }

    /// <summary>The licence limits the instance's Core reports, per item, or null if unreadable.</summary>
    public IReadOnlyDictionary<string, int>? CoreReported { get; init; }

    /// <summary>The licence limits Admin has on record for this instance, per item, or null when there is no licence record (or it is unreadable).</summary>
    public IReadOnlyDictionary<string, int>? AdminAssigned { get; init; }

    /// <summary>The limits the instance may use, per item.</summary>
    public IReadOnlyDictionary<string, int> Capacity { get; init; } = new Dictionary<string, int>();

    /// <summary>The consumption being checked, per item.</summary>
    public IReadOnlyDictionary<string, int> Required { get; init; } = new Dictionary<string, int>();

    /// <summary>True when the instance draws its licence from its pool, so <see cref="Capacity"/> is the pool's total.</summary>
    public bool PoolManaged { get; init; }

    /// <summary>
    /// <see cref="LicenseItems.PerCore"/> items where the instance's Core-reported limit
    /// disagrees with Admin's record — a stale copy left by a licence re-push, or a hand-edit.
    /// Empty when there is no licence on record or the two sides agree.
    /// </summary>
    public IReadOnlyList<string> MismatchedItems
    {
        get
        {
            // Demo and pool-managed instances are left out: a Core with no licence would differ
            // from the record on every item, and a pool-managed Capacity is the pool's total. The
            // demo case reaches MayNeedResync through a shortfall instead.
            if (CoreReported is null || AdminAssigned is null || IsDemo || PoolManaged)
                return [];
            // Only per-core items are compared. The result is rebuilt on every read, so
            // CapacityMismatch and BuildMismatchMessage each recompute it.
            return LicenseItems.PerCore
                .Where(k => LicenseItems.Get(CoreReported, k) != LicenseItems.Get(AdminAssigned, k))
                .ToArray();
        }
    }

    /// <summary>True when <see cref="MismatchedItems"/> is non-empty.</summary>
    public bool CapacityMismatch => MismatchedItems.Count > 0;

    /// <summary>
    /// Items where <see cref="Required"/> exceeds <see cref="Capacity"/>. Empty when the
    /// capacity could not be determined.
    /// </summary>
    public IReadOnlyList<LicenseItemOverage> Shortfalls =>
        CapacityKnown ? LicenseItems.Over(Capacity, Required) : Array.Empty<LicenseItemOverage>();

    /// <summary>True when <see cref="Required"/> exceeds the licensed capacity.</summary>
    public bool IsInsufficient => Shortfalls.Count > 0;

    /// <summary>Where the capacity numbers came from, as used in messages.</summary>
    public string SourceDescription => Source switch
    {
        LicenseCapacitySource.Core => "reported by the instance",
        LicenseCapacitySource.AdminAssignedLicense => "from the license Admin assigned to this instance",
        _ => "unknown"
    };

    /// <summary>
    /// True when this looks like stale data a licence re-push would clear and no operator
    /// action would otherwise fix: a per-core mismatch, or — in demo mode — a shortfall,
    /// which is exactly what a stale Core licence copy produces once the operator has
    /// already fixed the configuration. Drives the automatic resync.
    /// </summary>
    public bool MayNeedResync => !PoolManaged && AdminAssigned is not null && CoreReported is not null
        && (CapacityMismatch || (IsDemo && IsInsufficient));

    /// <summary>
    /// The message when the instance and Admin disagree about its capacity. Built to be
    /// self-contained: it reports both numbers, with an optional note appended.
    /// </summary>
    public string BuildMismatchMessage(string? resyncNote = null)
    {
        // Both lists walk MismatchedItems in the same order, so the nth reported value pairs with
        // the nth record value. For example, the core reports "5 <label>" while the record says
        // "4". Only the reported side carries labels.
        var reported = string.Join(", ", MismatchedItems.Select(k =>
            $"{LicenseItems.Get(CoreReported, k)} {LicenseItems.Label(k)}"));
        var onRecord = string.Join(", ", MismatchedItems.Select(k =>
            $"{LicenseItems.Get(AdminAssigned, k)}"));
        // When there is no mismatch, both lists are empty, so call this only when CapacityMismatch
        // is true. A null or blank resyncNote adds nothing; otherwise the note follows after one
        // space.
        return "This instance's licensed capacity is out of sync. The core reports " + reported +
               " but Admin has " + onRecord + " on record. Please re-push the license to this " +
               "instance so they match, then load again." +
               (string.IsNullOrWhiteSpace(resyncNote) ? string.Empty : " " + resyncNote);
    }

    /// <summary>
    /// The error message for an insufficient capacity, usable by guards that return
    /// directly (e.g. <see cref="Microsoft.AspNetCore.Mvc.ActionResult"/>).
    /// </summary>
    public string BuildErrorMessage()
    {
        // With no licence, the source description would not explain the limit, so the demo reason
        // replaces it.
        var why = IsDemo
            ? "it has no licence, so only its demo allowance applies"
            : "its license (" + SourceDescription + ") is smaller";
        // Assigned is the amount required and Licensed is the limit, giving text like "12 <label>
        // needed, 10 allowed". When capacity is unknown, Shortfalls is empty and this list is
        // blank, so check IsInsufficient first.
        var exceeded = string.Join(", ", Shortfalls.Select(s =>
            $"{s.Assigned} {LicenseItems.Label(s.Item)} needed, {s.Licensed} allowed"));
        return $"Not enough license capacity: {exceeded}, because {why}. " +
               "Disable or remove items from the configuration, " +
               "or assign a larger license to the instance, then load again.";
    }
}
