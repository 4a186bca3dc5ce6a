/*
 * Makes plain HTTP end in 301 redirects to HTTPS. Arrange rewrites a Kestrel JSON object, using
 * Redirecting to move chosen HTTP endpoints into the enabled section with the Marker flag and to
 * park the rest in the disabled section. At runtime, UseHttpsRedirectEndpoints redirects requests
 * on marked ports, and AddSamePortHttpsRedirect answers plain HTTP sent to HTTPS ports. Both
 * recompute their ports from Kestrel:Endpoints on every configuration reload.
 */
using System.Text;
using System.Text.Json.Nodes;
using System.Net;
using System.Buffers;
using System.IO.Pipelines;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Primitives;

namespace ValbeLia.WebServer.Services;

public static class HttpsRedirect
{
    private static readonly HashSet<string> WildcardHosts = new(StringComparer.OrdinalIgnoreCase)
        { ":", "::", "0.0.0.0", "*", "+" };

    private static readonly HashSet<string> LoopbackHosts = new(StringComparer.OrdinalIgnoreCase)
        { "localhost", "127.0.0.1", "::1" };


    /// <summary>
    /// A host name that is neither loopback nor a literal IP address is treated like a wildcard.
    /// </summary>
    private static bool ListensEverywhere(string host) =>
        WildcardHosts.Contains(host) ||
        (!LoopbackHosts.Contains(host) && !IPAddress.TryParse(host, out _));

    private static bool Overlap((string Scheme, string Host, int Port) a, (string Scheme, string Host, int Port) b) =>
        a.Port == b.Port &&
        (ListensEverywhere(a.Host) || ListensEverywhere(b.Host) ||
         a.Host == b.Host ||
         (LoopbackHosts.Contains(a.Host) && LoopbackHosts.Contains(b.Host)));

    /// <summary>
    /// Returns nothing unless the redirect-flagged URLs include HTTPS and no HTTP. Otherwise it
    /// picks non-flagged HTTP endpoints that clash with no flagged endpoint and no earlier pick, so
    /// the first of several overlapping candidates wins. Unparsable URLs are ignored on both sides.
    /// </summary>
    public static IReadOnlyList<int> Redirecting(IReadOnlyList<(string? Url, bool Redirect)> endpoints)
    {
        var parsed = endpoints
            .Select(e => KestrelSettingsFile.ParseUrl(e.Url))
            .ToList();
        var userHttps = Enumerable.Range(0, endpoints.Count)
            .Where(i => endpoints[i].Redirect && parsed[i].HasValue)
            .Select(i => parsed[i]!.Value)
            .ToList();

        if (!userHttps.Any(u => u.Scheme == "https") || userHttps.Any(u => u.Scheme == "http"))
            return [];

        var alwaysHttp = new List<int>();
        for (var i = 0; i < endpoints.Count; i++)
        {
            if (endpoints[i].Redirect || parsed[i] is not { Scheme: "http" } url)
                continue;
            if (userHttps.Any(e => Overlap(e, url)) || alwaysHttp.Any(c => Overlap(parsed[c]!.Value, url)))
                continue;
            alwaysHttp.Add(i);
        }
        return alwaysHttp;
    }

    public const string Marker = "RedirectToHttps";
    private const int MaxHeadBytes = 8192;

    /// <summary>
    /// Enabled endpoints without the marker stay put. Every other endpoint is detached and
    /// re-filed: chosen ones go into the enabled section with the marker set, and the rest go into
    /// the disabled section with it cleared. A section is created only when something must go into
    /// it.
    /// </summary>
    public static void Arrange(JsonObject kestrel, string enabledSection, string disabledSection)
    {
        var enabled = kestrel[enabledSection] as JsonObject;
        var disabled = kestrel[disabledSection] as JsonObject;

        var endpoints = new List<(string Name, JsonObject Object, bool Redirect)>();
        foreach (var (section, sectionRedirect) in new[] { (enabled, true), (disabled, false) })
        {
            if (section is null) continue;
            foreach (var (name, node) in section)
                if (node is JsonObject o)
                    endpoints.Add((name, o, sectionRedirect && !IsMarked(o)));
        }
        var alwaysHttp = Redirecting(endpoints.Select(e => (e.Object["Url"]?.ToString(), e.Redirect)).ToList()).ToHashSet();

        for (var i = 0; i < endpoints.Count; i++)
        {
            var (name, obj, redirect) = endpoints[i];
            if (redirect) continue;

            // A JsonNode can have only one parent, so it must be detached before being added
            // again.
            obj.Parent?.AsObject().Remove(name);
            if (alwaysHttp.Contains(i))
            {
                obj[Marker] = true;
                enabled ??= Section(kestrel, enabledSection);
                enabled[name] = obj;
            }
            else
            {
                obj.Remove(Marker);
                disabled ??= Section(kestrel, disabledSection);
                disabled[name] = obj;
            }
        }

        if (disabled is { Count: 0 })
            kestrel.Remove(disabledSection);
    }

    private static JsonObject Section(JsonObject kestrel, string name)
    {
        var section = new JsonObject();
        kestrel[name] = section;
        return section;
    }

    public static bool IsMarked(JsonObject endpoint) =>
        endpoint[Marker] is JsonValue v && v.TryGetValue<bool>(out var redirect) && redirect;

    public static HttpsRedirectState? State(IConfiguration configuration)
    {
        var httpPorts = new HashSet<int>();
        var https = new List<(string Scheme, string Host, int Port)>();
        foreach (var endpoint in configuration.GetSection("Kestrel:Endpoints").GetChildren())
        {
            if (KestrelSettingsFile.ParseUrl(endpoint["Url"]) is not { } url)
                continue;
            if (bool.TryParse(endpoint[Marker], out var restored) && restored)
            {
                if (url.Scheme == "http") httpPorts.Add(url.Port);
            }
            else if (url.Scheme == "https")
            {
                https.Add(url);
            }
        }

        if (httpPorts.Count == 0 || https.Count == 0)
            return null;

        var listenIndex = https.FindIndex(u => ListensEverywhere(u.Host));
        return new HttpsRedirectState(httpPorts, https[listenIndex >= 0 ? listenIndex : 0].Port);
    }

    public static string Location(HttpRequest request, int httpsPort)
    {
        var host = request.Host.HasValue ? request.Host.Host : "localhost";
        if (host.Contains(':') && !host.StartsWith('['))
            host = $"[{host}]";
        var authority = httpsPort == 443 ? host : $"{host}:{httpsPort}";
        return $"https://{authority}{request.PathBase}{request.Path}{request.QueryString}";
    }

    public static IApplicationBuilder UseHttpsRedirectEndpoints(
        this IApplicationBuilder app, IConfiguration configuration)
    {
        var state = State(configuration);
        // The lambda reassigns the captured state, so later requests see reloaded values; s below
        // reads it once per request.
        ChangeToken.OnChange(
            configuration.GetReloadToken,
            () => { state = State(configuration); });

        return app.Use(async (context, next) =>
        {
            var s = state;
            if (s is not null && !context.Request.IsHttps &&
                s.Ports.Contains(context.Connection.LocalPort))
            {
                // Next is not called, so the request ends with the redirect.
                context.Response.StatusCode = StatusCodes.Status301MovedPermanently;
                context.Response.Headers.Location =
                    Location(context.Request, s.HttpsPort);
            }
            else
            {
                await next();
            }
        });
    }

    public static IReadOnlySet<int> HttpsPorts(IConfiguration configuration)
    {
        var ports = new HashSet<int>();
        foreach (var endpoint in configuration.GetSection("Kestrel:Endpoints").GetChildren())
        {
            if (bool.TryParse(endpoint[Marker], out var restored) && restored)
                continue;
            if (KestrelSettingsFile.ParseUrl(endpoint["Url"]) is { Scheme: "https" } url)
                ports.Add(url.Port);
        }
        return ports;
    }

    public static WebApplicationBuilder AddSamePortHttpsRedirect(this WebApplicationBuilder builder)
    {
        IConfiguration configuration = builder.Configuration;
        var ports = HttpsPorts(configuration);
        ChangeToken.OnChange(configuration.GetReloadToken, () => { ports = HttpsPorts(configuration); });

        // Passing a getter lets each new connection see ports recomputed after a reload.
        builder.WebHost.ConfigureKestrel(options => options.ConfigureEndpointDefaults(listen =>
            listen.Use(next => connection => RedirectPlainHttpAsync(connection, next, () => ports))));
        return builder;
    }

    public static string SamePortLocation(string requestHead, int port)
    {
        var lines = requestHead.Split("\r\n");
        var target = "/";
        var firstLine = lines.Length > 0 ? lines[0].Split(' ') : [];
        if (firstLine.Length >= 2)
            target = firstLine[1];

        string? host = null;
        foreach (var line in lines.Skip(1))
        {
            if (line.Length == 0)
                break;
            var colon = line.IndexOf(':');
            if (colon <= 0)
                continue;
            if (line[..colon].Trim().Equals("host", StringComparison.OrdinalIgnoreCase))
                host = line[(colon + 1)..].Trim();
        }

        // These fallbacks keep the Location value on one header line and the target a local path.
        // A missing or disallowed host becomes localhost with this port, and a target not starting
        // with a single slash becomes /.
        if (string.IsNullOrEmpty(host) || !host.All(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '.' or ':' or '[' or ']' or '_'))
            host = $"localhost:{port}";
        if (!target.StartsWith('/') || target.StartsWith("//") || target.IndexOfAny(['\r', '\n']) >= 0)
            target = "/";

        return $"https://{host}{target}";
    }

    /// <summary>
    /// Only connections to an HTTPS port are inspected. An empty first read or a first byte of 0x16
    /// passes the connection on; anything else gets a 301 with Connection: close and never reaches
    /// next.
    /// </summary>
    private static async Task RedirectPlainHttpAsync(ConnectionContext connection, ConnectionDelegate next,
        Func<IReadOnlySet<int>> httpsPorts)
    {
        if (connection.LocalEndPoint is not IPEndPoint local || !httpsPorts().Contains(local.Port))
        {
            await next(connection);
            return;
        }

        var input = connection.Transport.Input;
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(connection.ConnectionClosed);
        // Caps the wait for the request head at 10 seconds; on timeout or close the method just
        // returns.
        timeout.CancelAfter(TimeSpan.FromSeconds(10));

        ReadResult result;
        try { result = await input.ReadAsync(timeout.Token); }
        catch (OperationCanceledException) { return; }

        var buffer = result.Buffer;
        if (buffer.IsEmpty || buffer.FirstSpan[0] == 0x16)
        {
            // Consuming nothing lets the next handler reread these bytes.
            input.AdvanceTo(buffer.Start);
            await next(connection);
            return;
        }

        try
        {
            while (!result.IsCompleted && buffer.Length < MaxHeadBytes && !HasHeadEnd(buffer))
            {
                // Marking the buffer as examined but not consumed makes the next ReadAsync wait
                // for new data rather than return the same bytes.
                input.AdvanceTo(buffer.Start, buffer.End);
                result = await input.ReadAsync(timeout.Token);
                buffer = result.Buffer;
            }
        }
        catch (OperationCanceledException) { return; }

        // At most MaxHeadBytes are decoded, even if the last read went past that limit.
        var head = Encoding.ASCII.GetString(buffer.Slice(0, Math.Min(buffer.Length, MaxHeadBytes)));
        input.AdvanceTo(buffer.End);

        var response = "HTTP/1.1 301 Moved Permanently\r\nLocation: " +
            SamePortLocation(head, local.Port) +
            "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n";
        await connection.Transport.Output.WriteAsync(Encoding.ASCII.GetBytes(response));
        await connection.Transport.Output.CompleteAsync();
    }

    /// <summary>
    /// Looks for the blank line that ends the head without consuming anything from the pipe.
    /// </summary>
    private static bool HasHeadEnd(ReadOnlySequence<byte> buffer)
    {
        var reader = new SequenceReader<byte>(buffer);
        return reader.TryReadTo(out ReadOnlySequence<byte> _, "\r\n\r\n"u8, false);
    }
}
