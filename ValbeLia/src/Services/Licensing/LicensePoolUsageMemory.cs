using System.Collections.Concurrent;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// What was being refused the last time a core was looked at, so that we only react to a refusal that is
/// new rather than to one the core has been reporting for the rest of the day.
/// </summary>
public sealed class LicensePoolUsageMemory
{
    /// <summary>
    /// Keyed per core and per item, so refusals of one item never count toward another.
    /// </summary>
    private readonly ConcurrentDictionary<(long InstanceId, string Item), ulong> _refused = new();

    /// <summary>
    /// True when the core has been refused <b>more</b> than it was at its previous sweep — which is
    /// what says it has outgrown its share. The first sweep of a core only sets the baseline. Remembers
    /// the new total, so the same refusal is acted on once and not again every minute.
    /// </summary>
    public bool RefusedSince(long instanceId, string item, ulong total)
    {
        var key = (instanceId, item);
        // The baseline is stored even when it is lower than before, so a counter that resets is
        // only compared against its own new value next time.
        var grew = _refused.TryGetValue(key, out var previous) && total > previous;
        _refused[key] = total;
        return grew;
    }
}
