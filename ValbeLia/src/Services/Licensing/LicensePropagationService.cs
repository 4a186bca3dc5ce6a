using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// The push to the Quamenia instances. On every license-status validation the API calls
/// <see cref="PropagateIfChangedAsync"/> (in process, no HTTP); if the license changed it calls
/// <see cref="QueuePropagation"/>. The queued pass runs in a background scope, so it is not bound to the
/// HTTP request.
///
/// The change fingerprint is recorded once a pass has pushed the license to the assigned instances.
/// </summary>
public sealed class LicensePropagationService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly LicensePropagationStateStore _store;
    private readonly ILogger<LicensePropagationService> _logger;

    private LicenseFingerprint? _lastPropagated;
    private readonly SemaphoreSlim _gate = new(1, 1);

    public LicensePropagationService(
        IServiceScopeFactory scopeFactory,
        LicensePropagationStateStore store,
        ILogger<LicensePropagationService> logger)
    {
        _scopeFactory = scopeFactory;
        _store = store;
        _logger = logger;
    }

    public LicensePropagationState Current => _store.Current;

    /// <summary>True when the license has a fingerprint not seen by the last successful pass.</summary>
    public bool HasChanged(MasterLicenseModel? master)
    {
        if (master is null)
            return false;

        var fingerprint = LicenseFingerprint.From(master);
        // Record equality compares every field, so a change in id, expiry, quantities or validity
        // counts as a change; before any pass everything counts as changed.
        return _lastPropagated is null || _lastPropagated != fingerprint;
    }

    /// <summary>Records <paramref name="master"/> as propagated without pushing.</summary>
    public void MarkPropagated(MasterLicenseModel master)
    {
        _lastPropagated = LicenseFingerprint.From(master);
    }

    /// <summary>
    /// Clears the recorded fingerprint, so the next pass treats the current master license as changed and
    /// pushes it.
    /// </summary>
    public void Invalidate(string reason)
    {
        _logger.LogInformation(
            "Cleared the propagated-license fingerprint after {Reason}; the next license will be pushed to all instances.",
            reason);
        _lastPropagated = null;
    }

    /// <summary>
    /// Starts a pass towards all assigned instances that runs in a detached background scope and returns
    /// immediately with the (new) started state — poll <see cref="Current"/> for progress.
    /// </summary>
    public LicensePropagationState QueuePropagation(string reason, DateTimeOffset? expiryOverride = null)
    {
        // Unless a pass is already running, begins the state with zero targets before the background
        // task starts, so callers polling straight away see a pass as started; RunAsync begins it
        // again once the real count is known.
        var started = _gate.CurrentCount == 0
            ? _store.Current
            : _store.Begin(reason, 0, DateTimeOffset.UtcNow);
        // Fire-and-forget with no token: the pass must outlive the request, and its failures only
        // reach the store and the log.
        _ = Task.Run(() => RunAsync(reason, expiryOverride, CancellationToken.None));
        return started;
    }

    /// <summary>
    /// Pushes the license to the assigned instances when it changed. Returns the current state when nothing
    /// needs pushing, otherwise the state of the queued pass.
    /// </summary>
    public async Task<LicensePropagationState> PropagateIfChangedAsync(string reason, CancellationToken ct)
    {
        using var scope = _scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        // With no master license nothing is queued and the existing state is returned unchanged.
        if (await LoadMasterAsync(context, ct) is not { } master)
            return _store.Current;

        if (!HasChanged(master))
        {
            _logger.LogDebug("License unchanged ({Fingerprint}); no push to Quamenia instances needed.",
                LicenseFingerprint.From(master).Describe());
            return _store.Current;
        }

        _logger.LogInformation("License changed to {Fingerprint} ({Reason}); propagating to the assigned Quamenia instances.",
            LicenseFingerprint.From(master).Describe(), reason);

        return QueuePropagation(reason);
    }

    private async Task RunAsync(string reason, DateTimeOffset? expiryOverride, CancellationToken ct)
    {
        // Only one pass towards the instances at a time: a push still running must not race a fresh one.
        if (!await _gate.WaitAsync(TimeSpan.FromSeconds(1), ct))
        {
            _logger.LogInformation("A license propagation is already running; skipping the duplicate request ({Reason}).", reason);
            // The state begun by QueuePropagation for this dropped request is left as is here.
            return;
        }

        try
        {
            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var allocation = scope.ServiceProvider.GetRequiredService<LicenseAllocationService>();

            // The master is reloaded in this scope because the caller's scope and context are
            // already disposed.
            if (await LoadMasterAsync(context, ct) is not { } master)
            {
                _store.Complete(DateTimeOffset.UtcNow, "No master license to propagate.");
                return;
            }

            // Only assignments tied to an instance are pushed; those with no instance are left out
            // of the count.
            var assigned = await context.AssignedLicense
                .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null)
                .ToListAsync(ct);

            _store.Begin(reason, assigned.Count, DateTimeOffset.UtcNow);

            if (assigned.Count == 0)
            {
                // Nothing to push still counts as propagated, so the same license is not queued
                // again on every validation.
                MarkPropagated(master);
                _store.Complete(DateTimeOffset.UtcNow, "No Quamenia instances are assigned a license.");
                return;
            }

            // The streaming path reports back per Quamenia; relay that into the shared store so every caller
            // polling the state sees the pass advancing.
            var progress = new Progress<LicensePushProgress>(p =>
                _store.Advance(p.Processed, p.Delivered, p.Failed, p.Skipped));

            var outcome = await allocation.PushAssignmentsAsync(master, assigned, expiryOverride, ct, progress);
            // Final totals overwrite whatever the progress callbacks reported, since Progress<T>
            // posts asynchronously and may land late or out of order.
            _store.Advance(outcome.Total, outcome.Delivered, outcome.Failed, outcome.Skipped);

            // The fingerprint is recorded even when some instances failed or were skipped, so
            // those are not retried until the license changes or Invalidate is called.
            MarkPropagated(master);

            // Hand the enforcement off to the instances.
            await scope.ServiceProvider.GetRequiredService<LicenseCapabilityEnforcer>()
                       .ReleaseAllAsync(assigned, ct);

            _store.Complete(DateTimeOffset.UtcNow, null);
            _logger.LogInformation("License propagation ({Reason}) finished: {Delivered} delivered, {Failed} unreachable, {Skipped} skipped of {Total}.",
                reason, outcome.Delivered, outcome.Failed, outcome.Skipped, outcome.Total);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "License propagation ({Reason}) failed.", reason);
            _store.Fail(DateTimeOffset.UtcNow, ex.Message);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Among master licenses not bound to an instance, the most recently updated wins; null if none
    /// exists.
    /// </summary>
    private static Task<MasterLicenseModel?> LoadMasterAsync(AppDbContext context, CancellationToken ct) =>
        context.MasterLicense
            .Where(m => m.AtherInstanceModelId == null)
            .OrderByDescending(m => m.UpdatedAt)
            .FirstOrDefaultAsync(ct);
}
