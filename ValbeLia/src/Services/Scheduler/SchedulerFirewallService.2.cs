/*
 * Builds the list of firewall rules a core needs, either for one site or for every core in an
 * event, and prints the same list as iptables commands. ForSite and ForEvent each read from the
 * shared AppDbContext and collect rules through Rule. Both then pass the list to Describe, which
 * removes duplicates, sorts the rules and calls ToCommands to produce the command text.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Works out which ports a core's firewall must open so that the
/// admin-to-core, core-to-core and browser control panel traffic work,
/// and renders the same list as iptables commands.
///
/// -- inbound
///   the control plane from ather-admin, the browser control panel (tcp) and
///   its WebRTC audio (udp), PTP (udp 319 and 320 on 224.0.1.129), the SAP
///   stream announcements, igmp for multicast group membership, the admin's
///   own port for peer admins, the event port block and the inbound streams.
///
/// -- outbound
///   PTP, the SAP stream announcements, the event port block and the
///   destinations of the outbound streams.
/// </summary>
public class SchedulerFirewallService
{
    //fixed browser facing listener points
    public const int BrowserPanelPort = 8443;
    /// <summary>
    /// Destination of the two outbound PTP rules; the inbound PTP rules carry no peer.
    /// </summary>
    public const string PtpMulticastGroup = "224.0.1.129";

    private AppDbContext _context;

    public SchedulerFirewallService(AppDbContext context)
    {
        this._context = context;
    }
    
    //  this site's core + what it touches
    public async Task<SchedulerFirewallDto> ForSite(long siteId, CancellationToken cancellationToken = default)
    {
        SchedulerSiteModel? site = await _context.SchedulerSite
            .FirstOrDefaultAsync(r => r.Id == siteId, cancellationToken);
        long? instanceId = site?.AtherInstanceModelId;
        // Returns null when the site is missing or has no core, before any rule is built.
        if (instanceId is null) return null;

        AtherInstanceModel? instance = await _context.AtherInstance
            .FirstOrDefaultAsync(i => i.Id == instanceId, cancellationToken);
        if (instance is null) return null;

        List<SchedulerFirewallRuleDto> rules = new();

        rules.Add(Rule("inbound", "tcp", instance.RpcPort, peer: null, purpose: "ather-admin to this core (LAN only)"));
        rules.Add(Rule("inbound", "tcp", BrowserPanelPort, peer: null, purpose: "browser audio panel"));
        rules.Add(Rule("inbound", "udp", instance.WebRtcUdpPort, peer: null, purpose: "browser audio panel audio (WebRTC)"));
        rules.Add(Rule("inbound", "udp", 319, peer: null, purpose: "PTP event messages"));
        rules.Add(Rule("inbound", "udp", 320, peer: null, purpose: "PTP general messages"));
        rules.Add(Rule("outbound", "udp", 319, PtpMulticastGroup, "PTP event messages"));
        rules.Add(Rule("outbound", "udp", 320, PtpMulticastGroup, "PTP general messages"));
        rules.Add(Rule("inbound", "udp", instance.SdpPort, peer: null, purpose: "SAP stream announcements"));
        rules.Add(Rule("outbound", "udp", instance.SdpPort, instance.SdpAddress, "SAP stream announcements"));
        // Port 0 never appears in the output, because ToCommands leaves out --dport for igmp.
        rules.Add(Rule("inbound", "igmp", 0, peer: null,
            purpose: "multicast group membership (needs a querier on the LAN)"));

        SchedulerParticipantModel? local = await _context.SchedulerParticipant
            .FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
        string? localUrl = local?.BaseUrl;
        if (localUrl != null && Uri.TryCreate(localUrl, UriKind.Absolute, out Uri? adminUri))
        {
            rules.Add(Rule("inbound", "tcp", adminUri.Port, peer: null,
                purpose: "peer ather-admins to this admin"));
        }

        // Built directly rather than through Rule, because Rule always sets PortEnd equal to Port.
        rules.Add(new SchedulerFirewallRuleDto
        {
            Direction = "inbound", Protocol = "udp",
            Port = instance.SchedulerPortRangeStart, PortEnd = instance.SchedulerPortRangeEnd,
            Peer = null,
            Purpose = "event audio from other participants' cores"
        });
        rules.Add(new SchedulerFirewallRuleDto
        {
            Direction = "outbound", Protocol = "udp",
            Port = instance.SchedulerPortRangeStart, PortEnd = instance.SchedulerPortRangeEnd,
            Peer = null,
            Purpose = "event audio to other participants' cores, in their own ranges"
        });

        // The null-forgiving operator holds here, since a non-null instanceId could only come from
        // a non-null site.
        long? anc = site!.AtherInstanceAudioNetworkConfigurationModelId;
        if (anc is not null)
        {
            List<InboundStreamModel> inbound = await _context.InboundStream
                .Where(s => s.AtherInstanceAudioNetworkConfigurationModelId == anc)
                .ToListAsync(cancellationToken);
            foreach (InboundStreamModel stream in inbound)
            {
                rules.Add(Rule("inbound", "udp", stream.RemoteAddressPort, stream.RemoteAddress,
                    $"inbound stream '{stream.StreamName}'"));
            }

            // The inner join yields one row per destination address. A stream with three
            // destinations gives three rules, and a stream with none gives no rule.
            var outbound = await (
                    from s in _context.OutboundStream
                    join d in _context.OutboundStreamDestinationAddress on s.Id equals d.OutboundStreamModelId
                    where s.AtherInstanceAudioNetworkConfigurationModelId == anc
                    select new { s.StreamName, d.IpAddress, d.Port })
                .ToListAsync(cancellationToken);
            foreach (var stream in outbound)
            {
                rules.Add(Rule("outbound", "udp", stream.Port, stream.IpAddress,
                    $"outbound stream '{stream.StreamName}'"));
            }
        }

        return Describe(rules);
    }

    /// <summary>
    /// A whole event - the sites of its peer cores, and the peers, together.
    /// This is the view that answers "what will this event open up".
    /// </summary>
    public async Task<SchedulerFirewallDto> ForEvent(long eventId, CancellationToken cancellationToken = default)
    {
        // Cores ordered by PeerIndex and party lines by OrderIndex, so the mesh builder always
        // receives them in the same order.
        List<SchedulerEventCoreModel> cores = await _context.SchedulerEventCore
            .Where(c => c.SchedulerEventModelId == eventId)
            .OrderBy(c => c.PeerIndex)
            .ToListAsync(cancellationToken);
        List<SchedulerEventPartyLineModel> partyLines = await _context.SchedulerEventPartyLine
            .Where(p => p.SchedulerEventModelId == eventId)
            .OrderBy(p => p.OrderIndex)
            .ToListAsync(cancellationToken);

        List<SchedulerFirewallRuleDto> rules = new();

        IReadOnlyList<SchedulerMeshCore> meshCores = cores.Select(c => new SchedulerMeshCore
        {
            PeerKey = c.PeerKey, DisplayName = c.DisplayName,
            AudioIpAddress = c.AudioIpAddress, PortBase = c.PortBase, PeerIndex = c.PeerIndex
        }).ToList();
        IReadOnlyList<SchedulerMeshPartyLineDefinition> definitions = partyLines
            .Select(SchedulerMeshPartyLineDefinition.Of).ToList();

        // A mesh needs at least two cores and one party line; otherwise the event opens nothing
        // and Describe receives an empty list.
        if (meshCores.Count > 1 && definitions.Count > 0)
        {
            // Only cores tied to an instance get rules. Each is built from that core's own point
            // of view, so one event yields several cores' rules in a single list.
            foreach (SchedulerEventCoreModel core in cores.Where(c => c.AtherInstanceModelId != null))
            {
                IReadOnlyList<SchedulerMeshPartyLine> mesh =
                    SchedulerMeshBuilder.BuildFor(core.PeerKey, meshCores, definitions);
                foreach (SchedulerMeshPartyLine line in mesh)
                {
                    foreach (SchedulerMeshLink link in line.Peers)
                    {
                        // Each link gives a pair of rules: listen locally, but only from the
                        // expected source, and send to the peer's address and port.
                        rules.Add(Rule("inbound", "udp", link.ListenPort, link.ExpectSourceIpAddress,
                            $"{line.Label} from {link.PeerLabel}"));
                        rules.Add(Rule("outbound", "udp", link.SendToPort, link.SendToIpAddress,
                            $"{line.Label} to {link.PeerLabel}"));
                    }
                }
            }
        }

        return Describe(rules);
    }

    /// <summary>
    /// Builds a single-port rule by setting PortEnd to Port. A blank or whitespace peer becomes
    /// null, so ToCommands adds no -s or -d, and Describe treats "" and null as the same peer.
    /// </summary>
    private static SchedulerFirewallRuleDto Rule(string direction, string protocol, int port,
        string? peer, string purpose)
    {
        return new SchedulerFirewallRuleDto
        {
            Direction = direction, Protocol = protocol, Port = port, PortEnd = port,
            Peer = string.IsNullOrWhiteSpace(peer) ? null : peer, Purpose = purpose
        };
    }

    /// <summary>Drops duplicate rules, sorts them and adds the iptables form of the same list.</summary>
    private static SchedulerFirewallDto Describe(List<SchedulerFirewallRuleDto> rules)
    {
        // Purpose is left out of the key, so two rules that differ only in purpose collapse into
        // the first one added. Ordinal string order puts inbound before outbound and igmp before
        // tcp before udp. Port then sorts ascending, and the stable sort keeps insertion order on
        // ties.
        List<SchedulerFirewallRuleDto> ordered = rules
            .GroupBy(r => (r.Direction, r.Protocol, r.Port, r.PortEnd, r.Peer))
            .Select(g => g.First())
            .OrderBy(r => r.Direction).ThenBy(r => r.Protocol).ThenBy(r => r.Port)
            .ToList();

        return new SchedulerFirewallDto
        {
            Rules = ordered,
            CommandText = ToCommands(ordered)
        };
    }

    private static string ToCommands(IEnumerable<SchedulerFirewallRuleDto> rules)
    {
        var builder = new System.Text.StringBuilder();
        foreach (SchedulerFirewallRuleDto rule in rules)
        {
            // Any direction other than "inbound" goes to OUTPUT. The peer becomes a source match
            // on INPUT and a destination match on OUTPUT.
            string chain = rule.Direction == "inbound" ? "INPUT" : "OUTPUT";
            string peer = rule.Peer == null ? string.Empty
                : (rule.Direction == "inbound" ? $" -s {rule.Peer}" : $" -d {rule.Peer}");
            // A range prints as "--dport 5000:5099"; a single port prints as "--dport 319".
            string port = rule.Protocol == "igmp" ? string.Empty
                : (rule.Port == rule.PortEnd ? $" --dport {rule.Port}"
                    : $" --dport {rule.Port}:{rule.PortEnd}");
            // For example, the inbound PTP event rule prints as "iptables -A INPUT -p udp --dport
            // 319 -j ACCEPT  # PTP event messages", one line per rule.
            builder.Append("iptables -A ").Append(chain).Append(" -p ").Append(rule.Protocol)
                   .Append(peer).Append(port).Append(" -j ACCEPT")
                   .Append("  # ").Append(rule.Purpose).Append('\n');
        }
        return builder.ToString();
    }
}
