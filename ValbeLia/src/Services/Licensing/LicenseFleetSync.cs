using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.Protos;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// What pushing the license to the Ather instances came to.
/// </summary>
public sealed record LicensePushOutcome(int Attempted, int Delivered, int Failed, int Skipped, int Total)
{
    public static readonly LicensePushOutcome Empty = new(0, 0, 0, 0, 0);
}

/// <summary>
/// The verdict for one instance.
/// </summary>
/// <param name="Delivered">Whether the license actually got there over gRPC. Whether it then <em>held</em> is the core's word, not ours.</param>
/// <param name="Error">Why it did not, when it didn't.</param>
public sealed record LicenseInstancePushResult(bool Delivered, string? Error);

/// <summary>
/// Where the background push-to-the-fleet pass stands - what the Licensing page is watching
/// while it polls, and what it reports once that pass has finished.
/// </summary>
public sealed record LicensePropagationState
{
    public LicensePropagationPhase Phase { get; init; } = LicensePropagationPhase.Idle;

    /// <summary>Why this pass ran - applying a licence, removing it, or the hourly safety net.</summary>
    public string? Reason { get; init; }

    /// <summary>Instances the pass is working through, of the <see cref="Processed"/> that have been tried.</summary>
    public int Total { get; init; }

    public int Processed { get; init; }
    public int Delivered { get; init; }
    public int Failed { get; init; }
    public int Skipped { get; init; }

    public DateTimeOffset? StartedAt { get; init; }
    public DateTimeOffset? CompletedAt { get; init; }

    /// <summary>What the page says while the pass runs, and once it has finished.</summary>
    public string? Message { get; init; }

    public bool IsRunning => Phase == LicensePropagationPhase.Running;

    /// <summary>
    /// Math.Round rounds half to even: 1 of 8 is 12.5, giving 12, and 7 of 9 gives 78. Min caps the
    /// value at 100 if Processed overruns Total. With Total 0 it shows 100 only once Completed, and
    /// 0 while running.
    /// </summary>
    public int PercentComplete => Total > 0
        ? (int)Math.Min(100, Math.Round(Processed * 100.0 / Total))
        : Phase == LicensePropagationPhase.Completed ? 100 : 0;
}

/// <summary>
/// The push-progress record the Licensing page polls. One per process, behind a lock - there is only ever the
/// one push pass, single-threaded because it leans on <see cref="SqliteDatabaseService"/>, and its reader is
/// one browser polling every few seconds.
/// </summary>
public sealed class LicensePropagationStateStore
{
    private readonly object _gate = new();
    private LicensePropagationState _current = new();

    public LicensePropagationState Current
    {
        // The state is an immutable record that is only ever replaced whole, so the reference
        // returned is a consistent snapshot.
        get { lock (_gate) return _current; }
    }

    public LicensePropagationState Begin(string reason, int total, DateTimeOffset startedAt)
    {
        // The previous pass's counts and CompletedAt are dropped entirely. A total of zero still
        // enters Running, at 0% until Complete.
        lock (_gate)
            return _current = new LicensePropagationState
            {
                Phase = LicensePropagationPhase.Running,
                Reason = reason,
                Total = total,
                StartedAt = startedAt,
                Message = total == 0
                    ? "No Ather instances are assigned a license."
                    : $"Pushing the license to {total} Ather instance(s)."
            };
    }

    public void Advance(int processed, int delivered, int failed, int skipped)
    {
        lock (_gate)
        {
            // Progress reported after Complete, Fail or Reset is dropped, so a late tick cannot
            // reopen a finished pass or revive a forgotten one.
            if (_current.Phase != LicensePropagationPhase.Running) return;
            _current = _current with
            {
                Processed = processed,
                Delivered = delivered,
                Failed = failed,
                Skipped = skipped,
                Message = $"Pushed to {delivered} of {_current.Total} instance(s); {failed} unreachable."
            };
        }
    }

    public LicensePropagationState Complete(DateTimeOffset completedAt, string? message = null)
    {
        // Processed is forced to Total so the bar ends at 100%. Delivered, Failed and Skipped keep
        // whatever the last Advance set.
        lock (_gate)
            return _current = _current with
            {
                Phase = LicensePropagationPhase.Completed,
                CompletedAt = completedAt,
                Processed = _current.Total,
                Message = message ?? $"Pushed the license to {_current.Delivered} of {_current.Total} instance(s); {_current.Failed} unreachable."
            };
    }

    public LicensePropagationState Fail(DateTimeOffset completedAt, string message)
    {
        // Counts and Processed are kept, so the page shows how far the pass got before it failed.
        lock (_gate)
            return _current = _current with
            {
                Phase = LicensePropagationPhase.Failed,
                CompletedAt = completedAt,
                Message = message
            };
    }

    /// <summary>
    /// Forgets the previous pass, so a page that lands here before the next one has started sees an
    /// honest "not pushed" rather than the last pass's ticks still standing.
    /// </summary>
    public void Reset()
    {
        lock (_gate)
            _current = new LicensePropagationState();
    }
}

/// <summary>
/// The verdict on whether an instance's core and Admin agree about a license. Pure - no database, no
/// clock - so the two ways it could be wrong are things a test can say directly: it must call a core
/// that has lost its license (expired or back to demo) OUT OF SYNC even though Admin still believes the
/// licence covers it, and it must leave an in-sync instance alone.
/// </summary>
public sealed record LicenseResyncDecision(
    bool Push,
    IReadOnlyList<string> DifferingItems,
    string Difference)
{
    public static readonly LicenseResyncDecision InSync = new(false, Array.Empty<string>(), "in sync");

    /// <summary>
    /// <paramref name="coreQuantities"/> is <c>null</c> when the core reported no devices at all - on an
    /// expired licence it stops returning them, which is exactly the instance that must be re-synced, not
    /// one it gets to skip.
    /// </summary>
    public static LicenseResyncDecision Decide(
        LicenseMode coreMode,
        IReadOnlyDictionary<string, int>? coreQuantities,
        IReadOnlyDictionary<string, int> adminQuantities,
        bool expectExpired)
    {
        // Only Licensed or Expired is ever expected, so a core in any other mode (the "demo"
        // fallback in ModeName) always gets a reason and is pushed.
        var expectedMode = expectExpired ? LicenseMode.Expired : LicenseMode.Licensed;
        // With no quantities from the core, only items Admin assigned a non-zero count count as
        // differing. A null still adds its own reason below, so the verdict is a push even when
        // Admin assigned nothing.
        var differing = coreQuantities is null
            ? LicenseItems.PerCore.Where(k => LicenseItems.Get(adminQuantities, k) != 0).ToArray()
            : LicenseItems.PerCore.Where(k => LicenseItems.Get(coreQuantities, k) != LicenseItems.Get(adminQuantities, k)).ToArray();

        var reasons = new List<string>();
        if (coreMode != expectedMode) reasons.Add($"the core is in {ModeName(coreMode)} mode but Admin expects {ModeName(expectedMode)}");
        if (coreQuantities is null) reasons.Add("the core reported no quantities");
        if (differing.Length > 0)
            reasons.Add("the core has " + string.Join(", ", differing.Select(k => $"{LicenseItems.Get(coreQuantities, k)} {LicenseItems.Label(k)}"))
                      + " but Admin assigned " + string.Join(", ", differing.Select(k => $"{LicenseItems.Get(adminQuantities, k)}")));

        // Push is true exactly when at least one reason was found. Reasons are joined in the order
        // mode, missing quantities, differing items, e.g. "...mode...; the core reported no
        // quantities".
        return reasons.Count == 0
            ? InSync
            : new LicenseResyncDecision(true, differing, string.Join("; ", reasons));
    }

    public static string ModeName(LicenseMode mode) => mode switch
    {
        LicenseMode.Licensed => "licensed",
        LicenseMode.Expired => "expired",
        _ => "demo"
    };
}

/// <summary>
/// Keeps an instance from being re-synced more than once per interval. One lock, so that checking and
/// recording happen together.
/// </summary>
public sealed class LicenseResyncDebounce
{
    public static readonly TimeSpan DefaultInterval = TimeSpan.FromMinutes(1);

    private readonly TimeSpan _interval;
    private readonly ConcurrentDictionary<long, DateTimeOffset> _last = new();
    private readonly object _gate = new();

    public LicenseResyncDebounce() : this(DefaultInterval) { }
    public LicenseResyncDebounce(TimeSpan interval) => _interval = interval;

    /// <summary>
    /// <c>true</c> when this instance is due to be looked at, and records that it is - atomically, so the
    /// sweep and the page's Resync button can both ask without both of them acting on it.
    /// </summary>
    public bool TryClaim(long instanceId, DateTimeOffset now)
    {
        lock (_gate)
        {
            // The comparison is strict. With a one-minute interval, a claim at 0s blocks the
            // claims at 59s, and the next one succeeds at 60s. A clock reading earlier than the
            // last claim gives a negative gap and is refused.
            if (_last.TryGetValue(instanceId, out var last) && now - last < _interval) return false;
            _last[instanceId] = now;
            return true;
        }
    }

    /// <summary>Records that this instance was just looked at, so the sweep's next pass leaves it alone.</summary>
    public void Record(long instanceId, DateTimeOffset now) => _last[instanceId] = now;
}

/// <summary>How one resync pass of an instance ended.</summary>
public enum LicenseResyncStatus { InSync, Pushed, Skipped, NotAssigned, Failed }

/// <summary>
/// Describe treats every status other than Pushed as a failed attempt and quotes Detail in it.
/// </summary>
public sealed record LicenseResyncOutcome(LicenseResyncStatus Status, string Detail, LicenseResyncDecision? Decision = null)
{
    public bool Pushed => Status == LicenseResyncStatus.Pushed;

    /// <summary>One phrase for the Licensing page's "Last push" column, and for remembering what the
    /// sweep found.</summary>
    public string Describe() => Status == LicenseResyncStatus.Pushed
        ? "Admin re-pushed the license to this instance, but the core still reports different quantities."
        : $"Admin tried to re-push the license to this instance and it failed: {Detail}.";
}
