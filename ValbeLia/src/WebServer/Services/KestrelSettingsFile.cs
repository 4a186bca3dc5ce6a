using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Services;

/// <summary>A rejected Kestrel change: what was wrong and which endpoint it concerns.</summary>
public sealed class KestrelSettingsException(KestrelSettingsError code, string message, string? endpoint = null) : Exception(message)
{
    public KestrelSettingsError Code { get; } = code;
    public string? Endpoint { get; } = endpoint;
}

/// <summary>
/// The Kestrel section of appsettings.json and the certificate folder beside it: endpoints under
/// Kestrel:Endpoints (on) and Kestrel:DisabledEndpoints (off), each with Url and an optional
/// Certificate {Path, Password}; certificates stored as &lt;thumbprint&gt;.pfx. Saved changes apply
/// at the next start. Written from its callers (KestrelConfigurationController, DeploymentBootstrap).
/// </summary>
public sealed partial class KestrelSettingsFile(string appSettingsPath, string certificatesDirectory, string contentRoot)
{
    /// <summary>
    /// Indented so the rewritten appsettings.json stays readable and editable by hand.
    /// </summary>
    private static readonly JsonSerializerOptions WriteOptions = new() { WriteIndented = true };

    /// <summary>
    /// Names become JSON keys under Kestrel:Endpoints. A ':' is left out because it separates
    /// levels of a .NET configuration key.
    /// </summary>
    [GeneratedRegex("^[A-Za-z0-9_-]+$")]
    private static partial Regex NamePattern();

    /// <summary>
    /// Scheme, host and port of a Kestrel URL ("https://::5010", "http://[::]:80", "http://*:5010",
    /// "https://localhost"), or null when it is not one.
    /// </summary>
    public static (string Scheme, string Host, int Port)? ParseUrl(string? url)
    {
        if (string.IsNullOrWhiteSpace(url)) return null;
        // Splits at the first "://" only.
        var parts = url.Trim().Split("://", 2);
        if (parts.Length != 2) return null;
        var scheme = parts[0].ToLowerInvariant();
        if (scheme is not ("http" or "https")) return null;
        var rest = parts[1].TrimEnd('/');
        if (rest.Length == 0 || rest.Contains('/')) return null;

        string host;
        string? port;
        if (rest.StartsWith('['))
        {
            var close = rest.IndexOf(']');
            if (close < 0) return null;
            host = rest[1..close];
            // The port is "" when nothing follows ']', and null when something other than ':'
            // follows.
            port = rest.Length > close + 1 ? (rest[close + 1] == ':' ? rest[(close + 2)..] : null) : "";
            if (port is null) return null;
        }
        else
        {
            var colon = rest.LastIndexOf(':');
            host = colon < 0 ? rest : rest[..colon];
            port = colon < 0 ? "" : rest[(colon + 1)..];
        }
        if (host.Length == 0) return null;
        // With no port, https gets 443 and http gets 80.
        if (port.Length == 0) return (scheme, host, scheme == "https" ? 443 : 80);
        // Ports outside 1..65535 are rejected, e.g. "0" or "99999".
        return int.TryParse(port, out var number) && number is >= 1 and <= 65535 ? (scheme, host, number) : null;
    }

    /// <summary>A certificate as the UI lists it; valid means inside its validity dates now.</summary>
    public static CertificateInfo Describe(X509Certificate2 certificate)
    {
        // DateTime.Now is local time, like NotBefore and NotAfter of X509Certificate2, so the
        // comparison is made in one time zone.
        var now = DateTime.Now;
        // Takes both the DNS names and the IP addresses of every subject-alternative-name
        // extension.
        var names = certificate.Extensions.OfType<X509SubjectAlternativeNameExtension>()
            .SelectMany(e => e.EnumerateDnsNames().Concat(e.EnumerateIPAddresses().Select(a => a.ToString())))
            .ToArray();
        return new CertificateInfo
        {
            Subject = certificate.Subject,
            Issuer = certificate.Issuer,
            NotBefore = certificate.NotBefore,
            NotAfter = certificate.NotAfter,
            Thumbprint = certificate.Thumbprint,
            IsValid = now >= certificate.NotBefore && now <= certificate.NotAfter,
            SubjectAlternativeNames = names,
        };
    }

    public async Task<KestrelConfigurationModel> LoadAsync()
    {
        var kestrel = (await ReadRootAsync())["Kestrel"] as JsonObject;
        var model = new KestrelConfigurationModel();
        // Enabled endpoints are listed before disabled ones. Each endpoint's Enabled comes from
        // the section it was found in.
        foreach (var (section, enabled) in new[] { ("Endpoints", true), ("DisabledEndpoints", false) })
        {
            // A missing Kestrel object or section is skipped, so a file without Kestrel loads as
            // an empty model.
            if (kestrel?[section] is not JsonObject endpoints) continue;
            foreach (var (name, node) in endpoints)
            {
                // Entries that are not objects are skipped without an error.
                if (node is not JsonObject endpoint) continue;
                // OriginalName lets SaveAsync find this endpoint's old JSON after a rename.
                var model_ = new KestrelEndpointModel
                {
                    Name = name,
                    OriginalName = name,
                    Enabled = enabled,
                    Url = endpoint["Url"]?.GetValue<string>(),
                };
                DescribeCertificate(model_, endpoint["Certificate"] as JsonObject);
                model.Endpoints.Add(model_);
            }
        }
        return model;
    }

    public async Task SaveAsync(KestrelConfigurationModel model)
    {
        // Validation runs before the file is read, so a rejected model leaves the file untouched.
        Validate(model);
        var root = await ReadRootAsync();
        var kestrel = root["Kestrel"] as JsonObject ?? new JsonObject();
        // Collected from both sections without regard to case, so extra keys survive a rename or a
        // move between on and off. A name found in both sections keeps the DisabledEndpoints
        // entry.
        var previous = new Dictionary<string, JsonObject>(StringComparer.OrdinalIgnoreCase);
        foreach (var section in new[] { "Endpoints", "DisabledEndpoints" })
            if (kestrel[section] is JsonObject old)
                foreach (var (name, node) in old)
                    if (node is JsonObject endpoint) previous[name] = endpoint;

        var enabled = new JsonObject();
        var disabled = new JsonObject();
        foreach (var endpoint in model.Endpoints)
        {
            // Keys the UI doesn't edit (the HTTPS-redirect marker and the like) stay on the endpoint.
            var node = endpoint.OriginalName != null && previous.TryGetValue(endpoint.OriginalName, out var old)
                ? (JsonObject)old.DeepClone() : new JsonObject();
            // Validate has already parsed every Url, so Url is not null here.
            node["Url"] = endpoint.Url!.Trim();
            // The old certificate entry is always removed first. An endpoint without a thumbprint,
            // including one read as a store certificate, is saved with no Certificate entry.
            node.Remove("Certificate");
            if (!string.IsNullOrEmpty(endpoint.CertificateThumbprint))
            {
                var certificate = new JsonObject { ["Path"] = CertificatePath(endpoint.CertificateThumbprint) };
                // An empty password is left out rather than written as "".
                if (!string.IsNullOrEmpty(endpoint.CertificatePassword)) certificate["Password"] = endpoint.CertificatePassword;
                node["Certificate"] = certificate;
            }
            (endpoint.Enabled ? enabled : disabled)[endpoint.Name.Trim()] = node;
        }
        kestrel["Endpoints"] = enabled;
        // An empty DisabledEndpoints section is removed rather than left as {}.
        if (disabled.Count > 0) kestrel["DisabledEndpoints"] = disabled; else kestrel.Remove("DisabledEndpoints");
        root["Kestrel"] = kestrel;
        // The whole file is rewritten. Sections other than Kestrel are kept, but comments and
        // trailing commas are lost, because they were skipped when the file was parsed.
        await File.WriteAllTextAsync(appSettingsPath, root.ToJsonString(WriteOptions));
    }

    /// <summary>Stores the certificate's bytes as given, named by its thumbprint.</summary>
    public async Task<CertificateInfo> InstallAsync(X509Certificate2 certificate, byte[] raw)
    {
        Directory.CreateDirectory(certificatesDirectory);
        // A certificate already stored under the same thumbprint is overwritten.
        var path = CertificatePath(certificate.Thumbprint);
        // The bytes may still need a password. Such a file is then listed as locked by
        // InstalledCertificates.
        await File.WriteAllBytesAsync(path, raw);
        var info = Describe(certificate);
        info.FileName = Path.GetFileName(path);
        return info;
    }

    /// <summary>The stored certificates; one whose file needs a password is listed as locked.</summary>
    public IEnumerable<CertificateInfo> InstalledCertificates()
    {
        if (!Directory.Exists(certificatesDirectory)) yield break;
        // Sorted by path, so the listing order is stable.
        foreach (var path in Directory.GetFiles(certificatesDirectory, "*.pfx").Order())
        {
            CertificateInfo info;
            try
            {
                // Opened with no password. A file that needs one throws, and it is then listed as
                // locked.
                using var certificate = X509CertificateLoader.LoadPkcs12FromFile(path, null);
                info = Describe(certificate);
            }
            catch (CryptographicException)
            {
                // The thumbprint is taken from the file name, which relies on the naming used by
                // InstallAsync.
                info = new CertificateInfo { Thumbprint = Path.GetFileNameWithoutExtension(path), IsLocked = true };
            }
            info.FileName = Path.GetFileName(path);
            yield return info;
        }
    }

    public async Task DeleteAsync(string thumbprint)
    {
        var path = CertificatePath(thumbprint);
        if (!File.Exists(path))
            throw new KestrelSettingsException(KestrelSettingsError.CertificateNotFound, "Certificate not found.");
        // Checks enabled and disabled endpoints alike, ignoring case. An endpoint whose
        // certificate is missing or unreadable has no thumbprint and does not block the delete.
        var user = (await LoadAsync()).Endpoints.FirstOrDefault(e => string.Equals(e.CertificateThumbprint, thumbprint, StringComparison.OrdinalIgnoreCase));
        if (user != null)
            throw new KestrelSettingsException(KestrelSettingsError.CertificateInUse, $"The endpoint {user.Name} uses this certificate.", user.Name);
        File.Delete(path);
    }

    private void Validate(KestrelConfigurationModel model)
    {
        if (!model.Endpoints.Any(e => e.Enabled))
            throw new KestrelSettingsException(KestrelSettingsError.NoEndpoint, "At least one endpoint must be on, or the server can't be reached.");
        // Names are compared without regard to case, the same way SaveAsync looks up old entries.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var ports = new Dictionary<int, string>();
        foreach (var endpoint in model.Endpoints)
        {
            var name = endpoint.Name?.Trim() ?? "";
            if (!NamePattern().IsMatch(name))
                throw new KestrelSettingsException(KestrelSettingsError.InvalidName, "Endpoint names use letters, digits, '-' and '_' only.", name);
            if (!names.Add(name))
                throw new KestrelSettingsException(KestrelSettingsError.DuplicateName, $"Two endpoints are named {name}.", name);
            if (ParseUrl(endpoint.Url) is not var (scheme, _, port))
                throw new KestrelSettingsException(KestrelSettingsError.InvalidUrl, $"\"{endpoint.Url}\" is not a URL like https://::5011.", name);
            // Disabled endpoints still need a valid name and URL, but they may share a port and
            // need no certificate.
            if (!endpoint.Enabled) continue;
            if (ports.TryGetValue(port, out var other))
                throw new KestrelSettingsException(KestrelSettingsError.PortConflict, $"{name} and {other} both use port {port}.", name);
            ports[port] = name;
            if (scheme != "https") continue;
            if (string.IsNullOrEmpty(endpoint.CertificateThumbprint))
                throw new KestrelSettingsException(KestrelSettingsError.CertificateRequired, $"{name} is HTTPS and needs a certificate.", name);
            var path = CertificatePath(endpoint.CertificateThumbprint);
            if (!File.Exists(path))
                throw new KestrelSettingsException(KestrelSettingsError.CertificateNotInstalled, $"The certificate of {name} is not installed.", name);
            try
            {
                // Loaded only to test the password; the certificate is disposed at once.
                using var _ = X509CertificateLoader.LoadPkcs12FromFile(path, endpoint.CertificatePassword);
            }
            catch (CryptographicException)
            {
                throw new KestrelSettingsException(KestrelSettingsError.CertificatePassword, $"The password doesn't open the certificate of {name}.", name);
            }
        }
    }

    private void DescribeCertificate(KestrelEndpointModel endpoint, JsonObject? certificate)
    {
        // Item1 is the scheme. An unparsable URL is not treated as HTTPS.
        var isHttps = ParseUrl(endpoint.Url)?.Item1 == "https";
        if (certificate is null)
        {
            endpoint.CertificateState = KestrelCertificateState.None;
            // An HTTPS endpoint without a Certificate entry relies on Kestrel's default
            // certificate.
            endpoint.UsesDefaultCertificate = isHttps;
            return;
        }
        endpoint.CertificatePassword = certificate["Password"]?.GetValue<string>();
        var path = certificate["Path"]?.GetValue<string>();
        if (string.IsNullOrEmpty(path))
        {
            // An entry without a Path is read as a certificate taken from a store.
            endpoint.CertificateState = KestrelCertificateState.Store;
            endpoint.CertificateStore = certificate["Store"]?.GetValue<string>();
            endpoint.CertificateSubject = certificate["Subject"]?.GetValue<string>();
            return;
        }
        // Relative paths are resolved against contentRoot.
        var full = Path.IsPathRooted(path) ? path : Path.Join(contentRoot, path);
        endpoint.CertificateFileName = Path.GetFileName(full);
        if (!File.Exists(full))
        {
            endpoint.CertificateState = KestrelCertificateState.Missing;
            return;
        }
        try
        {
            using var loaded = X509CertificateLoader.LoadPkcs12FromFile(full, endpoint.CertificatePassword);
            var info = Describe(loaded);
            endpoint.CertificateState = KestrelCertificateState.File;
            endpoint.CertificateThumbprint = loaded.Thumbprint;
            endpoint.CertificateSubject = info.Subject;
            endpoint.CertificateExpiry = info.NotAfter;
            endpoint.IsCertificateValid = info.IsValid;
        }
        catch (CryptographicException)
        {
            endpoint.CertificateState = KestrelCertificateState.Unreadable;
        }
    }

    private string CertificatePath(string thumbprint)
        => Path.Join(certificatesDirectory, Path.GetFileName(thumbprint.ToUpperInvariant()) + ".pfx");

    private async Task<JsonObject> ReadRootAsync()
    {
        // A missing file reads as an empty object, so LoadAsync returns no endpoints and SaveAsync
        // creates the file.
        if (!File.Exists(appSettingsPath)) return new JsonObject();
        var text = await File.ReadAllTextAsync(appSettingsPath);
        // Comments and trailing commas are accepted. A root that is not an object reads as an
        // empty object.
        return JsonNode.Parse(text, documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }) as JsonObject
               ?? new JsonObject();
    }
}
