using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services;

namespace ValbeLia;

public partial class GrpcWorker : IHostedService, IDisposable
{
    /// <summary>
    /// Pushes the roles, users and directory login settings of this instance's active configuration
    /// to its core, then stores what the core reports back. Returns false when reconciliation
    /// reports errors or anything throws.
    /// </summary>
    private async Task<bool> SyncWebPanelUsers(AudioEngineGrpcClient client, long instanceId, CancellationToken token)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();

            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

            var ctx = context.AtherInstanceAudioNetworkConfiguration;

            // With no active junction, configurationId and junctionId stay null, and both the user
            // and role lists below are empty.
            var active = WebPanelSyncScope.ActiveJunction(await ctx.Where(j => j.AtherInstanceModelId == instanceId).ToListAsync(token));

            long? configurationId = active?.AudioNetworkConfigurationModelId;

            var junctionId = active?.Id;

            bool intrameshOn = configurationId is not null
                && await context.AudioNetworkConfiguration
                    .AnyAsync(c => c.Id == configurationId && c.IntrameshEnabled, token);

            // When intrameshing is on, every user of the configuration goes to every core.
            // Otherwise only users bound to no junction or to this instance's junction are sent.
            List<WebPanelUserModel> users = configurationId is null
                ? new List<WebPanelUserModel>()
                : await context.WebPanelUser
                    .Where(u =>
                        u.AudioNetworkConfigurationModelId == configurationId
                        && (intrameshOn
                            || u.AtherInstanceAudioNetworkConfigurationModelId == null
                            || u.AtherInstanceAudioNetworkConfigurationModelId == junctionId))
                    .ToListAsync(token);

            // Intrameshed roles are shared by the whole configuration. Otherwise only roles owned
            // by this instance's junction are sent.
            List<WebPanelRoleModel> roles = junctionId is null
                ? new List<WebPanelRoleModel>()
                : await context.WebPanelRole
                    .Where(r => intrameshOn
                        ? r.AudioNetworkConfigurationModelId == configurationId
                        : r.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                    .ToListAsync(token);

            var roleIdSet = roles.Select(r => r.Id).ToHashSet();

            var rolesById = roles.ToDictionary(r => r.Id);

            var userRoles = await context.WebPanelUserRole
                .Where(ur => roleIdSet.Contains(ur.WebPanelRoleId))
                .ToListAsync(token);

            var pages = await context.WebPanelRolePage
                .Where(p => roleIdSet.Contains(p.WebPanelRoleId))
                .ToListAsync(token);

            var keys = await context.WebPanelRoleKey
                .Where(k => roleIdSet.Contains(k.WebPanelRoleId))
                .AsSplitQuery()
                .Include(k => k.Targets).ThenInclude(t => t.WebPanelUser)
                .Include(k => k.Targets).ThenInclude(t => t.AudioEntity)
                .Include(k => k.Targets).ThenInclude(t => t.PartyLine)
                .ToListAsync(token);

            // Only roles that have at least one page feed the page party-line calculation.
            var pageRoleIds = pages.Select(p => p.WebPanelRoleId).Where(id => rolesById.ContainsKey(id)).ToHashSet();

            var junctionLines = await context.WebPanelRolePartyLine
                .Where(rpl => roleIdSet.Contains(rpl.WebPanelRoleId))
                .ToListAsync(token);

            var linesForPage = WebPanelSyncScope.EffectiveRolePartyLines(junctionLines, keys, pageRoleIds);

            // Non-mesh roles may reference only party lines owned by this instance's junction.
            // Lines from other junctions are dropped from partyLinesByRole.
            var instancePartyLineIdSet = junctionId is null
                ? new HashSet<long>()
                : (await context.PartyLine
                    .Where(pl => pl.AtherInstanceAudioNetworkConfigurationModelId == junctionId)
                    .Select(pl => pl.Id!.Value)
                    .ToListAsync(token)).ToHashSet();

            var partyLinesByRole = linesForPage
                .Where(rpl => instancePartyLineIdSet.Contains(rpl.PartyLineModelId))
                .GroupBy(rpl => rpl.WebPanelRoleId)
                .ToDictionary(g => g.Key, g => g.Select(rpl => rpl.PartyLineModelId).Distinct().ToList());

            IReadOnlyDictionary<long, long> partyLineIdToJunctionId = new Dictionary<long, long>();

            IReadOnlyDictionary<long, int> meshCoreIdsByJunction = new Dictionary<long, int>();

            List<WebRole> desired;

            if (intrameshOn)
            {
                // All junctions of the shared configuration are loaded, so mesh roles can
                // reference party lines that live on other instances.
                var junctions = await context.AtherInstanceAudioNetworkConfiguration
                    .Where(j => j.AudioNetworkConfigurationModelId == configurationId && j.Id != null)
                    .Select(j => new
                    {
                        Id = j.Id!.Value,
                        j.AtherInstance.Name,
                        j.AtherInstance.MeshCoreId
                    })
                    .ToListAsync(token);

                var junctionIds = junctions.Select(j => j.Id).ToHashSet();

                // Maps each party line id to the junction that owns it. AttachKeys uses this map
                // to route key targets to the right core.
                var partyLineJunctions = await context.PartyLine
                    .Where(pl => junctionIds.Contains(pl.AtherInstanceAudioNetworkConfigurationModelId))
                    .ToDictionaryAsync(pl => pl.Id!.Value, pl => pl.AtherInstanceAudioNetworkConfigurationModelId, token);

                // Junctions without a positive MeshCoreId are left out of the map, so their lines
                // have no core id to address.
                var meshCoreIds = junctions
                    .Where(j => j.MeshCoreId is > 0)
                    .ToDictionary(j => j.Id, j => j.MeshCoreId!.Value);

                var namesByJunction = junctions.ToDictionary(j => j.Id, j => j.Name);

                desired = WebPanelSyncScope.MeshRoles(
                    roles,
                    linesForPage,
                    partyLineJunctions,
                    meshCoreIds,
                    namesByJunction,
                    ToWireId);

                // In the non-mesh branch these stay empty, so AttachKeys gets no cross-instance
                // routing.
                partyLineIdToJunctionId = partyLineJunctions;
                meshCoreIdsByJunction = meshCoreIds;
            }
            else
            {
                desired = roles.Select(r => ToRole(r, partyLinesByRole)).ToList();
            }

            WebPanelSyncScope.AttachKeys(
                desired,
                roles,
                pages,
                keys,
                intrameshOn,
                partyLineIdToJunctionId,
                meshCoreIdsByJunction,
                ToWireId);

            // Only assignments to roles sent in this pass count. Assignments to out-of-scope roles
            // are ignored.
            var rolesByUserData = userRoles
                .Where(ur => rolesById.ContainsKey(ur.WebPanelRoleId))
                .ToList();
            
            var rolesByUser = rolesByUserData
                .GroupBy(ur => ur.WebPanelUserId)
                .ToDictionary(g => g.Key, g => g.Select(ur => ur.WebPanelRoleId).Distinct().ToList());
            
            // A user with several forced roles gets a single winner, chosen from role priority,
            // whether the role is shared by the mesh configuration, and role id. Users with no
            // forced role are absent from the dictionary.
            var forcedRoleByUser = rolesByUserData
                .Where(ur => ur.ForcedRole)
                .GroupBy(ur => ur.WebPanelUserId)
                .Select(g => (
                    g.Key,
                    Role: WebPanelSyncScope.ForcedWinner(
                        g,
                        ur => rolesById[ur.WebPanelRoleId].Priority,
                        ur => intrameshOn && rolesById[ur.WebPanelRoleId].AudioNetworkConfigurationModelId is not null,
                        ur => rolesById[ur.WebPanelRoleId].Id)))
                .Where(x => x.Role is not null)
                .ToDictionary(x => x.Key, x => x.Role!.Value);
            
            var defaultRoleByUser = rolesByUserData
                .Where(ur => rolesById.ContainsKey(ur.WebPanelRoleId) && ur.Default)
                .GroupBy(ur => ur.WebPanelUserId)
                .Select(g => (
                    g.Key,
                    Role: WebPanelSyncScope.ForcedWinner(
                        g,
                        ur => rolesById[ur.WebPanelRoleId].Priority,
                        ur => intrameshOn && rolesById[ur.WebPanelRoleId].AudioNetworkConfigurationModelId is not null,
                        ur => rolesById[ur.WebPanelRoleId].Id)))
                .Where(x => x.Role is not null)
                .ToDictionary(x => x.Key, x => x.Role!.Value);
            

            var userIds = users.Select(u => u.Id).ToList();

            var states = await context.WebPanelUserCoreState
                .Where(s => userIds.Contains(s.WebPanelUserId))
                .ToListAsync(token);

            // Only this instance's state rows are updated directly. The full states list is kept
            // so a reset can be cleared on every instance's row.
            var stateHere = states
                .Where(s => s.AtherInstanceModelId == instanceId)
                .ToDictionary(s => s.WebPanelUserId);

            var desiredUsers = users.Select(u => new DesiredWebUser(
                u.UserId,
                u.Name,
                Ulong(u.Hash),
                u.AuthMethod,
                ReportedRoles(u.Id, forcedRoleByUser, rolesByUser))).ToList();

            var directorySettings = await WebPanelDirectoryScope.Effective(
                context, instanceId, configurationId, intrameshOn, token);

            var directoryGroups = await context.WebPanelDirectoryGroup.AsNoTracking()
                .Where(g => roleIdSet.Contains(g.WebPanelRoleId))
                .ToListAsync(token);

            var directoryConfig = WebPanelDirectorySync.ToProto(directorySettings, directoryGroups, ToWireId);

            var result = await WebPanelCoreReconciler.Reconcile(
                new GrpcWebUserCore(client.WebUsers),
                desired,
                desiredUsers,
                token,
                directoryConfig);

            var reported = result.Users.ToDictionary(u => u.UserId);
            // Every state row reported in this pass gets the same timestamp.
            var snapshotAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            foreach (var user in users)
            {
                // The first sync of a user on this instance creates its state row.
                if (!stateHere.TryGetValue(user.Id, out var s))
                {
                    s = new WebPanelUserCoreStateModel
                    {
                        WebPanelUserId = user.Id,
                        AtherInstanceModelId = instanceId
                    };

                    context.WebPanelUserCoreState.Add(s);
                }

                if (reported.TryGetValue(user.UserId, out var live))
                {
                    s.Reported = true;
                    s.PasswordIsReset = live.PasswordIsReset;
                    // An empty reset token is stored as null, so the stored value is either null
                    // or a real token.
                    s.ResetToken = string.IsNullOrEmpty(live.ResetToken) ? null : live.ResetToken;

                    // A LastLogin of zero or below leaves the previously stored login time
                    // unchanged.
                    if (live.LastLogin > 0)
                        s.LastLoginAt = live.LastLogin;

                    s.ReportedAtUnixMs = snapshotAt;
                }

                // Only users the reconciler actually reset have their pending request cleared.
                // Other requests stay pending for the next pass.
                if (result.Reset.Contains(user.UserId))
                {
                    s.ResetRequested = false;

                    // Intrameshing duplicates apply the reset to every core.
                    if (intrameshOn)
                    {
                        foreach (var other in states.Where(o => o.WebPanelUserId == user.Id))
                            other.ResetRequested = false;
                    }
                }
            }

            // Changes are saved even when result.Ok is false, so partial reports and completed
            // resets are still recorded.
            await context.SaveChangesAsync(token);

            if (result.Ok)
            {
                _logger.LogInformation(
                    "Web panel users and roles of instance {InstanceId} match Admin ({UserCount} users, {RoleCount} roles)",
                    instanceId, desiredUsers.Count, desired.Count);
            }
            else
            {
                _logger.LogWarning(
                    "Web panel user changes on instance {InstanceId} failed: {Errors}",
                    instanceId, string.Join("; ", result.Errors));
            }

            return result.Ok;
        }
        catch (Exception ex)
        {
            // Cancellation is caught here too and also ends up as a false return.
            _logger.LogWarning(ex, "Failed to sync web panel users to instance {InstanceId}", instanceId);

            return false;
        }
    }
}
