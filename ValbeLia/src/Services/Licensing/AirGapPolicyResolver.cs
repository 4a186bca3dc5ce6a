namespace ValbeLia.Services.Licensing;

/// <summary>
/// Resolves the managed policy a V1 core should request when it starts.
/// </summary>
public static class AirGapPolicyResolver
{
    public const string DefaultPolicyDirectoryName = "AirGapPolicies";

    /// <summary>
    /// Prefer a policy explicitly marked as Air Gap. For simple setups, a
    /// single configured policy is also an unambiguous isolated-customer default.
    /// </summary>
    public static uint? ResolvePolicyId(LicensedProductOptions? product)
    {
        var policies = product?.Policies;
        if (policies is null || policies.Count == 0)
        {
            return null;
        }

        // Example: two Air Gap entries both with id 7 collapse to one and give 7; ids 7 and 9 give
        // null because the choice is ambiguous.
        var airGapPolicies = policies
            .Where(p => p.IsAirGap && p.PolicyId is > 0)
            .Select(p => p.PolicyId!.Value)
            .Distinct()
            .ToList();
        if (airGapPolicies.Count == 1)
        {
            return airGapPolicies[0];
        }
        // Several distinct Air Gap policies never fall back to the single-policy rule below.
        if (airGapPolicies.Count > 1)
        {
            return null;
        }

        var policyIds = policies
            .Where(p => p.PolicyId is > 0)
            .Select(p => p.PolicyId!.Value)
            .Distinct()
            .ToList();
        // Used only when nothing is marked Air Gap: exactly one distinct positive id is taken,
        // otherwise null.
        return policyIds.Count == 1 ? policyIds[0] : null;
    }

    public static string ResolvePolicyDirectory(string? configuredPath)
    {
        if (!string.IsNullOrWhiteSpace(configuredPath))
        {
            return configuredPath;
        }

        return Path.Combine(AppContext.BaseDirectory, DefaultPolicyDirectoryName);
    }

    /// <summary>
    /// SFS may be told to use either the northbound .lic file or a managed copy
    /// of it. Try the file’s directory with its concrete filename first, then
    /// with .lic/.policy/.json only for directory inputs or partial operator
    /// values, and finally keep the original path as the SDK’s own candidate.
    /// </summary>
    public static IReadOnlyList<string> BuildPolicyPathCandidates(string path)
    {
        var candidates = new List<string>();
        if (string.IsNullOrWhiteSpace(path))
        {
            return candidates;
        }

        // An existing file is tried first, then its directory.
        if (File.Exists(path))
        {
            candidates.Add(path);
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                candidates.Add(directory);
            }
        }
        else if (Directory.Exists(path))
        {
            foreach (var candidate in EnumeratePolicyFiles(path))
            {
                candidates.Add(candidate);
            }

            // The directory path itself is kept after its policy files as the last candidate.
            candidates.Add(path);
        }
        else
        {
            candidates.Add(path);
        }

        // Ordinal de-duplication keeps the first occurrence, so the order above is preserved.
        return candidates.Distinct(StringComparer.Ordinal).ToList();
    }

    /// <summary>
    /// Overlay deployments copy whichever .lic/.policy file the operator chose
    /// as the default air-gap asset into this directory. Prefer .lic for
    /// compatibility with F5’s NorthBound documentation, then accept managed
    /// .policy/.json copies in stable path order.
    /// </summary>
    public static string? ResolveBundledPolicyFile(string directory)
    {
        var candidates = EnumeratePolicyFiles(directory);
        // Any .lic file wins over earlier .policy or .json files; otherwise the first file in
        // enumeration order is used.
        return candidates.FirstOrDefault(f => string.Equals(
                Path.GetExtension(f),
                ".lic",
                StringComparison.OrdinalIgnoreCase
            )) ?? candidates.FirstOrDefault();
    }

    /// <summary>
    /// Files are ordered by creation time, then by name ignoring case; a missing or unreadable
    /// directory gives an empty list.
    /// </summary>
    public static IReadOnlyList<string> EnumeratePolicyFiles(string directory)
    {
        try
        {
            return Directory.EnumerateFiles(directory)
                .Where(f => PolicyFileExtensions.Contains(
                    Path.GetExtension(f),
                    StringComparer.OrdinalIgnoreCase
                ))
                .OrderBy(File.GetCreationTimeUtc)
                .ThenBy(f => f, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
        catch
        {
            return Array.Empty<string>();
        }
    }

    private static readonly string[] PolicyFileExtensions = [".lic", ".policy", ".json"];
}
