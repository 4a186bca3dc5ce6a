// CoreStandIn: the scheduler service of the stand-in core. It holds the events the server
// prepares, in memory, with their party lines and resource bindings, moves and cancels them on
// request, reports them to QueryEvents and lets an event go once its end has passed, the way a
// core ends an event on its own clock. No audio is carried. See Program.cs.
using Grpc.Core;
using ValbeLia.Protos;

namespace CoreStandIn;

/// <summary>The events the stand-in core holds, by event id.</summary>
public sealed class SchedulerState
{
    public object Gate { get; } = new();

    public Dictionary<string, PrepareEventRequest> Events { get; } = new(StringComparer.Ordinal);

    /// <summary>Drops the events whose end has passed; the caller holds <see cref="Gate"/>.</summary>
    public void DropEnded(long nowUnixMs)
    {
        foreach (var ended in Events.Values.Where(e => EndOf(e) <= nowUnixMs).Select(e => e.EventId).ToList())
        {
            Events.Remove(ended);
        }
    }

    public static long EndOf(PrepareEventRequest e) => e.StartUtcMs + e.TotalDurationSeconds * 1000;
}

public sealed class SchedulerServiceImpl(SchedulerState state) : SchedulerService.SchedulerServiceBase
{
    private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    private static IEnumerable<ResourceAttachStatus> Attached(string partyLineKey, IEnumerable<EventResourceBinding> resources) =>
        resources.Select(r => new ResourceAttachStatus
        {
            PartyLineKey = partyLineKey, ResourceKey = r.ResourceKey, State = ResourceAttachState.Attached,
        });

    private static EventStatusInfo StatusOf(PrepareEventRequest e, long now) => new()
    {
        EventId = e.EventId,
        EventName = e.EventName,
        State = now >= e.StartUtcMs ? EventState.Loaded : EventState.Scheduled,
        StartUtcMs = e.StartUtcMs,
        TotalDurationSeconds = e.TotalDurationSeconds,
        EffectiveStartUnixMs = e.StartUtcMs,
        EffectiveEndUnixMs = SchedulerState.EndOf(e),
        Materialized = { e.PartyLines.Select((p, i) => new MaterializedPartyLine { PartyLineKey = p.PartyLineKey, PartyLineId = (uint)i + 1 }) },
        Resources = { e.PartyLines.SelectMany(p => Attached(p.PartyLineKey, p.Resources)) },
    };

    public override Task<PrepareEventResponse> PrepareEvent(PrepareEventRequest request, ServerCallContext context)
    {
        long now = Now();
        if (string.IsNullOrEmpty(request.EventId) || request.TotalDurationSeconds <= 0)
        {
            return Task.FromResult(new PrepareEventResponse { UserData = request.UserData, Status = EventActionStatus.Invalid, Message = "an event needs an id and a duration" });
        }
        if (request.StartUtcMs + request.TotalDurationSeconds * 1000 <= now)
        {
            return Task.FromResult(new PrepareEventResponse { UserData = request.UserData, Status = EventActionStatus.Expired, Message = "the event has already ended" });
        }

        lock (state.Gate)
        {
            state.Events[request.EventId] = request.Clone();
        }
        var status = StatusOf(request, now);
        return Task.FromResult(new PrepareEventResponse
        {
            UserData = request.UserData,
            Status = EventActionStatus.Success,
            State = status.State,
            EffectiveStartUnixMs = status.EffectiveStartUnixMs,
            EffectiveEndUnixMs = status.EffectiveEndUnixMs,
            Materialized = { status.Materialized },
            Resources = { status.Resources },
        });
    }

    public override Task<ExtendEventResponse> ExtendEvent(ExtendEventRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            state.DropEnded(Now());
            if (!state.Events.TryGetValue(request.EventId, out var held))
            {
                return Task.FromResult(new ExtendEventResponse { UserData = request.UserData, Status = EventActionStatus.UnknownEvent, Message = "no such event" });
            }
            held.StartUtcMs = request.StartUtcMs;
            held.TotalDurationSeconds = request.TotalDurationSeconds;
            return Task.FromResult(new ExtendEventResponse
            {
                UserData = request.UserData,
                Status = EventActionStatus.Success,
                EffectiveStartUnixMs = held.StartUtcMs,
                EffectiveEndUnixMs = SchedulerState.EndOf(held),
            });
        }
    }

    public override Task<CancelEventResponse> CancelEvent(CancelEventRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            bool held = state.Events.Remove(request.EventId);
            return Task.FromResult(new CancelEventResponse
            {
                UserData = request.UserData,
                Status = held ? EventActionStatus.Success : EventActionStatus.UnknownEvent,
                Message = held ? string.Empty : "no such event",
            });
        }
    }

    public override Task<QueryEventsResponse> QueryEvents(QueryEventsRequest request, ServerCallContext context)
    {
        long now = Now();
        var response = new QueryEventsResponse { UserData = request.UserData, CoreNowUnixMs = now };
        lock (state.Gate)
        {
            state.DropEnded(now);
            response.Events.AddRange(state.Events.Values
                .Where(e => request.EventIds.Count == 0 || request.EventIds.Contains(e.EventId))
                .Select(e => StatusOf(e, now)));
        }
        return Task.FromResult(response);
    }

    public override Task<SetEventResourcesResponse> SetEventResources(SetEventResourcesRequest request, ServerCallContext context)
    {
        lock (state.Gate)
        {
            if (!state.Events.TryGetValue(request.EventId, out var held))
            {
                return Task.FromResult(new SetEventResourcesResponse { UserData = request.UserData, Status = EventActionStatus.UnknownEvent, Message = "no such event" });
            }
            var response = new SetEventResourcesResponse { UserData = request.UserData, Status = EventActionStatus.Success };
            foreach (var line in held.PartyLines)
            {
                var sent = request.PartyLines.FirstOrDefault(p => p.PartyLineKey == line.PartyLineKey);
                line.Resources.Clear();
                if (sent != null)
                {
                    line.Resources.AddRange(sent.Resources);
                }
                response.Resources.AddRange(Attached(line.PartyLineKey, line.Resources));
            }
            return Task.FromResult(response);
        }
    }
}
