using System.Net;
using System.Security.Cryptography.X509Certificates;
using ValbeLia.Compatibility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.Services.Redundancy;
using ValbeLia.Services.Networking;
using ValbeLia.Security;
using ValbeLia.Startup;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers;

public partial class AtherInstanceController : ControllerBase
{
    internal static void ApplyAdminOwnedSettings(SystemSettings target, AtherInstanceModel instance, WebPanelMode panelMode)
    {
        target.AudioDriftPackets = instance.AudioDriftPackets;
        target.AudioInterfaceAddress = instance.AudioInterfaceAddress;
        target.AudioProvider = RetiredAudioProviders.Normalize(instance.AudioProvider);
        target.Domain = instance.PtpDomain;
        target.IgnoreMasterClock = instance.IgnoreMasterClock;
        target.PlayoutDelayMs = instance.PlayoutDelayMs;
        // A null log file is sent as an empty string.
        target.LogFile = instance.LogFile ?? "";
        target.LogLevel = instance.LogLevel;
        target.MulticastTtl = instance.MulticastTtl;
        target.ForwardingLeadMs = instance.ForwardingLeadMs;
        target.ResyncThresholdMs = instance.ResyncThresholdMs;
        target.EarlyWindowMs = instance.EarlyWindowMs;
        target.PlayoutDelayAuto = instance.PlayoutDelayAuto;
        target.PtpInterfaceAddress = instance.PtpInterfaceAddress;
        target.RpcPort = instance.RpcPort;
        WebPanelSupport.AddLegacyPanelSettings(panelMode, target, instance.WsPort, instance.HttpPort, instance.WebRtcUdpPort);
        target.SyncInterval = instance.SyncInterval;
        target.SdpAddress = instance.SdpAddress;
        target.SdpPort = instance.SdpPort;
        target.NmosEnabled = instance.NmosEnabled;
        target.NmosPort = instance.NmosPort;
        target.NmosEventsPort = instance.NmosEventsPort;
        target.NmosUseTls = instance.NmosUseTls;
        target.NmosAuthRequired = instance.NmosAuthRequired;
        target.NmosControllerEnabled = instance.NmosControllerEnabled;
        target.NmosControllerFacadePort = instance.NmosControllerFacadePort;
        // An empty stored secret leaves the target's secret as it is, so a record without one
        // never blanks the engine's secret.
        if (!string.IsNullOrEmpty(instance.NmosAuthSecret)) target.NmosAuthSecret = instance.NmosAuthSecret;
        if (instance.PersistConfiguration is { } persist) target.PersistConfiguration = persist;
        // IPv6 PTP is only switched on while the network policy allows IPv6. A stored true with
        // the policy off is sent as false.
        if (instance.PtpOverIpv6 is { } ipv6) target.PtpOverIpv6 = ipv6 && NetworkPolicy.Current.Ipv6Enabled;
        if (instance.SipPort is { } sipPort) target.SipPort = sipPort;
        target.SchedulerPortRangeStart = instance.SchedulerPortRangeStart;
        target.SchedulerPortRangeEnd = instance.SchedulerPortRangeEnd;
        target.AvbInterfaceName = instance.AvbInterfaceName ?? "";
        target.GptpEnabled = instance.GptpEnabled;
        // Out-of-range values are pinned to the bounds rather than rejected, e.g. a priority of
        // 300 is sent as 255 and -1 as 0.
        target.GptpPriority1 = Math.Clamp(instance.GptpPriority1, 0, 255);
        target.GptpPriority2 = Math.Clamp(instance.GptpPriority2, 0, 255);
        target.GptpDomain = Math.Clamp(instance.GptpDomain, 0, 127);
        // DSCP is a 6-bit field, so 0..63; a stored 70 goes out as 63.
        target.AudioDscp = Math.Clamp(instance.AudioDscp, 0, 63);
        target.VideoDscp = Math.Clamp(instance.VideoDscp, 0, 63);
    }

    private static void ReadSchedulerPortRange(SystemSettings source, AtherInstanceModel instance)
    {
        // Reported together. A bound met alone keeps the configured one.
        if (!source.HasSchedulerPortRangeStart || !source.HasSchedulerPortRangeEnd) return;

        instance.SchedulerPortRangeStart = (int)source.SchedulerPortRangeStart;
        instance.SchedulerPortRangeEnd = (int)source.SchedulerPortRangeEnd;
    }

    /// <summary>
    /// A field the engine didn't report becomes null here, and ApplyAdminOwnedSettings skips null
    /// fields. So a round trip leaves the engine's own value in place instead of forcing a default.
    /// </summary>
    private static void ApplyCorePersistence(AtherInstanceModel instance, SystemSettings source)
    {
        instance.PersistConfiguration = source.HasPersistConfiguration ? source.PersistConfiguration : null;
        instance.PtpOverIpv6 = source.HasPtpOverIpv6 ? source.PtpOverIpv6 : null;
        instance.SipPort = source.HasSipPort ? (int)source.SipPort : null;
    }

    /// <summary>
    /// When keepConfiguredPlayoutDelay is true and the engine runs in auto mode, the stored delay
    /// is kept, because the reported value is one auto mode chose. When the flag is false, or auto
    /// is off, any reported delay is copied.
    /// </summary>
    private static void ApplyCorePlayoutSettings(
        AtherInstanceModel instance,
        SystemSettings source,
        bool keepConfiguredPlayoutDelay)
    {
        // Auto mode is always copied, even when the delay itself is kept.
        instance.PlayoutDelayAuto = source.PlayoutDelayAuto;
        if (source.HasPlayoutDelayMs && (!keepConfiguredPlayoutDelay || !source.PlayoutDelayAuto))
            instance.PlayoutDelayMs = (int)source.PlayoutDelayMs;
        if (source.HasForwardingLeadMs) instance.ForwardingLeadMs = (int)source.ForwardingLeadMs;
        if (source.HasResyncThresholdMs) instance.ResyncThresholdMs = (int)source.ResyncThresholdMs;
        if (source.HasEarlyWindowMs) instance.EarlyWindowMs = (int)source.EarlyWindowMs;
    }

    /// <summary>
    /// The switches are always copied. A port the engine didn't report keeps the stored one.
    /// </summary>
    private static void ApplyCoreNmosSettings(AtherInstanceModel instance, SystemSettings source)
    {
        instance.NmosEnabled = source.NmosEnabled;
        if (source.HasNmosPort)
            instance.NmosPort = (int)source.NmosPort;
        if (source.HasNmosEventsPort)
            instance.NmosEventsPort = (int)source.NmosEventsPort;
        instance.NmosUseTls = source.NmosUseTls;
        instance.NmosAuthRequired = source.NmosAuthRequired;
        instance.NmosControllerEnabled = source.NmosControllerEnabled;
        if (source.HasNmosControllerFacadePort)
            instance.NmosControllerFacadePort = (int)source.NmosControllerFacadePort;
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<CoreCertificateStatusDto>> GetCertificates(long id, CancellationToken cancellationToken)
    {
        // Read-only, so the entity isn't tracked.
        AtherInstanceModel? instance = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id,
            cancellationToken);
        if (instance == null) return NotFound();

        return await CertificateStatus(instance, cancellationToken);
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    [RedundancyPrimaryOnly("id")]
    public async Task<ActionResult<CertificateActionResultDto>> GenerateCertificates(long id,
        [FromBody] GenerateCertificatesDto request, CancellationToken cancellationToken)
    {
        // Tracked, because a successful action saves changes to it.
        AtherInstanceModel? instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        AudioEngineGrpcClient? client = _atherInstanceManager.GetClient(id);
        if (instance == null || client == null) return NotFound();

        // Blank entries are dropped so empty form rows don't become empty SANs.
        List<string> dnsNames = request.DnsNames.Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
        List<string> ipAddresses = request.IpAddresses.Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
        // The certificate is what the page reaches the core with. The dialog pre-fills this from
        // the instance, but a request built any other way could omit the very address the next
        // health poll uses, and the core's issued-for check would then refuse its own install.
        if (Uri.TryCreate(instance.GrpcUri, UriKind.Absolute, out var reached))
        {
            // An IP host must go into the IP SANs and a name into the DNS SANs. A URI that doesn't
            // parse adds nothing.
            string host = HostAddress.CertificateHost(reached);
            if (IPAddress.TryParse(host, out _)) ipAddresses.Add(host);
            else dnsNames.Add(reached.Host);
        }

        CertificateActionResponse response;
        try
        {
            response = await client.GenerateCertificates(
                request.CommonName?.Trim() ?? "",
                dnsNames.Distinct(),
                ipAddresses.Distinct(),
                request.ValidityDays, request.NewCa,
                cancellationToken, true);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GenerateCertificates failed for instance {Id}", id);
            // Only a transport failure gives 502. A failure the core reports comes back in the
            // result body.
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }

        // On success the core has switched its grpc listener onto the new chain, so the bundle
        // Admin gave it is the one Admin must now trust.
        if (response.Status == AudioActionStatus.Success && !string.IsNullOrEmpty(response.CaCertificatePem))
        {
            // The trusted CA now comes from the core's response, not from a catalogue entry, so
            // the link is cleared.
            instance.CertificateAuthorityId = null;
            instance.TlsCaCertificatePem = response.CaCertificatePem;
            // A response without certificate status keeps the previous flag.
            instance.GrpcTlsActive = response.CertificateStatus?.GrpcTls ?? instance.GrpcTlsActive;
            // The listener switched to TLS, so the management address the panel was adopted under
            // no longer serves what the next health poll asks it for.
            if (instance.GrpcTlsActive)
                instance.GrpcUri = CoreTrust.WithHttps(instance.GrpcUri);
            // Saved before the trust cache is updated, so if the save throws, the cache still
            // matches the stored record.
            await _context.SaveChangesAsync(cancellationToken);
            CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);
        }

        return ActionResult(instance, response);
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<CertificateActionResultDto>> InstallCertificates(long id,
        [FromBody] InstallCertificatesDto request, CancellationToken cancellationToken)
    {
        AtherInstanceModel? instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        AudioEngineGrpcClient? client = _atherInstanceManager.GetClient(id);
        if (instance == null || client == null) return NotFound();

        // The chain must terminate at the CA that was trusted: without this a chain for some
        // other PKI installs cleanly, and every health call afterwards fails with a trust error.
        // The CA the core is already being trusted against, or the one being installed with this
        // chain.
        string? trustPem = string.IsNullOrWhiteSpace(request.CaCertificatesPem) ? instance.TlsCaCertificatePem : request.CaCertificatesPem;
        // With no CA in the request and none stored, there is nothing to check against, and the
        // chain goes to the core unchecked.
        if (!string.IsNullOrWhiteSpace(trustPem))
        {
            string? chainProblem;
            try { chainProblem = ChainsTo(request.CertificateChainPem, trustPem) ? null
                : "The certificate doesn't chain to the CA bundle Admin would trust it with. Include the CA that issued it."; }
            catch (Exception) { chainProblem = "The certificate or CA bundle isn't valid PEM."; }
            // Refused before the core is contacted. The reply is a normal result with Success
            // false, not an error status.
            if (chainProblem != null) return new CertificateActionResultDto { Success = false, Error = chainProblem };
        }

        CertificateActionResponse response;
        try
        {
            // A missing CA bundle is sent as an empty string.
            response = await client.InstallCertificates(request.CertificateChainPem,
                request.PrivateKeyPem, request.CaCertificatesPem ?? "", cancellationToken, true);
        }
        catch (Exception ex)
        {
            _logger.LogError("InstallCertificates failed for instance {Id}: {Error}", id, ex.Message);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }

        // What the core actually installed is what Admin ought to trust.
        // The catalogue entry whose CA issued the chain that is now being served, if it is
        // catalogued at all — chains signed by a CA nobody uploaded leave the link empty.
        if (response.Status == AudioActionStatus.Success)
        {
            // The chain that is now being served, captured before the await below.
            string leafPem = request.CertificateChainPem;
            // The issuer check runs in memory, so the whole catalogue is loaded. The first entry
            // that issued the leaf wins, and no match leaves the link null.
            var catalogue = await _context.CertificateAuthority.AsNoTracking().ToListAsync(cancellationToken);
            // IssuedBySafe turns a malformed catalogue PEM into "not the issuer", so one bad entry
            // can't abort a successful install.
            instance.CertificateAuthorityId = catalogue.FirstOrDefault(ca => IssuedBySafe(leafPem, ca.CertificatePem))?.Id;
            // This is the request's CA bundle if one was given, otherwise the CA already stored.
            // It stays null when neither exists.
            instance.TlsCaCertificatePem = trustPem;
            instance.GrpcTlsActive = response.CertificateStatus?.GrpcTls ?? instance.GrpcTlsActive;
            // The listener switched to TLS, so the management address the panel was adopted under
            // no longer serves what the next health poll asks it for.
            if (instance.GrpcTlsActive)
                instance.GrpcUri = CoreTrust.WithHttps(instance.GrpcUri);
            await _context.SaveChangesAsync(cancellationToken);
            CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);
        }

        return ActionResult(instance, response);
    }

    /// <summary>
    /// Any parse or comparison failure counts as not issued.
    /// </summary>
    private static bool IssuedBySafe(string certificatePem, string caPem)
    {
        try { return CertificateIssuer.IssuedBy(certificatePem, caPem); }
        catch (Exception) { return false; }
    }

    // Admin's own switch, not the core's: the panel still talks to the instance on its
    // management address, and an instance that merely stops reporting TLS keeps Admin's
    // record of where its grpc listener actually answers — a core that came back on plain
    // gRPC would otherwise stay marked as served over TLS forever.
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> ForgetCoreTrust(long id, CancellationToken cancellationToken)
    {
        AtherInstanceModel? instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        if (instance == null) return NotFound();

        // The management address is left as it is; only the trust and the TLS flag are cleared.
        instance.CertificateAuthorityId = null;
        instance.TlsCaCertificatePem = null;
        instance.GrpcTlsActive = false;
        await _context.SaveChangesAsync(cancellationToken);
        // The trust cache is updated only after the save, with no CA and TLS off.
        CoreTrust.Set(id, instance.GrpcUri, null, false, instance.GrpcApiKey);
        return NoContent();
    }

    private async Task<CoreCertificateStatusDto> CertificateStatus(
        AtherInstanceModel instance, CancellationToken cancellationToken)
    {
        CoreCertificateStatusDto dto;
        // The record was loaded from the database, so it has an Id.
        var client = _atherInstanceManager.GetClient(instance.Id!.Value);
        try
        {
            // Failures become an unreachable status instead of an error response. The admin trust
            // is still added below, so the page shows what Admin trusts even when the core is
            // offline.
            dto = client == null
                ? new CoreCertificateStatusDto { Reachable = false, Error = "The instance isn't connected" }
                : (await client.GetCertificateStatus(cancellationToken)).ToDto();
        }
        catch (Exception ex)
        {
            dto = new CoreCertificateStatusDto { Reachable = false, Error = ex.Message };
        }
        AddAdminTrust(dto, instance);
        return dto;
    }

    private static CertificateActionResultDto ActionResult(AtherInstanceModel instance, CertificateActionResponse response)
        => response.ToResultDto(instance);

    private static void AddAdminTrust(CoreCertificateStatusDto dto, AtherInstanceModel instance)
        => dto.AddAdminTrust(instance);

    // Whether a chain is issued under a given CA.
    private static bool ChainsTo(string chainPem, string caPem)
    {
        // The first certificate in the PEM is taken as the leaf, so the chain must list the leaf
        // first.
        var leaves = new X509Certificate2Collection();
        leaves.ImportFromPem(chainPem);
        var roots = CoreTrust.LoadCa(caPem);
        // An empty chain or an unloadable CA bundle counts as not chaining.
        if (leaves.Count == 0 || roots == null) return false;

        using var chain = new X509Chain();
        // Only the given CA bundle counts as a root; the machine's trust store plays no part.
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.CustomTrustStore.AddRange(roots);
        // The rest of the chain serves as intermediates for the build.
        chain.ChainPolicy.ExtraStore.AddRange(leaves);
        // The leaf's own certificate has to match the CA — nothing else. Checking revocation, or
        // the leaf's own validity window, isn't asking whether this certificate belongs to this CA.
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
        // Any chain error other than the ignored time validity makes this false.
        return chain.Build(leaves[0]);
    }

    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<CoreAuthStatusDto>> GetGrpcAuth(long id, CancellationToken cancellationToken)
    {
        AtherInstanceModel? instance = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id,
            cancellationToken);
        if (instance == null) return NotFound();

        return await GrpcAuthStatus(instance, cancellationToken);
    }

    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    [RedundancyPrimaryOnly("id")]
    public async Task<ActionResult<GrpcAuthActionResultDto>> EnrollGrpcApiKey(long id,
        [FromServices] CoreGrpcAuthService grpcAuth, CancellationToken cancellationToken)
    {
        AtherInstanceModel? instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        AudioEngineGrpcClient? client = _atherInstanceManager.GetClient(id);
        if (instance == null || client == null) return NotFound();

        CoreGrpcAuthResult result;
        // An RpcException means the core answered and refused, so its reason is returned in the
        // body. Any other exception is treated as unreachable.
        try { result = await grpcAuth.EnrollAdminKeyAsync(id, cancellationToken); }
        catch (RpcException ex)
        {
            _logger.LogError("CreateApiKey failed for instance {Id}: {Status} {Detail}", id, ex.StatusCode, ex.Status.Detail);
            return new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "CreateApiKey failed for instance {Id}", id);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }

        if (!result.Success)
            return new GrpcAuthActionResultDto { Success = false, Error = result.Error };

        // The service saved the key itself; this tracked instance is stale until reloaded.
        await _context.Entry(instance).ReloadAsync(cancellationToken);
        // Success is whether the core accepted the new key on a fresh call, not merely whether the
        // key was created.
        CoreAuthStatusDto status = await GrpcAuthStatus(instance, cancellationToken);
        return new GrpcAuthActionResultDto { Success = status.AdminKeyAccepted,
            Error = status.AdminKeyAccepted ? null : "The key was created, but the core didn't accept it on the next call.",
            Status = status };
    }
}
