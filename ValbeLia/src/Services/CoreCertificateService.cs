using System.Net;
using System.Security.Cryptography;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using System.Threading.Channels;
using ValbeLia.ChannelModels;
using ValbeLia.Security;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

/// <summary>
/// Puts an instance's gRPC certificate under a CA — either the core's own,
/// where the core generates the certificate itself, or one this installation
/// holds the key for, where the core's signing request is signed here and the
/// result handed over.
/// </summary>
public sealed class CoreCertificateService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly AtherInstanceManager _atherInstanceManager;
    private readonly ILogger<CoreCertificateService> _logger;
    private readonly ChannelWriter<AtherInstanceControllerToGrpcWorker> _workers;

    public CoreCertificateService(
        IServiceScopeFactory scopeFactory,
        AtherInstanceManager atherInstanceManager,
        ILogger<CoreCertificateService> logger,
        ChannelWriter<AtherInstanceControllerToGrpcWorker> workers)
    {
        _scopeFactory = scopeFactory;
        _atherInstanceManager = atherInstanceManager;
        _logger = logger;
        _workers = workers;
    }

    /// <param name="caId">
    /// A CA whose key this installation holds, or null for the core's own.
    /// </param>
    /// <param name="extraDnsNames">
    /// Names added to the certificate besides the host of the core's address.
    /// </param>
    public async Task<CertificateActionResultDto> ApplyCaAsync(
        long instanceId,
        long? caId,
        int validityDays,
        IEnumerable<string>? extraDnsNames,
        IEnumerable<string>? extraIpAddresses,
        CancellationToken cancellationToken)
    {
        // Core calls run with admin rights for the whole method, and the scope ends when the
        // method returns.
        using var asAdmin = Security.GrpcCaller.AsAdmin();

        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var instance = await db.AtherInstance.FirstOrDefaultAsync(
            i => i.Id == instanceId, cancellationToken);
        if (instance is null)
        {
            return Fail("The instance doesn't exist.");
        }
        var client = _atherInstanceManager.GetClient(instanceId);
        if (client is null)
        {
            return Fail("The instance isn't connected.");
        }

        var dnsNames = Clean(extraDnsNames);
        var ipAddresses = Clean(extraIpAddresses);
        // The core's own host is always on the certificate, filed as an IP address or a DNS name
        // by its form (an IPv6 host without brackets or scope); an unparseable address adds nothing.
        if (Uri.TryCreate(instance.GrpcUri, UriKind.Absolute, out var coreUri))
        {
            var coreHost = Networking.HostAddress.CertificateHost(coreUri);
            (IPAddress.TryParse(coreHost, out _) ? ipAddresses : dnsNames)
                .Add(coreHost);
        }

        try
        {
            CertificateActionResponse response;
            string? caPem;
            if (caId is null)
            {
                // Math.Max keeps a negative validity from wrapping to a huge unsigned value; -5
                // becomes 0.
                response = await client.GenerateCertificates(
                    "", dnsNames.Distinct(), ipAddresses.Distinct(),
                    (uint)Math.Max(0, validityDays), false, cancellationToken,
                    restartIfNeeded: true);
                caPem = response.CaCertificatePem;
            }
            else
            {
                var ca = await db.CertificateAuthority.AsNoTracking()
                    .FirstOrDefaultAsync(c => c.Id == caId, cancellationToken);
                if (ca is null)
                {
                    return Fail("That CA doesn't exist.");
                }
                if (!ca.AdminIsCa)
                {
                    return Fail($"Admin doesn't hold the key for {ca.Name}, so it can't " +
                        "issue the core's certificate. Upload a certificate " +
                        $"{ca.Name} issued instead.");
                }

                // The names already on the core's certificate are kept, and
                // the requested ones added to them.
                var status = await client.GetCertificateStatus(cancellationToken);
                if (status.Certificate is not null)
                {
                    dnsNames.AddRange(status.Certificate.DnsNames);
                    ipAddresses.AddRange(status.Certificate.IpAddresses);
                }
                dnsNames.Add("localhost");
                ipAddresses.Add("127.0.0.1");
                ipAddresses.Add(instance.AudioInterfaceAddress);
                ipAddresses.Add(instance.PtpInterfaceAddress);
                // The first name other than localhost becomes the common name, so a host from the
                // core's address, added first, wins over names carried over from the existing
                // certificate.
                var commonName = dnsNames.FirstOrDefault(n => n != "localhost")
                                 ?? instance.Name;
                // Interface addresses may be empty or malformed, so only parseable addresses reach
                // the signing request.
                var distinctIps = ipAddresses
                    .Where(ip => IPAddress.TryParse(ip, out _))
                    .Distinct().ToList();
                CreateSigningRequestResponse? signingRequest = null;
                try
                {
                    signingRequest = await client.CreateSigningRequest(
                        commonName, dnsNames.Distinct(), distinctIps,
                        cancellationToken);
                }
                catch (RpcException ex)
                    when (ex.StatusCode == StatusCode.Unimplemented)
                {
                    // An older core has no CreateSigningRequest, so Admin
                    // makes the pair for it below.
                    signingRequest = null;
                }

                // A null request means only that the core lacks the call, so Admin makes the key
                // pair here and sends it together with the certificate.
                if (signingRequest is null)
                {
                    _logger.LogInformation(
                        "Instance {InstanceId} can't create a signing request; " +
                        "sending it a key made by Admin", instanceId);
                    var pair = CertificateIssuer.IssueServer(
                        ca.CertificatePem, ca.PrivateKeyPem, commonName,
                        dnsNames, distinctIps, validityDays);
                    response = await client.InstallCertificates(
                        pair.CertificatePem, pair.PrivateKeyPem,
                        ca.CertificatePem, cancellationToken,
                        restartIfNeeded: true);
                }
                else
                {
                    if (signingRequest.Status !=
                        AudioActionStatus.Success)
                    {
                        return Fail(string.IsNullOrEmpty(signingRequest.Error)
                            ? "The core couldn't create a signing request."
                            : signingRequest.Error);
                    }

                    // Only argument and cryptographic failures are turned into a readable message;
                    // anything else falls through to the outer catch.
                    SignedCertificate signed;
                    try
                    {
                        signed = CertificateIssuer.SignServerRequest(
                            ca.CertificatePem, ca.PrivateKeyPem,
                            signingRequest.CsrPem, signingRequest.CoreUri,
                            validityDays);
                    }
                    catch (Exception ex)
                        when (ex is ArgumentException or CryptographicException)
                    {
                        return Fail(
                            $"Admin couldn't sign the core's request: {ex.Message}");
                    }

                    // The private key stays on the core, so an empty key is sent along with the
                    // signed certificate.
                    response = await client.InstallCertificates(
                        signed.CertificatePem, "", ca.CertificatePem,
                        cancellationToken, restartIfNeeded: true);
                }
                caPem = ca.CertificatePem;
            }

            // The trust record changes only on a reported success with a CA certificate in hand; a
            // core-generated result with an empty CA leaves the stored trust as it was.
            if (response.Status == AudioActionStatus.Success &&
                !string.IsNullOrEmpty(caPem))
            {
                // A core that still has to restart its gRPC side keeps both
                // CAs trusted for now; otherwise only the new one is kept.
                var stillTrustsOldCa = response.CertificateStatus?.RestartRequired
                    .Any(r => r.Contains("grpc", StringComparison.OrdinalIgnoreCase))
                    == true;
                // The new CA goes first and the old one is appended after it, so both stay trusted
                // until the gRPC side restarts; the old one is not appended a second time when the
                // two are identical.
                instance.TlsCaCertificatePem = stillTrustsOldCa &&
                    !string.IsNullOrWhiteSpace(instance.TlsCaCertificatePem) &&
                    instance.TlsCaCertificatePem != caPem
                        ? caPem.TrimEnd() + "\n" + instance.TlsCaCertificatePem
                        : caPem;
                // A null caId records the core's own CA, which differs from the pending state that
                // ApplyPendingAsync looks for.
                instance.CertificateAuthorityId = caId;
                instance.GrpcTlsActive = response.CertificateStatus?.GrpcTls
                                         ?? instance.GrpcTlsActive;
                if (instance.GrpcTlsActive)
                {
                    // Once TLS is active the stored address is switched to https, so later
                    // connections use it.
                    instance.GrpcUri = CoreTrust.WithHttps(instance.GrpcUri);
                }
                // The database is saved before the in-memory trust is updated, so a failed save
                // throws into the catch below and leaves the current trust as it was.
                await db.SaveChangesAsync(cancellationToken);
                CoreTrust.Set(instanceId, instance.GrpcUri,
                    instance.TlsCaCertificatePem, instance.GrpcTlsActive,
                    instance.GrpcApiKey);
                _logger.LogInformation(
                    "Instance {InstanceId} is now on CA {CaId}",
                    instanceId, caId?.ToString() ?? "(core's own)");
            }

            return response.ToResultDto(instance);
        }
        catch (Exception ex) when (ex is not OperationCanceledException
                                   || !cancellationToken.IsCancellationRequested)
        {
            _logger.LogError(
                "Could not put instance {InstanceId} on CA {CaId}: {Error}",
                instanceId, caId, ex.Message);
            return Fail(ex is RpcException rpcx
                ? $"The core returned an error: {rpcx.Status.Detail}"
                : ex.Message);
        }
    }

    /// <summary>
    /// A new instance created under a CA gets that CA's certificate once it
    /// connects, as long as no CA certificate has been recorded for it yet.
    /// </summary>
    public async Task ApplyPendingAsync(long instanceId, CancellationToken cancellationToken)
    {
        long? caId;
        using (var scope = _scopeFactory.CreateScope())
        {
            // Only instances that have a CA assigned but no CA certificate recorded yet count as
            // pending, so a second call after a success does nothing.
            caId = await scope.ServiceProvider.GetRequiredService<AppDbContext>()
                .AtherInstance
                .AsNoTracking()
                .Where(i => i.Id == instanceId
                            && i.CertificateAuthorityId != null
                            && i.TlsCaCertificatePem == null)
                .Select(i => i.CertificateAuthorityId)
                .FirstOrDefaultAsync(cancellationToken);
        }
        if (caId is null)
        {
            return;
        }
        // A validity of 0 and no extra names are passed, leaving the length and the names up to
        // the issuer and the core.
        var result = await ApplyCaAsync(instanceId, caId, 0, null, null, cancellationToken);
        if (result.Success)
        {
            await ReconnectAsync(instanceId, cancellationToken);
        }
        else
        {
            _logger.LogWarning(
                "Could not issue the default CA's certificate to new instance " +
                "{InstanceId}: {Error}",
                instanceId, result.Error);
        }
    }

    /// <summary>
    /// Hands the instance's stored address and trust on to the worker, the way an instance update
    /// is handed on, so that the live connection follows a certificate just applied. Called once
    /// the caller's own calls over the present connection are done.
    /// </summary>
    public async Task ReconnectAsync(long instanceId, CancellationToken cancellationToken)
    {
        using var scope = _scopeFactory.CreateScope();
        var instance = await scope.ServiceProvider.GetRequiredService<AppDbContext>().AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == instanceId, cancellationToken);
        if (instance is not null)
            await _workers.WriteAsync(new AtherInstanceControllerToGrpcWorker { CrudOperation = CrudOperation.Update, AtherInstance = instance }, cancellationToken);
    }

    /// <summary>
    /// Entries are trimmed and blank ones dropped; a null input gives an empty list that can still
    /// be added to.
    /// </summary>
    private static List<string> Clean(IEnumerable<string>? values) =>
        values?.Select(v => v.Trim()).Where(v => v.Length > 0).ToList() ?? [];

    private static CertificateActionResultDto Fail(string error) =>
        new() { Success = false, Error = error };
}
