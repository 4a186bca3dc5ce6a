using ValbeLia.Protos;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Sends one event RPC to the core that serves an instance: the cluster's active member, or the
/// instance itself. A core with no connected client counts as unreachable.
/// </summary>
public sealed class SchedulerCoreConnections
{
    private readonly AtherInstanceManager instanceManager;
    private readonly ActiveCoreResolver activeCores;

    public SchedulerCoreConnections(AtherInstanceManager instanceManager, ActiveCoreResolver activeCores)
    {
        this.instanceManager = instanceManager;
        this.activeCores = activeCores;
    }

    public async Task<SchedulerCoreCallResult> CallAsync(
        long instanceId,
        Func<AudioEngineGrpcClient, Task<SchedulerCoreCallResult>> call,
        CancellationToken cancellationToken = default)
    {
        long coreId = await activeCores.CurrentActiveAsync(instanceId, cancellationToken);
        AudioEngineGrpcClient? client = instanceManager.GetClient(coreId);
        if (client == null)
        {
            return SchedulerCoreCallResult.FromTransportFailure($"core {coreId} is not connected");
        }
        return await call(client);
    }

    /// <summary>The core answered that another instance serves the event, not this one.</summary>
    public static bool ServedElsewhere(SchedulerCoreCallResult result)
        => result.Status == EventActionStatus.NotServing;
}
