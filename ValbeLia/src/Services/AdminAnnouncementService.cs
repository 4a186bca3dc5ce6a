using System.Reflection;
using System.Text;
using Makaretu.Dns;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace ValbeLia.Services;

/// <summary>What this Admin advertises: the instance name, the port and the TXT properties.</summary>
public sealed record AdminAnnouncement(string InstanceName, ushort Port, IReadOnlyList<KeyValuePair<string, string>> Properties);

/// <summary>
/// Makes this Admin discoverable on the local network with Multicast DNS (RFC 6762) + DNS-SD (RFC 6763):
/// registers <c>_bradavik._tcp</c> with TXT properties (id, v, scheme, path, name, ca) and refreshes the
/// advertisement periodically.
///
/// It only advertises when the identity allows it and an http/https endpoint is bound; otherwise it stays
/// silent (and withdraws a previous announcement).
///
/// Announcing starts once the application has started, so the server has published its addresses; once the
/// service stops we withdraw and dispose the responder (a new one is built on the next run).
/// </summary>
public sealed class AdminAnnouncementService : BackgroundService
{
    private readonly AdminIdentityService _adminIdentity;
    private readonly IServer _server;
    private readonly IHostApplicationLifetime _lifetime;
    private readonly ILogger<AdminAnnouncementService> _logger;

    public const string ServiceType = "_bradavik._tcp";

    /// <summary>How often to re-check the options and the endpoint, and to refresh the advertisement.</summary>
    public static readonly TimeSpan RefreshInterval = TimeSpan.FromSeconds(60);
    public const string IdentityPath = "/api/AdminIdentity/GetPublic";

    private const int MaxLabel = 63;
    private const int MaxTxtName = 60;

    private MulticastService? _mdns;

    private ServiceDiscovery? _discovery;

    /// <summary>The profile we currently advertise (null when silent) — kept so we can withdraw it.</summary>
    private ServiceProfile? _profile;

    /// <summary>The announcement we currently advertise (null when silent).</summary>
    private AdminAnnouncement? _current;

    public AdminAnnouncementService(
        AdminIdentityService adminIdentity,
        IServer server,
        IHostApplicationLifetime lifetime,
        ILogger<AdminAnnouncementService> logger)
    {
        _adminIdentity = adminIdentity;
        _server = server;
        _lifetime = lifetime;
        _logger = logger;
    }

    /// <summary>
    /// The chosen http/https endpoint, preferring a non-loopback address, then https.
    /// </summary>
    public static (string Scheme, ushort Port)? PickEndpoint(IEnumerable<string> addresses)
    {
        var candidates = addresses
            .Select(Parse)
            .Where(e => e.HasValue)
            .Select(e => e!.Value)
            .OrderBy(e => e.IsLoopback)
            .ThenBy(e => e.Scheme == Uri.UriSchemeHttps ? 0 : 1)
            .ToList();
        return candidates.Count == 0 ? null : (candidates[0].Scheme, candidates[0].Port);
    }

    private static (string Scheme, ushort Port, bool IsLoopback)? Parse(string address)
    {
        string? scheme = address.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? Uri.UriSchemeHttps
            : address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? Uri.UriSchemeHttp
            : null;
        if (scheme is null)
        {
            return null;
        }
        // Skips the scheme plus "://" (scheme length + 3); a trailing slash is dropped so the port
        // digits end the string.
        string rest = address[(scheme.Length + 3)..].TrimEnd('/');
        // host:port — the port follows the last colon.
        int colon = rest.LastIndexOf(':');
        if (colon <= 0 || !ushort.TryParse(rest[(colon + 1)..], out ushort port) || port == 0)
        {
            return null;
        }
        // Brackets around an IPv6 host are removed so "[::1]" counts as loopback.
        string host = rest[..colon].Trim(['[', ']']).ToLowerInvariant();
        bool loopback = host is "localhost" or "::1" || host.StartsWith("127.", StringComparison.Ordinal);
        return (scheme, port, loopback);
    }

    /// <summary>The record this Admin advertises for the given endpoint.</summary>
    /// <remarks>
    /// The instance name is a single label: dots and control characters are removed, and a name over 63 bytes
    /// (RFC 6763 §4.1.1) is shortened.
    /// </remarks>
    public static AdminAnnouncement Describe(AdminIdentitySnapshot identity, string scheme, ushort port, string version)
    {
        // identity.Id must be at least 8 characters here, or the slice throws.
        string label = identity.Name ?? "BradaVik " + identity.Id[..8];
        label = new string(label.Where(c => c != '.' && !char.IsControl(c)).ToArray()).Trim();
        if (Encoding.UTF8.GetByteCount(label) > MaxLabel)
        {
            // Cuts to at most 40 characters and 63 UTF-8 bytes, without splitting a surrogate pair.
            int length = Math.Min(label.Length, 40);
            while (length > 0 && (char.IsHighSurrogate(label[length - 1])
                || Encoding.UTF8.GetByteCount(label.AsSpan(0, length)) > MaxLabel))
            {
                length--;
            }
            label = label[..length].Trim();
        }
        var properties = new List<KeyValuePair<string, string>>
        {
            new("id", identity.Id), new("v", version), new("scheme", scheme), new("path", IdentityPath),
        };
        if (!string.IsNullOrEmpty(identity.Name))
        {
            // The TXT name is cut to 60 characters, independently of the instance label.
            properties.Add(new("name", identity.Name.Length > MaxTxtName ? identity.Name[..MaxTxtName] : identity.Name));
        }
        if (identity.CaFingerprints.Count > 0)
        {
            // At most 8 fingerprints, 16 hex digits each: 8 × 16 + 7 commas = 135 characters, well
            // under a 255-byte TXT string.
            properties.Add(new("ca", string.Join(',', identity.CaFingerprints.Take(8).Select(ShortFingerprint))));
        }
        // A name made only of dots or control characters falls back to "BradaVik".
        return new AdminAnnouncement(label.Length == 0 ? "BradaVik" : label, port, properties);
    }

    /// <summary>`ca` browse property: the first 16 hex digits of a fingerprint, upper-case.</summary>
    public static string ShortFingerprint(string fingerprint)
    {
        // Separators such as ':' are dropped before counting, so "ab:cd:ef" gives "ABCDEF".
        return new string(fingerprint.Where(Uri.IsHexDigit).Take(16).ToArray()).ToUpperInvariant();
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // ApplicationStarted fires only when the host finished starting, so the server already published its
        // addresses.
        var started = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        using var onStarted = _lifetime.ApplicationStarted.Register(() => started.TrySetResult());
        // Stopping before the host has started cancels the wait, so nothing is ever announced.
        using var onStopping = stoppingToken.Register(() => started.TrySetCanceled(stoppingToken));
        try
        {
            await started.Task;
        }
        catch (OperationCanceledException)
        {
            return;
        }
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                await RefreshAsync(stoppingToken);
            }
            catch (Exception ex) when (!stoppingToken.IsCancellationRequested)
            {
                _logger.LogWarning(ex, "Could not announce this Admin on the network");
            }
            try
            {
                await Task.Delay(RefreshInterval, stoppingToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
        // Runs on every normal exit of the loop, so the goodbye is sent and the sockets are
        // released.
        Stop();
    }

    private async Task RefreshAsync(CancellationToken cancellationToken)
    {
        var identity = await _adminIdentity.GetAsync(cancellationToken);
        // Before the server publishes its addresses the feature can be missing; that is treated as
        // no endpoint, which means silence.
        var endpoint = PickEndpoint(_server.Features.Get<IServerAddressesFeature>()?.Addresses ?? new List<string>());
        var announcement = identity.AnnounceOnNetwork && endpoint is { } chosen
            ? Describe(identity, chosen.Scheme, chosen.Port, Version())
            : null;
        // An unchanged announcement is not re-sent, so the minute refresh only acts on a change.
        if (Same(announcement, _current))
        {
            return;
        }
        // The old profile must be unadvertised before a new one, or the previous name and port
        // would stay cached on peers.
        Withdraw();
        if (announcement is null)
        {
            // Silent means no responder either; it is rebuilt if announcing is switched back on.
            Stop();
            _current = null;
            return;
        }
        if (_mdns is null)
        {
            _mdns = new MulticastService();
            _discovery = new ServiceDiscovery(_mdns);
            _mdns.Start();
        }
        var profile = new ServiceProfile(announcement.InstanceName, ServiceType, announcement.Port);
        foreach (var (key, value) in announcement.Properties)
        {
            profile.AddProperty(key, value);
        }
        _discovery!.Advertise(profile);
        // Sends the announcement twice for unsolicited delivery, as multicast can lose a packet.
        for (var i = 0; i < 2; i++) _discovery.Announce(profile);
        _profile = profile;
        _current = announcement;
        _logger.LogInformation("Announcing this Admin on the network as '{Name}' ({Type}, port {Port})",
            announcement.InstanceName, ServiceType, announcement.Port);
    }

    /// <summary>Whether announcing this announcement record would be a no-op for that other announcement (null = silent).</summary>
    private static bool Same(AdminAnnouncement? a, AdminAnnouncement? b)
    {
        if (a is null)
        {
            return b is null;
        }
        return b is not null && a.InstanceName == b.InstanceName && a.Port == b.Port
            && a.Properties.SequenceEqual(b.Properties);
    }

    /// <summary>Removes this Admin's advertisement from the network (TTL 0 goodbye), if it has one.</summary>
    private void Withdraw()
    {
        if (_profile is not null && _discovery is not null)
        {
            try
            {
                _discovery.Unadvertise(_profile);
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Could not withdraw this Admin's announcement");
            }
        }
        // Cleared even if unadvertising failed, so a later withdraw is never retried for this
        // profile.
        _profile = null;
    }

    private void Stop()
    {
        Withdraw();
        _discovery?.Dispose();
        _discovery = null;
        _mdns?.Stop();
        _mdns?.Dispose();
        _mdns = null;
    }

    /// <summary>The assembly's informational version without build metadata.</summary>
    private static string Version()
    {
        string? version = typeof(AdminAnnouncementService).Assembly
            .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        return string.IsNullOrEmpty(version) ? "0.0.0.0" : version.Split('+')[0];
    }
}
