using System.Security.Cryptography.X509Certificates;
using Google.Protobuf;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Compatibility;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.Services.PanelUsers;

namespace ValbeLia.Services;

/// <summary>
/// What happened when Admin tried to make itself an instance's controller.
/// </summary>
public sealed record ControllerClaimResult(ControllerClaimOutcome Outcome, string? Error = null)
{
    /// <summary>Whether the core now records this Admin, or already did.</summary>
    public bool Success => Outcome is ControllerClaimOutcome.Recorded
        or ControllerClaimOutcome.Unchanged or ControllerClaimOutcome.Cleared;
}

/// <summary>
/// Records which Ather Admin controls a core, against the core's SetController RPC,
/// and clears that record again.
///
/// Cores that predate the call answer Unimplemented, which is reported as Unsupported rather than
/// as a failure.
/// </summary>
public sealed class CoreControllerService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly AtherInstanceManager _atherInstanceManager;
    private readonly AdminIdentityService _adminIdentity;
    private readonly CoreCapabilityRegistry _coreCapabilities;
    private readonly ILogger<CoreControllerService> _logger;
    private readonly PanelAuthKeys? _panelAuthKeys;

    public CoreControllerService(
        IServiceScopeFactory scopeFactory,
        AtherInstanceManager atherInstanceManager,
        AdminIdentityService adminIdentity,
        CoreCapabilityRegistry coreCapabilities,
        ILogger<CoreControllerService> logger,
        PanelAuthKeys? panelAuthKeys = null)
    {
        _scopeFactory = scopeFactory;
        _atherInstanceManager = atherInstanceManager;
        _adminIdentity = adminIdentity;
        _coreCapabilities = coreCapabilities;
        _logger = logger;
        _panelAuthKeys = panelAuthKeys;
    }

    /// <summary>
    /// This must match the method name the capability report lists for the core.
    /// </summary>
    public const string SetControllerPath = "audio_worker.AuthService/SetController";
    public const int MaxFingerprints = 8;
    private const string UnsupportedMessage =
        "This core can't record which Admin controls it. Update the core.";

    /// <summary>Matches on identity and the set of pinned CA fingerprints, not on whether the triple was "new".</summary>
    public Task<ControllerClaimResult> ReconcileAsync(long instanceId, CancellationToken cancellationToken)
        => RunAsync(instanceId, force: false, requireConfigured: true, cancellationToken);

    /// <summary>
    /// With requireConfigured false, this never returns NotConfigured.
    /// </summary>
    public Task<ControllerClaimResult> ClaimAsync(long instanceId, bool force, CancellationToken cancellationToken)
        => RunAsync(instanceId, force, requireConfigured: false, cancellationToken);

    private async Task<ControllerClaimResult> RunAsync(
        long instanceId,
        bool force,
        bool requireConfigured,
        CancellationToken cancellationToken)
    {
        // The scope stays open until the method returns, so every RPC below runs inside it.
        using var asAdmin = GrpcCaller.AsAdmin();

        var client = _atherInstanceManager.GetClient(instanceId);
        if (client is null)
            return new ControllerClaimResult(ControllerClaimOutcome.Failed, "The instance isn't connected.");

        if (!Supported(instanceId))
            return new ControllerClaimResult(ControllerClaimOutcome.Unsupported, UnsupportedMessage);

        string? coreCa;
        List<string> fingerprints;
        using (var scope = _scopeFactory.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var row = await db.AtherInstance.AsNoTracking()
                .Where(i => i.Id == instanceId)
                .Select(i => new
                {
                    i.CertificateAuthorityId,
                    i.TlsCaCertificatePem,
                    i.GrpcApiKeyId,
                })
                .FirstOrDefaultAsync(cancellationToken);
            // Returning here still disposes the scope and its context.
            if (row is null)
                return new ControllerClaimResult(ControllerClaimOutcome.Failed, "The instance doesn't exist.");

            // Both the installing CA and the stored TLS CA count as trust anchors.
            fingerprints = FingerprintsOf(row.TlsCaCertificatePem).ToList();
            if (row.CertificateAuthorityId is { } caId)
            {
                var fromCa = await db.CertificateAuthority.AsNoTracking()
                    .Where(c => c.Id == caId)
                    .Select(c => c.Sha256Fingerprint)
                    .FirstOrDefaultAsync(cancellationToken);
                if (!string.IsNullOrEmpty(fromCa))
                    fingerprints.Insert(0, fromCa);
            }
            // Only whether this is null matters. It is non-null when any of the three columns is
            // set, and the text itself is never read.
            coreCa = row.CertificateAuthorityId is not null
                     || !string.IsNullOrEmpty(row.TlsCaCertificatePem)
                     || !string.IsNullOrEmpty(row.GrpcApiKeyId)
                ? "known"
                : null;
        }

        // Only the reconcile sweep gives up on an instance the panel has nothing configured for.
        if (coreCa is null && requireConfigured && _panelAuthKeys is null)
            return new ControllerClaimResult(ControllerClaimOutcome.NotConfigured);

        AuthStatus status;
        try
        {
            // The current record is needed before anything is sent. Comparing against it is what
            // lets an up-to-date core be skipped.
            status = await client.GetAuthStatus(cancellationToken);
        }
        catch (RpcException ex)
        {
            return FromRpc(ex, instanceId, nameof(client.GetAuthStatus));
        }

        var identity = await _adminIdentity.GetAsync(cancellationToken);

        // The key and its endorsement travel together.
        PanelAuthMaterial? panelAuth = null;
        PanelAuthCoreSecret? coreSecret = null;
        if (_panelAuthKeys is not null)
        {
            try
            {
                panelAuth = await _panelAuthKeys.GetMaterialAsync(cancellationToken);
                // A core secret is only created once the core has reported its own ID, since it is
                // keyed by instance and core ID.
                if (!string.IsNullOrEmpty(status.CoreId))
                    coreSecret = await _panelAuthKeys.GetOrCreateCoreSecretAsync(
                        instanceId, status.CoreId, cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // A failure here doesn't abort the claim. The record is still sent without the
                // key, endorsement or secret, while cancellation still propagates.
                _logger.LogWarning(ex,
                    "Couldn't prepare the panel sign-in keys for instance {Id}", instanceId);
            }
        }
        var desired = Desired(identity, fingerprints, panelAuth, coreSecret?.Secret);

        var current = status.Controller;
        // A core with no controller record is treated the same as one with an empty admin ID.
        var currentId = current?.AdminId ?? "";

        // An empty ID means the core records no controller. This panel's own ID always passes, and
        // force lets a caller replace another Admin.
        if (currentId.Length > 0 && currentId != identity.Id && !force)
        {
            // The caller decides what to do with that: the client shows a confirm prompt,
            // the background reconcile just leaves it be.
            return new ControllerClaimResult(
                ControllerClaimOutcome.OtherAdmin,
                $"The core records {(string.IsNullOrEmpty(current?.AdminName) ? "another Ather Admin" : current!.AdminName)} as its controller.");
        }

        // Nothing is sent when the record already matches, the recorded key is endorsed by this
        // panel and no new core secret was created.
        var coreSecretCreated = coreSecret?.Created ?? false;
        // Short-circuits to true when there is no panel material, no key service or no current
        // record, so the endorsement check only runs when all three exist. With no current record,
        // Matches below already fails, so a call is still sent.
        var satisfiedAlready = panelAuth is null || _panelAuthKeys is null || current is null
            || await _panelAuthKeys.EndorsesAsync(
                current.PanelAuthPublicKey.ToByteArray(),
                current.PanelAuthKeyEndorsement.ToByteArray(),
                cancellationToken);
        // Matches ignores the endorsement and the core secret. The check above covers the
        // endorsement, and a freshly created secret forces a send so the core receives it.
        if (Matches(current, desired) && satisfiedAlready && !coreSecretCreated)
            return new ControllerClaimResult(ControllerClaimOutcome.Unchanged);

        try
        {
            var response = await client.SetController(desired, cancellationToken);
            if (response.Status != AudioActionStatus.Success)
                return new ControllerClaimResult(ControllerClaimOutcome.Failed,
                    string.IsNullOrEmpty(response.Error)
                        ? "The core didn't record this Admin."
                        : response.Error);
        }
        catch (RpcException ex)
        {
            return FromRpc(ex, instanceId, nameof(client.SetController));
        }

        _logger.LogInformation(
            "Recorded this Admin ({AdminId}) as the controller of instance {Id}{Replaced}",
            identity.Id, instanceId,
            currentId.Length > 0 && currentId != identity.Id ? $", replacing {currentId}" : "");
        return new ControllerClaimResult(ControllerClaimOutcome.Recorded);
    }

    public async Task<ControllerClaimResult> ClearAsync(long instanceId, CancellationToken cancellationToken)
    {
        using var asAdmin = GrpcCaller.AsAdmin();

        var client = _atherInstanceManager.GetClient(instanceId);
        if (client is null)
            return new ControllerClaimResult(ControllerClaimOutcome.Failed, "The instance isn't connected.");
        if (!Supported(instanceId))
            return new ControllerClaimResult(ControllerClaimOutcome.Unsupported, UnsupportedMessage);

        try
        {
            var response = await client.ClearController(cancellationToken);
            if (response.Status != AudioActionStatus.Success)
                return new ControllerClaimResult(ControllerClaimOutcome.Failed,
                    string.IsNullOrEmpty(response.Error)
                        ? "The core didn't clear the record."
                        : response.Error);
        }
        catch (RpcException ex)
        {
            return FromRpc(ex, instanceId, nameof(client.ClearController));
        }

        _logger.LogInformation("Cleared the controlling Admin recorded on instance {Id}", instanceId);
        return new ControllerClaimResult(ControllerClaimOutcome.Cleared);
    }

    public static ControllerInfo Desired(
        AdminIdentitySnapshot identity,
        IEnumerable<string> fingerprints,
        PanelAuthMaterial? panelAuth = null,
        byte[]? coreSecret = null)
    {
        // Protobuf string fields reject null, so missing identity values become empty strings.
        // They then compare equal to an unset field on the core's record.
        var desired = new ControllerInfo
        {
            AdminId = identity.Id,
            AdminName = identity.Name ?? "",
            AdminUrl = identity.Url ?? "",
            Contact = identity.Contact ?? "",
        };
        if (panelAuth is not null)
        {
            // CopyFrom copies the bytes, so later changes to the key arrays don't reach the
            // message.
            desired.PanelAuthPublicKey = ByteString.CopyFrom(panelAuth.PublicKey);
            desired.PanelAuthKeyEndorsement = ByteString.CopyFrom(panelAuth.Endorsement);
        }
        if (coreSecret is not null)
            desired.PanelAuthCoreSecret = ByteString.CopyFrom(coreSecret);

        // Fingerprints are normalized, empties dropped, duplicates removed keeping the first
        // occurrence, and the rest capped. Ten distinct inputs leave eight, in input order.
        desired.CaSha256.AddRange(fingerprints
            .Select(AdminIdentityService.NormalizeFingerprint)
            .Where(f => f.Length > 0)
            .Distinct()
            .Take(MaxFingerprints));
        return desired;
    }

    /// <summary>
    /// Compares two records without caring which order the fingerprints happen to be in.
    /// A missing current record never matches.
    /// </summary>
    public static bool Matches(ControllerInfo? current, ControllerInfo desired)
        => current is not null
           && current.AdminId == desired.AdminId
           && current.AdminName == desired.AdminName
           && current.AdminUrl == desired.AdminUrl
           && current.Contact == desired.Contact
           && current.PanelAuthPublicKey.Equals(desired.PanelAuthPublicKey)
           && current.CaSha256.OrderBy(f => f, StringComparer.Ordinal)
               .SequenceEqual(desired.CaSha256.OrderBy(f => f, StringComparer.Ordinal));

    /// <summary>
    /// The colon-separated upper-case SHA-256 of each certificate in a PEM.
    /// </summary>
    public static IEnumerable<string> FingerprintsOf(string? pem)
    {
        if (string.IsNullOrWhiteSpace(pem)) return Array.Empty<string>();
        try
        {
            var collection = new X509Certificate2Collection();
            // Two PEM blocks with no line break between them would otherwise be read as one.
            collection.ImportFromPem(pem.Replace("-----END CERTIFICATE-----", "-----END CERTIFICATE-----\n"));
            // Each 32-byte SHA-256 becomes 64 hex digits in 32 pairs joined by colons, 95
            // characters in all.
            var fingerprints = collection.Select(c =>
                string.Join(':', Convert.ToHexString(c.GetCertHash(System.Security.Cryptography.HashAlgorithmName.SHA256))
                    .Chunk(2).Select(p => new string(p)))).ToList();
            // ToList above has already taken every hash, so disposing the certificates here can't
            // affect the returned strings.
            foreach (var c in collection) c.Dispose();
            return fingerprints;
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            // A PEM that fails to parse yields no fingerprints instead of stopping the claim.
            return Array.Empty<string>();
        }
    }

    private bool Supported(long instanceId)
    {
        // Without a report, or without reflection on the core, support can't be ruled out;
        // the call itself then answers Unimplemented if it isn't there.
        var report = _coreCapabilities.Get(instanceId);
        // Only a report made with reflection that lacks the path rules support out. Then
        // Unsupported is returned before any call.
        return report is null || !report.ReflectionAvailable || report.Supports(SetControllerPath);
    }

    /// <summary>
    /// Maps a failed call onto a claim result: Unimplemented means unsupported, a refused
    /// credential means the core needs Admin's key, and anything else is a failure.
    /// </summary>
    private ControllerClaimResult FromRpc(RpcException ex, long instanceId, string call)
    {
        switch (ex.StatusCode)
        {
            case StatusCode.Unimplemented:
                return new ControllerClaimResult(ControllerClaimOutcome.Unsupported, UnsupportedMessage);
            case StatusCode.PermissionDenied:
            case StatusCode.Unauthenticated:
                _logger.LogDebug("{Call} refused by instance {Id}: {Status}", call, instanceId, ex.StatusCode);
                return new ControllerClaimResult(ControllerClaimOutcome.Refused,
                    "The core needs Admin's admin key for this. Enrol a key for Admin on this core first.");
            default:
                _logger.LogWarning("{Call} failed for instance {Id}: {Status} {Detail}",
                    call, instanceId, ex.StatusCode, ex.Status.Detail);
                return new ControllerClaimResult(ControllerClaimOutcome.Failed,
                    "The core returned an error: " + ex.Status.Detail);
        }
    }
}
