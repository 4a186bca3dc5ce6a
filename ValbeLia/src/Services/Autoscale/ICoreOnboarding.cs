/*
 * Declares the steps that bring a core into a cluster: register it by name and gRPC address within
 * a timeout, license it from a per-feature count template, join it, and advertise its address.
 */
using Microsoft.Extensions.Options;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services.Licensing;
using System.Security.Cryptography;

namespace ValbeLia.Services.Autoscale;

public interface ICoreOnboarding
{
    Task<long> RegisterAsync(string name, string grpcUri, long configurationId, TimeSpan timeout, CancellationToken ct);

    Task LicenseAsync(long clusterId, long instanceId,
        IReadOnlyDictionary<string, int> template, CancellationToken ct);

    Task<IReadOnlyList<string>> JoinAsync(long clusterId, long instanceId, CancellationToken ct);

    Task AdvertiseAsync(long instanceId, string address, CancellationToken ct);
}
