using System.Linq;
using Microsoft.Extensions.Options;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Keeps a single global, provider-sourced <see cref="MasterLicenseModel"/> in sync
/// with the active licence.
/// </summary>
public sealed class MasterLicenseSyncService
{
    public const string DemoLicenseId = "DEMO";

    /// <summary>The issuer recorded against licences created or refreshed from LicenseSpring.</summary>
    public const string LicenseSpringIssuer = "LicenseSpring";

    private readonly AppDbContext _context;
    private readonly LicenseAllocationService _allocation;
    private readonly ILogger<MasterLicenseSyncService> _logger;
    private readonly EntitlementOptions _entitlements;

    public MasterLicenseSyncService(
        AppDbContext context,
        LicenseAllocationService allocation,
        ILogger<MasterLicenseSyncService> logger,
        IOptions<LicensingOptions>? licensingOptions = null)
    {
        _context = context;
        _allocation = allocation;
        _logger = logger;
        _entitlements = licensingOptions?.Value.Entitlements ?? new EntitlementOptions();
    }

    /// <summary>
    /// Derives a <see cref="MasterLicenseModel"/> from the licence snapshot, creating
    /// it when missing or updating the existing global master in place. Returns
    /// <see cref="MasterSyncResult.None"/> when the snapshot is absent.
    /// </summary>
    public async Task<MasterSyncResult> SyncMasterFromSnapshotAsync(LicenseSnapshot? snapshot, CancellationToken ct,
        EntitlementOverride? entitlementOverride = null)
    {
        if (snapshot is null)
            return MasterSyncResult.None;

        // Guarantee the DEMO default profile (and its port assignments) exists before
        // deriving anything, so the very first start has a complete, usable quota and
        // the connections grid below is never left empty. Idempotent; a no-op once the
        // profile exists.
        await LicenseProfileService.EnsureDefaultAsync(_context, ct);

        var cf = snapshot.CustomFields;

        // Features win over the legacy custom fields (see LicenseEntitlements). The
        // snapshot's Connections/Browsers properties are custom-field-only, so reading
        // them here is what made a feature-only licence look like it carried no
        // capacity at all and get a retention window it never needed.
        var entitlements = EntitlementResolver.Resolve(snapshot, _entitlements, entitlementOverride);
        int? connections = entitlements.Connections;
        int? browsers = entitlements.Browsers;

        var licenseId = FirstValue(cf, CfLicenseId);
        // Falls back to the licence key when the LICENSE_ID custom field is missing or blank; this
        // id decides below whether the master is updated or replaced.
        if (string.IsNullOrWhiteSpace(licenseId))
            licenseId = snapshot.LicenseKey;

        // Derived once and applied to every branch below, so a licence that arrives
        // already past its real expiry is recorded as past expiry instead of being
        // treated as fresh — the instances then warn the operator from the first poll.
        var expiry = snapshot.ExpiresAt ?? ParseCustomExpiry(cf);
        // A licence inside its grace period still counts as usable, so quotas are kept while the
        // real expiry is recorded.
        bool usable = snapshot.IsValid || snapshot.IsInGracePeriod;

        // The platform switch and the entitled driver set; not recorded for an
        // air-gapped licence.
        string? capabilities = snapshot.IsAirGapped == true
            ? null
            : LicenseCapabilitySet.Serialize(entitlements.Capabilities);

        // Preserves the provider's per-item allowances across a refresh — see
        // LicenseItems. Null when the licence uses the legacy single counter, in
        // which case the existing allowances are left exactly as they are.
        string? quantities = entitlements.Quantities.Count > 0
            ? LicenseItems.Serialize(entitlements.Quantities)
            : null;

        if (snapshot.IsInGracePeriod)
        {
            _logger.LogInformation(
                "License expired on {Expiry:u} and is inside its grace period; access is retained, and " +
                "the real expiry is pushed to the Ather instances so they play the unlicensed warning " +
                "audio until it is renewed.", expiry);
        }

        LogEntitlementResolution(entitlements, snapshot);

        bool carriesEntitlement = entitlements.CarriesCapacity;

        if (!carriesEntitlement)
        {
            _logger.LogWarning(
                "LicenseSpring license carries no capacity entitlement. Expected the item features [{Items}] " +
                "(each quantity read from the feature's max consumption), or the legacy features " +
                "[{ConnFeatures}]/[{BrFeatures}] or custom fields [{ConnFields}]/[{BrFields}]. " +
                "Features present: [{Features}]. Custom fields present: [{Fields}].",
                string.Join(", ", LicenseItems.All),
                string.Join("/", _entitlements.EffectiveConnectionFeatures),
                string.Join("/", _entitlements.EffectiveBrowserFeatures),
                string.Join("/", _entitlements.EffectiveConnectionCustomFields),
                string.Join("/", _entitlements.EffectiveBrowserCustomFields),
                string.Join(", ", snapshot.Features.Select(f => f.Code)),
                string.Join(", ", cf.Keys));
        }

        // Only global rows (no instance id) are considered; the most recently updated one is taken
        // if several exist.
        var master = await _context.MasterLicense
            .Where(m => m.AtherInstanceModelId == null)
            .OrderByDescending(m => m.UpdatedAt)
            .FirstOrDefaultAsync(ct);

        // The match ignores case, so a differently cased id still updates the existing master
        // rather than replacing it.
        bool sameLicense = master is not null &&
                           string.Equals(master.LICENSE_ID, licenseId, StringComparison.OrdinalIgnoreCase);
        bool expiredOrInvalid = !usable;

        // A licence that is lapsed or carries no capacity on this refresh must not
        // wipe a master the previous refresh left with working quotas: only the
        // expiry and validity are refreshed, and the quotas and per-instance
        // assignments are kept as they are.
        if (master is not null && sameLicense && (expiredOrInvalid || !carriesEntitlement))
        {
            master.DATE_TIME_OF_EXPIRY = expiry;
            master.IsValid = usable;
            if (usable)
                master.CAPABILITIES = capabilities;
            master.UpdatedAt = DateTimeOffset.UtcNow;

            await _context.SaveChangesAsync(ct);
            _logger.LogInformation(
                "License {LicenseId} came back {Reason}; kept the existing master quotas " +
                "(conn={Conn}, browser={Br}) and per-instance assignments as they were.",
                licenseId,
                expiredOrInvalid ? "expired/invalid" : "without a capacity entitlement",
                master.NUMBER_OF_CONNECTIONS_MAX,
                master.ALLOWED_BROWSER_CONNECTIONS_MAX);
            return MasterSyncResult.For(master);
        }

        // A missing entitlement keeps the previous quota, and zero is used only when there is no
        // master. Example: connections null with master at 8 gives 8.
        int counts = connections ?? master?.NUMBER_OF_CONNECTIONS_MAX ?? 0;
        int browsersCount = browsers ?? master?.ALLOWED_BROWSER_CONNECTIONS_MAX ?? 0;

        if (master is not null && sameLicense)
        {
            master.NUMBER_OF_CONNECTIONS_MAX = counts;
            master.ALLOWED_BROWSER_CONNECTIONS_MAX = browsersCount;
            master.DATE_TIME_OF_EXPIRY = expiry;
            master.IsValid = usable;
            master.CAPABILITIES = capabilities;
            // Null quantities mean the legacy single counter; the stored per-item allowances are
            // then left as they are.
            if (quantities is not null)
                master.QUANTITIES = quantities;
            master.ISSUER = LicenseSpringIssuer;
            master.UpdatedAt = DateTimeOffset.UtcNow;

            await _context.SaveChangesAsync(ct);
            _logger.LogInformation(
                "Updated global MasterLicense {Id} from LicenseSpring (items [{Quantities}] via {QuantitiesSource}).",
                master.Id, master.QUANTITIES, entitlements.QuantitiesSource);

            // A refreshed quota can fall below what is already assigned; report that
            // instead of touching the allocations.
            var liveState = await _allocation.EvaluateAsync(ct);
            if (liveState.IsOverAllocated)
            {
                _logger.LogWarning(
                    "License quota is below the assigned allocation ({Over}); allocations " +
                    "left untouched, {Minutes} minute(s) of grace remain before the instances " +
                    "are sent an expired license.",
                    LicenseItems.Describe(liveState.OverItems), liveState.GraceMinutesRemaining);
                return MasterSyncResult.For(master, liveState.Message);
            }

            return MasterSyncResult.For(master);
        }

        // Only one master is kept: existing rows and their assignments are cleared
        // before the new one is created.
        var existing = await _context.MasterLicense.ToListAsync(ct);
        if (existing.Any())
        {
            // Rows without an id have no assignments to remove.
            var ids = existing.Where(m => m.Id.HasValue).Select(m => m.Id.Value).ToList();
            if (ids.Any())
                _context.AssignedLicense.RemoveRange(
                    _context.AssignedLicense.Where(a => ids.Contains(a.MasterLicenseModelId)));
            _context.MasterLicense.RemoveRange(existing);
        }

        master = new MasterLicenseModel
        {
            Id = null,
            AtherInstanceModelId = null,
            NUMBER_OF_CONNECTIONS_MAX = connections ?? 0,
            ALLOWED_BROWSER_CONNECTIONS_MAX = browsers ?? 0,
            DATE_TIME_OF_EXPIRY = expiry,
            LICENSE_ID = licenseId,
            ISSUER = LicenseSpringIssuer,
            CAPABILITIES = capabilities,
            QUANTITIES = quantities,
            IsValid = usable,
            CreatedAt = DateTimeOffset.UtcNow,
            UpdatedAt = DateTimeOffset.UtcNow
        };

        _context.MasterLicense.Add(master);
        // Saved before the assignments are rebuilt, since they need the id the database gives to
        // the new master.
        await _context.SaveChangesAsync(ct);

        _logger.LogInformation(
            "Created global MasterLicense from LicenseSpring license {LicenseId} (items [{Quantities}] via {QuantitiesSource}).",
            licenseId, master.QUANTITIES, entitlements.QuantitiesSource);

        await LicenseProfileService.RebuildAssignmentsAsync(_context, master, ct);
        _logger.LogInformation(
            "Rebuilt the per-instance assignments of license {LicenseId} from the active licensing profile.",
            licenseId);

        var allocation = await _allocation.EvaluateAsync(ct);
        if (allocation.IsOverAllocated)
            return MasterSyncResult.For(master, allocation.Message);

        return MasterSyncResult.For(master);
    }

    /// <summary>Outcome of a master sync, surfacing an actionable message when the
    /// quota has dropped below what has already been assigned.</summary>
    public sealed class MasterSyncResult
    {
        public MasterLicenseModel? Master { get; init; }
        public string? OverAllocatedMessage { get; init; }

        public static MasterSyncResult None => new();

        public static MasterSyncResult For(MasterLicenseModel master, string? overAllocatedMessage = null) =>
            new() { Master = master, OverAllocatedMessage = overAllocatedMessage };
    }

    private static readonly string[] CfExpiry = { "DATE_TIME_OF_EXPIRY" };
    private static readonly string[] CfLicenseId = { "LICENSE_ID" };

    private static string? FirstValue(IReadOnlyDictionary<string, string> cf, string[] keys)
    {
        foreach (var k in keys)
        {
            if (cf.TryGetValue(k, out var v) && !string.IsNullOrWhiteSpace(v))
                return v;
        }
        return null;
    }

    /// <summary>
    /// An unparseable or missing custom expiry yields null rather than failing the sync.
    /// </summary>
    private static DateTimeOffset? ParseCustomExpiry(IReadOnlyDictionary<string, string> cf) =>
        DateTimeOffset.TryParse(FirstValue(cf, CfExpiry), out var expiry) ? expiry : null;

    /// <summary>
    /// Says whether the licence still used the old custom fields and warns about the cases
    /// that are otherwise invisible: a misspelled feature code grants nothing, and a feature
    /// can be switched off without anyone noticing in this app.
    /// </summary>
    private void LogEntitlementResolution(LicenseEntitlements entitlements, LicenseSnapshot snapshot)
    {
        // Each disagreement is logged separately; the resolved feature value has already been
        // applied.
        foreach (string disagreement in entitlements.Disagreements)
        {
            _logger.LogWarning(
                "License {LicenseKey} carries a feature and a legacy custom field that disagree ({Disagreement}); " +
                "the feature wins. Re-issue the license without the custom field to remove the ambiguity.",
                snapshot.LicenseKey, disagreement);
        }

        if (entitlements.UnknownFeatures.Count > 0)
        {
            _logger.LogWarning(
                "License {LicenseKey} carries feature code(s) [{Unknown}] that this build does not recognise; " +
                "they grant nothing. Known codes: [{Known}]. A misspelled code in the LicenseSpring portal " +
                "looks exactly like this.",
                snapshot.LicenseKey,
                string.Join(", ", entitlements.UnknownFeatures),
                string.Join(", ", _entitlements.KnownFeatureCodes));
        }

        if (entitlements.ExpiredFeatures.Count > 0)
        {
            _logger.LogInformation(
                "License {LicenseKey} carries expired feature(s) [{Expired}]; they are reported but grant nothing.",
                snapshot.LicenseKey, string.Join(", ", entitlements.ExpiredFeatures));
        }

        if (entitlements.UsesCustomFields)
        {
            _logger.LogInformation(
                "License {LicenseKey} still resolves part of its entitlement from legacy custom fields " +
                "(conn via {ConnSource}, browser via {BrSource}); re-issue it with features to move it over.",
                snapshot.LicenseKey, entitlements.ConnectionsSource, entitlements.BrowsersSource);
        }
    }
}
