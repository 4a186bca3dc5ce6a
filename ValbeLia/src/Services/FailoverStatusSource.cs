using System.Collections.Concurrent;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Reads a node's <see cref="GetFailoverStatusResponse"/>, with a short per-node cache.
///
/// <para>Recovery asks a node twice in close succession — the standby's readiness, then one
/// candidate's data position — and LivePartner polls on a timer besides. The short cache makes
/// the reconciling pass the controller's own action relies on see the health it reported.</para>
/// </summary>
public sealed class FailoverStatusSource : IFailoverStatusSource
{
    /// <summary>How long a node's status stays valid; long enough to span one recovery pass.</summary>
    public static readonly TimeSpan CacheFor = TimeSpan.FromSeconds(3);

    private readonly AtherInstanceManager _instances;
    private readonly TimeProvider _time;
    private readonly ILogger<FailoverStatusSource> _logger;
    /// <summary>
    /// Keyed by instance id, one entry per node, and entries are never removed. A cached null marks
    /// a node that gave no answer.
    /// </summary>
    private readonly ConcurrentDictionary<long, (DateTimeOffset At, GetFailoverStatusResponse Status)> _cache = new();

    public FailoverStatusSource(AtherInstanceManager instances, TimeProvider time,
                                ILogger<FailoverStatusSource> logger)
    {
        _instances = instances;
        _time = time;
        _logger = logger;
    }

    public async Task<GetFailoverStatusResponse?> StatusAsync(long instanceId, CancellationToken ct = default)
    {
        var now = _time.GetUtcNow();
        // Entries younger than CacheFor are returned, including a cached null. For example, an
        // entry cached at 10.0 s is served until just before 13.0 s and fetched again at 13.0 s.
        if (_cache.TryGetValue(instanceId, out var cached) && now - cached.At < CacheFor)
            return cached.Status;

        GetFailoverStatusResponse? status = null;
        var client = _instances.GetClient(instanceId);
        // A missing, dead or inoperable node is not asked. Its null is cached too, so a node that
        // recovers is seen only after the entry expires.
        if (client is not null && client.IsAlive && _instances.IsOperable(instanceId))
        {
            // Cache misses too: an unanswered node stays unanswered throughout recovery, and
            // asking again would also delay the pass around it.
            try { status = await client.Intermesh.GetFailoverStatus(ct); }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // Cancellation is not caught. It leaves before the cache write, so the next caller
                // asks again.
                _logger.LogDebug(ex, "No failover status from instance {InstanceId}.", instanceId);
            }
        }

        // Last writer wins. Concurrent misses for one node may each query it.
        _cache[instanceId] = (now, status);
        return status;
    }
}

/// <summary>What recovery, a live seal gap, or sync health needs from each node.</summary>
public interface IFailoverStatusSource
{
    /// <summary>Null when the node's mark-service didn't answer.</summary>
    Task<GetFailoverStatusResponse?> StatusAsync(long instanceId, CancellationToken ct = default);
}
