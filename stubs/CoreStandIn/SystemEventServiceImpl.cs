// CoreStandIn: the stand-in core's SystemEventService - the events of this run (its boot id), the
// conditions still raised, and a live stream of both. The stand-in records that it started; other
// events are recorded through SystemEventLog. See Program.cs.
using System.Threading.Channels;
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

/// <summary>The events of this run of the stand-in, numbered from 1, and who is listening.</summary>
public sealed class SystemEventLog
{
    private readonly object _lock = new();
    private readonly List<SystemEvent> _events = [];
    private readonly Dictionary<string, SystemEvent> _active = new(StringComparer.Ordinal);
    private readonly List<ChannelWriter<SystemEvent>> _listeners = [];

    public string BootId { get; } = "standin-" + Guid.NewGuid().ToString("N")[..16];

    public SystemEventLog() =>
        Record(SystemEventKind.Event, SystemEventSeverity.Info, SystemEventCategory.System, "", "Core started", "");

    public SystemEvent Record(SystemEventKind kind, SystemEventSeverity severity, SystemEventCategory category,
        string conditionId, string title, string detail)
    {
        lock (_lock)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var raisedAt = kind == SystemEventKind.Cleared && _active.TryGetValue(conditionId, out var raised) ? raised.RaisedAtUnixMs : now;
            var message = new SystemEvent
            {
                BootId = BootId, Sequence = (ulong)_events.Count + 1, Kind = kind, Severity = severity, Category = category,
                ConditionId = conditionId, Title = title, Detail = detail, TimestampUnixMs = now, RaisedAtUnixMs = raisedAt,
            };
            _events.Add(message);
            if (kind == SystemEventKind.Raised) _active[conditionId] = message;
            if (kind == SystemEventKind.Cleared) _active.Remove(conditionId);
            foreach (var listener in _listeners) listener.TryWrite(message);
            return message;
        }
    }

    /// <summary>What a new stream starts with, and the channel its later events arrive on.</summary>
    internal (List<SystemEvent> Events, List<SystemEvent> Active, Channel<SystemEvent> Live) Subscribe()
    {
        var channel = Channel.CreateUnbounded<SystemEvent>();
        lock (_lock)
        {
            _listeners.Add(channel.Writer);
            return ([.. _events], [.. _active.Values], channel);
        }
    }

    internal void Unsubscribe(Channel<SystemEvent> live)
    {
        lock (_lock) _listeners.Remove(live.Writer);
    }

    internal List<SystemEvent> Recent() { lock (_lock) return [.. _events]; }
}

public sealed class SystemEventServiceImpl(SystemEventLog log) : SystemEventService.SystemEventServiceBase
{
    public override async Task StreamSystemEvents(StreamSystemEventsRequest request, IServerStreamWriter<SystemEvent> responseStream, ServerCallContext context)
    {
        var (events, active, live) = log.Subscribe();
        try
        {
            // Events after the caller's resume point are replayed only within the boot it names.
            var last = events.Count == 0 ? 0UL : events[^1].Sequence;
            if (request.BootId == log.BootId)
            {
                foreach (var message in events.Where(e => e.Sequence > request.ReplayAfterSequence && e.Severity >= request.MinSeverity))
                    await responseStream.WriteAsync(message);
            }

            foreach (var message in active.Where(e => e.Severity >= request.MinSeverity))
                await responseStream.WriteAsync(new SystemEvent(message) { Kind = SystemEventKind.Active });
            await responseStream.WriteAsync(new SystemEvent { BootId = log.BootId, Sequence = last, Kind = SystemEventKind.SnapshotComplete });

            await foreach (var message in live.Reader.ReadAllAsync(context.CancellationToken))
            {
                if (message.Sequence > last && message.Severity >= request.MinSeverity)
                    await responseStream.WriteAsync(message);
            }
        }
        catch (OperationCanceledException) when (context.CancellationToken.IsCancellationRequested)
        {
        }
        finally
        {
            log.Unsubscribe(live);
        }
    }

    public override Task<GetRecentEventsResponse> GetRecentEvents(GetRecentEventsRequest request, ServerCallContext context)
    {
        var events = log.Recent().Where(e => e.Severity >= request.MinSeverity).ToList();
        var limit = request.Limit == 0 ? events.Count : (int)request.Limit;
        return Task.FromResult(new GetRecentEventsResponse { BootId = log.BootId, Events = { events.TakeLast(limit) } });
    }
}
