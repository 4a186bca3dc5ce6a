namespace ValbeLia.Services.Scheduler;

using ValbeLia.Protos;
using Grpc.Core;
using Grpc.Net.Client;

/// <summary>
/// The host's side of the scheduler's control channel to one core.
/// </summary>
/// <remarks>
/// A refusal by the core arrives as a non-success reply, while a
/// thrown <see cref="RpcException"/> is reported as
/// <see cref="SchedulerCoreCallResult.Unreachable"/>.
/// </remarks>
public class SchedulerGrpcService : BaseGrpcService
{
	private readonly SchedulerService.SchedulerServiceClient _client;

	public SchedulerGrpcService(GrpcChannel channel) : base(channel)
	{
		_client = new SchedulerService.SchedulerServiceClient(_channel);
	}

	/// <summary>
	/// Ask the core to prepare an event, stamping the request with the
	/// host's current UTC time.
	/// </summary>
	public async Task<SchedulerCoreCallResult> PrepareEvent(
		PrepareEventRequest request,
		CancellationToken cancellationToken = default)
	{
		// Each call restamps the request, so a request that is sent again carries the time of its
		// latest send, not of its first.
		request.AdminNowUtcMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		try
		{
			// Only an RpcException is turned into an unreachable result; any other exception
			// reaches the caller.
			PrepareEventResponse response = await _client.PrepareEventAsync(
				request, cancellationToken: cancellationToken);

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
		catch (RpcException ex)
		{
			return SchedulerCoreCallResult.FromTransportFailure(Describe(ex));
		}
	}

	/// <summary>
	/// Asks the core to extend an event, stamped with the host's current UTC time like a prepare.
	/// </summary>
	public async Task<SchedulerCoreCallResult> ExtendEvent(
		string eventGuid,
		long startUtcMs,
		long totalDurationSeconds,
		CancellationToken cancellationToken = default)
	{
		ExtendEventRequest request = new()
		{
			EventId = eventGuid,
			AdminNowUtcMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
			StartUtcMs = startUtcMs,
			TotalDurationSeconds = totalDurationSeconds
		};

		try
		{
			ExtendEventResponse response = await _client.ExtendEventAsync(
				request, cancellationToken: cancellationToken);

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
		catch (RpcException ex)
		{
			return SchedulerCoreCallResult.FromTransportFailure(Describe(ex));
		}
	}

	/// <summary>
	/// Asks the core to cancel an event. A reply of unknown event counts as success, so the cancel
	/// can be sent more than once.
	/// </summary>
	public async Task<SchedulerCoreCallResult> CancelEvent(
		string eventGuid,
		CancellationToken cancellationToken = default)
	{
		CancelEventRequest request = new() { EventId = eventGuid };

		try
		{
			CancelEventResponse response = await _client.CancelEventAsync(
				request, cancellationToken: cancellationToken);

			// A core that never heard of the event has nothing to
			// cancel, so it is not an error to be reported.
			bool success = response.Status == EventActionStatus.Success
				|| response.Status == EventActionStatus.UnknownEvent;

			// A cancel reply carries no state, clock offset or effective times, so these stay at
			// zero.
			return new SchedulerCoreCallResult
			{
				Success = success,
				Status = response.Status,
				Message = response.Message
			};
		}
		catch (RpcException ex)
		{
			return SchedulerCoreCallResult.FromTransportFailure(Describe(ex));
		}
	}

	/// <summary>
	/// Send the event's resource bindings to the core, grouped by
	/// partyline.
	/// </summary>
	public async Task<SchedulerCoreCallResult> SetEventResources(
		string eventGuid,
		IEnumerable<string> partyLineKeys,
		IEnumerable<SchedulerResourceBindingDefinition> resources,
		CancellationToken cancellationToken = default)
	{
		// Partylines go out in the order of partyLineKeys. A partyline with no bindings is still
		// sent, with an empty list. A binding whose key is not among partyLineKeys is never sent.
		SetEventResourcesRequest request = new() { EventId = eventGuid };

		foreach (string partyLineKey in partyLineKeys)
		{
			EventPartyLineResources party = new() { PartyLineKey = partyLineKey };

			// Resources is enumerated once for each partyline, so it should be a collection that
			// can be enumerated more than once.
			foreach (SchedulerResourceBindingDefinition resource in resources
				.Where(r => r.PartyLineKey == partyLineKey))
			{
				party.Resources.Add(SchedulerPrepareRequestFactory.ToProto(resource));
			}

			request.PartyLines.Add(party);
		}

		try
		{
			SetEventResourcesResponse response = await _client.SetEventResourcesAsync(
				request, cancellationToken: cancellationToken);

			return new SchedulerCoreCallResult
			{
				Success = response.Status == EventActionStatus.Success,
				Status = response.Status,
				Message = response.Message
			};
		}
		catch (RpcException ex)
		{
			return SchedulerCoreCallResult.FromTransportFailure(Describe(ex));
		}
	}

	/// <summary>
	/// Ask the core for the schedules it holds, all of them when
	/// <paramref name="eventGuids"/> is null.
	/// </summary>
	public async Task<SchedulerCoreEventsResult> QueryEvents(
		IEnumerable<string>? eventGuids = null,
		CancellationToken cancellationToken = default)
	{
		QueryEventsRequest request = new();
		// An empty list is sent as no ids at all, so it asks for the same as null: every event.
		if (eventGuids is not null)
		{
			request.EventIds.AddRange(eventGuids);
		}

		try
		{
			QueryEventsResponse response = await _client.QueryEventsAsync(
				request, cancellationToken: cancellationToken);

			return new SchedulerCoreEventsResult
			{
				Reached = true,
				CoreNowUnixMs = response.CoreNowUnixMs,
				Events = response.Events
			};
		}
		catch (RpcException ex)
		{
			return new SchedulerCoreEventsResult
			{
				Reached = false,
				Message = Describe(ex)
			};
		}
	}

	/// <summary>
	/// Used as the Message of a result when no reply came, for example "Unavailable: " followed by
	/// the status detail.
	/// </summary>
	private static string Describe(RpcException ex)
		=> $"{ex.Status.StatusCode}: {ex.Status.Detail}";
}
