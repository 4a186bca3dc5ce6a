using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Security.Acme;
using ValbeLia.WebServer.DataTransferObjects;
using static ValbeLia.WebServer.DataTransferObjects.WebPanelDtoExtensions;

namespace ValbeLia.Services.WebPanel;

/// <summary>
/// Manages an instance's browser panel: reads and writes the running core's settings and Admin's own
/// Let's Encrypt profile.
/// </summary>
public sealed class WebPanelService
{
    /// <summary>One HTTP client for all ACME talk.</summary>
    private static readonly HttpClient AcmeHttp = CreateAcmeHttp();

    /// <summary>How long we wait for the authority to look at a challenge.</summary>
    private static readonly TimeSpan ValidationTimeout = TimeSpan.FromSeconds(90);

    /// <summary>How long to wait between polls of the authority.</summary>
    private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(3);

    private IServiceScopeFactory scopeFactory;
    private AtherInstanceManager atherInstanceManager;
    private ILogger<WebPanelService> logger;

    /// <summary>
    /// The HTTP client for a given directory URL.
    /// </summary>
    internal Func<Uri, HttpClient> AcmeHttpFor { get; set; }

    /// <summary>
    /// When set, every ACME order uses this directory instead of Let's Encrypt.
    /// </summary>
    internal Uri DirectoryOverride { get; set; }

    /// <summary>The issues each core last reported, kept so they can be read without a core round trip.</summary>
    private readonly ConcurrentDictionary<long, InstanceWebPanelIssuesDto> _issues = new();

    /// <summary>Serializes Let's Encrypt orders per instance.</summary>
    private readonly ConcurrentDictionary<long, SemaphoreSlim> _letsEncryptLocks = new();

    /// <summary>
    /// Takes scoped services through the factory because the DbContext is scoped and this service
    /// creates a scope for each call.
    /// </summary>
    public WebPanelService(IServiceScopeFactory scopeFactory, AtherInstanceManager atherInstanceManager,
        ILogger<WebPanelService> logger, IConfiguration configuration)
    {
        // The certificate authority's directory is a setting (WebPanel:AcmeDirectory); unset means Let's Encrypt.
        DirectoryOverride = configuration["WebPanel:AcmeDirectory"] is { Length: > 0 } directory ? new Uri(directory) : null!;
        this.scopeFactory = scopeFactory;
        this.atherInstanceManager = atherInstanceManager;
        this.logger = logger;
        // Defaults to the single shared ACME client for every directory. Replacing the delegate
        // changes which client each directory uses, including any override directory.
        AcmeHttpFor = _ => AcmeHttp;
    }

    /// <summary>The instances whose cores last reported issues. Read without a core round trip.</summary>
    public IReadOnlyCollection<InstanceWebPanelIssuesDto> Issues =>
        _issues.Values.Where(i => i.Issues.Count > 0).OrderBy(i => i.InstanceId).ToList();

    /// <summary>Forget an instance entirely: when it won't connect, or when it's deleted.</summary>
    public void Forget(long instanceId)
    {
        _issues.TryRemove(instanceId, out _);
    }

    /// <summary>
    /// Read an instance's browser panel: whether Admin exposes it, the core's settings and status, and
    /// where Admin's own Let's Encrypt certificate stands. Works when the core can't be reached.
    /// </summary>
    public async Task<WebPanelDto> GetAsync(long instanceId, CancellationToken cancellationToken)
    {
        using var scope = scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        var instance = await context.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == instanceId, cancellationToken);
        // An unknown instance yields null, whatever the declared type says. RefreshIssuesAsync
        // depends on that null to forget the instance.
        if (instance == null) return default!;

        var profile = await context.InstanceWebPanel.AsNoTracking()
            .FirstOrDefaultAsync(p => p.AtherInstanceModelId == instanceId, cancellationToken);
        var account = await context.AcmeAccount.AsNoTracking()
            .FirstOrDefaultAsync(a => a.Staging == (profile != null && profile.LetsEncryptStaging), cancellationToken);

        var dto = new WebPanelDto
        {
            InstanceId = instanceId,
            Exposure = new WebPanelExposureDto
            {
                ExposedToInternet = profile?.ExposedToInternet ?? false,
                PublicHostname = profile?.PublicHostname
            }
        };

        var client = atherInstanceManager.GetClient(instanceId);
        if (client == null)
        {
            dto.Error = "The instance isn't connected.";
        }
        else
        {
            // Both core calls run as the admin caller. The scope ends when this block exits.
            using var _ = GrpcCaller.AsAdmin();
            try
            {
                var settings = await client.GetWebPanelSettings(cancellationToken);
                var status = await client.GetWebPanelStatus(cancellationToken);

                dto.Reachable = true;
                dto.Settings = settings.Settings?.ToDto() ?? new WebPanelSettingsDto();
                dto.Status = status.ToDto();
            }
            catch (RpcException e) when (e.StatusCode == StatusCode.Unimplemented)
            {
                // A core from before the browser panel: nothing to read yet.
                dto.Reachable = true;
                // Reachable stays true so the empty issue list is still remembered. That clears
                // any stale issues for this instance.
                dto.Supported = false;
            }
            catch (Exception e) when (e is not OperationCanceledException || !cancellationToken.IsCancellationRequested)
            {
                logger.LogWarning(
                    "Could not read instance {InstanceId}'s browser panel: {Error}", instanceId, e.Message);
                dto.Error = e is RpcException rpc ? rpc.Status.Detail : e.Message;
            }
        }

        // Runs even when the core could not be read. Status is then null, so InUse comes out
        // false.
        dto.LetsEncrypt = LetsEncryptState(profile, account, dto.Status);
        dto.Issues = WebPanelIssues.Evaluate(
            dto.Status, dto.Settings, profile, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        // Only a reachable core updates the cache. An unreachable one keeps its last reported
        // issues until Forget is called.
        if (dto.Reachable) Remember(instanceId, instance.Name, dto.Issues);

        return dto;
    }

    /// <summary>Re-read one instance's panel so its issues are current; forget it when it's gone.</summary>
    public async Task RefreshIssuesAsync(long instanceId, CancellationToken cancellationToken)
    {
        var dto = await GetAsync(instanceId, cancellationToken);
        // Only a missing instance returns null. An unreachable core returns a DTO and is kept.
        if (dto == null) Forget(instanceId);
    }

    private void Remember(long instanceId, string? name, List<WebPanelIssueDto> issues)
    {
        // Replaces the whole entry, so issues that have been resolved disappear on the next read.
        _issues[instanceId] = new InstanceWebPanelIssuesDto
        {
            InstanceId = instanceId,
            InstanceName = name,
            CheckedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            Issues = issues
        };
    }

    /// <summary>
    /// Where Admin's own Let's Encrypt certificate stands. <paramref name="status"/> is the core's
    /// report as it currently is — whether the certificate is actually in use is only known there.
    /// </summary>
    private static LetsEncryptStateDto LetsEncryptState(InstanceWebPanelModel? profile, AcmeAccountModel? account,
        WebPanelStatusDto? status)
    {
        var state = new LetsEncryptStateDto
        {
            Email = account?.Email,
            Staging = profile?.LetsEncryptStaging ?? false
        };
        if (profile == null) return state;

        // A pending order exists exactly when PendingOrderUrl is set. The other Pending fields are
        // read with fallbacks because they may be null.
        if (profile.PendingOrderUrl != null)
            state.Pending = new LetsEncryptPendingDto
            {
                Hostname = profile.PendingHostname ?? "",
                TxtName = profile.PendingTxtName,
                TxtValue = profile.PendingTxtValue,
                CreatedUnixMs = profile.PendingCreatedUnixMs ?? 0,
                ExpiresUnixMs = profile.PendingExpiresUnixMs,
                Staging = profile.LetsEncryptStaging
            };

        state.IssuedHostname = profile.IssuedHostname;
        state.IssuedUnixMs = profile.IssuedUnixMs;
        state.IssuedNotAfterUnixMs = profile.IssuedNotAfterUnixMs;
        state.IssuedStaging = profile.IssuedStaging;
        // InUse needs a recorded fingerprint that equals the core's current certificate
        // fingerprint, ignoring case. A null on either side gives false.
        state.InUse = profile.IssuedFingerprint != null &&
                      string.Equals(profile.IssuedFingerprint, status?.Certificate?.Certificate?.Sha256Fingerprint,
                          StringComparison.OrdinalIgnoreCase);
        state.LastError = profile.LastError;
        state.LastErrorUnixMs = profile.LastErrorUnixMs;

        return state;
    }

    /// <summary>Check the panel settings and save them on the core.</summary>
    public Task<WebPanelActionResultDto> SaveSettingsAsync(
        long instanceId, WebPanelSettingsDto settings, CancellationToken cancellationToken)
    {
        var problem = Validate(settings);
        if (problem != null) return Task.FromResult(Fail(problem));

        return OnCore(instanceId,
            client => client.SetWebPanelSettings(settings.ToProto(), cancellationToken), cancellationToken);
    }

    /// <summary>Turn the panel on or off on the core.</summary>
    public Task<WebPanelActionResultDto> SetEnabledAsync(
        long instanceId, bool enabled, CancellationToken cancellationToken)
        => OnCore(instanceId, client => client.SetWebPanelEnabled(enabled, cancellationToken), cancellationToken);

    /// <summary>Say what's wrong with a settings change, or null when it's fine.</summary>
    internal static string? Validate(WebPanelSettingsDto s)
    {
        // Null means "leave unchanged" and passes. For example, 0 and 70000 fail, while 443
        // passes.
        bool Port(long? p) => p is null or (>= 1 and <= 65535);

        if (!Port(s.WebPort)) return "The web port must be between 1 and 65535.";
        // 0 is accepted for the WebRTC UDP port even though Port() would reject it.
        if (s.WebRtcUdpPort != null && s.WebRtcUdpPort != 0 && !Port(s.WebRtcUdpPort))
            return "The WebRTC UDP port must be between 1 and 65535.";

        if (!string.IsNullOrWhiteSpace(s.BindAddress) && !IPAddress.TryParse(s.BindAddress.Trim(), out _))
            return "The bind address must be an IP address.";

        // Each timeout can be null on its own. The ordering check applies only when both are
        // given. For example, idle 600 with hard 300 is rejected.
        if (s.SessionIdleTimeoutSeconds is <= 0) return "The idle timeout must be more than zero.";
        if (s.SessionHardTimeoutSeconds is <= 0) return "The session lifetime must be more than zero.";
        if (s.SessionIdleTimeoutSeconds is { } idle && s.SessionHardTimeoutSeconds is { } hard && idle > hard)
            return "The idle timeout can't be longer than the session lifetime.";

        // A null list or entries left empty after trimming are skipped. For example, "stun:a:3478,
        // ,stuns:b" passes.
        foreach (var server in (s.WebRtcStunServers ?? "")
                 .Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
        {
            if (!server.StartsWith("stun:", StringComparison.OrdinalIgnoreCase) &&
                !server.StartsWith("stuns:", StringComparison.OrdinalIgnoreCase))
                return $"'{server}' isn't a STUN URL (stun:host:port).";
        }

        return null;
    }

    /// <summary>
    /// Save the internet exposure and the public hostname.
    /// </summary>
    public async Task<WebPanelExposureDto?> SaveExposureAsync(
        long instanceId, WebPanelExposureDto exposure, CancellationToken cancellationToken)
    {
        // Normalizes the hostname. For example, " Panel.Example.COM. " becomes
        // "panel.example.com". Blank input clears the hostname.
        var hostname = string.IsNullOrWhiteSpace(exposure.PublicHostname)
            ? null
            : exposure.PublicHostname.Trim().TrimEnd('.').ToLowerInvariant();

        if (hostname != null)
        {
            var kind = Uri.CheckHostName(hostname);
            // Bad input throws instead of returning null. Null is reserved for an unknown
            // instance.
            if (kind != UriHostNameType.Dns && kind != UriHostNameType.IPv4 && kind != UriHostNameType.IPv6)
                throw new ArgumentException($"'{exposure.PublicHostname}' isn't a host name.");
        }

        using var scope = scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        if (!await context.AtherInstance.AnyAsync(i => i.Id == instanceId, cancellationToken)) return null;

        // Creates the profile row on first save if it does not exist yet.
        var profile = await Profile(context, instanceId, cancellationToken);
        profile.ExposedToInternet = exposure.ExposedToInternet;
        profile.PublicHostname = hostname;
        await context.SaveChangesAsync(cancellationToken);

        return new WebPanelExposureDto
        {
            ExposedToInternet = profile.ExposedToInternet,
            PublicHostname = profile.PublicHostname
        };
    }

    /// <summary>Generate a self-signed panel certificate on the core.</summary>
    public async Task<WebPanelActionResultDto> GenerateCertificateAsync(
        long instanceId, GenerateCertificatesDto request, CancellationToken cancellationToken)
    {
        var (dns, ips) = await DefaultNames(instanceId, request.DnsNames, request.IpAddresses, cancellationToken);

        var proto = new ValbeLia.Protos.GenerateCertificatesRequest
        {
            CommonName = request.CommonName?.Trim() ?? "",
            ValidityDays = request.ValidityDays,
            NewCa = request.NewCa
        };
        proto.DnsNames.AddRange(dns);
        proto.IpAddresses.AddRange(ips);

        return await OnCore(
            instanceId, client => client.GenerateWebPanelCertificates(proto, cancellationToken), cancellationToken);
    }

    /// <summary>Install a certificate (and its key) the admin brought.</summary>
    public async Task<WebPanelActionResultDto> InstallCertificateAsync(
        long instanceId, InstallCertificatesDto request, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(request.CertificateChainPem) || string.IsNullOrWhiteSpace(request.PrivateKeyPem))
            return Fail("Paste both the certificate chain and its private key.");

        // Refuse an incoherent pair here, so a mistake doesn't cost an instance's panel its listener
        // and only turn up afterwards as a degraded panel.
        try
        {
            // Only used to check that the pair matches. Its return value is discarded.
            CertificateIssuer.DescribePair(request.CertificateChainPem, request.PrivateKeyPem);
        }
        catch (Exception e) when (e is CryptographicException or ArgumentException)
        {
            return Fail($"The certificate and key don't go together: {e.Message}");
        }

        return await OnCore(
            instanceId,
            client => client.InstallWebPanelCertificates(
                request.CertificateChainPem, request.PrivateKeyPem, "", cancellationToken),
            cancellationToken);
    }

    /// <summary>
    /// Issue the panel certificate from an authority this admin instance holds — then hand it to the
    /// core exactly as if the admin had generated it there. The private key never leaves this
    /// process except as the panel's own key, and the authority's key never leaves at all.
    /// </summary>
    public async Task<WebPanelActionResultDto> IssueFromAdminCaAsync(
        long instanceId, IssueWebPanelCertificateDto request, CancellationToken cancellationToken)
    {
        CertificateAuthorityModel? ca;
        using (var scope = scopeFactory.CreateScope())
        {
            ca = await scope.ServiceProvider.GetRequiredService<AppDbContext>().CertificateAuthority
                .AsNoTracking()
                .FirstOrDefaultAsync(c => c.Id == request.CertificateAuthorityId, cancellationToken);
        }

        if (ca == null) return Fail("That CA doesn't exist.");
        if (!ca.AdminIsCa)
            return Fail($"Admin doesn't hold the key for {ca.Name}, so it can't issue from it. " +
                        $"Upload a certificate {ca.Name} issued instead.");

        var (dns, ips) = await DefaultNames(instanceId, request.DnsNames, request.IpAddresses, cancellationToken);

        // The certificate is for the name people type, rather than localhost.
        var commonName = dns.FirstOrDefault(n => n != "localhost") ?? ips.FirstOrDefault() ?? "ather-web-panel";

        IssuedCertificate issued;
        try
        {
            issued = CertificateIssuer.IssueServer(
                ca.CertificatePem, ca.PrivateKeyPem, commonName, dns, ips, request.ValidityDays);
        }
        catch (Exception e) when (e is CryptographicException or ArgumentException)
        {
            return Fail($"Admin couldn't issue the certificate: {e.Message}");
        }

        // Ship the CA with it, so the core presents a chain the browser can check — without it the
        // browser fails on the authority, even though the leaf is fine.
        var chain = issued.CertificatePem.TrimEnd() + "\n" + ca.CertificatePem.Trim() + "\n";

        return await OnCore(
            instanceId,
            client => client.InstallWebPanelCertificates(chain, issued.PrivateKeyPem, "", cancellationToken),
            cancellationToken);
    }

    /// <summary>Ask the core to issue the panel certificate from its own CA.</summary>
    public Task<WebPanelActionResultDto> UseCoreCertificateAsync(long instanceId, CancellationToken cancellationToken)
        => OnCore(instanceId, client => client.ClearWebPanelCertificates(cancellationToken), cancellationToken);

    /// <summary>
    /// The SANs a certificate should cover besides those the admin gave: the public hostname, the
    /// name Admin reaches the core by, and the core's audio interface address.
    /// </summary>
    private async Task<(List<string> dns, List<string> ips)> DefaultNames(
        long instanceId, IEnumerable<string> dnsNames, IEnumerable<string> ipAddresses, CancellationToken cancellationToken)
    {
        // The names the admin gave come first, and the derived names are appended after them.
        // Distinct keeps the first of each, so order is preserved.
        var dns = Clean(dnsNames);
        var ips = Clean(ipAddresses);

        void Add(string? host)
        {
            if (string.IsNullOrWhiteSpace(host)) return;
            // The host part of an endpoint may be an address, a name, or a bracketed IPv6 literal.
            if (IPAddress.TryParse(host, out _)) ips.Add(host.Trim());
            else dns.Add(host.Trim());
        }

        using var scope = scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        var instance = await context.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == instanceId, cancellationToken);

        Add((await context.InstanceWebPanel.AsNoTracking()
            .FirstOrDefaultAsync(p => p.AtherInstanceModelId == instanceId, cancellationToken))?.PublicHostname);

        if (instance != null)
        {
            // The gRPC endpoint's host is included only when GrpcUri parses as an absolute URI.
            if (Uri.TryCreate(instance.GrpcUri, UriKind.Absolute, out var grpc)) Add(grpc.Host);
            Add(instance.AudioInterfaceAddress);
        }

        return (dns.Distinct(StringComparer.OrdinalIgnoreCase).ToList(),
            ips.Distinct().Where(ip => IPAddress.TryParse(ip, out var a) && !a.Equals(IPAddress.Any)).ToList());
    }

    /// <summary>Whether the pending TXT record can be seen in DNS yet.</summary>
    public async Task<LetsEncryptDnsCheckDto?> CheckLetsEncryptDnsAsync(long instanceId, CancellationToken cancellationToken)
    {
        using var scope = scopeFactory.CreateScope();
        var profile = await scope.ServiceProvider.GetRequiredService<AppDbContext>().InstanceWebPanel
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.AtherInstanceModelId == instanceId, cancellationToken);

        // Returns null when there is no pending challenge to look up.
        if (profile?.PendingTxtName == null || profile.PendingTxtValue == null) return null;

        var lookup = await DnsTxtLookup.LookupAsync(profile.PendingTxtName, cancellationToken);
        return new LetsEncryptDnsCheckDto
        {
            Answered = lookup.Answered,
            Values = lookup.Values,
            Matches = lookup.Values.Contains(profile.PendingTxtValue),
            Error = lookup.Error
        };
    }

    /// <summary>Walk away from a pending order. The panel keeps whatever certificate it already had.</summary>
    public async Task<bool> CancelLetsEncryptAsync(long instanceId, CancellationToken cancellationToken)
    {
        using var scope = scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        var profile = await context.InstanceWebPanel
            .FirstOrDefaultAsync(p => p.AtherInstanceModelId == instanceId, cancellationToken);
        if (profile == null) return false;

        // Only the local record is cleared. The order is not cancelled with the authority.
        ClearPending(profile);
        await context.SaveChangesAsync(cancellationToken);
        return true;
    }


    /// <summary>
    /// Save the instance's panel audio and video profiles on the row the panel reads (that of the
    /// logical core's active instance) and hand them to the connected cores of that core. Null
    /// when the instance doesn't exist; a bad profile throws <see cref="ArgumentException"/>.
    /// </summary>
    public async Task<InstancePanelMediaSaveResultDto?> SaveMediaAsync(
        long instanceId, PanelMediaProfileDto media, CancellationToken cancellationToken)
    {
        if (PanelMediaProfiles.Problem(media) is { } problem) throw new ArgumentException(problem);

        using var scope = scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        if (!await context.AtherInstance.AnyAsync(i => i.Id == instanceId, cancellationToken)) return null;

        var profile = await Profile(context, await InstancePanelMedia.SourceInstanceAsync(context, instanceId, cancellationToken), cancellationToken);
        profile.AudioProfileJson = PanelMediaProfiles.Write(media.Audio);
        profile.VideoProfileJson = PanelMediaProfiles.Write(media.Video);
        await context.SaveChangesAsync(cancellationToken);

        var result = new InstancePanelMediaSaveResultDto
        {
            Media = (await InstancePanelMedia.GetAsync(context, instanceId, cancellationToken))!
        };
        var settings = new ValbeLia.Protos.WebPanelSettings
        {
            AudioProfile = PanelMediaProfiles.ToProto(result.Media.Audio),
            VideoProfile = PanelMediaProfiles.ToProto(result.Media.Video)
        };
        foreach (var id in await InstancePanelMedia.InstancesSharingAsync(context, instanceId, cancellationToken))
        {
            var name = await context.AtherInstance.Where(i => i.Id == id).Select(i => i.Name).FirstOrDefaultAsync(cancellationToken);
            // A core that isn't connected gets the profiles with its configuration when it connects.
            var applied = await OnCore(id, client => client.SetWebPanelSettings(settings, cancellationToken), cancellationToken);
            if (!applied.Success) result.Warnings.Add($"{name}: {applied.Error} It gets the profiles with its next configuration load.");
        }

        return result;
    }

    /// <summary>
    /// Start (or restart) a dns-01 order for the hostname: the TXT record the admin has to publish
    /// stays on the profile until the order is completed or cancelled. A missing instance throws
    /// <see cref="KeyNotFoundException"/>, a bad hostname <see cref="ArgumentException"/>, and a
    /// refusal or an unreachable authority <see cref="InvalidOperationException"/> (also kept as
    /// the profile's last error).
    /// </summary>
    public async Task<LetsEncryptStateDto> StartLetsEncryptAsync(
        long instanceId, StartLetsEncryptDto request, CancellationToken cancellationToken)
    {
        var hostname = request.Hostname?.Trim().TrimEnd('.').ToLowerInvariant();
        if (string.IsNullOrEmpty(hostname) || Uri.CheckHostName(hostname) != UriHostNameType.Dns)
            throw new ArgumentException($"'{request.Hostname}' isn't a DNS name Let's Encrypt can issue for.");

        var gate = _letsEncryptLocks.GetOrAdd(instanceId, _ => new SemaphoreSlim(1, 1));
        await gate.WaitAsync(cancellationToken);
        try
        {
            using var scope = scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            if (!await context.AtherInstance.AnyAsync(i => i.Id == instanceId, cancellationToken))
                throw new KeyNotFoundException($"Instance {instanceId} doesn't exist.");

            var profile = await Profile(context, instanceId, cancellationToken);
            // A restart drops the earlier order here; the authority lets it expire.
            ClearPending(profile);
            profile.LetsEncryptStaging = request.Staging;

            AcmeAccountModel account;
            try
            {
                (var acme, account) = await AcmeFor(context, request.Staging, request.Email, cancellationToken);
                var order = await acme.NewOrderAsync([hostname], cancellationToken);
                var authorization = await acme.GetAuthorizationAsync(
                    order.AuthorizationUrls.FirstOrDefault()
                    ?? throw new AcmeException("malformed", "The order names no authorization."), cancellationToken);
                var challenge = authorization.Challenges.FirstOrDefault(c => c.Type == "dns-01")
                    ?? throw new AcmeException("unsupported", $"No DNS challenge was offered for {hostname}.");

                profile.PendingOrderUrl = order.Url;
                profile.PendingHostname = hostname;
                profile.PendingTxtName = "_acme-challenge." + hostname;
                profile.PendingTxtValue = acme.DnsTxtValue(challenge.Token);
                profile.PendingCreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                profile.LastError = null;
                profile.LastErrorUnixMs = null;
            }
            catch (Exception e) when (e is AcmeException or HttpRequestException
                                          || (e is TaskCanceledException && !cancellationToken.IsCancellationRequested))
            {
                RecordError(profile, e);
                await context.SaveChangesAsync(CancellationToken.None);
                throw new InvalidOperationException(profile.LastError, e);
            }

            await context.SaveChangesAsync(cancellationToken);
            return LetsEncryptState(profile, account, null);
        }
        finally
        {
            gate.Release();
        }
    }

    /// <summary>
    /// Finish the pending order once its TXT record is published: have the authority check it,
    /// finalize with a CSR of a new panel key, and install the issued chain on the core.
    /// </summary>
    public async Task<WebPanelActionResultDto> CompleteLetsEncryptAsync(long instanceId, CancellationToken cancellationToken)
    {
        var gate = _letsEncryptLocks.GetOrAdd(instanceId, _ => new SemaphoreSlim(1, 1));
        await gate.WaitAsync(cancellationToken);
        try
        {
            using var scope = scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var profile = await context.InstanceWebPanel
                .FirstOrDefaultAsync(p => p.AtherInstanceModelId == instanceId, cancellationToken);
            if (profile?.PendingOrderUrl == null || profile.PendingHostname == null)
                return Fail("There's no Let's Encrypt order to finish. Start one first.");
            // The certificate is only worth ordering when the core can take it.
            if (atherInstanceManager.GetClient(instanceId) == null) return Fail("The instance isn't connected.");

            try
            {
                var (acme, _) = await AcmeFor(context, profile.LetsEncryptStaging, null, cancellationToken);
                var order = await acme.GetOrderAsync(profile.PendingOrderUrl, cancellationToken);
                if (order.Status == "invalid") return await Abandon(context, profile, "Let's Encrypt gave up on this order.");

                foreach (var url in order.AuthorizationUrls)
                {
                    var authorization = await acme.GetAuthorizationAsync(url, cancellationToken);
                    if (authorization.Status == "pending")
                    {
                        var challenge = authorization.Challenges.FirstOrDefault(c => c.Type == "dns-01");
                        if (challenge == null) return await Abandon(context, profile, "The order has no DNS challenge.");
                        await acme.RespondToChallengeAsync(challenge.Url, cancellationToken);
                        authorization = await WaitFor(() => acme.GetAuthorizationAsync(url, cancellationToken),
                            a => a.Status != "pending", cancellationToken);
                    }
                    if (authorization.Status != "valid")
                    {
                        var reason = authorization.Challenges.Select(c => c.Error).FirstOrDefault(e => e != null);
                        return await Abandon(context, profile,
                            $"Let's Encrypt couldn't verify the TXT record for {authorization.Identifier}{(reason == null ? "." : $": {reason}")}");
                    }
                }

                using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
                order = await WaitFor(() => acme.GetOrderAsync(order.Url, cancellationToken),
                    o => o.Status != "pending", cancellationToken);
                if (order.Status == "ready")
                    order = await acme.FinalizeAsync(order, SigningRequest(profile.PendingHostname, key), cancellationToken);
                order = await WaitFor(() => acme.GetOrderAsync(order.Url, cancellationToken),
                    o => o.Status is not ("pending" or "ready" or "processing"), cancellationToken);
                if (order.Status != "valid" || order.CertificateUrl == null)
                    return await Abandon(context, profile, "Let's Encrypt didn't issue the certificate.");

                var chain = await acme.DownloadCertificateAsync(order.CertificateUrl, cancellationToken);
                using var certificate = X509Certificate2.CreateFromPem(chain);
                var facts = CertificateIssuer.Describe(certificate);

                var result = await OnCore(instanceId,
                    client => client.InstallWebPanelCertificates(chain, key.ExportPkcs8PrivateKeyPem(), "", cancellationToken),
                    cancellationToken);
                // The key of this order's certificate lives only in this call, so a refused
                // install ends the order.
                if (!result.Success)
                    return await Abandon(context, profile, $"The core didn't take the certificate: {result.Error}");

                profile.IssuedFingerprint = facts.Sha256Fingerprint;
                profile.IssuedHostname = profile.PendingHostname;
                profile.IssuedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                profile.IssuedNotAfterUnixMs = facts.NotAfterUnixMs;
                profile.IssuedStaging = profile.LetsEncryptStaging;
                profile.LastError = null;
                profile.LastErrorUnixMs = null;
                ClearPending(profile);
                await context.SaveChangesAsync(CancellationToken.None);
                return result;
            }
            catch (Exception e) when (e is AcmeException or HttpRequestException or TimeoutException or CryptographicException
                                          || (e is TaskCanceledException && !cancellationToken.IsCancellationRequested))
            {
                // The order is kept: a slow authority or a record not yet seen can be finished later.
                RecordError(profile, e);
                await context.SaveChangesAsync(CancellationToken.None);
                return Fail(profile.LastError!);
            }
        }
        finally
        {
            gate.Release();
        }
    }

    /// <summary>A CSR for the hostname, with it as a SAN, signed by the panel's own key.</summary>
    internal static byte[] SigningRequest(string hostname, ECDsa key)
    {
        var request = new CertificateRequest($"CN={hostname}", key, HashAlgorithmName.SHA256);

        // Let's Encrypt reads the SAN, not the common name.
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName(hostname);
        // The SAN extension is marked non-critical (false).
        request.CertificateExtensions.Add(names.Build(false));

        return request.CreateSigningRequest();
    }

    /// <summary>The account for the chosen authority, registering one on first use.</summary>
    private async Task<(AcmeClient acme, AcmeAccountModel account)> AcmeFor(
        AppDbContext context, bool staging, string? email, CancellationToken cancellationToken)
    {
        // There is one account row per authority (staging or production), shared by all instances.
        var account = await context.AcmeAccount.FirstOrDefaultAsync(a => a.Staging == staging, cancellationToken);
        var directory = DirectoryOverride ?? (staging ? AcmeClient.LetsEncryptStaging : AcmeClient.LetsEncryptProduction);

        email = string.IsNullOrWhiteSpace(email) ? null : email.Trim();

        // A new key is made only when none is stored. The URL is then reset, because an existing
        // account URL belongs to the old key.
        if (account?.AccountKeyPem == null)
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            (account ??= context.AcmeAccount.Add(new AcmeAccountModel { Staging = staging }).Entity)
                .AccountKeyPem = key.ExportPkcs8PrivateKeyPem();
            account.AccountUrl = null;
            account.CreatedUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        // A blank email keeps the email already stored rather than clearing it.
        if (email != null) account.Email = email;

        // This key is not disposed here. It is handed to AcmeClient.
        var accountKey = ECDsa.Create();
        accountKey.ImportFromPem(account.AccountKeyPem);

        var acme = new AcmeClient(AcmeHttpFor(directory), directory, accountKey, account.AccountUrl);
        // The returned URL is saved, so later calls reuse the registered account.
        account.AccountUrl = await acme.EnsureAccountAsync(account.Email, cancellationToken);
        await context.SaveChangesAsync(cancellationToken);

        return (acme, account);
    }

    /// <summary>
    /// Poll <paramref name="poll"/> until it answers <paramref name="done"/>, giving up after the
    /// validation timeout.
    /// </summary>
    private static async Task<T> WaitFor<T>(Func<Task<T>> poll, Func<T, bool> done, CancellationToken cancellationToken)
    {
        // Polls at least once, even after the deadline has passed. The deadline check comes after
        // each poll, so the total wait can run a little past 90 seconds.
        var deadline = DateTime.UtcNow + ValidationTimeout;
        while (true)
        {
            var value = await poll();
            if (done(value)) return value;

            if (DateTime.UtcNow > deadline)
                throw new TimeoutException(
                    "Let's Encrypt is taking longer than expected. Try finishing again in a minute; the order keeps.");

            // Cancellation stops the wait during the delay, but not during a poll.
            await Task.Delay(PollInterval, cancellationToken);
        }
    }

    /// <summary>End a failed order and say why, without leaving the admin a record that can't be finished.</summary>
    private static async Task<WebPanelActionResultDto> Abandon(AppDbContext context, InstanceWebPanelModel profile, string error)
    {
        RecordError(profile, new InvalidOperationException(error));
        ClearPending(profile);
        // Saves with CancellationToken.None so the cleared order is still stored when the request
        // has been cancelled.
        await context.SaveChangesAsync(CancellationToken.None);
        return Fail($"{error} Start a new order to get a new TXT value.");
    }

    private static void ClearPending(InstanceWebPanelModel profile)
    {
        profile.PendingOrderUrl = null;
        profile.PendingHostname = null;
        profile.PendingTxtName = null;
        profile.PendingTxtValue = null;
        profile.PendingCreatedUnixMs = null;
        profile.PendingExpiresUnixMs = null;
    }

    private static void RecordError(InstanceWebPanelModel profile, Exception ex)
    {
        // Phrase the common failures in terms the admin can act on, rather than an HTTP status.
        var message = ex switch
        {
            AcmeException { Type: "rateLimited" } a => $"Let's Encrypt's rate limit: {a.Message}",
            AcmeException a => $"Let's Encrypt: {a.Message}",
            HttpRequestException hr => $"Admin couldn't reach Let's Encrypt: {hr.Message}",
            TaskCanceledException => "Let's Encrypt didn't answer in time.",
            _ => ex.Message
        };

        // Caps the stored message at 2000 characters.
        profile.LastError = message.Length > 2000 ? message[..2000] : message;
        profile.LastErrorUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// Run a core-side panel operation, turning "this core is too old to know it" into something the
    /// admin can act on rather than a bare gRPC error.
    /// </summary>
    private async Task<WebPanelActionResultDto> OnCore(
        long instanceId, Func<AudioEngineGrpcClient, Task<ValbeLia.Protos.WebPanelActionResponse>> call,
        CancellationToken cancellationToken)
    {
        var client = atherInstanceManager.GetClient(instanceId);
        if (client == null) return Fail("The instance isn't connected.");

        // Every core operation runs as the admin caller, including the call made by the delegate.
        using var asAdmin = GrpcCaller.AsAdmin();
        try
        {
            var result = (await call(client)).ToDto();
            // Deliberately not awaited, so the caller does not wait for the issue refresh.
            // Failures are logged by RefreshIssuesQuietly.
            _ = RefreshIssuesQuietly(instanceId);
            return result;
        }
        catch (RpcException e) when (e.StatusCode == StatusCode.Unimplemented)
        {
            return Fail("This core predates the self-hosted browser panel. Update it to manage the panel from Admin.");
        }
        catch (RpcException e)
        {
            logger.LogWarning("Browser panel call on instance {InstanceId} failed: {Error}", instanceId, e.Status.Detail);
            return Fail($"The core returned an error: {e.Status.Detail}");
        }
    }

    private async Task RefreshIssuesQuietly(long instanceId)
    {
        try
        {
            // Uses CancellationToken.None because the request's token may already be cancelled
            // once the response is returned.
            await RefreshIssuesAsync(instanceId, CancellationToken.None);
        }
        catch (Exception e)
        {
            logger.LogDebug(e, "Refreshing browser panel issues for instance {InstanceId} failed", instanceId);
        }
    }

    private static async Task<InstanceWebPanelModel> Profile(
        AppDbContext context, long instanceId, CancellationToken cancellationToken)
    {
        // When no row exists, a new one is added but not saved. The caller must call
        // SaveChangesAsync.
        return await context.InstanceWebPanel.FirstOrDefaultAsync(p => p.AtherInstanceModelId == instanceId, cancellationToken)
               ?? context.InstanceWebPanel.Add(new InstanceWebPanelModel { AtherInstanceModelId = instanceId }).Entity;
    }

    /// <summary>
    /// A null input gives an empty list. Entries are trimmed and blank ones are dropped.
    /// </summary>
    private static List<string> Clean(IEnumerable<string>? values) =>
        values?.Select(v => v.Trim()).Where(v => v.Length > 0).ToList() ?? [];

    private static WebPanelActionResultDto Fail(string error) => new() { Success = false, Error = error };

    private static HttpClient CreateAcmeHttp()
    {
        // 30 seconds per ACME request. This is separate from the 90-second validation wait.
        var http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        http.DefaultRequestHeaders.UserAgent.ParseAdd("AtherAdmin-ACME/1.0");
        return http;
    }
}
