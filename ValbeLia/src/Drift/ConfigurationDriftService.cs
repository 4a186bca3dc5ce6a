using System.Collections.Concurrent;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using Serilog;
using ValbeLia.Compatibility;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Drift;

/// <summary>
/// Compares each core's running configuration with the audio network configuration loaded onto
/// it. A check of every core runs at start, every few minutes and whenever a save touches
/// configuration (<see cref="RequestCheck"/>); each summary goes out on the websocket's
/// ConfigurationDrift channel.
/// </summary>
public sealed class ConfigurationDriftService : BackgroundService
{
    private static readonly TimeSpan Interval = TimeSpan.FromMinutes(5);

    private readonly IServiceScopeFactory _scopes;
    private readonly WebsocketsService _websockets;
    private readonly ConcurrentDictionary<long, InstanceDriftResult> _results = new();
    /// <summary>
    /// The count never exceeds 1, so at most one wake is pending however many requests arrive.
    /// </summary>
    private readonly SemaphoreSlim _wake = new(0, 1);

    public ConfigurationDriftService(IServiceScopeFactory scopes, WebsocketsService websockets)
    {
        _scopes = scopes;
        _websockets = websockets;
    }

    /// <summary>
    /// Copied into a list so callers get a fixed snapshot while checks keep replacing results.
    /// </summary>
    public IEnumerable<InstanceDriftSummary> Summaries => _results.Values.Select(r => r.Summary).OrderBy(s => s.InstanceId).ToList();

    /// <summary>Asks for a check of every core soon; requests made while one is pending merge.</summary>
    public void RequestCheck()
    {
        try
        {
            // When a wake is already pending, Release throws SemaphoreFullException. Swallowing it
            // merges this request into the pending one.
            _wake.Release();
        }
        catch (SemaphoreFullException)
        {
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                using var scope = _scopes.CreateScope();
                var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
                var ids = await context.AtherInstance.AsNoTracking().Select(i => i.Id!.Value).ToListAsync(stoppingToken);
                // Results for deleted cores are dropped so the summaries stop listing them. Keys
                // is a snapshot, so removing inside the loop is allowed.
                foreach (var gone in _results.Keys.Except(ids))
                    _results.TryRemove(gone, out _);
                // Cores are checked one after another and always fresh. An exception escaping one
                // check ends this round for the rest.
                foreach (var id in ids)
                    await ComputeAsync(context, id, null, forceRefresh: true, stoppingToken);
            }
            catch (Exception ex) when (!stoppingToken.IsCancellationRequested)
            {
                Log.Warning(ex, "Configuration drift check failed");
            }

            try
            {
                // A timeout and a wake both lead to a new round. Only stopping ends the loop.
                await _wake.WaitAsync(Interval, stoppingToken);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }

    /// <summary>
    /// The drift of one core against <paramref name="configurationId"/>, or, when null, against the
    /// configuration last loaded onto it. Without <paramref name="forceRefresh"/> the last result is
    /// given where there is one.
    /// </summary>
    public async Task<InstanceDriftResult> ComputeAsync(AppDbContext context, long instanceId, long? configurationId,
        bool forceRefresh, CancellationToken cancellationToken)
    {
        // A held result serves only when no configuration was named or it matches the one held.
        if (!forceRefresh && _results.TryGetValue(instanceId, out var held)
            && (configurationId == null || held.Summary.TargetConfigurationId == configurationId))
        {
            return held;
        }

        var result = await CheckAsync(context, instanceId, configurationId, cancellationToken);
        // Only the check against the running configuration is what the summaries show.
        if (configurationId == null || configurationId == result.Summary.RunningConfigurationId)
        {
            // CheckedAt differs on every check and is not compared. A broadcast goes out only when
            // state, counts or target change.
            var before = _results.TryGetValue(instanceId, out var previous) ? previous.Summary : null;
            _results[instanceId] = result;
            if (before is null || before.State != result.Summary.State || before.PendingChanges != result.Summary.PendingChanges
                || before.CoreChanges != result.Summary.CoreChanges || before.TargetConfigurationId != result.Summary.TargetConfigurationId)
            {
                await _websockets.BroadcastMessage(WebSocketChannel.ConfigurationDrift, result.Summary);
            }
        }

        return result;
    }

    private async Task<InstanceDriftResult> CheckAsync(AppDbContext context, long instanceId, long? configurationId,
        CancellationToken cancellationToken)
    {
        // States that have no comparison carry this diff with zero counts.
        var empty = new ConfigurationDiffResult([], [], false);
        var junctions = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Include(j => j.AudioNetworkConfiguration)
            .Where(j => j.AtherInstanceModelId == instanceId)
            .ToListAsync(cancellationToken);
        // The running configuration is the one applied most recently. It is null if none was ever
        // applied.
        var running = junctions.Where(j => j.LastAppliedAt != null).MaxBy(j => j.LastAppliedAt);
        // A named configuration not linked to this core leaves target null and yields
        // NoConfiguration.
        var target = configurationId == null ? running : junctions.FirstOrDefault(j => j.AudioNetworkConfigurationModelId == configurationId);

        InstanceDriftResult Result(DriftState state, ConfigurationDiffResult diff, string? error = null) => new(
            new InstanceDriftSummary(instanceId, state,
                running?.AudioNetworkConfigurationModelId, running?.AudioNetworkConfiguration?.Name,
                target?.AudioNetworkConfigurationModelId, target?.AudioNetworkConfiguration?.Name,
                diff.PendingCount, diff.CoreChangeCount, DateTimeOffset.UtcNow, error),
            diff);

        if (target == null)
        {
            return Result(DriftState.NoConfiguration, empty);
        }

        var instance = await context.AtherInstance.AsNoTracking().FirstAsync(i => i.Id == instanceId, cancellationToken);
        try
        {
            // Panel passwords are removed before comparing. A never-applied target is built with
            // version 0.
            var admin = ConfigurationSnapshotBuilder.WithoutPanelPasswords(await ConfigurationSnapshotBuilder.BuildAsync(context,
                target.Id!.Value, target.AudioNetworkConfiguration?.Name!, target.LastAppliedConfigurationVersion ?? 0));
            // The last load is a baseline only for the configuration it loaded.
            var lastApplied = target == running && target.LastAppliedSnapshot is { } bytes
                ? FullConfigurationRequest.Parser.ParseFrom(bytes)
                : null;

            // The instance id is narrowed to int for the client. The client is disposed when this
            // check ends.
            using var client = new AudioEngineGrpcClient((int)instanceId, instance.GrpcUri, _websockets);
            var core = await client.GetFullConfiguration(cancellationToken);
            ProtoSchema? schema;
            try
            {
                // Reflection is only asked for after the full configuration has been read. A core
                // that is unreachable fails at that earlier call.
                schema = await ProtoSchema.FromServerReflectionAsync(client.Channel, cancellationToken);
            }
            catch (RpcException)
            {
                // A core without reflection is compared on everything.
                schema = null;
            }

            var diff = ConfigurationDiff.Compare(admin, core, lastApplied, name => Supports(schema, name));
            // NotApplied wins even when the diff is empty. InSync needs a past load and no
            // changes.
            var state = target.LastAppliedAt == null ? DriftState.NotApplied
                : diff.Changes.Count == 0 ? DriftState.InSync
                : DriftState.Differs;
            return Result(state, diff);
        }
        catch (RpcException ex) when (ex.StatusCode is StatusCode.Unavailable or StatusCode.DeadlineExceeded)
        {
            return Result(DriftState.Offline, empty, ex.Status.Detail);
        }
        catch (Exception ex) when (ex is RpcException or InvalidOperationException or Google.Protobuf.InvalidProtocolBufferException)
        {
            return Result(DriftState.Error, empty, ex.Message);
        }
    }

    /// <summary>
    /// Whether the core's contract holds a service or message ("audio_worker.Foo") or a field of
    /// one ("audio_worker.Foo.bar").
    /// </summary>
    private static bool Supports(ProtoSchema? schema, string name)
    {
        if (schema == null) return true;
        // Reflection names carry a leading dot. For example, "audio_worker.Foo" is looked up as
        // ".audio_worker.Foo".
        if (schema.Services.ContainsKey("." + name) || schema.Messages.ContainsKey("." + name)) return true;
        // For "audio_worker.Foo.bar", message ".audio_worker.Foo" must have a field "bar". A name
        // with no inner dot is unsupported.
        var dot = name.LastIndexOf('.');
        return dot > 0 && schema.Messages.TryGetValue("." + name[..dot], out var message)
            && message.Field.Any(f => f.Name == name[(dot + 1)..]);
    }
}
