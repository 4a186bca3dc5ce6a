using Grpc.Core;
using Grpc.Net.Client;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ValbeLia.Security;

/// <summary>
/// The CA, transport and API key registered for each core instance, keyed by
/// instance and by the endpoint the certificate is presented on, since callers
/// open channels by URL.
/// </summary>
public static class CoreTrust
{
    /// <summary>
    /// EndpointKey is "host:port" of the normalized gRPC URI and is also this entry's ByEndpoint
    /// key.
    /// </summary>
    private sealed record Entry(long InstanceId, string EndpointKey, X509Certificate2Collection? Ca,
        bool UseTls, string? ApiKey);

    private static readonly ConcurrentDictionary<long, Entry> ByInstance = new();
    private static readonly ConcurrentDictionary<string, Entry> ByEndpoint = new(StringComparer.OrdinalIgnoreCase);

    public static void Set(long instanceId, string grpcUri, string? caPem, bool useTls, string? apiKey)
    {
        // Clearing first means a changed URI leaves no stale endpoint entry. If the new URI can't
        // be parsed, the instance stays unregistered.
        Remove(instanceId);

        var key = EndpointKey(grpcUri);
        if (key == null)
            return;

        // A blank key is stored as null, so no header is built from it.
        var entry = new Entry(instanceId, key, LoadCa(caPem), useTls,
            string.IsNullOrWhiteSpace(apiKey) ? null : apiKey);
        ByInstance[instanceId] = entry;
        // Two instances on one endpoint share this slot, and the later Set wins.
        ByEndpoint[key] = entry;
    }

    public static void Remove(long instanceId)
    {
        if (ByInstance.TryRemove(instanceId, out var gone))
            ByEndpoint.TryRemove(gone.EndpointKey, out _);
    }

    /// <summary>
    /// Whether Admin holds a CA for this core while the core isn't set to use TLS,
    /// so a TLS probe is worth trying.
    /// </summary>
    public static bool CanProbeTls(long instanceId) =>
        ByInstance.TryGetValue(instanceId, out var entry) && !entry.UseTls && entry.Ca != null;

    /// <summary>
    /// Whether this core is set to use TLS and Admin holds a CA to verify it by.
    /// </summary>
    public static bool IsVerified(long instanceId) =>
        ByInstance.TryGetValue(instanceId, out var entry) && entry.UseTls && entry.Ca != null;

    /// <summary>
    /// What <see cref="CreateChannel"/> will do with this URL — after the same
    /// normalization it applies — so a caller that does its own TLS reports what
    /// actually happens, not what it was handed.
    /// </summary>
    public static (bool SpokeTls, bool Verified) Describe(string address, bool forceTls = false)
    {
        var (uri, entry, tls) = Resolve(address, forceTls);
        // Verified needs both TLS and a registered CA. TLS with no CA uses the system's validation
        // and isn't reported as verified.
        return uri == null ? (false, false) : (tls, tls && entry?.Ca != null);
    }

    private static (Uri? Uri, Entry? Entry, bool Tls) Resolve(string address, bool forceTls)
    {
        var uri = Normalize(address);
        if (uri == null)
            return (null, null, false);

        ByEndpoint.TryGetValue($"{uri.Host}:{uri.Port}", out var entry);
        // Any of the three turns TLS on. Registration never turns it off for an https address.
        var tls = forceTls || uri.Scheme == Uri.UriSchemeHttps || entry?.UseTls == true;
        return (uri, entry, tls);
    }

    /// <summary>
    /// A channel to a core for a call made from Admin. It uses TLS when asked to,
    /// when the address is https, or when the core is registered as using TLS;
    /// otherwise it falls through to `http`.
    /// </summary>
    public static GrpcChannel CreateChannel(string address, bool forceTls = false)
    {
        var (uri, entry, tls) = Resolve(address, forceTls);
        // An address that doesn't normalize goes to ForAddress as given, with no key attached.
        if (uri == null)
            return GrpcChannel.ForAddress(address);

        // The key is attached on both transports.
        var credentials = ApiKeyCredentials($"{uri.Host}:{uri.Port}");

        // ForAddress rejects call credentials on a plaintext channel unless this flag is set.
        if (!tls)
            return GrpcChannel.ForAddress(uri, new GrpcChannelOptions
            {
                Credentials = ChannelCredentials.Create(ChannelCredentials.Insecure, credentials),
                UnsafeUseInsecureChannelCallCredentials = true
            });

        var target = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttps }.Uri;
        var handler = new SocketsHttpHandler
        {
            // Check the core's certificate against the CA registered for it.
            SslOptions = new SslClientAuthenticationOptions
            {
                RemoteCertificateValidationCallback = (_, certificate, _, errors) =>
                    Validate(entry?.Ca, certificate, errors)
            }
        };

        return GrpcChannel.ForAddress(target, new GrpcChannelOptions
        {
            HttpHandler = handler,
            Credentials = ChannelCredentials.Create(ChannelCredentials.SecureSsl, credentials)
        });
    }

    /// <summary>
    /// Resolved per call: the endpoint's API key when the access registry reports
    /// the call as authenticated, otherwise the bearer token it returns.
    /// </summary>
    private static CallCredentials ApiKeyCredentials(string endpointKey)
    {
        return CallCredentials.FromInterceptor((_, metadata) =>
        {
            // The lookup runs on every call, so a later Set or Remove applies to existing
            // channels. An unregistered endpoint sends no header.
            if (!ByEndpoint.TryGetValue(endpointKey, out var target))
                return Task.CompletedTask;

            var (authenticated, bearer) = GrpcAccessRegistry.ResolveForCall(target.InstanceId);
            // Either choice may be null, and then no header is added.
            var offered = authenticated ? target.ApiKey : bearer;

            if (offered != null)
                metadata.Add("authorization", $"Bearer {offered}");
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// Validates a core's certificate against whichever CA was registered for that
    /// host.
    /// </summary>
    public static RemoteCertificateValidationCallback ValidatorForHost(string host)
    {
        X509Certificate2Collection? ca = null;
        // The first entry on this host wins, whatever its port. With no match, ca stays null and
        // the system's validation applies.
        foreach (var entry in ByEndpoint.Values)
        {
            if (entry.EndpointKey.StartsWith($"{host}:", StringComparison.OrdinalIgnoreCase))
            {
                ca = entry.Ca;
                break;
            }
        }

        // The CA is captured now, so later Set calls don't change this callback.
        return (_, certificate, _, errors) => Validate(ca, certificate, errors);
    }

    /// <summary>
    /// Without a CA the system's verdict stands. With one, system chain errors are ignored and the
    /// chain must build to the registered CA.
    /// </summary>
    private static bool Validate(X509Certificate2Collection? ca, X509Certificate? certificate, SslPolicyErrors errors) =>
        ca == null ? errors == SslPolicyErrors.None : ChainsTo(ca, certificate, errors);

    /// <summary>
    /// Whether a server's certificate chains to the CA that was registered for it.
    /// </summary>
    public static bool ChainsTo(X509Certificate2Collection ca, X509Certificate? certificate, SslPolicyErrors errors)
    {
        // A name mismatch fails even when the chain would build against the custom CA.
        if (certificate == null || errors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch))
            return false;

        using var chain = new X509Chain();
        // Only the registered certificates act as roots, not the machine store.
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.CustomTrustStore.AddRange(ca);
        // Revocation isn't checked, so a chain from a CA without revocation endpoints still
        // builds.
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        using var leaf = new X509Certificate2(certificate);
        return chain.Build(leaf);
    }

    /// <summary>
    /// The same address over https.
    /// </summary>
    public static string WithHttps(string grpcUri) =>
        grpcUri.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            ? "https://" + grpcUri["http://".Length..]
            : grpcUri.StartsWith("grpc://", StringComparison.OrdinalIgnoreCase)
                ? "https://" + grpcUri["grpc://".Length..]
                : grpcUri;

    public static X509Certificate2Collection? LoadCa(string? pem)
    {
        if (string.IsNullOrWhiteSpace(pem))
            return null;

        var collection = new X509Certificate2Collection();
        collection.ImportFromPem(pem);
        // A PEM holding no certificates gives null, which is treated as having no CA.
        return collection.Count > 0 ? collection : null;
    }

    private static string? EndpointKey(string address)
    {
        var uri = Normalize(address);
        return uri == null ? null : $"{uri.Host}:{uri.Port}";
    }

    private static Uri? Normalize(string address)
    {
        if (!Uri.TryCreate(address, UriKind.Absolute, out var uri))
            return null;

        if (string.Equals(uri.Scheme, "grpc", StringComparison.OrdinalIgnoreCase))
            uri = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttp }.Uri;
        else if (string.Equals(uri.Scheme, "grpcs", StringComparison.OrdinalIgnoreCase))
            uri = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttps }.Uri;

        // Uri lowercases the scheme, so this exact match covers "HTTP" too. Any scheme left over
        // is rejected.
        return uri.Scheme is "http" or "https" ? uri : null;
    }
}
