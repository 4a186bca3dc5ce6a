using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;

namespace ValbeLia.Security;

/// <summary>
/// Process-wide tables read when authorizing gRPC calls: the auth mode of each
/// instance and the API-key credentials granted for it.
/// </summary>
public static class GrpcAccessRegistry
{
    /// <summary>Auth mode per instance, keyed by its InstanceId.</summary>
    private static readonly ConcurrentDictionary<long, GrpcAuthMode> Modes = new();

    /// <summary>Snapshot swapped atomically by <see cref="ReloadAsync"/>; keyed by
    /// AtherInstanceModel.InstanceId (the gRPC identity), not the row key.</summary>
    private static volatile Dictionary<long, List<Key>> KeysByInstance = new();

    /// <summary>
    /// Installs or removes an instance's mode. A null <paramref name="mode"/>
    /// removes the instance's entry entirely.
    /// </summary>
    /// <param name="instanceId">Target <see cref="ValbeLia.Models.AtherInstanceModel.InstanceId"/>
    /// (the gRPC identity), not the internal <c>AtherInstanceModel.Id</c>.</param>
    public static void SetMode(long instanceId, GrpcAuthMode? mode)
    {
        // The pattern unwraps the nullable, so only a non-null mode is stored.
        if (mode is { } m)
        {
            Modes[instanceId] = m;
        }
        else
        {
            // Removing an absent instance is a no-op; ModeOf then returns the enum's default
            // value.
            Modes.TryRemove(instanceId, out _);
        }
    }

    /// <param name="instanceId">See <see cref="SetMode"/> for the required identity kind.</param>
    public static GrpcAuthMode ModeOf(long instanceId) => Modes.GetValueOrDefault(instanceId);

    /// <summary>
    /// Reloads the credential table from the database. Call whenever credentials
    /// change and once at startup; never per call.
    /// </summary>
    /// <param name="context">A freshly-opened context; the caller disposes it.</param>
    /// <param name="cancellationToken">Forwarded to the query.</param>
    public static async Task ReloadAsync(AppDbContext context, CancellationToken cancellationToken = default)
    {
        // Denied, key-less and revoked entries are filtered in the query. The cast to long? lets
        // the nullable foreign key join, and access rows with a null key match no credential.
        var rows = await context.GrpcCredentialAccess.AsNoTracking()
            .Join(context.GrpcCredential.AsNoTracking(), access => access.GrpcCredentialModelId,
                credential => (long?)credential.Id, (access, credential) => new { access, credential })
            .Where(r => r.access.Allowed && r.access.ApiKey != null && r.credential.RevokedUnixMs == null)
            .Select(r => new
            {
                r.access.AtherInstanceModelId,
                r.credential.OwnerKind,
                r.credential.OwnerName,
                r.credential.Role,
                r.access.ApiKey
            })
            .ToListAsync(cancellationToken);

        // Keyed by the stored AtherInstanceModelId column, not by the row's own Id.
        // Rows with an empty key are skipped, so ApiKey is non-null below.
        KeysByInstance = rows
            .Where(r => !string.IsNullOrEmpty(r.ApiKey))
            .GroupBy(r => r.AtherInstanceModelId)
            .ToDictionary(
                g => g.Key,
                g => g.Select(r => new Key(r.OwnerKind, r.OwnerName, r.Role, r.ApiKey!)).ToList());
    }

    /// <summary>
    /// Snapshot of a credential as the registry sees it.
    /// </summary>
    /// <param name="ApiKey">The bearer secret; non-empty, since ReloadAsync skips
    /// rows without one.</param>
    private sealed record Key(
        GrpcCredentialOwnerKind OwnerKind,
        string OwnerName,
        GrpcAuthRole Role,
        string ApiKey);

    /// <summary>
    /// Resolves the current caller against an instance. Returns allowed when there
    /// is no caller or the instance's mode is None; otherwise not allowed, together
    /// with the API key of the caller's best matching credential, if any.
    /// <paramref name="instanceId"/> must be
    /// <see cref="ValbeLia.Models.AtherInstanceModel.InstanceId"/>.
    /// </summary>
    public static (bool Allowed, string? Error) ResolveForCall(long instanceId)
    {
        var caller = GrpcCaller.Current;
        // With no current caller, every check is skipped.
        if (caller is null || ModeOf(instanceId) == GrpcAuthMode.None)
        {
            return (true, null);
        }

        return (false, BestKey(instanceId, caller)?.ApiKey);
    }

    /// <summary>
    /// Throws GrpcAccessDeniedException when the instance is in access-control mode
    /// and the current caller holds no matching credential for it.
    /// </summary>
    /// <param name="instanceId">See <see cref="SetMode"/> for the required identity kind.</param>
    public static void EnsureCallerMayUse(long instanceId)
    {
        var caller = GrpcCaller.Current;
        // Only AccessControl is enforced; any other mode lets the call through.
        if (caller is null || ModeOf(instanceId) != GrpcAuthMode.AccessControl)
        {
            return;
        }

        if (BestKey(instanceId, caller) is null)
        {
            throw new GrpcAccessDeniedException($"{caller.UserName} doesn't have access to this Ather Core.");
        }
    }

    private static Key? BestKey(long instanceId, GrpcCaller caller)
    {
        // The volatile field is read once here, so a concurrent reload swaps whole tables and
        // never yields a mix of old and new lists.
        if (!KeysByInstance.TryGetValue(instanceId, out var records))
        {
            return null;
        }

        // Credentials with role None never match. Local users match by name, ignoring case; other
        // callers match through group membership. The highest role value wins, and ties keep list
        // order.
        return records
            .Where(k => k.Role != GrpcAuthRole.None
                && (caller.IsLocalUser
                    ? k.OwnerKind == GrpcCredentialOwnerKind.LocalUser
                        && string.Equals(k.OwnerName, caller.UserName, StringComparison.OrdinalIgnoreCase)
                    : k.OwnerKind == GrpcCredentialOwnerKind.LdapGroup && caller.Groups.Contains(k.OwnerName)))
            .OrderByDescending(k => k.Role)
            .FirstOrDefault();
    }
}
