using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services.Nmos;

/// <summary>
/// The NMOS nodes Admin knows: cores with NMOS switched on, nodes entered by hand, and the nodes an
/// entered IS-04 registry lists. Each is probed on its IS-04 node API (`/self`) for the table, and
/// the HTTP calls NmosControlService makes to a node go through here, with the node's bearer token.
/// Written from its callers (NmosControlService, NmosController).
/// </summary>
public sealed class NmosNodeDirectory
{
    /// <summary>A node requests can be sent to: its base URL and the token it wants, if any.</summary>
    public sealed record KnownNode(string BaseUrl, string? BearerToken);

    /// <summary>
    /// Applied to every HTTP request this class makes: probes, registry listings and control calls.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<NmosNodeDirectory> _logger;

    /// <summary>
    /// _gate guards _nodes and _known. Both are replaced whole under the lock and never changed in
    /// place.
    /// </summary>
    private readonly object _gate = new();
    private List<NmosNodeDto>? _nodes;
    private Dictionary<string, KnownNode> _known = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Keyed by base URL and API name. DiscoverAsync never clears it, so an entry stays once found.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _versions = new(StringComparer.OrdinalIgnoreCase);

    public NmosNodeDirectory(IServiceScopeFactory scopeFactory, IHttpClientFactory httpClientFactory, ILogger<NmosNodeDirectory> logger)
    {
        _scopeFactory = scopeFactory;
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    /// <summary>scheme://host:port without a trailing slash or an `/x-nmos/...` part.</summary>
    public static string NormalizeBaseUrl(string baseUrl)
    {
        var url = (baseUrl ?? "").Trim();
        var api = url.IndexOf("/x-nmos", StringComparison.OrdinalIgnoreCase);
        // Cuts at the first "/x-nmos", matched case-insensitively.
        if (api >= 0) url = url[..api];
        return url.TrimEnd('/');
    }

    /// <summary>
    /// An href a node hands out (control, manifest) can name an address only the node itself
    /// reaches; its path is kept and put on the base URL the node was reached at.
    /// </summary>
    public static string RebaseHref(string baseUrl, string href)
    {
        if (Uri.TryCreate(href, UriKind.Absolute, out var absolute))
            return NormalizeBaseUrl(baseUrl) + absolute.PathAndQuery;
        // A relative href is joined with exactly one slash.
        return NormalizeBaseUrl(baseUrl) + "/" + href.TrimStart('/');
    }

    /// <summary>The last listed nodes, or a first discovery when none was made yet.</summary>
    public async Task<List<NmosNodeDto>> GetNodesAsync(CancellationToken cancellationToken)
    {
        lock (_gate)
        {
            // Returns a copy of the list; the row objects themselves are shared.
            if (_nodes != null) return _nodes.ToList();
        }
        // Runs outside the lock, so two first callers may both discover; the later result replaces
        // the earlier.
        return await DiscoverAsync(cancellationToken);
    }

    /// <summary>Lists every source again and probes each node.</summary>
    public async Task<List<NmosNodeDto>> DiscoverAsync(CancellationToken cancellationToken)
    {
        var candidates = new List<(NmosNodeDto Row, KnownNode Node)>();
        List<AtherInstanceModel> instances;
        List<NmosEndpointModel> endpoints;
        using (var scope = _scopeFactory.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            instances = await context.AtherInstance.AsNoTracking().Where(i => i.NmosEnabled).ToListAsync(cancellationToken);
            endpoints = await context.NmosEndpoint.AsNoTracking().ToListAsync(cancellationToken);
        }

        foreach (var instance in instances)
        {
            // A core whose GrpcUri does not parse is left out without an error row.
            if (!Uri.TryCreate(instance.GrpcUri, UriKind.Absolute, out var grpc)) continue;
            // IdnHost gives an IPv6 literal without brackets, and they are needed before a port
            // can follow.
            var host = grpc.HostNameType == UriHostNameType.IPv6 ? "[" + grpc.IdnHost + "]" : grpc.IdnHost;
            // The host comes from the gRPC URI, but the port comes from NmosPort and the scheme
            // from NmosUseTls.
            var baseUrl = (instance.NmosUseTls ? "https://" : "http://") + host + ":" + instance.NmosPort;
            candidates.Add((new NmosNodeDto { Source = NmosNodeSource.AtherInstance, QuameniaInstanceId = instance.Id, BaseUrl = baseUrl, SourceLabel = instance.Name },
                new KnownNode(baseUrl, instance.NmosAuthRequired ? instance.NmosAuthSecret : null)));
        }

        foreach (var endpoint in endpoints)
        {
            var baseUrl = NormalizeBaseUrl(endpoint.BaseUrl);
            if (endpoint.Kind == NmosEndpointKind.Node)
            {
                candidates.Add((new NmosNodeDto { Source = NmosNodeSource.Manual, EndpointId = endpoint.Id, BaseUrl = baseUrl, SourceLabel = endpoint.Label },
                    new KnownNode(baseUrl, endpoint.BearerToken)));
                continue;
            }

            // Every endpoint kind other than Node is read as an IS-04 registry.
            var registry = new KnownNode(baseUrl, endpoint.BearerToken);
            try
            {
                var version = await GetApiVersionAsync(registry, "query", cancellationToken);
                var listed = await GetJsonAsync(registry, baseUrl + "/x-nmos/query/" + version + "/nodes", cancellationToken);
                foreach (var node in NmosJson.Items(listed))
                {
                    // Only a node's first API endpoint is used; a node with no host or port there
                    // is skipped.
                    var api = NmosJson.Items(node["api"]?["endpoints"]).FirstOrDefault();
                    var host = NmosJson.Str(api?["host"]);
                    var port = NmosJson.Int(api?["port"]);
                    if (host == null || port == null) continue;
                    // A bare IPv6 host from the registry gets brackets so the port can follow.
                    if (host.Contains(':') && !host.StartsWith('[')) host = "[" + host + "]";
                    var nodeUrl = (NmosJson.Str(api?["protocol"]) ?? "http") + "://" + host + ":" + port;
                    candidates.Add((new NmosNodeDto { Source = NmosNodeSource.Registry, EndpointId = endpoint.Id, BaseUrl = nodeUrl, SourceLabel = endpoint.Label },
                        new KnownNode(nodeUrl, endpoint.BearerToken)));
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // An unreadable registry becomes one error row; it is not probed and cannot be
                // resolved.
                _logger.LogInformation("NMOS registry {Url} could not be read: {Message}", baseUrl, ex.Message);
                candidates.Add((new NmosNodeDto { Source = NmosNodeSource.Registry, EndpointId = endpoint.Id, BaseUrl = baseUrl, SourceLabel = endpoint.Label, Error = ex.Message },
                    registry));
            }
        }

        // Probes run together and fill their rows in place. Rows that already carry an error are
        // not probed.
        await Task.WhenAll(candidates.Where(c => c.Row.Error == null).Select(c => ProbeAsync(c.Row, c.Node, cancellationToken)));

        var nodes = candidates.Select(c => c.Row).ToList();
        lock (_gate)
        {
            _nodes = nodes;
            // Registry rows with an error are dropped, including registry-listed nodes whose probe
            // failed. Core and manual rows stay even when offline, so requests to them are still
            // tried. When base URLs repeat, the first candidate wins, with cores first, then
            // endpoints in the order read.
            _known = candidates.Where(c => c.Row.Error == null || c.Row.Source != NmosNodeSource.Registry)
                .GroupBy(c => c.Node.BaseUrl, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().Node, StringComparer.OrdinalIgnoreCase);
        }
        return nodes.ToList();
    }

    /// <summary>The known node at a base URL; the list is read again once before giving up.</summary>
    public async Task<KnownNode> ResolveAsync(string baseUrl, CancellationToken cancellationToken)
    {
        // Looked up by normalized URL, without regard to case.
        var key = NormalizeBaseUrl(baseUrl);
        lock (_gate)
        {
            if (_known.TryGetValue(key, out var known)) return known;
        }
        // Every miss costs one full discovery, including every registry read and probe.
        await DiscoverAsync(cancellationToken);
        lock (_gate)
        {
            if (_known.TryGetValue(key, out var known)) return known;
        }
        throw new NmosUnknownNodeException(key);
    }

    /// <summary>The highest version the node offers of one API (node, connection, query …).</summary>
    public async Task<string> GetApiVersionAsync(KnownNode node, string api, CancellationToken cancellationToken)
    {
        var key = node.BaseUrl + "|" + api;
        if (_versions.TryGetValue(key, out var cached)) return cached;
        var listed = await GetJsonAsync(node, node.BaseUrl + "/x-nmos/" + api + "/", cancellationToken);
        // A listing such as ["v1.2/", "v1.3/"] gives "v1.3". Versions compare as numbers, so
        // "v1.10" beats "v1.9", and one that does not parse counts as 0.0. Entries without a
        // leading "v" are ignored.
        var version = NmosJson.Strings(listed)
            .Select(v => v.Trim('/'))
            .Where(v => v.StartsWith('v'))
            .OrderByDescending(v => Version.TryParse(v[1..], out var parsed) ? parsed : new Version(0, 0))
            .FirstOrDefault() ?? throw new InvalidOperationException($"{node.BaseUrl} offers no {api} API version.");
        // Concurrent first lookups may both fetch; the later write wins.
        _versions[key] = version;
        return version;
    }

    public async Task<string> GetStringAsync(KnownNode node, string url, CancellationToken cancellationToken)
    {
        using var request = NewRequest(node, HttpMethod.Get, url);
        using var response = await Client().SendAsync(request, cancellationToken);
        // The body is read before the status check; a non-success status throws NmosHttpException
        // carrying the status code.
        var body = await response.Content.ReadAsStringAsync(cancellationToken);
        if (!response.IsSuccessStatusCode)
            throw new NmosHttpException((int)response.StatusCode, $"{url} returned {(int)response.StatusCode}.");
        return body;
    }

    public async Task<JsonNode?> GetJsonAsync(KnownNode node, string url, CancellationToken cancellationToken)
        => JsonNode.Parse(await GetStringAsync(node, url, cancellationToken));

    /// <summary>Sends a JSON body; the status and body come back whatever the status is.</summary>
    public async Task<(int Status, string Body)> SendJsonAsync(KnownNode node, HttpMethod method, string url, JsonNode body, CancellationToken cancellationToken)
    {
        using var request = NewRequest(node, method, url);
        request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
        using var response = await Client().SendAsync(request, cancellationToken);
        // A non-success status does not throw here; the caller reads it from the result.
        return ((int)response.StatusCode, await response.Content.ReadAsStringAsync(cancellationToken));
    }

    private async Task ProbeAsync(NmosNodeDto row, KnownNode node, CancellationToken cancellationToken)
    {
        try
        {
            var version = await GetApiVersionAsync(node, "node", cancellationToken);
            var self = await GetJsonAsync(node, node.BaseUrl + "/x-nmos/node/" + version + "/self", cancellationToken);
            // Online is set only after both the version lookup and /self succeed.
            row.Online = true;
            row.ApiVersion = version;
            row.NodeId = NmosJson.Str(self?["id"]);
            row.Label = NmosJson.Str(self?["label"]);
            row.Hostname = NmosJson.Str(self?["hostname"]);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            row.Online = false;
            row.Error = ex.Message;
        }
    }

    private HttpClient Client()
    {
        // Each call gets a new client from the factory, so setting Timeout here affects only this
        // client.
        var client = _httpClientFactory.CreateClient(nameof(NmosNodeDirectory));
        client.Timeout = Timeout;
        return client;
    }

    private static HttpRequestMessage NewRequest(KnownNode node, HttpMethod method, string url)
    {
        var request = new HttpRequestMessage(method, url);
        // A null or empty token sends no Authorization header.
        if (!string.IsNullOrEmpty(node.BearerToken))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", node.BearerToken);
        return request;
    }
}
