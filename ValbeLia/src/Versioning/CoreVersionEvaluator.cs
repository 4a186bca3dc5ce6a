/*
 * Decides whether a connected core matches the version this Admin build expects, and returns
 * compatibility, drift direction and an operator-facing reason. Evaluate checks conditions in a
 * fixed order: a core unable to report its version, then a development Admin, then a development
 * core, then unparseable text, and only then the numbers. Comparison goes through QuameniaVersion
 * parsing, trimmed to three segments.
 */
namespace ValbeLia.Versioning;

public static class CoreVersionEvaluator
{
    public static string ExpectedCoreVersion(Version adminVersion)
    {
        return $"{adminVersion.Minor}.{Math.Max(adminVersion.Build, 0)}.{Math.Max(adminVersion.Revision, 0)}";
    }

    public static bool AdminIsVerifiable(Version? adminVersion)
    {
        // Same rule as QuameniaVersion.IsReleaseVersion, except that null is also unverifiable.
        return adminVersion != null && (adminVersion.Major != 0 || adminVersion.Minor != 0 || adminVersion.Build > 0 || adminVersion.Revision > 0);
    }

    public static CoreVersionAssessment Evaluate(
        Version? adminVersion,
        bool coreSupportsServerInfo,
        string? reportedCoreSemver,
        bool coreIsRelease)
    {
        var adminVerifiable = AdminIsVerifiable(adminVersion);
        // Stays empty for a development Admin; the message below then omits the target version,
        // and later branches never parse it because the unverifiable check returns first.
        var expected = adminVerifiable ? ExpectedCoreVersion(adminVersion!) : "";

        if (!coreSupportsServerInfo)
        {
            return new CoreVersionAssessment(
                VersionCompatibility.Incompatible,
                VersionDrift.CoreBehind,
                expected,
                "unknown",
                $"This core is too old to report its version and predates Admin. Update the core{(adminVerifiable ? $" to {expected}." : ".")}");
        }

        var reportedText = reportedCoreSemver ?? "";
        if (!adminVerifiable)
        {
            return new CoreVersionAssessment(VersionCompatibility.Unverified, VersionDrift.None, expected, reportedText, "Admin is a development build, so the core version can't be checked.");
        }

        if (!coreIsRelease)
        {
            return new CoreVersionAssessment(VersionCompatibility.Unverified, VersionDrift.None, expected, reportedText, $"Core is a development build ({reportedText}); exact-version matching is not enforced.");
        }

        // A parse failure counts as the core being behind, so the operator is told to update the
        // core rather than the check being skipped.
        if (!TryParse(expected, out var expectedVersion) || !TryParse(reportedText, out var seenVersion))
        {
            return new CoreVersionAssessment(VersionCompatibility.Incompatible, VersionDrift.CoreBehind, expected, reportedText, $"Core version '{reportedText}' could not be compared against expected {expected}. Update the core to {expected}.");
        }

        // The sign is expected against reported: positive means the core is older, negative means
        // newer. Example: expected 4.2.7 against reported 4.3.0 gives -1, core ahead.
        var drift = Compare(expectedVersion, seenVersion);
        if (drift == 0)
        {
            return new CoreVersionAssessment(VersionCompatibility.Compatible, VersionDrift.None, expected, reportedText, $"Core {reportedText} matches Admin's expected version.");
        }

        if (drift <= 0)
        {
            return new CoreVersionAssessment(VersionCompatibility.Incompatible, VersionDrift.CoreAhead, expected, reportedText, $"Core {reportedText} is newer than Admin expects ({expected}). Update Admin to match.");
        }

        return new CoreVersionAssessment(VersionCompatibility.Incompatible, VersionDrift.CoreBehind, expected, reportedText, $"Core {reportedText} is older than Admin expects ({expected}). Update the core to {expected}.");
    }

    private static bool TryParse(string semver, out (int Major, int Minor, int Build) v)
    {
        v = default;
        if (!QuameniaVersion.TryParse(semver, out var parsed))
        {
            return false;
        }

        v = (parsed.Major, parsed.Minor, parsed.Build);
        return true;
    }

    private static int Compare((int Major, int Minor, int Build) a, (int Major, int Minor, int Build) b)
    {
        if (a.Major != b.Major)
        {
            return a.Major.CompareTo(b.Major);
        }

        if (a.Minor != b.Minor)
        {
            return a.Minor.CompareTo(b.Minor);
        }

        return a.Build.CompareTo(b.Build);
    }
}
