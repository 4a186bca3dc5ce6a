using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf;
using Grpc.Core;
using Microsoft.EntityFrameworkCore; // nosemgrep: forbidden-using
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Security;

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
/// Records Admin as an instance's controller on the core.
/// </summary>
/// <remarks>
/// This is a convenience over the existing <c>audio_worker.AuthService/SetController</c> RPC. A
/// core that refuses the call with <c>UNAUTHENTICATED</c> or <c>PERMISSION_DENIED</c> is reported
/// as "the core needs a key", not "failed".
/// </remarks>
public sealed class CoreControllerService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly QuameniaInstanceManager _quameniaInstanceManager;
    private readonly AdminIdentityService _adminIdentity;
    private readonly Compatibility.CoreCapabilityRegistry _coreCapabilities;
    private readonly ILogger<CoreControllerService> _logger;

    /// <summary>
    /// The RPC that records the controller.
    /// </summary>
    public const string SetControllerPath = "audio_worker.AuthService/SetController";

    /// <summary>
    /// Up to this many certificate fingerprints ride along with the record.
    /// </summary>
    public const int MaxFingerprints = 8;

    public CoreControllerService(
        IServiceScopeFactory scopeFactory,
        QuameniaInstanceManager quameniaInstanceManager,
        AdminIdentityService adminIdentity,
        Compatibility.CoreCapabilityRegistry coreCapabilities,
        ILogger<CoreControllerService> logger)
    {
        _scopeFactory = scopeFactory;
        _quameniaInstanceManager = quameniaInstanceManager;
        _adminIdentity = adminIdentity;
        _coreCapabilities = coreCapabilities;
        _logger = logger;
    }

    /// <summary>
    /// Records Admin as the controller exactly when the core's record disagrees, leaves another
    /// Admin's in place, and does nothing when it already names Admin — the verify-then-write
    /// pattern, so the call is safe to repeat on every connect and reconcile.
    /// </summary>
    public Task<ControllerClaimResult> ReconcileAsync(long instanceId, CancellationToken cancellationToken)
        => RunAsync(instanceId, force: false, requireConfigured: true, cancellationToken);

    /// <summary>
    /// Records Admin as the controller. Refuses to replace another Admin's record unless
    /// <paramref name="force"/> is set, so a management tool another installation operates
    /// isn't switched out by something the operator didn't mean.
    /// </summary>
    public Task<ControllerClaimResult> ClaimAsync(long instanceId, bool force, CancellationToken cancellationToken)
        => RunAsync(instanceId, force, requireConfigured: false, cancellationToken);

    /// <summary>
    /// Deletes Admin's controllership record, returning the core to unmanaged.
    /// </summary>
    public async Task<ControllerClaimResult> ClearAsync(long instanceId, CancellationToken cancellationToken)
    {
        // Same credential reasoning as RunAsync: the clear is itself authorised by Admin's own
        // API key, so whatever identity drove the surrounding request must not survive into it.
        using var asAdmin = GrpcCaller.AsAdmin();

        var client = _quameniaInstanceManager.GetClient(instanceId);
        if (client is null)
            return new(ControllerClaimOutcome.Failed, "The instance isn't connected.");

        if (!Supported(instanceId))
            return new(ControllerClaimOutcome.Unsupported, UnsupportedMessage);

        try
        {
            var response = await client.ClearController(cancellationToken);
            if (response.Status != AudioActionStatus.Success)
                return new(ControllerClaimOutcome.Failed,
                    string.IsNullOrEmpty(response.Error) ? "The core didn't clear the record." : response.Error);

            _logger.LogInformation("Cleared the controlling Admin recorded on instance {Id}", instanceId);
            return new(ControllerClaimOutcome.Cleared);
        }
        catch (RpcException ex)
        {
            return FromRpc(ex, instanceId, nameof(client.ClearController));
        }
    }

    /// <summary>
    /// This Admin's declarations for an instance: its ID, its name, its address, its contact — and
    /// the certificate fingerprints registered for it.
    /// </summary>
    public static ControllerInfo Desired(AdminIdentitySnapshot identity, IEnumerable<string> fingerprints)
    {
        var info = new ControllerInfo
        {
            AdminId = identity.Id,
            AdminName = identity.Name ?? "",
            AdminUrl = identity.Url ?? "",
            Contact = identity.Contact ?? ""
        };
        // Fingerprints are normalized before empties are dropped and duplicates removed, so two
        // spellings of the same fingerprint count once. Take runs last, so the cap of
        // MaxFingerprints applies to distinct, non-empty values in input order; a ninth distinct
        // fingerprint is dropped.
        info.CaSha256.AddRange(
            fingerprints.Select(AdminIdentityService.NormalizeFingerprint)
                        .Where(f => f.Length > 0)
                        .Distinct()
                        .Take(MaxFingerprints));
        return info;
    }

    /// <summary>
    /// Whether a core's record already says what Admin wants it to.
    /// </summary>
    public static bool Matches(ControllerInfo? current, ControllerInfo desired)
        => current is not null
           && current.AdminId == desired.AdminId
           && current.AdminName == desired.AdminName
           && current.AdminUrl == desired.AdminUrl
           && current.Contact == desired.Contact
           && current.CaSha256.OrderBy(f => f, StringComparer.Ordinal)
                  .SequenceEqual(desired.CaSha256.OrderBy(f => f, StringComparer.Ordinal));

    /// <summary>
    /// Fingerprints of every certificate a PEM holds, in the colon-separated SHA-256 form the
    /// core's controller record uses.
    /// </summary>
    public static IEnumerable<string> FingerprintsOf(string? pem)
    {
        if (string.IsNullOrWhiteSpace(pem)) return [];

        try
        {
            var collection = new X509Certificate2Collection();
            // A newline is put after every END marker so that certificates pasted back to back
            // with no line break between them still parse as separate PEM blocks.
            collection.ImportFromPem(pem.Replace("-----END CERTIFICATE-----", "-----END CERTIFICATE-----\n"));
            // The 32-byte SHA-256 hash becomes 64 uppercase hex characters, split into pairs and
            // joined with colons, for example "AB:CD:…", 95 characters in all.
            var fingerprints = collection.Select(c => string.Join(':', Convert.ToHexString(c.GetCertHash(HashAlgorithmName.SHA256)).Chunk(2).Select(p => new string(p)))).ToList();
            // The certificates are disposed once their hashes are read, because only the
            // fingerprint strings leave this method.
            foreach (var certificate in collection) certificate.Dispose();
            return fingerprints;
        }
        catch (CryptographicException)
        {
            return [];
        }
    }

    /// <summary>
    /// Whether the core supports recording a controller. A core with no capability report, or
    /// one whose report couldn't be reflected, is taken as supporting the call.
    /// </summary>
    private bool Supported(long instanceId)
    {
        var report = _coreCapabilities.Get(instanceId);
        // Only a report that was reflected and lacks the RPC counts as unsupported. In every other
        // case the call is attempted, and an Unimplemented reply is mapped to Unsupported in
        // FromRpc.
        return report is null || !report.ReflectionAvailable || report.Supports(SetControllerPath);
    }

    private async Task<ControllerClaimResult> RunAsync(
        long instanceId,
        bool force,
        bool requireConfigured,
        CancellationToken cancellationToken)
    {
        // This claim is authorised with Admin's admin key; an identity already in scope on this
        // request must not be spent on it, so it runs as Admin.
        using var asAdmin = GrpcCaller.AsAdmin();

        // The client is checked before anything else, so a disconnected instance never touches the
        // database.
        var client = _quameniaInstanceManager.GetClient(instanceId);
        if (client is null)
            return new(ControllerClaimOutcome.Failed, "The instance isn't connected.");

        if (!Supported(instanceId))
            return new(ControllerClaimOutcome.Unsupported, UnsupportedMessage);

        List<string> fingerprints;
        bool configured;
        // The scope, and the context with it, is disposed before any RPC to the core, so no
        // database connection is held while the core is being called.
        using (var scope = _scopeFactory.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();

            // The instance's own record and every certificate fingerprint it is addressable by, read
            // up front: an instance with nothing configured is left alone when this is triggered
            // automatically.
            var instance = await db.QuameniaInstance.AsNoTracking()
                .Where(i => i.Id == instanceId)
                .Select(i => new
                {
                    i.CertificateAuthorityId,
                    i.TlsCaCertificatePem,
                    i.GrpcApiKeyId
                })
                .FirstOrDefaultAsync(cancellationToken);

            if (instance is null)
                return new(ControllerClaimOutcome.Failed, "The instance doesn't exist.");

            // A freshly built list is needed here because the authority's fingerprint is inserted
            // into it next.
            fingerprints = FingerprintsOf(instance.TlsCaCertificatePem).ToList();

            if (instance.CertificateAuthorityId is { } caId)
            {
                var caFingerprint = await db.CertificateAuthority.AsNoTracking()
                    .Where(c => c.Id == caId)
                    .Select(c => c.Sha256Fingerprint)
                    .FirstOrDefaultAsync(cancellationToken);

                if (!string.IsNullOrEmpty(caFingerprint))
                    fingerprints.Insert(0, caFingerprint);
            }

            // An API key alone counts as configured even when no fingerprint exists, so reconcile
            // still records the controller with an empty fingerprint list.
            configured = instance.CertificateAuthorityId is not null
                         || !string.IsNullOrEmpty(instance.TlsCaCertificatePem)
                         || !string.IsNullOrEmpty(instance.GrpcApiKeyId);
        }

        if (requireConfigured && !configured)
            return new(ControllerClaimOutcome.NotConfigured);

        AuthStatus status;
        try
        {
            // The current record is read before any write, which is what lets repeated reconciles
            // end as Unchanged instead of rewriting the record.
            status = await client.GetAuthStatus(cancellationToken);
        }
        catch (RpcException ex)
        {
            return FromRpc(ex, instanceId, nameof(client.GetAuthStatus));
        }

        var identity = await _adminIdentity.GetAsync(cancellationToken);
        var desired = Desired(identity, fingerprints);
        var current = status.Controller;

        // Don't take over a core another Admin manages, unless explicitly asked to. The reconcile
        // path never forces.
        var recorded = current?.AdminId ?? "";
        // An empty recorded ID means no controller is recorded, so claiming it is never treated as
        // replacing another Admin.
        var replacing = recorded.Length > 0 && recorded != identity.Id;
        if (replacing && !force)
            return new(ControllerClaimOutcome.OtherAdmin,
                $"The core records {(string.IsNullOrEmpty(current!.AdminName) ? "another BradaVik" : current.AdminName)} as its controller.");

        // This runs after the other-Admin check, so a foreign record that happens to match is
        // still reported as OtherAdmin unless force is set.
        if (Matches(current, desired))
            return new(ControllerClaimOutcome.Unchanged);

        try
        {
            var response = await client.SetController(desired, cancellationToken);
            if (response.Status != AudioActionStatus.Success)
                return new(ControllerClaimOutcome.Failed,
                    string.IsNullOrEmpty(response.Error) ? "The core didn't record this Admin." : response.Error);
        }
        catch (RpcException ex)
        {
            return FromRpc(ex, instanceId, nameof(client.SetController));
        }

        // The replaced ID is logged so that a forced takeover leaves a trace of which Admin lost
        // the record.
        _logger.LogInformation(
            "Recorded this Admin ({AdminId}) as the controller of instance {Id}{Replaced}",
            identity.Id, instanceId, replacing ? $", replacing {recorded}" : "");

        return new(ControllerClaimOutcome.Recorded);
    }

    private ControllerClaimResult FromRpc(RpcException ex, long instanceId, string call)
    {
        switch (ex.StatusCode)
        {
            // An older core without the RPC answers Unimplemented, which is reported as needing an
            // update rather than as an error.
            case StatusCode.Unimplemented:
                return new(ControllerClaimOutcome.Unsupported, UnsupportedMessage);
            case StatusCode.Unauthenticated:
            case StatusCode.PermissionDenied:
                // Refusals are expected until a key is enrolled, so they are logged only at Debug
                // to keep repeated reconciles from flooding the warnings.
                _logger.LogDebug("{Call} refused by instance {Id}: {Status}", call, instanceId, ex.StatusCode);
                return new(ControllerClaimOutcome.Refused,
                    "The core needs Admin's admin key for this. Enrol a key for Admin on this core first.");
            default:
                _logger.LogWarning("{Call} failed for instance {Id}: {Status} {Detail}", call, instanceId, ex.StatusCode, ex.Status.Detail);
                return new(ControllerClaimOutcome.Failed, $"The core returned an error: {ex.Status.Detail}");
        }
    }

    private const string UnsupportedMessage =
        "This core can't record which Admin controls it. Update the core.";
}
