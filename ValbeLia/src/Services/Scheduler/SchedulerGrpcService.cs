/*
 * Wraps one core's SchedulerService gRPC client. Each public method builds a request, awaits the
 * matching call and copies the response into a result object. Any RpcException is caught and
 * turned into a failed result carrying a "StatusCode: Detail" message instead of being thrown.
 * SchedulerCoreCallResult reports these failures as Unreachable, and SchedulerCoreEventsResult as
 * Reached false. Prepare and extend also stamp the server's current UTC time on the request.
 */
using Grpc.Core;
using Grpc.Net.Client;
using ValbeLia.Protos;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Calls one core's <c>SchedulerService</c>: stamps the server's clock on prepare and extend and
/// maps each response to a result.
/// </summary>
public class SchedulerGrpcService : BaseGrpcService
{
    /// <summary>
    /// Built once over the channel the base class holds, and shared by every call on this instance.
    /// </summary>
    private readonly SchedulerService.SchedulerServiceClient _client;

    public SchedulerGrpcService(GrpcChannel channel) : base(channel)
    {
        _client = new SchedulerService.SchedulerServiceClient(_channel);
    }

    public async Task<SchedulerCoreCallResult> PrepareEvent(
        PrepareEventRequest request,
        CancellationToken cancellationToken = default)
    {
        // This writes into the caller's request object. The stamp is taken just before the call is
        // sent.
        request.AdminNowUtcMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        try
        {
            var response = await _client.PrepareEventAsync(request, cancellationToken: cancellationToken);
            // Success is true only for EventActionStatus.Success. Any other status is still
            // copied, together with state, clock offset and effective times, so a rejection can be
            // told apart from the event's actual state.
            return new SchedulerCoreCallResult
            {
                Success = response.Status == EventActionStatus.Success,
                Status = response.Status,
                Message = response.Message,
                State = response.State,
                ClockOffsetMs = response.ClockOffsetMs,
                EffectiveStartUnixMs = response.EffectiveStartUnixMs,
                EffectiveEndUnixMs = response.EffectiveEndUnixMs
            };
        }
        catch (RpcException exception)
        {
            // On transport failure Status stays null, State keeps its default and every time field
            // is zero.
            return SchedulerCoreCallResult.FromTransportFailure(Describe(exception));
        }
    }

    public async Task<SchedulerCoreCallResult> ExtendEvent(
        string eventGuid,
        long startUtcMs,
        long totalDurationSeconds,
        CancellationToken cancellationToken = default)
    {
        // Here the request is built locally, so AdminNowUtcMs is read while the request is
        // constructed, just before the call.
        var request = new ExtendEventRequest
        {
            EventId = eventGuid,
            AdminNowUtcMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            StartUtcMs = startUtcMs,
            TotalDurationSeconds = totalDurationSeconds
        };
        try
        {
            var response = await _client.ExtendEventAsync(request, cancellationToken: cancellationToken);
            return new SchedulerCoreCallResult
            {
                Success = response.Status == EventActionStatus.Success,
                Status = response.Status,
                Message = response.Message,
                State = response.State,
                ClockOffsetMs = response.ClockOffsetMs,
                EffectiveStartUnixMs = response.EffectiveStartUnixMs,
                EffectiveEndUnixMs = response.EffectiveEndUnixMs
            };
        }
        catch (RpcException exception)
        {
            // Same outcome as a prepare that could not reach the core: Unreachable is true and the
            // response fields keep their defaults.
            return SchedulerCoreCallResult.FromTransportFailure(Describe(exception));
        }
    }

    public async Task<SchedulerCoreCallResult> CancelEvent(string eventGuid, CancellationToken cancellationToken = default)
    {
        var request = new CancelEventRequest { EventId = eventGuid };
        try
        {
            var response = await _client.CancelEventAsync(request, cancellationToken: cancellationToken);
            // Already forgotten is still a cancelled event: cancel aims at non-existence.
            var cancelled = response.Status is EventActionStatus.Success or EventActionStatus.UnknownEvent;
            // Only Status and Message are copied. State, clock offset and effective times keep
            // their defaults even when the call succeeds.
            return new SchedulerCoreCallResult
            {
                Success = cancelled,
                Status = response.Status,
                Message = response.Message
            };
        }
        catch (RpcException exception)
        {
            return SchedulerCoreCallResult.FromTransportFailure(Describe(exception));
        }
    }

    public async Task<SchedulerCoreCallResult> SetEventResources(
        string eventGuid,
        IEnumerable<string> partyLineKeys,
        IEnumerable<SchedulerResourceBindingDefinition> resources,
        CancellationToken cancellationToken = default)
    {
        var request = new SetEventResourcesRequest { EventId = eventGuid };
        // Each key gets one entry, even one with no matching resources, which then sends an empty
        // list. Resources whose key is not listed are left out, a key listed twice yields two
        // entries, and resources is enumerated once per key.
        foreach (string partyLineKey in partyLineKeys)
        {
            var partyLine = new EventPartyLineResources { PartyLineKey = partyLineKey };
            foreach (SchedulerResourceBindingDefinition definition in resources.Where(r => r.PartyLineKey == partyLineKey))
            {
                partyLine.Resources.Add(SchedulerPrepareRequestFactory.ToProto(definition));
            }

            request.PartyLines.Add(partyLine);
        }

        try
        {
            var response = await _client.SetEventResourcesAsync(request, cancellationToken: cancellationToken);
            return new SchedulerCoreCallResult
            {
                Success = response.Status == EventActionStatus.Success,
                Status = response.Status,
                Message = response.Message
            };
        }
        catch (RpcException exception)
        {
            return SchedulerCoreCallResult.FromTransportFailure(Describe(exception));
        }
    }

    public async Task<SchedulerCoreEventsResult> QueryEvents(
        IEnumerable<string>? eventGuids = null,
        CancellationToken cancellationToken = default)
    {
        var request = new QueryEventsRequest();
        // A null argument leaves EventIds empty. An empty sequence sends the same request.
        if (eventGuids != null)
        {
            request.EventIds.AddRange(eventGuids);
        }

        try
        {
            var response = await _client.QueryEventsAsync(request, cancellationToken: cancellationToken);
            // Message stays empty on success, and Events is the response's own repeated field.
            return new SchedulerCoreEventsResult
            {
                Reached = true,
                CoreNowUnixMs = response.CoreNowUnixMs,
                Events = response.Events
            };
        }
        catch (RpcException exception)
        {
            // CoreNowUnixMs stays zero and Events stays an empty array.
            return new SchedulerCoreEventsResult { Reached = false, Message = Describe(exception) };
        }
    }

    /// <summary>
    /// For example, a StatusCode.Unavailable failure produces "Unavailable: " followed by the
    /// status detail.
    /// </summary>
    private static string Describe(RpcException ex) => $"{ex.Status.StatusCode}: {ex.Status.Detail}";
}
