using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// The over-allocation check of <see cref="LicenseAllocationService"/>: what the global master
/// licence holds against what is assigned to the instances. Evaluating only reads the grace window;
/// enforcing opens or closes it, pushes an expired licence to the assigned instances once the grace
/// has passed, and pushes the real one again when the allocation fits once more.
/// </summary>
public sealed partial class LicenseAllocationService
{
    private async Task<LicenseAllocationState> EvaluateAsync(bool enforce, CancellationToken ct)
    {
        var master = await LicenseProfileService.GlobalMasterAsync(_context, ct);
        var assignments = master is null
            ? new List<AssignedLicenseModel>()
            : await _context.AssignedLicense
                .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId != null)
                .ToListAsync(ct);
        var licensed = master is null ? new Dictionary<string, int>() : LicenseItems.Of(master);
        var assigned = LicenseItems.Sum(assignments.Select(a => LicenseItems.Of(master!, a)));
        int instanceCount = assignments.Select(a => a.AtherInstanceModelId).Distinct().Count();
        var over = LicenseItems.Over(licensed, assigned);

        if (over.Count == 0)
        {
            bool expiredWasPushed = _store.ExpiryPushedAt is not null;
            if (enforce && _store.Clear() && expiredWasPushed && master is not null)
            {
                _logger.LogInformation("The license allocation fits again; pushing the license back to the assigned instances.");
                await PushAssignmentsAsync(master, assignments, null, ct);
            }
            return LicenseAllocationState.Healthy(licensed, assigned, instanceCount);
        }

        var now = DateTimeOffset.UtcNow;
        var since = enforce ? _store.MarkOverAllocated(now) : _store.OverAllocatedSince ?? now;
        var graceEndsAt = since + Grace;
        int minutesRemaining = (int)Math.Ceiling((graceEndsAt - now).TotalMinutes);
        bool graceExpired = now >= graceEndsAt;
        bool markedExpired = _store.ExpiryPushedAt is not null;

        if (enforce && graceExpired && !markedExpired)
        {
            _logger.LogWarning("The license is over-allocated past its grace period; pushing an expired license to {Count} instance(s).", instanceCount);
            await PushAssignmentsAsync(master!, assignments, ExpiredPushTimestamp(), ct);
            _store.MarkExpiryPushed(now);
            markedExpired = true;
        }

        return new LicenseAllocationState
        {
            IsOverAllocated = true,
            Licensed = licensed,
            Assigned = assigned,
            OverItems = over,
            InstanceCount = instanceCount,
            OverAllocatedSince = since,
            GraceEndsAt = graceEndsAt,
            GraceMinutesRemaining = Math.Max(0, minutesRemaining),
            GraceExpired = graceExpired,
            InstancesMarkedExpired = markedExpired,
            Message = BuildMessage(over, minutesRemaining, markedExpired)
        };
    }
}
