using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Capacity of a product build without its own license: the regular and browser connection
/// quantities the build ships with, and a quantity of 1 for each feature item.
/// </summary>
public sealed record BuiltInLicenseCapacity(
    int OtherConnections,
    int WebConnections)
{
    public const string Issuer = "BuiltIn";
    public const string LicenseId = "BUILT-IN";

    /// <summary>
    /// Every known item gets a quantity: browser_clients uses WebConnections, the listed feature
    /// items get 1, and all others use OtherConnections, e.g. (5, 2) gives browser_clients 2 and
    /// other connection items 5.
    /// </summary>
    public IReadOnlyDictionary<string, int> Quantities =>
        LicenseItems.Clean(LicenseItems.All.ToDictionary(key => key, key => key switch
        {
            "browser_clients" => WebConnections,
            "intramesh_cores" => 1,
            "encryption_cores" => 1,
            "redundancy_clusters" => 1,
            "transcription" => 1,
            "event_scheduling" => 1,
            _ => OtherConnections,
        }));
}

/// <summary>
/// Provisions a global MasterLicense row from the build's embedded capacity when a product has
/// no license of its own - and keeps it tracking the embedded capacity afterwards.
/// </summary>
public sealed class BuiltInLicenseService(
    BuiltInLicenseCapacity? capacity,
    ILogger<BuiltInLicenseService>? logger = null)
{
    public BuiltInLicenseCapacity? Capacity => capacity;

    public bool IsAvailable => capacity is not null;

    /// <summary>
    /// Whether a stored master row is synthetic, i.e. may be (re)written from the embedded
    /// capacity without clobbering a real license. A row with neither issuer nor license id
    /// is also owned: an interrupted provisioning run can leave an empty row behind.
    /// </summary>
    internal static bool IsBuiltInOwned(MasterLicenseModel master) =>
        string.Equals(master.ISSUER, BuiltInLicenseCapacity.Issuer, StringComparison.OrdinalIgnoreCase) ||
        (string.IsNullOrWhiteSpace(master.ISSUER) && string.IsNullOrWhiteSpace(master.LICENSE_ID));

    /// <summary>
    /// Creates the row, or refreshes a synthetic one to the embedded capacity. Returns the row,
    /// or <c>null</c> when no capacity is embedded or the stored license is real.
    /// <paramref name="force"/> also takes over real rows.
    /// </summary>
    public async Task<MasterLicenseModel?> ApplyAsync(
        AppDbContext context,
        bool force = false,
        CancellationToken cancellationToken = default)
    {
        var embedded = capacity;
        if (embedded is null)
        {
            return null;
        }

        // Only the global row (no instance id) is considered, and the most recently updated one if
        // there are several.
        var master = await context.MasterLicense
            .Where(m => m.AtherInstanceModelId == null)
            .OrderByDescending(m => m.UpdatedAt)
            .FirstOrDefaultAsync(cancellationToken);
        // A real license row is left untouched unless force is set.
        if (master is not null && !force && !IsBuiltInOwned(master))
        {
            logger?.LogDebug(
                "Left MasterLicense {Id} alone: it belongs to license {LicenseId}, not to this build's embedded capacity.",
                master.Id,
                master.LICENSE_ID);
            return null;
        }

        var isNew = master is null;
        master ??= new MasterLicenseModel
        {
            Id = null,
            AtherInstanceModelId = null,
            NUMBER_OF_CONNECTIONS_MAX = embedded.OtherConnections,
            ALLOWED_BROWSER_CONNECTIONS_MAX = embedded.WebConnections,
            CreatedAt = DateTimeOffset.UtcNow,
        };
        // Only a new row is added; an existing tracked row is updated in place by the assignments
        // below.
        if (isNew)
        {
            context.MasterLicense.Add(master);
        }

        master.NUMBER_OF_CONNECTIONS_MAX = embedded.OtherConnections;
        master.ALLOWED_BROWSER_CONNECTIONS_MAX = embedded.WebConnections;
        // Every licence field is overwritten on each run so a reused row carries no expiry,
        // revocation, signature or blob from an earlier license.
        master.DATE_TIME_OF_EXPIRY = null;
        master.LICENSE_ID = BuiltInLicenseCapacity.LicenseId;
        master.ISSUER = BuiltInLicenseCapacity.Issuer;
        master.CAPABILITIES = null;
        master.QUANTITIES = LicenseItems.Serialize(embedded.Quantities);
        master.IsValid = true;
        master.RevokedAt = null;
        master.LICENSE_BLOB = null;
        master.SIGNATURE_BASE64 = null;
        master.KEY_VERSION = null;
        master.UpdatedAt = DateTimeOffset.UtcNow;

        await context.SaveChangesAsync(cancellationToken);
        logger?.LogInformation(
            "{Action} the global MasterLicense from this build's embedded capacity ({Conn} port / {Browser} browser connections).",
            isNew ? "Created" : "Reset",
            embedded.OtherConnections,
            embedded.WebConnections);
        return master;
    }
}
