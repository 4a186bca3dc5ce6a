using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using GrpcAuthMode = ValbeLia.Models.Enums.GrpcAuthMode;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// Manages who may call one instance's core. It holds the Admin key (enrolling a
/// rotated one) and connects as Admin to set the access mode or apply it to every
/// stored credential.
///
/// Nothing here assumes the change happened: a call returns after the core
/// acknowledges.
/// </summary>
public sealed class CoreGrpcAuthService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly AtherInstanceManager _quameniaInstanceManager;
    private readonly AdminIdentityService _adminIdentity;
    private readonly CoreControllerService _coreController;
    private readonly GrpcCredentialProvisioner _credentialProvisioner;
    private readonly ILogger<CoreGrpcAuthService> _logger;

    public CoreGrpcAuthService(
        IServiceScopeFactory scopeFactory,
        AtherInstanceManager quameniaInstanceManager,
        AdminIdentityService adminIdentity,
        CoreControllerService coreController,
        GrpcCredentialProvisioner credentialProvisioner,
        ILogger<CoreGrpcAuthService> logger)
    {
        _scopeFactory = scopeFactory;
        _quameniaInstanceManager = quameniaInstanceManager;
        _adminIdentity = adminIdentity;
        _coreController = coreController;
        _credentialProvisioner = credentialProvisioner;
        _logger = logger;
    }

    /// <summary>
    /// Whether the core turned the key Admin offered back as their own identity.
    /// The kind and role are checked as well as the id.
    /// </summary>
    public static bool IsAdminKey(CoreAuthStatusDto status, string? adminKeyId)
    {
        GrpcAuthPrincipalDto? caller = status.Caller;
        // An empty or missing id never matches, even when the core reports an empty caller id.
        return caller is not null &&
               caller.Kind == GrpcAuthPrincipalKind.ApiKey &&
               caller.Role == GrpcAuthRole.Admin &&
               !string.IsNullOrEmpty(adminKeyId) &&
               caller.Id == adminKeyId;
    }

    /// <summary>
    /// Creates a fresh Admin key on the instance and stores it. The previous one
    /// is only revoked once the new one has been stored.
    /// </summary>
    public async Task<CoreGrpcAuthResult> EnrollAdminKeyAsync(long instanceId, CancellationToken cancellationToken)
    {
        // Held until the method returns, so every core call below is made as Admin.
        using var asAdmin = GrpcCaller.AsAdmin();

        using var scope = _scopeFactory.CreateScope();
        AppDbContext context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        // Throws before any key is created on the core, so a missing row leaves the core
        // untouched.
        AtherInstanceModel instance = await context.AtherInstance.FirstOrDefaultAsync(i => i.Id == instanceId, cancellationToken)
            ?? throw new InvalidOperationException("The instance doesn't exist.");

        AudioEngineGrpcClient client = _quameniaInstanceManager.GetClient(instanceId)
            ?? throw new InvalidOperationException("The instance isn't connected.");

        // The key is named for the machine that keeps it, so the core's listing says
        // which one it was handed to.
        AdminIdentitySnapshot identity = await _adminIdentity.GetAsync(cancellationToken);
        CreateApiKeyResponse created = await client.CreateApiKey(identity.KeyName, AuthRole.Admin, 0, cancellationToken: cancellationToken);
        // On failure the stored key is left as it was and stays the one in use.
        if (created.Status != AudioActionStatus.Success || string.IsNullOrEmpty(created.ApiKey))
        {
            return new CoreGrpcAuthResult(false, string.IsNullOrEmpty(created.Error) ? "The core didn't create a key." : created.Error);
        }

        // Captured before the overwrite because the revoke below needs the old id.
        string? previousKeyId = instance.GrpcApiKeyId;
        instance.GrpcApiKey = created.ApiKey;
        // If the core sends no key info, the stored id becomes null and IsAdminKey then reports
        // false for this key.
        instance.GrpcApiKeyId = created.Info?.Id;
        // Saved before the revoke: if the save failed after a revoke, the stored key would be one
        // the core no longer accepts.
        await context.SaveChangesAsync(cancellationToken);

        // Point the local connection at the new key before the next call.
        CoreTrust.Set(instanceId, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);
        _logger.LogInformation("Enrolled gRPC API key {KeyId} for Admin on instance {Id}", instance.GrpcApiKeyId, instanceId);

        // Best effort.
        if (!string.IsNullOrEmpty(previousKeyId) && previousKeyId != instance.GrpcApiKeyId)
        {
            try
            {
                // A failure is only logged, and the old key may stay valid on the core. Enrollment
                // still reports success.
                await client.RevokeApiKey(previousKeyId, cancellationToken);
            }
            catch (Exception exception)
            {
                _logger.LogWarning(exception, "Could not revoke Admin's previous gRPC API key {KeyId} on instance {Id}", previousKeyId, instanceId);
            }
        }

        // Runs only after the new key is stored and the connection points at it.
        await _coreController.ClaimAsync(instanceId, force: false, cancellationToken: cancellationToken);

        return new CoreGrpcAuthResult(true, null);
    }

    /// <summary>Whether a connection presented Admin's own key.</summary>
    public async Task<bool> AdminKeyAcceptedAsync(long instanceId, CancellationToken cancellationToken)
    {
        using var asAdmin = GrpcCaller.AsAdmin();

        string? keyId;
        using (var scope = _scopeFactory.CreateScope())
        {
            keyId = await scope.ServiceProvider.GetRequiredService<AppDbContext>().AtherInstance
                .AsNoTracking().Where(i => i.Id == instanceId).Select(i => i.GrpcApiKeyId).FirstOrDefaultAsync(cancellationToken);
        }

        AudioEngineGrpcClient? client = _quameniaInstanceManager.GetClient(instanceId);
        // Returns false without a core call when the instance isn't connected or no key id is
        // stored.
        if (client is null || string.IsNullOrEmpty(keyId)) return false;

        AuthStatus status = await client.GetAuthStatus(cancellationToken);
        return IsAdminKey(status.ToDto(), keyId);
    }

    /// <summary>
    /// Sets the access mode, and with AllowAllCredentials also brings every stored
    /// credential's permissions in line.
    /// </summary>
    public async Task<CoreGrpcAuthResult> SetModeAsync(
        long instanceId,
        GrpcAuthMode mode,
        bool? allowAllCredentials,
        CancellationToken cancellationToken)
    {
        using var asAdmin = GrpcCaller.AsAdmin();

        AudioEngineGrpcClient client = _quameniaInstanceManager.GetClient(instanceId)
            ?? throw new InvalidOperationException("The instance isn't connected.");

        // The core is changed first, so a refusal leaves nothing recorded locally.
        SetAuthModeResponse modeResponse = await client.SetAuthMode((ValbeLia.Protos.GrpcAuthMode)mode, cancellationToken);
        if (modeResponse.Status != AudioActionStatus.Success)
        {
            return new CoreGrpcAuthResult(false,
                string.IsNullOrEmpty(modeResponse.Error) ? "The core refused the change." : modeResponse.Error);
        }

        _logger.LogInformation("Set gRPC auth mode of instance {Id} to {Mode}", instanceId, mode);

        // Recorded as applied rather than checked on the core.
        GrpcAccessRegistry.SetMode(instanceId, mode);

        // Null leaves stored credentials as they are. True or false is applied to every one of
        // them.
        if (allowAllCredentials is bool all)
        {
            using (var scope = _scopeFactory.CreateScope())
            {
                await GrpcCredentialProvisioner.SetAllCredentialsAsync(
                    scope.ServiceProvider.GetRequiredService<AppDbContext>(),
                    instanceId, all, cancellationToken);
            }
        }

        string? notice = null;
        // In Off mode no credential keys are created and no claim is made.
        if (mode != GrpcAuthMode.Off)
        {
            GrpcCredentialProvisioner.SyncResult sync = await _credentialProvisioner.SyncInstanceAsync(instanceId, cancellationToken);
            if (sync.Failed > 0)
            {
                // Failed keys don't turn the result into a failure. They only come back as a
                // notice.
                notice = $"The mode changed, but {sync.Failed} credential key(s) couldn't be created on the core. See Certificates > Access.";
            }

            await _coreController.ClaimAsync(instanceId, force: false, cancellationToken: cancellationToken);
        }

        return new CoreGrpcAuthResult(true, notice);
    }
}

/// <summary>The outcome of changing who may call a core's gRPC server.</summary>
/// <param name="Success">Whether the core acknowledged the change.</param>
/// <param name="Error">A short note to show, either the one the core gave or one worth flagging on success.</param>
public sealed record CoreGrpcAuthResult(
    bool Success,
    string? Error);
