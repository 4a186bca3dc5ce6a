using System.Collections.Concurrent;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Services.Networking;

namespace ValbeLia.Security;

/// <summary>
/// Trust material for outbound Core connections, per instance: the CA that signs the certificate a Core
/// presents, and the api key to send with each call. An instance may also carry an inherited identity
/// (its own api key and/or CA), which is kept apart from the armed entry so that one instance's material
/// never reaches another instance's endpoint.
/// </summary>
public static class CoreTrust
{
    // Armed entries indexed both by instance and by host:port (so a channel can be matched from its
    // address alone).
    private static readonly ConcurrentDictionary<long, Entry> ByInstance = new();
    /// <summary>
    /// Host names compare case-insensitively, so "Core1:5001" and "core1:5001" resolve to the same
    /// armed entry.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Entry> ByEndpoint = new(StringComparer.OrdinalIgnoreCase);

    // Inherited identity per instance, keyed by instance id so each instance has its own slot and cannot be
    // overwritten by another.
    private static readonly ConcurrentDictionary<long, Inherited> InheritedByInstance = new();

    // Instances for which the inherited key currently outranks ours (see `CredentialsRefused`). Cleared
    // together with the inherited identity in `SetInherited`.
    private static readonly ConcurrentDictionary<long, bool> PrefersInherited = new();

    /// <summary>
    /// Arm an instance's inherited identity: the api key to present, and/or the CA that signs the
    /// certificate it requires. <c>apiKey</c> may be null or blank if only the CA is available.
    ///
    /// Keyed by instance: it replaces THIS instance's entry and leaves every other instance's untouched.
    /// Passing <c>null</c> for both removes this instance's entry and its key preference.
    /// </summary>
    public static void SetInherited(long instanceId, string? apiKey, string? caPem)
    {
        // A blank key is stored as null, so AdminKeyFor and CredentialsRefused treat it as no key
        // at all.
        string? key = string.IsNullOrWhiteSpace(apiKey) ? null : apiKey;
        X509Certificate2Collection? ca = LoadCa(caPem);

        // Neither a usable key nor a CA remains. Dropping the preference too means a later re-arm
        // starts with our key ranked first again.
        if (key is null && ca is null)
        {
            InheritedByInstance.TryRemove(instanceId, out _);
            PrefersInherited.TryRemove(instanceId, out _);
            return;
        }

        // Replacing the inherited identity leaves any PrefersInherited flag for this instance as
        // it is.
        InheritedByInstance[instanceId] = new Inherited(key, ca);
    }

    /// <summary>
    /// Whether <paramref name="instanceId"/>'s inherited key currently outranks ours — the same decision
    /// <see cref="AdminKeyFor"/> makes, exposed so other key lists can be filtered on the same predicate
    /// (<see cref="GrpcAccessRegistry.UserKeysForCall"/>).
    /// </summary>
    public static bool PrefersInheritedKeys(long instanceId) => PrefersInherited.ContainsKey(instanceId);

    /// <summary>
    /// Every api key that could answer <paramref name="instanceId"/>'s endpoint, deduplicated: the
    /// preferred admin key (<see cref="AdminKeyFor"/>) first, then ours, then the inherited one.
    /// </summary>
    public static IReadOnlyList<string> AdminKeysFor(long instanceId)
    {
        string? local = AdminKeyFor(instanceId);
        Entry? entry = ByInstance.GetValueOrDefault(instanceId);
        Inherited? inherited = InheritedByInstance.GetValueOrDefault(instanceId);

        // Distinct keeps the first occurrence, so the preferred key stays first. Ours "A" and
        // inherited "B" with the preference set give ["B", "A"]. If all three are missing the list
        // is empty.
        return new[] { local, entry?.ApiKey, inherited?.ApiKey }
            .Where(k => !string.IsNullOrEmpty(k))
            .Select(k => k!)
            .Distinct(StringComparer.Ordinal)
            .ToList();
    }

    /// <summary>
    /// Which key this service presents as administrator. Ours when one is armed, unless a Core refused it
    /// and an inherited key is available (<see cref="CredentialsRefused"/>); the inherited key when ours
    /// is missing.
    /// </summary>
    public static string? AdminKeyFor(long instanceId)
    {
        Entry? entry = ByInstance.GetValueOrDefault(instanceId);
        Inherited? inherited = InheritedByInstance.GetValueOrDefault(instanceId);

        // With no key of our own the inherited key is used whatever the preference says; this can
        // still be null.
        if (entry?.ApiKey is null)
        {
            return inherited?.ApiKey;
        }

        // Ours ranks first — unless the preference for the inherited key is set.
        if (inherited?.ApiKey is not null && PrefersInherited.ContainsKey(instanceId))
        {
            return inherited.ApiKey;
        }

        return entry.ApiKey;
    }

    /// <summary>
    /// A Core refused the key presented for <paramref name="instanceId"/>. Switches the preference between
    /// our key and the inherited one. A no-op when either key is missing or both are the same.
    /// </summary>
    public static void CredentialsRefused(long instanceId)
    {
        Inherited? inherited = InheritedByInstance.GetValueOrDefault(instanceId);
        Entry? entry = ByInstance.GetValueOrDefault(instanceId);

        // With only one distinct key there is nothing to switch to, so the preference is left
        // untouched.
        if (inherited?.ApiKey is null || entry?.ApiKey is null || entry.ApiKey == inherited.ApiKey)
        {
            return;
        }

        // Flips the preference: a refusal while the inherited key is preferred falls back to ours.
        if (!PrefersInherited.TryRemove(instanceId, out _))
        {
            PrefersInherited[instanceId] = true;
        }
    }
    
    private static X509Certificate2Collection? TrustFor(Entry? entry)
    {
        // The inherited CA is only ever added to an armed CA. With no armed CA this returns null,
        // and Validate falls back to the platform's default check.
        if (entry?.Ca is null)
        {
            return entry?.Ca;
        }

        Inherited? inherited = InheritedByInstance.GetValueOrDefault(entry.InstanceId);

        if (inherited?.Ca is null)
        {
            return entry.Ca;
        }

        // Additive rather than a replacement: the inherited CA is accepted alongside the armed one.
        var combined = new X509Certificate2Collection(entry.Ca);
        combined.AddRange(inherited.Ca);
        return combined;
    }

    /// <summary>Arm one instance: its endpoint, CA, whether TLS is used, and its api key.</summary>
    public static void Set(long instanceId, string grpcUri, string? caPem, bool useTls, string? apiKey)
    {
        // Dropping the old entry first clears its old host:port from ByEndpoint when the address
        // changes. If the new address does not parse, the instance is left unarmed.
        Remove(instanceId);

        string? ep = EndpointKey(grpcUri);

        if (ep is null)
        {
            return;
        }

        var entry = new Entry(instanceId, ep, LoadCa(caPem), useTls, string.IsNullOrWhiteSpace(apiKey) ? null : apiKey);
        ByInstance[instanceId] = entry;
        // Instances on the same host:port share one endpoint slot, and the most recent Set holds
        // it.
        ByEndpoint[ep] = entry;
    }

    public static void Remove(long instanceId)
    {
        if (ByInstance.TryRemove(instanceId, out Entry? entry))
        {
            ByEndpoint.TryRemove(new KeyValuePair<string, Entry>(entry.EndpointKey, entry));
        }
    }

    /// <summary>
    /// Whether an instance still reached over cleartext has a CA armed, so TLS could be tried and verified.
    /// </summary>
    public static bool CanProbeTls(long instanceId)
        => ByInstance.TryGetValue(instanceId, out Entry? entry) && !entry.UseTls && entry.Ca is not null;

    /// <summary>
    /// Whether grpc traffic to this instance is currently TLS with a CA to verify against.
    /// </summary>
    public static bool IsVerified(long instanceId)
        => ByInstance.TryGetValue(instanceId, out Entry? entry) && entry.UseTls && entry.Ca is not null;

    /// <summary>
    /// How this service's gRPC channel to an instance is configured: whether TLS is used
    /// and whether the certificate is CA-verified. Drives the UI indicators.
    /// </summary>
    public static (bool Tls, bool Verified) Describe(string? address, bool forceTls = false)
    {
        var (uri, entry, tls) = Resolve(address, forceTls);
        // Verified looks only at the armed CA, not at an inherited one.
        return uri is null ? (false, false) : (tls, tls && entry?.Ca is not null);
    }

    private static (Uri? Uri, Entry? Entry, bool Tls) Resolve(string? address, bool forceTls)
    {
        Uri? uri = Normalize(address);

        if (uri is null)
        {
            return (null, null, false);
        }

        ByEndpoint.TryGetValue($"{uri.Host}:{uri.Port}", out Entry? entry);
        // TLS is used if it is forced, if the address is https or grpcs, or if the armed entry
        // says so.
        return (uri, entry, forceTls || uri.Scheme == Uri.UriSchemeHttps || (entry?.UseTls ?? false));
    }

    /// <summary>
    /// The channel this service uses for an instance: cleartext unless TLS is forced, the address is
    /// https, or the armed entry uses TLS. TLS channels validate the certificate against the armed CA.
    /// The api key is attached to every call either way.
    /// </summary>
    public static GrpcChannel CreateChannel(string? address, bool forceTls = false)
    {
        var (uri, entry, verified) = Resolve(address, forceTls);

        if (uri is null)
        {
            // Unparseable address: let Grpc.Net.Client reject it with its own error.
            return GrpcChannel.ForAddress(address!);
        }

        // The credentials capture only the endpoint key, so each call looks the entry up afresh
        // instead of using the one resolved here.
        CallCredentials credentials = ApiKeyCredentials($"{uri.Host}:{uri.Port}");

        if (!verified)
        {
            // Grpc.Net.Client refuses call credentials on a non-TLS channel unless
            // UnsafeUseInsecureChannelCallCredentials is set. Without it the api key would not be
            // sent.
            return GrpcChannel.ForAddress(uri, new GrpcChannelOptions
            {
                HttpHandler = new SocketsHttpHandler { ConnectCallback = NetworkPolicy.ConnectAsync, EnableMultipleHttp2Connections = true },
                Credentials = ChannelCredentials.Create(ChannelCredentials.Insecure, credentials),
                UnsafeUseInsecureChannelCallCredentials = true
            });
        }

        // TLS can be chosen through forceTls or the entry while the address says http, so the
        // scheme is rewritten before dialing.
        var https = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttps }.Uri;

        var handler = new SocketsHttpHandler
        {
            ConnectCallback = NetworkPolicy.ConnectAsync,
            EnableMultipleHttp2Connections = true,
            SslOptions = new SslClientAuthenticationOptions
            {
                RemoteCertificateValidationCallback = (_, certificate, _, errors) => Validate(TrustFor(entry), certificate, errors)
            }
        };

        return GrpcChannel.ForAddress(https, new GrpcChannelOptions
        {
            HttpHandler = handler,
            Credentials = ChannelCredentials.Create(ChannelCredentials.SecureSsl, credentials)
        });
    }

    /// <summary>
    /// Attaches the api key to outbound calls. The interceptor reads this service's trust table at call
    /// time, so re-arming an instance takes effect on existing channels.
    /// </summary>
    private static CallCredentials ApiKeyCredentials(string endpointKey) =>
        CallCredentials.FromInterceptor((_, metadata) =>
        {
            // With no armed entry for this endpoint the call goes out with no authorization
            // header.
            if (ByEndpoint.TryGetValue(endpointKey, out Entry? entry))
            {
                var admin = GrpcAccessRegistry.ResolveForCall(entry.InstanceId).Item1;
                var keys  = admin ? AdminKeysFor(entry.InstanceId) : GrpcAccessRegistry.UserKeysForCall(entry.InstanceId);

                if (keys.Count > 0)
                {
                    // All candidate keys go into one header, in order. ["A", "B"] becomes "Bearer
                    // A, Bearer B".
                    metadata.Add("authorization", string.Join(", ", keys.Select(k => $"Bearer {k}")));
                }
            }

            return Task.CompletedTask;
        });

    /// <summary>
    /// Validation against the CA of the first armed instance on this host; when none is armed, the
    /// platform's default certificate validation applies.
    /// </summary>
    public static RemoteCertificateValidationCallback? ValidatorForHost(string host)
    {
        // The CA is resolved once, when the validator is created, not at each handshake.
        X509Certificate2Collection? ca = null;

        foreach (Entry entry in ByEndpoint.Values)
        {
            // The trailing ":" keeps host "core1" from matching "core10:5001". When several
            // entries share the host, which one is picked follows dictionary enumeration order.
            if (entry.EndpointKey.StartsWith(host + ":", StringComparison.OrdinalIgnoreCase))
            {
                ca = TrustFor(entry);
                break;
            }
        }

        return (_, certificate, _, errors) => Validate(ca, certificate, errors);
    }

    /// <summary>
    /// With no CA, a certificate is accepted only when the TLS stack reported no policy errors at
    /// all.
    /// </summary>
    private static bool Validate(X509Certificate2Collection? ca, X509Certificate? certificate, SslPolicyErrors errors)
        => ca is null ? errors == SslPolicyErrors.None : ChainsTo(ca, certificate, errors);

    /// <summary>
    /// Chains a presented certificate to a CA (trust mode: the CA itself is the anchor). A name mismatch
    /// reported by the TLS stack is refused. Revocation is not checked.
    /// </summary>
    public static bool ChainsTo(X509Certificate2Collection? ca, X509Certificate? certificate, SslPolicyErrors errors)
    {
        // The name check comes from the TLS stack, and a mismatch is refused. Chain errors
        // reported there are not consulted, because the chain is rebuilt below against the CA.
        if (certificate is null || errors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch))
        {
            return false;
        }

        using var chain = new X509Chain();
        // Only the given CA certificates act as roots; the machine's trust store plays no part.
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.CustomTrustStore.AddRange(ca!);
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;

        using var cert = new X509Certificate2(certificate);
        return chain.Build(cert);
    }

    /// <summary>Rewrites an <c>http://</c> or <c>grpc://</c> address to <c>https://</c>; others are returned unchanged.</summary>
    public static string WithHttps(string grpcUri)
        => grpcUri.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            ? "https://" + grpcUri["http://".Length..]
            : grpcUri.StartsWith("grpc://", StringComparison.OrdinalIgnoreCase)
                ? "https://" + grpcUri["grpc://".Length..]
                : grpcUri;

    /// <summary>
    /// PEM text that contains no certificates yields null, the same as no CA.
    /// </summary>
    public static X509Certificate2Collection? LoadCa(string? pem)
    {
        if (string.IsNullOrWhiteSpace(pem))
        {
            return null;
        }

        var ca = new X509Certificate2Collection();
        ca.ImportFromPem(pem);
        return ca.Count > 0 ? ca : null;
    }

    private static string? EndpointKey(string? address) => Normalize(address) is { } uri ? $"{uri.Host}:{uri.Port}" : null;

    private static Uri? Normalize(string? address)
    {
        if (!Uri.TryCreate(address, UriKind.Absolute, out Uri? uri))
        {
            return null;
        }

        // grpc maps to http and grpcs to https, so both forms produce the same endpoint key as
        // their http(s) equivalents.
        if (string.Equals(uri.Scheme, "grpc", StringComparison.OrdinalIgnoreCase))
        {
            uri = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttp }.Uri;
        }
        else if (string.Equals(uri.Scheme, "grpcs", StringComparison.OrdinalIgnoreCase))
        {
            uri = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttps }.Uri;
        }

        // Any other scheme yields null, so such an address can never be armed or matched.
        return uri.Scheme is "http" or "https" ? uri : null;
    }

    private sealed record Entry(long InstanceId, string EndpointKey, X509Certificate2Collection? Ca, bool UseTls, string? ApiKey);

    /// <summary>
    /// One instance's inherited identity: its api key and/or CA. Keyed by instance id.
    /// </summary>
    private sealed record Inherited(string? ApiKey, X509Certificate2Collection? Ca);
}
