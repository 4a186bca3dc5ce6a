/*
 * Validates the redundancy clusters of one configuration, adding errors and warnings to a Report
 * without changing any data. CheckRedundancyAsync reads Intramesh membership, the cores that carry
 * their own items and the licensed cluster ids once, before going through the clusters. For each
 * cluster, a license problem or a missing core ends its checks early. Otherwise it checks the
 * standby's and witness's own items and Intramesh membership, then calls
 * CheckSecurityReplicationAsync, and last checks the virtual IP, using InSubnet for the subnet
 * test.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Compatibility;
using ValbeLia.Models;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace ValbeLia.Services;

public sealed partial class ConfigurationValidationService
{
    // Checks every redundancy cluster of the configuration: license coverage, its three cores,
    // the standby's and witness's own items and Intramesh membership, the copying of security
    // settings, and the virtual IP.
    private async Task CheckRedundancyAsync(Report report, long configurationId,
        System.Collections.Generic.IReadOnlyList<Core> cores,
        System.Collections.Generic.IReadOnlyList<RedundancyClusterModel> clusters,
        System.Collections.Generic.IReadOnlyDictionary<long, List<Address>> addresses,
        CancellationToken ct)
    {
        // Linear lookup over the passed cores by instance id; it yields null both for a null id
        // and for an id no longer among the cores, which the three-core check below treats the
        // same way.
        Core? ById(long? id) => cores.FirstOrDefault(c => c.InstanceId == id);

        // With no clusters the three queries are skipped entirely and nothing is reported.
        if (clusters.Count > 0)
        {
            // Instance ids of every Intramesh member in this configuration; later compared against
            // InstanceId, whereas the media list below holds JunctionId values, so the two lists
            // must not be mixed up.
            System.Collections.Generic.List<long> meshed = await _context.IntrameshClusterMember.AsNoTracking()
                .Where(m => m.Cluster.AudioNetworkConfigurationModelId == configurationId)
                .Select(m => m.AtherInstanceModelId)
                .ToListAsync(ct);

            // Which cores carry items of their own in this configuration.
            System.Collections.Generic.List<long> media = await _context.AudioEntity.AsNoTracking()
                .Where(e => cores.Select(c => c.JunctionId).Contains(e.AtherInstanceAudioNetworkConfigurationModelId))
                .Select(e => e.AtherInstanceAudioNetworkConfigurationModelId)
                .Distinct()
                .ToListAsync(ct);

            System.Collections.Generic.HashSet<long> licensed = await RedundancyClusterService
                .LicensedClusterIdsAsync(_context, configurationId, ct);

            foreach (RedundancyClusterModel cluster in clusters)
            {
                string item = "Redundancy cluster " + cluster.Name;
                // Relies on each cluster here having an Id; the license check comes first, so an
                // unlicensed cluster gets only this one error.
                if (!licensed.Contains(cluster.Id!.Value))
                {
                    // The plural follows the licensed count: with 1 the text reads "1 redundancy
                    // cluster", with 0 or 2 it reads "clusters".
                    report.Error(null, item,
                        $"The license covers {licensed.Count} redundancy cluster"
                        + $"{(licensed.Count == 1 ? "" : "s")}, so this one isn't set up when the "
                        + "configuration is applied. Add redundancy clusters to the license, or "
                        + "delete a cluster.");
                    continue;
                }

                // All three roles must resolve before any further check, because every later
                // message and comparison uses all three cores.
                Core? active = ById(cluster.ActiveInstanceId);
                Core? standby = ById(cluster.StandbyInstanceId);
                Core? witness = ById(cluster.WitnessInstanceId);
                if (active is null || standby is null || witness is null)
                {
                    report.Error(null, item,
                        "One of its three cores is no longer in this configuration. Edit the cluster.");
                    continue;
                }

                // Only the standby and witness are checked; the active core is expected to carry
                // the cluster's items.
                foreach (Core member in new[] { standby, witness })
                    if (media.Contains(member.JunctionId))
                        report.Error(member, item,
                            $"{member.Name} has items of its own in this configuration, but as the "
                            + $"{(member == standby ? "standby" : "witness")} it only mirrors {active.Name}. "
                            + "Remove its items.");

                // Same two roles as above, each reported separately, so one core can get both an
                // items error and an Intramesh error.
                foreach (Core member in new[] { standby, witness }.Where(c => meshed.Contains(c.InstanceId)))
                    report.Error(member, item,
                        $"{member.Name} is an Intramesh member on its own, but as the "
                        + $"{(member == standby ? "standby" : "witness")} it only mirrors {active.Name}. "
                        + "Add the redundancy cluster to the Intramesh cluster instead.");

                // Runs before the virtual IP checks, so the security findings are reported even
                // when the virtual IP later fails to parse.
                await CheckSecurityReplicationAsync(report, item, active, standby, witness, ct);

                if (!string.IsNullOrWhiteSpace(cluster.VirtualIp))
                {
                    // On a malformed value the remaining virtual IP checks are skipped; continue
                    // only leaves this cluster, since nothing follows them in the loop.
                    if (!TryParseVip(cluster.VirtualIp, out System.Net.IPAddress? vip, out int? vipPrefix))
                    {
                        report.Error(active, item,
                            $"The virtual IP {cluster.VirtualIp} isn't an address/prefix like 10.0.0.50/24.");
                        continue;
                    }

                    // A non-null result is the explanation for rejecting the address, and it is
                    // appended to the error; null means the address is accepted.
                    string? vipProblem = ValbeLia.Services.Networking.NetworkPolicy.RejectIpv6(vip!.ToString());
                    if (vipProblem is not null)
                    {
                        report.Error(active, item,
                            $"The virtual IP {cluster.VirtualIp} is IPv6. {vipProblem}");
                        continue;
                    }

                    // The virtual IP must not be the active's or the standby's own address.
                    foreach (Core member in cores.Where(member =>
                        member.InstanceId == active.InstanceId || member.InstanceId == standby.InstanceId))
                        if (addresses.TryGetValue(member.InstanceId, out List<Address>? memberAddresses)
                            && memberAddresses.Any(a => a.Ip.Equals(vip)))
                            report.Error(member, item,
                                $"The virtual IP {vip} is already {member.Name}'s own address. It must be a "
                                + "spare address that only keepalived assigns.");

                    // Each of the two cores is judged on its own; one core failing the subnet test
                    // does not stop the other being checked.
                    foreach (Core member in new[] { active, standby })
                    {
                        // A missing or empty address list is only a warning, as there is nothing
                        // to compare the virtual IP against.
                        if (!addresses.TryGetValue(member.InstanceId, out List<Address>? list) || list.Count == 0)
                        {
                            report.Warning(member, item,
                                $"{member.Name} hasn't reported its addresses, so the virtual IP's subnet can't be checked.");
                            continue;
                        }

                        // Works on a copy, so the filtering below leaves the shared addresses
                        // dictionary untouched.
                        List<Address> ports = [.. list];

                        // Addresses without a prefix are left out, as their subnet is unknown.
                        List<Address> candidates = [.. ports.Where(a => a.Prefix != null)];

                        // Every reported address lacking a prefix gives a warning rather than an
                        // error, for the same reason as above.
                        if (candidates.Count == 0)
                        {
                            report.Warning(member, item,
                                $"{member.Name} hasn't reported its subnets, so Admin can't check that the "
                                + $"virtual IP {vip} belongs on it. Update the core to report them.");
                            continue;
                        }

                        if (!candidates.Any(a => InSubnet(a.Ip, a.Prefix!.Value, vip.ToString())))
                        {
                            // Lists every address that has a prefix, so the error shows which
                            // subnets were tried.
                            IEnumerable<string> portSubnets = candidates
                                .Select(c => $"{c.Ip}/{c.Prefix}");

                            report.Error(member, item,
                                $"The virtual IP {cluster.VirtualIp} isn't on any of {member.Name}'s "
                                + $"subnets ({string.Join(", ", portSubnets)}). The active core and the "
                                + "standby must share the virtual IP's subnet.");
                        }
                    }
                }
            }
        }
    }

    // Whether an address lies within the network given by an address and its prefix length.
    private static bool InSubnet(System.Net.IPAddress network, int prefix, string ip)
    {
        // Addresses of different families never match, so an IPv4 virtual IP is never inside an
        // IPv6 subnet.
        if (!System.Net.IPAddress.TryParse(ip, out System.Net.IPAddress? address)
            || address.AddressFamily != network.AddressFamily)
            return false;
        // Compares bytes in network order, one bit at a time; only the first prefix bits matter,
        // so host bits in the network address are ignored.
        byte[] left = network.GetAddressBytes();
        byte[] right = address.GetAddressBytes();
        // The prefix is capped at the address length, so 40 on IPv4 acts as 32, and a prefix of 0
        // matches any address of the same family.
        for (int bit = 0; bit < prefix && bit < left.Length * 8; bit++)
        {
            // Picks bit within its byte, most significant first: bit 10 is in byte 1 with mask
            // 0x80 >> 2 = 0x20.
            int mask = 0x80 >> (bit % 8);
            if ((left[bit / 8] & mask) != (right[bit / 8] & mask))
                return false;
        }

        return true;
    }

    // Checks that the standby and the witness can receive the active's security settings.
    private async Task CheckSecurityReplicationAsync(Report report, string item,
        Core active, Core standby, Core witness, CancellationToken ct)
    {
        // All three cores are checked for capability, including the active, since any of them can
        // block the copy.
        Core[] members = new[] { active, standby, witness };
        if (_capabilities is not null)
            foreach (Core core in members)
            {
                // A warning is given only when a capability report exists and ReflectionAvailable
                // is set; without a report nothing is said about that core.
                ValbeLia.Compatibility.CoreCapabilityReport? capability = _capabilities.Get(core.InstanceId);
                if (capability is not null && capability.ReflectionAvailable
                    && !capability.Supports(SecurityReplicationPath))
                    report.Warning(core, item,
                        $"{core.Name} is too old to copy security settings within a redundancy group, so "
                        + $"{standby.Name} won't take over {active.Name}'s gRPC authentication, CA, panel "
                        + $"certificate and directory sign-in. Update {core.Name} to the matching Quamenia Core release.");
            }

        // Reads the stored TLS state of the three cores, keyed by instance id, for the comparisons
        // below.
        System.Collections.Generic.List<long> ids = members.Select(m => m.InstanceId).ToList();
        var by = await _context.AtherInstance.AsNoTracking()
            .Where(i => ids.Contains(i.Id!.Value))
            .Select(i => new
            {
                Id = i.Id!.Value, i.GrpcTlsActive, i.CertificateAuthorityId, i.TlsCaCertificatePem
            })
            .ToDictionaryAsync(i => i.Id, ct);
        if (!by.TryGetValue(active.InstanceId, out var primaryCore))
            return; // the primary is missing; nothing to compare against.
        // The result decides which of the checks below applies: with its own CA a certificate
        // trust error is possible, and without one only a differing CA id is warned about.
        bool ownCa = RedundancyClusterService.IsOwnCa(
            primaryCore.GrpcTlsActive, primaryCore.CertificateAuthorityId, primaryCore.TlsCaCertificatePem);
        // A member with no stored row is skipped without a report.
        foreach (Core member in new[] { standby, witness })
            if (by.TryGetValue(member.InstanceId, out var core))
            {
                string role = member == standby ? "standby" : "witness";
                // At most one finding per member: the own-CA trust error comes first, then missing
                // TLS on either side, then certificates from different CAs.
                if (ownCa && !Trusts(core.TlsCaCertificatePem, primaryCore.TlsCaCertificatePem))
                    report.Error(member, item,
                        $"{active.Name} is its own certificate authority, but the {role} {member.Name} has "
                        + $"no certificate from it, so {active.Name}'s CA can't be copied to {member.Name}: "
                        + "the copy needs a mutually authenticated connection between them. Issue the "
                        + "three cores' certificates from one of Admin's CAs, or remove the cluster.");
                else if (!primaryCore.GrpcTlsActive || !core.GrpcTlsActive)
                {
                    // Names the active core when it lacks TLS, even if the member lacks it too;
                    // otherwise names the member.
                    string noTls = primaryCore.GrpcTlsActive ? member.Name : active.Name;
                    report.Warning(member, item,
                        $"{noTls} has no TLS on gRPC, so {active.Name}'s gRPC authentication, panel "
                        + $"certificate and directory sign-in can't be copied to the {role} {member.Name} "
                        + "securely. Where they differ, "
                        + $"{standby.Name} stays not ready to take over. Issue the three cores' "
                        + "certificates from one of Admin's CAs.");
                }
                else if (!ownCa && core.CertificateAuthorityId != primaryCore.CertificateAuthorityId)
                    report.Warning(member, item,
                        $"{member.Name} and {active.Name} have certificates from different CAs, so they may "
                        + $"not accept each other and {active.Name}'s security settings may not reach the "
                        + $"{role}. Issue both from the same CA.");
            }
    }
}
