/*
 * Receives system events from each audio-engine core over a gRPC stream, stores them in the
 * database, keeps the active conditions for each instance in memory, and pushes changes to
 * websocket clients and observers. For each instance, RunAsync repeatedly calls ConsumeStream.
 * ConsumeStream loads a resume point from the database, collects Active messages until
 * SnapshotComplete, backfills missed history when the boot id differs, applies the snapshot, and
 * then records live messages. When the stream ends, the instance's conditions are dropped and the
 * stream is retried. The admin methods record events under AdminSourceId behind a semaphore. As a
 * background service, it deletes events older than the configured retention.
 */
using System.Collections.Concurrent;
using Google.Protobuf;
using Grpc.Core;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using SystemEventSeverity = ValbeLia.Models.Enums.SystemEventSeverity;
using SystemEventCategory = ValbeLia.Models.Enums.SystemEventCategory;
using SystemEventKind = ValbeLia.Protos.SystemEventKind;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Models;
using ValbeLia.WebServer.Services;

namespace ValbeLia.Services;

/// <summary>
/// The observers are enumerated once into an array. Every later Notify call reaches only that fixed
/// set.
/// </summary>
public sealed class SystemEventMonitor(
    IServiceScopeFactory                scopeFactory,
    ILogger<SystemEventMonitor>          logger,
    WebsocketsService                    websockets,
    IEnumerable<ISystemEventObserver>    observers
) : BackgroundService
{
    /// <summary>
    /// This is the pause between reconnect attempts after a core's event stream ends or fails.
    /// </summary>
    private static readonly TimeSpan RetryDelay    = TimeSpan.FromSeconds(5);
    private static readonly TimeSpan PruneInterval = TimeSpan.FromHours(24);
    /// <summary>
    /// Admin events are stored with a null instance id. In memory and in websocket messages they
    /// are keyed by 0, so they share _activeByInstance with the core instances.
    /// </summary>
    public const long AdminSourceId   = 0;
    public const string AdminSourceName = "Admin";

    /// <summary>
    /// Each process run takes the first 16 hex characters of a new GUID. Together with
    /// _adminSequence, this gives admin rows their own (BootId, Sequence) numbering that restarts
    /// at 1 for each run.
    /// </summary>
    private readonly string _adminBootId = "admin-" + Guid.NewGuid().ToString("N")[..16];
    private long _adminSequence;
    /// <summary>
    /// This semaphore serializes the raise, clear and event paths for admin events. Without it, the
    /// check of the active map and the following RecordAdmin could interleave with another caller's
    /// update.
    /// </summary>
    private readonly SemaphoreSlim _adminLock = new(1, 1);
    private readonly ISystemEventObserver[] _observers = observers.ToArray();

    /// <summary>
    /// This value applies when no SystemConfiguration row exists.
    /// </summary>
    private const int DefaultRetentionDays = 90;

    /// <summary>
    /// The outer key is the instance id or AdminSourceId, and the inner key is the condition id.
    /// The value is the latest DTO for that condition. ApplySnapshot replaces an instance's inner
    /// map wholesale, Record and RecordAdmin edit it, and ClearActive removes it.
    /// </summary>
    private readonly ConcurrentDictionary<long, ConcurrentDictionary<string, SystemEventDto>> _activeByInstance = new();

    /// <summary>
    /// An instance with no stream connected yet returns an empty list rather than null.
    /// </summary>
    public IReadOnlyList<SystemEventDto> GetActiveConditions(long instanceId)
    {
        if (!_activeByInstance.TryGetValue(instanceId, out var active))
        {
            return [];
        }

        return Ordered(active.Values);
    }

    /// <summary>
    /// Each instance's list is an ordered copy taken at the time of the call.
    /// </summary>
    public IReadOnlyDictionary<long, IReadOnlyList<SystemEventDto>> GetAllActiveConditions()
        => _activeByInstance.ToDictionary(pair => pair.Key, pair => Ordered(pair.Value.Values));

    /// <summary>
    /// A stream that completes normally, or any exception other than the ones handled explicitly,
    /// is logged if needed, clears the instance and retries after RetryDelay. An Unimplemented
    /// status ends the loop for good. The finally block clears the instance on every return path.
    /// </summary>
    public async Task RunAsync(AudioEngineGrpcClient client, long instanceId, CancellationToken cancellationToken)
    {
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await ConsumeStream(client, instanceId, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (RpcException ex) when (ex.StatusCode == StatusCode.Unimplemented)
                {
                    logger.LogWarning("Core {InstanceId} does not implement SystemEventService; system events unavailable.", instanceId);
                    return;
                }
                catch (RpcException) when (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "System event stream ended for instance {InstanceId}", instanceId);
                }

                // Conditions are cleared before the delay, so clients do not show stale conditions
                // while the core is unreachable.
                await ClearActive(instanceId);

                try
                {
                    await Task.Delay(RetryDelay, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }
        finally
        {
            await ClearActive(instanceId);
        }
    }

    private async Task ConsumeStream(AudioEngineGrpcClient client, long instanceId, CancellationToken cancellationToken)
    {
        var (resumeBootId, resumeSequence, instanceName) = await LoadResumePoint(instanceId, cancellationToken);

        // The last stored sequence and boot id are sent so the core can replay what the database
        // lacks.
        using var call = client.StreamSystemEvents((ulong)resumeSequence, resumeBootId, cancellationToken);

        // Snapshot messages are buffered here until SnapshotComplete arrives. The list is null
        // until the first Active message.
        List<SystemEvent>? snapshot = null;
        // Until the snapshot completes, replayed Event, Raised and Cleared messages are stored and
        // update the active map. They are not broadcast or sent to observers.
        var live = false;

        await foreach (var message in call.ResponseStream.ReadAllAsync(cancellationToken))
        {
            switch (message.Kind)
            {
                case SystemEventKind.Active:
                    (snapshot ??= []).Add(message);
                    break;
                case SystemEventKind.SnapshotComplete:
                    // A boot id that differs from the stored one means no sequences are known for
                    // this boot. Example: the resume point is ("", 0) and SnapshotComplete carries
                    // boot "b1", sequence 42. In that case, stored events for "b1" are backfilled
                    // up to sequence 42.
                    if (message.BootId != resumeBootId)
                    {
                        await Backfill(client, instanceId, message.BootId, (long)message.Sequence, cancellationToken);
                    }

                    await ApplySnapshot(instanceId, instanceName, snapshot ?? [], cancellationToken);
                    // Resetting the buffer means a later snapshot on the same stream starts empty.
                    snapshot = null;
                    live = true;
                    break;
                case SystemEventKind.Event:
                case SystemEventKind.Raised:
                case SystemEventKind.Cleared:
                    await Record(instanceId, instanceName, message, broadcast: live, cancellationToken);
                    break;
            }
        }
    }

    /// <summary>
    /// The boot id is taken from the newest non-Active row by Id, then the sequence is the highest
    /// one within that boot. Active snapshot rows are left out, so only Event, Raised and Cleared
    /// rows set the resume point. With no rows at all, the result is ("", 0, name).
    /// </summary>
    private async Task<(string BootId, long Sequence, string InstanceName)> LoadResumePoint(long instanceId, CancellationToken cancellationToken)
    {
        using var scope = scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var name = await context.AtherInstance
            .Where(instance => instance.Id == instanceId)
            .Select(instance => instance.Name)
            .FirstOrDefaultAsync(cancellationToken);
        var last = await context.SystemEvent
            .Where(e => e.AtherInstanceModelId == instanceId && e.Kind != Models.Enums.SystemEventKind.Active)
            .OrderByDescending(e => e.Id)
            .Select(e => new { e.BootId })
            .FirstOrDefaultAsync(cancellationToken);

        if (last == null)
        {
            return ("", 0, name);
        }

        // Projecting to long? lets MaxAsync return null instead of throwing on an empty set. The
        // ?? 0 below handles that null.
        var sequence = await context.SystemEvent
            .Where(e => e.AtherInstanceModelId == instanceId && e.BootId == last.BootId && e.Kind != Models.Enums.SystemEventKind.Active)
            .MaxAsync(e => (long?)e.Sequence, cancellationToken);

        return (last.BootId, sequence ?? 0, name);
    }

    /// <summary>
    /// A message is deduplicated on instance, boot, sequence and kind, so a message replayed after
    /// reconnecting is stored once. The active map and the broadcast are still updated for a
    /// duplicate.
    /// </summary>
    private async Task Record(long instanceId, string instanceName, SystemEvent message, bool broadcast, CancellationToken cancellationToken)
    {
        var model = message.ToModel(instanceId);

        using (var scope = scopeFactory.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var exists = await context.SystemEvent.AnyAsync(e =>
                e.AtherInstanceModelId == instanceId
                && e.BootId == model.BootId
                && e.Sequence == model.Sequence
                && e.Kind == model.Kind, cancellationToken);

            if (!exists)
            {
                // Only newly stored rows get a receive time.
                model.ReceivedAtUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                context.SystemEvent.Add(model);
                await context.SaveChangesAsync(cancellationToken);
            }
        }

        var dto = model.ToDto(instanceName);
        // Only Raised and Cleared messages with a condition id change the active map. An Event
        // with a condition id leaves the map unchanged.
        if (model.ConditionId != null)
        {
            var active = _activeByInstance.GetOrAdd(instanceId, _ => new ConcurrentDictionary<string, SystemEventDto>());
            if (model.Kind == Models.Enums.SystemEventKind.Raised)
            {
                active[model.ConditionId] = dto;
            }
            else if (model.Kind == Models.Enums.SystemEventKind.Cleared)
            {
                active.TryRemove(model.ConditionId, out _);
            }
        }

        if (broadcast)
        {
            await websockets.BroadcastMessage(WebSocketChannel.InstanceSystemEvents, new SystemEventsWebSocketDto
            {
                InstanceId = instanceId,
                Event = dto,
            });
            Notify(dto);
        }
    }

    /// <summary>
    /// If the condition is already active with the same severity, only the stored DTO's title and
    /// detail change. In that case nothing is stored or broadcast. Example: raising "x" as Warning
    /// twice edits the title in place, while raising "x" as Error afterwards records a new Raised
    /// row with a new raise time.
    /// </summary>
    public async Task RaiseAdminCondition(
        string conditionId,
        SystemEventSeverity severity,
        SystemEventCategory category,
        string title,
        string? detail = null,
        CancellationToken cancellationToken = default)
    {
        await _adminLock.WaitAsync(cancellationToken);
        try
        {
            var active = _activeByInstance.GetOrAdd(AdminSourceId, _ => new ConcurrentDictionary<string, SystemEventDto>());
            if (active.TryGetValue(conditionId, out var existing) && existing.Severity == severity)
            {
                existing.Title = title;
                existing.Detail = detail;
                return;
            }

            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            await RecordAdmin(Models.Enums.SystemEventKind.Raised, severity, category, conditionId, title, detail, raisedAtUnixMs: now, cancellationToken);
        }
        finally
        {
            _adminLock.Release();
        }
    }

    /// <summary>
    /// Clearing a condition that is not active does nothing. Otherwise, the Cleared row copies the
    /// active entry's severity, category, title and original raise time. It uses the given detail,
    /// or the previous detail when none is given.
    /// </summary>
    public async Task ClearAdminCondition(string conditionId, string? detail = null, CancellationToken cancellationToken = default)
    {
        await _adminLock.WaitAsync(cancellationToken);
        try
        {
            if (!_activeByInstance.TryGetValue(AdminSourceId, out var active) || !active.TryGetValue(conditionId, out var existing))
            {
                return;
            }

            await RecordAdmin(Models.Enums.SystemEventKind.Cleared, existing.Severity, existing.Category, conditionId, existing.Title, detail ?? existing.Detail, raisedAtUnixMs: existing.RaisedAtUnixMs, cancellationToken);
        }
        finally
        {
            _adminLock.Release();
        }
    }

    /// <summary>
    /// This method does not hold the lock itself. It takes a copy of the keys, and each
    /// ClearAdminCondition then locks on its own. An id cleared in between is skipped by that
    /// method's active check. Example: prefix "disk:", keep {"disk:a"} and active {"disk:a",
    /// "disk:b", "net:c"} clear only "disk:b".
    /// </summary>
    public async Task ClearAdminConditionsExcept(string prefix, IReadOnlySet<string> keep, CancellationToken cancellationToken = default)
    {
        if (!_activeByInstance.TryGetValue(AdminSourceId, out var active))
        {
            return;
        }

        var obsolete = active.Keys.Where(id => id.StartsWith(prefix, StringComparison.Ordinal) && !keep.Contains(id)).ToList();
        foreach (var id in obsolete)
        {
            await ClearAdminCondition(id, cancellationToken: cancellationToken);
        }
    }

    /// <summary>
    /// A one-off event has no condition id, so it never enters the active map.
    /// </summary>
    public async Task RecordAdminEvent(SystemEventSeverity severity, SystemEventCategory category, string title, string? detail = null, CancellationToken cancellationToken = default)
    {
        await _adminLock.WaitAsync(cancellationToken);
        try
        {
            await RecordAdmin(Models.Enums.SystemEventKind.Event, severity, category, null, title, detail, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), cancellationToken);
        }
        finally
        {
            _adminLock.Release();
        }
    }

    /// <summary>
    /// This check reads the map without taking _adminLock.
    /// </summary>
    public bool IsAdminConditionActive(string conditionId)
        => _activeByInstance.TryGetValue(AdminSourceId, out var active) && active.ContainsKey(conditionId);

    /// <summary>
    /// Callers hold _adminLock. The title is cut to 500 characters and the detail to 2000. A failed
    /// save is logged, and the active map, broadcast and observers are still updated. Cancellation
    /// propagates before any of them.
    /// </summary>
    private async Task RecordAdmin(
        Models.Enums.SystemEventKind kind,
        SystemEventSeverity severity,
        SystemEventCategory category,
        string? conditionId,
        string title,
        string? detail,
        long raisedAtUnixMs,
        CancellationToken cancellationToken)
    {
        var nowUnixMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var model = new SystemEventModel
        {
            Id = null,
            AtherInstanceModelId = null,
            BootId = _adminBootId,
            Sequence = Interlocked.Increment(ref _adminSequence),
            Kind = kind,
            Severity = severity,
            Category = category,
            ConditionId = conditionId,
            Title = title.Length > 500 ? title[..500] : title,
            Detail = detail is { Length: > 2000 } ? detail[..2000] : detail,
            TimestampUnixMs = nowUnixMs,
            RaisedAtUnixMs = raisedAtUnixMs,
            ReceivedAtUnixMs = nowUnixMs,
        };

        try
        {
            using var scope = scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            context.SystemEvent.Add(model);
            await context.SaveChangesAsync(cancellationToken);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            logger.LogError(ex, "Could not store Admin system event {Title}", title);
        }

        var dto = model.ToDto(AdminSourceName);
        if (conditionId != null)
        {
            var active = _activeByInstance.GetOrAdd(AdminSourceId, _ => new ConcurrentDictionary<string, SystemEventDto>());
            if (kind == Models.Enums.SystemEventKind.Raised)
            {
                active[conditionId] = dto;
            }
            else if (kind == Models.Enums.SystemEventKind.Cleared)
            {
                active.TryRemove(conditionId, out _);
            }
        }

        await websockets.BroadcastMessage(WebSocketChannel.InstanceSystemEvents, new SystemEventsWebSocketDto
        {
            InstanceId = AdminSourceId,
            Event = dto,
        });
        Notify(dto);
    }

    /// <summary>
    /// Observers run synchronously in array order. Each exception is logged, so one failing
    /// observer neither stops the others nor reaches the caller.
    /// </summary>
    private void Notify(SystemEventDto dto)
    {
        foreach (var observer in _observers)
        {
            try
            {
                observer.OnSystemEvent(dto);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "System event observer {Observer} failed", observer.GetType().Name);
            }
        }
    }

    /// <summary>
    /// Each snapshot message is stored with its kind forced to Active. A row is skipped when a
    /// Raised or Active row already exists for the same instance, condition and raise time, so a
    /// condition seen again after reconnecting is stored once. All new rows are saved with one
    /// SaveChanges.
    /// </summary>
    private async Task ApplySnapshot(long instanceId, string instanceName, List<SystemEvent> snapshot, CancellationToken cancellationToken)
    {
        var models = snapshot.Select(message => message.ToModel(instanceId, Models.Enums.SystemEventKind.Active)).ToList();

        using (var scope = scopeFactory.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            foreach (var model in models)
            {
                var exists = await context.SystemEvent.AnyAsync(e =>
                    e.AtherInstanceModelId == instanceId
                    && e.ConditionId == model.ConditionId
                    && e.RaisedAtUnixMs == model.RaisedAtUnixMs
                    && (e.Kind == Models.Enums.SystemEventKind.Raised || e.Kind == Models.Enums.SystemEventKind.Active), cancellationToken);
                if (!exists)
                {
                    model.ReceivedAtUnixMs = now;
                    context.SystemEvent.Add(model);
                }
            }

            await context.SaveChangesAsync(cancellationToken);
        }

        // Snapshot entries without a condition id are not kept as active conditions.
        var active = new ConcurrentDictionary<string, SystemEventDto>(
            models.Where(m => m.ConditionId != null)
                  .Select(m => KeyValuePair.Create(m.ConditionId!, m.ToDto(instanceName))));

        // Replacing the whole inner map drops any condition that is missing from the snapshot.
        _activeByInstance[instanceId] = active;

        // The full ordered list is sent to websocket clients. Observers are not notified of
        // snapshots.
        await websockets.BroadcastMessage(WebSocketChannel.InstanceSystemEvents, new SystemEventsWebSocketDto
        {
            InstanceId = instanceId,
            ActiveConditions = Ordered(active.Values).ToList(),
        });
    }

    /// <summary>
    /// Fetches the core's recent events and stores the missing Event, Raised and Cleared messages
    /// up to upToSequence, without broadcasting them. An RPC failure is logged and skipped, so the
    /// snapshot is still applied.
    /// </summary>
    private async Task Backfill(AudioEngineGrpcClient client, long instanceId, string bootId, long upToSequence, CancellationToken cancellationToken)
    {
        GetRecentEventsResponse recent;
        try
        {
            recent = await client.GetRecentSystemEvents(cancellationToken);
        }
        catch (RpcException ex) when (!cancellationToken.IsCancellationRequested)
        {
            logger.LogWarning(ex, "Could not back-fill system events for instance {InstanceId}", instanceId);
            return;
        }

        // A response from a different boot cannot be matched against upToSequence, so nothing is
        // stored.
        if (recent.BootId != bootId)
        {
            return;
        }

        using var scope = scopeFactory.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

        var stored = await context.SystemEvent
            .Where(e => e.AtherInstanceModelId == instanceId && e.BootId == bootId && e.Kind != Models.Enums.SystemEventKind.Active)
            .Select(e => new { e.Sequence, e.Kind })
            .ToListAsync(cancellationToken);
        var existing = stored.Select(e => (e.Sequence, e.Kind)).ToHashSet();

        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        foreach (var message in recent.Events.Where(e => (long)e.Sequence <= upToSequence))
        {
            if (message.Kind is not (SystemEventKind.Event or SystemEventKind.Raised or SystemEventKind.Cleared))
            {
                continue;
            }

            var model = message.ToModel(instanceId);
            // HashSet.Add returns false for pairs that are already stored or already queued in
            // this loop. Duplicates within the response are therefore added only once.
            if (!existing.Add((model.Sequence, model.Kind)))
            {
                continue;
            }

            model.ReceivedAtUnixMs = now;
            context.SystemEvent.Add(model);
        }

        await context.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// The empty list is broadcast only when an entry was actually removed. The clear in RunAsync's
    /// loop followed by the one in finally therefore sends a single message.
    /// </summary>
    private async Task ClearActive(long instanceId)
    {
        if (!_activeByInstance.TryRemove(instanceId, out _))
        {
            return;
        }

        await websockets.BroadcastMessage(WebSocketChannel.InstanceSystemEvents, new SystemEventsWebSocketDto
        {
            InstanceId = instanceId,
            ActiveConditions = [],
        });
    }

    /// <summary>
    /// Higher severity enum values come first. Ties are ordered with the oldest raise time first.
    /// </summary>
    private static IReadOnlyList<SystemEventDto> Ordered(IEnumerable<SystemEventDto> conditions)
        => conditions.OrderByDescending(c => c.Severity).ThenBy(c => c.RaisedAtUnixMs).ToList();

    /// <summary>
    /// This method runs only the pruning loop. The first prune waits one minute, and later prunes
    /// follow every PruneInterval. Cancellation ends the loop without an error.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        try
        {
            await Task.Delay(TimeSpan.FromMinutes(1), stoppingToken);
            while (!stoppingToken.IsCancellationRequested)
            {
                await Prune(stoppingToken);
                await Task.Delay(PruneInterval, stoppingToken);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// The retention comes from the SystemConfiguration row with the lowest Id. The int? projection
    /// turns an empty table into null, which becomes 90 days, and a value of zero or less disables
    /// pruning. Example: with 90 days, rows whose TimestampUnixMs is before now minus 90 days are
    /// removed. This covers every instance and admin row, deleted in one statement without loading
    /// them.
    /// </summary>
    private async Task Prune(CancellationToken cancellationToken)
    {
        try
        {
            using var scope = scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();

            var retentionDays = await context.SystemConfiguration
                .OrderBy(c => c.Id)
                .Select(c => (int?)c.SystemEventRetentionDays)
                .FirstOrDefaultAsync(cancellationToken) ?? DefaultRetentionDays;

            if (retentionDays <= 0)
            {
                return;
            }

            var cutoff = DateTimeOffset.UtcNow.AddDays(-retentionDays).ToUnixTimeMilliseconds();
            var removed = await context.SystemEvent
                .Where(e => e.TimestampUnixMs < cutoff)
                .ExecuteDeleteAsync(cancellationToken);

            if (removed > 0)
            {
                logger.LogInformation("Pruned {Count} system events older than {Days} days", removed, retentionDays);
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            logger.LogError(ex, "Pruning system events failed");
        }
    }
}
