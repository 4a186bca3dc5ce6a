using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// The per-instance pass of <see cref="LicenseResyncService"/>: reads the licence the core holds,
/// compares it with the assignment Admin made for it, and re-pushes the assignment when the two
/// differ. Without <c>force</c>, one instance is re-pushed at most once per debounce interval.
/// </summary>
public sealed partial class LicenseResyncService
{
    public async Task<LicenseResyncOutcome> ReconcileAsync(AppDbContext context, long instanceId, bool force, CancellationToken ct)
    {
        var master = await LicenseProfileService.GlobalMasterAsync(context, ct);
        var assignment = master is null
            ? null
            : await context.AssignedLicense.AsNoTracking()
                .Where(a => a.MasterLicenseModelId == master.Id && a.AtherInstanceModelId == instanceId)
                .OrderByDescending(a => a.CreatedAt)
                .FirstOrDefaultAsync(ct);
        if (master is null || assignment is null)
            return new LicenseResyncOutcome(LicenseResyncStatus.NotAssigned, "Admin has no license assigned to this instance");

        // An instance over the allocation grace holds an expired license on purpose.
        bool expectExpired = allocationState.ExpiryPushedAt is not null;
        var core = await link.ReadAsync(instanceId, assignment.LICENSE_ID, ct);
        if (core is null)
            return new LicenseResyncOutcome(LicenseResyncStatus.Failed, "the instance is not connected");

        var decision = LicenseResyncDecision.Decide(core.LICENSEMODE, LicenseItems.FromProto(core), LicenseItems.Of(master, assignment), expectExpired);
        if (!decision.Push)
        {
            await ClearConditionAsync(instanceId, ct);
            return new LicenseResyncOutcome(LicenseResyncStatus.InSync, decision.Difference, decision);
        }

        var now = DateTimeOffset.UtcNow;
        if (force)
            debounce.Record(instanceId, now);
        else if (!debounce.TryClaim(instanceId, now))
            return new LicenseResyncOutcome(LicenseResyncStatus.Skipped, "the license was re-pushed to this instance moments ago", decision);

        logger.LogInformation("Re-pushing the license to instance {InstanceId}: {Difference}", instanceId, decision.Difference);
        var pushed = await link.PushAsync(master, assignment, expectExpired ? LicenseAllocationService.ExpiredPushTimestamp() : null, ct);
        return pushed.Delivered
            ? new LicenseResyncOutcome(LicenseResyncStatus.Pushed, decision.Difference, decision)
            : new LicenseResyncOutcome(LicenseResyncStatus.Failed, pushed.Error ?? "the push was not delivered", decision);
    }
}
