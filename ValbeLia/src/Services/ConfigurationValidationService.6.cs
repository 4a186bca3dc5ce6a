/*
 * Gathers the cores, network interfaces and redundancy clusters of one audio network configuration
 * from the database without change tracking. It then runs them through a fixed series of checks
 * that add findings to a shared Report. The checks cover cores, panel users, licenses, addresses,
 * redundancy, streams and multicast. The findings come back sorted by severity, then by core name
 * ignoring case.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Managing.Grpc.Client;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Services;

// Reviews a configuration before it is applied. Every finding is a ConfigurationProblem.
public sealed partial class ConfigurationValidationService(WebServerDbContext db)
{
    public async Task<IReadOnlyList<ConfigurationProblem>> ValidateAsync(long configurationId, CancellationToken ct)
    {
        Report report = new();
        // Each core is one junction row linking an instance to this configuration, so an instance
        // joined twice appears twice.
        var cores = await db.AtherInstanceAudioNetworkConfiguration
            .AsNoTracking()
            .Where(j => j.AudioNetworkConfigurationModelId == configurationId)
            .Select(j => new Core(j.AtherInstanceModelId, j.Id!.Value, j.AtherInstance!.Name))
            .ToListAsync(ct);
        if (cores.Count == 0)
        {
            // An empty configuration yields this single warning and skips every check.
            report.Warning(null, null, "The configuration has no cores, so there is nothing to apply.");
            return report.Problems;
        }
        List<long> instanceIds = cores.Select(c => c.InstanceId).ToList();
        List<long> junctionIds = cores.Select(c => c.JunctionId).ToList();
        List<AtherInstanceNetworkInterfaceModel> interfaces = await db.AtherInstanceNetworkInterface
            .AsNoTracking()
            .Where(i => instanceIds.Contains(i.AtherInstanceModelId))
            .ToListAsync(ct);
        // Interfaces whose IpAddress does not parse are dropped, so an instance with no parseable
        // address has no key in the dictionary.
        var addressesByInstance = interfaces
            .Select(i => (i.AtherInstanceModelId, Address: IPAddress.TryParse(i.IpAddress, out IPAddress? ip)
                ? new Address(ip, i.PrefixLength, i.Gateway, i.InterfaceName)
                : null))
            .Where(x => x.Address is not null)
            .GroupBy(x => x.AtherInstanceModelId)
            .ToDictionary(g => g.Key, g => g.Select(x => x.Address!).ToList());
        List<RedundancyClusterModel> clusters = await db.RedundancyCluster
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
        // Findings without a core sort as an empty name, which puts them first within their
        // severity.
        return report.Problems
            .OrderBy(p => p.Severity)
            .ThenBy(p => p.Core ?? string.Empty, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }
}

/// <summary>
/// A positional record, so equality compares all seven components.
/// </summary>
public sealed record CoreAccessDenial(
    DateTimeOffset Since, bool CredentialsRefused, bool Tls, bool Verified, GrpcAuthMode Mode,
    CoreControllerDto Controller, IReadOnlyList<TrustedCaDto> TrustedCas);
