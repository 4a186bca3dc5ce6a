/*
 * Adds a partyline to a scheduler event, or forwards the request as a change. It loads the event
 * and rejects it when missing or finished. A non-administrator instance needs an accepted local
 * participant and sends a PartyLine change request through RelayToAdministrator. The administrator
 * instance gets a port slot from _routing and picks an unused key, a label and an order index. It
 * then stages the new row and an activity entry in _context, and calls RepushPanelView.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventService
{
    /// <summary>
    /// Adds a partyline to an event on its next free port slot. An instance that does not administer
    /// the event relays the request to the administrator, whose instance decides it.
    /// </summary>
    public async Task<SchedulerEventResult> AddPartyLine(
        long eventId,
        string? label,
        string? page,
        string? actor,
        CancellationToken cancellationToken)
    {
        var schedulerEvent = await _context.SchedulerEvent
            .FirstOrDefaultAsync(e => e.Id == eventId, cancellationToken);
        if (schedulerEvent == null)
        {
            return SchedulerEventResult.Fail("no such event");
        }

        // The event counts as over once the current time reaches EndUtcMs, even while its status
        // is still neither Completed nor Cancelled.
        if (schedulerEvent.Status is SchedulerEventStatus.Completed or SchedulerEventStatus.Cancelled
            || Now() >= schedulerEvent.EndUtcMs)
        {
            return SchedulerEventResult.Fail("this event is over");
        }

        // A blank or whitespace page becomes null, so both the relayed and the local path carry no
        // page instead of an empty string.
        var partyLinePage = string.IsNullOrWhiteSpace(page) ? null : page.Trim();

        if (!SchedulerAdministration.IsAdministrator(schedulerEvent))
        {
            var localEventParticipant = await LocalEventParticipant(eventId, cancellationToken);
            // A missing participant also fails here, because null?.InviteStatus is null and so is
            // not Accepted.
            if (localEventParticipant?.InviteStatus != SchedulerParticipantInviteStatus.Accepted)
            {
                return SchedulerEventResult.Fail("accept the invitation before you add partylines");
            }

            // FirstOrDefaultAsync yields null when no participant is marked local.
            var localParticipant = await _context.SchedulerParticipant
                .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);

            return await RelayToAdministrator(schedulerEvent, localParticipant, new SchedulerFederationRequestChangeDto
            {
                EventGuid = schedulerEvent.EventGuid,
                RequestingParticipant = SchedulerFederationClient.Describe(localParticipant),
                Kind = SchedulerFederationChangeKind.PartyLine,
                PartyLineLabel = label?.Trim(),
                PartyLinePage = partyLinePage
            }, cancellationToken);
        }

        var partyLines = await _context.SchedulerEventPartyLine
            .Where(p => p.SchedulerEventModelId == eventId)
            .ToListAsync(cancellationToken);
        // Hidden partylines still block their keys below, but they do not count toward the default
        // label, the starting key index or the order index.
        var visiblePartyLines = partyLines.Where(p => !p.Hidden).ToList();

        var freeSlot = await _routing.FreePartyLineSlot(schedulerEvent, cancellationToken);
        // A null slot means no port slot is free; the pattern binds the non-null value to
        // portSlot.
        if (freeSlot is not { } portSlot)
        {
            return SchedulerEventResult.Fail($"the event has used all {schedulerEvent.ReservedPortSlots} of its port slots");
        }

        var takenKeys = partyLines.Select(p => p.PartyLineKey).ToHashSet(StringComparer.Ordinal);
        // Example: with visible pl-0 and pl-1 and a hidden pl-2, the search starts at 2, finds
        // pl-2 taken and settles on pl-3.
        var keyIndex = visiblePartyLines.Count;
        while (takenKeys.Contains($"pl-{keyIndex}"))
        {
            keyIndex++;
        }

        // With two visible partylines the default label is "Net 3"; the length limit applies to
        // the trimmed label.
        var partyLineLabel = string.IsNullOrWhiteSpace(label) ? $"Net {visiblePartyLines.Count + 1}" : label.Trim();
        if (partyLineLabel.Length > 200)
        {
            return SchedulerEventResult.Fail("a partyline's label can be at most 200 characters");
        }

        // OrderIndex is one past the highest visible index, or 0 when none is visible.
        _context.SchedulerEventPartyLine.Add(new SchedulerEventPartyLineModel
        {
            SchedulerEventModelId = eventId,
            PartyLineKey = $"pl-{keyIndex}",
            Label = partyLineLabel,
            Page = partyLinePage,
            OrderIndex = visiblePartyLines.Count == 0 ? 0 : visiblePartyLines.Max(p => p.OrderIndex) + 1,
            PortSlot = portSlot
        });

        // The flag passed to Share is true only when no actor was supplied and the local name is
        // used.
        var actorName = actor ?? await LocalName(cancellationToken);
        SchedulerActivity.Share(_context, schedulerEvent, SchedulerEventChangeType.PartyLineCreated, actorName,
            $"{actorName} created partyline {partyLineLabel}", actor == null, null);

        await RepushPanelView(eventId, cancellationToken);

        return SchedulerEventResult.Ok(eventId);
    }
}
