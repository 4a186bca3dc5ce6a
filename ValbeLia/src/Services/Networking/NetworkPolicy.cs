/*
 * Keeps one process-wide outbound address policy (IPv6 on or off plus a family preference) and
 * applies it when resolving and connecting. Set swaps in a whole new snapshot, and readers take it
 * through Current. ResolveAsync turns a literal or a name into addresses, and Order filters and
 * sorts them. ConnectAsync, a SocketsHttpHandler connect hook, tries the ordered addresses in
 * turn. The Reject helpers let callers check input up front, returning the shared message or null.
 */
namespace ValbeLia.Services.Networking;

using System.Net.Http;
using System.Net;
using System.Net.Sockets;
using ValbeLia.Models.Enums;

/// <summary>
/// Outbound socket policy.
/// The default AddressFamilyPreference keeps the resolver's ordering.
/// IPv4-mapped IPv6 addresses are treated as IPv4.
/// </summary>
public sealed record NetworkPolicySnapshot(bool Ipv6Enabled, AddressFamilyPreference Preference);

public static class NetworkPolicy
{
    public const string Ipv6DisabledMessage = "IPv6 is disabled. Enable it in Settings > Server.";

    /// <summary>
    /// IPv6 starts disabled with the Auto preference. The pair lives in one immutable record, so a
    /// reader never sees a new flag with an old preference.
    /// </summary>
    private static NetworkPolicySnapshot _current = new(false, AddressFamilyPreference.Auto);

    /// <summary>Outbound name resolution.</summary>
    public static Func<string, CancellationToken, Task<IPAddress[]>> Resolver { get; set; }
        = (host, token) => Dns.GetHostAddressesAsync(host, token);

    /// <summary>
    /// Pairs with the Volatile.Write in Set, so every thread sees the latest published snapshot.
    /// </summary>
    public static NetworkPolicySnapshot Current => Volatile.Read(ref _current);

    public static void Set(bool ipv6Enabled, AddressFamilyPreference preference)
        => Volatile.Write(ref _current, new NetworkPolicySnapshot(ipv6Enabled, preference));

    public static bool IsIpv6Literal(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return false;
        string value = text.Trim();
        // Drops a prefix length, so "fe80::1/64" is checked as "fe80::1".
        if (value.Contains('/')) value = value[..value.IndexOf('/')];
        if (value.StartsWith('['))
        {
            int close = value.IndexOf(']');
            // Takes the text between the brackets, so "[::1]:8080" is checked as "::1".
            if (close > 0) value = value[1..close];
        }
        return IPAddress.TryParse(value, out IPAddress? address)
            && address.AddressFamily == AddressFamily.InterNetworkV6 && !address.IsIPv4MappedToIPv6;
    }

    /// <summary>
    /// Only a bracketed literal host has this host type; a host name that resolves to IPv6 passes
    /// here and is filtered later by Order.
    /// </summary>
    public static bool UriUsesIpv6Literal(string? uri) =>
        Uri.TryCreate(uri, UriKind.Absolute, out Uri? parsed) && parsed.HostNameType == UriHostNameType.IPv6;

    /// <summary>
    /// Returns null when IPv6 is enabled or the text is not an IPv6 literal.
    /// </summary>
    public static string? RejectIpv6(string? text) => !Current.Ipv6Enabled && IsIpv6Literal(text) ? Ipv6DisabledMessage : null;

    public static string? RejectIpv6Uri(string? uri) => !Current.Ipv6Enabled && UriUsesIpv6Literal(uri) ? Ipv6DisabledMessage : null;

    public static IReadOnlyList<IPAddress> Order(IEnumerable<IPAddress> addresses)
        => Order(addresses, Current);

    public static IReadOnlyList<IPAddress> Order(IEnumerable<IPAddress> addresses, NetworkPolicySnapshot policy)
    {
        List<IPAddress> filtered = [];
        foreach (IPAddress address in addresses)
        {
            IPAddress normalized = address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address;
            if (normalized.AddressFamily == AddressFamily.InterNetworkV6 && !policy.Ipv6Enabled) continue;
            // Addresses of any other family are dropped.
            if (normalized.AddressFamily is AddressFamily.InterNetwork or AddressFamily.InterNetworkV6 && !filtered.Contains(normalized))
            {
                filtered.Add(normalized);
            }
        }
        // OrderBy is stable, so each family keeps the resolver's order: [v6a, v4a, v6b, v4b] with
        // PreferIpv4 becomes [v4a, v4b, v6a, v6b].
        return policy.Preference switch
        {
            AddressFamilyPreference.PreferIpv4 => filtered.OrderBy(a => a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1).ToList(),
            AddressFamilyPreference.PreferIpv6 => filtered.OrderBy(a => a.AddressFamily == AddressFamily.InterNetworkV6 ? 0 : 1).ToList(),
            _ => filtered
        };
    }

    /// <summary>
    /// Uses a literal address as is, otherwise resolves the name, then filters and
    /// orders the result by the current policy.
    /// </summary>
    public static async Task<IReadOnlyList<IPAddress>> ResolveAsync(string host, CancellationToken cancellationToken)
    {
        string value = host.Trim();
        if (value.StartsWith('[') && value.EndsWith(']'))
        {
            // Removing the brackets lets "[::1]" parse as a literal; a literal skips the resolver
            // but still goes through Order.
            value = value[1..^1];
        }

        IPAddress[] addresses = IPAddress.TryParse(value, out IPAddress? literal)
            ? [literal]
            : await Resolver(value, cancellationToken);
        return Order(addresses);
    }

    /// <summary>
    /// SocketsHttpHandler hook; name resolution happens here, not when HttpClient is created.
    /// </summary>
    public static async ValueTask<Stream> ConnectAsync(SocketsHttpConnectionContext context, CancellationToken cancellationToken)
    {
        DnsEndPoint endpoint = context.DnsEndPoint;
        IReadOnlyList<IPAddress> ordered = await ResolveAsync(endpoint.Host, cancellationToken);
        // An empty list means either an IPv6 literal while IPv6 is off, or no IPv4 or IPv6 address
        // was left.
        if (ordered.Count == 0)
        {
            string message = !Current.Ipv6Enabled && IsIpv6Literal(endpoint.Host)
                ? Ipv6DisabledMessage
                : $"{endpoint.Host} has no usable address";
            throw new HttpRequestException(message, new SocketException((int)SocketError.HostNotFound));
        }

        SocketException? last = null;
        // A socket error moves on to the next address; any other exception, such as cancellation,
        // disposes the socket and ends the loop.
        foreach (IPAddress address in ordered)
        {
            Socket socket = new(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            try
            {
                await socket.ConnectAsync(new IPEndPoint(address, endpoint.Port), cancellationToken);
                // The stream owns the socket, so disposing the stream closes it.
                return new NetworkStream(socket, ownsSocket: true);
            }
            catch (SocketException exception)
            {
                socket.Dispose();
                last = exception;
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }
        // The inner exception is the socket error from the last address tried.
        throw new HttpRequestException($"Could not connect to {endpoint.Host}:{endpoint.Port}", last);
    }
}
