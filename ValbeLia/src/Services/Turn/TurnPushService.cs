using System.Collections.Concurrent;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Security;

namespace ValbeLia.Services.Turn;

/// <summary>
/// Tells each core whether to relay through Admin's TURN server: a core that uses it gets the
/// advertised address, ports and shared secret in its system settings; any other core gets them
/// cleared. The outcome per core is kept for the panel. Written from its callers
/// (TurnServerController, DeploymentBootstrap, SchedulerFirewallService) after the IPv6 push in
/// NetworkSettingsService.
/// </summary>
public sealed class TurnPushService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly AtherInstanceManager _instances;
    private readonly TurnServerHost _host;
    private readonly ILogger<TurnPushService> _logger;
    private readonly ConcurrentDictionary<long, Result> _results = new();

    private sealed record Result(string State, string? Error, DateTimeOffset UpdatedAt);

    public TurnPushService(IServiceScopeFactory scopeFactory, AtherInstanceManager instances, TurnServerHost host, ILogger<TurnPushService> logger)
    {
        _scopeFactory = scopeFactory;
        _instances = instances;
        _host = host;
        _logger = logger;
    }

    /// <summary>
    /// The host players are given: the public address when one is set, else the host of Admin's
    /// own login URL, else the listening address. Null when none is known.
    /// </summary>
    public static string? AdvertisedHost(TurnServerSettingsModel settings, string? loginUrl)
    {
        if (!string.IsNullOrWhiteSpace(settings.ExternalAddress)) return settings.ExternalAddress.Trim();
        if (!string.IsNullOrWhiteSpace(loginUrl) && Uri.TryCreate(loginUrl.Trim(), UriKind.Absolute, out var uri))
            return uri.HostNameType == UriHostNameType.IPv6 ? uri.Host.Trim('[', ']') : uri.Host;
        return string.IsNullOrWhiteSpace(settings.ListeningAddress) ? null : settings.ListeningAddress.Trim();
    }

    /// <summary>Drops the recorded outcomes; the next push writes them again.</summary>
    public void Forget() => _results.Clear();

    public CoreTurnStatusDto StatusOf(long instanceId, string name, bool useAdminTurn)
    {
        var status = new CoreTurnStatusDto { InstanceId = instanceId, Name = name, UseAdminTurn = useAdminTurn };
        if (_results.TryGetValue(instanceId, out var result))
        {
            status.State = result.State;
            status.Error = result.Error;
            status.UpdatedAt = result.UpdatedAt;
        }
        else if (_instances.GetClient(instanceId) is not { IsAlive: true })
        {
            status.State = "Unreachable";
        }
        return status;
    }

    public async Task PushToAllAsync(CancellationToken cancellationToken)
    {
        var clients = _instances.GetAllClients();
        await Task.WhenAll(clients.Select(client => PushToInstanceAsync(client, client.QuameniaInstanceId, cancellationToken)));
    }

    public async Task PushToInstanceAsync(AudioEngineGrpcClient client, long instanceId, CancellationToken cancellationToken)
    {
        Result result;
        try
        {
            TurnServerSettingsModel? settings;
            bool useAdminTurn;
            string? loginUrl;
            using (var scope = _scopeFactory.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
                settings = await context.TurnServerSettings.AsNoTracking().FirstOrDefaultAsync(cancellationToken);
                useAdminTurn = await context.AtherInstance.AsNoTracking().Where(i => i.Id == instanceId)
                    .Select(i => i.UseAdminTurn).FirstOrDefaultAsync(cancellationToken);
                loginUrl = await context.AdminIdentity.AsNoTracking().Select(a => a.Url).FirstOrDefaultAsync(cancellationToken);
            }

            var advertised = settings is null ? null : AdvertisedHost(settings, loginUrl);
            var use = settings is { Enabled: true } && !string.IsNullOrEmpty(settings.AuthSecret) && useAdminTurn && advertised is not null;

            using var caller = GrpcCaller.AsAdmin();
            var system = new ValbeLia.Protos.SystemService.SystemServiceClient(client.Channel);
            var deadline = DateTime.UtcNow.AddSeconds(10);
            var current = await system.GetSystemSettingsAsync(new GetSystemSettingsRequest { UserData = 0 }, null, deadline, cancellationToken);
            var merged = current.SystemSettings ?? new SystemSettings();
            if (use)
            {
                merged.TurnServerAddress = advertised!;
                merged.TurnServerPort = settings!.ListenPort;
                merged.TurnAuthSecret = settings.AuthSecret;
                if (settings.TlsPort is { } tls && _host.Status().TlsActive) merged.TurnTlsPort = tls;
                else merged.ClearTurnTlsPort();
            }
            else
            {
                merged.ClearTurnServerAddress();
                merged.ClearTurnServerPort();
                merged.ClearTurnTlsPort();
                merged.ClearTurnAuthSecret();
            }
            var response = await system.SetSystemSettingsAsync(new SetSystemSettingsRequest { UserData = 0, SystemSettings = merged }, null, deadline, cancellationToken);
            result = response.Status == SystemActionStatus.Success
                ? new Result("Applied", null, DateTimeOffset.UtcNow)
                : new Result("Failed", string.IsNullOrEmpty(response.Error) ? response.Status.ToString() : response.Error, DateTimeOffset.UtcNow);
        }
        catch (RpcException exception) when (exception.StatusCode == StatusCode.Unimplemented)
        {
            result = new Result("Unsupported", "This core is too old for Admin's TURN server. Update it.", DateTimeOffset.UtcNow);
        }
        catch (RpcException exception) when (exception.StatusCode is StatusCode.DeadlineExceeded or StatusCode.Unavailable)
        {
            result = new Result("Unreachable", exception.Status.Detail, DateTimeOffset.UtcNow);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            result = new Result("Failed", exception is RpcException rpc ? rpc.Status.Detail : exception.Message, DateTimeOffset.UtcNow);
        }

        _results[instanceId] = result;
        if (result.State is "Failed" or "Unsupported")
            _logger.LogWarning("TURN settings not applied on instance {InstanceId}: {State} {Error}", instanceId, result.State, result.Error);
    }
}
