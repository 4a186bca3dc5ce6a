using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValbeLia.Services.Updates;

/// <summary>
/// One signed manifest as published (release/channels/…/manifest-core.json). The bytes that
/// were signed are kept as-is and all local decisions are made from this document — nothing
/// ever executes logic stored beside the manifest in a bundle.
/// </summary>
public sealed class ReleaseManifest
{
    /// <summary>
    /// Sequence is the only field ReleaseCatalog uses for ordering; a manifest with a lower
    /// Sequence than the held one is refused as a rollback.
    /// </summary>
    public int ManifestVersion { get; set; }
    public int Sequence { get; set; }
    public string Channel { get; set; } = "stable";
    /// <summary>
    /// The defaults apply only when the JSON omits the field.
    /// </summary>
    public string Product { get; set; } = "core";
    public string? AppVersion { get; set; }
    public DateTimeOffset PublishedAt { get; set; }
    public DateTimeOffset? ExpiresAt { get; set; }
    public string? MinimumVersion { get; set; }
    public List<ManifestRelease> Releases { get; set; } = new();
}

public sealed class ManifestRelease
{
    public string? Version { get; set; }
    public DateTimeOffset? PublishedAt { get; set; }
    public string? ReleaseNotes { get; set; }
    public string? ChangelogUrl { get; set; }
    public bool Mandatory { get; set; }
    public List<ManifestPackage> Packages { get; set; } = new();
}

/// <summary>
/// Size and Sha256 are compared against every cached or downloaded file; Sha256 is hex and compared
/// case-insensitively, and File is reduced to its bare name before use.
/// </summary>
public sealed record ManifestPackage(
    [property: JsonPropertyName("platform")] string Platform,
    [property: JsonPropertyName("arch")] string Arch,
    [property: JsonPropertyName("kind")] string Kind,
    [property: JsonPropertyName("file")] string File,
    [property: JsonPropertyName("size")] long Size,
    [property: JsonPropertyName("sha256")] string Sha256);

/// <summary>A parsed manifest together with its detached signature.</summary>
public sealed class SignedManifest
{
    /// <summary>
    /// Bytes are the exact signed bytes and are what gets written to disk, so a stored manifest
    /// verifies again on load.
    /// </summary>
    public required byte[] Bytes { get; init; }
    public required string Signature { get; init; }
    public required ReleaseManifest Document { get; init; }
}

public sealed class BundleImportResult
{
    public BundleImportResult(
        IReadOnlyList<string> imported,
        IReadOnlyList<string> rejected,
        IReadOnlyList<string> ignored)
    {
        Imported = imported;
        Rejected = rejected;
        Ignored = ignored;
    }

    /// <summary>Packages/manifests written to the local cache.</summary>
    public IReadOnlyList<string> Imported { get; }

    /// <summary>Packages whose size or SHA-256 did not match a verified manifest — never cached.</summary>
    public IReadOnlyList<string> Rejected { get; }

    /// <summary>ZIP entries that are not referenced by any verified manifest (for example the
    /// queue.json an operator copied in by mistake). They are ignored as release data.</summary>
    public IReadOnlyList<string> Ignored { get; }
}
