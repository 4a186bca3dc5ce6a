using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The receiving half from SchedulerPeerService: produces the response to each incoming
/// invitation and records the mesh a publisher distributes. The publisher is always the
/// event's origin (scheduler-federation-v1.md), so an "event we hold but did not publish"
/// is enough to know a request comes from the right place.
/// </summary>
public partial class SchedulerFederationIngestService
{
	private AppDbContext context;
	private ILogger<SchedulerFederationIngestService> logger;
	private SchedulerEventService? events;
	private SchedulerWorkerSignal? signal;
	private SchedulerFederationClient? federation;

	/// <summary>
	/// Resource routing (v1.3): a local AtherInstance becomes a binding/core, a remote one a
	/// proxy instance + remote core, and a peer participant's feeds come out of its mesh dto.
	/// </summary>
	private readonly SchedulerRouting routing;

	public SchedulerFederationIngestService(AppDbContext context,
		ILogger<SchedulerFederationIngestService> logger, SchedulerEventService? events = null,
		SchedulerWorkerSignal? signal = null, SchedulerFederationClient? federation = null)
	{
		this.context = context;
		this.logger = logger;
		this.events = events;
		this.signal = signal;
		this.federation = federation;
		this.routing = new SchedulerRouting(context);
	}

	/// <summary>The local participant this admin advertises, if it has been configured.</summary>
	public Task<SchedulerParticipantModel?> GetLocalParticipant(CancellationToken cancellationToken = default)
	{
		return context.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
	}

	/// <summary>
	/// Records (or refreshes) the peer participant a message describes. Matched by BaseUrl,
	/// never by name: a name is something a peer types about itself and a poster must not be
	/// able to squat another admin's identity.
	/// </summary>
	public async Task<SchedulerParticipantModel> ResolvePeerParticipant(SchedulerFederationParticipantDto dto,
		CancellationToken cancellationToken = default)
	{
		var baseUrl = dto.BaseUrl.TrimEnd('/');
		var existing = await context.SchedulerParticipant
			.FirstOrDefaultAsync(participant => participant.BaseUrl == baseUrl, cancellationToken);

		if (existing != null)
		{
			existing.LastSeenAtUtcMs = Now();
			SchedulerFederationClient.ApplyAdvertisedName(existing, dto);
			// An identity discovered earlier but never recorded gets completed here rather than
			// discovered again on the next exchange.
			if (existing.AdminId == null && federation != null)
				await federation.RecordIdentity(existing, cancellationToken);
			return existing;
		}

		var created = new SchedulerParticipantModel
		{
			Name = dto.Name,
			Abbreviation = dto.Abbreviation,
			IsLocal = false,
			BaseUrl = baseUrl,
			LastSeenAtUtcMs = Now(),
			NameConfirmedAtUtcMs = string.IsNullOrWhiteSpace(dto.Name) ? null : Now()
		};
		// Trust is keyed by the admin identity this admin issued, so establishing the identity
		// is what makes the new participant trusted at all. It happens here because an event
		// can arrive (which is what brings us here) before anything else has spoken to the
		// admin. A refused identity returns null and the participant is simply unconfirmed; it
		// gets another chance on every later contact.
		if (federation != null)
			await federation.RecordIdentity(created, cancellationToken);
		context.SchedulerParticipant.Add(created);
		logger.LogInformation("Scheduler: recorded a new peer participant {Name} at {BaseUrl}",
			created.Name, baseUrl);
		return created;
	}

	/// <summary>Applies the host's stream format (v1.5), falling back rather than failing:
	/// an invitation must never be refused over the stream format, since refusing kills
	/// the whole event. Invitations from before v1.5 carry no format and keep the default.</summary>
	private void ApplyStreamFormat(SchedulerEventModel schedulerEvent, SchedulerFederationInviteDto invite)
	{
		schedulerEvent.StreamCodec = invite.StreamCodec ?? SchedulerStreamFormat.Default.Codec;
		schedulerEvent.StreamSampleRate = invite.StreamSampleRate ?? SchedulerStreamFormat.Default.SampleRate;
		schedulerEvent.StreamPacketTimeMicroseconds = invite.StreamPacketTimeMicroseconds ?? SchedulerStreamFormat.Default.PacketTimeMicroseconds;
		var problem = SchedulerEventService.ValidateStreamFormat(schedulerEvent);
		if (problem == null)
			return;
		schedulerEvent.StreamCodec = SchedulerStreamFormat.Default.Codec;
		schedulerEvent.StreamSampleRate = SchedulerStreamFormat.Default.SampleRate;
		schedulerEvent.StreamPacketTimeMicroseconds = SchedulerStreamFormat.Default.PacketTimeMicroseconds;
		logger.LogWarning("Scheduler: event {Guid} was invited with a stream format this participant cannot use ({Problem}); falling back to the default",
			invite.EventGuid, problem);
	}

	// Invitation

	/// <summary>
	/// Records an inbound invitation and produces the response.
	///
	/// Not proactive (v1.8, adversarial review finding #2): this handler must not dial out to
	/// other admins. It only records state and returns the answer; the worker holds the
	/// SchedulerFederationClient that knows how to deliver. Doing I/O here meant the endpoint
	/// could hang on an unreachable, slow or malicious peer, turning any authenticated caller
	/// into a free connection-exhaustion cannon.
	///
	/// Idempotent by event guid: a retried invitation replaces the participant's cores rather
	/// than adding a second set.
	/// </summary>
	public async Task<SchedulerFederationAckDto> ApplyInvite(SchedulerFederationInviteDto invite,
		CancellationToken cancellationToken = default)
	{
		if (invite.EndUtcMs <= invite.StartUtcMs)
			return SchedulerFederationAckDto.Refused("the event's window ends before it starts");

		// An event with no party lines and no feeds would be distributed to nobody and still
		// start streaming at Go, sending "silence" to the void with the operator none the
		// wiser. Such an event can reach a participant through the publisher's periodic
		// schedule re-check (v1.8, presentation finding 5).
		if (invite.PartyLines.Count == 0 && invite.Feeds.Count == 0)
			return SchedulerFederationAckDto.Refused("the event carries no party lines and no feeds");

		var localParticipant = await GetLocalParticipant(cancellationToken);
		if (localParticipant == null)
			return SchedulerFederationAckDto.Refused("this admin has no local scheduler participant configured, so it cannot take part in events");

		var existing = await context.SchedulerEvent
			.Include(e => e.PartyLines)
			.Include(e => e.Participants)
			.FirstOrDefaultAsync(e => e.EventGuid == invite.EventGuid, cancellationToken);

		// An event this admin hosts itself cannot be overwritten by a message claiming to start
		// from somewhere else.
		if (existing != null && !existing.IsRemoteOrigin)
			return SchedulerFederationAckDto.Refused("an event with that id was published by this participant");

		var originParticipant = await ResolvePeerParticipant(invite.OriginParticipant, cancellationToken);
		await context.SaveChangesAsync(cancellationToken);

		if (existing == null)
		{
			var created = new SchedulerEventModel
			{
				EventGuid = invite.EventGuid,
				Name = invite.Name,
				Description = invite.Description,
				OwnerName = invite.OwnerName,
				Status = SchedulerEventStatus.Planned,
				StartUtcMs = invite.StartUtcMs,
				EndUtcMs = invite.EndUtcMs,
				Timezone = invite.Timezone,
				IsRecurring = invite.IsRecurring,
				RecurringEvery = invite.RecurringEvery,
				RecurringUnit = invite.RecurringUnit,
				IsOngoing = invite.IsOngoing,
				Tags = SchedulerEventService.JoinTags(invite.Tags),
				OriginSchedulerParticipantModelId = originParticipant.Id!.Value,
				IsRemoteOrigin = true,
				CreatedAtUtcMs = Now()
			};
			ApplyStreamFormat(created, invite);
			// v1.6: the port slots the event reserves.
			created.ReservedPortSlots = ReservedPortSlotsOf(invite);
			context.SchedulerEvent.Add(created);
			await context.SaveChangesAsync(cancellationToken);

			AddPartyLines(created, invite.PartyLines);

			context.SchedulerEventParticipant.Add(NewEventParticipant(created, originParticipant,
				SchedulerParticipantInviteStatus.Host));
			var own = NewEventParticipant(created, localParticipant,
				SchedulerParticipantInviteStatus.Invited);
			own.CanPublishNonPartyLineAudio = invite.CanPublishNonPartyLineAudio;
			own.CanInviteOthers = invite.CanInviteOthers;
			context.SchedulerEventParticipant.Add(own);

			AddChange(created, SchedulerEventChangeType.Created, originParticipant.Name,
				$"invited by {originParticipant.Name}");

			await context.SaveChangesAsync(cancellationToken);

			// v1.5: remote feeds are wired here; side "B"'s send cores already exist.
			await routing.SyncRemoteFeeds(created, localParticipant, invite.Feeds,
				p => ResolvePeerParticipant(p, cancellationToken), cancellationToken);

			// The whole roster, so this participant also learns the invitees it will never hear
			// from. RosterChanged in ApplyRoster covers an existing event; an invitation is
			// the first roster there is.
			var addedROster = await ApplyRoster(created, localParticipant, invite.Participants, cancellationToken);
			if (addedROster)
				await context.SaveChangesAsync(cancellationToken);
			logger.LogInformation("Scheduler: accepted invitation to event {Guid} ({Name}) from {Participant}",
				created.EventGuid, created.Name, originParticipant.Name);
			signal?.Nudge();
			return SchedulerFederationAckDto.Ok("invitation recorded");
		}

		// Already held: refresh the definition in case the publisher amended it before
		// anyone answered, then acknowledge again. The publisher treats that as success.
		existing.Name = invite.Name;
		existing.Description = invite.Description;
		existing.OwnerName = invite.OwnerName;
		MoveWindow(existing, invite.StartUtcMs, invite.EndUtcMs);
		existing.Timezone = invite.Timezone;
		existing.IsRecurring = invite.IsRecurring;
		existing.RecurringEvery = invite.RecurringEvery;
		existing.RecurringUnit = invite.RecurringUnit;
		existing.IsOngoing = invite.IsOngoing;
		existing.Tags = SchedulerEventService.JoinTags(invite.Tags);
		ApplyStreamFormat(existing, invite);
		if (existing.ReservedPortSlots <= 0)
			existing.ReservedPortSlots = ReservedPortSlotsOf(invite);
		SyncPartyLines(existing, invite.PartyLines);

		var own2 = existing.Participants?.FirstOrDefault(p => p.SchedulerParticipantModelId == localParticipant.Id);
		if (own2 != null)
		{
			own2.CanPublishNonPartyLineAudio = invite.CanPublishNonPartyLineAudio;
			own2.CanInviteOthers = invite.CanInviteOthers;
		}

		await ApplyRoster(existing, localParticipant, invite.Participants, cancellationToken);
		await context.SaveChangesAsync(cancellationToken);

		// v1.5: remote feeds are wired here; side "B"'s send cores already exist.
		// Bindings are rebuilt only when membership changed — see RebuildBindings.
		var feedsChanged = await routing.SyncRemoteFeeds(existing, localParticipant, invite.Feeds,
			p => ResolvePeerParticipant(p, cancellationToken), cancellationToken);
		if (feedsChanged)
			await routing.RebuildBindings(existing, false, cancellationToken);

		return SchedulerFederationAckDto.Ok("invitation already held; definition refreshed");
	}

	// Response

	/// <summary>
	/// Records a participant's response to an invitation this admin sent.
	///
	/// v1.5 supports hybrid termination for feeds: a participant may arrive late, and joining
	/// or leaving the term set is an ordinary bind delta. Its party lines do NOT change
	/// afterwards though — those cores were already distributed on everyone's mesh.
	/// </summary>
	public async Task<SchedulerFederationAckDto> ApplyResponse(SchedulerFederationResponseDto response,
		CancellationToken cancellationToken = default)
	{
		var schedulerEvent = await context.SchedulerEvent
			.Include(e => e.Participants)
			.FirstOrDefaultAsync(e => e.EventGuid == response.EventGuid, cancellationToken);

		if (schedulerEvent == null)
			return SchedulerFederationAckDto.Refused("no such event");

		if (schedulerEvent.IsRemoteOrigin)
			return SchedulerFederationAckDto.Refused("this participant did not publish that event");

		var peerParticipant = await ResolvePeerParticipant(response.RespondingParticipant, cancellationToken);
		await context.SaveChangesAsync(cancellationToken);

		var eventParticipant = await context.SchedulerEventParticipant
			.FirstOrDefaultAsync(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value
				&& s.SchedulerParticipantModelId == peerParticipant.Id!.Value, cancellationToken);

		if (eventParticipant == null)
			return SchedulerFederationAckDto.Refused("that participant was not invited to this event");

		// A removed participant (v1.8) has been taken out deliberately and told so. A
		// redelivered answer (their worker goes around again until every answer lands) must not
		// quietly bring them back into the event, and must not be recorded as an ordinary
		// decline either — it is refused and changes nothing.
		if (eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Removed)
			return SchedulerFederationAckDto.Refused("the host has taken this participant out of the event");

		var previous = eventParticipant.InviteStatus;
		// v1.8 (adversarial review finding #1): who this participant was contributing BEFORE
		// this answer. The mesh the others receive enumerates cores by PeerKey, so this is
		// what proves whether a re-accept actually changed anything. Comparing counts alone
		// let park-then-accept keep the event's cores at 0 and re-push over the live send
		// with no sender having parked.
		var contributedBefore = await DescribeCoresOf(eventParticipant, cancellationToken);

		if (!response.Accepted)
		{
			eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Rejected;
			eventParticipant.RejectReason = Truncate(response.Reason, 256);
			await RemoveCoresOf(eventParticipant, cancellationToken);
			var feedsRemoved = await routing.RemoveFeedsOf(schedulerEvent.Id!.Value, peerParticipant.Id!.Value, cancellationToken);
			if (feedsRemoved)
				await routing.RebuildBindings(schedulerEvent, false, cancellationToken);
			if (feedsRemoved || previous != SchedulerParticipantInviteStatus.Rejected)
				RosterChanged(schedulerEvent);
			if (previous != SchedulerParticipantInviteStatus.Rejected)
			{
				eventParticipant.RespondedAtUtcMs = Now();
				AddChange(schedulerEvent, SchedulerEventChangeType.InviteAnswered, peerParticipant.Name,
					string.IsNullOrWhiteSpace(eventParticipant.RejectReason)
						? $"{peerParticipant.Name} rejected"
						: $"{peerParticipant.Name} rejected: {eventParticipant.RejectReason}");
			}
			// A mesh already distributed still names this participant's cores with it as
			// owner (v1.8: meshes go to joiners live).
			if (contributedBefore.Length > 0)
				RedistributeMesh(schedulerEvent, $"{peerParticipant.Name} withdrew");
			await context.SaveChangesAsync(cancellationToken);
			signal?.Nudge();
			return SchedulerFederationAckDto.Ok("decline recorded");
		}

		if (response.Cores.Count == 0)
			return SchedulerFederationAckDto.Refused("an acceptance must name at least one core");

		// Too late to take part (v1.8 adversarial review finding #2): the response window for
		// the occurrence closes at EndUtc and the host finalises on a timer, so an answer
		// delayed past the end of the event must not be recorded as an acceptance. It still
		// goes into the roster, though: the operator asked for these participants, and a
		// participant that accepted after the end still deserves to be told the op went on
		// without it.
		var tooLate = Now() >= schedulerEvent.EndUtcMs;

		// Side B's routing input (v1.5). Feeds go in BEFORE the core reconciliation below so
		// the "did anything relevant change" comparison sees them: a re-accept that moved a
		// return port has to reconnect on the host too, not only on the participant's own
		// side. At its own window (which, over federation, is everyone's), not at Go, which
		// an ordinary participant never receives.
		bool feedsChanged = false;
		if (!tooLate)
		{
			var (feedsError, changed) = await routing.ReplaceFeedsOf(schedulerEvent, eventParticipant, response.Feeds, cancellationToken);
			feedsChanged = changed;
			if (feedsError != null)
				return SchedulerFederationAckDto.Refused(feedsError);
			if (feedsChanged)
				await routing.RebuildBindings(schedulerEvent, false, cancellationToken);
		}

		eventParticipant.InviteStatus = tooLate
			? SchedulerParticipantInviteStatus.AcceptedTooLate
			: SchedulerParticipantInviteStatus.Accepted;
		// v1.8 (adversarial review finding #1): an Accepted participant keeps no push error.
		// http.ts shows LastError on Accepted rows, so a stale "not reachable..." left by an
		// earlier failure stayed visible under an acceptance that had since succeeded.
		eventParticipant.LastError = null;
		if (previous != eventParticipant.InviteStatus)
			eventParticipant.RespondedAtUtcMs = Now();
		if (feedsChanged || previous != eventParticipant.InviteStatus)
			RosterChanged(schedulerEvent);

		// Cores are replaced wholesale: each instance may hold concurrent modules that must be
		// re-laid-out together (UpdateInProgress), not patched one at a time.
		//
		// v1.8 (adversarial review finding #1): the replacement is triggered only when the
		// contribution actually changes — a re-accept repeating the same cores must not delete
		// already-pushed cores (PushState back to Pending) and re-run an idempotent-but-
		// disruptive UpdateInProgress. Set comparison of the semantic core data: PeerIndex is
		// left out deliberately, because a removed holder's slot is not renumbered.
		var coresChanged = tooLate
			|| DescribeCores(response.Cores) != contributedBefore;

		if (coresChanged)
			await RemoveCoresOf(eventParticipant, cancellationToken);

		if (!tooLate && coresChanged)
		{
			// v1.6: peer indexes are STABLE numbers (never the list position) so a displayed
			// "P3" never silently becomes a different post when somebody ahead leaves. The new
			// holder takes the lowest number not used by the rest; numbers survive removals,
			// UpdatePeersAsync advertises them as PeerList indexes and this admin's own routing
			// uses the same number.
			var usedIndexes = await context.SchedulerEventCore
				.Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value
					&& c.SchedulerEventParticipantModelId != eventParticipant.Id!.Value)
				.Select(c => c.PeerIndex)
				.ToListAsync(cancellationToken);
			foreach (var core in response.Cores)
			{
				var peerIndex = SchedulerPeerIndexAllocator.NextFree(usedIndexes);
				usedIndexes.Add(peerIndex);

				context.SchedulerEventCore.Add(new SchedulerEventCoreModel
				{
					SchedulerEventModelId = schedulerEvent.Id!.Value,
					SchedulerEventParticipantModelId = eventParticipant.Id!.Value,
					SchedulerSiteModelId = null,
					AtherInstanceModelId = null,
					PeerKey = core.PeerKey,
					DisplayName = core.DisplayName,
					AudioIpAddress = core.AudioIpAddress,
					PortBase = core.PortBase,
					PeerIndex = peerIndex,
					PushState = SchedulerCorePushState.Pending
				});
			}

			await context.SaveChangesAsync(cancellationToken);

			// v1.8: this participant's contribution is part of the mesh that other pushed
			// modules already have — they must learn the address just given.
			RedistributeMesh(schedulerEvent, $"{peerParticipant.Name} {(contributedBefore.Length == 0 ? "joined" : "changed its sites")}");
		}

		if (previous != eventParticipant.InviteStatus)
			AddChange(schedulerEvent, SchedulerEventChangeType.InviteAnswered, peerParticipant.Name,
				tooLate
					? $"{peerParticipant.Name} accepted after the event was over"
					: $"{peerParticipant.Name} accepted with {response.Cores.Count} core(s)");

		await context.SaveChangesAsync(cancellationToken);

		if (tooLate)
		{
			logger.LogWarning("Scheduler: {Participant} accepted event {Guid} after it ended, so it does not take part in this occurrence",
				peerParticipant.Name, schedulerEvent.EventGuid);
			return SchedulerFederationAckDto.AnsweredTooLate(
				"accepted, but the event is already over, so this participant is not taking part in this occurrence");
		}

		signal?.Nudge();
		return SchedulerFederationAckDto.Ok("acceptance recorded");
	}

	private static void FeedsChanged(SchedulerEventModel schedulerEvent)
	{
		schedulerEvent.ScheduleVersion++;
	}

	internal static void RosterChanged(SchedulerEventModel schedulerEvent)
	{
		schedulerEvent.ScheduleVersion++;
	}

	private static string? Truncate(string? text, int length)
	{
		return string.IsNullOrWhiteSpace(text) ? null : text.Trim()[..Math.Min(length, text.Trim().Length)];
	}

	// Mesh

	/// <summary>
	/// Records the fully resolved mesh a publisher distributes. Cores this admin has already
	/// pushed to a local module keep their row and are updated in place; all others are
	/// replaced by the mesh's and marked Pending for this admin's own worker. When the mesh
	/// differs from the one held, the pushed cores are re-pushed.
	/// </summary>
	public async Task<SchedulerFederationAckDto> ApplyMesh(SchedulerFederationMeshDto mesh,
		CancellationToken cancellationToken = default)
	{
		var schedulerEvent = await context.SchedulerEvent
			.Include(e => e.Cores)
			.FirstOrDefaultAsync(e => e.EventGuid == mesh.EventGuid, cancellationToken);

		if (schedulerEvent == null)
			return SchedulerFederationAckDto.Refused("no such event");

		if (!schedulerEvent.IsRemoteOrigin)
			return SchedulerFederationAckDto.Refused("this participant published that event");

		var localParticipant = await GetLocalParticipant(cancellationToken);
		if (localParticipant == null)
			return SchedulerFederationAckDto.Refused("this admin has no local scheduler participant configured");

		var eventParticipant = await context.SchedulerEventParticipant
			.FirstOrDefaultAsync(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value
				&& s.SchedulerParticipantModelId == localParticipant.Id!.Value, cancellationToken);

		if (eventParticipant == null)
			return SchedulerFederationAckDto.Refused("this participant is not part of that event");

		// Whether the mesh differs from the one held: key, peer index and address of every core.
		var heldMesh = await context.SchedulerEventCore
			.Where(core => core.SchedulerEventModelId == schedulerEvent.Id!.Value)
			.Select(core => core.PeerKey + "#" + core.PeerIndex + "@" + core.AudioIpAddress + ":" + core.PortBase)
			.ToListAsync(cancellationToken);
		heldMesh.Sort(StringComparer.Ordinal);
		var incomingMesh = mesh.Cores
			.Select(core => core.PeerKey + "#" + core.PeerIndex + "@" + core.AudioIpAddress + ":" + core.PortBase)
			.ToList();
		incomingMesh.Sort(StringComparer.Ordinal);
		var meshChanged = !heldMesh.SequenceEqual(incomingMesh, StringComparer.Ordinal);

		var pushedCores = await context.SchedulerEventCore
			.Where(core => core.SchedulerEventModelId == schedulerEvent.Id!.Value
				&& core.AtherInstanceModelId != null)
			.ToListAsync(cancellationToken);
		var pushedByKey = pushedCores.ToDictionary(core => core.PeerKey, StringComparer.Ordinal);

		var unpushedCores = await context.SchedulerEventCore
			.Where(core => core.SchedulerEventModelId == schedulerEvent.Id!.Value
				&& core.AtherInstanceModelId == null)
			.ToListAsync(cancellationToken);
		context.SchedulerEventCore.RemoveRange(unpushedCores);

		foreach (var core in mesh.Cores)
		{
			if (pushedByKey.TryGetValue(core.PeerKey, out var pushed))
			{
				pushed.PeerIndex = core.PeerIndex;
				pushed.DisplayName = core.DisplayName;
				pushed.AudioIpAddress = core.AudioIpAddress;
				pushed.PortBase = core.PortBase;
				continue;
			}

			context.SchedulerEventCore.Add(new SchedulerEventCoreModel
			{
				SchedulerEventModelId = schedulerEvent.Id!.Value,
				SchedulerEventParticipantModelId = eventParticipant.Id!.Value,
				SchedulerSiteModelId = null,
				AtherInstanceModelId = null,
				PeerKey = core.PeerKey,
				DisplayName = core.DisplayName,
				AudioIpAddress = core.AudioIpAddress,
				PortBase = core.PortBase,
				// Must match what every other holder assigned from the same numbers
				// (UpdatePeersAsync and SchedulerRouting both trust it).
				PeerIndex = core.PeerIndex,
				PushState = SchedulerCorePushState.Pending
			});
		}

		schedulerEvent.MeshFrozenAtUtcMs = mesh.FrozenAtUtcMs;

		// The window the publisher actually transmits at, which over federation is "shortly
		// after the event was created everywhere", not the scheduled start. A mesh repeating
		// the window already held changes nothing here.
		MoveWindow(schedulerEvent, mesh.StartUtcMs, mesh.EndUtcMs);

		// The roster travels with the mesh on purpose (v1.8 adversarial review finding #7):
		// an invitation is only sent fire-and-forget and can fail, and a participant that
		// received the mesh without its roster would wire no return routes and hold an empty
		// invitee list.
		await ApplyRoster(schedulerEvent, localParticipant, mesh.Participants, cancellationToken);

		if (meshChanged)
			foreach (var core in pushedCores.Where(c => c.PushState == SchedulerCorePushState.Prepared))
				core.PushState = SchedulerCorePushState.Pending;

		await context.SaveChangesAsync(cancellationToken);

		logger.LogInformation("Scheduler: event {Guid} mesh recorded with {Count} core(s){Changed}",
			schedulerEvent.EventGuid, mesh.Cores.Count,
			meshChanged ? ", participants changed so local cores will be re-pushed" : " (unchanged)");
		signal?.Nudge();
		return SchedulerFederationAckDto.Ok("mesh recorded");
	}

	/// <summary>
	/// The publisher restating the event's definition (v1.8, presentation finding 3): its
	/// feeds, its roster and its window. Not every participant accepts at once, so the roster
	/// grows as the remaining participants answer, and this is how the others learn of it.
	///
	/// When the window changes, a change is recorded, the local cores are checked for port
	/// clashes and the worker is woken to rebuild the dependent instances.
	/// </summary>
	public async Task<SchedulerFederationAckDto> ApplySchedule(SchedulerFederationScheduleDto schedule,
		CancellationToken cancellationToken = default)
	{
		if (schedule.EndUtcMs <= schedule.StartUtcMs)
			return SchedulerFederationAckDto.Refused("the event's window ends before it starts");

		var schedulerEvent = await context.SchedulerEvent
			.FirstOrDefaultAsync(e => e.EventGuid == schedule.EventGuid, cancellationToken);

		if (schedulerEvent == null)
			return SchedulerFederationAckDto.Refused("no such event");

		if (!schedulerEvent.IsRemoteOrigin)
			return SchedulerFederationAckDto.Refused("this participant published that event");

		// Resource routing, again incremental (v1.5): adding a site changes everyone's peer
		// set without the publisher restating an invitation, so the feeds this participant now
		// owns are wired here too, and only when something actually changed.
		var localParticipant = await GetLocalParticipant(cancellationToken);
		if (schedule.Feeds != null && localParticipant != null
				&& await routing.SyncRemoteFeeds(schedulerEvent, localParticipant, schedule.Feeds,
					p => ResolvePeerParticipant(p, cancellationToken), cancellationToken))
		{
			await routing.RebuildBindings(schedulerEvent, false, cancellationToken);
			signal?.Nudge();
		}

		var changed = localParticipant != null
			&& await ApplyRoster(schedulerEvent, localParticipant, schedule.Participants, cancellationToken);

		var oldStartUtcMs = schedulerEvent.StartUtcMs;
		if (!MoveWindow(schedulerEvent, schedule.StartUtcMs, schedule.EndUtcMs))
		{
			// The roster may have changed above; the window is the same.
			if (changed)
			{
				await context.SaveChangesAsync(cancellationToken);
				return SchedulerFederationAckDto.Ok("participants recorded");
			}
			return SchedulerFederationAckDto.Ok("window already held");
		}

		AddChange(schedulerEvent, oldStartUtcMs == schedule.StartUtcMs
				? SchedulerEventChangeType.EndTimeChanged : SchedulerEventChangeType.Rescheduled,
			schedule.OriginParticipant.Name, "window restated by the publisher");
		await NotePortClash(schedulerEvent, cancellationToken);
		await context.SaveChangesAsync(cancellationToken);
		signal?.Nudge();

		return SchedulerFederationAckDto.Ok("window recorded");
	}

	public async Task<SchedulerFederationAckDto> ApplyAcknowledge(SchedulerFederationAcknowledgeDto acknowledge,
		CancellationToken cancellationToken = default)
	{
		var (schedulerEvent, eventParticipant, error) = await HostedEventParticipant(
			acknowledge.EventGuid, acknowledge.Participant, cancellationToken);
		if (error != null)
			return SchedulerFederationAckDto.Refused(error);

		if (!eventParticipant!.Acknowledged)
		{
			eventParticipant.Acknowledged = true;
			eventParticipant.AcknowledgedAtUtcMs = Now();
			await context.SaveChangesAsync(cancellationToken);
		}
		return SchedulerFederationAckDto.Ok("acknowledgement recorded");
	}

	/// <summary>
	/// "Invite somebody else to this event" arriving from a participant (v1.6, finding #5):
	/// validated and handed to InviteParticipant. Only a participant the host allowed to
	/// invite others, and that is still invited or has accepted, may do this.
	/// </summary>
	public async Task<SchedulerFederationAckDto> ApplyRequestInvite(SchedulerFederationRequestInviteDto request,
		CancellationToken cancellationToken = default)
	{
		var (schedulerEvent, eventParticipant, error) = await HostedEventParticipant(
			request.EventGuid, request.RequestingParticipant, cancellationToken);
		if (error != null)
			return SchedulerFederationAckDto.Refused(error);

		if (!eventParticipant!.CanInviteOthers
			|| (eventParticipant.InviteStatus != SchedulerParticipantInviteStatus.Accepted
				&& eventParticipant.InviteStatus != SchedulerParticipantInviteStatus.Invited))
			return SchedulerFederationAckDto.Refused("this participant may not invite others to the event");

		if (events is null)
			return SchedulerFederationAckDto.Refused("this admin cannot send invitations right now");

		var result = await events.InviteParticipant(schedulerEvent!.Id!.Value,
			new SchedulerInviteInputDto { BaseUrl = request.TargetBaseUrl }, cancellationToken);
		if (!result.Success)
			return SchedulerFederationAckDto.Refused(result.Message);

		AddChange(schedulerEvent, SchedulerEventChangeType.ParticipantInvited,
			request.RequestingParticipant.Name, $"{request.RequestingParticipant.Name} invited {request.TargetBaseUrl}");
		await context.SaveChangesAsync(cancellationToken);
		return SchedulerFederationAckDto.Ok("invitation queued");
	}

	/// <summary>The event both ends hold (v1.5), with the calling participant resolved.</summary>
	private async Task<(SchedulerEventModel? schedulerEvent, SchedulerEventParticipantModel? eventParticipant, string? error)>
		HostedEventParticipant(string eventGuid,
			SchedulerFederationParticipantDto participant, CancellationToken cancellationToken)
	{
		var schedulerEvent = await context.SchedulerEvent
			.FirstOrDefaultAsync(e => e.EventGuid == eventGuid, cancellationToken);
		if (schedulerEvent == null)
			return (null, null, "no such event");
		if (schedulerEvent.IsRemoteOrigin)
			return (null, null, "this participant did not publish that event");

		var peerParticipant = await ResolvePeerParticipant(participant, cancellationToken);
		await context.SaveChangesAsync(cancellationToken);

		var eventParticipant = await context.SchedulerEventParticipant
			.FirstOrDefaultAsync(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value
				&& s.SchedulerParticipantModelId == peerParticipant.Id!.Value, cancellationToken);
		return eventParticipant == null
			? (null, null, "that participant was not invited to this event")
			: (schedulerEvent, eventParticipant, null);
	}

	/// <summary>
	/// Takes an event out of the diary (v1.8, presentation finding 11) when its publisher
	/// cancels it. Only the event's origin may do so: the sender's address must match the
	/// origin participant recorded for the event.
	/// </summary>
	public async Task<SchedulerFederationAckDto> ApplyCancel(SchedulerFederationCancelDto cancel,
		CancellationToken cancellationToken = default)
	{
		var schedulerEvent = await context.SchedulerEvent
			.FirstOrDefaultAsync(e => e.EventGuid == cancel.EventGuid, cancellationToken);

		if (schedulerEvent == null)
			return SchedulerFederationAckDto.Ok("no such event");

		if (!schedulerEvent.IsRemoteOrigin)
			return SchedulerFederationAckDto.Refused("this participant published that event");

		var originParticipant = await context.SchedulerParticipant
			.FirstOrDefaultAsync(participant => participant.Id == schedulerEvent.OriginSchedulerParticipantModelId, cancellationToken);
		var originAddress = originParticipant?.BaseUrl;
		if (originAddress != null && !string.Equals(originAddress.TrimEnd('/'),
				cancel.OriginParticipant.BaseUrl.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
			return SchedulerFederationAckDto.Refused("only the participant that published the event can cancel it");

		if (schedulerEvent.Status == SchedulerEventStatus.Cancelled || schedulerEvent.HostCancelledAtUtcMs != null)
			return SchedulerFederationAckDto.Ok("already cancelled");

		// A removal (v1.8): the operator at the publisher took this participant out. That
		// decision is already made, so nobody here is asked; the event is cancelled with the
		// removal recorded as its resolution.
		if (cancel.Removed)
		{
			var reason = cancel.Reason ?? "taken out of the event by the host";
			schedulerEvent.Status = SchedulerEventStatus.Cancelled;
			schedulerEvent.HostCancelledAtUtcMs = Now();
			schedulerEvent.HostCancelReason = reason;
			schedulerEvent.HostCancelResolution = SchedulerHostCancelResolution.Left;
			AddChange(schedulerEvent, SchedulerEventChangeType.Cancelled, cancel.OriginParticipant.Name,
				$"removed from the event by the host: {reason}");
			await context.SaveChangesAsync(cancellationToken);

			signal?.Nudge();
			logger.LogInformation("Scheduler: event {Guid}: the host took this participant out of it",
				schedulerEvent.EventGuid);
			return SchedulerFederationAckDto.Ok("removal recorded");
		}

		// Who "this participant" is is resolved AFTER the removal branch (v1.8 adversarial
		// review finding #5): an admin with no local participant at all must still be able to
		// record the cancellation.
		var localParticipant = await GetLocalParticipant(cancellationToken);
		var eventParticipant = localParticipant == null ? null : await context.SchedulerEventParticipant
			.FirstOrDefaultAsync(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value
				&& s.SchedulerParticipantModelId == localParticipant.Id!.Value, cancellationToken);

		var reason2 = cancel.Reason ?? "cancelled by the publisher";

		// An accepted participant must not have its own modules torn down automatically
		// (v1.8, adversarial review finding #4): that would silence an actively streaming
		// event. The event is recorded as publisher-cancelled while this admin keeps running,
		// and the operator is asked what to do. A participant that has not accepted simply
		// cancels.
		if (eventParticipant != null
			&& eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Accepted
			&& schedulerEvent.Status != SchedulerEventStatus.Completed)
		{
			schedulerEvent.HostCancelledAtUtcMs = Now();
			schedulerEvent.HostCancelReason = reason2;
			schedulerEvent.HostCancelResolution = SchedulerHostCancelResolution.Pending;
			AddChange(schedulerEvent, SchedulerEventChangeType.Cancelled, cancel.OriginParticipant.Name,
				$"the publisher cancelled it: {reason2}; still running here until answered");
			await context.SaveChangesAsync(cancellationToken);

			logger.LogInformation("Scheduler: event {Guid} cancelled by its publisher; this participant accepted it, so it keeps running until the operator answers",
				schedulerEvent.EventGuid);
			return SchedulerFederationAckDto.Ok("cancellation recorded; the operator will be asked");
		}

		schedulerEvent.Status = SchedulerEventStatus.Cancelled;
		AddChange(schedulerEvent, SchedulerEventChangeType.Cancelled, cancel.OriginParticipant.Name, reason2);
		await context.SaveChangesAsync(cancellationToken);

		signal?.Nudge();
		logger.LogInformation("Scheduler: event {Guid} cancelled by its publisher", schedulerEvent.EventGuid);
		return SchedulerFederationAckDto.Ok("cancellation recorded");
	}

	// Helpers

	private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

	/// <summary>
	/// Moves the event's window on a time the publisher has vouched for (v1.6): a restated
	/// schedule or a finalisation, always carrying the origin. Returns whether anything
	/// changed, because a restatement that repeats the same window must not bump
	/// ScheduleVersion and must not be reported as a move.
	/// </summary>
	private static bool MoveWindow(SchedulerEventModel schedulerEvent, long startUtcMs, long endUtcMs)
	{
		if (schedulerEvent.StartUtcMs == startUtcMs && schedulerEvent.EndUtcMs == endUtcMs)
			return false;
		schedulerEvent.StartUtcMs = startUtcMs;
		schedulerEvent.EndUtcMs = endUtcMs;
		schedulerEvent.ScheduleVersion++;
		return true;
	}

	/// <summary>
	/// Checks whether THIS admin's event ports still fit against the others' after the
	/// publisher changed the window (v1.8, data-integrity finding 1): an operator at the
	/// receiving end must learn that their events clash, and cheaply so. Compares ports
	/// already committed on this host; flags every core of this event that has a local
	/// module and clashes, but never moves anything on its own.
	/// </summary>
	private async Task NotePortClash(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
	{
		if (events is null)
			return;
		var blockSize = SchedulerPortMath.BlockSize(schedulerEvent.ReservedPortSlots);
		var ownCores = await context.SchedulerEventCore
			.Where(c => c.SchedulerEventModelId == schedulerEvent.Id && c.AtherInstanceModelId != null)
			.ToListAsync(cancellationToken);
		foreach (var own in ownCores)
		{
			var held = await events.HeldPortBlocks(own.AtherInstanceModelId!.Value, schedulerEvent, cancellationToken);
			foreach (var other in held)
				if (SchedulerPortMath.BlocksOverlap(own.PortBase, blockSize, other.Block.PortBase, other.Block.Size))
				{
					own.LastError = $"its new window puts this core's ports {own.PortBase}-{own.PortBase + blockSize - 1} up against '{other.ForEvent}'";
					logger.LogWarning("Scheduler: event {Guid} was moved by its publisher onto ports core {Core} is already using for '{Other}'",
						schedulerEvent.EventGuid, own.DisplayName, other.ForEvent);
					break;
				}
		}
	}

	/// <summary>
	/// Applies the participant roster a publisher sent (v1.6). Returns whether anything the
	/// participant should act on changed, so the restated-schedule message does not ask the
	/// worker to look at an event that is already right.
	///
	/// Invited and accepted entries are added or updated; a participant other than the host
	/// and this admin that the roster no longer lists is removed.
	/// </summary>
	private async Task<bool> ApplyRoster(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant,
		List<SchedulerFederationRosterEntryDto>? roster, CancellationToken cancellationToken)
	{
		if (roster is null)
			return false;

		var rows = await context.SchedulerEventParticipant
			.Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value)
			.ToListAsync(cancellationToken);
		// Who publishes this event is taken from the event itself, never matched by name: a
		// peer must not be able to squat the host's place in the roster, whatever name it
		// advertises (peer-federation-v1.md, "Identity").
		var hostId = schedulerEvent.OriginSchedulerParticipantModelId;
		// One entry is "this admin" (v1.7 adversarial review finding #1): a peer
		// sometimes learns this admin's own participant under a DIFFERENT id and
		// BaseUrl (its configured URL can differ from the requesting URL), and
		// would otherwise resolve it as a separate participant, add a duplicate
		// SchedulerEventParticipant and push cores back at itself. Address matching
		// catches that.
		var localAddress = NormaliseBaseUrl(localParticipant.BaseUrl);

		// Accepted and Invited entries only: Rejected and Removed ones are already resolved,
		// which also keeps a stale roster from resurrecting a participant the operator removed
		// (the guard that ApplyResponse already applies to its own callback).
		var changed = false;
		var listed = new HashSet<long>();
		foreach (var entry in roster)
		{
			if (entry.Status != SchedulerParticipantInviteStatus.Accepted
				&& entry.Status != SchedulerParticipantInviteStatus.Invited)
				continue;
			// Without a base URL an invitation cannot be addressed (SchedulerFederationClient
			// always has the target's), so there is nothing to record.
			if (string.IsNullOrWhiteSpace(entry.Participant.BaseUrl)
				|| NormaliseBaseUrl(entry.Participant.BaseUrl) == localAddress)
				continue;
			// ResolvePeerParticipant refreshes the advertised name and completes an AdminId
			// that was discovered but never recorded.
			var participant = await ResolvePeerParticipant(entry.Participant, cancellationToken);
			if (participant.Id == null)
				await context.SaveChangesAsync(cancellationToken);
			var participantId = participant.Id!.Value;
			if (participant.IsLocal || participantId == hostId)
				continue;
			listed.Add(participantId);

			var row = rows.FirstOrDefault(s => s.SchedulerParticipantModelId == participantId);
			if (row == null)
			{
				context.SchedulerEventParticipant.Add(NewEventParticipant(schedulerEvent, participant, entry.Status));
				changed = true;
			}
			else if (row.InviteStatus != entry.Status)
			{
				row.InviteStatus = entry.Status;
				changed = true;
			}
		}

		// A participant (other than ourselves, and other than the host) that the publisher
		// no longer lists was removed.
		var removed = rows
			.Where(s => s.SchedulerParticipantModelId != hostId
				&& s.SchedulerParticipantModelId != localParticipant.Id
				&& !listed.Contains(s.SchedulerParticipantModelId))
			.ToList();
		if (removed.Count > 0)
		{
			context.SchedulerEventParticipant.RemoveRange(removed);
			changed = true;
		}

		return changed;
	}

	private SchedulerEventParticipantModel NewEventParticipant(SchedulerEventModel schedulerEvent,
		SchedulerParticipantModel participant, SchedulerParticipantInviteStatus status)
	{
		return new SchedulerEventParticipantModel
		{
			SchedulerEventModelId = schedulerEvent.Id!.Value,
			SchedulerParticipantModelId = participant.Id!.Value,
			InviteStatus = status,
			RespondedAtUtcMs = status != SchedulerParticipantInviteStatus.Host ? null : Now()
		};
	}

	private void AddPartyLines(SchedulerEventModel schedulerEvent, IEnumerable<SchedulerFederationPartyLineDto> partyLines)
	{
		foreach (var partyLine in partyLines)
			context.SchedulerEventPartyLine.Add(new SchedulerEventPartyLineModel
			{
				SchedulerEventModelId = schedulerEvent.Id!.Value,
				PartyLineKey = partyLine.PartyLineKey,
				Label = partyLine.Label,
				Page = partyLine.Page,
				OrderIndex = partyLine.OrderIndex,
				// v1.6 port slot (see PortSlot on the model): fixed at create, survives every
				// later reorder. A pre-v1.6 publisher sends none and the line's own
				// OrderIndex is then used (legacy event).
				PortSlot = partyLine.PortSlot ?? partyLine.OrderIndex
			});
	}

	/// <summary>
	/// The number of label slots reserved for this event (v1.6): what the publisher sent,
	/// or — for an invitation from a pre-v1.6 admin, which says nothing — what its party
	/// lines and feeds account for.
	/// </summary>
	private static int ReservedPortSlotsOf(SchedulerFederationInviteDto invite)
	{
		if (invite.ReservedPortSlots is > 0)
			return invite.ReservedPortSlots.Value;
		return SchedulerPortMath.ReserveSlots(invite.PartyLines.Count + invite.Feeds.Count);
	}

	private void SyncPartyLines(SchedulerEventModel schedulerEvent, List<SchedulerFederationPartyLineDto> partyLines)
	{
		// Hidden summary labels (v1.6 finding #4) are not part of the common definition and
		// must survive a resync by the message that follows every invite.
		var existingLines = schedulerEvent.PartyLines?
			.Where(p => !p.Hidden)
			.ToList() ?? [];
		var incomingByKey = partyLines.ToDictionary(p => p.PartyLineKey, StringComparer.Ordinal);

		foreach (var existing in existingLines)
		{
			if (incomingByKey.TryGetValue(existing.PartyLineKey, out var incoming))
			{
				existing.Label = incoming.Label;
				existing.Page = incoming.Page;
				existing.OrderIndex = incoming.OrderIndex;
				// A pre-v1.6 publisher sends no slot: the order index is used.
				existing.PortSlot = incoming.PortSlot ?? incoming.OrderIndex;
				incomingByKey.Remove(existing.PartyLineKey);
			}
			else
			{
				// This event's core bindings addressed by the line's key go with it.
				context.SchedulerEventResourceBinding.RemoveRange(context.SchedulerEventResourceBinding
					.Where(b => b.PartyLineKey == existing.PartyLineKey
						&& b.SchedulerEventCoreModelId != null
						&& context.SchedulerEventCore.Any(c => c.Id == b.SchedulerEventCoreModelId
							&& c.SchedulerEventModelId == schedulerEvent.Id!.Value)));
				context.SchedulerEventPartyLine.Remove(existing);
			}
		}

		AddPartyLines(schedulerEvent, incomingByKey.Values);
	}

	private async Task RemoveCoresOf(SchedulerEventParticipantModel eventParticipant, CancellationToken cancellationToken)
	{
		var cores = await context.SchedulerEventCore
			.Where(core => core.SchedulerEventParticipantModelId == eventParticipant.Id!.Value)
			.ToListAsync(cancellationToken);
		context.SchedulerEventCore.RemoveRange(cores);
	}

	/// <summary>
	/// Semantic content of one participant's contribution (v1.8 adversarial review finding
	/// #1), order-independent, as compared by ApplyResponse. PeerIndex is deliberately not
	/// part of it: a removed holder leaves its number unused (SchedulerPeerIndexAllocator),
	/// so renumbering survivors is not a content change.
	/// </summary>
	private async Task<string> DescribeCoresOf(SchedulerEventParticipantModel eventParticipant, CancellationToken cancellationToken)
	{
		var cores = await context.SchedulerEventCore
			.Where(core => core.SchedulerEventParticipantModelId == eventParticipant.Id!.Value)
			.Select(core => core.PeerKey + "@" + core.AudioIpAddress + ":" + core.PortBase + "|" + core.DisplayName)
			.ToListAsync(cancellationToken);
		cores.Sort(StringComparer.Ordinal);
		return string.Join(",", cores);
	}

	private static string DescribeCores(IEnumerable<SchedulerFederationCoreDto> cores)
	{
		return string.Join(",", cores
			.Select(core => core.PeerKey + "@" + core.AudioIpAddress + ":" + core.PortBase + "|" + core.DisplayName)
			.OrderBy(c => c, StringComparer.Ordinal));
	}

	/// <summary>
	/// Marks this admin's pushed cores of an event for re-pushing (v1.8) when a participant's
	/// contribution changed after the mesh had been distributed: every pushed module holds an
	/// address list that no longer matches. Before the mesh was distributed there is nothing
	/// to correct.
	/// </summary>
	private void RedistributeMesh(SchedulerEventModel schedulerEvent, string reason)
	{
		if (schedulerEvent.MeshFrozenAtUtcMs is null)
			return;
		schedulerEvent.MeshFrozenAtUtcMs = null;
		foreach (var core in context.SchedulerEventCore
			.Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value
				&& c.AtherInstanceModelId != null
				&& c.PushState == SchedulerCorePushState.Prepared))
			core.PushState = SchedulerCorePushState.Pending;
		logger.LogInformation("Scheduler: event {Guid} participants changed ({Reason}), the mesh will be distributed again and local cores re-pushed",
			schedulerEvent.EventGuid, reason);
	}

	private void AddChange(SchedulerEventModel schedulerEvent, SchedulerEventChangeType type, string userName, string note)
	{
		context.SchedulerEventChange.Add(new SchedulerEventChangeModel
		{
			SchedulerEventModelId = schedulerEvent.Id!.Value,
			ChangeType = type,
			UserName = userName,
			AtUtcMs = Now(),
			Note = note
		});
	}

	/// <summary>
	/// Canonical form of a peer's base URL for address matching (v1.7): no trailing
	/// slash, case-folded. Port is already part of the string, so two participants on
	/// the same machine remain distinct.
	/// </summary>
	internal static string? NormaliseBaseUrl(string? baseUrl)
		=> baseUrl?.Trim().TrimEnd('/').ToLowerInvariant();

    /// <summary>
    /// Takes in a change a participant of an event hosted here asks for.
    /// Only a participant <i>that accepted the event</i> may ask, a locked event takes nothing but
    /// a party line request, and the rest is carried out by <see cref="SchedulerEventService"/>
    /// exactly as an administrator's own request goes through it.
    /// </summary>
    public async Task<SchedulerFederationAckDto> ApplyRequestChange(
        SchedulerFederationRequestChangeDto request, CancellationToken cancellationToken = default)
    {
        var (schedulerEvent, requester, refusal) = await this.HostedEventParticipant(
            request.EventGuid, request.RequestingParticipant, cancellationToken);

        if (refusal is not null)
            return SchedulerFederationAckDto.Refused(refusal);

        if (requester!.InviteStatus != SchedulerParticipantInviteStatus.Accepted)
            return SchedulerFederationAckDto.Refused("only a participant that accepted can change the event");

        // A locked event still takes a party line request; anything else is refused.
        if (request.Kind != SchedulerFederationChangeKind.PartyLine && schedulerEvent!.IsLocked)
            return SchedulerFederationAckDto.Refused(
                "the event admin has locked this event, so only it can change that");

        if (this.events is null)
            return SchedulerFederationAckDto.Refused("this admin cannot change events right now");

        // The requester's name as recorded here, else the name it gave.
        var participant = await this.context.SchedulerParticipant
            .FirstOrDefaultAsync(p => p.Id == requester.SchedulerParticipantModelId, cancellationToken);

        string actor = participant?.Name ?? request.RequestingParticipant.Name;

        var result = request.Kind switch
        {
            SchedulerFederationChangeKind.Rename => await this.events.Rename(
                schedulerEvent!.Id!.Value, request.Name ?? schedulerEvent.Name, request.Description,
                actor, cancellationToken),

            SchedulerFederationChangeKind.EndTime when request.EndUtcMs is { } end =>
                await this.events.Reschedule(
                    schedulerEvent!.Id!.Value, schedulerEvent.StartUtcMs, end, cancellationToken),

            // The base URL to invite, allowed to publish audio outside the party lines.
            SchedulerFederationChangeKind.Invite when !string.IsNullOrWhiteSpace(request.TargetBaseUrl) =>
                await this.events.InviteParticipant(
                    schedulerEvent!.Id!.Value,
                    new SchedulerInviteInputDto
                    {
                        BaseUrl = request.TargetBaseUrl,
                        CanPublishNonPartyLineAudio = true
                    },
                    cancellationToken),

            SchedulerFederationChangeKind.PartyLine =>
                await this.events.AddPartyLine(
                    schedulerEvent!.Id!.Value, request.PartyLineLabel, request.PartyLinePage,
                    actor, cancellationToken),

            _ => SchedulerEventResult.Fail("the request is missing what to change")
        };

        if (!result.Success)
            return SchedulerFederationAckDto.Refused(result.Message);

        this.logger.LogInformation(
            "Scheduler: event {Guid}: applied a {Kind} change asked for by {Participant}",
            schedulerEvent!.EventGuid, request.Kind, actor);

        return SchedulerFederationAckDto.Ok("change applied");
    }

    /// <summary>
    /// Takes in that the event's administrator has changed.
    /// </summary>
    public async Task<SchedulerFederationAckDto> ApplyAdministratorChanged(
        SchedulerFederationAdministratorChangedDto changed, CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await this.context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.EventGuid == changed.EventGuid, cancellationToken);

        if (schedulerEvent is null)
            return SchedulerFederationAckDto.Ok("no such event");

        var local = await this.GetLocalParticipant(cancellationToken);

        if (!schedulerEvent.IsRemoteOrigin)
            return SchedulerAdministration.Normalize(local?.BaseUrl)
                == SchedulerAdministration.Normalize(changed.NewAdministrator.BaseUrl)
                    ? SchedulerFederationAckDto.Ok("already the event admin")
                    : SchedulerFederationAckDto.Refused("this participant is the event admin");

        // Unless the new administrator is already the one on record, only the administrator this
        // event knows may name a successor.
        var origin = await this.context.SchedulerParticipant
            .FirstOrDefaultAsync(p => p.Id == schedulerEvent.OriginSchedulerParticipantModelId, cancellationToken);

        if (SchedulerAdministration.Normalize(origin?.BaseUrl)
            != SchedulerAdministration.Normalize(changed.NewAdministrator.BaseUrl))
        {
            var refusal = await this.NotFromAdministrator(schedulerEvent, changed.FormerAdministrator,
                cancellationToken);

            if (refusal is not null)
                return refusal;

            await this.ResolvePeerParticipant(changed.NewAdministrator, cancellationToken);

            await this.context.SaveChangesAsync(cancellationToken);

            if (!await SchedulerAdministration.Adopt(
                    this.context, schedulerEvent, changed.NewAdministrator, cancellationToken))
                return SchedulerFederationAckDto.Refused("the new event admin is not a participant here");

            this.logger.LogInformation(
                "Scheduler: event {Guid}: {Former} handed the event to {New}", schedulerEvent.EventGuid,
                changed.FormerAdministrator.Name, changed.NewAdministrator.Name);
        }

        // What the administrator did on the way over, kept in this participant's own timeline.
        if (changed.Change is not null)
            await SchedulerActivity.Ingest(
                this.context, schedulerEvent, new[] { changed.Change }, local?.Name, cancellationToken);

        await this.context.SaveChangesAsync(cancellationToken);

        this.signal?.Nudge();

        return SchedulerFederationAckDto.Ok("new event admin recorded");
    }

    /// <summary>
    /// When the event was handed over, a redirect to the administrator this participant has on
    /// record; null otherwise.
    /// </summary>
    private async Task<SchedulerFederationAckDto?> RedirectIfHandedOver(
        SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
    {
        if (schedulerEvent.HandedOverToSchedulerParticipantModelId is null)
            return null;

        var administrator = await this.context.SchedulerParticipant
            .FirstOrDefaultAsync(p => p.Id == schedulerEvent.OriginSchedulerParticipantModelId, cancellationToken);

        return administrator is null
            ? null
            : SchedulerFederationAckDto.Redirect(SchedulerFederationClient.Describe(administrator));
    }

    /// <summary>
    /// A refusal for a message that does not come from who this event's administrator is; null when
    /// it does, or when this participant has no record of who the administrator is.
    /// </summary>
    private async Task<SchedulerFederationAckDto?> NotFromAdministrator(
        SchedulerEventModel schedulerEvent, SchedulerFederationParticipantDto sender,
        CancellationToken cancellationToken)
    {
        var administrator = await this.context.SchedulerParticipant
            .FirstOrDefaultAsync(p => p.Id == schedulerEvent.OriginSchedulerParticipantModelId, cancellationToken);

        // With no administrator address on record, the sender is taken at its word.
        if (administrator?.BaseUrl is null
            || SchedulerAdministration.Normalize(administrator.BaseUrl)
            == SchedulerAdministration.Normalize(sender.BaseUrl))
            return null;

        return new SchedulerFederationAckDto
        {
            Accepted = false,
            Message = $"this participant knows {administrator.Name} as the event admin, not {sender.Name}",
            CurrentAdministrator = SchedulerFederationClient.Describe(administrator)
        };
    }

    /// <summary>
    /// Marks this event's pushed local cores to be pushed again.
    /// </summary>
    private void RepushLocalCores(SchedulerEventModel schedulerEvent)
    {
        foreach (var core in this.context.SchedulerEventCore.Where(c =>
                     c.SchedulerEventModelId == schedulerEvent.Id!.Value
                     && c.AtherInstanceModelId != null
                     && c.PushState == SchedulerCorePushState.Prepared))
        {
            core.PushState = SchedulerCorePushState.Pending;
        }
    }
}
