using System.Net;
using ValbeLia.Protos;

namespace ValbeLia.Services.Archer
{
    /// <summary>
    /// An interface's configuration. Mode is "dhcp", "static" or "default".
    /// </summary>
    public sealed class ArcherNetworkConfigDto
    {
        /// <summary>
        /// A new config starts in the factory-default mode.
        /// </summary>
        public string Mode { get; set; } = ArcherNetwork.Default;
        public string? Address { get; set; }
        public string? Gateway { get; set; }
        public List<string> Dns { get; set; } = new();
    }

    /// <summary>
    /// One of the unit's interfaces: its hardware identity, its configuration, and its
    /// live state.
    /// </summary>
    public sealed class ArcherNetworkPortDto
    {
        public string Interface { get; set; } = "";
        public string Mac { get; set; } = "";
        public bool Present { get; set; }
        public ArcherNetworkConfigDto Config { get; set; } = new();
        public ArcherNetworkConfigDto? Saved { get; set; }
        public bool Carrier { get; set; }
        public int SpeedMbps { get; set; }
        public List<string> Addresses { get; set; } = new();
        public string? LiveGateway { get; set; }
        public List<string> LiveDns { get; set; } = new();

        /// <summary>A change whose revert timer is still running.</summary>
        public bool Pending { get; set; }
        public int RevertInS { get; set; }

        /// <summary>
        /// Whether the connection Admin uses arrives on this interface.
        /// </summary>
        public bool CarriesAdmin { get; set; }
    }

    /// <summary>
    /// Conversions and identification for Archer network settings: configuration in
    /// plain strings, kept apart from the gRPC wire enum.
    /// </summary>
    public static class ArcherNetwork
    {
        public const string Dhcp = "dhcp";
        public const string Static = "static";

        /// <summary>The unit's factory-default policy.</summary>
        public const string Default = "default";

        /// <summary>
        /// How long an applied change waits for confirmation before the unit reverts it.
        /// </summary>
        public const int DefaultRevertSeconds = 120;

        public static ArcherNetworkConfigDto FromProto(ArcherNetworkConfig? config) => new()
        {
            Mode = config?.Mode switch
            {
                ArcherNetworkMode.Dhcp => Dhcp,
                ArcherNetworkMode.Static => Static,
                ArcherNetworkMode.Default => Default,
                _ => "unknown"
            },
            Address = string.IsNullOrEmpty(config?.Address) ? null : config!.Address,
            Gateway = string.IsNullOrEmpty(config?.Gateway) ? null : config!.Gateway,
            Dns = config?.Dns.ToList() ?? new()
        };

        /// <summary>The wire message for a configuration being saved. Null when the mode is not a writable one.</summary>
        public static ArcherNetworkConfig? ToProto(ArcherNetworkConfigDto config)
        {
            // Matching trims and ignores case, so " DHCP " maps to Dhcp. A null mode gives
            // Unspecified.
            ArcherNetworkMode mode = config.Mode?.Trim().ToLowerInvariant() switch
            {
                Dhcp => ArcherNetworkMode.Dhcp,
                Static => ArcherNetworkMode.Static,
                Default => ArcherNetworkMode.Default,
                _ => ArcherNetworkMode.Unspecified
            };
            if (mode == ArcherNetworkMode.Unspecified)
                return null;

            var message = new ArcherNetworkConfig { Mode = mode };
            // Only static mode carries an address, gateway and DNS. These are dropped for dhcp and
            // default even when they are set.
            if (mode == ArcherNetworkMode.Static)
            {
                // A missing address or gateway goes out as "". Nothing here checks the format.
                message.Address = config.Address?.Trim() ?? "";
                message.Gateway = config.Gateway?.Trim() ?? "";
                message.Dns.AddRange(config.Dns.Select(d => d.Trim()).Where(d => d.Length > 0));
            }
            return message;
        }

        /// <summary>The hostname or address a unit is being reached at, for telling which interface carries the connection.</summary>
        public static string? HostOf(string? grpcUri)
        {
            if (string.IsNullOrWhiteSpace(grpcUri) || !Uri.TryCreate(grpcUri.Trim(), UriKind.Absolute, out var uri))
                return null;
            // Uri.Host keeps the brackets on an IPv6 literal. They are trimmed so the host can
            // match interface addresses written without them.
            return uri.Host.Trim('[', ']');
        }

        /// <summary>The address part of an interface address written "address/prefix".</summary>
        public static string AddressHost(string address)
        {
            int slash = address.IndexOf('/');
            return slash < 0 ? address : address[..slash];
        }

        /// <summary>True when the host is one of the given interface addresses, case aside.</summary>
        public static bool Carries(IEnumerable<string> addresses, string? host) =>
            host != null && addresses.Any(a => string.Equals(AddressHost(a), host, StringComparison.OrdinalIgnoreCase));

        /// <summary>The same URI with a different host: how a unit is reached once its address changes.</summary>
        public static string? WithHost(string grpcUri, string host)
        {
            if (!Uri.TryCreate(grpcUri.Trim(), UriKind.Absolute, out var uri))
                return null;
            var rebuilt = new UriBuilder(uri) { Host = host }.Uri.ToString();
            return grpcUri.TrimEnd().EndsWith('/') ? rebuilt : rebuilt.TrimEnd('/');
        }
    }
}
