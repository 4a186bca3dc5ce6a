using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Resolves a cluster's instance pair to the one core that is actually
/// addressed: the active member on a cluster, the instance itself otherwise.
/// </summary>
public sealed class ActiveCoreResolver
{
    private readonly AppDbContext db;
    private readonly IFailoverStatusSource statusSource;
    public ActiveCoreResolver(AppDbContext context, IFailoverStatusSource status)
    {
        this.db = context;
        this.statusSource = status;
    }

    /// <summary>The resolved core instance id: the cluster's active, or the
    /// instance itself when it is standalone.</summary>
    public async Task<long> CurrentActiveAsync(
        long instanceId, CancellationToken ct = default)
        => (await ResolveAsync(instanceId, ct)).ActiveInstanceId;

    /// <summary>
    /// Cluster id, name and member ids stay null unless a stored cluster record is found.
    /// </summary>
    public async Task<ActiveCore> ResolveAsync(
        long instanceId, CancellationToken ct = default)
    {
        InstanceRedundancyRole? role = await RedundancyClusterService
            .RoleOfAsync(db, instanceId, ct);
        if (role is null)
        {
            return new ActiveCore(instanceId, instanceId, null, null, null, null);
        }
        Models.RedundancyClusterModel? cluster = await db.RedundancyCluster.AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == role.ClusterId, ct);
        if (cluster is null)
        {
            // A role pointing at a cluster record that no longer exists is treated as standalone,
            // so the instance is its own core.
            return new ActiveCore(instanceId, instanceId, null, null, null, null);
        }

        // Each pair member is asked who it considers active — a core that has
        // fenced itself (it demoted because it could not see the peer, so the
        // peer was promoted) is not it, whatever the stored pointer says.
        Task<GetFailoverStatusResponse?> primaryTask =
            this.statusSource.StatusAsync(cluster.ActiveInstanceId, ct);
        // Both requests start before either is awaited, so the two members are queried at once.
        Task<GetFailoverStatusResponse?> standbyTask =
            this.statusSource.StatusAsync(cluster.StandbyInstanceId, ct);
        GetFailoverStatusResponse? primaryStatus = await primaryTask;
        GetFailoverStatusResponse? standbyStatus = await standbyTask;

        bool standbyIsActive = StandbyIsActive(primaryStatus, standbyStatus);
        long coreId = standbyIsActive ? cluster.StandbyInstanceId : cluster.ActiveInstanceId;

        return new ActiveCore(
            instanceId, coreId,
            cluster.Id, cluster.Name,
            cluster.ActiveInstanceId, cluster.StandbyInstanceId);
    }

    /// <summary>
    /// Is the standby the core the pair considers active? The pair's own word
    /// wins: the authoritative failover group's active instance, in either
    /// member's report — a core that has fenced itself (lost sight of its peer,
    /// so the peer was promoted) does not count, though the stored pointer
    /// still names it. With no group in view, fall back on a member claiming
    /// ACTIVE.
    /// </summary>
    public static bool StandbyIsActive(
        GetFailoverStatusResponse? primary, GetFailoverStatusResponse? standby)
    {
        // The failover group's own ids.
        int primaryRaft = primary?.InstanceId ?? 0;
        int standbyRaft = standby?.InstanceId ?? 0;
        // A group from either report counts if its primary is the primary's id or its standby is
        // the standby's; a 0 id from a missing reply never matches. The highest epoch wins, and on
        // a tie the primary's report, listed first, is kept.
        FailoverGroupStatus? authority = new[] { primary, standby }
            .Where(s => s is not null).SelectMany(s => s!.Groups)
            .Where(g => g.Group is not null
                        && ((primaryRaft > 0 && g.Group.PrimaryInstanceId == primaryRaft)
                            || (standbyRaft > 0 && g.Group.StandbyInstanceId == standbyRaft)))
            .MaxBy(g => g.Epoch);
        // An active id of 0 names no core, so the role claim decides instead.
        if (authority is not null && authority.ActiveInstanceId > 0)
        {
            return authority.ActiveInstanceId == authority.Group.StandbyInstanceId
                   && authority.ActiveInstanceId != authority.Group.PrimaryInstanceId;
        }
        // Only the standby's own claim is read; a missing reply, zero core id or any other role
        // keeps the stored primary.
        return standby is not null && standby.CoreId > 0
               && string.Equals(standby.Role, "ACTIVE", StringComparison.OrdinalIgnoreCase);
    }
}
