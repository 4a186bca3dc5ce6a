using System.Text.Json;

namespace PeldaRen;

/// <summary>
/// Resolves the server's data directory so both parts agree on where
/// appsettings.json lives.
/// </summary>
public static class ServerSettings
{
    public const string DataDirectoryOverrideVariable = "ATHER_ADMIN_DATA_DIR";
    public const int DefaultHttpPort = 5010;

    /// <summary>
    /// Prefer the machine-wide data directory over the per-user one on
    /// Windows.
    /// </summary>
    public static bool PreferMachineDataDirectory { get; set; }

    public static IEnumerable<string> CandidateDataDirectories()
    {
        var overridePath = Environment.GetEnvironmentVariable(DataDirectoryOverrideVariable);
        // An explicit override always comes first, ahead of every platform default.
        if (!string.IsNullOrWhiteSpace(overridePath))
            yield return Path.GetFullPath(overridePath);

        if (OperatingSystem.IsWindows())
        {
            var userDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ather-admin");
            var machineDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ather-admin");
            // The per-user directory comes first unless the machine
            // directory is preferred.
            yield return PreferMachineDataDirectory ? machineDirectory : userDirectory;
            // The order matters because ResolveServerUri takes the first directory whose settings
            // yield a URL.
            yield return PreferMachineDataDirectory ? userDirectory : machineDirectory;
            // The service account's own profile, in case the registry
            // variable does not reach the process.
            yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                "System32", "config", "systemprofile", "AppData", "Roaming", "ather-admin");
        }
        else if (OperatingSystem.IsMacOS())
        {
            yield return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                "Library", "Application Support", "ather-admin");
        }
        else
        {
            yield return "/opt/ather-admin";
        }
    }

    /// <summary>
    /// The first configured HTTP endpoint among the existing data
    /// directories' appsettings.json files, normalised for a loopback
    /// browser. Falls back to the server's default port.
    /// </summary>
    public static Uri ResolveServerUri()
    {
        foreach (var directory in CandidateDataDirectories())
        {
            var uri = TryReadServerUri(Path.Combine(directory, "appsettings.json"));
            if (uri is not null)
                return uri;
        }

        // With no usable settings anywhere, plain HTTP on port 5010 at localhost is assumed.
        return new Uri($"http://localhost:{DefaultHttpPort}/");
    }

    public static Uri? TryReadServerUri(string settingsPath)
    {
        try
        {
            if (!File.Exists(settingsPath))
                return null;

            using var stream = File.OpenRead(settingsPath);
            using var document = JsonDocument.Parse(stream, new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true,
            });

            var configured = ReadConfiguredUrls(document.RootElement).ToList();
            // Prefer HTTP for the local browser: HTTPS endpoints use the
            // server's self-signed local certificate.
            var url = configured.FirstOrDefault(
                u => u.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                ?? configured.FirstOrDefault(
                    u => u.StartsWith("https://", StringComparison.OrdinalIgnoreCase));

            return url is null ? null : ToLoopbackUri(url);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            // Unreadable or malformed settings are treated as absent so the next candidate
            // directory is tried.
            return null;
        }
    }

    /// <summary>
    /// Both supported settings forms: ASP.NET Core's <c>Kestrel:Endpoints:
    /// *:Url</c> mapping and the flat <c>Urls</c> key.
    /// </summary>
    private static IEnumerable<string> ReadConfiguredUrls(JsonElement root)
    {
        if (TryGetPropertyIgnoreCase(root, "Kestrel", out var kestrel)
            && TryGetPropertyIgnoreCase(kestrel, "Endpoints", out var endpoints)
            && endpoints.ValueKind == JsonValueKind.Object)
        {
            foreach (var endpoint in endpoints.EnumerateObject())
            {
                if (TryGetPropertyIgnoreCase(endpoint.Value, "Url", out var url)
                    && url.ValueKind == JsonValueKind.String)
                {
                    yield return url.GetString()!;
                }
            }
        }

        if (TryGetPropertyIgnoreCase(root, "Urls", out var urls)
            && urls.ValueKind == JsonValueKind.String)
        {
            foreach (var url in urls.GetString()!.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                yield return url;
        }
    }

    private static bool TryGetPropertyIgnoreCase(JsonElement element, string name, out JsonElement value)
    {
        // Non-object elements never match, so lookups on strings or arrays fail rather than throw.
        if (element.ValueKind == JsonValueKind.Object)
            foreach (var property in element.EnumerateObject())
            {
                if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    value = property.Value;
                    return true;
                }
            }

        value = default;
        return false;
    }

    private static readonly string[] WildcardHosts = ["", "*", "+", "0.0.0.0"];

    /// <summary>
    /// Reachable equivalent of a configured bind URL: wildcard binds
    /// collapse to localhost because the local UI is only used from this
    /// machine.
    /// </summary>
    public static Uri? ToLoopbackUri(string configuredUrl)
    {
        var schemeSeparator = configuredUrl.IndexOf("://", StringComparison.Ordinal);
        if (schemeSeparator <= 0)
            return null;

        var scheme = configuredUrl[..schemeSeparator].ToLowerInvariant();
        var rest = configuredUrl[(schemeSeparator + 3)..];
        var slash = rest.IndexOf('/');
        if (slash >= 0)
            rest = rest[..slash];

        // Split host and port, keeping bracketed IPv6 addresses intact.
        var colon = rest.LastIndexOf(':');
        // A trailing "]" means a bare bracketed IPv6 host without a port; the colon check also
        // rejects an empty port as in "host:".
        var hasPort = colon >= 0 && !rest.EndsWith(']') && rest[(colon + 1)..].All(char.IsDigit) && colon < rest.Length - 1;
        var host = hasPort ? rest[..colon] : rest;
        var port = hasPort
            ? int.Parse(rest[(colon + 1)..])
            : scheme == "https" ? 443 : 80;

        var bareHost = host.Trim('[', ']');
        if (WildcardHosts.Contains(bareHost) || bareHost.All(c => c == ':'))
            host = "localhost";
        else if (host.Contains(':') && !host.StartsWith('['))
            host = $"[{host}]";

        // Any path in the configured URL is dropped, leaving only scheme, host, port and a
        // trailing slash.
        return Uri.TryCreate($"{scheme}://{host}:{port}/", UriKind.Absolute, out var uri) ? uri : null;
    }
}

/// <summary>
/// Raised when the server cannot be started or reached; the message is shown
/// in the window.
/// </summary>
public sealed class ServerStartException : Exception
{
    public ServerStartException(string message) : base(message)
    {
    }
}
