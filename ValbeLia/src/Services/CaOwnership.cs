using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// Pure labelling of trust anchors with their owning admin. The own app's CA fingerprints
/// come from this admin's store; another controller is matched by its fingerprints over
/// gRPC or, failing that, by a discovered admin whose CA is installed on it; anything else
/// is left with no owner.
/// </summary>
public static class CaOwnership
{
    public static void Annotate(
        IEnumerable<TrustedCaDto> trustedCas,
        AdminIdentitySnapshot identity,
        CoreControllerDto controller,
        IReadOnlyList<KnownAdmin> directory)
    {
        foreach (var ca in trustedCas)
        {
            // An empty normalised fingerprint skips the entry, leaving any owner fields it already
            // had.
            var fp = AdminIdentityService.NormalizeFingerprint(ca.Sha256);
            if (fp.Length == 0)
            {
                continue;
            }

            // The order of checks sets the precedence: this admin, then the controller, then the
            // directory. This admin's fingerprints are compared as stored, so they must already be
            // normalised to match.
            if (identity.CaFingerprints.Contains(fp, StringComparer.Ordinal))
            {
                ca.OwnedByThisAdmin = true;
                ca.OwnerId = identity.Id;
                ca.OwnerName = identity.Name ?? "BradaVik";
                continue;
            }

            // The controller's fingerprints are normalised one by one before the ordinal
            // comparison.
            if (controller is not null &&
                controller.CaFingerprints.Select(AdminIdentityService.NormalizeFingerprint).Contains(fp, StringComparer.Ordinal))
            {
                ca.OwnerId = controller.AdminId;
                // An empty controller admin name is stored as null rather than "".
                ca.OwnerName = string.IsNullOrEmpty(controller.AdminName) ? null : controller.AdminName;
                continue;
            }

            // Neither this admin nor the controller owns it, but the network knows an admin
            // that is using this CA.
            var found = AdminDirectoryService.FindByCa(directory, fp);
            if (found is not null)
            {
                ca.OwnerId = found.Id;
                ca.OwnerName = found.Name;
            }
        }
    }

    /// <summary>Contributes whatever the discovery directory knows about a controller. Its own
    /// reports stay authoritative; directory data only fills the gaps and supplies the fields
    /// a controller can't report about itself.</summary>
    public static void Enrich(CoreControllerDto controller, IReadOnlyList<KnownAdmin> directory)
    {
        // A null controller or this admin's own controller gets nothing from the directory.
        if (controller is null || controller.IsThisAdmin)
        {
            return;
        }

        // Matches on AdminId; if the directory holds duplicates, the first one wins.
        var admin = directory.FirstOrDefault(a => a.Id == controller.AdminId);
        if (admin is null)
        {
            return;
        }

        controller.KnownOnNetwork = true;
        // The address is always taken from the directory. Name, URL and contact below only fill
        // blanks, and only with non-empty values.
        controller.NetworkAddress = admin.Address;
        if (string.IsNullOrEmpty(controller.AdminName) && !string.IsNullOrEmpty(admin.Name))
        {
            controller.AdminName = admin.Name;
        }
        if (string.IsNullOrEmpty(controller.AdminUrl) && !string.IsNullOrEmpty(admin.Url))
        {
            controller.AdminUrl = admin.Url;
        }
        if (string.IsNullOrEmpty(controller.Contact) && !string.IsNullOrEmpty(admin.Contact))
        {
            controller.Contact = admin.Contact;
        }
    }
}
