/*
 * Keeps the over-allocation grace window on disk so it survives restarts: when it opened and when
 * the expired license was pushed, stored as indented JSON in license-overallocation.json under the
 * data directory. The file is read once at construction and rewritten whole after each change, and
 * every read and write goes through one lock. Read and write failures are logged and never thrown,
 * so an unreadable file starts an empty state and a failed write leaves memory ahead of disk.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace ValbeLia.Services.Licensing;

public sealed class LicenseAllocationStateStore
{
    private readonly string _filePath;
    private readonly ILogger<LicenseAllocationStateStore>? _logger;
    private readonly object _gate = new();

    private Persisted _state = new();

    public LicenseAllocationStateStore(string dataDirectory, ILogger<LicenseAllocationStateStore>? logger = null)
    {
        _logger = logger;
        _filePath = Path.Combine(dataDirectory, "license-overallocation.json");

        try
        {
            if (File.Exists(_filePath))
            {
                // A file holding JSON null yields an empty state instead of null.
                _state = JsonSerializer.Deserialize<Persisted>(File.ReadAllText(_filePath)) ?? new Persisted();
            }
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Failed to read over-allocation state from {Path}; starting fresh.", _filePath);
        }
    }

    public DateTimeOffset? OverAllocatedSince
    {
        get
        {
            lock (_gate)
            {
                return _state.OverAllocatedSince;
            }
        }
    }

    public DateTimeOffset? ExpiryPushedAt
    {
        get
        {
            lock (_gate)
            {
                return _state.ExpiryPushedAt;
            }
        }
    }

    /// <summary>Start (or keep) the grace window. Returns the time it opened.</summary>
    public DateTimeOffset MarkOverAllocated(DateTimeOffset now)
    {
        lock (_gate)
        {
            // Repeated calls keep the first start time, so re-evaluating while still
            // over-allocated never restarts the grace countdown.
            if (_state.OverAllocatedSince is { } existing)
            {
                return existing;
            }

            _state.OverAllocatedSince = now;
            // A new window clears any earlier expiry-push record, so a push from a previous window
            // does not count for this one.
            _state.ExpiryPushedAt = null;
            Persist();
            return now;
        }
    }

    /// <summary>Record that instances were pushed the expired license for the open window.</summary>
    public void MarkExpiryPushed(DateTimeOffset now)
    {
        lock (_gate)
        {
            _state.ExpiryPushedAt = now;
            Persist();
        }
    }

    /// <summary>Close any open grace window.</summary>
    public bool Clear()
    {
        lock (_gate)
        {
            // Returns false without touching the file when no window is open; true means the state
            // was reset and written.
            if (_state.OverAllocatedSince is null && _state.ExpiryPushedAt is null)
            {
                return false;
            }

            _state = new Persisted();
            Persist();
            return true;
        }
    }

    private void Persist()
    {
        try
        {
            // Called only while _gate is held, so writes never interleave.
            File.WriteAllText(_filePath, JsonSerializer.Serialize(_state, new JsonSerializerOptions { WriteIndented = true }));
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Failed to persist over-allocation state to {Path}.", _filePath);
        }
    }

    private sealed class Persisted
    {
        public DateTimeOffset? OverAllocatedSince { get; set; }
        public DateTimeOffset? ExpiryPushedAt { get; set; }
    }
}
