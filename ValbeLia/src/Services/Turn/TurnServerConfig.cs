using System.Net;
using System.Net.Sockets;
using System.Text;
using ValbeLia.Models;

namespace ValbeLia.Services.Turn;

/// <summary>
/// Renders and checks the `turnserver.conf` the managed server runs with,
/// and turns a bare server address into the URLs a player's client needs.
///
/// The configuration is the whole attack surface of a TURN relay: get the
/// peer denylist or the credential mechanism wrong and it becomes an open
/// proxy or an SSRF tunnel into the host network. It is built here, from the
/// stored settings, with everything dangerous switched off first.
/// </summary>
public static class TurnServerConfig
{
    /// <summary>Smallest relay range the pool tolerates.</summary>
    public const int MinRelayPorts = 10;

    /// <summary>The widest range we'll configure.</summary>
    public const int MaxRelayPorts = 20_000;

    /// <summary>
    /// What the settings won't even save.
    /// </summary>
    public static string? Validate(TurnServerSettingsModel s)
    {
        // Port 0 is refused, so every port written to the file is a real fixed port.
        bool Port(int p) => p is >= 1 and <= 65535;

        if (!Port(s.ListenPort))
            return "The listening port must be from 1 to 65535.";
        if (s.TlsPort is { } tls)
        {
            if (!Port(tls))
                return "The TLS port must be from 1 to 65535.";
            if (tls == s.ListenPort)
                return "The TLS port must differ from the listening port.";
        }

        if (!Port(s.RelayPortMin) || !Port(s.RelayPortMax))
            return "Relay ports must be from 1 to 65535.";
        if (s.RelayPortMax < s.RelayPortMin)
            return "The relay range ends before it starts.";

        // Both ends count, so 49152 to 49161 is 10 ports, exactly MinRelayPorts.
        var ports = s.RelayPortMax - s.RelayPortMin + 1;
        if (ports < MinRelayPorts)
            return $"The relay range needs at least {MinRelayPorts} ports.";
        if (ports > MaxRelayPorts)
            return $"The relay range can have at most {MaxRelayPorts} ports.";

        // A listening port inside the relay range would be handed to a caller
        // as their media port the moment the pool is asked for one.
        if (InRange(s.ListenPort, s) || (s.TlsPort is { } t && InRange(t, s)))
            return "The listening ports must be outside the relay range.";

        // Only an IP literal is accepted, because Build writes it straight into listening-ip; a
        // blank value leaves that line out.
        if (!string.IsNullOrWhiteSpace(s.ListeningAddress) && !IPAddress.TryParse(s.ListeningAddress.Trim(), out _))
            return "The listening address must be an IP address, or blank for every interface.";

        // A host name is allowed here; Build never reads this field and takes the resolved
        // externalIp instead.
        if (!string.IsNullOrWhiteSpace(s.ExternalAddress) && !IsHostOrAddress(s.ExternalAddress.Trim()))
            return "The public address must be an IP address or host name.";

        // The realm is written unquoted onto a single config line, so any whitespace, including a
        // line break, or a quote is refused.
        if (string.IsNullOrWhiteSpace(s.Realm) || s.Realm.Any(c => char.IsWhiteSpace(c) || c == '"'))
            return "The realm can't be blank or contain spaces.";

        // Zero means unlimited, since Build only writes max-bps above zero. For example, 8000 kbps
        // becomes 1000000 bytes per second.
        if (s.MaxBandwidthKbps < 0)
            return "The bandwidth limit can't be negative.";

        return null;
    }

    public static bool InRange(int port, TurnServerSettingsModel s) =>
        port >= s.RelayPortMin && port <= s.RelayPortMax;

    /// <summary>
    /// IP literals are checked first; CheckHostName then accepts only a DNS-style name.
    /// </summary>
    public static bool IsHostOrAddress(string value) =>
        IPAddress.TryParse(value, out _) || Uri.CheckHostName(value) == UriHostNameType.Dns;

    /// <summary>
    /// The option lines, in the order the file carries them.
    ///
    /// `user` is deliberately absent: with `use-auth-secret` the server computes
    /// the HMAC itself from the shared secret.
    /// </summary>
    public static string Build(TurnServerSettingsModel s, string secret, string? externalIp, TurnTlsFiles? tls, TurnCli cli)
    {
        // Lines that are always present come first; optional ones are appended after.
        var list = new List<string>
        {
            $"listening-port={s.ListenPort}",
            $"min-port={s.RelayPortMin}",
            $"max-port={s.RelayPortMax}",
            $"realm={s.Realm.Trim()}",

            "use-auth-secret",
            $"static-auth-secret={secret}",

            "fingerprint",
            "no-multicast-peers",
            "log-file=stdout",
            "simple-log",

            // The CLI listens on loopback only.
            "cli",
            "cli-ip=127.0.0.1",
            $"cli-port={cli.Port}",
            $"cli-password={cli.Password}",
        };

        if (!string.IsNullOrWhiteSpace(s.ListeningAddress))
            list.Add($"listening-ip={s.ListeningAddress.Trim()}");
        if (!string.IsNullOrWhiteSpace(externalIp))
            list.Add($"external-ip={externalIp}");

        // TLS lines need both a port and certificate files; a port without files falls through to
        // no-tls, so no TLS listener is opened.
        if (s.TlsPort is { } tlsPort && tls is not null)
        {
            list.Add($"tls-listening-port={tlsPort}");
            list.Add($"cert={tls.CertificatePath}");
            list.Add($"pkey={tls.PrivateKeyPath}");
        }
        else
        {
            list.Add("no-tls");
        }

        // With private peers allowed, no denied-peer-ip line is written at all.
        if (!s.AllowPrivatePeers)
        {
            // A relay is an SSRF tunnel into the host's own network. Every
            // range a CreatePermission could name that is not the internet.
            foreach (var range in PrivateRanges)
                list.Add($"denied-peer-ip={range}");
        }

        // coturn counts relayed traffic in bytes per second.
        if (s.MaxBandwidthKbps > 0)
            list.Add("max-bps=" + (s.MaxBandwidthKbps * 1000L / 8).ToString(System.Globalization.CultureInfo.InvariantCulture));

        var sb = new StringBuilder();
        // Every line, the last included, ends in a bare newline whatever the host platform.
        foreach (var line in list)
            sb.Append(line).Append('\n');
        return sb.ToString();
    }

    /// <summary>
    /// Ranges a relay must never be pointed at, written the way coturn's
    /// `denied-peer-ip` wants them: the low address, a dash, the high address.
    /// </summary>
    public static readonly IReadOnlyList<string> PrivateRanges = new[]
    {
        // RFC 1918 private ranges.
        "10.0.0.0-10.255.255.255",
        "172.16.0.0-172.31.255.255",
        "192.168.0.0-192.168.255.255",

        // Link-local, which is where the cloud metadata services live.
        "169.254.0.0-169.254.255.255",

        // Carrier-grade NAT.
        "100.64.0.0-100.127.255.255",

        // IPv6 unique-local and link-local.
        "fc00::-fdff:ffff:ffff:ffff:ffff:ffff:ffff:ffff",
        "fe80::-febf:ffff:ffff:ffff:ffff:ffff:ffff:ffff",
    };

    /// <summary>
    /// The URLs a player's client is handed. Every URL names the one address
    /// the player dialed.
    /// </summary>
    public static IReadOnlyList<string> Urls(string host, TurnServerSettingsModel s, bool tlsAvailable)
    {
        // An IPv6 literal is bracketed once here and reused in every URL.
        var addr = FormatHost(host);
        var urls = new List<string>
        {
            $"turn:{addr}:{s.ListenPort}?transport=udp",
            $"turn:{addr}:{s.ListenPort}?transport=tcp",
        };

        // `turns:` over TLS runs inside a TCP connection; a UDP scheme for TLS
        // is not a thing, so it isn't offered.
        if (tlsAvailable && s.TlsPort is { } tls)
            urls.Add($"turns:{addr}:{tls}?transport=tcp");

        return urls;
    }

    /// <summary>A bare IPv6 literal goes into a URL in square brackets.
    /// A colon in the host would otherwise be read as the port separator.</summary>
    public static string FormatHost(string host) =>
        IPAddress.TryParse(host, out var ip) && ip.AddressFamily == AddressFamily.InterNetworkV6
            ? "[" + host + "]"
            : host;
}
