using System;
using System.IO;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// The most recent license snapshot saved as authoritative, persisted on disk under the
/// service data directory so the last valid licensing state survives a service restart.
/// </summary>
/// <param name="License">The license status/feature snapshot that was saved.</param>
/// <param name="SavedAt">Time the snapshot was captured.</param>
public sealed record LastGoodLicense(LicenseSnapshot License, DateTimeOffset SavedAt);

/// <summary>
/// JSON-on-disk store for the <see cref="LastGoodLicense"/> snapshot. The in-memory snapshot is
/// guarded by a single lock; persistence failures never propagate and are only logged, while the
/// in-memory snapshot keeps working.
/// </summary>
public sealed class LastGoodLicenseStore
{
    private const string FileName = "last-good-license.json";

    private readonly string _path;
    private readonly ILogger<LastGoodLicenseStore>? _logger;
    private LastGoodLicense? _current;
    private readonly object _gate = new();
    private static readonly JsonSerializerOptions SerializerOptions = new() { WriteIndented = true };

    public LastGoodLicenseStore(string dataDirectory, ILogger<LastGoodLicenseStore>? logger = null)
    {
        _path = Path.Combine(dataDirectory, FileName);
        _logger = logger;
        _current = Load();
    }

    /// <summary>The most recently saved authoritative snapshot, or <c>null</c> when there is none yet.</summary>
    public LastGoodLicense? Current
    {
        // The lock only guards the reference swap; the record itself is immutable.
        get { lock (_gate) return _current; }
    }

    public bool HasLicense => Current is not null;

    /// <summary>Replaces the in-memory snapshot and persists it to disk (best-effort).</summary>
    public void Save(LicenseSnapshot license, DateTimeOffset savedAt)
    {
        var snapshot = new LastGoodLicense(license, savedAt);
        // The in-memory snapshot is replaced before the write, so a failed write still leaves
        // callers with the new state until the next restart.
        lock (_gate) _current = snapshot;

        try
        {
            // Each save overwrites the whole file; a crash mid-write can leave a partial file,
            // which Load then treats as no license.
            File.WriteAllText(_path, JsonSerializer.Serialize(snapshot, SerializerOptions));
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Could not persist the last known-good license to {Path}.", _path);
        }
    }

    /// <summary>Forgets the snapshot entirely and deletes the file (best-effort).</summary>
    public void Clear(string reason)
    {
        // Memory is cleared first so a failed delete cannot keep the license active in this
        // process, though the file may reload it on the next start.
        lock (_gate) _current = null;
        try
        {
            if (File.Exists(_path)) File.Delete(_path);
            _logger?.LogInformation("Cleared the last known-good license after {Reason}.", reason);
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Could not delete {Path} after {Reason}.", _path, reason);
        }
    }

    private LastGoodLicense? Load()
    {
        try
        {
            if (!File.Exists(_path)) return null;
            var loaded = JsonSerializer.Deserialize<LastGoodLicense>(File.ReadAllText(_path));
            // A file that parses but has no License is treated the same as a missing file.
            if (loaded?.License is null) return null;

            _logger?.LogInformation(
                "Loaded the last known-good license from {Path} (saved {SavedAt:u}); an activated device stays licensed across restarts even with no connectivity.",
                _path, loaded.SavedAt);
            return loaded;
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Could not read the last known-good license from {Path}.", _path);
            return null;
        }
    }
}
