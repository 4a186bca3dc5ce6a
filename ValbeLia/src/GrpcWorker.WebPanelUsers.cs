/*
 * Brings the web panel users and roles on one audio engine instance in line with the database,
 * then records what the instance reported back. It opens its own DI scope for a database context
 * and finds the instance's active junction. From that junction it builds a snapshot of users and
 * roles, and adds all directory servers plus the directory groups tied to the snapshot's roles.
 * WebPanelCoreReconciler applies these through the client's WebUsers service. Each reported user
 * then updates a per-instance state row, which is saved before the outcome is logged and returned
 * as a bool, with any exception turned into false.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.Services.PanelUsers;

namespace ValbeLia;

public partial class GrpcWorker : IHostedService, IDisposable
{
    private async Task<bool> SyncWebPanelUsers(AudioEngineGrpcClient client, long instanceId, CancellationToken token)
    {
        try
        {
            // The scope owns the DbContext, so both are disposed when the method returns.
            using var scope = _scopeFactory.CreateScope();

            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

            var ctx = context.AtherInstanceAudioNetworkConfiguration;

            // With no active junction, both the user and role lists below are empty.
            var active = WebPanelSyncScope.ActiveJunction(await ctx.Where(j => j.AtherInstanceModelId == instanceId).ToListAsync(token));

            var snapshot = active?.Id is long junctionId
                ? await PanelUserSnapshot.BuildAsync(context, junctionId, token)
                : null;

            List<WebRole> desired = snapshot?.Roles ?? [];

            List<WebUser> users = snapshot?.Users ?? [];

            var roleIdSet = snapshot?.Scope.RoleIds ?? [];

            // A user still waiting to set a password is reset on the core as well.
            var desiredUsers = users.Select(u => new DesiredWebUser(
                u.UserId,
                u.RoleIds.ToList(),
                u.ForcedRoleId,
                u.AllowEmptyPassword,
                u.PasswordIsReset,
                u.DefaultRoleId,
                u.AuthSource)).ToList();

            var directoryServers = await context.DirectoryServer.AsNoTracking().ToListAsync(token);

            // Only groups whose role is in the snapshot's scope are sent, while directory servers
            // are sent unfiltered.
            var directoryGroups = await context.WebPanelDirectoryGroup.AsNoTracking()
                .Where(g => roleIdSet.Contains(g.WebPanelRoleId))
                .ToListAsync(token);

            var directoryConfig = WebPanelDirectorySync.ToProto(directoryServers, directoryGroups, PanelUserSnapshot.WireId, true);

            var result = await WebPanelCoreReconciler.Reconcile(
                new GrpcWebUserCore(client.WebUsers),
                desired,
                desiredUsers,
                token,
                directoryConfig);

            // If two reported users share a UserId, ToDictionary throws and the catch below
            // returns false before anything is saved.
            var reported = result.Users.ToDictionary(u => u.UserId);
            // One timestamp is taken so every user reported in this pass gets the same
            // ReportedAtUnixMs.
            var snapshotAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            var stateHere = await context.WebPanelUserCoreState
                .Where(s => s.AtherInstanceModelId == instanceId)
                .ToDictionaryAsync(s => s.PanelUserId, token);

            foreach (var user in users)
            {
                // A UserUuid that is not a valid Guid throws here and ends the whole sync as a
                // failure.
                var panelUserId = Guid.Parse(user.UserUuid);

                // Users without a state row get a new one; existing rows for users no longer in
                // the snapshot are left as they are.
                if (!stateHere.TryGetValue(panelUserId, out var s))
                {
                    s = new WebPanelUserCoreStateModel
                    {
                        PanelUserId = panelUserId,
                        AtherInstanceModelId = instanceId
                    };

                    context.WebPanelUserCoreState.Add(s);
                }

                // A user the core did not report keeps its row unchanged, apart from being created
                // if new.
                if (reported.TryGetValue(user.UserId, out var live))
                {
                    s.Reported = true;

                    // A LastLogin of zero or less keeps the previously stored login time rather
                    // than clearing it.
                    if (live.LastLogin > 0)
                        s.LastLoginAt = live.LastLogin;

                    s.ReportedAtUnixMs = snapshotAt;
                }
            }

            // Changes are saved even when result.Ok is false, so partial reports are still
            // recorded.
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
            _logger.LogWarning(ex, "Failed to sync web panel users to instance {InstanceId}", instanceId);

            return false;
        }
    }
}
