/*
 * Loads the stored IPv6 setting into the process-wide NetworkPolicy when the host starts, and
 * reports it to callers together with the status of each core. A save takes a lock and refuses to
 * turn IPv6 off while any configured address is still an IPv6 literal. Otherwise it writes the
 * database, sets the policy and pushes it to every connected core over gRPC. The outcome of each
 * push is kept in an in-memory dictionary keyed by instance id. StatusOf reads that dictionary for
 * GetAsync, and a save that changes the setting clears it. Each push then raises or clears an
 * admin condition for its core, and it sends whatever policy was last set at the moment it runs.
 */
using System.Collections.Concurrent;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Security;
using SystemEventSeverity = ValbeLia.Models.Enums.SystemEventSeverity;
using SystemEventCategory = ValbeLia.Models.Enums.SystemEventCategory;

namespace ValbeLia.Services.Networking;

/// <summary>
/// The system's one IPv6 decision and its delivery to every core.
///
/// At startup the stored setting is read and <see cref="NetworkPolicy"/> is set.
/// A core that cannot take the setting is reported rather than pretended at.
/// </summary>
public sealed class NetworkSettingsService : IHostedService
{
    /// <summary>
    /// A scope is created for each operation that needs the database context or the event monitor,
    /// so none of them is held between calls.
    /// </summary>
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly AtherInstanceManager _instanceManager;
    private readonly ILogger<NetworkSettingsService> _logger;

    /// <summary>The last result of pushing to each core, owned by this process. Not persisted.</summary>
    private readonly ConcurrentDictionary<long, CoreResult> _results = new();

    /// <summary>Serialises the read-check-write of the setting during a save.</summary>
    private readonly SemaphoreSlim _saveLock = new(1, 1);

    /// <summary>
    /// One push outcome: the core's state, the error text (null on success) and when the outcome
    /// was recorded.
    /// </summary>
    private sealed record CoreResult(CoreNetworkState State, string? Error, DateTimeOffset UpdatedAt);

    public NetworkSettingsService(
        IServiceScopeFactory scopeFactory, AtherInstanceManager instanceManager,
        ILogger<NetworkSettingsService> logger)
    {
        _scopeFactory = scopeFactory;
        _instanceManager = instanceManager;
        _logger = logger;
    }

    /// <summary>
    /// Reads the first SystemConfiguration row without tracking. If there is no row, the policy is
    /// left as it was. A failed read is logged and not thrown, so host startup goes on; only
    /// cancellation escapes.
    /// </summary>
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var configuration = await context.SystemConfiguration.AsNoTracking().FirstOrDefaultAsync(cancellationToken);
            if (configuration != null)
            {
                NetworkPolicy.Set(configuration.Ipv6Enabled, configuration.AddressFamilyPreference);
            }
            _logger.LogInformation("IPv6 is {State}, address family preference {Preference}",
                NetworkPolicy.Current.Ipv6Enabled ? "enabled" : "disabled", NetworkPolicy.Current.Preference);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            _logger.LogWarning(exception, "Could not read the IPv6 setting; IPv6 stays disabled");
        }
    }

    /// <summary>
    /// StartAsync starts no background work, so there is nothing to stop.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    /// <summary>
    /// The IPv6 values come from the in-memory policy, not the database, so they show the last
    /// successful Set. Instances with a null Id are skipped, and the cores are sorted by name,
    /// ignoring case.
    /// </summary>
    public async Task<NetworkSettingsDto> GetAsync(AppDbContext context, CancellationToken cancellationToken)
    {
        var policy = NetworkPolicy.Current;
        var cores = await context.AtherInstance.AsNoTracking()
            .Select(i => new { i.Id, i.Name })
            .ToListAsync(cancellationToken);
        return new NetworkSettingsDto
        {
            Ipv6Enabled = policy.Ipv6Enabled,
            AddressFamilyPreference = policy.Preference,
            Cores = cores
                .Where(i => i.Id.HasValue)
                .Select(i => StatusOf(i.Id!.Value, i.Name))
                .OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase)
                .ToList()
        };
    }

    /// <summary>
    /// If a push result is stored, its state is used, except that Applied becomes Unreachable when
    /// the client is missing or not alive. For example, Failed plus a dead client stays Failed.
    /// Without a stored result, an alive client counts as Applied and anything else as Unreachable,
    /// with no error and no UpdatedAt.
    /// </summary>
    private CoreNetworkStatusDto StatusOf(long instanceId, string name)
    {
        var client = _instanceManager.GetClient(instanceId);
        // A null client never matches the IsAlive pattern below, so it is treated as dead.
        if (_results.TryGetValue(instanceId, out var result))
        {
            // A core that has gone away cannot have its applied state trusted.
            var state = client is { IsAlive: true } || result.State != CoreNetworkState.Applied
                ? result.State : CoreNetworkState.Unreachable;
            return new CoreNetworkStatusDto
            {
                InstanceId = instanceId, Name = name, State = state,
                Error = result.Error, UpdatedAt = result.UpdatedAt
            };
        }
        return new CoreNetworkStatusDto
        {
            InstanceId = instanceId, Name = name,
            State = client is { IsAlive: true } ? CoreNetworkState.Applied : CoreNetworkState.Unreachable
        };
    }

    /// <summary>
    /// Every place an IPv6 address is written as configuration. Switching to a mode that
    /// refuses literals would otherwise break them at run time.
    /// </summary>
    public async Task<List<Ipv6UsageDto>> FindIpv6UsageAsync(AppDbContext context, CancellationToken cancellationToken)
    {
        var usages = new List<Ipv6UsageDto>();
        // Checks each value as a bare IPv6 literal and as a URI with an IPv6 literal host. A row
        // whose id is null is reported with Id 0. A row with several matching columns produces one
        // entry per column.
        void Add(string kind, long? id, long? instanceId, string description, params string?[] values)
        {
            foreach (var value in values)
            {
                if (NetworkPolicy.IsIpv6Literal(value) || NetworkPolicy.UriUsesIpv6Literal(value))
                {
                    usages.Add(new Ipv6UsageDto
                    {
                        Kind = kind, Id = id ?? 0, InstanceId = instanceId,
                        Description = description, Value = value!
                    });
                }
            }
        }

        // Only instance rows set InstanceId, to the same value as Id; every other kind leaves it
        // null.
        foreach (var instance in await context.AtherInstance.AsNoTracking()
                     .Select(i => new { i.Id, i.Name, i.GrpcUri, i.PtpInterfaceAddress, i.AudioInterfaceAddress, i.SdpAddress })
                     .ToListAsync(cancellationToken))
        {
            Add("Instance", instance.Id, instance.Id, instance.Name,
                instance.GrpcUri, instance.PtpInterfaceAddress, instance.AudioInterfaceAddress, instance.SdpAddress);
        }
        foreach (var stream in await context.InboundStream.AsNoTracking()
                     .Select(s => new { s.Id, s.RemoteAddress, s.DestinationInterfaceAddress, s.MulticastSenderIp })
                     .ToListAsync(cancellationToken))
        {
            Add("InboundStream", stream.Id, null, $"Inbound stream {stream.Id}",
                stream.RemoteAddress, stream.DestinationInterfaceAddress, stream.MulticastSenderIp);
        }
        // Destinations are reported under the id of their outbound stream, not their own row id,
        // so the entry points at the stream that owns them.
        foreach (var destination in await context.OutboundStreamDestinationAddress.AsNoTracking()
                     .Select(d => new { d.Id, d.OutboundStreamModelId, d.IpAddress, d.InterfaceAddress })
                     .ToListAsync(cancellationToken))
        {
            Add("OutboundStream", destination.OutboundStreamModelId, null,
                $"Outbound stream {destination.OutboundStreamModelId} destination",
                destination.IpAddress, destination.InterfaceAddress);
        }
        foreach (var duplex in await context.DuplexStream.AsNoTracking()
                     .Select(d => new { d.Id, d.ReceiveAddress, d.ReceiveInterfaceAddress, d.MulticastSenderIp, d.SendAddress, d.SendInterfaceAddress })
                     .ToListAsync(cancellationToken))
        {
            Add("DuplexStream", duplex.Id, null, $"Duplex stream {duplex.Id}",
                duplex.ReceiveAddress, duplex.ReceiveInterfaceAddress, duplex.MulticastSenderIp,
                duplex.SendAddress, duplex.SendInterfaceAddress);
        }
        foreach (var forwarding in await context.PacketForwardingStream.AsNoTracking()
                     .Select(p => new { p.Id, p.SourceIpAddress, p.DestinationInterfaceAddress, p.MulticastSenderIp })
                     .ToListAsync(cancellationToken))
        {
            Add("PacketForwarding", forwarding.Id, null, $"Packet forwarding {forwarding.Id}",
                forwarding.SourceIpAddress, forwarding.DestinationInterfaceAddress, forwarding.MulticastSenderIp);
        }
        // As with outbound destinations, the entry carries the owning forwarding stream's id.
        foreach (var destination in await context.PacketForwardingDestinationAddress.AsNoTracking()
                     .Select(d => new { d.PacketForwardingStreamModelId, d.IpAddress, d.DestinationInterfaceAddress })
                     .ToListAsync(cancellationToken))
        {
            Add("PacketForwarding", destination.PacketForwardingStreamModelId, null,
                $"Packet forwarding {destination.PacketForwardingStreamModelId} destination",
                destination.IpAddress, destination.DestinationInterfaceAddress);
        }
        foreach (var stream in await context.StreamRoutingIncomingStream.AsNoTracking()
                     .Select(s => new { s.Id, s.SourceIpAddress, s.DestinationInterfaceAddress })
                     .ToListAsync(cancellationToken))
        {
            Add("StreamRouting", stream.Id, null, $"Stream routing input {stream.Id}",
                stream.SourceIpAddress, stream.DestinationInterfaceAddress);
        }
        // Reported under the outgoing stream's id, matching the description text.
        foreach (var destination in await context.StreamRoutingDestinationAddress.AsNoTracking()
                     .Select(d => new { d.StreamRoutingOutgoingStreamModelId, d.IpAddress, d.DestinationInterfaceAddress })
                     .ToListAsync(cancellationToken))
        {
            Add("StreamRouting", destination.StreamRoutingOutgoingStreamModelId, null,
                $"Stream routing output {destination.StreamRoutingOutgoingStreamModelId} destination",
                destination.IpAddress, destination.DestinationInterfaceAddress);
        }
        foreach (var cluster in await context.RedundancyCluster.AsNoTracking()
                     .Select(r => new { r.Id, r.Name, r.VirtualIp })
                     .ToListAsync(cancellationToken))
        {
            // A cluster has only one address to check, its virtual IP.
            Add("RedundancyCluster", cluster.Id, null, cluster.Name, cluster.VirtualIp);
        }
        return usages;
    }

    /// <summary>
    /// Saves the setting. Returns the conflict when IPv6 is being turned off while something
    /// still uses an IPv6 address, and nothing is written.
    /// </summary>
    public async Task<(NetworkSettingsDto? Saved, NetworkSettingsConflictDto? Conflict)> SaveAsync(
        AppDbContext context, NetworkSettingsUpdateDto update, string? user, CancellationToken cancellationToken)
    {
        // Taken before the configuration is read, so two saves cannot both pass the conflict check
        // and then overwrite each other. If cancellation ends the wait, it throws before the try
        // block, so no release is attempted.
        await _saveLock.WaitAsync(cancellationToken);
        try
        {
            var configuration = await context.SystemConfiguration.FirstOrDefaultAsync(cancellationToken);
            // Only the on-to-off transition is checked. With no stored row the condition is false.
            // Example: stored true, update false, one inbound stream with an IPv6 RemoteAddress
            // gives a conflict with one usage; nothing is saved or pushed, and the policy is
            // unchanged.
            if (configuration?.Ipv6Enabled == true && !update.Ipv6Enabled)
            {
                var usages = await FindIpv6UsageAsync(context, cancellationToken);
                if (usages.Count > 0)
                {
                    return (null, new NetworkSettingsConflictDto
                    {
                        Error = "IPv6 addresses are still in use. Change them to IPv4 or hostnames before turning IPv6 off.",
                        Usages = usages
                    });
                }
            }

            // If no settings row exists yet, one is created here with UseLdap explicitly false.
            if (configuration == null)
            {
                configuration = new SystemConfiguration { Id = null, UseLdap = false };
                context.SystemConfiguration.Add(configuration);
            }
            // Computed before the fields are overwritten, because afterwards they would always
            // compare equal.
            var changed = configuration.Ipv6Enabled != update.Ipv6Enabled
                || configuration.AddressFamilyPreference != update.AddressFamilyPreference;
            configuration.Ipv6Enabled = update.Ipv6Enabled;
            configuration.AddressFamilyPreference = update.AddressFamilyPreference;
            // The database is written before the policy is set. If SaveChanges throws, the policy
            // keeps its old value and the finally block still releases the lock.
            await context.SaveChangesAsync(cancellationToken);

            NetworkPolicy.Set(update.Ipv6Enabled, update.AddressFamilyPreference);
            // Logging, clearing stored results and recording the event happen only on a real
            // change; an unchanged save still pushes below.
            if (changed)
            {
                _logger.LogWarning("IPv6 {State} (preference {Preference}) by {User}",
                    update.Ipv6Enabled ? "enabled" : "disabled", update.AddressFamilyPreference, user ?? "unknown");
                // Results from before the change no longer apply.
                _results.Clear();
                // A failure here is caught and logged inside RecordEventAsync, so it cannot undo
                // or abort the save.
                await RecordEventAsync(update, user, cancellationToken);
            }
        }
        finally
        {
            _saveLock.Release();
        }

        // Runs after the lock is released, so slow or unreachable cores do not block other saves.
        // Cores are sent the current policy even when nothing changed.
        await PushToAllAsync(cancellationToken);
        var saved = await GetAsync(context, cancellationToken);
        return (saved, null);
    }

    /// <summary>
    /// The event monitor is resolved as optional. When it is absent, the event is skipped quietly.
    /// Any failure other than cancellation is only logged.
    /// </summary>
    private async Task RecordEventAsync(NetworkSettingsUpdateDto update, string? user, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var monitor = scope.ServiceProvider.GetService<SystemEventMonitor>();
            if (monitor == null)
            {
                return;
            }
            await monitor.RecordAdminEvent(SystemEventSeverity.Warning, SystemEventCategory.Host,
                update.Ipv6Enabled ? "IPv6 enabled" : "IPv6 disabled",
                $"Address family preference {update.AddressFamilyPreference}. Changed by {user ?? "unknown"}.",
                cancellationToken);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            _logger.LogWarning(exception, "Could not record the IPv6 change in the event log");
        }
    }

    /// <summary>
    /// Pushes to all clients at once. Each push stores its own errors instead of throwing, so one
    /// bad core does not fail the others. Results are keyed by the client's QuameniaInstanceId.
    /// </summary>
    public async Task PushToAllAsync(CancellationToken cancellationToken)
    {
        var clients = _instanceManager.GetAllClients();
        await Task.WhenAll(clients.Select(client => PushToInstanceAsync(client, client.QuameniaInstanceId, cancellationToken)));
    }

    public async Task PushToInstanceAsync(AudioEngineGrpcClient client, long instanceId, CancellationToken cancellationToken)
    {
        // The policy is read once, so the request and any later mismatch report use the same
        // values even if a save runs meanwhile.
        var policy = NetworkPolicy.Current;
        // Any preference other than PreferIpv4 or PreferIpv6 is sent as Auto.
        var request = new NetworkSettings
        {
            Ipv6Enabled = policy.Ipv6Enabled,
            AddressFamilyPreference = policy.Preference switch
            {
                Models.Enums.AddressFamilyPreference.PreferIpv4 => Protos.AddressFamilyPreference.Ipv4,
                Models.Enums.AddressFamilyPreference.PreferIpv6 => Protos.AddressFamilyPreference.Ipv6,
                _ => Protos.AddressFamilyPreference.Auto
            }
        };

        CoreResult result;
        try
        {
            using var call = GrpcCaller.AsAdmin();
            // Each call has a deadline 10 seconds after it starts; running past it raises
            // DeadlineExceeded, handled below.
            var response = await new Protos.SystemService.SystemServiceClient(client.Channel).SetNetworkSettingsAsync(new SetNetworkSettingsRequest { Settings = request }, null, DateTime.UtcNow.AddSeconds(10), cancellationToken);
            // Success plus RestartRequired gives RestartRequired, plain Success gives Applied, and
            // any other status gives Failed. The Failed error text is the response's error, or the
            // status name when that is empty.
            result = response.Status == SystemActionStatus.Success
                ? response.RestartRequired
                    ? new CoreResult(CoreNetworkState.RestartRequired, null, DateTimeOffset.UtcNow)
                    : new CoreResult(CoreNetworkState.Applied, null, DateTimeOffset.UtcNow)
                : new CoreResult(CoreNetworkState.Failed,
                    string.IsNullOrEmpty(response.Error) ? response.Status.ToString() : response.Error,
                    DateTimeOffset.UtcNow);
        }
        catch (RpcException exception) when (exception.StatusCode == StatusCode.Unimplemented)
        {
            // A core from before the setting.
            result = new CoreResult(CoreNetworkState.Unsupported,
                "This core is too old for the IPv6 setting. Update it.", DateTimeOffset.UtcNow);
        }
        catch (RpcException exception) when (exception.StatusCode is StatusCode.DeadlineExceeded or StatusCode.Unavailable)
        {
            // A timeout or an unavailable channel is reported as Unreachable, not Failed, with the
            // gRPC status detail.
            result = new CoreResult(CoreNetworkState.Unreachable, exception.Status.Detail, DateTimeOffset.UtcNow);
        }
        catch (RpcException exception)
        {
            // Any other gRPC status counts as Failed.
            result = new CoreResult(CoreNetworkState.Failed, exception.Status.Detail, DateTimeOffset.UtcNow);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            // Cancellation is not caught. It leaves the previous stored result in place and skips
            // the mismatch report.
            result = new CoreResult(CoreNetworkState.Failed, exception.Message, DateTimeOffset.UtcNow);
        }
        // Replaces this instance's previous result, so only the latest push is kept.
        _results[instanceId] = result;

        // Only Unsupported and Failed are logged; Unreachable and RestartRequired are not.
        if (result.State is CoreNetworkState.Unsupported or CoreNetworkState.Failed)
        {
            _logger.LogWarning("IPv6 setting not applied on instance {InstanceId}: {State} {Error}",
                instanceId, result.State, result.Error);
        }
        // Runs for every outcome, so a later successful push clears an alarm raised earlier.
        await ReportMismatchAsync(instanceId, result, cancellationToken);
    }

    /// <summary>
    /// A core that does not take the setting while IPv6 is on means the cores of a mesh do
    /// not agree. It is an event for the admin, not a network fault.
    /// </summary>
    public static string MismatchCondition(long instanceId) => $"network/ipv6/{instanceId}";

    /// <summary>
    /// Raises an Alarm keyed by MismatchCondition when IPv6 is on and the core is Unsupported or
    /// Failed; otherwise it clears that key. So an Unreachable core, or any push after IPv6 is
    /// turned off, clears the alarm. Reporting failures are logged only at debug level.
    /// </summary>
    private async Task ReportMismatchAsync(long instanceId, CoreResult result, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var monitor = scope.ServiceProvider.GetService<SystemEventMonitor>();
            if (monitor == null)
            {
                return;
            }
            // The pattern binds tighter than &&, so this means IPv6 enabled and (Unsupported or
            // Failed).
            if (NetworkPolicy.Current.Ipv6Enabled
                && result.State is CoreNetworkState.Unsupported or CoreNetworkState.Failed)
            {
                await monitor.RaiseAdminCondition(MismatchCondition(instanceId), SystemEventSeverity.Alarm,
                    SystemEventCategory.Host, "A core doesn't have IPv6 enabled",
                    $"Instance {instanceId}: {result.Error ?? result.State.ToString()}. Cores in one mesh should all use the same IPv6 setting.",
                    cancellationToken);
            }
            else
            {
                await monitor.ClearAdminCondition(MismatchCondition(instanceId), null, cancellationToken);
            }
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            _logger.LogDebug(exception, "Could not report the IPv6 state of instance {InstanceId}", instanceId);
        }
    }
}
