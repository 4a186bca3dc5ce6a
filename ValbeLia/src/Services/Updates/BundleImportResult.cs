using System.IO.Compression;
using System.Security.Cryptography;

namespace ValbeLia.Services.Updates
{
    /// <summary>
    ///     Result of importing an offline update bundle.
    /// </summary>
    public sealed record BundleImportResult(
        IReadOnlyList<string> Manifests,
        IReadOnlyList<string> Packages,
        IReadOnlyList<string> Skipped);
}
