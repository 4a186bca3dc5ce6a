using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Security;

namespace ValbeLia.Services;

/// <summary>
/// Keeps the API keys of the gRPC credentials on the cores in line with the grant table: an
/// allowed grant of a live credential gets a key created on its core, a grant that is no longer
/// allowed, or whose credential was revoked, has its key revoked there.
/// </summary>
public sealed class GrpcCredentialProvisioner(
    IServiceScopeFactory scopeFactory,
    AtherInstanceManager instances,
    ILogger<GrpcCredentialProvisioner> logger)
{
    /// <summary>What one sync of an instance did.</summary>
    public sealed record SyncResult(long InstanceId, bool Reachable, int Provisioned, int Revoked, int Failed, string? Error);

    /// <summary>Gives a credential an allowed grant on every instance that has none for it yet.</summary>
    public static async Task GrantAllInstancesAsync(AppDbContext context, long credentialId, CancellationToken cancellationToken = default)
    {
        var granted = await context.GrpcCredentialAccess.Where(a => a.GrpcCredentialModelId == credentialId)
            .Select(a => a.AtherInstanceModelId).ToListAsync(cancellationToken);
        var instanceIds = await context.AtherInstance.Where(i => i.Id != null).Select(i => i.Id!.Value).ToListAsync(cancellationToken);
        foreach (var instanceId in instanceIds.Except(granted))
            context.GrpcCredentialAccess.Add(new GrpcCredentialAccessModel
            {
                GrpcCredentialModelId = credentialId,
                AtherInstanceModelId = instanceId,
                Allowed = true
            });
        await context.SaveChangesAsync(cancellationToken);
    }

    /// <summary>Allows or disallows every live credential on one instance, adding the grants that are missing.</summary>
    public static async Task SetAllCredentialsAsync(AppDbContext context, long instanceId, bool allowAll, CancellationToken cancellationToken = default)
    {
        var credentialIds = await context.GrpcCredential.Where(c => c.RevokedUnixMs == null && c.Id != null)
            .Select(c => c.Id!.Value).ToListAsync(cancellationToken);
        var grants = await context.GrpcCredentialAccess.Where(a => a.AtherInstanceModelId == instanceId).ToListAsync(cancellationToken);
        foreach (var grant in grants.Where(g => credentialIds.Contains(g.GrpcCredentialModelId)))
            grant.Allowed = allowAll;
        foreach (var credentialId in credentialIds.Except(grants.Select(g => g.GrpcCredentialModelId)))
            context.GrpcCredentialAccess.Add(new GrpcCredentialAccessModel
            {
                GrpcCredentialModelId = credentialId,
                AtherInstanceModelId = instanceId,
                Allowed = allowAll
            });
        await context.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Creates the missing keys and revokes the withdrawn ones on one instance's core, records
    /// the outcome on each grant and reloads the registry the interceptor reads.
    /// </summary>
    public async Task<SyncResult> SyncInstanceAsync(long instanceId, CancellationToken cancellationToken = default)
    {
        var client = instances.GetClient(instanceId);
        if (client is null || !client.IsAlive)
            return new SyncResult(instanceId, false, 0, 0, 0, "The instance isn't connected.");

        using var scope = scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var grants = await context.GrpcCredentialAccess
            .Where(a => a.AtherInstanceModelId == instanceId)
            .Join(context.GrpcCredential, a => a.GrpcCredentialModelId, c => (long?)c.Id, (access, credential) => new { access, credential })
            .ToListAsync(cancellationToken);

        int provisioned = 0, revoked = 0, failed = 0;
        foreach (var grant in grants)
        {
            var access = grant.access;
            var wanted = access.Allowed && grant.credential.RevokedUnixMs == null;
            try
            {
                if (wanted && access.ApiKey is null)
                {
                    var created = await client.CreateApiKey(grant.credential.OwnerName, (AuthRole)grant.credential.Role, 0, cancellationToken);
                    if (created.Status != AudioActionStatus.Success || string.IsNullOrEmpty(created.ApiKey))
                    {
                        access.LastError = string.IsNullOrEmpty(created.Error) ? "The core didn't create a key." : created.Error;
                        failed++;
                        continue;
                    }
                    access.ApiKey = created.ApiKey;
                    access.ApiKeyId = created.Info?.Id;
                    access.ProvisionedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    access.LastError = null;
                    provisioned++;
                }
                else if (!wanted && access.ApiKeyId is not null)
                {
                    var response = await client.RevokeApiKey(access.ApiKeyId, cancellationToken);
                    if (response.Status != AudioActionStatus.Success)
                    {
                        access.LastError = "The core didn't revoke the key.";
                        failed++;
                        continue;
                    }
                    access.ApiKey = null;
                    access.ApiKeyId = null;
                    access.ProvisionedUnixMs = null;
                    access.LastError = null;
                    revoked++;
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                logger.LogWarning(ex, "Could not sync gRPC credential {CredentialId} on instance {InstanceId}", grant.credential.Id, instanceId);
                access.LastError = ex.Message;
                failed++;
            }
        }

        await context.SaveChangesAsync(cancellationToken);
        await GrpcAccessRegistry.ReloadAsync(context, cancellationToken);
        return new SyncResult(instanceId, true, provisioned, revoked, failed, null);
    }
}
