namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Quota snapshot: what the license grants per feature, what this instance already
/// uses of each, and what remains.
/// </summary>
public class RemainingQuotaDto
{
    /// <summary>
    /// Keyed by feature name; the three maps are parallel and share the same keys.
    /// </summary>
    public IReadOnlyDictionary<string, int> Licensed { get; set; } = new Dictionary<string, int>();
    public IReadOnlyDictionary<string, int> Assigned { get; set; } = new Dictionary<string, int>();
    public IReadOnlyDictionary<string, int> Remaining { get; set; } = new Dictionary<string, int>();
}
