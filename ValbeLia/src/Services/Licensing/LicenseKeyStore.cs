/*
 * Keeps the applied license key and product key in memory, loading each at construction from its
 * own file in the data directory. The setters trim each value, update it under one lock and then
 * write its file, or delete the file when the value is null. Read and write failures are logged
 * and not thrown, so the value in memory can differ from the file.
 */
namespace ValbeLia.Services.Licensing;

/// <summary>
/// The license key and product key the operator has applied, persisted in the data directory.
/// </summary>
public sealed class LicenseKeyStore
{
    private readonly string _filePath;
    private readonly string _productKeyFilePath;
    private readonly ILogger<LicenseKeyStore>? _logger;
    private string? _current;
    private string? _currentProductKey;
    /// <summary>
    /// One lock guards both keys and their file writes.
    /// </summary>
    private readonly object _gate = new();

    public LicenseKeyStore(string dataDirectory, IConfiguration configuration, ILogger<LicenseKeyStore>? logger = null)
    {
        this._logger = logger;
        this._filePath = Path.Combine(dataDirectory, "license-key.txt");
        this._productKeyFilePath = Path.Combine(dataDirectory, "product-key.txt");
        // A persisted file wins over configuration; the product key has no configuration fallback.
        _current = ReadPersisted(this._filePath, "license key") ?? configuration["LicenseSpring:LicenseKey"];
        _currentProductKey = ReadPersisted(this._productKeyFilePath, "product key");
    }

    public string? Current
    {
        get { lock (this._gate) { return _current; } }
    }

    public string? CurrentProductKey
    {
        get { lock (this._gate) { return _currentProductKey; } }
    }

    public void Set(string? key)
    {
        var normalized = Normalize(key);
        lock (this._gate)
        {
            _current = normalized;
            // Writing inside the lock keeps the file writes in the same order as the in-memory
            // updates.
            Persist(this._filePath, normalized, "license key");
        }
    }

    public void SetProductKey(string? productKey)
    {
        var normalized = Normalize(productKey);
        lock (this._gate)
        {
            _currentProductKey = normalized;
            Persist(this._productKeyFilePath, normalized, "product key");
        }
    }

    /// <summary>
    /// Blank input becomes null, and "  abc \n" becomes "abc".
    /// </summary>
    private static string? Normalize(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value.Trim();

    private string? ReadPersisted(string path, string description)
    {
        try
        {
            if (File.Exists(path))
            {
                return Normalize(File.ReadAllText(path));
            }
        }
        catch (Exception ex)
        {
            this._logger?.LogWarning(ex, "Failed to read persisted {Description} from {Path}.", description, path);
        }

        return null;
    }

    private void Persist(string path, string? value, string description)
    {
        try
        {
            if (value == null)
            {
                // Clearing deletes the file, so the next start reads nothing and the license key
                // falls back to configuration.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            else
            {
                File.WriteAllText(path, value);
            }
        }
        catch (Exception ex)
        {
            // The new value still holds in memory until restart.
            this._logger?.LogWarning(ex, "Failed to persist {Description} to {Path}.", description, path);
        }
    }
}
