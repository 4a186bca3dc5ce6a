using ValbeLia.Models;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// The flat list of codes a license grants: capability flags, with a number suffix where
/// the feature comes in steps (level3, dante32, aes67_32, logo_iss).
///
/// Stored as a comma-separated text column; codes are trimmed, lower-cased, deduplicated
/// and sorted.
/// </summary>
public static class LicenseCapabilitySet
{
    /// <summary>
    /// Null stays null so "never stored" differs from an empty list, which serializes to "".
    /// </summary>
    public static string? Serialize(IEnumerable<string>? codes) =>
        codes == null ? null : string.Join(",", Normalize(codes));

    /// <summary>Null when the flat list was never stored.</summary>
    public static IReadOnlyList<string>? Parse(string? stored) =>
        stored == null ? null : Normalize(stored.Split(','));

    /// <summary>
    /// Blank codes are dropped before trimming, and case is folded before deduplicating, so "
    /// Dante32" and "dante32" become one entry; sorting makes the stored text the same for the same
    /// set.
    /// </summary>
    public static IReadOnlyList<string> Normalize(IEnumerable<string> codes) =>
        codes.Where(c => !string.IsNullOrWhiteSpace(c))
            .Select(c => c.Trim().ToLowerInvariant())
            .Distinct(StringComparer.Ordinal)
            .OrderBy(c => c, StringComparer.Ordinal)
            .ToArray();

    /// <summary>
    /// What one assignment actually decorates, after it has been granted. Null means no
    /// restriction.
    /// </summary>
    public static IReadOnlyList<string>? Effective(MasterLicenseModel master, AssignedLicenseModel assignment) =>
        Effective(Parse(master.CAPABILITIES), Parse(assignment?.CAPABILITIES));

    /// <summary>
    /// Apply an individual license's choice to what its bundle allows: chosen codes that
    /// the bundle was not granted cannot take effect. With no choice, the whole grant applies.
    /// </summary>
    public static IReadOnlyList<string>? Effective(IReadOnlyList<string>? granted, IReadOnlyList<string>? chosen)
    {
        if (granted == null)
        {
            return chosen;
        }

        if (chosen == null)
        {
            return granted;
        }

        // Keeps the order of the chosen list; an empty chosen list gives an empty result, not the
        // whole grant.
        return chosen.Where(c => granted.Contains(c, StringComparer.Ordinal)).ToArray();
    }

    /// <summary>
    /// Chosen codes the bundle was not granted. Empty when the bundle was granted nothing:
    /// there is nothing to be out of.
    /// </summary>
    public static IReadOnlyList<string> NotGranted(IReadOnlyList<string>? granted, IEnumerable<string> requested)
    {
        // Null granted means no restriction, so nothing counts as out of it.
        if (granted == null)
        {
            return Array.Empty<string>();
        }

        // Requested codes are normalized here but granted is compared as given, so granted is
        // expected already normalized, as Parse returns it.
        return Normalize(requested).Where(c => !granted.Contains(c, StringComparer.Ordinal)).ToArray();
    }
}
