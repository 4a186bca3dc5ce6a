/*
 * Loads the selection once when constructed, then serves every read from memory under a lock. Save
 * merges new values over the stored ones and rewrites the whole file. Read and write failures are
 * logged, not thrown, so a broken file never stops the service from running.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Persists the current air-gap policy selection: id and source file are written
/// together so the Admin panel and SFS's own resolution always agree on which
/// policy is active. A single small json file kept under the data directory.
/// </summary>
public sealed class AirGapSelectionStore
{
    private readonly string _filePath;
    private readonly ILogger<AirGapSelectionStore>? _logger;
    private readonly object _gate = new();
    private Persisted _current = new();

    public AirGapSelectionStore(string dataDirectory, ILogger<AirGapSelectionStore>? logger = null)
    {
        _logger = logger;
        _filePath = Path.Combine(dataDirectory, "airgap-selection.json");
        try
        {
            if (File.Exists(_filePath))
            {
                // If the file holds the JSON literal null, the selection starts empty; if it is
                // unreadable or malformed, the catch below logs it and the selection also stays
                // empty.
                _current = JsonSerializer.Deserialize<Persisted>(File.ReadAllText(_filePath)) ?? new Persisted();
            }
        }
        catch (Exception ex)
        {
            logger?.LogWarning(ex, "Failed to read the persisted air-gap policy selection from {Path}.", _filePath);
        }
    }

    public uint? PolicyId
    {
        get { lock (_gate) return _current.PolicyId; }
    }

    public string? PolicyFileName
    {
        get { lock (_gate) return _current.PolicyFileName; }
    }

    public void Save(uint? policyId, string? policyFileName)
    {
        lock (_gate)
        {
            // A blank or whitespace name keeps the stored name, so Save(7, "  ") changes only the
            // id.
            var fileName = string.IsNullOrWhiteSpace(policyFileName)
                ? _current.PolicyFileName
                : policyFileName.Trim();
            _current = new Persisted
            {
                PolicyId = policyId is > 0 ? policyId : _current.PolicyId,
                PolicyFileName = fileName,
            };
            // Memory is updated first, so if this write fails, readers still see the new values
            // until restart, while the file keeps the old ones.
            try
            {
                File.WriteAllText(_filePath, JsonSerializer.Serialize(_current));
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "Failed to persist the air-gap policy selection to {Path}.", _filePath);
            }
        }
    }

    private sealed class Persisted
    {
        public uint? PolicyId { get; set; }
        public string? PolicyFileName { get; set; }
    }
}
