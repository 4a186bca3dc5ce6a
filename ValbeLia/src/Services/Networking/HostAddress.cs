namespace ValbeLia.Services.Networking;

using System.Net;
using System.Net.Sockets;

/// <summary>
/// Address-family handling for host strings and URIs.
/// </summary>
public static class HostAddress
{
    /// <summary>
    /// A bare literal without IPv6 brackets.
    /// </summary>
    public static string Bare(string host)
    {
        string trimmed = host.Trim();
        // Length > 2 leaves "[]" as it is rather than turning it into an empty host; "[::1]"
        // becomes "::1".
        if (trimmed.Length > 2 && trimmed.StartsWith('[') && trimmed.EndsWith(']'))
        {
            return trimmed[1..^1];
        }

        return trimmed;
    }

    /// <summary>
    /// The URI's host, with IPv6 brackets removed.
    /// </summary>
    public static string BareHost(Uri uri)
    {
        // Brackets are trimmed so callers get the same bare form that Bare() returns.
        return uri.HostNameType == UriHostNameType.IPv6
            ? uri.IdnHost.Trim('[', ']')
            : uri.Host;
    }

    /// <summary>
    /// The host used for certificate validation; an IPv6 scope suffix is dropped.
    /// </summary>
    public static string CertificateHost(Uri uri)
    {
        string host = BareHost(uri);
        // "fe80::1%eth0" becomes "fe80::1"; a host without '%' is returned unchanged.
        int scope = host.IndexOf('%');
        return scope < 0 ? host : host[..scope];
    }

    /// <summary>
    /// Parses the URL first and returns its bare host, or null when it has none.
    /// </summary>
    public static string? BareHostOf(string? uri)
    {
        return !string.IsNullOrWhiteSpace(uri)
            && Uri.TryCreate(uri.Trim(), UriKind.Absolute, out Uri? parsed)
            && !string.IsNullOrEmpty(parsed.Host)
            ? BareHost(parsed)
            : null;
    }

    public static string ForUri(string host)
    {
        string bare = Bare(host);
        // Only IPv6 literals contain ':', so "::1" becomes "[::1]" while names and IPv4 pass
        // through.
        return (bare.Contains(':')) ? "[" + bare + "]" : bare;
    }

    /// <summary>
    /// WithPort("::1", 8080) gives "[::1]:8080"; without brackets the port would read as part of
    /// the address.
    /// </summary>
    public static string WithPort(string host, int port)
        => $"{ForUri(host)}:{port}";

    public static bool IsIpv6(string host)
        => !string.IsNullOrWhiteSpace(host) && IPAddress.TryParse(Bare(host), out IPAddress? address)
            && address.AddressFamily == AddressFamily.InterNetworkV6 && !address.IsIPv4MappedToIPv6;

    public static bool IsMulticast(string? address)
    {
        if (string.IsNullOrWhiteSpace(address) || !IPAddress.TryParse(Bare(address), out IPAddress? parsed))
        {
            return false;
        }

        IPAddress normalized = parsed.IsIPv4MappedToIPv6 ? parsed.MapToIPv4() : parsed;
        return normalized.AddressFamily == AddressFamily.InterNetwork
            ? (normalized.GetAddressBytes()[0] & 0xf0) == 0xe0
            : normalized.IsIPv6Multicast;
    }
}
