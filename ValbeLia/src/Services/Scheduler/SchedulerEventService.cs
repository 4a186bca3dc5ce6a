/*
 * Creates scheduler events owned by the local participant and handles the local side of
 * invitations: accepting, acknowledging and later re-routing an event's feeds and receives. Every
 * method works through one AppDbContext, and the SchedulerRouting helper is built on that same
 * context, so its changes are tracked and saved together with this class's own. Peers are found or
 * created only by their normalized base address. Successful changes end with a Nudge on the
 * optional worker signal, and that call is skipped when no signal was supplied. Failed steps are
 * undone by removing the new event, by rolling back a transaction, or by clearing the change
 * tracker.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The scheduler's server-side logic, at the participant level: creating events, the invite
/// protocol, and sites/feeds/receives routing.
/// </summary>
public partial class SchedulerEventService
{
    private readonly AppDbContext _context;
    private readonly ILogger<SchedulerEventService> _logger;
    private readonly SchedulerWorkerSignal? _signal;
    private readonly SchedulerFederationClient? _federation;
    /// <summary>
    /// Created in the constructor from the same context, so its added and removed rows join this
    /// service's next SaveChangesAsync.
    /// </summary>
    private readonly SchedulerRouting routing;

    public SchedulerEventService(AppDbContext context, ILogger<SchedulerEventService> logger,
        SchedulerWorkerSignal? signal = null, SchedulerFederationClient? federation = null)
    {
        this._context = context;
        this._logger = logger;
        this._signal = signal;
        this._federation = federation;
        this.routing = new SchedulerRouting(context);
    }

    /// <summary>
    /// Finds the known peer running at an address, creating it if this is the first time that address
    /// is named. Addresses are the only identity a federated participant has, so a peer is found by
    /// nothing else.
    /// </summary>
    public async Task<SchedulerParticipantModel> ResolvePeerByAddress(string baseUrl,
        CancellationToken cancellationToken = default)
    {
        // Both the lookup and the stored BaseUrl use the normalized form, so two spellings that
        // normalize alike resolve to one peer row.
        var normalized = NormalizeBaseUrl(baseUrl);

        var existing = await this._context.SchedulerParticipant
            .FirstOrDefaultAsync(participant => participant.BaseUrl == normalized, cancellationToken);

        if (existing is not null)
        {
            // Without a federation client no refresh happens, and refreshed stays false.
            var refreshed = this._federation is not null
                && await this._federation.RefreshPeer(existing, cancellationToken);
            // Saves only when RefreshPeer reports true; otherwise the existing row is returned
            // without a write.
            if (refreshed) await this._context.SaveChangesAsync(cancellationToken);
            return existing;
        }

        // A new peer's name starts as its normalized address, and it is never marked local.
        var created = new SchedulerParticipantModel
        {
            Name = normalized,
            Abbreviation = SchedulerFederationClient.AbbreviateAddress(normalized),
            IsLocal = false,
            BaseUrl = normalized,
        };

        // Asked about for the first time, so the peer is refreshed before the entry is stored.
        if (this._federation is not null) await this._federation.RefreshPeer(created, cancellationToken);

        // RefreshPeer's return value is ignored here, because the new row is stored either way.
        this._context.SchedulerParticipant.Add(created);
        await this._context.SaveChangesAsync(cancellationToken);

        return created;
    }

    /// <summary>
    /// Creates an event on this participant, pinned to its sites, with its event partylines, the local
    /// feeds and receives, and the invitations it was created with.
    /// </summary>
    public async Task<SchedulerEventResult> CreateEvent(SchedulerCreateEventDto dto,
        CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(dto.Name)) return SchedulerEventResult.Fail("the event needs a name");
        var startUtcMs = dto.StartUtcMs;
        string? routingProblem;

        // For an ongoing event the end is derived rather than taken from the request. With start
        // 1000 and Now() 5000, the end is 5000 plus the OngoingHorizon in milliseconds, and
        // EndUtcMs from the request is ignored.
        var endUtcMs = dto.IsOngoing
            ? Math.Max(dto.StartUtcMs, Now()) + (long)OngoingHorizon.TotalMilliseconds
            : dto.EndUtcMs;

        // WindowProblem takes the start by ref, so the start stored on the event is the value it
        // leaves there, which may differ from dto.StartUtcMs.
        var windowProblem = WindowProblem(ref startUtcMs, endUtcMs);
        if (windowProblem is not null) return SchedulerEventResult.Fail(windowProblem);

        // An event may have partylines only, feeds only, or both, but not neither.
        if (dto.PartyLines.Count == 0 && dto.Feeds.Count == 0)
            return SchedulerEventResult.Fail("the event needs at least one event partyline or feed");

        if (dto.SiteIds.Count == 0)
            return SchedulerEventResult.Fail("the event needs at least one site at this participant");

        // The first row with IsLocal set is taken as this participant; without one, no event can
        // be created.
        var localParticipant = await this._context.SchedulerParticipant
            .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);

        if (localParticipant is null)
            return SchedulerEventResult.Fail(
                "this admin has no scheduler participant configured yet; set one up before creating events");

        // The stream format is borrowed from the event's first site.
        var formatSite = await this._context.SchedulerSite
            .FirstOrDefaultAsync(site => site.Id == dto.SiteIds[0], cancellationToken);

        // An unknown or missing partition id falls back to the default partition, which
        // EnsureDefaultAsync returns and is relied on to have an Id.
        var wanted = dto.PartitionId;

        var partitionId = wanted is {} && await this._context.Partition.AnyAsync(p => p.Id == wanted, cancellationToken)
            ? wanted.Value
            : (await Partitions.EnsureDefaultAsync(this._context, cancellationToken)).Id!.Value;

        // When no site row matches the first id, formatSite is null and the default stream format
        // fills the codec, sample rate and packet time.
        var schedulerEvent = new SchedulerEventModel
        {
            PartitionId = partitionId,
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
            IsLocked = dto.IsLocked,
            MismatchedCorePolicy = dto.MismatchedCorePolicy.GetValueOrDefault(),
            CreatedAtUtcMs = Now(),
            StreamCodec = formatSite?.StreamCodec ?? SchedulerStreamFormat.Default.Codec,
            StreamSampleRate = formatSite?.StreamSampleRate ?? SchedulerStreamFormat.Default.SampleRate,
            StreamPacketTimeMicroseconds = formatSite?.StreamPacketTimeMicroseconds
                                           ?? SchedulerStreamFormat.Default.PacketTimeMicroseconds,
            ReservedPortSlots = SchedulerPortMath.ReserveSlots(dto.PartyLines.Count + dto.Feeds.Count)
        };

        // The format is checked before anything is stored, so a bad format leaves no rows behind.
        // The error names the first site, or shows an empty name when that site was not found.
        var formatProblem = ValidateStreamFormat(schedulerEvent);

        if (formatProblem is not null)
            return SchedulerEventResult.Fail($"site '{formatSite?.Name}': {formatProblem}");

        this._context.SchedulerEvent.Add(schedulerEvent);
        // Saved first so the event has the Id that its partylines and host participant rows point
        // to.
        await this._context.SaveChangesAsync(cancellationToken);

        // Keys and port slots follow list order: the third partyline gets key "pl-2", slot 2, and
        // the label "Net 3" when its own label is blank.
        for (var i = 0; i < dto.PartyLines.Count; i++)
        {
            var partyLine = dto.PartyLines[i];

            this._context.SchedulerEventPartyLine.Add(new SchedulerEventPartyLineModel
            {
                SchedulerEventModelId = schedulerEvent.Id!.Value,
                PartyLineKey = $"pl-{i}",
                Label = string.IsNullOrWhiteSpace(partyLine.Label) ? $"Net {i + 1}" : partyLine.Label.Trim(),
                Page = partyLine.Page,
                OrderIndex = i,
                PortSlot = i
            });
        }

        // The creator joins its own event as Host, answered at creation, first in invite order,
        // and allowed to publish non-partyline audio.
        var hostParticipant = new SchedulerEventParticipantModel
        {
            SchedulerEventModelId = schedulerEvent.Id!.Value,
            SchedulerParticipantModelId = localParticipant.Id!.Value,
            InviteStatus = SchedulerParticipantInviteStatus.Host,
            RespondedAtUtcMs = Now(),
            CanPublishNonPartyLineAudio = true,
            InviteOrder = 0
        };

        this._context.SchedulerEventParticipant.Add(hostParticipant);
        await this._context.SaveChangesAsync(cancellationToken);

        // Sites are attached first; routing is replaced only when that succeeds, and a routing
        // problem turns the result into a failure.
        var result = await this.AttachSites(schedulerEvent, localParticipant, hostParticipant, dto.SiteIds, cancellationToken);

        if (result.Success)
        {
            // The host always passes true for publishing non-partyline audio, matching the flag
            // set on the host participant above.
            routingProblem = await this.routing.ReplaceLocal(
                schedulerEvent,
                localParticipant,
                dto.Feeds,
                dto.Receives,
                true,
                cancellationToken);

            if (routingProblem is not null)
                result = SchedulerEventResult.Fail(routingProblem);
        }

        if (!result.Success)
        {
            // On any failure the event row is removed and the failure is returned. Bindings are
            // not rebuilt, and no invites are sent.
            this._context.SchedulerEvent.Remove(schedulerEvent);
            await this._context.SaveChangesAsync(cancellationToken);
            return result;
        }

        await this.routing.RebuildBindings(schedulerEvent, false, cancellationToken);

        // Invites with a blank address are skipped. Invites whose addresses normalize alike are
        // deduplicated, and only the first of them is kept.
        foreach (var invite in dto.Invites
                     .Where(i => !string.IsNullOrWhiteSpace(i.BaseUrl))
                     .DistinctBy(i => NormalizeBaseUrl(i.BaseUrl)))
        {
            await this.AddInvitee(schedulerEvent, localParticipant, invite, cancellationToken);
        }

        // The activity entry names the owner when one was given, and otherwise the local
        // participant.
        SchedulerActivity.Note(this._context, schedulerEvent, SchedulerEventChangeType.Created,
            dto.OwnerName ?? localParticipant.Name,
            schedulerEvent.IsLocked ? "created, locked to the event admin" : "created");

        await this._context.SaveChangesAsync(cancellationToken);

        this._logger.LogInformation(
            "Scheduler: created event {Guid} ({Name}) across {Sites} local site(s)",
            schedulerEvent.EventGuid,
            schedulerEvent.Name,
            dto.SiteIds.Count);

        // The worker is nudged only after the final save, so it sees the complete event.
        this._signal?.Nudge();

        return SchedulerEventResult.Ok(schedulerEvent.Id);
    }

    /// <summary>Accepts an invitation with sites only, without feeds or receives.</summary>
    public Task<SchedulerEventResult> AcceptInvite(
        long eventId,
        IReadOnlyList<long> siteIds,
        CancellationToken cancellationToken = default) =>
        this.AcceptInvite(eventId, siteIds, [], Array.Empty<SchedulerReceiveInputDto>(), cancellationToken);


    /// <summary>
    /// Accepts an invitation and, in the same move, sets which sites feed and receive the event.
    /// </summary>
    public async Task<SchedulerEventResult> AcceptInvite(
        long eventId,
        IReadOnlyList<long> siteIds,
        IReadOnlyList<SchedulerFeedInputDto> feeds,
        IReadOnlyList<SchedulerReceiveInputDto> receives,
        CancellationToken cancellationToken = default)
    {
        string? routingProblem;

        var schedulerEvent = await this._context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);

        if (schedulerEvent is null)
            return SchedulerEventResult.Fail("no such event");
        
        // Only events that came from another participant can be accepted; locally created events
        // already have their creator as Host.
        if (!schedulerEvent.IsRemoteOrigin)
            return SchedulerEventResult.Fail("this participant published that event, so it hosts it already");

        if (siteIds.Count == 0)
            return SchedulerEventResult.Fail("accepting means contributing at least one site");

        // With no feeds and no receives, the event must have at least one partyline that is not
        // hidden to take part through.
        if (feeds.Count is 0 && receives.Count is 0 &&
            !await this._context.SchedulerEventPartyLine.AnyAsync(p => p.SchedulerEventModelId == eventId && !p.Hidden,
                cancellationToken))
            return SchedulerEventResult.Fail(
                "the event has no event partyline, so receive or publish at least one feed to take part");

        // The event counts as over once it is ended or cancelled, or once the current time reaches
        // its end, even while its status is still active.
        if (schedulerEvent.Status is SchedulerEventStatus.Ended or SchedulerEventStatus.Cancelled || Now() >= schedulerEvent.EndUtcMs)
            return SchedulerEventResult.Fail("this event is over");

        var localParticipant = await this._context.SchedulerParticipant
            .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);

        if (localParticipant is null)
            return SchedulerEventResult.Fail("this admin has no scheduler participant configured");

        // Accepting requires an existing participant row for this participant on this event, which
        // means it was invited.
        var eventParticipant = await this._context.SchedulerEventParticipant.FirstOrDefaultAsync(
            s => s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == localParticipant.Id!.Value,
            cancellationToken);

        if (eventParticipant is null)
            return SchedulerEventResult.Fail("this participant was not invited to that event");

        // Held for the rest of the accept when the store is relational, so a failed accept can be rolled back.
        var transaction = this._context.Database.IsRelational()
            ? await this._context.Database.BeginTransactionAsync(cancellationToken)
            : null;

        try
        {
            // Cores and site rows from an earlier accept are removed before the sites are attached again.
            var oldCores = await this._context.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null)
                .ToListAsync(cancellationToken);

            // Each removed core's port base, captured before the core is deleted, so an instance that is
            // attached again keeps its ports.
            var keptPortBases = oldCores.GroupBy(c => c.AtherInstanceModelId!.Value).ToDictionary(g => g.Key, g => g.First().PortBase);

            this._context.SchedulerEventCore.RemoveRange(oldCores);

            // Every site row of the event is removed here, not only the ones tied to instances,
            // before the chosen sites are attached again.
            var oldSites = await this._context.SchedulerEventSite.Where(r => r.SchedulerEventModelId == eventId)
                .ToListAsync(cancellationToken);
            this._context.SchedulerEventSite.RemoveRange(oldSites);
            // These deletions are saved inside the transaction, so a rollback restores them.
            await this._context.SaveChangesAsync(cancellationToken);

            // The captured port bases are passed in, so a site on an instance that was attached
            // before can keep its ports.
            var result = await this.AttachSites(schedulerEvent, localParticipant, eventParticipant, siteIds,
                cancellationToken, keptPortBases);

            if (result.Success)
            {
                // Whether non-partyline audio may be published comes from this participant's row,
                // not from the request.
                routingProblem = await this.routing.ReplaceLocal(
                    schedulerEvent,
                    localParticipant,
                    feeds,
                    receives,
                    eventParticipant.CanPublishNonPartyLineAudio,
                    cancellationToken);

                if (routingProblem is not null)
                    result = SchedulerEventResult.Fail(routingProblem);
            }

            if (!result.Success)
            {
                // After the rollback, the tracker is cleared so entities loaded or changed during
                // the accept are not written by a later save on this context.
                if (transaction != null) await transaction.RollbackAsync(cancellationToken);
                // Drops the tracked changes of the failed accept.
                this._context.ChangeTracker.Clear();
                return result;
            }
            
            await this.routing.RebuildBindings(schedulerEvent, false, cancellationToken);
            
            // Acceptance clears any earlier rejection reason, error and pending host approval.
            eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Accepted;
            eventParticipant.RespondedAtUtcMs = Now();
            eventParticipant.RejectReason = null;
            eventParticipant.LastError = null;
            eventParticipant.AwaitingHostApproval = false;

            SchedulerActivity.Note(this._context, schedulerEvent, SchedulerEventChangeType.InviteAccepted,
                localParticipant.Name, $"accepted with {siteIds.Count} site(s) and {feeds.Count} feed(s)");
            await this._context.SaveChangesAsync(cancellationToken);

            // Committed only after the status change and activity note are saved, so all of them
            // land together.
            if (transaction != null) await transaction.CommitAsync(cancellationToken);

            this._signal?.Nudge();
            return SchedulerEventResult.Ok(eventId);
        }
        finally
        {
            // Runs on every path, including early returns and exceptions, and releases the
            // transaction.
            if (transaction != null) await transaction.DisposeAsync();
        }
    }

    /// <summary>
    /// Marks a pending invitation to this participant as seen, without answering it.
    /// </summary>
    public async Task<SchedulerEventResult> AcknowledgeInvite(long eventId,
        CancellationToken cancellationToken = default)
    {
        var eventParticipant = await this.LocalEventParticipant(eventId, cancellationToken);

        if (eventParticipant is null)
            return SchedulerEventResult.Fail("this participant was not invited to that event");

        // Only pending invitations can be acknowledged; answered ones fail.
        if (eventParticipant.InviteStatus != SchedulerParticipantInviteStatus.Pending)
            return SchedulerEventResult.Fail("this invitation has already been answered");

        // A second acknowledgement succeeds without writing, so the first timestamp is kept.
        if (eventParticipant.Acknowledged)
            return SchedulerEventResult.Ok(eventId);

        eventParticipant.Acknowledged = true;
        eventParticipant.AcknowledgedAtUtcMs = Now();

        // The acknowledgement has not been delivered yet.
        eventParticipant.AcknowledgeDelivered = false;

        await this._context.SaveChangesAsync(cancellationToken);

        this._signal?.Nudge();

        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// Changes which sites here feed and receive the event, for the host or a participant that already
    /// accepted. Selecting no feeds is allowed.
    /// </summary>
    public async Task<SchedulerEventResult> SetRouting(long eventId,
        IReadOnlyList<SchedulerFeedInputDto> feeds,
        IReadOnlyList<SchedulerReceiveInputDto> receives,
        CancellationToken cancellationToken = default)
    {
        string? routingProblem;

        var schedulerEvent = await this._context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        // Same over rule as accepting: ended, cancelled, or past the end time.
        if (Now() >= schedulerEvent.EndUtcMs || schedulerEvent.Status is SchedulerEventStatus.Ended or SchedulerEventStatus.Cancelled) return SchedulerEventResult.Fail("this event is over");

        var localParticipant = await this._context.SchedulerParticipant
            .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);

        var eventParticipant = await this.LocalEventParticipant(eventId, cancellationToken);

        if (localParticipant is null || eventParticipant is null)
            return SchedulerEventResult.Fail("this participant is not part of that event");

        // Pending and any other status fall through to the default case and fail.
        switch (eventParticipant.InviteStatus)
        {
            // The event's host and participants that accepted may change their routing.
            case SchedulerParticipantInviteStatus.Host:
            case SchedulerParticipantInviteStatus.Accepted:
            {
                // What the local sites fed before the change, so a changed feed set can be shared.
                var before = await DescribeLocalFeeds(eventId, localParticipant.Id!.Value, cancellationToken);
                // The labels before the change are handed to ShareFeedChanges together with the
                // labels after it.
                var labelsBefore = await this.routing.FeedLabelsOf(eventId, localParticipant.Id!.Value, cancellationToken);
                routingProblem = await this.routing.ReplaceLocal(
                    schedulerEvent,
                    localParticipant,
                    feeds,
                    receives,
                    eventParticipant.CanPublishNonPartyLineAudio,
                    cancellationToken);

                if (routingProblem is not null)
                {
                    // Drops the partial changes of an edit that failed validation.
                    this._context.ChangeTracker.Clear();
                    return SchedulerEventResult.Fail(routingProblem);
                }

                await this.routing.RebuildBindings(schedulerEvent, false, cancellationToken);

                // Changes are shared only for an event this participant administers, and only when
                // the feed description actually differs.
                if (SchedulerAdministration.IsAdministrator(schedulerEvent) && before != await DescribeLocalFeeds(eventId, localParticipant.Id!.Value, cancellationToken))
                {
                    // Shares what the local sites now feed; when nothing was shared, the schedule version
                    // still moves on.
                    if (!SchedulerActivity.ShareFeedChanges(this._context, schedulerEvent, localParticipant.Name,
                            labelsBefore, await this.routing.FeedLabelsOf(eventId, localParticipant.Id!.Value, cancellationToken), true))
                    {
                        // When ShareFeedChanges returns false, the schedule version still goes up
                        // by one before the save.
                        schedulerEvent.ScheduleVersion++;
                    }

                    await this._context.SaveChangesAsync(cancellationToken);
                }

                this._signal?.Nudge();
                return SchedulerEventResult.Ok(eventId);
            }

            default:
                // The event exists, but this participant has neither accepted nor hosted it, so
                // its routing cannot change.
                return SchedulerEventResult.Fail("accept the invitation first");
        }
    }

    /// <summary>
    /// Invites another participant, given their scheduler address, to an event already scheduled here.
    /// </summary>
    public Task<SchedulerEventResult> InviteParticipant(
        long eventId, SchedulerInviteInputDto invite,
        CancellationToken cancellationToken = default) =>
        this.InviteParticipant(eventId, invite, null, cancellationToken);
}
