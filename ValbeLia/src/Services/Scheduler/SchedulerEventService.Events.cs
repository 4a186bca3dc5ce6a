/*
 * Applies user-driven changes to scheduled events in the AppDbContext: creation, invitations and
 * their answers, routing, panel roles, rescheduling, cancelling and the event admin's decisions.
 * Most public operations load the event and return a SchedulerEventResult.Fail message when it is
 * missing, over, or on the wrong side, where IsRemoteOrigin separates hosted events from joined
 * ones. Otherwise they stage rows, save, and then nudge the optional worker signal. Contributing
 * to an event runs in a fixed order: AttachSites writes site and core rows with their port blocks,
 * SchedulerRouting.ReplaceLocal places feeds and receives, and RebuildBindings comes last. Changes
 * this instance may not make itself are relayed to the event's administrator through the optional
 * federation client.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Protos;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.Services.Scheduler;

// Everything that changes a scheduled event goes through here: creating it, inviting participants,
// accepting or rejecting, routing, rescheduling and ending it. The worker is nudged after each change
// so it can carry the change to the other participants.
public partial class SchedulerEventService
{
    // How far ahead an open-ended event is scheduled.
    public static readonly TimeSpan OngoingHorizon = TimeSpan.FromDays(7);

    /// <summary>
    /// The single context that every method here reads and writes through. Rows staged by one step
    /// stay tracked until the next SaveChangesAsync, which is why several failure paths call
    /// ChangeTracker.Clear.
    /// </summary>
    private AppDbContext _context;
    private ILogger<SchedulerEventService> _logger;
    /// <summary>
    /// When this is null, the Nudge calls that follow each save are skipped; the saved rows are
    /// unaffected.
    /// </summary>
    private SchedulerWorkerSignal? _signal;
    /// <summary>
    /// When this is null, ResolvePeerByAddress stores peers without refreshing them, and
    /// RelayToAdministrator fails at once with a "cannot reach the event admin" message.
    /// </summary>
    private SchedulerFederationClient? _federation;
    // How each event's feeds are laid onto its ather-cores.
    private readonly SchedulerRouting _routing;

    /// <summary>
    /// The routing helper is built here on the same AppDbContext instance, so it shares this
    /// service's change tracker and any transaction that AcceptInvite opens on that context.
    /// </summary>
    public SchedulerEventService(
        AppDbContext context,
        ILogger<SchedulerEventService> logger,
        SchedulerWorkerSignal? signal = null,
        SchedulerFederationClient? federation = null)
    {
        _context = context;
        _logger = logger;
        _signal = signal;
        _federation = federation;
        _routing = new SchedulerRouting(_context);
    }

    /// <summary>
    /// Returns the participant reachable at this address, creating it if we have not met it before so
    /// that inviting it does not need anything typed in. Peers are matched on their address.
    /// </summary>
    public async Task<SchedulerParticipantModel> ResolvePeerByAddress(string baseUrl, CancellationToken cancellationToken = default)
    {
        var normalized = NormalizeBaseUrl(baseUrl);
        var existing = await _context.SchedulerParticipant
            .FirstOrDefaultAsync(participant => participant.BaseUrl == normalized, cancellationToken);
        // A known peer is refreshed over federation, and the row is saved only when RefreshPeer
        // returns true.
        if (existing != null)
        {
            if (_federation != null && await _federation.RefreshPeer(existing, cancellationToken))
            {
                await _context.SaveChangesAsync(cancellationToken);
            }
            return existing;
        }

        // An address not yet on file becomes a new non-local participant row.
        var created = new SchedulerParticipantModel
        {
            // Until it has answered we cannot know what this participant calls itself; the address
            // stands in for it.
            Name = normalized,
            Abbreviation = SchedulerFederationClient.AbbreviateAddress(normalized),
            IsLocal = false,
            BaseUrl = normalized
        };
        // The refresh runs before the row is added, and its boolean is ignored here because the
        // new row is saved either way, with whatever the refresh filled in.
        if (_federation != null)
        {
            await _federation.RefreshPeer(created, cancellationToken);
        }
        _context.SchedulerParticipant.Add(created);
        // The row is saved at once so the returned participant has its database Id, which
        // AddInvitee compares with the local participant and writes into the roster row.
        await _context.SaveChangesAsync(cancellationToken);
        return created;
    }

    // Creating an event also invites the participants named in it; each invitee then answers by
    // accepting (with the sites and audio it contributes) or rejecting.
    public async Task<SchedulerEventResult> CreateEvent(SchedulerCreateEventDto dto, CancellationToken cancellationToken = default)
    {
        // This stays null unless ReplaceLocal reports a problem. It is then folded into the attach
        // result below, so one failure path undoes the event.
        string? routingProblem = null;

        var startUtcMs = dto.StartUtcMs;
        // An ongoing event ignores dto.EndUtcMs and ends OngoingHorizon after the later of its
        // start and now. With a start one hour in the past and now at N, the end is N +
        // 604,800,000 ms.
        var endUtcMs = dto.IsOngoing ? Math.Max(dto.StartUtcMs, Now()) + (long)OngoingHorizon.TotalMilliseconds : dto.EndUtcMs;

        if (string.IsNullOrWhiteSpace(dto.Name))
        {
            return SchedulerEventResult.Fail("the event needs a name");
        }
        // WindowProblem may move the local startUtcMs up to now through ref, and the event row
        // stores that adjusted copy. The end was already computed from the unadjusted start.
        var windowProblem = WindowProblem(ref startUtcMs, endUtcMs);
        if (windowProblem != null)
        {
            return SchedulerEventResult.Fail(windowProblem);
        }
        // One partyline or one feed is enough. Together their counts also size the reserved port
        // slots below.
        if (dto.PartyLines.Count == 0 && dto.Feeds.Count == 0)
        {
            return SchedulerEventResult.Fail("the event needs at least one event partyline or feed");
        }
        // This check also guarantees that dto.SiteIds[0] exists for the origin-site lookup that
        // follows.
        if (dto.SiteIds.Count == 0)
        {
            return SchedulerEventResult.Fail("the event needs at least one site at this participant");
        }

        // The local participant is the first row flagged IsLocal. Without it the event has no
        // origin, and there is no participant to attach sites to.
        var localParticipant = await _context.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
        if (localParticipant == null)
        {
            return SchedulerEventResult.Fail("this admin has no scheduler participant configured yet; set one up before creating events");
        }

        // The first site is where the event originates; its stream format becomes the event's.
        var originSite = await _context.SchedulerSite
            .FirstOrDefaultAsync(site => site.Id == dto.SiteIds[0], cancellationToken);
        // The stream format is copied from the origin site, or from SchedulerStreamFormat.Default
        // when that site id is not found; AttachSites rejects such a site. ReserveSlots is given
        // the combined count, for example 5 for 2 partylines and 3 feeds.
        var schedulerEvent = new SchedulerEventModel
        {
            EventGuid = NewEventGuid(),
            Name = dto.Name.Trim(),
            Description = dto.Description,
            OwnerName = dto.OwnerName,
            Tags = JoinTags(dto.Tags),
            Status = SchedulerEventStatus.Planned,
            StartUtcMs = startUtcMs,
            EndUtcMs = endUtcMs,
            IsOngoing = dto.IsOngoing,
            Timezone = dto.Timezone,
            IsRecurring = dto.IsRecurring,
            RecurringEvery = dto.RecurringEvery,
            RecurringUnit = dto.RecurringUnit,
            OriginSchedulerParticipantModelId = localParticipant.Id!.Value,
            IsRemoteOrigin = false,
            CreatedAtUtcMs = Now(),
            StreamCodec = originSite?.StreamCodec ?? SchedulerStreamFormat.Default.Codec,
            StreamSampleRate = originSite?.StreamSampleRate ?? SchedulerStreamFormat.Default.SampleRate,
            StreamPacketTimeMicroseconds = originSite?.StreamPacketTimeMicroseconds ?? SchedulerStreamFormat.Default.PacketTimeMicroseconds,
            ReservedPortSlots = SchedulerPortMath.ReserveSlots(dto.PartyLines.Count + dto.Feeds.Count)
        };
        // The format is checked before the first save, so an unsupported site format writes
        // nothing. originSite?.Name is empty in the message when the site was not found.
        var formatProblem = ValidateStreamFormat(schedulerEvent);
        if (formatProblem != null)
        {
            return SchedulerEventResult.Fail($"site '{originSite?.Name}': {formatProblem}");
        }
        _context.SchedulerEvent.Add(schedulerEvent);
        // The event is saved here so it has the Id that every partyline, participant and core row
        // below refers to.
        await _context.SaveChangesAsync(cancellationToken);

        // Partylines get the keys pl-0, pl-1 and so on in request order. A blank label becomes
        // "Net" plus the one-based position, so the first unnamed line is "Net 1".
        for (var index = 0; index < dto.PartyLines.Count; index++)
        {
            var requested = dto.PartyLines[index];
            _context.SchedulerEventPartyLine.Add(new SchedulerEventPartyLineModel
            {
                SchedulerEventModelId = schedulerEvent.Id!.Value,
                PartyLineKey = $"pl-{index}",
                Label = string.IsNullOrWhiteSpace(requested.Label) ? $"Net {index + 1}" : requested.Label.Trim(),
                Page = requested.Page,
                OrderIndex = index,
                // Every further line takes the next slot of the event's reserved block.
                PortSlot = index
            });
        }

        // The host's own roster row has both permissions set, and AttachSites ties the host's
        // cores to it.
        var hostParticipant = new SchedulerEventParticipantModel
        {
            SchedulerEventModelId = schedulerEvent.Id!.Value,
            SchedulerParticipantModelId = localParticipant.Id!.Value,
            // The host answers for itself immediately; every other participant answers for itself.
            InviteStatus = SchedulerParticipantInviteStatus.Host,
            RespondedAtUtcMs = Now(),
            CanPublishNonPartyLineAudio = true,
            CanInviteOthers = true
        };
        _context.SchedulerEventParticipant.Add(hostParticipant);
        // This save gives hostParticipant its Id; AttachSites dereferences
        // eventParticipant.Id!.Value for every core it creates.
        await _context.SaveChangesAsync(cancellationToken);

        // From here a failure has to take back what was just written.
        var attached = await AttachSites(schedulerEvent, localParticipant, hostParticipant, dto.SiteIds, cancellationToken);
        // Routing runs only after the sites attached. It is passed true for publishing
        // non-partyline audio, matching the host row's CanPublishNonPartyLineAudio.
        if (attached.Success)
        {
            routingProblem = await _routing.ReplaceLocal(schedulerEvent, localParticipant, dto.Feeds, dto.Receives, true, cancellationToken);
        }
        // A routing problem overrides an otherwise successful attach, so both kinds of failure
        // share the cleanup below.
        if (routingProblem != null)
        {
            attached = SchedulerEventResult.Fail(routingProblem);
        }
        // On failure the event row is removed and the removal is saved, then the failing result is
        // returned with its message unchanged.
        if (!attached.Success)
        {
            _context.SchedulerEvent.Remove(schedulerEvent);
            await _context.SaveChangesAsync(cancellationToken);
            return attached;
        }

        // Bindings are rebuilt only after routing, once cores and feeds are in place.
        await _routing.RebuildBindings(schedulerEvent, false, cancellationToken);

        // Inviting is part of describing the event rather than a separate step.
        foreach (var invite in dto.Invites.Where(invite => !string.IsNullOrWhiteSpace(invite.BaseUrl))
                     .DistinctBy(invite => NormalizeBaseUrl(invite.BaseUrl)))
        {
            // AddInvitee may save a new peer row itself, but the roster rows it adds are saved
            // together with the change entry below.
            await AddInvitee(schedulerEvent, localParticipant, invite, cancellationToken);
        }

        AddChange(schedulerEvent, SchedulerEventChangeType.Created, userName: dto.OwnerName, note: "created");
        // The final save writes the invitation rows and the Created entry together, and the worker
        // is nudged only after it.
        await _context.SaveChangesAsync(cancellationToken);
        _logger.LogInformation("Scheduler: created event {Guid} ({Name}) across {Sites} local site(s)",
            schedulerEvent.EventGuid, schedulerEvent.Name, dto.SiteIds.Count);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(schedulerEvent.Id);
    }

    // Accepting is contributing: a participant invited to an event picks the sites at its own side
    // and the streams it will put on those ather-cores, and is part of the event the moment it does.
    public Task<SchedulerEventResult> AcceptInvite(long eventId, IReadOnlyList<long> siteIds, CancellationToken cancellationToken = default)
    {
        // This overload accepts with no feeds or receives, so it succeeds only if the event has a
        // visible partyline for this participant to join.
        return AcceptInvite(eventId, siteIds, Array.Empty<SchedulerFeedInputDto>(),
            Array.Empty<SchedulerReceiveInputDto>(), cancellationToken);
    }

    public async Task<SchedulerEventResult> AcceptInvite(long eventId, IReadOnlyList<long> siteIds,
        IReadOnlyList<SchedulerFeedInputDto> feeds, IReadOnlyList<SchedulerReceiveInputDto> receives,
        CancellationToken cancellationToken = default)
    {
        string? routingProblem = null;
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        // The participant that published an event has no invitation to accept.
        if (!schedulerEvent.IsRemoteOrigin)
        {
            return SchedulerEventResult.Fail("this participant published that event, so it hosts it already");
        }
        if (siteIds.Count == 0)
        {
            return SchedulerEventResult.Fail("accepting means contributing at least one site");
        }
        // Without feeds or receives of its own, a participant needs an event partyline to take part in.
        var audioless = feeds.Count == 0 && receives.Count == 0;
        // Hidden partylines do not count toward this requirement.
        if (audioless && !await _context.SchedulerEventPartyLine.AnyAsync(
                p => p.SchedulerEventModelId == eventId && !p.Hidden, cancellationToken))
        {
            return SchedulerEventResult.Fail("the event has no event partyline, so receive or publish at least one feed to take part");
        }
        // The end time counts too, so an event still marked Planned or Active whose EndUtcMs has
        // passed is treated as over.
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled ||
            schedulerEvent.Status == SchedulerEventStatus.Completed ||
            Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        var localParticipant = await _context.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
        if (localParticipant == null)
        {
            return SchedulerEventResult.Fail("this admin has no scheduler participant configured");
        }
        // Only the invitation row's existence is checked, not its status, so this path also serves
        // a participant that accepts again to change its sites or streams.
        var eventParticipant = await _context.SchedulerEventParticipant
            .FirstOrDefaultAsync(s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == localParticipant.Id!.Value,
                cancellationToken);
        if (eventParticipant == null)
        {
            return SchedulerEventResult.Fail("this participant was not invited to that event");
        }

        // Replacing what this participant contributes succeeds or fails as a whole.
        var transaction = _context.Database.IsRelational()
            ? await _context.Database.BeginTransactionAsync(cancellationToken)
            : null;
        try
        {
            // Each core's port base is remembered before its rows are replaced, so a renewed
            // acceptance can keep the ports it already had.
            var oldBindingCores = await _context.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null)
                .ToListAsync(cancellationToken);
            // If two old rows sit on ather-core 7 with port bases 40000 and 40064, core 7 keeps
            // whichever of those bases the query returned first.
            var keptPortBases = oldBindingCores
                .GroupBy(c => c.AtherInstanceModelId!.Value)
                .ToDictionary(g => g.Key, g => g.First().PortBase);
            _context.SchedulerEventCore.RemoveRange(oldBindingCores);
            var previousSites = await _context.SchedulerEventSite.Where(r => r.SchedulerEventModelId == eventId).ToListAsync(cancellationToken);
            _context.SchedulerEventSite.RemoveRange(previousSites);
            // The deletes are saved before AttachSites because it reads the event's existing cores
            // from the database when choosing peer indexes. Once saved, the old rows' indexes can
            // be handed out again.
            await _context.SaveChangesAsync(cancellationToken);

            // keptPortBases lets each core return to its previous block whenever PortBaseStillFree
            // still allows it.
            var result = await AttachSites(schedulerEvent, localParticipant, eventParticipant, siteIds, cancellationToken, keptPortBases);
            if (result.Success)
            {
                // Routing is limited by the permission the host granted in this participant's
                // roster row.
                routingProblem = await _routing.ReplaceLocal(
                    schedulerEvent, localParticipant, feeds, receives, eventParticipant.CanPublishNonPartyLineAudio, cancellationToken);
            }
            if (routingProblem != null)
            {
                result = SchedulerEventResult.Fail(routingProblem);
            }
            if (!result.Success)
            {
                // When a transaction exists, rolling back undoes the saved deletes of old cores
                // and sites. Clearing the tracker drops anything staged, so a later save on this
                // context does not write it.
                if (transaction != null)
                {
                    await transaction.RollbackAsync(cancellationToken);
                }
                _context.ChangeTracker.Clear();
                return result;
            }

            // After the work that creates the rows, since each new row needs its cores' database ids.
            await _routing.RebuildBindings(schedulerEvent, false, cancellationToken);

            // The row is marked Accepted only after every step succeeded, and any earlier
            // rejection reason and delivery error are wiped.
            eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Accepted;
            eventParticipant.RespondedAtUtcMs = Now();
            eventParticipant.RejectReason = null;
            eventParticipant.LastError = null;
            AddChange(schedulerEvent, SchedulerEventChangeType.ParticipantJoined,
                note: $"accepted with {siteIds.Count} site(s) and {feeds.Count} feed(s)");
            // This save sits inside the transaction; the commit follows it, and the nudge comes
            // only after the commit.
            await _context.SaveChangesAsync(cancellationToken);
            if (transaction != null)
            {
                await transaction.CommitAsync(cancellationToken);
            }
            _signal?.Nudge();
            return SchedulerEventResult.Ok(eventId);
        }
        finally
        {
            if (transaction != null)
            {
                await transaction.DisposeAsync();
            }
        }
    }

    // Acknowledging a pending invitation lets the host know it was seen. Idempotent, so a button
    // pressed twice is harmless.
    public async Task<SchedulerEventResult> AcknowledgeInvite(long eventId, CancellationToken cancellationToken = default)
    {
        var eventParticipant = await LocalEventParticipant(eventId, cancellationToken);
        if (eventParticipant == null)
        {
            return SchedulerEventResult.Fail("this participant was not invited to that event");
        }
        // Only a row still Invited can be acknowledged; any other status is refused.
        if (eventParticipant.InviteStatus != SchedulerParticipantInviteStatus.Invited)
        {
            return SchedulerEventResult.Fail("this invitation has already been answered");
        }
        // A second press returns success without touching the timestamp or the delivery bit.
        if (eventParticipant.Acknowledged)
        {
            return SchedulerEventResult.Ok(eventId);
        }
        // Cleared delivery bit, so the worker announces the acknowledgement.
        eventParticipant.Acknowledged = true;
        eventParticipant.AcknowledgedAtUtcMs = Now();
        eventParticipant.AcknowledgeDelivered = false;
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    // Changing the routing after acceptance is just contributing again with different feeds.
    public async Task<SchedulerEventResult> SetRouting(long eventId, IReadOnlyList<SchedulerFeedInputDto> feeds,
        IReadOnlyList<SchedulerReceiveInputDto> receives, CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        // This uses the same "over" rule as acceptance, including an end time that has already
        // passed.
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled ||
            schedulerEvent.Status == SchedulerEventStatus.Completed ||
            Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        var localParticipant = await _context.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
        // Both lookups must succeed; LocalEventParticipant repeats the IsLocal query internally.
        var eventParticipant = await LocalEventParticipant(eventId, cancellationToken);
        if (localParticipant == null || eventParticipant == null)
        {
            return SchedulerEventResult.Fail("this participant is not part of that event");
        }
        // Any status other than Host or Accepted is refused, including invitations still waiting
        // for an answer.
        if (eventParticipant.InviteStatus is not (SchedulerParticipantInviteStatus.Host or SchedulerParticipantInviteStatus.Accepted))
        {
            return SchedulerEventResult.Fail("accept the invitation first");
        }

        // Described before and after the change: the schedule version only moves when the feeds
        // this participant publishes actually changed.
        var before = await DescribeLocalFeeds(eventId, localParticipant.Id!.Value, cancellationToken);
        // This applies the same permission limit as acceptance; no transaction is opened here.
        var problem = await _routing.ReplaceLocal(
            schedulerEvent, localParticipant, feeds, receives, eventParticipant.CanPublishNonPartyLineAudio, cancellationToken);
        if (problem != null)
        {
            // Clearing discards whatever ReplaceLocal staged before it reported the problem, so
            // nothing from the failed request is saved later.
            _context.ChangeTracker.Clear();
            return SchedulerEventResult.Fail(problem);
        }

        await _routing.RebuildBindings(schedulerEvent, false, cancellationToken);

        // Only the host bumps ScheduleVersion, and only when the sorted description of its own
        // published feeds differs before and after. Changes to receives, or a mere reordering of
        // feeds, leave the version alone.
        if (!schedulerEvent.IsRemoteOrigin && before != await DescribeLocalFeeds(eventId, localParticipant.Id!.Value, cancellationToken))
        {
            schedulerEvent.ScheduleVersion++;
            // This save covers the version bump; when the version does not move, this method makes
            // no further save after RebuildBindings.
            await _context.SaveChangesAsync(cancellationToken);
        }
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    // The host invites a further participant into an event it published.
    public async Task<SchedulerEventResult> InviteParticipant(long eventId, SchedulerInviteInputDto invite,
        CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        // A joined event is administered elsewhere, so this side cannot send invitations for it.
        if (schedulerEvent.IsRemoteOrigin)
        {
            return SchedulerEventResult.Fail("only the host sends invitations");
        }
        // Cancelled or Completed events take no one new, and neither do events whose end has
        // passed.
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled ||
            schedulerEvent.Status == SchedulerEventStatus.Completed ||
            Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event can no longer take new participants");
        }
        if (string.IsNullOrWhiteSpace(invite.BaseUrl))
        {
            return SchedulerEventResult.Fail("an invitation needs the participant's address");
        }

        var localParticipant = await _context.SchedulerParticipant
            .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
        if (localParticipant == null)
        {
            return SchedulerEventResult.Fail("this admin has no scheduler participant configured");
        }

        // The invitee row is staged first. RosterChanged is then given the event before the save,
        // so anything it sets on the tracked event is saved along with the row.
        await AddInvitee(schedulerEvent, localParticipant, invite, cancellationToken);
        SchedulerFederationIngestService.RosterChanged(schedulerEvent);
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    // Puts a held or unheard invitation back in the queue for the worker, for a participant that never
    // heard it (for example because its address was unreachable at the time).
    public async Task<SchedulerEventResult> ResendInvite(long eventId, long participantId,
        CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        // A missing event and an event hosted elsewhere get the same refusal.
        if (schedulerEvent == null || schedulerEvent.IsRemoteOrigin)
        {
            return SchedulerEventResult.Fail("only the host sends invitations");
        }
        var eventParticipant = await _context.SchedulerEventParticipant
            .FirstOrDefaultAsync(s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == participantId,
                cancellationToken);
        if (eventParticipant == null)
        {
            return SchedulerEventResult.Fail("that participant was not invited to this event");
        }
        // Any status other than these two is refused; only unanswered invitations can be queued
        // again.
        if (eventParticipant.InviteStatus is not (SchedulerParticipantInviteStatus.Invited or SchedulerParticipantInviteStatus.AwaitingApproval))
        {
            return SchedulerEventResult.Fail("that participant has already answered");
        }
        // An AwaitingApproval invitation is put back to Invited; an Invited one is left Invited but its error
        // is cleared so the worker tries it again.
        eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Invited;
        eventParticipant.LastError = null;
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    // Adds a participant to an event's roster, or updates its permissions if it is already on it;
    // a participant that was taken out is invited again.
    private async Task AddInvitee(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant,
        SchedulerInviteInputDto invite, CancellationToken cancellationToken)
    {
        // Participants that have never been heard of are added just the same.
        var peer = await ResolvePeerByAddress(invite.BaseUrl, cancellationToken);
        if (peer.Id == localParticipant.Id)
        {
            // The host's own participation is already a row.
            return;
        }

        // The row is looked up by event and peer, so a repeat invitation updates the existing
        // roster row instead of adding another.
        var eventParticipant = await _context.SchedulerEventParticipant
            .FirstOrDefaultAsync(s => s.SchedulerEventModelId == schedulerEvent.Id && s.SchedulerParticipantModelId == peer.Id,
                cancellationToken);
        if (eventParticipant != null)
        {
            // Permissions are overwritten from the new invitation whatever the row's status is;
            // only a Removed row also changes its status.
            eventParticipant.CanPublishNonPartyLineAudio = invite.CanPublishNonPartyLineAudio;
            eventParticipant.CanInviteOthers = invite.CanInviteOthers;
            // A Removed participant returns to Invited with its cancel-delivery time, reason and
            // error cleared. Rejected or Accepted rows keep their status.
            if (eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Removed)
            {
                eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Invited;
                eventParticipant.CancelDeliveredAtUtcMs = null;
                eventParticipant.RejectReason = null;
                eventParticipant.LastError = null;
            }
            return;
        }

        // This row is only staged and the caller's SaveChangesAsync writes it. The lookup above
        // queries the database and would not see it, which is why CreateEvent drops duplicate
        // addresses before calling in.
        _context.SchedulerEventParticipant.Add(new SchedulerEventParticipantModel
        {
            SchedulerEventModelId = schedulerEvent.Id!.Value,
            SchedulerParticipantModelId = peer.Id!.Value,
            InviteStatus = SchedulerParticipantInviteStatus.Invited,
            CanPublishNonPartyLineAudio = invite.CanPublishNonPartyLineAudio,
            CanInviteOthers = invite.CanInviteOthers
        });
    }

    /// <summary>
    /// Returns null when no local participant exists or it has no row in the event.
    /// SetPartyLineRoles and SetFeedInPanel treat null like an unaccepted invitation.
    /// </summary>
    private async Task<SchedulerEventParticipantModel?> LocalEventParticipant(long eventId, CancellationToken cancellationToken)
    {
        var localParticipant = await _context.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
        return localParticipant == null ? null : await _context.SchedulerEventParticipant
            .FirstOrDefaultAsync(s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == localParticipant.Id!.Value,
                cancellationToken);
    }

    // What the participant is currently publishing in the event, as one canonical string covering
    // the feeds themselves and their partylines.
    private async Task<string> DescribeLocalFeeds(long eventId, long localParticipantId, CancellationToken cancellationToken)
    {
        // Each feed of this publisher becomes "key|label|partyline", and the list is sorted
        // ordinally before joining. So rows "b|Two|pl-1" and "a|One|pl-0" give
        // "a|One|pl-0;b|Two|pl-1" in either query order.
        var described = await _context.SchedulerEventFeed
            .Where(f => f.SchedulerEventModelId == eventId && f.PublisherSchedulerParticipantModelId == localParticipantId)
            .Select(f => f.FeedKey + "|" + f.Label + "|" + f.PartyLineKey)
            .ToListAsync(cancellationToken);
        described.Sort(StringComparer.Ordinal);
        return string.Join(";", described);
    }

    // Tags are short free tokens, case-insensitive: a stray leading hash is accepted and dropped.
    public static string? JoinTags(IEnumerable<string>? tags)
    {
        // A null list gives null, and so does a list whose tokens are all empty after cleaning.
        if (tags == null)
        {
            return null;
        }
        // Each token is trimmed, loses every leading '#', and has inner spaces turned into
        // hyphens; duplicates are dropped ignoring case, keeping the first spelling. For example,
        // [" #Live ", "live", "back stage", "#"] joins to "Live back-stage".
        var joined = string.Join(" ", tags
            .Select(t => t.Trim().TrimStart('#').Replace(" ", "-"))
            .Where(t => t.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase));
        return joined.Length == 0 ? null : joined;
    }

    public static List<string> SplitTags(string? tags)
    {
        // This is the inverse of JoinTags: a blank or null string gives an empty list, and
        // anything else is split on spaces with empty pieces removed.
        return string.IsNullOrWhiteSpace(tags)
            ? new List<string>()
            : tags.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    // Rejecting withdraws the participant's pieces again, but its invitation row stays behind so the
    // host can see which answer was given and why.
    public async Task<SchedulerEventResult> RejectInvite(long eventId, string? reason = null,
        CancellationToken cancellationToken = default)
    {
        var localParticipant = await _context.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
        var eventParticipant = localParticipant == null ? null : await _context.SchedulerEventParticipant
            .FirstOrDefaultAsync(s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == localParticipant.Id!.Value,
                cancellationToken);
        if (eventParticipant == null)
        {
            return SchedulerEventResult.Fail("this participant was not invited to that event");
        }
        // The reason is trimmed and cut to at most 256 characters. It is set before the branch, so
        // for an accepted participant LeaveEvent's save writes it too, because LeaveEvent loads
        // the same tracked row.
        eventParticipant.RejectReason = string.IsNullOrWhiteSpace(reason)
            ? null
            : reason.Trim()[..Math.Min(256, reason.Trim().Length)];

        // An event already accepted is left the same way as any other time after acceptance.
        if (eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Accepted)
        {
            return await LeaveEvent(eventId, cancellationToken);
        }

        // For an invitation not yet accepted, every bound core, site row and receive of the event
        // is removed, while feeds are limited to those this participant publishes.
        var boundCores = await _context.SchedulerEventCore
            .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null)
            .ToListAsync(cancellationToken);
        _context.SchedulerEventCore.RemoveRange(boundCores);
        var sites = await _context.SchedulerEventSite.Where(s => s.SchedulerEventModelId == eventId).ToListAsync(cancellationToken);
        _context.SchedulerEventSite.RemoveRange(sites);
        var feeds = await _context.SchedulerEventFeed
            .Where(f => f.SchedulerEventModelId == eventId && f.PublisherSchedulerParticipantModelId == eventParticipant.SchedulerParticipantModelId)
            .ToListAsync(cancellationToken);
        _context.SchedulerEventFeed.RemoveRange(feeds);
        var receives = await _context.SchedulerEventReceive.Where(r => r.SchedulerEventModelId == eventId).ToListAsync(cancellationToken);
        _context.SchedulerEventReceive.RemoveRange(receives);

        eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Rejected;
        eventParticipant.RespondedAtUtcMs = Now();
        // All removals and the status change are saved together, and the worker is nudged
        // afterwards.
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    // The host takes a participant out of an event: its cores and feeds go, and the row is kept as
    // cancelled so the participant can be told.
    public async Task<SchedulerEventResult> RemoveParticipant(long eventId, long participantId, string? reason,
        CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        // Only the host keeps the roster, so a joined event refuses this call.
        if (schedulerEvent.IsRemoteOrigin)
        {
            return SchedulerEventResult.Fail("only the host can take a participant out of the event");
        }
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled ||
            schedulerEvent.Status == SchedulerEventStatus.Completed ||
            Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        var eventParticipant = await _context.SchedulerEventParticipant
            .Include(s => s.Participant)
            .FirstOrDefaultAsync(s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == participantId,
                cancellationToken);
        if (eventParticipant == null)
        {
            return SchedulerEventResult.Fail("that participant is not in this event");
        }
        if (eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Host)
        {
            return SchedulerEventResult.Fail("the host cannot remove itself; cancel the event instead");
        }
        // A participant already out of the event is not an error: repeating the call returns
        // success and changes nothing.
        if (eventParticipant.InviteStatus is SchedulerParticipantInviteStatus.Rejected or SchedulerParticipantInviteStatus.Removed)
        {
            return SchedulerEventResult.Ok(eventId);
        }

        // Cores are found through the roster row's id, so only this participant's cores are
        // removed.
        var removedCores = await _context.SchedulerEventCore
            .Where(c => c.SchedulerEventParticipantModelId == eventParticipant.Id!.Value)
            .ToListAsync(cancellationToken);
        _context.SchedulerEventCore.RemoveRange(removedCores);
        // The participant is marked Removed, not deleted. Clearing CancelDeliveredAtUtcMs and
        // LastError marks the cancellation as not yet delivered.
        eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Removed;
        eventParticipant.RejectReason = string.IsNullOrWhiteSpace(reason)
            ? null
            : reason.Trim()[..Math.Min(256, reason.Trim().Length)];
        eventParticipant.CancelDeliveredAtUtcMs = null;
        eventParticipant.LastError = null;
        // The core removals and the new status are saved before the routing calls that follow.
        await _context.SaveChangesAsync(cancellationToken);

        // Feeds are removed by the participant's own id. The roster change is then signalled and
        // bindings are rebuilt for the cores that remain.
        await _routing.RemoveFeedsOf(eventId, participantId, cancellationToken);
        SchedulerFederationIngestService.RosterChanged(schedulerEvent);
        await _routing.RebuildBindings(schedulerEvent, false, cancellationToken);

        // A frozen mesh that just lost cores is unfrozen and pushed again.
        if (removedCores.Count > 0 && schedulerEvent.MeshFrozenAtUtcMs != null)
        {
            schedulerEvent.MeshFrozenAtUtcMs = null;
            // Only bound cores whose push had reached Prepared go back to Pending; cores still
            // Pending are left as they are.
            var settled = await _context.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null
                    && c.PushState == SchedulerCorePushState.Prepared)
                .ToListAsync(cancellationToken);
            foreach (var core in settled)
            {
                core.PushState = SchedulerCorePushState.Pending;
            }
        }

        // The trimmed reason, or null, is folded into the change note as "name was removed from
        // the event: reason".
        var removedReason = eventParticipant.RejectReason;
        AddChange(schedulerEvent, SchedulerEventChangeType.ParticipantRemoved,
            note: $"{eventParticipant.Participant?.Name ?? "a participant"} was removed from the event{(removedReason != null ? ": " + removedReason : "")}");
        // This save covers the unfreezing, the push states and the change entry.
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    // The panel roles of every core this participant has in the event, offered for assigning
    // partylines to.
    public async Task<List<SchedulerPanelRoleChoiceDto>> PanelRoleChoices(long eventId,
        CancellationToken cancellationToken = default)
    {
        // Cores are taken from every row of the event that has an ather-core; an event with none
        // yields an empty list.
        var cores = await _context.SchedulerEventCore
            .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null)
            .Select(c => new { InstanceId = c.AtherInstanceModelId!.Value, c.DisplayName })
            .ToListAsync(cancellationToken);
        var instanceIds = cores.Select(c => c.InstanceId).Distinct().ToList();
        // Panel roles reach an ather-core through its audio network configuration, so the join
        // maps each role to the instance it belongs to.
        var roles = await _context.WebPanelRole
            .Join(_context.AtherInstanceAudioNetworkConfiguration,
                r => r.AtherInstanceAudioNetworkConfigurationModelId,
                j => j.Id,
                (r, j) => new { Role = r, j.AtherInstanceModelId })
            .Where(x => instanceIds.Contains(x.AtherInstanceModelId))
            .ToListAsync(cancellationToken);
        // Roles are sorted by instance, then admin roles first, then by name. CoreName takes the
        // first core found on that instance, and such a core always exists because instanceIds
        // came from cores.
        return roles
            .OrderBy(x => x.AtherInstanceModelId).ThenByDescending(x => x.Role.IsAdmin).ThenBy(x => x.Role.Name)
            .Select(x => new SchedulerPanelRoleChoiceDto
            {
                RoleId = x.Role.Id,
                Name = x.Role.Name,
                IsAdmin = x.Role.IsAdmin,
                AtherInstanceId = x.AtherInstanceModelId,
                CoreName = cores.First(c => c.InstanceId == x.AtherInstanceModelId).DisplayName
            })
            .ToList();
    }

    // A participant's own role assignments for the named partylines, replacing what was there.
    public async Task<SchedulerEventResult> SetPartyLineRoles(long eventId,
        IReadOnlyList<SchedulerPartyLineRolesDto> partyLines, CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled ||
            schedulerEvent.Status == SchedulerEventStatus.Completed ||
            Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        var eventParticipant = await LocalEventParticipant(eventId, cancellationToken);
        // A null participant makes the status null, which matches neither Host nor Accepted, so it
        // is refused like an open invitation.
        if (eventParticipant?.InviteStatus is not (SchedulerParticipantInviteStatus.Host or SchedulerParticipantInviteStatus.Accepted))
        {
            return SchedulerEventResult.Fail("accept the invitation first");
        }
        // Only existing partylines that are visible or shown in the panel can be assigned.
        var visibleLines = await _context.SchedulerEventPartyLine.Where(p =>
                p.SchedulerEventModelId == eventId && (!p.Hidden || p.ShowInPanel))
            .Select(p => p.PartyLineKey)
            .ToListAsync(cancellationToken);
        // Partyline keys are compared ordinally, so case must match exactly.
        var lineKeys = visibleLines.ToHashSet(StringComparer.Ordinal);
        var choices = await PanelRoleChoices(eventId, cancellationToken);
        var allowedRoles = choices.Select(r => r.RoleId).ToHashSet();
        // Every requested line and role is checked before anything changes, so one bad entry
        // rejects the whole request.
        foreach (var line in partyLines)
        {
            if (!lineKeys.Contains(line.PartyLineKey))
            {
                return SchedulerEventResult.Fail($"the event has no partyline '{line.PartyLineKey}'");
            }
            // The cast to long? lets FirstOrDefault return null for "no stray role", which a plain
            // long would confuse with a role id of 0.
            var stray = line.RoleIds.Where(id => !allowedRoles.Contains(id)).Cast<long?>().FirstOrDefault();
            if (stray is { } strayId)
            {
                return SchedulerEventResult.Fail($"role {strayId} is not a panel role of any core this participant has in the event");
            }
        }

        // Lines named in the request are replaced completely; lines not named keep their current
        // roles.
        var named = partyLines.Select(p => p.PartyLineKey).ToHashSet(StringComparer.Ordinal);
        var existing = await _context.SchedulerEventPartyLineRole
            .Where(r => r.SchedulerEventModelId == eventId)
            .ToListAsync(cancellationToken);
        // desired is the role set after the change: existing rows for lines not named, plus the
        // distinct requested roles of each named line.
        var desired = existing.Where(r => !named.Contains(r.PartyLineKey)).Select(r => (r.PartyLineKey, r.WebPanelRoleModelId))
            .Concat(partyLines.SelectMany(p => p.RoleIds.Distinct().Select(id => (p.PartyLineKey, id)))).ToList();
        // Equal fingerprints mean no real change, so nothing is written or repushed. For example,
        // existing {pl-0:5} with a request of pl-0 [5, 5] gives desired {pl-0:5} and returns here.
        if (Fingerprint(existing.Select(r => (r.PartyLineKey, r.WebPanelRoleModelId))) == Fingerprint(desired))
        {
            return SchedulerEventResult.Ok(eventId);
        }
        // A named line with an empty RoleIds list simply loses its roles.
        _context.SchedulerEventPartyLineRole.RemoveRange(existing.Where(r => named.Contains(r.PartyLineKey)));
        foreach (var line in partyLines)
        {
            foreach (var roleId in line.RoleIds.Distinct())
            {
                _context.SchedulerEventPartyLineRole.Add(new SchedulerEventPartyLineRoleModel
                {
                    SchedulerEventModelId = eventId,
                    PartyLineKey = line.PartyLineKey,
                    WebPanelRoleModelId = roleId
                });
            }
        }
        // RepushPanelView performs the save for these role rows and nudges the worker.
        await RepushPanelView(eventId, cancellationToken);
        return SchedulerEventResult.Ok(eventId);
    }

    // One standalone feed put on or taken off this participant's own browser panels.
    public async Task<SchedulerEventResult> SetFeedInPanel(long eventId, string feedKey, bool show,
        CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled ||
            schedulerEvent.Status == SchedulerEventStatus.Completed ||
            Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        var eventParticipant = await LocalEventParticipant(eventId, cancellationToken);
        if (eventParticipant?.InviteStatus is not (SchedulerParticipantInviteStatus.Host or SchedulerParticipantInviteStatus.Accepted))
        {
            return SchedulerEventResult.Fail("accept the invitation first");
        }
        // Only a hidden partyline that stands for a feed, with SourceFeedKey set to this key, can
        // be toggled.
        var line = await _context.SchedulerEventPartyLine.FirstOrDefaultAsync(p =>
            p.SchedulerEventModelId == eventId && p.Hidden && p.SourceFeedKey == feedKey, cancellationToken);
        if (line == null)
        {
            return SchedulerEventResult.Fail("that feed has no line of its own: only a standalone feed the host has placed can be shown");
        }
        // When there is no change, no change entry is written and nothing is repushed.
        if (line.ShowInPanel == show)
        {
            return SchedulerEventResult.Ok(eventId);
        }
        line.ShowInPanel = show;
        AddChange(schedulerEvent, SchedulerEventChangeType.Reassigned,
            note: $"feed {line.Label} {(show ? "shown on" : "taken off")} our browser panels");
        // RepushPanelView saves ShowInPanel and the change entry together.
        await RepushPanelView(eventId, cancellationToken);
        return SchedulerEventResult.Ok(eventId);
    }

    // Cores whose push had settled are marked for pushing again, so the changed view reaches them.
    private async Task RepushPanelView(long eventId, CancellationToken cancellationToken)
    {
        // Prepared cores are reset to Pending. The save runs even when none match, and it also
        // writes whatever the caller staged.
        var unsettled = await _context.SchedulerEventCore
            .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null
                && c.PushState == SchedulerCorePushState.Prepared)
            .ToListAsync(cancellationToken);
        foreach (var core in unsettled)
        {
            core.PushState = SchedulerCorePushState.Pending;
        }
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
    }

    // Leaving marks this participant's part as ended and lets the worker tell the others. The host
    // cannot leave; it cancels instead.
    public async Task<SchedulerEventResult> LeaveEvent(long eventId, CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        if (!schedulerEvent.IsRemoteOrigin)
        {
            return SchedulerEventResult.Fail("this participant published that event; cancel it instead");
        }
        var localParticipant = await _context.SchedulerParticipant.FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
        var eventParticipant = localParticipant == null ? null : await _context.SchedulerEventParticipant
            .FirstOrDefaultAsync(s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == localParticipant.Id!.Value,
                cancellationToken);
        if (eventParticipant == null)
        {
            return SchedulerEventResult.Fail("this participant was not invited to that event");
        }
        // Leaving an event already cancelled succeeds; one already completed cannot be left.
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled)
        {
            return SchedulerEventResult.Ok(eventId);
        }
        if (schedulerEvent.Status == SchedulerEventStatus.Completed)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        // Leaving marks the roster row Rejected and sets this instance's copy of the event to
        // Cancelled.
        eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Rejected;
        eventParticipant.RespondedAtUtcMs = Now();
        schedulerEvent.Status = SchedulerEventStatus.Cancelled;
        // Leaving after the publisher has cancelled resolves that cancellation.
        if (schedulerEvent.HostCancelledAtUtcMs != null)
        {
            schedulerEvent.HostCancelResolution = SchedulerHostCancelResolution.Left;
        }
        // The note records whether the leave came after a publisher cancellation.
        AddChange(schedulerEvent, SchedulerEventChangeType.Cancelled,
            note: schedulerEvent.HostCancelledAtUtcMs != null ? "left after the publisher cancelled it" : "left by this participant");
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    // Carrying on after a publisher cancellation: this only records the decision.
    public async Task<SchedulerEventResult> StayInEvent(long eventId, CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        // Staying only means something after the publisher has cancelled; otherwise the call is
        // refused.
        if (schedulerEvent.HostCancelledAtUtcMs == null)
        {
            return SchedulerEventResult.Fail("the publisher has not cancelled this event");
        }
        // An event already cancelled here, for example by LeaveEvent, or one that is completed
        // cannot be stayed in.
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled ||
            schedulerEvent.Status == SchedulerEventStatus.Completed)
        {
            return SchedulerEventResult.Fail("this event is over");
        }
        // Only the resolution and a change entry are saved. No nudge follows, so this method sends
        // nothing to the worker.
        schedulerEvent.HostCancelResolution = SchedulerHostCancelResolution.Stayed;
        AddChange(schedulerEvent, SchedulerEventChangeType.ParticipantJoined, note: "kept running here after the publisher cancelled it");
        await _context.SaveChangesAsync(cancellationToken);
        return SchedulerEventResult.Ok(eventId);
    }

    // The event's new window. Extending the end of an event that has already started is the same
    // call.
    public async Task<SchedulerEventResult> Reschedule(long eventId, long startUtcMs, long endUtcMs,
        CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        if (schedulerEvent.IsRemoteOrigin)
        {
            return SchedulerEventResult.Fail("only the participant that published an event can reschedule it");
        }
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled ||
            schedulerEvent.Status == SchedulerEventStatus.Completed)
        {
            return SchedulerEventResult.Fail("this event is over");
        }
        // An event that has begun can still have its end moved, but not its start.
        var started = Now() >= schedulerEvent.StartUtcMs;
        if (started && startUtcMs != schedulerEvent.StartUtcMs)
        {
            return SchedulerEventResult.Fail("this event has already started; only its end can be changed");
        }
        // A started event only needs its new end to lie in the future. An event that has not
        // started goes through WindowProblem, which can pull a past requested start up to now.
        var windowProblem = started
            ? (endUtcMs > Now() ? null : "the new end has already passed; cancel the event instead")
            : WindowProblem(ref startUtcMs, endUtcMs);
        if (windowProblem != null)
        {
            return SchedulerEventResult.Fail(windowProblem);
        }
        // The comparison runs after any clamping, so a request equal to the current window returns
        // success without a version bump.
        if (startUtcMs == schedulerEvent.StartUtcMs && endUtcMs == schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Ok(eventId);
        }

        // Moving the end later counts as an extension even when the start moves too.
        var extended = endUtcMs > schedulerEvent.EndUtcMs;
        var previousStart = schedulerEvent.StartUtcMs;
        var previousEnd = schedulerEvent.EndUtcMs;
        // The new window is set on the tracked event first, because HeldPortBlocks reads
        // forEvent's start and end to decide which other events overlap.
        schedulerEvent.StartUtcMs = startUtcMs;
        schedulerEvent.EndUtcMs = endUtcMs;

        // The event keeps its port blocks, so a move that would overlap another event's ports on the
        // same core is refused.
        var portProblem = await PortClashAfterMove(schedulerEvent, cancellationToken);
        if (portProblem != null)
        {
            // The old window is restored in memory; nothing has been saved yet, so the event is
            // left as it was.
            schedulerEvent.StartUtcMs = previousStart;
            schedulerEvent.EndUtcMs = previousEnd;
            return SchedulerEventResult.Fail(portProblem);
        }

        // Only a running Active event that gets a later end becomes Extended; a shortened event
        // keeps its status.
        if (started && schedulerEvent.Status == SchedulerEventStatus.Active && extended)
        {
            schedulerEvent.Status = SchedulerEventStatus.Extended;
        }

        // Every real move bumps the version, and the change type records either an extension or a
        // plain reschedule.
        schedulerEvent.ScheduleVersion++;
        AddChange(schedulerEvent, extended ? SchedulerEventChangeType.Extended : SchedulerEventChangeType.Rescheduled);
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    public async Task<SchedulerEventResult> CancelEvent(long eventId, string? reason,
        CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent.FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }
        if (schedulerEvent.IsRemoteOrigin)
        {
            return SchedulerEventResult.Fail("only the participant that published an event can cancel it; reject it instead");
        }
        // Only an event already cancelled returns early; a Completed event is set to Cancelled
        // like any other.
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled)
        {
            return SchedulerEventResult.Ok(eventId);
        }

        // The reason, which may be null, becomes the change note.
        schedulerEvent.Status = SchedulerEventStatus.Cancelled;
        AddChange(schedulerEvent, SchedulerEventChangeType.Cancelled, note: reason);
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    // Every stream of the event is built at one codec, sample rate and packet time, which must be one
    // every participant's core can carry.
    internal static string? ValidateStreamFormat(SchedulerEventModel schedulerEvent)
    {
        // The codec string is converted with Utilities.StringToCodec, and only L16 and L24 pass.
        var codec = Utilities.StringToCodec(schedulerEvent.StreamCodec);
        if (codec != Codec.L16 && codec != Codec.L24)
        {
            return "event streams must be L16 or L24";
        }
        // For example, 48000 Hz with L24 and a 1000 µs packet time passes, while 32000 Hz fails
        // here whatever the codec.
        if (schedulerEvent.StreamSampleRate is not (44100 or 48000 or 96000))
        {
            return "event streams must be 44.1, 48 or 96 kHz";
        }
        if (schedulerEvent.StreamPacketTimeMicroseconds is not (125 or 250 or 1000 or 4000 or 10000 or 20000))
        {
            return "event streams need a standard packet time";
        }
        return null;
    }

    // Everything the event needs at the chosen sites: the site rows, and one core row per ather-core
    // with its port block and peer index.
    //
    // keptPortBases remembers where each core already was when accepting again; such a base is only
    // reused if it is still free.
    private async Task<SchedulerEventResult> AttachSites(
        SchedulerEventModel schedulerEvent,
        SchedulerParticipantModel localParticipant,
        SchedulerEventParticipantModel eventParticipant,
        IReadOnlyList<long> siteIds,
        CancellationToken cancellationToken,
        IReadOnlyDictionary<long, int>? keptPortBases = null)
    {
        // One block size, taken from the event's reserved slots, is used for every ather-core.
        var blockSize = SchedulerPortMath.BlockSize(schedulerEvent.ReservedPortSlots);

        var resolved = new List<(SchedulerSiteModel site, AtherInstanceModel atherInstance, string audioAddress)>();
        // A repeated site id is handled once. Each site must exist, belong to the local
        // participant, and have an existing ather-core that resolves to a routable audio address;
        // the first failure ends the call.
        foreach (var siteId in siteIds.Distinct())
        {
            var site = await _context.SchedulerSite.FirstOrDefaultAsync(r => r.Id == siteId, cancellationToken);
            if (site == null)
            {
                return SchedulerEventResult.Fail($"site {siteId} does not exist");
            }
            if (site.SchedulerParticipantModelId != localParticipant.Id!.Value)
            {
                return SchedulerEventResult.Fail($"site '{site.Name}' belongs to another participant");
            }
            if (site.AtherInstanceModelId == null)
            {
                return SchedulerEventResult.Fail($"site '{site.Name}' has no ather-core, so it cannot carry audio");
            }
            var atherInstance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == site.AtherInstanceModelId!.Value, cancellationToken);
            if (atherInstance == null)
            {
                return SchedulerEventResult.Fail($"site '{site.Name}' points at a missing ather-core");
            }
            var audioAddress = ResolveAudioAddress(atherInstance);
            if (string.IsNullOrWhiteSpace(audioAddress))
            {
                return SchedulerEventResult.Fail($"the core for site '{site.Name}' has no audio address peers could reach");
            }
            resolved.Add((site, atherInstance, audioAddress));
            // A site row is staged for each site as soon as it passes its checks.
            _context.SchedulerEventSite.Add(new SchedulerEventSiteModel
            {
                SchedulerEventModelId = schedulerEvent.Id!.Value,
                SchedulerSiteModelId = siteId
            });
        }
        // The sites on one ather-core share one core row.
        var groupedSites = resolved.GroupBy(r => r.atherInstance.Id!.Value).ToList();

        foreach (var group in groupedSites)
        {
            // The group's first site names the core and supplies the code in its PeerKey; the
            // audio address belongs to the shared ather-core.
            var (firstSite, atherInstance, audioAddress) = group.First();
            int? portBase;
            // A kept base is reused only if it still fits the range and overlaps no other event's
            // block; otherwise a new block is allocated.
            if (keptPortBases != null && keptPortBases.TryGetValue(atherInstance.Id!.Value, out var keptBase)
                && await PortBaseStillFree(atherInstance, keptBase, blockSize, schedulerEvent, cancellationToken))
            {
                portBase = keptBase;
            }
            else
            {
                portBase = await AllocatePortBase(atherInstance, blockSize, schedulerEvent, cancellationToken);
            }
            // A null result means no free block of this size exists in the core's scheduler port
            // range.
            if (portBase == null)
            {
                return SchedulerEventResult.Fail($"the core for site '{firstSite.Name}' has no free ports left in its scheduler port range");
            }

            // Peer indexes are unique among the event's cores.
            var existingIndexes = await _context.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value)
                .Select(c => c.PeerIndex)
                .ToListAsync(cancellationToken);

            // With a local abbreviation "AB", a first site code "S1" and sites named Studio and
            // Booth, this gives the PeerKey "AB-S1" and the DisplayName "AB / Studio, Booth".
            var eventCore = new SchedulerEventCoreModel
            {
                SchedulerEventModelId = schedulerEvent.Id!.Value,
                SchedulerEventParticipantModelId = eventParticipant.Id!.Value,
                SchedulerSiteModelId = firstSite.Id,
                AtherInstanceModelId = atherInstance.Id,
                PeerKey = $"{localParticipant.Abbreviation}-{firstSite.Code}",
                DisplayName = $"{localParticipant.Abbreviation} / {string.Join(", ", group.Select(r => r.site.Name))}",
                AudioIpAddress = audioAddress,
                PortBase = portBase.Value,
                PeerIndex = SchedulerPeerIndexAllocator.NextFree(existingIndexes),
                PushState = SchedulerCorePushState.Pending
            };
            _context.SchedulerEventCore.Add(eventCore);
            await _context.SaveChangesAsync(cancellationToken);
        }
        return SchedulerEventResult.Ok(schedulerEvent.Id);
    }

    // Whether a port base handed out earlier still fits the core's range and overlaps no port block
    // held for another event.
    private async Task<bool> PortBaseStillFree(AtherInstanceModel instance, int portBase, int blockSize, SchedulerEventModel forEvent,
        CancellationToken cancellationToken)
    {
        // A base that no longer fits inside the core's configured range is rejected before any
        // query runs.
        if (!SchedulerPortMath.FitsInRange(portBase, blockSize, instance.SchedulerPortRangeStart, instance.SchedulerPortRangeEnd))
        {
            return false;
        }
        var held = await HeldPortBlocks(instance.Id!.Value, forEvent, cancellationToken);
        // All held blocks are compared, and a single overlap is enough to refuse.
        return held.All(other => !SchedulerPortMath.BlocksOverlap(portBase, blockSize, other.Block.PortBase, other.Block.Size));
    }

    // A free port block for the event on an ather-core, clear of every block held there.
    private async Task<int?> AllocatePortBase(AtherInstanceModel instance, int blockSize, SchedulerEventModel forEvent,
        CancellationToken cancellationToken)
    {
        // The held blocks' event names are dropped here; only their positions matter to the
        // allocator.
        var held = (await HeldPortBlocks(instance.Id!.Value, forEvent, cancellationToken)).Select(h => h.Block).ToList();
        return SchedulerPortAllocator.Allocate(instance.SchedulerPortRangeStart, instance.SchedulerPortRangeEnd, blockSize, held);
    }

    // Every port block held at one ather-core by other events that are neither cancelled nor completed
    // and whose span, including the push lead, overlaps the given event's.
    public async Task<List<(SchedulerPortBlock Block, string ForEvent)>> HeldPortBlocks(long atherInstanceId,
        SchedulerEventModel forEvent, CancellationToken cancellationToken)
    {
        // This event and each other event are widened by the push lead at their start, so blocks
        // are kept apart from lead time before the start until the end.
        var lead = (long)SchedulerEventOrchestrator.PushLead.TotalMilliseconds;
        var fromUtcMs = forEvent.StartUtcMs - lead;
        var toUtcMs = forEvent.EndUtcMs;
        // Rows of the same event are excluded, as are cancelled or completed events. The
        // comparisons are strict, so an event whose lead-adjusted start equals this event's end,
        // or whose end equals this event's lead-adjusted start, does not count.
        var held = await (from core in _context.SchedulerEventCore
                where core.AtherInstanceModelId == atherInstanceId
                      && core.SchedulerEventModelId != forEvent.Id
                join e in _context.SchedulerEvent on (long?)core.SchedulerEventModelId equals e.Id
                where e.Status != SchedulerEventStatus.Cancelled
                      && e.Status != SchedulerEventStatus.Completed
                      && e.StartUtcMs - lead < toUtcMs
                      && e.EndUtcMs > fromUtcMs
                select new { core.PortBase, core.SchedulerEventModelId, e.Name, e.Status, e.StartUtcMs, e.EndUtcMs, e.ReservedPortSlots })
            .ToListAsync(cancellationToken);
        // Math.Max(1, …) gives an event with zero reserved slots a block one slot in size. Each
        // block carries its event's name for clash messages.
        return held.Select(x => (new SchedulerPortBlock(x.PortBase, SchedulerPortMath.BlockSize(Math.Max(1, x.ReservedPortSlots))), x.Name)).ToList();
    }

    // A moved event keeps its port blocks, so the move is refused if any of its cores would then
    // overlap a block another event holds in the new span.
    private async Task<string?> PortClashAfterMove(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
    {
        // The block size comes from this event's own reserved slots.
        var blockSize = SchedulerPortMath.BlockSize(schedulerEvent.ReservedPortSlots);
        var cores = await _context.SchedulerEventCore
            .Where(c => c.SchedulerEventModelId == schedulerEvent.Id && c.AtherInstanceModelId != null)
            .ToListAsync(cancellationToken);
        // The first overlap found on any core ends the check, with a message that names both
        // events.
        foreach (var core in cores)
        {
            var held = await HeldPortBlocks(core.AtherInstanceModelId!.Value, schedulerEvent, cancellationToken);
            foreach (var other in held)
            {
                if (SchedulerPortMath.BlocksOverlap(core.PortBase, blockSize, other.Block.PortBase, other.Block.Size))
                {
                    // The range shown is inclusive: a base of 40000 with a block of 8 reads
                    // "40000-40007".
                    return $"core '{core.DisplayName}' would need ports {core.PortBase}-{core.PortBase + blockSize - 1} while '{other.ForEvent}' is using them";
                }
            }
        }
        return null;
    }

    // The address peers should send audio to: the gRPC host if it is routable, else the audio
    // interface address, else the public address.
    internal static string ResolveAudioAddress(AtherInstanceModel instance)
    {
        if (Uri.TryCreate(instance.GrpcUri, UriKind.Absolute, out var uri) && IsRoutableToPeers(uri.Host))
        {
            return uri.Host;
        }
        if (!string.IsNullOrWhiteSpace(instance.AudioInterfaceAddress) && IsRoutableToPeers(instance.AudioInterfaceAddress))
        {
            // The audio interface address is tested as stored, while the public address below is
            // trimmed first.
            return instance.AudioInterfaceAddress;
        }
        // An empty string means no usable address, and AttachSites turns that into a failure.
        return !string.IsNullOrWhiteSpace(instance.PublicIpAddress) && IsRoutableToPeers(instance.PublicIpAddress.Trim())
            ? instance.PublicIpAddress.Trim()
            : string.Empty;
    }

    private static bool IsRoutableToPeers(string host)
    {
        if (string.IsNullOrWhiteSpace(host))
        {
            return false;
        }
        if (System.Net.IPAddress.TryParse(host, out var address))
        {
            return !System.Net.IPAddress.IsLoopback(address) && !address.Equals(System.Net.IPAddress.Any) && !address.Equals(System.Net.IPAddress.IPv6Any);
        }
        // Host names are refused only when they equal "localhost", in any case.
        return !host.Equals("localhost", StringComparison.OrdinalIgnoreCase);
    }

    // Checks an event window; a start in the past is moved up to now.
    private static string? WindowProblem(ref long startUtcMs, long endUtcMs)
    {
        // The end is checked before the start is clamped. With now = 1000, a start of 500 and an
        // end of 2000, the start becomes 1000 and the window passes; an end of 1000 fails as
        // already passed.
        var now = Now();
        if (endUtcMs <= now)
        {
            return "the event's end has already passed";
        }
        if (startUtcMs < now)
        {
            startUtcMs = now;
        }
        // After clamping, this can only fail when the requested start was at or after an end that
        // still lies in the future.
        return endUtcMs > startUtcMs ? null : "the event must end after it starts";
    }

    /// <summary>
    /// Returns Unix milliseconds in UTC, the unit of the *UtcMs values this file compares against.
    /// </summary>
    private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens.
    /// </summary>
    private static string NewEventGuid() => Guid.NewGuid().ToString("N");

    /// <summary>
    /// Each row becomes "key:roleId", and the rows are sorted ordinally and joined by commas. So
    /// row order does not matter, but duplicates do.
    /// </summary>
    internal static string Fingerprint(IEnumerable<(string PartyLineKey, long WebPanelRoleModelId)> rows) =>
        string.Join(",", rows.Select(r => $"{r.PartyLineKey}:{r.WebPanelRoleModelId}").OrderBy(r => r, StringComparer.Ordinal));

    private static string NormalizeBaseUrl(string baseUrl)
    {
        var normalized = baseUrl.Trim().TrimEnd('/');
        if (!normalized.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
            !normalized.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            normalized = "http://" + normalized;
        }
        return normalized;
    }

    /// <summary>
    /// The entry is only staged: the event must already have an Id, and the caller's next save
    /// writes it.
    /// </summary>
    private void AddChange(SchedulerEventModel schedulerEvent, SchedulerEventChangeType type, string? userName = null, string? note = null)
    {
        _context.SchedulerEventChange.Add(new SchedulerEventChangeModel
        {
            SchedulerEventModelId = schedulerEvent.Id!.Value,
            ChangeType = type,
            UserName = userName,
            AtUtcMs = Now(),
            Note = note
        });
    }

    /// <summary>
    /// Renames an event, changes its description, or both. The event admin
    /// changes it here; anyone else's change is relayed to the administrator.
    /// </summary>
    public async Task<SchedulerEventResult> Rename(long eventId, string name, string? description,
        string? actor, CancellationToken cancellationToken)
    {
        var schedulerEvent = await _context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");

        if (schedulerEvent.Status is SchedulerEventStatus.Cancelled or SchedulerEventStatus.Completed
            || Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        // A null name is treated as empty and refused.
        var trimmed = (name ?? string.Empty).Trim();
        if (trimmed.Length == 0) return SchedulerEventResult.Fail("the event needs a name");
        if (trimmed.Length > 200) return SchedulerEventResult.Fail("the event's name can be at most 200 characters");

        // A blank description is stored as null; anything else is trimmed and capped at 1000
        // characters.
        var describedAs = string.IsNullOrWhiteSpace(description) ? null : description!.Trim();
        if (describedAs is not null && describedAs.Length > 1000)
            return SchedulerEventResult.Fail("the event's description can be at most 1000 characters");

        var renamed = trimmed != schedulerEvent.Name;
        // The stored description is normalised the same way, so whitespace-only differences do not
        // count as a change.
        var redescribed = describedAs != (string.IsNullOrWhiteSpace(schedulerEvent.Description) ? null : schedulerEvent.Description!.Trim());
        // When nothing changed, the call succeeds without saving or logging any activity.
        if (!renamed && !redescribed) return SchedulerEventResult.Ok(eventId);

        // A non-administrator does not change its own copy. The request is checked against
        // EditProblem and sent to the administrator, whose answer becomes this call's result.
        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
        {
            var forbidden = await EditProblem(schedulerEvent, "rename it", cancellationToken);
            if (forbidden is not null) return SchedulerEventResult.Fail(forbidden);

            var local = await _context.SchedulerParticipant
                .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
            return await RelayToAdministrator(schedulerEvent, local, new SchedulerFederationRequestChangeDto
            {
                EventGuid = schedulerEvent.EventGuid,
                RequestingParticipant = SchedulerFederationClient.Describe(local),
                Kind = SchedulerFederationChangeKind.Rename,
                Name = trimmed,
                Description = describedAs
            }, cancellationToken);
        }

        // The old name is kept for the activity message.
        var previous = schedulerEvent.Name;
        schedulerEvent.Name = trimmed;
        schedulerEvent.Description = describedAs;

        // A relayed rename is said for the one who asked.
        var musician = actor ?? await LocalName(cancellationToken);
        // The message names either a rename or a description change, and seenHere is true only
        // when no actor was passed.
        SchedulerActivity.Share(_context, schedulerEvent, SchedulerEventChangeType.Renamed, musician,
            renamed
                ? $"{musician} renamed the event from \"{previous}\" to \"{trimmed}\""
                : $"{musician} changed the event's description",
            seenHere: actor is null, changeGuid: null);

        await _context.SaveChangesAsync(cancellationToken);
        // The nudge comes only after a successful save, and it is skipped when _signal is null.
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// Forwards to AddPartyLine with no actor.
    /// </summary>
    public Task<SchedulerEventResult> CreatePartyLine(long eventId, string label, string page,
        CancellationToken cancellationToken = default) =>
        AddPartyLine(eventId, label, page, actor: null, cancellationToken);

    /// <summary>
    /// Lets the event admin answer what they were asked when a participant
    /// turned up holding different Quamenia Core versions.
    /// </summary>
    public Task<SchedulerEventResult> AdmitParticipant(long eventId, long participantId,
        CancellationToken cancellationToken = default) =>
        DecideOnParticipant(eventId, participantId, admit: true, cancellationToken);

    /// <summary>
    /// Declines a participant who was waiting to be admitted, with the same
    /// effect as answering the question themselves by declining.
    /// </summary>
    public Task<SchedulerEventResult> DeclineParticipant(long eventId, long participantId,
        CancellationToken cancellationToken = default) =>
        DecideOnParticipant(eventId, participantId, admit: false, cancellationToken);

    /// <summary>
    /// Stores the event admin's answer about a participant held for its core versions.
    /// </summary>
    private async Task<SchedulerEventResult> DecideOnParticipant(
        long eventId, long participantId, bool admit, CancellationToken cancellationToken)
    {
        var schedulerEvent = await _context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        // The administrator check comes before the "over" check, so a non-administrator gets that
        // message even for an event that has ended.
        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
            return SchedulerEventResult.Fail("only the event admin can admit or decline a participant");

        if (schedulerEvent.Status is SchedulerEventStatus.Cancelled or SchedulerEventStatus.Completed
            || Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        var eventParticipant = await _context.SchedulerEventParticipant
            .Include(s => s.Participant)
            .FirstOrDefaultAsync(
                s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == participantId,
                cancellationToken);
        if (eventParticipant is null) return SchedulerEventResult.Fail("that participant is not in this event");
        // Admitting leaves the status at AwaitingApproval and only sets AdmittedDespiteMismatch, so the flag
        // is what stops the same participant being admitted twice.
        if (eventParticipant.InviteStatus != SchedulerParticipantInviteStatus.AwaitingApproval
            || eventParticipant.AdmittedDespiteMismatch)
        {
            return SchedulerEventResult.Fail("that participant is not waiting to be admitted");
        }

        // Not once it has started: a participant admitted now would be in a mesh
        // that had already been built without them.
        if (schedulerEvent.MeshFrozenAtUtcMs is not null || Now() >= schedulerEvent.StartUtcMs)
            return SchedulerEventResult.Fail(
                "the event has started, so it no longer admits a participant held out for its core versions");

        var name = await LocalName(cancellationToken);
        var who = eventParticipant.Participant?.Name ?? "a participant";
        // A stored list such as "a,b" is shown as "a, b", and null shows as empty.
        var versions = (eventParticipant.MismatchedCoreVersions ?? "").Replace(",", ", ");

        // Admitting only sets AdmittedDespiteMismatch and leaves the status at AwaitingApproval;
        // declining sets Rejected along with the response time.
        if (admit)
        {
            eventParticipant.AdmittedDespiteMismatch = true;
        }
        else
        {
            eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Rejected;
            eventParticipant.RespondedAtUtcMs = Now();
        }
        // The wording of the note follows the decision.
        SchedulerActivity.Note(_context, schedulerEvent, SchedulerEventChangeType.InviteAnswered, name,
            admit
                ? $"{name} admitted {who} despite its cores running Quamenia Core {versions}"
                : $"{name} declined {who}, whose cores run Quamenia Core {versions}");

        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// Sets how the event handles participants whose Quamenia Core versions
    /// differ; only the event admin can change it.
    /// </summary>
    public async Task<SchedulerEventResult> SetMismatchedCorePolicy(
        long eventId, SchedulerMismatchedCorePolicy policy, CancellationToken cancellationToken = default)
    {
        // Enum.IsDefined refuses integer values that are cast to the enum type but name no member.
        if (!Enum.IsDefined(policy)) return SchedulerEventResult.Fail("unknown policy");

        var schedulerEvent = await _context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
            return SchedulerEventResult.Fail("only the event admin can change how mismatched core versions are handled");
        if (schedulerEvent.Status is SchedulerEventStatus.Cancelled or SchedulerEventStatus.Completed)
            return SchedulerEventResult.Fail("this event is over");
        // Setting the current policy again changes nothing and saves nothing.
        if (schedulerEvent.MismatchedCorePolicy == policy) return SchedulerEventResult.Ok(eventId);

        schedulerEvent.MismatchedCorePolicy = policy;
        // RosterChanged is given the event before the save, as in InviteParticipant.
        SchedulerFederationIngestService.RosterChanged(schedulerEvent);
        var name = await LocalName(cancellationToken);
        // Any defined policy other than Admit or Decline is described as "ask".
        SchedulerActivity.Note(_context, schedulerEvent, SchedulerEventChangeType.LockChanged, name,
            name + " set participants with other core versions to: " + policy switch
            {
                SchedulerMismatchedCorePolicy.Admit => "admit automatically",
                SchedulerMismatchedCorePolicy.Decline => "decline automatically",
                _ => "ask"
            });
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// Locks or unlocks the event; only the event admin can, and not once
    /// the event is over.
    /// </summary>
    public async Task<SchedulerEventResult> SetLock(long eventId, bool locked,
        CancellationToken cancellationToken = default)
    {
        var schedulerEvent = await _context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
            return SchedulerEventResult.Fail("only the event admin can lock or unlock the event");
        if (schedulerEvent.Status is SchedulerEventStatus.Cancelled or SchedulerEventStatus.Completed)
            return SchedulerEventResult.Fail("this event is over");

        // Asking for the current lock state returns success without a save or an activity entry.
        if (schedulerEvent.IsLocked == locked) return SchedulerEventResult.Ok(eventId);

        schedulerEvent.IsLocked = locked;
        var name = await LocalName(cancellationToken);
        // seenHere is true because the change was made on this instance.
        SchedulerActivity.Share(_context, schedulerEvent, SchedulerEventChangeType.LockChanged, name,
            locked
                ? name + " locked the event: only the event admin can edit it"
                : name + " unlocked the event: every participant can edit it",
            seenHere: true, changeGuid: null);
        await _context.SaveChangesAsync(cancellationToken);
        _signal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }


    /// <summary>
    /// The name of this instance's own participant, for the activity trail.
    /// </summary>
    private async Task<string> LocalName(CancellationToken cancellationToken)
    {
        var local = await _context.SchedulerParticipant
            .FirstOrDefaultAsync(p => p.IsLocal, cancellationToken);
        // This is the fallback wording when no local participant row exists.
        return local?.Name ?? "this participant";
    }

    /// <summary>
    /// Works like Fingerprint, over participant and guest id: rows (b, 2) and (a, 1) give
    /// "a:1,b:2".
    /// </summary>
    internal static string RowsSignature(IEnumerable<(string Participant, long GuestId)> rows) =>
        string.Join(",", rows.Select(r => $"{r.Participant}:{r.GuestId}")
            .OrderBy(r => r, StringComparer.Ordinal));

    /// <summary>
    /// The one rule for what an organisation may change about an event: every
    /// organisation may do it while the administrator leaves the event unlocked,
    /// and once it locks, only its own administrator may. The two things a guest
    /// could have locked out, the lock button and the remove button, both come back
    /// to this.
    /// </summary>
    private async Task<string?> EditProblem(SchedulerEventModel schedulerEvent, string what, CancellationToken cancellationToken)
    {
        // This is null when this instance has no row in the event, and CanEdit then receives a
        // null status.
        SchedulerEventParticipantModel? localEventParticipant = await LocalEventParticipant(schedulerEvent.Id!.Value, cancellationToken);
        if (SchedulerAdministration.CanEdit(schedulerEvent, localEventParticipant?.InviteStatus))
        {
            return null;
        }

        // When the event is locked, the message names the lock; otherwise the refusal is put down
        // to an invitation not yet accepted.
        return schedulerEvent.IsLocked
            ? "the event admin has locked this event, so only it can " + what
            : "accept the invitation before you " + what;
    }

    /// <summary>
    /// Sends one change to the organisation that administrates the event. If it has
    /// moved, the answer carries who is administrating now, and the question is asked
    /// again at that address, so a change made against a host that has left does not
    /// simply fail.
    /// </summary>
    private async Task<SchedulerEventResult> RelayToAdministrator(SchedulerEventModel schedulerEvent, SchedulerParticipantModel localParticipant, SchedulerFederationRequestChangeDto request, CancellationToken cancellationToken)
    {
        // Without a federation client, nothing can be relayed.
        if (_federation == null)
        {
            return SchedulerEventResult.Fail("this admin cannot reach the event admin right now");
        }

        // The administrator is the participant recorded as the event's origin.
        SchedulerParticipantModel? administrator = await _context.SchedulerParticipant.FirstOrDefaultAsync(p => p.Id == schedulerEvent.OriginSchedulerParticipantModelId, cancellationToken);
        if (string.IsNullOrWhiteSpace(administrator?.BaseUrl))
        {
            return SchedulerEventResult.Fail("the event admin has no address to reach it on");
        }

        SchedulerFederationCallResult result = await _federation.SendRequestChange(administrator.BaseUrl, request, cancellationToken);
        // The call is retried at most once: only when the first call failed, named a current
        // administrator, and Adopt accepted it. The adoption is saved before the retry, so it
        // holds even if the retry fails.
        if (!result.Success && result.CurrentAdministrator != null && await SchedulerAdministration.Adopt(_context, schedulerEvent, result.CurrentAdministrator, cancellationToken))
        {
            await _context.SaveChangesAsync(cancellationToken);
            _logger.LogInformation("Scheduler: event {Guid} has a new admin, {Admin}; asking it instead", schedulerEvent.EventGuid, result.CurrentAdministrator.Name);
            result = await _federation.SendRequestChange(result.CurrentAdministrator.BaseUrl, request, cancellationToken);
        }

        if (result.Success)
        {
            return SchedulerEventResult.Ok(schedulerEvent.Id);
        }

        // Unreachable failures get a prefix, while other failures pass the administrator's message
        // through unchanged.
        return SchedulerEventResult.Fail(result.Unreachable
            ? "the event admin could not be reached: " + result.Message
            : result.Message);
    }

    /// <summary>
    /// The latest changes of every event, newest first; <paramref name="recent"/> caps how many
    /// (all of them when null).
    /// </summary>
    public async Task<List<SchedulerActivityDto>> GetActivity(int? recent, CancellationToken cancellationToken)
    {
        // Changes are joined to their events and ordered newest first within the query itself.
        var query = _context.SchedulerEventChange
            .Join(_context.SchedulerEvent, c => c.SchedulerEventModelId, e => e.Id, (c, e) => new { Change = c, Event = e })
            .OrderByDescending(x => x.Change.AtUtcMs)
            .Select(x => new SchedulerActivityDto
            {
                Id = x.Change.Id!.Value,
                EventId = x.Event.Id!.Value,
                EventName = x.Event.Name,
                ChangeType = x.Change.ChangeType,
                UserName = x.Change.UserName,
                AtUtcMs = x.Change.AtUtcMs,
                Note = x.Change.Note,
                Read = x.Change.ReadAtUtcMs != null
            });
        // The cap is applied in the database: recent = 0 returns an empty list, and null returns
        // everything.
        return await (recent is { } count ? query.Take(count) : query).ToListAsync(cancellationToken);
    }
}
