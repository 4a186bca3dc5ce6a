using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The ways an event changes <em>after</em> it is published: the partyline roles at
/// its panel, the feeds shown there, leaving or staying in it, and moving or renaming it.
/// </summary>
public partial class SchedulerEventService
{
    /// <summary>
    /// Sets which of this participant's panel roles each named partyline of the event
    /// is played to. Partylines not named keep the roles they had.
    /// </summary>
    public async Task<SchedulerEventResult> SetPartyLineRoles(
        long eventId,
        IReadOnlyList<SchedulerPartyLineRolesDto> partyLines,
        CancellationToken cancellationToken = default)
    {
        SchedulerEventModel? schedulerEvent = await db!.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        if (schedulerEvent.Status is SchedulerEventStatus.Completed or SchedulerEventStatus.Cancelled
            || Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }
        SchedulerEventParticipantModel? own = await LocalEventParticipant(eventId, cancellationToken);
        // A null participant also fails here, because null matches neither status. Pending is
        // allowed, so a site can set roles before it has answered.
        if (own?.InviteStatus is not (SchedulerParticipantInviteStatus.Pending or SchedulerParticipantInviteStatus.Accepted))
        {
            return SchedulerEventResult.Fail("accept the invitation first");
        }
        // These are the lines the panel shows: every line that is not hidden, plus hidden
        // standalone feeds switched on with ShowInPanel. A hidden feed that is not shown cannot be
        // given roles.
        List<string> ourLines = await db!.SchedulerEventPartyLine
            .Where(p => p.SchedulerEventModelId == eventId && (!p.Hidden || p.ShowInPanel))
            .Select(p => p.PartyLineKey).ToListAsync(cancellationToken);
        HashSet<string> lineKeys = [.. ourLines];
        List<SchedulerPanelRoleChoiceDto> ourRoles = await PanelRoleChoices(eventId, cancellationToken);
        HashSet<long> allowedRoles = [.. ourRoles.Select(r => r.RoleId)];
        foreach (SchedulerPartyLineRolesDto line in partyLines)
        {
            if (!lineKeys.Contains(line.PartyLineKey))
                return SchedulerEventResult.Fail($"the event has no partyline '{line.PartyLineKey}'");
            // The Cast to long? makes FirstOrDefault give null when every role is allowed. Without
            // it the default would be 0, which could not be told apart from a role whose id is 0.
            long? unknown = line.RoleIds.Where(id => !allowedRoles.Contains(id)).Cast<long?>().FirstOrDefault();
            if (unknown is not null)
                return SchedulerEventResult.Fail(
                    $"role {unknown} is not a panel role of any core this participant has in the event");
        }
        HashSet<string> named = [.. partyLines.Select(p => p.PartyLineKey)];
        List<SchedulerEventPartyLineRoleModel> existing = await db!.SchedulerEventPartyLineRole
            .Where(r => r.SchedulerEventModelId == eventId)
            .ToListAsync(cancellationToken);
        // Compared without saving, so a report that changed nothing does not touch the
        // push state — and so does not push the panel back down to itself.
        List<(string Key, long RoleId)> was = [.. existing.Where(r => !named.Contains(r.PartyLineKey))
            .Select(r => (r.PartyLineKey, r.WebPanelRoleModelId))
            .Concat(partyLines.SelectMany(p => p.RoleIds.Distinct().Select(id => (p.PartyLineKey, id))))];
        // Both sides are built as pairs of line key and role: the stored rows, and the rows that
        // would exist after this call. Nothing is saved and nothing is re-pushed when they match,
        // so repeating the same report changes no state.
        if (Signature([.. existing.Select(r => (r.PartyLineKey, r.WebPanelRoleModelId))]) == Signature(was))
            return SchedulerEventResult.Ok(eventId);
        // Only the rows of named partylines are replaced. A named line with an empty RoleIds list
        // loses all its roles, and lines not named keep theirs.
        db.SchedulerEventPartyLineRole.RemoveRange(existing.Where(r => named.Contains(r.PartyLineKey)));
        foreach (SchedulerPartyLineRolesDto line in partyLines)
            foreach (long roleId in line.RoleIds.Distinct())
                db.SchedulerEventPartyLineRole.Add(new SchedulerEventPartyLineRoleModel
                {
                    SchedulerEventModelId = eventId,
                    PartyLineKey = line.PartyLineKey,
                    WebPanelRoleModelId = roleId
                });
        // The removals and additions above are written by the SaveChangesAsync inside
        // RepushPanelView. That call must stay after them.
        await RepushPanelView(eventId, cancellationToken);
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// Puts one of this participant's own standalone feeds on the panel the connecting
    /// browsers show the event's lines with, or takes it off — without leaving the
    /// event.
    /// </summary>
    public async Task<SchedulerEventResult> SetFeedInPanel(
        long eventId, string feedKey, bool show, CancellationToken cancellationToken = default)
    {
        SchedulerEventModel? schedulerEvent = await db!.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        if (schedulerEvent.Status is SchedulerEventStatus.Completed or SchedulerEventStatus.Cancelled
            || Now() >= schedulerEvent.EndUtcMs)
            return SchedulerEventResult.Fail("this event is over");
        SchedulerEventParticipantModel? own = await LocalEventParticipant(eventId, cancellationToken);
        if (own?.InviteStatus is not (SchedulerParticipantInviteStatus.Pending or SchedulerParticipantInviteStatus.Accepted))
            return SchedulerEventResult.Fail("accept the invitation first");
        SchedulerEventPartyLineModel? line = await db!.SchedulerEventPartyLine.FirstOrDefaultAsync(p =>
            p.SchedulerEventModelId == eventId && p.Hidden && p.SourceFeedKey == feedKey, cancellationToken);
        if (line is null)
            return SchedulerEventResult.Fail("that feed has no line of its own: only a standalone feed the host has placed can be shown");
        if (line.ShowInPanel == show)
            return SchedulerEventResult.Ok(eventId);
        line.ShowInPanel = show;
        SchedulerActivity.Note(db!, schedulerEvent, SchedulerEventChangeType.LinesChanged, null,
            $"feed {line.Label} {(show ? "shown on" : "taken off")} our browser panels");
        // RepushPanelView also saves the ShowInPanel change and the activity note.
        await RepushPanelView(eventId, cancellationToken);
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>Marks the event's pushed cores as not pushed, so the next push re-sends
    /// the panel view.</summary>
    private async Task RepushPanelView(long eventId, CancellationToken cancellationToken)
    {
        // Only cores already marked Pushed and tied to an instance are reset. Cores not yet pushed
        // will send the current view when their first push happens.
        List<SchedulerEventCoreModel> cores = await db!.SchedulerEventCore.Where(c =>
            c.SchedulerEventModelId == eventId && c.AtherInstanceModelId != null
            && c.PushState == SchedulerCorePushState.Pushed).ToListAsync(cancellationToken);
        foreach (SchedulerEventCoreModel core in cores) core.PushState = SchedulerCorePushState.NotPushed;
        await db!.SaveChangesAsync(cancellationToken);
        workerSignal?.Nudge();
    }

    /// <summary>A participant leaves an event: its copy of the event is cancelled and
    /// the worker is told.</summary>
    public async Task<SchedulerEventResult> LeaveEvent(long eventId,
        CancellationToken cancellationToken = default)
    {
        SchedulerEventModel? schedulerEvent = await db!.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        // The administrator's copy leaves by a separate path and never reaches the participant
        // checks below.
        if (SchedulerAdministration.IsAdministrator(schedulerEvent))
            return await LeaveAsAdministrator(schedulerEvent, cancellationToken);
        SchedulerParticipantModel? localParticipant = await db!.SchedulerParticipant
            .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
        SchedulerEventParticipantModel? own = localParticipant is null ? null
            : await db!.SchedulerEventParticipant.FirstOrDefaultAsync(s =>
                s.SchedulerEventModelId == eventId && s.SchedulerParticipantModelId == localParticipant.Id!.Value,
                cancellationToken);
        if (own is null) return SchedulerEventResult.Fail("this participant was not invited to that event");
        // Already gone — answer the retry without writing anything again.
        if (schedulerEvent.Status == SchedulerEventStatus.Cancelled) return SchedulerEventResult.Ok(eventId);
        if (schedulerEvent.Status == SchedulerEventStatus.Completed)
            return SchedulerEventResult.Fail("this event is over");
        own.InviteStatus = SchedulerParticipantInviteStatus.Cancelled;
        own.RespondedAtUtcMs = Now();
        schedulerEvent.Status = SchedulerEventStatus.Cancelled;
        // The resolution is recorded only when the organiser had cancelled first. A plain leave
        // keeps whatever resolution it had.
        if (schedulerEvent.HostCancelledAtUtcMs is not null)
            schedulerEvent.HostCancelResolution = SchedulerHostCancelResolution.BowedOut;
        // localParticipant cannot be null here, because own was only looked up when it was not
        // null.
        SchedulerActivity.Note(db!, schedulerEvent, SchedulerEventChangeType.ParticipantLeft, localParticipant!.Name,
            schedulerEvent.HostCancelledAtUtcMs is not null
                ? "left after the event admin cancelled it"
                : "left by this participant");
        await db!.SaveChangesAsync(cancellationToken);
        workerSignal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// A participant keeps an event the administrator has cancelled running here
    /// until it ends on its own. Only this participant's copy of the event is changed.
    /// </summary>
    public async Task<SchedulerEventResult> StayInEvent(long eventId,
        CancellationToken cancellationToken = default)
    {
        SchedulerEventModel? schedulerEvent = await db!.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        if (schedulerEvent.HostCancelledAtUtcMs is null)
            return SchedulerEventResult.Fail("the publisher has not cancelled this event");
        if (schedulerEvent.Status is SchedulerEventStatus.Completed or SchedulerEventStatus.Cancelled)
            return SchedulerEventResult.Fail("this event is over");
        // Only the resolution and the note change. The status stays as it is, so the event runs
        // until its own end.
        schedulerEvent.HostCancelResolution = SchedulerHostCancelResolution.StayedIn;
        SchedulerActivity.Note(db!, schedulerEvent, SchedulerEventChangeType.StayedAfterCancel, null,
            "kept running here after the event admin cancelled it");
        await db!.SaveChangesAsync(cancellationToken);
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// Moves an event to a new window and applies it — or, on a participant's copy,
    /// asks the administrator to move its end. A time that now clashes with ports in
    /// use is refused.
    /// </summary>
    public Task<SchedulerEventResult> Reschedule(long eventId, long startUtcMs, long endUtcMs,
        CancellationToken cancellationToken = default)
        => Reschedule(eventId, startUtcMs, endUtcMs, null, cancellationToken);

    /// <inheritdoc cref="Reschedule(long,long,long,CancellationToken)" />
    /// <param name="actor">
    /// Who the change is recorded as having been made by; when <c>null</c>, the
    /// local participant's own name.
    /// </param>
    public async Task<SchedulerEventResult> Reschedule(long eventId, long startUtcMs, long endUtcMs,
        string? actor, CancellationToken cancellationToken)
    {
        SchedulerEventModel? schedulerEvent = await db!.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent is null) return SchedulerEventResult.Fail("no such event");
        if (schedulerEvent.Status is SchedulerEventStatus.Completed or SchedulerEventStatus.Cancelled)
            return SchedulerEventResult.Fail("this event is over");
        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
        {
            // Asked for, not applied: the administrator decides.
            if (startUtcMs != schedulerEvent.StartUtcMs)
                return SchedulerEventResult.Fail("only the event admin can move the start");
            // A participant whose copy cannot be edited is refused even when the end it sends is
            // unchanged.
            string? clash = await EditProblem(schedulerEvent, "move its end", cancellationToken);
            if (clash is not null) return SchedulerEventResult.Fail(clash);
            if (endUtcMs == schedulerEvent.EndUtcMs) return SchedulerEventResult.Ok(eventId);
            // The new end must come after both the current time and the unchanged start.
            if (endUtcMs <= Math.Max(Now(), schedulerEvent.StartUtcMs))
                return SchedulerEventResult.Fail("the new end has already passed");
            SchedulerParticipantModel? localParticipant = await db!.SchedulerParticipant
                .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
            return await RelayToAdministrator(schedulerEvent, localParticipant,
                new SchedulerFederationRequestChangeDto
                {
                    EventGuid = schedulerEvent.EventGuid,
                    RequestingParticipant = SchedulerFederationClient.Describe(localParticipant),
                    Kind = SchedulerFederationChangeKind.EndTime,
                    EndUtcMs = endUtcMs
                }, cancellationToken);
        }
        bool started = Now() >= schedulerEvent.StartUtcMs;
        // Once the event has started its start is fixed.
        if (started && startUtcMs != schedulerEvent.StartUtcMs)
            return SchedulerEventResult.Fail("this event has already started; only its end can be changed");
        if (started)
        {
            // Once the event has started, WindowProblem does not apply. The only rule left is that
            // the new end is still in the future.
            if (endUtcMs <= Now()) return SchedulerEventResult.Fail("the new end has already passed; cancel the event instead");
        }
        else
        {
            // WindowProblem may change startUtcMs through ref, so the comparison below and the
            // stored start use the adjusted value.
            string? windowProblem = WindowProblem(ref startUtcMs, endUtcMs);
            if (windowProblem is not null) return SchedulerEventResult.Fail(windowProblem);
        }
        if (startUtcMs == schedulerEvent.StartUtcMs && endUtcMs == schedulerEvent.EndUtcMs)
            return SchedulerEventResult.Ok(eventId);
        // This is worked out before the end is overwritten below. It decides whether a started
        // event becomes Delayed.
        bool extended = endUtcMs > schedulerEvent.EndUtcMs;
        // The old window is kept so a clash can undo the move, and so the activity text can give
        // the size of the move.
        long previousStart = schedulerEvent.StartUtcMs, previousEnd = schedulerEvent.EndUtcMs;
        schedulerEvent.StartUtcMs = startUtcMs;
        schedulerEvent.EndUtcMs = endUtcMs;
        // Ports are checked against the new dates after the move; on a clash the move
        // is undone.
        string? clash = await PortClashAfterMove(schedulerEvent, cancellationToken);
        if (clash is not null)
        {
            // The move exists only in tracked memory, because nothing has been saved yet. Putting
            // the old values back means the clash leaves no trace.
            schedulerEvent.StartUtcMs = previousStart;
            schedulerEvent.EndUtcMs = previousEnd;
            return SchedulerEventResult.Fail(clash);
        }
        // Only a started, still Scheduled event whose end moves later becomes Delayed. Pulling the
        // end earlier leaves the status alone.
        if (started && schedulerEvent.Status == SchedulerEventStatus.Scheduled && extended)
            schedulerEvent.Status = SchedulerEventStatus.Delayed;
        // With no actor given, the local name is used, and attributeOwner marks the entry as this
        // participant's own.
        string author = actor ?? await LocalName(cancellationToken);
        // A moved start is reported as MovedStart, even when the end moved too. The text adds "and
        // changed its length" only when the duration differs.
        bool moved = startUtcMs != previousStart;
        SchedulerActivity.Share(db!, schedulerEvent,
            moved ? SchedulerEventChangeType.MovedStart : SchedulerEventChangeType.MovedEnd,
            author, moved
                ? $"{author} moved the start {Shift(startUtcMs - previousStart)}"
                  + (endUtcMs - startUtcMs != previousEnd - previousStart ? " and changed its length" : "")
                : $"{author} moved the end {Shift(endUtcMs - previousEnd)}",
            attributeOwner: actor is null, forAdministrator: null);
        await db!.SaveChangesAsync(cancellationToken);
        workerSignal?.Nudge();
        return SchedulerEventResult.Ok(eventId);
    }

    /// <summary>
    /// <paramref name="deltaMs"/> as the size of the move, for the activity trail:
    /// whole minutes once there are any, an hour figure once the move is one.
    /// </summary>
    internal static string Shift(long deltaMs)
    {
        // Integer division drops the part of a minute left over. For example, 5_400_000 ms is 90
        // min and gives "1 h 30 min later", while -7_200_000 gives "2 h earlier".
        long minutes = Math.Abs(deltaMs) / 60_000;
        // Any move under 60_000 ms, including zero, reads "less than a minute". Zero counts as
        // "later".
        string size = minutes is 0 ? "less than a minute"
            : minutes < 60 ? $"{minutes} min" : minutes % 60 == 0 ? $"{minutes / 60} h" : $"{minutes / 60} h {minutes % 60} min";
        return size + (deltaMs >= 0 ? " later" : " earlier");
    }

    /// <summary>
    /// Rename without an actor records the change under the local participant's own name.
    /// </summary>
    public Task<SchedulerEventResult> Rename(long eventId, string name, string description,
        CancellationToken cancellationToken = default)
        => Rename(eventId, name, description, null, cancellationToken);
}
