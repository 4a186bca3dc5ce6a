namespace ValbeLia.Versioning;

public sealed record CoreVersionAssessment(
    VersionCompatibility Compatibility,
    VersionDrift Drift,
    string ExpectedCoreVersion,
    string ReportedCoreVersion,
    string Reason);

/// <summary>
/// Compares the connected core against the version derived from Admin's own version
/// (<see cref="ExpectedCoreVersion"/>). Only an exact match is compatible.
/// </summary>
public static class CoreVersionEvaluator
{
    /// <summary>
    /// The core version Admin treats as its match: Admin's Minor.Build.Revision, with a missing
    /// Build or Revision taken as 0.
    /// </summary>
    public static string ExpectedCoreVersion(Version adminVersion) =>
        $"{adminVersion.Minor}.{Math.Max(adminVersion.Build, 0)}.{Math.Max(adminVersion.Revision, 0)}";

    /// <summary>
    /// True when <paramref name="adminVersion"/> carries a real version, so the core can be asserted
    /// against it. A 0.0.0.0 version is not verifiable.
    /// </summary>
    public static bool AdminIsVerifiable(Version adminVersion) =>
        adminVersion is not null && (adminVersion.Major != 0 || adminVersion.Minor != 0 ||
                                     adminVersion.Build > 0 || adminVersion.Revision > 0);

    /// <summary>
    /// Checks run in a fixed order: ServerInfo support, then Admin verifiability, then core release
    /// status, then parse, then compare.
    /// </summary>
    public static CoreVersionAssessment Evaluate(Version adminVersion, bool coreSupportsServerInfo,
        string? reportedCoreSemver, bool coreIsRelease)
    {
        var adminIsVerifiable = AdminIsVerifiable(adminVersion);
        // Expected stays empty for a development Admin, so reasons below must not quote it unless
        // verifiable.
        var expected = adminIsVerifiable ? ExpectedCoreVersion(adminVersion) : "";

        // A core without ServerInfo cannot report a version at all.
        if (!coreSupportsServerInfo)
        {
            // Without ServerInfo the core is always reported as behind, even when Admin itself is
            // a development build.
            return new CoreVersionAssessment(VersionCompatibility.Incompatible, VersionDrift.CoreBehind,
                expected, "unknown",
                "This core is too old to report its version and predates Admin. Update the core" +
                (adminIsVerifiable ? $" to {expected}." : "."));
        }

        var reported = reportedCoreSemver ?? "";

        if (!adminIsVerifiable)
        {
            return new CoreVersionAssessment(VersionCompatibility.Unverified, VersionDrift.None,
                expected, reported, "Admin is a development build, so the core version can't be checked.");
        }

        // Exact-version matching is not enforced for a development-build core.
        if (!coreIsRelease)
        {
            return new CoreVersionAssessment(VersionCompatibility.Unverified, VersionDrift.None,
                expected, reported, $"Core is a development build ({reported}); exact-version matching is not enforced.");
        }

        // Failing to parse either side counts as CoreBehind, so the user is told to update the
        // core.
        if (!TryParse(expected, out var target) || !TryParse(reported, out var core))
        {
            return new CoreVersionAssessment(VersionCompatibility.Incompatible, VersionDrift.CoreBehind,
                expected, reported, $"Core version '{reported}' could not be compared against expected {expected}. Update the core to {expected}.");
        }

        // The comparison is expected against reported, so a negative result means the core is
        // newer. Example: expected 4.2.1 and core 4.3.0 give CoreAhead.
        var c = Compare(target, core);
        if (c == 0)
        {
            return new CoreVersionAssessment(VersionCompatibility.Compatible, VersionDrift.None,
                expected, reported, $"Core {reported} matches Admin's expected version.");
        }

        return c < 0
            ? new CoreVersionAssessment(VersionCompatibility.Incompatible, VersionDrift.CoreAhead,
                expected, reported, $"Core {reported} is newer than Admin expects ({expected}). Update Admin to match.")
            : new CoreVersionAssessment(VersionCompatibility.Incompatible, VersionDrift.CoreBehind,
                expected, reported, $"Core {reported} is older than Admin expects ({expected}). Update the core to {expected}.");
    }

    // Only a plain three-part numeric version parses.
    private static bool TryParse(string semver, out (int Major, int Minor, int Patch) v)
    {
        v = default;
        // "1.2" or "1.2.3-beta" fail here: the first has two parts, the second a non-numeric
        // patch.
        var parts = (semver ?? "").Split('.');
        if (parts.Length != 3) return false;
        if (!int.TryParse(parts[0], out var major)) return false;
        if (!int.TryParse(parts[1], out var minor)) return false;
        if (!int.TryParse(parts[2], out var patch)) return false;

        v = (major, minor, patch);
        return true;
    }

    private static int Compare((int Major, int Minor, int Patch) a, (int Major, int Minor, int Patch) b)
    {
        if (a.Major != b.Major) return a.Major.CompareTo(b.Major);
        if (a.Minor != b.Minor) return a.Minor.CompareTo(b.Minor);
        return a.Patch.CompareTo(b.Patch);
    }
}
