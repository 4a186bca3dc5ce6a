using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Records what a peer admin has to say about an event: the invitation that
/// opens one, and each participant's answer.
/// </summary>
public partial class SchedulerFederationIngestService
{
    private AppDbContext _context;
    private Microsoft.Extensions.Logging.ILogger<SchedulerFederationIngestService> _logger;
    private SchedulerEventService _events;
    private SchedulerWorkerSignal _signal;
    private SchedulerFederationClient _federation;
    private readonly SchedulerRouting routing;
    private AtherInstanceManager _instanceManager;

    public SchedulerFederationIngestService(AppDbContext context,
        Microsoft.Extensions.Logging.ILogger<SchedulerFederationIngestService> logger,
        SchedulerEventService events = null,
        SchedulerWorkerSignal signal = null,
        SchedulerFederationClient federation = null,
        AtherInstanceManager instanceManager = null)
    {
        _context = context;
        _logger = logger;
        _events = events;
        _signal = signal;
        _federation = federation;
        _instanceManager = instanceManager;
        routing = new SchedulerRouting(_context);
    }

    /// <summary>This admin's own participant, or null when there is none.</summary>
    public async Task<SchedulerParticipantModel> GetLocalParticipant(CancellationToken cancellationToken = default)
    {
        return await _context.SchedulerParticipant
            .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
    }

    /// <summary>
    /// Finds the participant a peer describes, recording it the first time we see
    /// it. The same admin reached at the same base URL is the same participant;
    /// what the peer calls itself is taken at face value.
    /// </summary>
    public async Task<SchedulerParticipantModel> ResolvePeerParticipant(
        SchedulerFederationParticipantDto dto, CancellationToken cancellationToken = default)
    {
        string baseUrl = dto.BaseUrl.TrimEnd('/');

        SchedulerParticipantModel existing = await _context.SchedulerParticipant
            .FirstOrDefaultAsync(participant => participant.BaseUrl == baseUrl, cancellationToken);

        if (existing != null)
        {
            existing.LastSeenAtUtcMs = Now();
            SchedulerFederationClient.ApplyAdvertisedName(existing, dto);

            // A known peer whose identity was never recorded gets it recorded now.
            if (existing.AdminId == null && _federation != null)
                await _federation.RecordIdentity(existing, cancellationToken);

            return existing;
        }

        SchedulerParticipantModel created = new SchedulerParticipantModel
        {
            Name = dto.Name,
            Abbreviation = dto.Abbreviation,
            IsLocal = false,
            BaseUrl = baseUrl,
            LastSeenAtUtcMs = Now(),
            NameConfirmedAtUtcMs = string.IsNullOrWhiteSpace(dto.Name) ? null : Now()
        };

        SchedulerFederationClient.ApplyAdvertisedVersion(created, dto.AdminVersion);
        if (_federation != null)
            await _federation.RecordIdentity(created, cancellationToken);

        _context.SchedulerParticipant.Add(created);
        _logger.LogInformation(
            "Scheduler: recorded a new peer participant {Name} at {BaseUrl}", created.Name, baseUrl);
        return created;
    }

    /// <summary>
    /// Opens an event from a peer's invitation, or refreshes the copy already
    /// held if the invitation is a re-issue.
    /// </summary>
    public async Task<SchedulerFederationAckDto> ApplyInvite(
        SchedulerFederationInviteDto invite, CancellationToken cancellationToken = default)
    {
        if (invite.EndUtcMs <= invite.StartUtcMs)
            return SchedulerFederationAckDto.Refused("the event's window ends before it starts");

        if (invite.PartyLines.Count == 0 && invite.Feeds.Count == 0)
            return SchedulerFederationAckDto.Refused(
                "the event carries no party lines and no feeds");

        SchedulerParticipantModel localParticipant = await GetLocalParticipant(cancellationToken);
        if (localParticipant == null)
        {
            return SchedulerFederationAckDto.Refused(
                "this admin has no local scheduler participant configured, so it cannot take part in events");
        }

        SchedulerEventModel existing = await _context.SchedulerEvent
            .Include(e => e.PartyLines)
            .Include(e => e.Participants)
            .FirstOrDefaultAsync(e => e.EventGuid == invite.EventGuid, cancellationToken);

        if (existing != null && !existing.IsRemoteOrigin)
        {
            return SchedulerFederationAckDto.Refused(
                "an event with that id is administered by this participant");
        }

        // Only the event's administrator may overwrite a definition already held.
        if (existing != null)
        {
            var stranger = await NotFromAdministrator(
                existing, invite.OriginParticipant, cancellationToken);
            if (stranger != null)
                return stranger;
        }

        SchedulerParticipantModel originParticipant = await ResolvePeerParticipant(
            invite.OriginParticipant, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);

        if (existing == null)
        {
            bool partitioned = await ValbeLia.Models.FeatureVisibility.IsShownAsync(
                _context, "partitions", cancellationToken);

            SchedulerEventModel created = new SchedulerEventModel
            {
                EventGuid = invite.EventGuid,
                Name = invite.Name,
                Description = invite.Description,
                // A peer's event is placed in a partition of our own, as one of
                // our own is.
                PartitionId = await Partitions.PartitionForNewInstanceAsync(
                    _context, partitioned, cancellationToken),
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
                IsLocked = invite.IsLocked,
                CreatedAtUtcMs = Now()
            };

            // The host's stream format and core versions are taken on before the
            // row is saved.
            ApplyStreamFormat(created, invite);
            ApplyHostCoreVersions(created, invite.CoreVersions, invite.MismatchedCorePolicy);

            // Our own reservation of how many ports this event takes.
            created.ReservedPortSlots = ReservedPortSlotsOf(invite);
            _context.SchedulerEvent.Add(created);

            // Saved first so the party lines hold an id to point back at.
            await _context.SaveChangesAsync(cancellationToken);
            AddPartyLines(created, invite.PartyLines);

            _context.SchedulerEventParticipant.Add(NewEventParticipant(
                created, originParticipant, SchedulerParticipantInviteStatus.Confirmed));
            SchedulerEventParticipantModel localEventParticipant = NewEventParticipant(
                created, localParticipant, SchedulerParticipantInviteStatus.Invited);
            localEventParticipant.CanPublishNonPartyLineAudio = invite.CanPublishNonPartyLineAudio;
            _context.SchedulerEventParticipant.Add(localEventParticipant);

            SchedulerActivity.Note(
                _context, created, SchedulerEventChangeType.ParticipantInvited,
                originParticipant.Name, $"invited by {originParticipant.Name}");

            await _context.SaveChangesAsync(cancellationToken);

            await routing.SyncRemoteFeeds(created, localParticipant, invite.Feeds,
                p => ResolvePeerParticipant(p, cancellationToken), cancellationToken);

            bool plansChangedOnCreate = await ApplyRoster(
                created, localParticipant, invite.Participants, cancellationToken);
            if (plansChangedOnCreate)
                await _context.SaveChangesAsync(cancellationToken);

            _logger.LogInformation(
                "Scheduler: accepted invitation to event {Guid} ({Name}) from {Participant}",
                created.EventGuid, created.Name, originParticipant.Name);
            _signal?.Nudge();
            return SchedulerFederationAckDto.Ok("invitation recorded");
        }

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
        existing.IsLocked = invite.IsLocked;

        // Refreshes the stream format along with the rest of the definition.
        ApplyStreamFormat(existing, invite);
        ApplyHostCoreVersions(existing, invite.CoreVersions, invite.MismatchedCorePolicy);

        // An event that predates the reservation count takes it from the
        // invitation; once our own number is held it is never overwritten.
        if (existing.ReservedPortSlots <= 0)
            existing.ReservedPortSlots = ReservedPortSlotsOf(invite);

        SyncPartyLines(existing, invite.PartyLines);

        SchedulerEventParticipantModel own =
            existing.Participants?.FirstOrDefault(p => p.SchedulerParticipantModelId == localParticipant.Id);
        if (own != null)
            own.CanPublishNonPartyLineAudio = invite.CanPublishNonPartyLineAudio;

        await ApplyRoster(existing, localParticipant, invite.Participants, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);

        bool feedsChanged = await routing.SyncRemoteFeeds(existing, localParticipant, invite.Feeds,
            p => ResolvePeerParticipant(p, cancellationToken), cancellationToken);
        if (feedsChanged)
            await routing.RebuildBindings(existing, false, cancellationToken);

        return SchedulerFederationAckDto.Ok("invitation already held; definition refreshed");
    }

    /// <summary>
    /// Records a participant's answer, together with the cores they commit.
    ///
    /// An acceptance that arrives after the event has ended is kept, but is
    /// recorded as arriving too late and contributes nothing to the event.
    /// </summary>
    public async Task<SchedulerFederationAckDto> ApplyResponse(
        SchedulerFederationResponseDto response, CancellationToken cancellationToken = default)
    {
        SchedulerEventModel schedulerEvent = await _context.SchedulerEvent
            .Include(e => e.Participants)
            .FirstOrDefaultAsync(e => e.EventGuid == response.EventGuid, cancellationToken);

        if (schedulerEvent == null)
            return SchedulerFederationAckDto.Refused("no such event");

        if (schedulerEvent.IsRemoteOrigin)
        {
            // An event that was handed over elsewhere answers with where it went.
            SchedulerFederationAckDto redirected = await RedirectIfHandedOver(schedulerEvent, cancellationToken);
            if (redirected != null)
                return redirected;

            return SchedulerFederationAckDto.Refused(
                "this participant is not the event admin");
        }

        SchedulerParticipantModel peerParticipant = await ResolvePeerParticipant(
            response.RespondingParticipant, cancellationToken);

        await _context.SaveChangesAsync(cancellationToken);

        SchedulerEventParticipantModel eventParticipant = await _context.SchedulerEventParticipant
            .FirstOrDefaultAsync(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value
                                   && s.SchedulerParticipantModelId == peerParticipant.Id!.Value,
                cancellationToken);

        if (eventParticipant == null)
        {
            return SchedulerFederationAckDto.Refused(
                "that participant was not invited to this event");
        }

        if (eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Removed)
        {
            return SchedulerFederationAckDto.Refused(
                "the host has taken this participant out of the event");
        }

        var previousStatus = eventParticipant.InviteStatus;

        // What this participant contributed before this answer.
        string contributedBefore = await DescribeCoresOf(eventParticipant, cancellationToken);

        if (!response.Accepted)
        {
            eventParticipant.InviteStatus = SchedulerParticipantInviteStatus.Rejected;
            eventParticipant.RejectReason = Truncate(response.Reason, 256);

            // An earlier acceptance may have built cores and offered feeds;
            // both are withdrawn.
            await RemoveCoresOf(eventParticipant, cancellationToken);

            long eventId = schedulerEvent.Id!.Value, participantId = peerParticipant.Id!.Value;
            bool feedsRemoved = await routing.RemoveFeedsOf(eventId, participantId, cancellationToken);
            if (feedsRemoved)
                await routing.RebuildBindings(schedulerEvent, false, cancellationToken);

            // A withdrawal is news whether or not the feeds changed; a bare
            // repeat of a decline that removed nothing is not.
            if (feedsRemoved || previousStatus != SchedulerParticipantInviteStatus.Rejected)
                RosterChanged(schedulerEvent);

            if (previousStatus != SchedulerParticipantInviteStatus.Rejected)
            {
                eventParticipant.RespondedAtUtcMs = Now();

                string detail = string.IsNullOrWhiteSpace(eventParticipant.RejectReason)
                    ? ""
                    : ": " + eventParticipant.RejectReason;

                // A participant that had accepted is leaving rather than declining.
                bool tookPart = previousStatus == SchedulerParticipantInviteStatus.Accepted
                             || previousStatus == SchedulerParticipantInviteStatus.AcceptedTooLate;

                SchedulerActivity.Share(
                    _context, schedulerEvent,
                    tookPart ? SchedulerEventChangeType.ParticipantDeparted
                             : SchedulerEventChangeType.ParticipantResponded,
                    peerParticipant.Name,
                    tookPart ? $"{peerParticipant.Name} left the event{detail}"
                             : $"{peerParticipant.Name} declined the invitation{detail}");
            }

            // Cores that were contributed are gone, so the mesh is redistributed.
            if (contributedBefore.Length > 0)
                RedistributeMesh(schedulerEvent, $"{peerParticipant.Name} withdrew");

            await _context.SaveChangesAsync(cancellationToken);

            if (feedsRemoved || contributedBefore.Length > 0
                || previousStatus != SchedulerParticipantInviteStatus.Rejected)
                _signal?.Nudge();
            return SchedulerFederationAckDto.Ok("decline recorded");
        }

        if (response.Cores.Count == 0)
            return SchedulerFederationAckDto.Refused("an acceptance must name at least one core");

        // Cores whose versions do not match the event may settle the answer here.
        var mismatch = await DecideMismatchedCores(
            schedulerEvent, eventParticipant, peerParticipant,
            response, previousStatus, contributedBefore, cancellationToken);

        if (mismatch != null)
            return mismatch;

        // An answer that arrives after the event has finished is still kept, and
        // is recorded as too late rather than as an acceptance. Its feeds and
        // cores are not taken in.
        bool tooLate = Now() >= schedulerEvent.EndUtcMs;

        bool feedsChanged = false;

        long eventIdForFeeds = schedulerEvent.Id!.Value, participantIdForFeeds = peerParticipant.Id!.Value;
        Dictionary<string, string> labelsBefore = await routing.FeedLabelsOf(
            eventIdForFeeds, participantIdForFeeds, cancellationToken);

        if (!tooLate)
        {
            (string refusal, feedsChanged) = await routing.ReplaceFeedsOf(
                schedulerEvent, eventParticipant, response.Feeds, cancellationToken);

            if (refusal != null)
                return SchedulerFederationAckDto.Refused(refusal);

            if (feedsChanged)
                await routing.RebuildBindings(schedulerEvent, false, cancellationToken);
        }

        eventParticipant.InviteStatus = tooLate
            ? SchedulerParticipantInviteStatus.AcceptedTooLate
            : SchedulerParticipantInviteStatus.Accepted;
        eventParticipant.LastError = null;

        if (previousStatus != eventParticipant.InviteStatus)
            eventParticipant.RespondedAtUtcMs = Now();

        if (feedsChanged || previousStatus != eventParticipant.InviteStatus)
            RosterChanged(schedulerEvent);

        bool coresChanged = tooLate || DescribeCores(response.Cores) != contributedBefore;

        // Changed cores are dropped and taken again as the answer reports them;
        // unchanged ones only have their versions refreshed.
        if (coresChanged)
        {
            await RemoveCoresOf(eventParticipant, cancellationToken);
        }
        else
        {
            await RefreshCoreVersions(eventParticipant, response.Cores, cancellationToken);
        }

        if (!tooLate && coresChanged)
        {
            List<int> slots = await _context.SchedulerEventCore
                .Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value
                            && c.SchedulerEventParticipantModelId != eventParticipant.Id!.Value)
                .Select(c => c.PeerIndex)
                .ToListAsync(cancellationToken);

            foreach (var core in response.Cores)
            {
                int index = SchedulerPeerIndexAllocator.NextFree(slots);
                slots.Add(index);

                _context.SchedulerEventCore.Add(new SchedulerEventCoreModel
                {
                    SchedulerEventModelId = schedulerEvent.Id!.Value,
                    SchedulerEventParticipantModelId = eventParticipant.Id!.Value,
                    SchedulerSiteModelId = null,
                    AtherInstanceModelId = null,
                    PeerKey = core.PeerKey,
                    DisplayName = core.DisplayName,
                    AudioIpAddress = core.AudioIpAddress,
                    PublicIpAddress = core.PublicIpAddress,
                    PortBase = core.PortBase,
                    PeerIndex = index,
                    PushState = SchedulerCorePushState.Pending,
                    CoreVersion = SchedulerCoreVersions.Normalize(core.CoreVersion)
                });
            }

            await _context.SaveChangesAsync(cancellationToken);

            // Every site is rebuilt with the new cores in it.
            RedistributeMesh(schedulerEvent, peerParticipant.Name +
                (string.IsNullOrEmpty(contributedBefore) ? " joined" : " changed its sites"));
        }

        if (previousStatus != eventParticipant.InviteStatus)
        {
            if (tooLate)
            {
                SchedulerActivity.Notify(
                    _context, schedulerEvent, SchedulerEventChangeType.ParticipantResponded,
                    peerParticipant.Name, $"{peerParticipant.Name} accepted after the event was over");
            }
            else
            {
                SchedulerActivity.Share(
                    _context, schedulerEvent, SchedulerEventChangeType.ParticipantArrived, peerParticipant.Name,
                    $"{peerParticipant.Name} joined with {response.Cores.Count} core(s)");
            }
        }

        // Feed changes are filed before the save below, so they land alongside
        // the rest of what this answer said.
        if (feedsChanged)
        {
            SchedulerActivity.ShareFeedChanges(
                _context, schedulerEvent, peerParticipant.Name, labelsBefore,
                await routing.FeedLabelsOf(eventIdForFeeds, participantIdForFeeds, cancellationToken));
        }

        await _context.SaveChangesAsync(cancellationToken);

        if (tooLate)
        {
            _logger.LogWarning(
                "Scheduler: {Participant} accepted event {Guid} after it ended, so it does not take part in this occurrence",
                peerParticipant.Name, schedulerEvent.EventGuid);
            return SchedulerFederationAckDto.AnsweredTooLate(
                "accepted, but the event is already over, so this participant is not taking part in this occurrence");
        }

        if (previousStatus != eventParticipant.InviteStatus || feedsChanged || coresChanged)
            _signal?.Nudge();

        return SchedulerFederationAckDto.Ok("acceptance recorded");
    }
}
