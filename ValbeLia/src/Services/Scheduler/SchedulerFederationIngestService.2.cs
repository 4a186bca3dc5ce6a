using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Takes in the federation and public HTTP calls _this_ admin gets from the other participants, and
/// turns each into a change to this admin's own record of an event.
/// </summary>
public partial class SchedulerFederationIngestService
{
    /// <summary>
    /// Adopts the administrator's schedule of one of this participant's events: the participant is
    /// kept in step with what the admin says.
    /// </summary>
    public async Task<SchedulerFederationAckDto> ApplySchedule(
        SchedulerFederationScheduleDto schedule, CancellationToken cancellationToken = default)
    {
        if (schedule.EndUtcMs <= schedule.StartUtcMs)
            return SchedulerFederationAckDto.Refused("the event's window ends before it starts");

        var schedulerEvent = await this.context.SchedulerEvent
            .Include(e => e.PartyLines)
            .FirstOrDefaultAsync(e => e.EventGuid == schedule.EventGuid, cancellationToken);

        if (schedulerEvent is null)
            return SchedulerFederationAckDto.Refused("no such event");

        if (!schedulerEvent.IsRemoteOrigin)
            return SchedulerFederationAckDto.Refused("this participant is the event admin");

        // The sender is checked against who this admin knows as the event's admin, so a schedule
        // from somebody else is refused.
        {
            var refusal = await NotFromAdministrator(schedulerEvent, schedule.OriginParticipant, cancellationToken);
            if (refusal is not null)
                return refusal;
        }

        // The remote feeds first, before the roster is applied.
        var localParticipant = await this.GetLocalParticipant(cancellationToken);

        if (schedule.Feeds is not null && localParticipant is not null &&
            await this.routing.SyncRemoteFeeds(
                schedulerEvent, localParticipant, schedule.Feeds,
                p => this.ResolvePeerParticipant(p, cancellationToken), cancellationToken))
        {
            // The feeds changed: the bindings are rebuilt and the worker is woken.
            await this.routing.RebuildBindings(schedulerEvent, false, cancellationToken);
            this.signal?.Nudge();
        }

        // The roster as the admin has it, for this participant. It saves along with the rest.
        var changed = localParticipant is not null
            && await this.ApplyRoster(schedulerEvent, localParticipant, schedule.Participants, cancellationToken);

        // The rest. A missing name or lock state stays whatever this participant had; the
        // description is taken over whenever a name is sent.
        if (schedule.Name is not null && !string.IsNullOrWhiteSpace(schedule.Name)
            && schedule.Name != schedulerEvent.Name)
        {
            schedulerEvent.Name = schedule.Name.Length <= 200 ? schedule.Name : schedule.Name[..200];
            changed = true;
        }

        if (schedule.Name is not null && schedule.Description != schedulerEvent.Description)
        {
            schedulerEvent.Description = schedule.Description is not null && schedule.Description.Length > 1000
                ? schedule.Description[..1000]
                : schedule.Description;
            changed = true;
        }

        if (schedule.IsLocked is { } isLocked && isLocked != schedulerEvent.IsLocked)
        {
            schedulerEvent.IsLocked = isLocked;
            changed = true;
        }

        // The core versions the event runs with, and how a core whose version disagrees is handled.
        changed |= this.ApplyHostCoreVersions(
            schedulerEvent, schedule.CoreVersions, schedule.MismatchedCorePolicy);

        // The party lines, if the administrator changed them: saved, the bindings rebuilt, and this
        // participant's pushed cores marked to be pushed again.
        if (schedule.PartyLines is not null && this.SyncPartyLines(schedulerEvent, schedule.PartyLines))
        {
            await this.context.SaveChangesAsync(cancellationToken);

            await this.routing.RebuildBindings(schedulerEvent, false, cancellationToken);
            this.RepushLocalCores(schedulerEvent);

            changed = true;

            this.signal?.Nudge();
        }

        // The changes the administrator described, so the participant's timeline has the same
        // entries the administrator's has: written even when the window did not move.
        changed |= await SchedulerActivity.Ingest(
            this.context, schedulerEvent, schedule.Changes, localParticipant?.Name, cancellationToken);

        if (!MoveWindow(schedulerEvent, schedule.StartUtcMs, schedule.EndUtcMs))
        {
            if (changed)
            {
                await this.context.SaveChangesAsync(cancellationToken);

                return SchedulerFederationAckDto.Ok("event recorded");
            }

            return SchedulerFederationAckDto.Ok("event already held");
        }

        // With no changes described, the move is noted here so the timeline still shows it.
        if (schedule.Changes is null)
            SchedulerActivity.Notify(this.context, schedulerEvent,
                SchedulerEventChangeType.EventRescheduled, schedule.OriginParticipant.Name,
                "window restated by the event admin");

        await this.NotePortClash(schedulerEvent, cancellationToken);

        await this.context.SaveChangesAsync(cancellationToken);

        // A moved window is picked up by the worker that starts and stops the cores; do not make
        // it wait for its next sweep.
        this.signal?.Nudge();

        return SchedulerFederationAckDto.Ok("window recorded");
    }

    /// <summary>
    /// Takes in that an invited participant has acknowledged the event.
    /// </summary>
    public async Task<SchedulerFederationAckDto> ApplyAcknowledge(
        SchedulerFederationAcknowledgeDto acknowledge, CancellationToken cancellationToken = default)
    {
        var (schedulerEvent, row, refusal) = await this.HostedEventParticipant(
            acknowledge.EventGuid, acknowledge.Participant, cancellationToken);

        if (refusal is not null)
            return refusal;

        if (!row!.Acknowledged)
        {
            row.Acknowledged = true;
            row.AcknowledgedAtUtcMs = Now();

            await this.context.SaveChangesAsync(cancellationToken);
        }

        return SchedulerFederationAckDto.Ok("acknowledgement recorded");
    }

    /// <summary>
    /// Takes in a participant's request to invite somebody to the event by its base URL; it is
    /// handled as an invite change.
    /// </summary>
    public Task<SchedulerFederationAckDto> ApplyRequestInvite(
        SchedulerFederationRequestInviteDto request, CancellationToken cancellationToken = default) =>
        this.ApplyRequestChange(
            new SchedulerFederationRequestChangeDto
            {
                EventGuid = request.EventGuid,
                RequestingParticipant = request.RequestingParticipant,
                Kind = SchedulerFederationChangeKind.Invite,
                TargetBaseUrl = request.TargetBaseUrl
            },
            cancellationToken);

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
            return refusal;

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
                    schedulerEvent!.Id!.Value, schedulerEvent.StartUtcMs, end, actor, cancellationToken),

            // The base URL to invite, allowed to publish audio outside the party lines.
            SchedulerFederationChangeKind.Invite when !string.IsNullOrWhiteSpace(request.TargetBaseUrl) =>
                await this.events.InviteParticipant(
                    schedulerEvent!.Id!.Value,
                    new SchedulerInviteInputDto
                    {
                        BaseUrl = request.TargetBaseUrl,
                        CanPublishNonPartyLineAudio = true
                    },
                    actor, cancellationToken),

            SchedulerFederationChangeKind.PartyLine =>
                await this.events.CreatePartyLine(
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
    /// The event administered here and the participant's row on it, or a refusal when the event is
    /// unknown, is not administered here, or the participant was not invited to it.
    /// A refusal for an event that was handed over points at the administrator on record.
    /// </summary>
    private async Task<(SchedulerEventModel? Event, SchedulerEventParticipantModel? Row,
        SchedulerFederationAckDto? Refusal)> HostedEventParticipant(
        string eventGuid, SchedulerFederationParticipantDto participant, CancellationToken cancellationToken)
    {
        var schedulerEvent = await this.context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.EventGuid == eventGuid, cancellationToken);

        if (schedulerEvent is null)
            return (null, null, SchedulerFederationAckDto.Refused("no such event"));

        if (schedulerEvent.IsRemoteOrigin)
        {
            var handover = await this.RedirectIfHandedOver(schedulerEvent, cancellationToken);

            return (null, null,
                handover ?? SchedulerFederationAckDto.Refused("this participant is not the event admin"));
        }

        var peer = await this.ResolvePeerParticipant(participant, cancellationToken);
        await this.context.SaveChangesAsync(cancellationToken);

        // Only a participant invited to the event has a row on it.
        var row = await this.context.SchedulerEventParticipant.FirstOrDefaultAsync(
            s => s.SchedulerEventModelId == schedulerEvent.Id!.Value
                && s.SchedulerParticipantModelId == peer.Id!.Value, cancellationToken);

        return row is null
            ? (null, null,
                SchedulerFederationAckDto.Refused("that participant was not invited to this event"))
            : (schedulerEvent, row, null);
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
                     && c.PushState == SchedulerCorePushState.Pushed))
        {
            core.PushState = SchedulerCorePushState.NotPushed;
        }
    }

    private static void FeedsChanged(SchedulerEventModel schedulerEvent) => schedulerEvent.ScheduleVersion++;

    /// <summary>
    /// Bumps the event's schedule version after its roster changed.
    /// </summary>
    internal static void RosterChanged(SchedulerEventModel schedulerEvent) => schedulerEvent.ScheduleVersion++;

    private static string? Truncate(string? text, int length) =>
        string.IsNullOrWhiteSpace(text) ? null : text.Trim()[..Math.Min(length, text.Trim().Length)];

    private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    /// <summary>
    /// Moves the event's window and bumps its schedule version; false when the window was already
    /// there.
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
}
