using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Configuration;

// Cached, verified release metadata. Both the remote updater and the offline ZIP import end
// up here; there is exactly one definition of "this version is part of the product".
namespace ValbeLia.Services.Updates;

/// <summary>
/// Holds the signed release manifests for both products.
///
/// RefreshAsync downloads the two signed manifests; ImportBundleAsync reads them (and the
/// packages they list) from a ZIP. A bundle may carry either product, both, or just the
/// manifests without packages.
///
/// Everything stored on disk is a copy of what the bundle contained, byte for byte, and is
/// re-verified when it is read back — so the cache is never a second source of truth.
/// </summary>
public sealed class ReleaseCatalog
{
    /// <summary>
    /// Name of the HttpClient registration used for manifests and packages; configuration
    /// registered under this name applies to every download here.
    /// </summary>
    public const string HttpClientName = "QuameniaReleases";

    /// <summary>The two products a release brings along together.</summary>
    public const string CoreProduct = "core";
    public const string AdminProduct = "admin";

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<ReleaseCatalog> _logger;
    private readonly Dictionary<string, SignedManifest> _manifests = new();
    private readonly object _lock = new();
    /// <summary>
    /// Serializes package writes so two callers never stream into the same .part file at once;
    /// separate from _lock because it is held across awaits.
    /// </summary>
    private readonly SemaphoreSlim _downloadLock = new(1, 1);

    public UpdateOptions Options { get; } = new();

    public ReleaseCatalog(
        IHttpClientFactory httpClientFactory,
        IConfiguration configuration,
        ILogger<ReleaseCatalog> logger)
    {
        _httpClientFactory = httpClientFactory;
        _logger = logger;
        configuration.GetSection("Updates").Bind(Options);

        // Relative Uri resolution drops the last path segment when the base lacks a trailing
        // slash, so "…/stable" would resolve "manifest-core.json" beside "stable" instead of
        // inside it.
        if (!Options.ManifestBaseUrl.EndsWith('/'))
        {
            Options.ManifestBaseUrl += "/";
        }

        // Runs before LoadPersisted, so the cache folders exist even when no manifest was ever
        // stored.
        Directory.CreateDirectory(PackagesDirectory);

        foreach (var product in new[] { CoreProduct, AdminProduct })
        {
            LoadPersisted(product);
        }
    }

    public DateTimeOffset? LastChecked { get; private set; }
    public string? LastError { get; private set; }
    public string? LastSource { get; private set; }

    /// <summary>Current signed manifest for a product, if one was ever accepted.</summary>
    public SignedManifest? Get(string product)
    {
        lock (_lock)
        {
            return _manifests.GetValueOrDefault(product);
        }
    }

    /// <summary>
    /// Downloads the newest signed manifests from the configured manifest base URL. Failure of
    /// one product never discards an already verified manifest for the other one.
    /// </summary>
    public async Task RefreshAsync(CancellationToken cancellationToken)
    {
        var errors = new List<string>();
        var client = _httpClientFactory.CreateClient(HttpClientName);

        foreach (var product in new[] { CoreProduct, AdminProduct })
        {
            try
            {
                var name = $"manifest-{product}.json";
                var bytes = await client.GetByteArrayAsync(
                    new Uri(new Uri(Options.ManifestBaseUrl), name), cancellationToken);
                var signature = await client.GetStringAsync(
                    new Uri(new Uri(Options.ManifestBaseUrl), name + ".sig"), cancellationToken);

                // Parse throws InvalidOperationException for a bad signature or wrong product, and
                // Accept throws the same for a rollback; both land in the catch below and only
                // skip this product.
                Accept(product, ReleaseManifestVerifier.Parse(bytes, signature, product), "online");
            }
            catch (Exception exception) when (
                exception is HttpRequestException or InvalidOperationException or TaskCanceledException)
            {
                // Cancellation by the caller propagates; a TaskCanceledException without a
                // cancelled token is an HTTP timeout and is recorded like any other failure.
                if (cancellationToken.IsCancellationRequested) throw;
                errors.Add($"{product}: {exception.Message}");
                _logger.LogWarning("Could not refresh the {Product} release manifest: {Error}",
                    product, exception.Message);
            }
        }

        LastChecked = DateTimeOffset.UtcNow;
        // Null only when both products refreshed; otherwise holds one "product: message" entry per
        // failure joined by "; ".
        LastError = errors.Count == 0 ? null : string.Join("; ", errors);
    }

    /// <summary>
    /// Makes sure a package listed in a *verified* manifest sits in the local cache, complete
    /// and checksum-matching. Downloads it only when it is missing or corrupted; an intact
    /// cached copy is reused without any network at all.
    /// </summary>
    public async Task<string> EnsurePackageAsync(
        ManifestPackage package, IProgress<long>? progress, CancellationToken cancellationToken)
    {
        var target = PackagePath(package);

        await _downloadLock.WaitAsync(cancellationToken);
        try
        {
            // MatchesAsync checks size first and only then hashes the file, so a truncated or
            // oversized file is rejected without reading it.
            if (File.Exists(target) && await MatchesAsync(target, package, cancellationToken))
            {
                return target; // verified already -> reuse, no download
            }

            // Writing to a side file and moving it over target means target only ever holds a
            // fully verified package; a failed or cancelled download leaves target untouched.
            var part = target + ".part";
            var client = _httpClientFactory.CreateClient(HttpClientName);

            // ResponseHeadersRead streams the body instead of buffering it, so a large package is
            // hashed and written chunk by chunk.
            using var response = await client.GetAsync(
                new Uri(new Uri(Options.ManifestBaseUrl), package.File),
                HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();

            await using (var source = await response.Content.ReadAsStreamAsync(cancellationToken))
            {
                await WriteVerifiedAsync(source, part, package, progress, cancellationToken);
            }

            File.Move(part, target, overwrite: true);
            _logger.LogInformation(
                "Downloaded {File} ({Bytes} bytes) into the update cache", package.File, package.Size);
            return target;
        }
        finally
        {
            _downloadLock.Release();
        }
    }

    /// <summary>True when a package is present locally and its size matches.</summary>
    public bool IsCached(ManifestPackage package)
    {
        var path = PackagePath(package);
        var info = new FileInfo(path);
        // Size only, no hash: a same-length corrupted file still reports true here;
        // EnsurePackageAsync does the full check.
        return info.Exists && info.Length == package.Size;
    }

    /// <summary>
    /// Reads a release bundle ZIP. Each signed manifest is verified on its own; a manifest
    /// that does not verify fails the import. Packages are verified against the manifest
    /// they are listed in before they are allowed to touch the cache.
    /// </summary>
    public async Task<BundleImportResult> ImportBundleAsync(Stream zip, CancellationToken cancellationToken)
    {
        using var archive = new ZipArchive(zip, ZipArchiveMode.Read, leaveOpen: false);

        var imported = new List<string>();
        var rejected = new List<string>();
        var ignored = new List<string>();

        foreach (var product in new[] { CoreProduct, AdminProduct })
        {
            var name = $"manifest-{product}.json";
            var bytesEntry = archive.Entries.FirstOrDefault(e => e.Name == name);
            var signatureEntry = archive.Entries.FirstOrDefault(e => e.Name == name + ".sig");

            // A product needs both the manifest and its .sig to be imported; one without the other
            // is skipped, not rejected.
            if (bytesEntry is null || signatureEntry is null) continue;

            var manifestBytes = await ReadAllAsync(bytesEntry, cancellationToken);
            var signature = Encoding.ASCII.GetString(await ReadAllAsync(signatureEntry, cancellationToken));

            // Throws InvalidOperationException for a manifest with the wrong signature, wrong
            // product or an unreadable body — the whole import fails right there.
            var signed = ReleaseManifestVerifier.Parse(manifestBytes, signature, product);
            Accept(product, signed, "offline bundle");
            imported.Add(name);
        }

        // A bundle with no usable manifest throws; packages are never checked against manifests
        // that were only loaded from disk.
        if (imported.Count == 0)
        {
            throw new InvalidOperationException(
                "The bundle has no signed manifest-core.json or manifest-admin.json.");
        }

        // Index: file name -> (expected size, expected sha256) from whichever manifest lists it.
        var expected = new Dictionary<string, ManifestPackage>(StringComparer.Ordinal);
        // Uses Get, so packages listed by a previously stored manifest of a product absent from
        // this bundle are also accepted.
        foreach (var product in new[] { CoreProduct, AdminProduct })
        {
            var signed = Get(product);
            if (signed is null) continue;

            foreach (var release in signed.Document.Releases)
            {
                foreach (var package in release.Packages)
                {
                    // Keyed by bare file name, matching how PackagePath names cache files; if two
                    // releases list the same name, the later one wins.
                    expected[Path.GetFileName(package.File)] = package;
                }
            }
        }

        foreach (var entry in archive.Entries)
        {
            if (string.IsNullOrEmpty(entry.Name)) continue;               // directory entry
            // Skips every "manifest-" entry, including the manifests and signatures handled above,
            // so they never count as ignored.
            if (entry.Name.StartsWith("manifest-", StringComparison.Ordinal)) continue;

            if (!expected.TryGetValue(entry.Name, out var package))
            {
                ignored.Add(entry.Name);
                continue; // not listed in any verified manifest -> not a release asset
            }

            var target = PackagePath(package);
            var part = target + ".part";

            try
            {
                await using var data = entry.Open();
                await WriteVerifiedAsync(data, part, package, progress: null, cancellationToken);
                File.Move(part, target, overwrite: true);
                imported.Add(entry.Name);
            }
            catch (InvalidOperationException exception)
            {
                // Only size/hash and bad-name failures are collected; an IOException aborts the
                // whole import. A hash mismatch already deleted the .part, but a too-large entry
                // leaves it behind.
                rejected.Add($"{entry.Name} ({exception.Message})");
            }
        }

        LastChecked = DateTimeOffset.UtcNow;
        // Reset even if packages were rejected; rejections are reported through the result
        // instead.
        LastError = null;

        return new BundleImportResult(imported, rejected, ignored);
    }

    private void Accept(string product, SignedManifest manifest, string source)
    {
        lock (_lock)
        {
            // Sequence numbers are monotonic — a lower one than what we hold is a rollback.
            if (_manifests.TryGetValue(product, out var current)
                && manifest.Document.Sequence < current.Document.Sequence)
            {
                throw new InvalidOperationException(
                    $"The {product} manifest (sequence {manifest.Document.Sequence}) is older than the one Admin already has ({current.Document.Sequence}).");
            }

            _manifests[product] = manifest;
        }

        // Persisting happens outside the lock; the in-memory manifest is already replaced before
        // the files are written.
        Directory.CreateDirectory(Root);
        File.WriteAllBytes(Path.Join(Root, $"manifest-{product}.json"), manifest.Bytes);
        // The trailing newline is harmless on reload only if Parse tolerates surrounding
        // whitespace in the signature.
        File.WriteAllText(Path.Join(Root, $"manifest-{product}.json.sig"), manifest.Signature + "\n");
        LastSource = source;
    }

    private void LoadPersisted(string product)
    {
        var bytesPath = Path.Join(Root, $"manifest-{product}.json");
        var signaturePath = bytesPath + ".sig";

        if (!File.Exists(bytesPath) || !File.Exists(signaturePath)) return;

        try
        {
            var signed = ReleaseManifestVerifier.Parse(
                File.ReadAllBytes(bytesPath), File.ReadAllText(signaturePath), product);

            lock (_lock)
            {
                _manifests[product] = signed;
            }
        }
        catch (Exception exception) when (exception is InvalidOperationException or IOException)
        {
            // A broken cached manifest is simply not used; it will be replaced by the next
            // online refresh or an offline import.
            _logger.LogWarning("Ignoring the stored {Product} release manifest: {Error}",
                product, exception.Message);
        }
    }

    /// <summary>File name from the manifest, validated so it can never escape the packages folder.</summary>
    private static string PackagePath(ManifestPackage package)
    {
        var name = Path.GetFileName(package.File);
        // GetFileName strips any directory part, e.g. "../../x.zip" becomes "x.zip"; the ".."
        // check rejects names such as "..", and empty covers paths ending in a separator.
        if (string.IsNullOrEmpty(name) || name.Contains(".."))
        {
            throw new InvalidOperationException("The manifest lists an invalid file name: " + package.File);
        }

        return Path.Join(PackagesDirectory, name);
    }

    private static async Task<bool> MatchesAsync(string path, ManifestPackage package, CancellationToken cancellationToken)
    {
        if (new FileInfo(path).Length != package.Size) return false;

        await using var stream = File.OpenRead(path);
        var hash = Convert.ToHexString(await SHA256.HashDataAsync(stream, cancellationToken));
        return string.Equals(hash, package.Sha256, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Streams source into target while hashing, reporting bytes written. Throws if
    /// the size or hash differ from the manifest; a file that does not match is deleted.</summary>
    private static async Task WriteVerifiedAsync(
        Stream source,
        string part,
        ManifestPackage package,
        IProgress<long>? progress,
        CancellationToken cancellationToken)
    {
        using var sha = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        long total = 0;

        await using (var target = File.Create(part))
        {
            var buffer = new byte[64 * 1024];
            int read;
            while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
            {
                total += read;
                // Checked before writing, so an oversized stream stops at the first chunk past
                // Size instead of filling the disk.
                if (total > package.Size)
                {
                    throw new InvalidOperationException(package.File + " is larger than the manifest says.");
                }

                sha.AppendData(buffer, 0, read);
                await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                progress?.Report(total);
            }
        }

        var hash = Convert.ToHexString(sha.GetHashAndReset());
        // Size is compared again because a stream shorter than Size never trips the check inside
        // the loop.
        if (total != package.Size || !string.Equals(hash, package.Sha256, StringComparison.OrdinalIgnoreCase))
        {
            File.Delete(part);
            throw new InvalidOperationException(package.File + " does not match the size and SHA-256 in the signed manifest.");
        }
    }

    private static async Task<byte[]> ReadAllAsync(ZipArchiveEntry entry, CancellationToken cancellationToken)
    {
        await using var stream = entry.Open();
        using var memory = new MemoryStream();
        await stream.CopyToAsync(memory, cancellationToken);
        return memory.ToArray();
    }

    /// <summary>
    /// Root and PackagesDirectory are derived on every access from AppDataPaths.BasePath.
    /// </summary>
    public static string Root => Path.Join(AppDataPaths.BasePath, "updates");
    public static string PackagesDirectory => Path.Join(Root, "packages");
}
