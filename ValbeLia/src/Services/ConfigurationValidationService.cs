/*
 * Validates a stored audio network configuration by loading its Cores (one per junction), their
 * interface addresses and the configuration's redundancy clusters, then running a fixed sequence
 * of checks. Each check appends errors or warnings to a shared Report. ValidateAsync is the entry
 * point: it queries the database once and hands the loaded lists and address map to every check.
 * The static helpers parse addresses, test subnets and multicast, and build message text for the
 * checks and for other callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using ValbeLia;
using ValbeLia.Compatibility;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services.Licensing;
using ValbeLia.Services.Networking;

namespace ValbeLia.Services
{
    /// <summary>
    /// Checks an audio network configuration before it is sent to the Cores.
    /// </summary>
    public sealed partial class ConfigurationValidationService
    {
        private AppDbContext _context;
        private AtherInstanceManager _instances;
        private LicenseProfileService _profiles;
        /// <summary>
        /// Optional; when null, CheckPanelUsersAsync skips its check entirely.
        /// </summary>
        private CoreCapabilityRegistry? _capabilities;
        /// <summary>
        /// Optional; ObserveMulticastAsync dereferences it with the null-forgiving operator, so it
        /// may only be called when this was supplied.
        /// </summary>
        private IMulticastObservationSource? _observations;

        /// <summary>
        /// Capability path passed to the registry's Supports call to decide whether a Core can
        /// receive panel users.
        /// </summary>
        public const string PanelUsersPath = "audio_worker.FullConfigurationRequest.panel_users";
        public const string SecurityReplicationPath = "audio_worker.IntermeshConfigurationService/FetchSecurityBundle";

        public ConfigurationValidationService(AppDbContext context,
            AtherInstanceManager instances,
            LicenseProfileService profiles,
            CoreCapabilityRegistry? capabilities = null,
            IMulticastObservationSource? observations = null)
        {
            _context = context;
            _instances = instances;
            _profiles = profiles;
            _capabilities = capabilities;
            _observations = observations;
        }

        /// <summary>
        /// One Core per junction, which is what the fetch hands back.
        /// </summary>
        private sealed record Core(long InstanceId, long JunctionId, string Name);

        /// <summary>
        /// A Core's IP address together with the subnet it's part of, where the configuration said.
        /// </summary>
        private sealed record Address(System.Net.IPAddress Ip, int? Prefix, string? Gateway, string? Interface);

        /// <summary>
        /// Collects problems in the order the checks raise them; a null core marks a
        /// configuration-wide problem, leaving instance id and name null on the result.
        /// </summary>
        private sealed class Report
        {
            public List<ConfigurationProblem> Problems { get; } = new();

            public void Error(Core? core, string? item, string message)
            {
                Problems.Add(new ConfigurationProblem(ConfigurationProblemSeverity.Error, core?.InstanceId, core?.Name, item, message));
            }

            public void Warning(Core? core, string? item, string message)
            {
                Problems.Add(new ConfigurationProblem(ConfigurationProblemSeverity.Warning, core?.InstanceId, core?.Name, item, message));
            }
        }

        /// <summary>A multicast address in use, where and for what.</summary>
        private sealed partial record MulticastUse
        {
            public MulticastUse(Core Core, string Item, string Address, string? Interface)
            {
                this.Core = Core;
                this.Item = Item;
                this.Address = Address;
                this.Interface = Interface;
            }

            public Core Core { get; init; }
            public string Item { get; init; }
            public string Address { get; init; }
            public string? Interface { get; init; }
        }

        private sealed record KnownInterface(string? Name, System.Net.IPAddress? Ip, bool? MulticastCapable)
        {
            /// <summary>
            /// Falls back from name to address text to "?", so messages always have something to
            /// show.
            /// </summary>
            public string Label => Name ?? Ip?.ToString() ?? "?";
        }

        /// <summary>
        /// Returns the core with its observed groups so a caller that gathers several results can
        /// tell which core each list belongs to.
        /// </summary>
        private async Task<(Core Core, IReadOnlyList<MulticastObservation> Groups)> ObserveMulticastAsync(Core core, CancellationToken ct)
        {
            return (core, await _observations!.ObserveAsync(core.InstanceId, ct));
        }

        public async Task<IReadOnlyList<ConfigurationProblem>> ValidateAsync(long configurationId, CancellationToken ct = default)
        {
            Report report = new();
            // Each junction row becomes one Core; Id is nullable on the model and is assumed to be
            // set for stored rows.
            var cores = await _context.AtherInstanceAudioNetworkConfiguration
                .AsNoTracking()
                .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
                .Select(j => new Core(j.AtherInstanceModelId, j.Id!.Value, j.AtherInstance!.Name))
                .ToListAsync(ct);
            // With no cores, only this single warning is returned and none of the other checks
            // run.
            if (cores.Count == 0)
            {
                report.Warning(null, null, "The configuration has no cores, so there is nothing to apply.");
                return report.Problems;
            }
            List<long> instanceIds = cores.Select(c => c.InstanceId).ToList();
            List<long> junctionIds = cores.Select(c => c.JunctionId).ToList();
            List<AtherInstanceNetworkInterfaceModel> interfaces = await _context.AtherInstanceNetworkInterface
                .AsNoTracking()
                .Where(i => instanceIds.Contains(i.AtherInstanceModelId))
                .ToListAsync(ct);
            var addressesByInstance = interfaces
                .Select(i => (i.AtherInstanceModelId, Address: IPAddress.TryParse(i.IpAddress, out IPAddress? ip)
                    ? new Address(ip, i.PrefixLength, i.Gateway, i.InterfaceName)
                    : null))
                .Where(x => x.Address is not null)
                .GroupBy(x => x.AtherInstanceModelId)
                .ToDictionary(g => g.Key, g => g.Select(x => x.Address!).ToList());
            List<RedundancyClusterModel> clusters = await _context.RedundancyCluster
                .AsNoTracking()
                .Where(c => c.AudioNetworkConfigurationModelId == configurationId)
                .ToListAsync(ct);
            CheckCores(report, cores);
            await CheckPanelUsersAsync(report, configurationId, cores, ct);
            await CheckLicensesAsync(report, configurationId, cores, ct);
            CheckAddresses(report, cores, addressesByInstance);
            await CheckRedundancyAsync(report, configurationId, cores, clusters, addressesByInstance, ct);
            await CheckStreamsAsync(report, cores, junctionIds, clusters, addressesByInstance, ct);
            await CheckMulticastAsync(report, cores, junctionIds, ct);
            // LINQ ordering is stable, so problems with equal severity and core name keep the
            // order the checks added them; a null core sorts as the empty string and so comes
            // before named cores within the same severity.
            return report.Problems
                .OrderBy(p => p.Severity)
                .ThenBy(p => p.Core ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private void CheckCores(Report report, IReadOnlyList<Core> cores)
        {
            // A core with no status entry is treated the same as one reported offline.
            var statuses = _instances.GetStatuses().ToDictionary(s => s.Key, s => s.Value);
            foreach (var core in cores)
            {
                if (!statuses.TryGetValue(core.InstanceId, out var online) || !online)
                {
                    report.Warning(core, null, core.Name + " is offline, so it won't get this configuration until it's back.");
                    // Offline cores skip the operability check, so they get only the warning and
                    // never both problems.
                    continue;
                }

                if (!_instances.IsOperable(core.InstanceId))
                {
                    // Uses the assessment's reason when there is one, otherwise a generic
                    // version-mismatch message.
                    report.Error(core, null, _instances.GetAssessment(core.InstanceId)?.Reason ?? core.Name + "'s version doesn't match Admin's, so Admin won't send it a configuration.");
                }
            }
        }

        private async Task CheckPanelUsersAsync(Report report, long configurationId, IReadOnlyList<Core> cores, CancellationToken ct)
        {
            if (_capabilities == null) return;
            var users = await _context.ConfigurationPanelUser.AsNoTracking()
                .Where(l => l.AudioNetworkConfigurationModelId == configurationId)
                .Select(l => l.PanelUserId)
                .Distinct()
                .CountAsync(ct);
            // Counts distinct panel users, so a user linked twice counts once; with none, there is
            // nothing a core could fail to receive.
            if (users == 0) return;
            foreach (var core in cores)
            {
                var report_ = _capabilities.Get(core.InstanceId);
                // Only cores with a capability report that lacks the path are warned; a core with
                // no report at all is not.
                if (report_ != null && !report_.Supports(PanelUsersPath))
                    report.Warning(core, null,
                        $"{core.Name} is too old to receive panel users from Admin, so the {users} panel user(s) in this configuration "
                        + $"can't sign in on it. Update {core.Name} to the matching Quamenia Core release.");
            }
        }

        /// <summary>
        /// Whether the configuration uses more of a licensed item than it's allocated, per Core.
        /// </summary>
        private async Task CheckLicensesAsync(Report report, long configurationId, IReadOnlyList<Core> cores, CancellationToken ct)
        {
            IReadOnlyList<LicenseBudgetCore> budget;
            try
            {
                budget = await _profiles.BudgetAsync(configurationId, ct);
            }
            catch (LicenseProfileException failed)
            {
                // A profile failure becomes one configuration-wide error and ends the license
                // check; other exception types propagate to the caller.
                report.Error(null, null, failed.Message);
                return;
            }

            foreach (var entry in budget.Where(b => b.Over))
            {
                // If the budget names an instance not among the cores, core is null and the error
                // is reported without a core.
                var core = cores.FirstOrDefault(c => c.InstanceId == entry.InstanceId);
                foreach (var item in entry.Items.Where(i => i.Over))
                {
                    // One error per over-allocated item, so a core over on two items gets two
                    // errors.
                    report.Error(core, null, $"Uses {item.Used} {LicenseItems.Label(item.Item)} but is allocated {item.Allocated}. Allocate more in Settings > Licensing, or disable items.");
                }
            }
        }

        /// <summary>
        /// Whether each address's gateway lies inside the subnet the address belongs to.
        /// </summary>
        private static void CheckAddresses(Report report, IReadOnlyList<Core> cores, IReadOnlyDictionary<long, List<Address>> addresses)
        {
            foreach (var core in cores)
            {
                if (!addresses.TryGetValue(core.InstanceId, out var list)) continue;
                foreach (var address in list)
                {
                    // Addresses without a prefix length have no subnet to compare against and are
                    // skipped.
                    if (address.Prefix is not int prefix) continue;
                    if (address.Gateway != null
                        && IPAddress.TryParse(address.Gateway, out var gateway)
                        && gateway.AddressFamily == address.Ip.AddressFamily
                        && !gateway.IsIPv6LinkLocal
                        && !IsIPv4LinkLocal(gateway)
                        && !InSubnet(gateway, address.Ip, prefix))
                    {
                        report.Warning(core, address.Interface, $"The gateway {address.Gateway} is outside the subnet of {address.Ip}/{prefix}, so traffic for other networks may not get out.");
                    }
                }
            }
        }

        /// <summary>Whether every CA certificate in one PEM bundle is also in the trusted bundle.</summary>
        private static bool Trusts(string trustPem, string caPem)
        {
            var trust = CoreTrust.LoadCa(trustPem);
            var ca = CoreTrust.LoadCa(caPem);
            // If either bundle fails to load, the CA is not treated as trusted.
            if (trust == null || ca == null) return false;

            var thumbprints = trust.Select(c => c.Thumbprint).ToHashSet(StringComparer.OrdinalIgnoreCase);
            // Compares by thumbprint, ignoring case; a CA bundle that loads with no certificates
            // returns true, since All holds on an empty list.
            return ca.All(c => thumbprints.Contains(c.Thumbprint));
        }

        /// <summary>
        /// Whether an interface address given for an item is one the Core actually holds.
        /// </summary>
        private static IPAddress? CheckInterface(Report report, Core core, string? item, string? text, string verb,
            IReadOnlyList<RedundancyClusterModel> clusters, IReadOnlyDictionary<long, List<Address>> addresses)
        {
            // Blank text means no interface was given: no problem and a null result. The verb is
            // worked into the message, for example "It binds to …".
            if (string.IsNullOrWhiteSpace(text)) return null;
            if (!IPAddress.TryParse(text, out var ip))
            {
                report.Error(core, item, $"It {verb} {text}, which isn't an IP address.");
                return null;
            }

            // RejectIpv6 returns a reason text for IPv6 input or null otherwise; the parsed
            // address is still returned after the error.
            var ipv6 = NetworkPolicy.RejectIpv6(text);
            if (ipv6 != null)
            {
                report.Error(core, item, $"It {verb} {text}, which is IPv6. {ipv6}");
                return ip;
            }

            foreach (var cluster in clusters)
            {
                // A matching cluster virtual IP is accepted only on the cluster's active core, and
                // the Core's own address list is then not consulted.
                if (!string.IsNullOrWhiteSpace(cluster.VirtualIp) && TryParseVip(cluster.VirtualIp, out var vip, out _) && vip.Equals(ip))
                {
                    if (cluster.ActiveInstanceId != core.InstanceId)
                    {
                        report.Error(core, item, $"It {verb} {ip}, the virtual IP of redundancy cluster {cluster.Name}, but {core.Name} isn't that cluster's active core, so the address never comes here.");
                    }
                    return ip;
                }
            }

            // Without any known addresses for the core the address can't be checked, so it is
            // accepted silently.
            if (!addresses.TryGetValue(core.InstanceId, out var own) || own.Count == 0) return ip;

            if (!own.Any(a => a.Ip.Equals(ip)))
            {
                report.Error(core, item, $"It {verb} {ip}, which isn't one of {core.Name}'s addresses ({string.Join(", ", own.Select(a => a.Ip))}). The core will refuse it.");
            }
            return ip;
        }

        /// <summary>Whether a text is a multicast address.</summary>
        public static bool IsMulticastText(string? text)
        {
            return !string.IsNullOrWhiteSpace(text) && IPAddress.TryParse(text.Trim(), out var address) && IsMulticast(address);
        }

        /// <summary>The display name of a cloud platform, or null when it isn't a known one.</summary>
        public static string? CloudPlatformName(string? platform)
        {
            // Matching ignores case and surrounding spaces; any unrecognised value, and null,
            // gives null.
            switch (platform?.Trim().ToLowerInvariant())
            {
                case "aws":
                    return "AWS";
                case "azure":
                    return "Azure";
                case "gcp":
                    return "Google Cloud";
                default:
                    return null;
            }
        }

        /// <summary>Why multicast won't work for a Core on a cloud platform.</summary>
        public static string CloudMulticastAdvice(string coreName, string platform)
        {
            // Any value other than aws or azure gets the Google Cloud text, so callers are
            // expected to pass a platform CloudPlatformName recognises.
            switch (platform.Trim().ToLowerInvariant())
            {
                case "aws":
                    return "Core " + coreName + " runs on AWS. AWS doesn't carry multicast unless Transit Gateway multicast is set up. Use unicast instead.";
                case "azure":
                    return "Core " + coreName + " runs on Azure. Azure virtual networks don't carry multicast. Use unicast instead.";
                default:
                    return "Core " + coreName + " runs on Google Cloud. Google Cloud VPC networks don't carry multicast. Use unicast instead.";
            }
        }

        /// <summary>The tail of a message describing why multicast is at risk on a Core.</summary>
        public static string MulticastRiskText(MulticastRisk risk, string coreName)
        {
            // Each result continues a sentence the caller has begun, hence the leading ", but" or
            // ". ".
            switch (risk.Kind)
            {
                case MulticastRiskKind.Definite:
                    return $", but interface {risk.Interface} on core {coreName} can't send or receive multicast. Use unicast instead.";
                case MulticastRiskKind.NoInterface:
                    return ", but none of core " + coreName + "'s interfaces can send or receive multicast. Use unicast instead.";
                default:
                    // Every other kind is treated as a cloud risk, and the platform is trimmed, so
                    // it must be set.
                    return ". " + CloudMulticastAdvice(coreName, risk.Platform);
            }
        }

        /// <summary>The known interface a text names, by address or by name.</summary>
        private static KnownInterface? FindInterface(IReadOnlyList<KnownInterface> known, string? text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;

            var trimmed = text.Trim();
            // A text that parses as an address matches by address only, never by name; otherwise
            // names match ignoring case, so "ETH0" finds "eth0".
            if (IPAddress.TryParse(trimmed, out var ip))
            {
                return known.FirstOrDefault(i => ip.Equals(i.Ip));
            }

            return known.FirstOrDefault(i => string.Equals(i.Name, trimmed, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Parses a virtual IP, optionally with a prefix length.</summary>
        private static bool TryParseVip(string text, out IPAddress address, out int? prefix)
        {
            prefix = null;
            var slash = text.IndexOf('/');
            // Only the part before the first slash is the address; without a slash, any address
            // text is accepted and prefix stays null.
            var addressText = slash < 0 ? text.Trim() : text[..slash].Trim();
            if (!IPAddress.TryParse(addressText, out address)) return false;
            if (slash < 0) return true;

            if (!int.TryParse(text[(slash + 1)..], out var length)) return false;
            var max = address.AddressFamily == AddressFamily.InterNetworkV6 ? 128 : 32;
            // Prefix must be 1 to 32 for IPv4 or 1 to 128 for IPv6, so "/0" or "/33" on IPv4
            // fails.
            if (length < 1 || length > max) return false;

            prefix = length;
            return true;
        }

        /// <summary>Whether an address is a multicast address, for either family.</summary>
        private static bool IsMulticast(IPAddress address)
        {
            if (address.AddressFamily != AddressFamily.InterNetworkV6)
            {
                return (address.GetAddressBytes()[0] & 0xF0) == 0xE0;
            }

            return address.IsIPv6Multicast;
        }

        /// <summary>
        /// Whether an address is an IPv4 link-local address (169.254.0.0/16).
        /// </summary>
        public static bool IsIPv4LinkLocal(IPAddress address)
        {
            if (address.AddressFamily != AddressFamily.InterNetwork) return false;
            var bytes = address.GetAddressBytes();
            // Guards the length before indexing the first two bytes.
            return bytes is { Length: 4 } && bytes[0] == 169 && bytes[1] == 254;
        }

        /// <summary>Whether an address is in a subnet, i.e. the same netmask and network part.</summary>
        public static bool InSubnet(IPAddress address, IPAddress network, int prefix)
        {
            // Addresses of different families never share a subnet.
            if (address.AddressFamily != network.AddressFamily) return false;

            var bytes = address.GetAddressBytes();
            var networkBytes = network.GetAddressBytes();
            // Clamps the prefix to the address width, 32 or 128 bits, so the byte loop can't run
            // past the arrays.
            prefix = Math.Clamp(prefix, 0, bytes.Length * 8);

            var whole = prefix / 8;
            for (var i = 0; i < whole; i++)
            {
                if (bytes[i] != networkBytes[i]) return false;
            }

            var bits = prefix % 8;
            // Prefixes that are multiples of 8 need no partial-byte check; prefix 24 ends here
            // after three equal bytes.
            if (bits == 0) return true;

            // Keeps the top bits of the next byte. For prefix 20, bits is 4 and the mask is 0xF0,
            // so byte values 1 and 0 both mask to 0 and match. The network argument needn't be a
            // network address, since its host bits are masked off too.
            var mask = unchecked((byte)(0xFF << (8 - bits)));
            return (bytes[whole] & mask) == (networkBytes[whole] & mask);
        }
    }
}
