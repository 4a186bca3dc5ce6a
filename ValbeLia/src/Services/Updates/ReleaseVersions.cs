namespace ValbeLia.Services.Updates;

/// <summary>
/// Orders release versions ("2.4.1", "v2.4.1", "2.5.0-rc1") and finds releases in a verified
/// manifest. Written from its callers (UpdatesController, CoreUpdateOrchestrator).
/// </summary>
public static class ReleaseVersions
{
    /// <summary>
    /// The numeric part of a version, padded to four parts so "2.4" equals "2.4.0"; a leading "v"
    /// and any "-pre" or "+build" suffix are ignored. Null when there is no number to read.
    /// </summary>
    public static Version? Numeric(string? version)
    {
        if (string.IsNullOrWhiteSpace(version)) return null;
        var text = version.Trim().TrimStart('v', 'V');
        var cut = text.IndexOfAny(['-', '+']);
        if (cut >= 0) text = text[..cut];
        if (!Version.TryParse(text.Contains('.') ? text : text + ".0", out var parsed)) return null;
        return new Version(parsed.Major, parsed.Minor, Math.Max(parsed.Build, 0), Math.Max(parsed.Revision, 0));
    }

    /// <summary>
    /// Below zero when a is older than b. Equal numbers put a pre-release ("-rc1") below the
    /// release; an unreadable version is older than any readable one.
    /// </summary>
    public static int Compare(string? a, string? b)
    {
        var left = Numeric(a);
        var right = Numeric(b);
        if (left is null || right is null) return (left is null ? 0 : 1) - (right is null ? 0 : 1);
        var numeric = left.CompareTo(right);
        if (numeric != 0) return numeric;
        return (IsPreRelease(a) ? 0 : 1) - (IsPreRelease(b) ? 0 : 1);
    }

    private static bool IsPreRelease(string? version) => version?.Trim().TrimStart('v', 'V').Split('+')[0].Contains('-') == true;

    /// <summary>The newest release of the manifest when it is the given channel's, else null.</summary>
    public static ManifestRelease? Latest(this SignedManifest manifest, string channel)
        => string.Equals(manifest.Document.Channel, channel, StringComparison.OrdinalIgnoreCase)
            ? manifest.Document.Releases.Where(r => Numeric(r.Version) is not null)
                .Aggregate((ManifestRelease?)null, (best, r) => best is null || Compare(r.Version, best.Version) > 0 ? r : best)
            : null;

    /// <summary>The release with the same version number, or null.</summary>
    public static ManifestRelease? FindRelease(this SignedManifest manifest, string version)
        => manifest.Document.Releases.FirstOrDefault(r => Numeric(r.Version) is { } v && v == Numeric(version));
}
