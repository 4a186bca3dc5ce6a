/*
 * Finds peer admins on the local network and keeps them in memory. A browse is started either by
 * the background loop or by callers of GetAsync. It runs an mDNS query for one service type, reads
 * the TXT properties of each answering service and fetches that peer's public identity over HTTP
 * or HTTPS. Each peer is stored in a concurrent map keyed by its id. Cached filters that map by
 * age and sorts it, and FindById and FindByCa search that view. A semaphore allows one browse at a
 * time, and _lastBrowse lets GetAsync skip browsing while the last successful browse is still
 * recent.
 */
using System.Collections.Concurrent;
using System.Net.Http.Json;
using ValbeLia.WebServer.DataTransferObjects;
using Zeroconf;

namespace ValbeLia.Services;

/// <summary>
/// Looks for other Quamenia Admins on the LAN over mDNS, and remembers them.
/// </summary>
public sealed class AdminDirectoryService : BackgroundService
{
    private readonly AdminIdentityService _adminIdentity;
    private readonly CoreAccessMonitor _coreAccess;
    private readonly ILogger<AdminDirectoryService> _logger;

    private const string BrowseType = "_bradavik._tcp.local.";
    /// <summary>
    /// How long the resolver keeps listening for answers in each browse.
    /// </summary>
    public static readonly TimeSpan BrowseTime = TimeSpan.FromSeconds(3);
    /// <summary>
    /// Used twice: as the background loop's interval and as the window in which GetAsync reuses the
    /// last browse.
    /// </summary>
    public static readonly TimeSpan FreshFor = TimeSpan.FromSeconds(60);
    /// <summary>
    /// Older entries are hidden by Cached but never removed from _known.
    /// </summary>
    public static readonly TimeSpan ForgetAfter = TimeSpan.FromMinutes(10);

    /// <summary>
    /// Keyed by the advertised 32-character id with ordinal comparison, so a later browse
    /// overwrites the entry and refreshes LastSeen.
    /// </summary>
    private readonly ConcurrentDictionary<string, KnownAdmin> _known = new(StringComparer.Ordinal);
    private readonly SemaphoreSlim _browsing = new(1, 1);
    /// <summary>
    /// MinValue makes the first GetAsync call always browse.
    /// </summary>
    private DateTimeOffset _lastBrowse = DateTimeOffset.MinValue;

    /// <summary>
    /// One client for every peer - they are Admins, so they talk HTTPS with a self-signed cert.
    /// </summary>
    private static readonly HttpClient Http = new(new SocketsHttpHandler
    {
        ConnectTimeout = TimeSpan.FromSeconds(3),
        SslOptions = { RemoteCertificateValidationCallback = (_, _, _, _) => true },
    })
    {
        // Caps the whole request at 5 seconds, while the handler caps connecting at 3.
        Timeout = TimeSpan.FromSeconds(5),
    };

    public AdminDirectoryService(AdminIdentityService adminIdentity,
        CoreAccessMonitor coreAccess, ILogger<AdminDirectoryService> logger)
    {
        _adminIdentity = adminIdentity;
        _coreAccess = coreAccess;
        _logger = logger;
    }

    /// <summary>Everyone recent enough to still count as around.</summary>
    public IReadOnlyList<KnownAdmin> Cached() => _known.Values
        .Where(a => DateTimeOffset.UtcNow - a.LastSeen < ForgetAfter)
        .OrderBy(a => a.Name ?? a.Id)
        .ToList();

    /// <summary>
    /// A null or empty id returns null without scanning.
    /// </summary>
    public KnownAdmin? FindById(string id) =>
        string.IsNullOrEmpty(id) ? null : Cached().FirstOrDefault(a => a.Id == id);

    /// <summary>Which Admin issued this Core's ticket. Exact fingerprint first; only then does a key
    /// that has never reported one in fall back to the short fingerprint.</summary>
    public KnownAdmin? FindByCa(string fingerprint) => FindByCa(Cached(), fingerprint);

    /// <summary>
    /// An exact fingerprint match wins. Only if no admin lists the full normalized fingerprint is a
    /// prefix match tried. A prefix match counts only for admins that reported no full fingerprints
    /// at all, so an admin with any full fingerprint never matches by prefix.
    /// </summary>
    public static KnownAdmin? FindByCa(IEnumerable<KnownAdmin> admins, string? fingerprint)
    {
        var normalized = AdminIdentityService.NormalizeFingerprint(fingerprint);
        // A fingerprint that normalizes to empty matches nothing.
        if (normalized.Length == 0)
            return null;

        var prefix = AdminAnnouncementService.ShortFingerprint(normalized);
        // Materialized once because it may be enumerated twice.
        var list = admins.ToList();
        return list.FirstOrDefault(a => a.CaFingerprints.Contains(normalized, StringComparer.Ordinal))
               ?? list.FirstOrDefault(a => a.CaFingerprints.Count == 0
                                           && a.CaPrefixes.Contains(prefix, StringComparer.Ordinal));
    }

    /// <summary>The Admins on the network, running a browse first unless a recent one covers it.</summary>
    public async Task<IReadOnlyList<KnownAdmin>> GetAsync(bool refresh, CancellationToken cancellationToken)
    {
        // For example, with refresh false, a browse 45 seconds ago is reused, while one 61 seconds
        // ago triggers a new browse.
        if (refresh || DateTimeOffset.UtcNow - _lastBrowse > FreshFor)
            await BrowseAsync(cancellationToken);
        return Cached();
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Tenant-less Cores dont mean a thing to other Admins, so zero to browse.
        // Wait till we get a ticket in.
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // The delay comes first, so the first background browse happens FreshFor after
                // start.
                await Task.Delay(FreshFor, stoppingToken);
                if (_coreAccess.GetAll().Count > 0)
                    await BrowseAsync(stoppingToken);
            }
            catch (OperationCanceledException)
            {
                // Only cancellation ends the loop; any other error is logged and the loop waits
                // and tries again.
                break;
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Looking for other Quamenia Admins on the network failed");
            }
        }
    }

    private async Task BrowseAsync(CancellationToken cancellationToken)
    {
        // A zero timeout makes this a non-blocking attempt to take the only permit.
        if (!await _browsing.WaitAsync(0, cancellationToken))
        {
            // Another browse is running. Waiting for it and releasing at once returns when it
            // finishes, so the caller reads its results without starting a second browse.
            await _browsing.WaitAsync(cancellationToken);
            _browsing.Release();
            return;
        }

        try
        {
            // The own identity is needed to leave this admin out of the results.
            var me = await _adminIdentity.GetAsync(cancellationToken);

            IReadOnlyList<IZeroconfHost> hosts;
            try
            {
                hosts = await ZeroconfResolver.ResolveAsync(BrowseType, BrowseTime, cancellationToken: cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogDebug(ex, "mDNS browse for {Type} failed", BrowseType);
                // Returning here leaves _lastBrowse unchanged, so the next GetAsync browses again;
                // the finally block still releases the semaphore.
                return;
            }

            // One ReadAsync runs per service of each host, all concurrently; rejected services
            // yield null.
            var read = await Task.WhenAll(hosts.SelectMany(h => h.Services.Values.Select(s => ReadAsync(h, s, cancellationToken))));
            foreach (var admin in read.Where(a => a != null && a.Id != me.Id))
                _known[admin!.Id] = admin;
            // Set only after a browse that completed.
            _lastBrowse = DateTimeOffset.UtcNow;
        }
        finally
        {
            _browsing.Release();
        }
    }

    /// <summary>
    /// All TXT properties of a service in one dictionary, keys compared without case.
    /// </summary>
    public static IReadOnlyDictionary<string, string> Properties(IService service)
    {
        // If the same key appears in several sets, ignoring case, the last value wins.
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var set in service.Properties ?? Array.Empty<IReadOnlyDictionary<string, string>>())
            foreach (var (key, value) in set)
                result[key] = value;
        return result;
    }

    private async Task<KnownAdmin?> ReadAsync(IZeroconfHost host, IService service, CancellationToken cancellationToken)
    {
        var properties = Properties(service);
        string? id = null;
        // The id must be present and exactly 32 characters long.
        if (!properties.TryGetValue("id", out id) || id is not { Length: 32 })
            return null;

        var address = host.IPAddress ?? host.IPAddresses?.FirstOrDefault();
        if (string.IsNullOrEmpty(address))
            return null;

        // Any scheme other than http or https falls back to http.
        var scheme = properties.TryGetValue("scheme", out var advertisedScheme) && advertisedScheme is "http" or "https"
            ? advertisedScheme
            : "http";
        var path = properties.TryGetValue("path", out var advertisedPath) && advertisedPath.StartsWith('/')
            ? advertisedPath
            : "/api/AdminIdentity/GetPublic";
        // IPv6 addresses contain colons and must be bracketed in a URL, for example fe80::1
        // becomes [fe80::1].
        var literal = address.Contains(':') ? $"[{address}]" : address;
        var baseUrl = $"{scheme}://{literal}:{service.Port}";
        // A value such as "ab12, cd34," becomes ["ab12", "cd34"] because entries are trimmed and
        // empty ones dropped.
        var caFromTxt = properties.TryGetValue("ca", out var advertisedCa)
            ? advertisedCa.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList()
            : new List<string>();

        PublicAdminIdentityDto? public_ = null;
        try
        {
            // If this fails, public_ stays null and the admin is still recorded from its TXT data
            // alone.
            public_ = await Http.GetFromJsonAsync<PublicAdminIdentityDto>(baseUrl + path, cancellationToken);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogDebug(ex, "Could not read the identity of the Admin at {Address}", baseUrl);
        }

        // A fetched identity whose id differs from the advertised one rejects the whole entry.
        if (public_ is not null && public_.Id != id)
            return null;

        // Fetched values take precedence over TXT values. Fingerprints are normalized and empty
        // ones dropped, while CaPrefixes come only from the TXT record.
        return new KnownAdmin(
            Id: id,
            Name: public_?.Name ?? (properties.TryGetValue("name", out var name) ? name : null),
            Url: public_?.Url,
            Contact: public_?.Contact,
            CaFingerprints: public_?.CaFingerprints
                .Select(AdminIdentityService.NormalizeFingerprint)
                .Where(f => f.Length > 0)
                .ToList() ?? new List<string>(),
            CaPrefixes: caFromTxt,
            Address: baseUrl,
            Version: public_?.Version ?? (properties.TryGetValue("v", out var version) ? version : null),
            LastSeen: DateTimeOffset.UtcNow);
    }
}
