/*
 * Holds three read-only maps of integer counts keyed by string (licensed, assigned and remaining),
 * each empty by default.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class RemainingQuotaDto
{
    public IReadOnlyDictionary<string, int> Licensed { get; set; } = new Dictionary<string, int>();
    public IReadOnlyDictionary<string, int> Assigned { get; set; } = new Dictionary<string, int>();
    public IReadOnlyDictionary<string, int> Remaining { get; set; } = new Dictionary<string, int>();
}
