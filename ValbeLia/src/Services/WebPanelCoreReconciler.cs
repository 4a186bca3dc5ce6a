using ValbeLia.Protos;

namespace ValbeLia.Services;

/// <summary>
/// Thin adapter from the gRPC service to IWebUserCore, so the reconciler can be driven by a fake.
/// Each action call returns only the reply's status and error text.
/// </summary>
public sealed class GrpcWebUserCore(WebUserService service) : IWebUserCore
{
    public async Task<IReadOnlyList<WebUser>> GetUsers(CancellationToken cancellationToken) =>
        (await service.GetUsers(cancellationToken)).Users;

    public async Task<IReadOnlyList<WebRole>> GetRoles(CancellationToken cancellationToken) =>
        (await service.GetRoles(cancellationToken)).Roles;

    public async Task<(WebUserActionStatus Status, string Error)> CreateUser(string userId, CancellationToken cancellationToken)
    {
        var reply = await service.CreateUser(userId, cancellationToken);
        return (reply.Status, reply.Error);
    }

    public async Task<(WebUserActionStatus Status, string Error)> DeleteUser(string userId, CancellationToken cancellationToken)
    {
        var reply = await service.DeleteUser(userId, cancellationToken);
        return (reply.Status, reply.Error);
    }

    public async Task<(WebUserActionStatus Status, string Error)> ResetUser(string userId, CancellationToken cancellationToken)
    {
        var reply = await service.ResetUser(userId, cancellationToken);
        return (reply.Status, reply.Error);
    }

    public async Task<(WebUserActionStatus Status, string Error)> UpdateUser(DesiredWebUser user, CancellationToken cancellationToken)
    {
        var reply = await service.UpdateUser(
            user.UserId, user.RoleIds, user.ForcedRoleId, user.DefaultRoleId, user.AllowEmptyPassword, user.AuthSource,
            cancellationToken);

        return (reply.Status, reply.Error);
    }

    public async Task<(WebUserActionStatus Status, string Error)> SetRoles(IReadOnlyList<WebRole> roles, CancellationToken cancellationToken)
    {
        var reply = await service.SetRoles(roles, cancellationToken);
        return (reply.Status, reply.Error);
    }

    public async Task<(WebUserActionStatus Status, string Error)> RemoveRoles(IReadOnlyList<uint> roleIds, CancellationToken cancellationToken)
    {
        var reply = await service.RemoveRoles(roleIds, cancellationToken);
        return (reply.Status, reply.Error);
    }

    /// <inheritdoc />
    public async Task<DirectoryConfig?> GetDirectoryConfig(CancellationToken cancellationToken)
    {
        // Only Unimplemented turns into null, so the reconciler can tell an older core apart from
        // a missing config. Every other RPC failure still throws to the caller.
        try
        {
            return await service.GetDirectoryConfig(cancellationToken);
        }
        catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            return null; // core predates directory sign-in
        }
    }

    /// <inheritdoc />
    public async Task<(WebUserActionStatus Status, string Error)> SetDirectoryConfig(
        DirectoryConfig config,
        CancellationToken cancellationToken)
    {
        var reply = await service.SetDirectoryConfig(config, cancellationToken);
        return (reply.Status, reply.Error);
    }
}

/// <summary>
/// Pushes one instance's desired web logins, roles and directory sign-in to its core,
/// through <see cref="IWebUserCore"/> so every call can be faked.
/// </summary>
public static class WebPanelCoreReconciler
{
    public static async Task<WebPanelReconcileResult> Reconcile(
        IWebUserCore core,
        IReadOnlyList<WebRole> roles,
        IReadOnlyList<DesiredWebUser> users,
        CancellationToken cancellationToken,
        DirectoryConfig? directory = null)
    {
        var errors = new List<string>();
        var reset = new HashSet<string>();

        // ROLES first: a board credential names one, and a freshly minted account saved
        // just before it must not sign in with no permissions yet.
        var currentRoles = (await core.GetRoles(cancellationToken)).ToDictionary(r => r.RoleId);
        // Only roles that are new or differ are sent, so an unchanged set costs no write. Roles
        // the panel dropped are removed at the very end, after no login still points at them.
        var changedRoles = roles.Where(r => !currentRoles.TryGetValue(r.RoleId, out var have) || !SameRole(have, r)).ToList();
        if (changedRoles.Count > 0)
        {
            await Apply("Set roles", core.SetRoles(changedRoles, cancellationToken));
        }

        // Then the directory — so the logins about to be written can name it. A core that
        // predates it answers Unimplemented; say so, so the operator updates that core
        // rather than reading a sync that stopped there as random.
        var directorySupported = true;
        if (directory is not null)
        {
            var current = await core.GetDirectoryConfig(cancellationToken);
            if (current is null)
            {
                directorySupported = false;
                // A core without directory support only counts as an error when something actually
                // needs it. A disabled config with only native logins passes quietly.
                if (directory.Enabled || directory.Entra is { Enabled: true } || users.Any(u => u.AuthSource != WebUserAuthSource.Local))
                {
                    errors.Add("Directory sign-in: this core doesn't support it. Update the core.");
                }
            }
            else if (!current.Equals(directory))
            {
                await Apply("Set directory sign-in", core.SetDirectoryConfig(directory, cancellationToken));
            }
        }

        // Logins are read once, before any changes. This snapshot also drives the delete pass, so
        // logins created in this run are never candidates for deletion.
        var currentUsers = (await core.GetUsers(cancellationToken)).ToDictionary(u => u.UserId);

        // Add and edit every login that should be there. When the core lacks the directory,
        // directory logins are skipped, since the core could not take them.
        foreach (var user in users)
        {
            if (!directorySupported && user.AuthSource != WebUserAuthSource.Local)
            {
                continue;
            }

            if (!currentUsers.TryGetValue(user.UserId, out var have))
            {
                var (status, error) = await core.CreateUser(user.UserId, cancellationToken);
                // An "already exists" answer is treated as success, so a create that raced another
                // sync still goes on to the update. Any other failure skips this login, so no
                // update is sent for an account that was never made.
                if (status != WebUserActionStatus.Success && !error.Contains("exist", StringComparison.OrdinalIgnoreCase))
                {
                    errors.Add($"Create {user.UserId}: {(string.IsNullOrWhiteSpace(error) ? status.ToString() : error)}");
                    continue;
                }

                // Fresh accounts count as reset without a separate ResetUser call, since creation
                // already leaves them awaiting a new password.
                if (user.Reset)
                {
                    reset.Add(user.UserId);
                }

                have = new WebUser { UserId = user.UserId };
            }
            else if (user.Reset && user.AuthSource == WebUserAuthSource.Local)
            {
                var (status, error) = await core.ResetUser(user.UserId, cancellationToken);
                if (status == WebUserActionStatus.Success)
                {
                    reset.Add(user.UserId);
                }
                else
                {
                    errors.Add($"Reset {user.UserId}: {(string.IsNullOrWhiteSpace(error) ? status.ToString() : error)}");
                }
            }

            if (!SameUser(have, user))
            {
                await Apply($"Update {user.UserId}", core.UpdateUser(user, cancellationToken));
            }
        }

        // Delete the ones that should no longer be there.
        var wanted = users.Select(u => u.UserId).ToHashSet();
        // Sorted so deletes run in a stable order between runs and the error list reads the same
        // each time.
        foreach (var userId in currentUsers.Keys.Where(id => !wanted.Contains(id)).OrderBy(id => id))
        {
            await Apply($"Delete {userId}", core.DeleteUser(userId, cancellationToken));
        }

        // Finally, drop the roles the panel removed.
        var wantedRoles = roles.Select(r => r.RoleId).ToHashSet();
        var removedRoles = currentRoles.Keys.Where(id => !wantedRoles.Contains(id)).OrderBy(id => id).ToList();
        if (removedRoles.Count > 0)
        {
            await Apply("Remove roles", core.RemoveRoles(removedRoles, cancellationToken));
        }

        // Re-read, so the caller can map what actually landed rather than what it asked for.
        var final = await core.GetUsers(cancellationToken);
        return new WebPanelReconcileResult(final, reset, errors);

        // Records a failed call's error and carries on, so one failure does not stop the rest of
        // the sync. When the core gives no error text, the status name is used instead.
        async Task Apply(string what, Task<(WebUserActionStatus Status, string Error)> call)
        {
            var (status, error) = await call;
            if (status != WebUserActionStatus.Success)
            {
                errors.Add($"{what}: {(string.IsNullOrWhiteSpace(error) ? status.ToString() : error)}");
            }
        }
    }

    /// <summary>
    /// Whether a core's role matches the panel's, comparing the party line lists
    /// regardless of order so a sync does not churn on ordering, only on content.
    /// </summary>
    public static bool SameRole(WebRole a, WebRole b) =>
        a.RoleId == b.RoleId &&
        a.Name == b.Name &&
        a.AllPartyLines == b.AllPartyLines &&
        a.HasKeys == b.HasKeys &&
        a.Pages.Equals(b.Pages) &&
        a.Keys.Equals(b.Keys) &&
        a.PartyLineIds.OrderBy(x => x).SequenceEqual(b.PartyLineIds.OrderBy(x => x));

    /// <summary>Whether a core's login already matches what the panel wants.</summary>
    public static bool SameUser(WebUser have, DesiredWebUser want) =>
        have.ForcedRoleId == want.ForcedRoleId &&
        have.DefaultRoleId == want.DefaultRoleId &&
        have.AllowEmptyPassword == want.AllowEmptyPassword &&
        have.AuthSource == want.AuthSource &&
        have.RoleIds.Distinct().OrderBy(x => x).SequenceEqual(want.RoleIds.Distinct().OrderBy(x => x));
}
