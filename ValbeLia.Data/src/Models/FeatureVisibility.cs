using Microsoft.EntityFrameworkCore;

namespace ValbeLia.Models;

/// <summary>
/// Feature switches the admin can set per installation: the hidden features are stored as a JSON array
/// of feature keys. Partitions, LDAP and Entra are hidden until enabled.
/// </summary>
public static class FeatureVisibility
{
    /// <summary>
    /// These keys are the values stored in HiddenFeatures. Renaming one means existing stored
    /// entries no longer match it.
    /// </summary>
    public const string Partitions = "partitions";
    public const string LicenseProfiles = "licenseProfiles";
    public const string Ldap = "ldap";
    public const string Entra = "entra";

    /// <summary>The <see cref="Models.SystemConfiguration.HiddenFeatures"/> default: Partitions, LDAP and Entra hidden.</summary>
    public const string DefaultHidden = "[\"entra\",\"ldap\",\"partitions\"]";

    /// <summary>
    /// Null, blank or malformed JSON all mean nothing is hidden. A JSON null also yields an empty
    /// list.
    /// </summary>
    public static IReadOnlyList<string> Parse(string? hidden)
    {
        if (string.IsNullOrWhiteSpace(hidden))
        {
            return [];
        }

        try
        {
            // Duplicates and blanks are dropped; unknown entries pass through.
            return System.Text.Json.JsonSerializer.Deserialize<List<string>>(hidden)?
                .Where(static s => !string.IsNullOrWhiteSpace(s))
                .Distinct()
                .ToList()
                ?? [];
        }
        catch (System.Text.Json.JsonException)
        {
            return [];
        }
    }

    /// <summary>Turns a caller-built list into the canonical persisted spelling (distinct, non-blank, ordinally sorted).</summary>
    public static string Serialize(IEnumerable<string> hidden) =>
        System.Text.Json.JsonSerializer.Serialize(
            hidden.Where(static s => !string.IsNullOrWhiteSpace(s))
                .Distinct(System.StringComparer.Ordinal)
                .OrderBy(static s => s, System.StringComparer.Ordinal)
                .ToList());

    /// <summary>
    /// DefaultHidden applies only when there is no configuration row or the column is null. An
    /// empty string or "[]" shows every feature.
    /// </summary>
    public static async Task<IReadOnlyList<string>> HiddenAsync(AppDbContext context, CancellationToken ct = default) =>
        Parse(await context.SystemConfiguration.AsNoTracking().Select(static s => s.HiddenFeatures).FirstOrDefaultAsync(ct)
            ?? DefaultHidden);

    /// <summary>
    /// Matching uses ordinal string equality, so a stored "LDAP" does not hide "ldap".
    /// </summary>
    public static async Task<bool> IsShownAsync(AppDbContext context, string feature, CancellationToken ct = default) =>
        !(await HiddenAsync(context, ct)).Contains(feature);
}
