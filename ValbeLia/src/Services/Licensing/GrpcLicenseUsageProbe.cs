using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Protos;
using System.Collections.Concurrent;

namespace ValbeLia.Services.Licensing;

/// <summary>
/// Asks a core how much of its pool share it is dealing. This is what lets us tell a core that wants
/// more capacity from one that never uses what it has, without the core having to log in.
/// </summary>
public sealed class GrpcLicenseUsageProbe : ILicenseUsageProbe
{
    // A dead core must not be allowed to wedge a whole rebalance.
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(3);
    private ILogger<GrpcLicenseUsageProbe> _logger;

    /// <summary>
    /// Channels are cached per URI, compared without regard to case, so every sweep reuses one
    /// channel per core instead of opening a new connection each time.
    /// </summary>
    private readonly ConcurrentDictionary<string, GrpcChannel> _channels =
        new(StringComparer.OrdinalIgnoreCase);

    public GrpcLicenseUsageProbe(ILogger<GrpcLicenseUsageProbe> logger)
    {
        _logger = logger;
    }

    public async Task<GetLicenseUsageResponse?> GetUsageAsync(
        AtherInstanceModel instance, CancellationToken ct)
    {
        // A core with no gRPC address cannot be asked at all, so it is treated the same as a core
        // that gave no answer.
        if (string.IsNullOrWhiteSpace(instance.GrpcUri))
            return null;

        try
        {
            var channel = _channels.GetOrAdd(instance.GrpcUri, Utilities.CreateGrpcChannel);
            var client = new LicenseService.LicenseServiceClient(channel);
            // The deadline is set from the current time on every call, so each core gets its own
            // three seconds, and cancelling the token ends the wait early.
            return await client.GetLicenseUsageAsync(
                new Google.Protobuf.WellKnownTypes.Empty(), deadline: DateTime.UtcNow.Add(Timeout), cancellationToken: ct);
        }
        catch (RpcException ex) when (ex.StatusCode == StatusCode.Unimplemented)
        {
            // Not a failure: the core predates this RPC and so predates the pool. Leaving its share alone
            // is what keeps a mixed fleet behaving exactly as it did before the field existed.
            _logger.LogDebug("Core {Instance} can't report licence use (too old), so its pool share is left as it is.",
                instance.Name);
            return null;
        }
        catch (Exception ex) when (ex is RpcException or HttpRequestException or InvalidOperationException)
        {
            // Network, transport and channel errors all become null, so one unreachable core
            // leaves its share unchanged and the rest of the rebalance carries on.
            _logger.LogDebug(ex, "Could not read licence use from core {Instance}.", instance.Name);
            return null;
        }
    }
}
