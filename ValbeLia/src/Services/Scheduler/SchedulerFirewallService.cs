/*
 * Reads a scheduler site or event from the database through the shared AppDbContext and turns it
 * into a list of firewall rules plus the shell commands for them. ForSite and ForEvent each build
 * a raw list with the Rule helper or direct DTOs, then pass it to Describe, which removes
 * duplicates, sorts the list and calls ToCommands. The service keeps no state between calls apart
 * from the context. NetworkPolicy.Current.Ipv6Enabled is read in ForSite, to add IPv6 rules, and
 * again in ToCommands, to choose iptables, ip6tables or both.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Networking;
using ValbeLia.Services.Turn;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.Services.Scheduler
{
    /// <summary>
    /// Derives, on demand, the firewall rules a scheduler site's core needs:
    /// its well-known ports (admin RPC, browser panel, WebRTC), PTP and SAP
    /// multicast, IGMP, the optional IPv6 equivalents, this administration's
    /// TURN server when the core uses it, peer administrations, the scheduler
    /// event port range and the core's configured inbound and outbound streams.
    /// For an event it derives the party-line mesh rules between its cores.
    /// Every result is also rendered as iptables/ip6tables commands.
    /// </summary>
    public class SchedulerFirewallService
    {
        /// <summary>
        /// The only instance state; both public methods query through it and never save changes.
        /// </summary>
        private readonly AppDbContext _context;

        /// <summary>
        /// A fixed port, unlike the RPC and WebRTC ports, which are read from the instance row.
        /// </summary>
        public const int BrowserPanelPort = 8443;
        /// <summary>
        /// A multicast group, so ToCommands writes it as a destination filter even on inbound
        /// rules.
        /// </summary>
        public const string PtpMulticastGroup = "224.0.1.129";
        public const string PtpMulticastGroupV6 = "ff0e::181";
        public const string SapGroupV6 = "ff0e::2:7ffe";

        public SchedulerFirewallService(AppDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns null if the site does not exist, has no linked instance, or links to a missing
        /// instance row; otherwise returns a rule set, which always holds at least the base and
        /// scheduler-range rules.
        /// </summary>
        public async Task<SchedulerFirewallDto> ForSite(long siteId, CancellationToken cancellationToken = default)
        {
            var site = await _context.SchedulerSite.FirstOrDefaultAsync(r => r.Id == siteId, cancellationToken);
            // The null-conditional covers a missing site, so both missing cases take the same null
            // return.
            long? siteInstanceId = site?.AtherInstanceModelId;
            if (!siteInstanceId.HasValue)
            {
                return null;
            }
            long instanceId = siteInstanceId.Value;

            var instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == instanceId, cancellationToken);
            if (instance == null)
            {
                return null;
            }

            // The insertion order matters only for duplicates, because Describe keeps the first
            // rule of each duplicate group. The IGMP port of 0 is never printed, because
            // ToCommands leaves out --dport for igmp. A blank SdpAddress becomes a null peer in
            // Rule, so the SAP rules then accept any address.
            var rules = new List<SchedulerFirewallRuleDto>
            {
                Rule("inbound", "tcp", instance.RpcPort, null, "ather-admin to this core (LAN only)"),
                Rule("inbound", "tcp", BrowserPanelPort, null, "browser audio panel"),
                Rule("inbound", "udp", instance.WebRtcUdpPort, null, "browser audio panel audio (WebRTC)"),
                Rule("inbound", "udp", 319, PtpMulticastGroup, "PTP event messages"),
                Rule("inbound", "udp", 320, PtpMulticastGroup, "PTP general messages"),
                Rule("outbound", "udp", 319, PtpMulticastGroup, "PTP event messages"),
                Rule("outbound", "udp", 320, PtpMulticastGroup, "PTP general messages"),
                Rule("inbound", "udp", instance.SdpPort, instance.SdpAddress, "SAP stream announcements"),
                Rule("outbound", "udp", instance.SdpPort, instance.SdpAddress, "SAP stream announcements"),
                Rule("inbound", "igmp", 0, null, "multicast group membership (needs a querier on the LAN)")
            };

            // Adds the IPv6 multicast and ICMPv6 rules only when the global policy enables IPv6.
            if (NetworkPolicy.Current.Ipv6Enabled)
            {
                rules.Add(Rule("inbound", "udp", 319, PtpMulticastGroupV6, "PTP event messages over IPv6"));
                rules.Add(Rule("inbound", "udp", 320, PtpMulticastGroupV6, "PTP general messages over IPv6"));
                rules.Add(Rule("outbound", "udp", 319, PtpMulticastGroupV6, "PTP event messages over IPv6"));
                rules.Add(Rule("outbound", "udp", 320, PtpMulticastGroupV6, "PTP general messages over IPv6"));
                rules.Add(Rule("inbound", "udp", instance.SdpPort, SapGroupV6, "SAP announcements of IPv6 streams"));
                rules.Add(Rule("outbound", "udp", instance.SdpPort, SapGroupV6, "SAP announcements of IPv6 streams"));
                rules.Add(Rule("inbound", "ipv6-icmp", 0, null, "IPv6 neighbour discovery and multicast listener (MLD) reports"));
                rules.Add(Rule("outbound", "ipv6-icmp", 0, null, "IPv6 neighbour discovery and multicast listener (MLD) reports"));
            }

            // Only the first settings row counts, and TURN rules are added only when the row is
            // enabled and this instance opts in to the admin TURN server.
            var turn = await _context.TurnServerSettings.AsNoTracking().FirstOrDefaultAsync(cancellationToken);
            if (turn != null && turn.Enabled && instance.UseAdminTurn)
            {
                string adminUrl = await _context.AdminIdentity.AsNoTracking().Select(a => a.Url).FirstOrDefaultAsync(cancellationToken);
                string turnHost = TurnPushService.AdvertisedHost(turn, adminUrl);
                // The same host and listen port get both a UDP and a TCP rule.
                rules.Add(Rule("outbound", "udp", turn.ListenPort, turnHost, "TURN server in ather-admin"));
                rules.Add(Rule("outbound", "tcp", turn.ListenPort, turnHost, "TURN server in ather-admin"));
                // PortEnd spans the relay range, so ToCommands prints it as "--dport min:max".
                rules.Add(new SchedulerFirewallRuleDto
                {
                    Direction = "outbound",
                    Protocol = "udp",
                    Port = turn.RelayPortMin,
                    PortEnd = turn.RelayPortMax,
                    Peer = turnHost,
                    Purpose = "audio to panel users relayed by ather-admin's TURN server"
                });
            }

            var localParticipant = await _context.SchedulerParticipant.FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
            string baseUrl = localParticipant?.BaseUrl;
            if (baseUrl != null && Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri baseUri))
            {
                rules.Add(Rule("inbound", "tcp", baseUri.Port, null, "peer ather-admins to this admin"));
            }

            // Both directions use this core's own range start and end, with no peer filter.
            rules.Add(new SchedulerFirewallRuleDto
            {
                Direction = "inbound",
                Protocol = "udp",
                Port = instance.SchedulerPortRangeStart,
                PortEnd = instance.SchedulerPortRangeEnd,
                Peer = null,
                Purpose = "event audio from other participants' cores"
            });
            rules.Add(new SchedulerFirewallRuleDto
            {
                Direction = "outbound",
                Protocol = "udp",
                Port = instance.SchedulerPortRangeStart,
                PortEnd = instance.SchedulerPortRangeEnd,
                Peer = null,
                Purpose = "event audio to other participants' cores, in their own ranges"
            });

            // Stream rules are added only when the site points to an audio network configuration.
            long? networkConfigurationId = site.AtherInstanceAudioNetworkConfigurationModelId;
            if (networkConfigurationId.HasValue)
            {
                long ancId = networkConfigurationId.Value;

                var inboundStreams = await _context.InboundStream
                    .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == ancId)
                    .ToListAsync(cancellationToken);
                foreach (var stream in inboundStreams)
                {
                    // The remote address is a source filter unless it is multicast, in which case
                    // ToCommands writes it as a destination.
                    rules.Add(Rule("inbound", "udp", stream.RemoteAddressPort, stream.RemoteAddress, "inbound stream '" + stream.StreamName + "'"));
                }

                // An inner join gives one row per destination address, so an outbound stream with
                // no destinations adds no rule.
                var outboundDestinations = await _context.OutboundStream
                    .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == ancId)
                    .Join(_context.OutboundStreamDestinationAddress,
                        s => (long?)s.Id,
                        d => d.OutboundStreamModelId,
                        (s, d) => new { s.StreamName, d.IpAddress, d.Port })
                    .ToListAsync(cancellationToken);
                foreach (var destination in outboundDestinations)
                {
                    rules.Add(Rule("outbound", "udp", destination.Port, destination.IpAddress, "outbound stream '" + destination.StreamName + "'"));
                }
            }

            return Describe(rules);
        }

        /// <summary>
        /// Returns an empty rule set, never null, when the event has fewer than two cores or no
        /// party lines.
        /// </summary>
        public async Task<SchedulerFirewallDto> ForEvent(long eventId, CancellationToken cancellationToken = default)
        {
            // The PeerIndex order is kept in meshCores, which is what SchedulerMeshBuilder
            // receives.
            var cores = await _context.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == eventId)
                .OrderBy(c => c.PeerIndex)
                .ToListAsync(cancellationToken);
            var partyLines = await _context.SchedulerEventPartyLine
                .Where(p => p.SchedulerEventModelId == eventId)
                .OrderBy(p => p.OrderIndex)
                .ToListAsync(cancellationToken);

            var rules = new List<SchedulerFirewallRuleDto>();
            // Every core of the event is projected, so cores without an instance still appear as
            // peers in the mesh even though no rules are built for them.
            IReadOnlyList<SchedulerMeshCore> meshCores = cores.Select(c => new SchedulerMeshCore
            {
                PeerKey = c.PeerKey,
                DisplayName = c.DisplayName,
                AudioIpAddress = c.AudioIpAddress,
                PublicIpAddress = c.PublicIpAddress,
                PortBase = c.PortBase,
                PeerIndex = c.PeerIndex
            }).ToList();
            IReadOnlyList<SchedulerMeshPartyLineDefinition> definitions = partyLines
                .Select<SchedulerEventPartyLineModel, SchedulerMeshPartyLineDefinition>(SchedulerMeshPartyLineDefinition.Of)
                .ToList();

            if (meshCores.Count > 1 && definitions.Count > 0)
            {
                // Rules for all cores that have an instance go into one list. Describe then merges
                // rules that are identical apart from Purpose.
                foreach (var core in cores.Where(c => c.AtherInstanceModelId.HasValue))
                {
                    foreach (SchedulerMeshPartyLine partyLine in SchedulerMeshBuilder.BuildFor(core.PeerKey, meshCores, definitions))
                    {
                        foreach (SchedulerMeshLink link in partyLine.Peers)
                        {
                            // Each link gives a pair of rules: listen on ListenPort filtered to
                            // the expected source, and send to the peer's address and port.
                            rules.Add(Rule("inbound", "udp", link.ListenPort, link.ExpectSourceIpAddress, partyLine.Label + " from " + link.PeerLabel));
                            rules.Add(Rule("outbound", "udp", link.SendToPort, link.SendToIpAddress, partyLine.Label + " to " + link.PeerLabel));
                        }
                    }
                }
            }

            return Describe(rules);
        }

        /// <summary>
        /// Builds a single-port rule by setting PortEnd equal to Port. A null or whitespace peer
        /// becomes null, so no address filter is printed and, when IPv6 is on, a port rule is
        /// printed for both tools.
        /// </summary>
        private static SchedulerFirewallRuleDto Rule(string direction, string protocol, int port, string peer, string purpose)
        {
            return new SchedulerFirewallRuleDto
            {
                Direction = direction,
                Protocol = protocol,
                Port = port,
                PortEnd = port,
                Peer = string.IsNullOrWhiteSpace(peer) ? null : peer,
                Purpose = purpose
            };
        }

        /// <summary>
        /// Groups on direction, protocol, port range and peer, leaving out Purpose, and keeps the
        /// first rule of each group. For example, if the peer-admin base URL uses port 8443, that
        /// inbound tcp rule merges with the browser panel rule and only "browser audio panel"
        /// remains. The string sorts put "inbound" before "outbound" and "igmp", "ipv6-icmp",
        /// "tcp", "udp" in that order. OrderBy is stable, so ties keep their insertion order.
        /// </summary>
        private static SchedulerFirewallDto Describe(List<SchedulerFirewallRuleDto> rules)
        {
            var distinct = rules
                .GroupBy(r => (r.Direction, r.Protocol, r.Port, r.PortEnd, r.Peer))
                .Select(g => g.First())
                .OrderBy(r => r.Direction)
                .ThenBy(r => r.Protocol)
                .ThenBy(r => r.Port)
                .ToList();

            return new SchedulerFirewallDto
            {
                Rules = distinct,
                CommandText = ToCommands(distinct)
            };
        }

        private static string ToCommands(IEnumerable<SchedulerFirewallRuleDto> rules)
        {
            var builder = new StringBuilder();
            bool ipv6Enabled = NetworkPolicy.Current.Ipv6Enabled;

            foreach (var rule in rules)
            {
                // Any direction other than "inbound" goes to the OUTPUT chain.
                string chain = rule.Direction == "inbound" ? "INPUT" : "OUTPUT";
                // The peer is a source filter on inbound rules and a destination filter on
                // outbound rules and on inbound rules whose peer is a multicast group.
                string peer = rule.Peer == null
                    ? string.Empty
                    : rule.Direction == "inbound" && !IsMulticast(rule.Peer) ? " -s " + rule.Peer : " -d " + rule.Peer;
                string protocol = rule.Protocol;
                // ICMP-style protocols get no port match. For example, 5004 to 5004 gives "
                // --dport 5004" and 5004 to 5010 gives " --dport 5004:5010".
                string ports = protocol == "igmp" || protocol == "ipv6-icmp"
                    ? string.Empty
                    : rule.Port == rule.PortEnd ? $" --dport {rule.Port}" : $" --dport {rule.Port}:{rule.PortEnd}";
                bool peerIsIpv6 = HostAddress.IsIpv6(rule.Peer);
                // ipv6-icmp or an IPv6 peer gives ip6tables only. igmp, any other peer, or IPv6
                // turned off gives iptables only. A peerless port rule with IPv6 on gives one line
                // for each tool, for example the 8443 panel rule.
                string[] tools = rule.Protocol == "ipv6-icmp" || peerIsIpv6
                    ? new[] { "ip6tables" }
                    : rule.Protocol == "igmp" || rule.Peer != null || !ipv6Enabled
                        ? new[] { "iptables" }
                        : new[] { "iptables", "ip6tables" };

                foreach (string tool in tools)
                {
                    // Each line ends in "-j ACCEPT", then the purpose as a shell comment, then a
                    // newline.
                    builder.Append(tool)
                        .Append(" -A ").Append(chain)
                        .Append(" -p ").Append(rule.Protocol)
                        .Append(peer)
                        .Append(ports)
                        .Append(" -j ACCEPT  # ").Append(rule.Purpose)
                        .Append('\n');
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// A host name that does not parse counts as not multicast, so an inbound rule with such a
        /// peer gets "-s".
        /// </summary>
        private static bool IsMulticast(string address)
        {
            if (!IPAddress.TryParse(address, out IPAddress ip))
            {
                return false;
            }
            if (ip.AddressFamily == AddressFamily.InterNetworkV6)
            {
                return ip.IsIPv6Multicast;
            }
            byte first = ip.GetAddressBytes()[0];
            return first >= 224 && first <= 239;
        }
    }
}
