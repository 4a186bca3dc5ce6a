/*
 * Hands a scheduler event over to another participant when the local participant leaves it. It
 * loads the event's participant rows joined with their participant records, then offers a handover
 * to accepted remote participants that have a base URL, in invite order, until one accepts. The
 * handover carries the event settings, visible party lines, federated feeds, cores with no
 * instance link and the remote participant list. On success it marks the event handed over, sets
 * the local row to Left and the new administrator row to Administrator, then records activity and
 * saves; otherwise it returns null.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Scheduler.Federation;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System.Text.Json;
using System.Threading.Channels;

namespace ValbeLia.Services.Scheduler;

public partial class SchedulerEventService
{
    /// <summary>
    /// Returns null when federation is off, there is no local participant, no candidate qualifies,
    /// or no candidate accepts. The event must already have an Id, since the ! assumes it.
    /// </summary>
    public async Task<SchedulerEventResult?> AbandonEvent(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
    {
        if (federationClient == null)
        {
            return null;
        }
        long eventId = schedulerEvent.Id!.Value;
        SchedulerParticipantModel? local = await db.SchedulerParticipant
            .FirstOrDefaultAsync(participant => participant.IsLocal, cancellationToken);
        if (local is null)
        {
            return null;
        }
        // Rows are loaded once and reused for candidate choice, the participant list and the local
        // row, so the tracked row entities edited below are written by the later SaveChangesAsync
        // calls.
        var rows = await db.SchedulerEventParticipant
            .Where(s => s.SchedulerEventModelId == eventId)
            .Join(db.SchedulerParticipant, s => s.SchedulerParticipantModelId, p => p.Id, (row, participant) => new { Row = row, Participant = participant })
            .ToListAsync(cancellationToken);
        // InviteOrder sets the try order and row Id breaks ties: orders 2, 1, 1 with Ids 7, 9, 4
        // are tried as Id 4, then 9, then 7.
        var ordered = rows
            .Where(x => x.Row.InviteStatus == SchedulerParticipantInviteStatus.Accepted && !x.Participant.IsLocal && !string.IsNullOrWhiteSpace(x.Participant.BaseUrl))
            .OrderBy(x => x.Row.InviteOrder)
            .ThenBy(x => x.Row.Id)
            .ToList();
        if (ordered.Count == 0)
        {
            return null;
        }

        // Only cores whose AtherInstanceModelId is null go into the payload.
        List<SchedulerEventCoreModel> foreignCores = await db.SchedulerEventCore
            .Where(c => c.SchedulerEventModelId == eventId && c.AtherInstanceModelId == null)
            .ToListAsync(cancellationToken);

        // Wider than the candidate list: pending, unavailable, confirmed and handed-over
        // participants are described as well as accepted ones. Local participants and those
        // without a base URL are still left out.
        List<SchedulerFederationHandoverParticipantDto> participants = rows
            .Where(x => !x.Participant.IsLocal && !string.IsNullOrWhiteSpace(x.Participant.BaseUrl)
                        && x.Row.InviteStatus is SchedulerParticipantInviteStatus.Pending or SchedulerParticipantInviteStatus.Accepted
                        or SchedulerParticipantInviteStatus.Unavailable or SchedulerParticipantInviteStatus.Confirmed
                        or SchedulerParticipantInviteStatus.Handedover)
            .Select(x => Describe(x.Row, x.Participant))
            .ToList();

        // Hidden party lines are not sent, and the rest go in OrderIndex order.
        List<SchedulerFederationPartyLineDto> partyLines = await db.SchedulerEventPartyLine
            .Where(p => p.SchedulerEventModelId == eventId && !p.Hidden)
            .OrderBy(p => p.OrderIndex)
            .Select(p => new SchedulerFederationPartyLineDto
            {
                PartyLineKey = p.PartyLineKey,
                Label = p.Label,
                Page = p.Page,
                OrderIndex = p.OrderIndex,
                PortSlot = p.PortSlot
            })
            .ToListAsync(cancellationToken);

        List<SchedulerFederationFeedDto> feeds = await routing.FederatedFeeds(eventId, cancellationToken);

        // The payload lists above are built once and reused for every attempt, while each attempt
        // gets its own change guid and timestamp.
        foreach (var next in ordered)
        {
            SchedulerFederationChangeDto change = new()
            {
                ChangeGuid = Guid.NewGuid().ToString("N"),
                ChangeType = SchedulerEventChangeType.HandedOver,
                ActorName = local.Name,
                AtUtcMs = Now(),
                Note = $"{local.Name} left the event; {next.Participant.Name} is now the event admin"
            };
            SchedulerFederationCallResult result = await federationClient.SendHandover(next.Participant.BaseUrl, new SchedulerFederationHandoverDto
            {
                EventGuid = schedulerEvent.EventGuid,
                FormerAdministrator = SchedulerFederationClient.Describe(local),
                Name = schedulerEvent.Name,
                Description = schedulerEvent.Description,
                StartUtcMs = schedulerEvent.StartUtcMs,
                EndUtcMs = schedulerEvent.EndUtcMs,
                IsLocked = schedulerEvent.IsLocked,
                ReservedPortSlots = schedulerEvent.ReservedPortSlots,
                MeshFrozenAtUtcMs = schedulerEvent.MeshFrozenAtUtcMs,
                PartyLines = partyLines,
                Feeds = feeds,
                Cores = foreignCores.Select(c => new SchedulerFederationCoreDto
                {
                    PeerKey = c.PeerKey,
                    DisplayName = c.DisplayName,
                    AudioIpAddress = c.AudioIpAddress,
                    PublicIpAddress = c.PublicIpAddress,
                    PortBase = c.PortBase,
                    PeerIndex = c.PeerIndex,
                    CoreVersion = c.CoreVersion
                }).ToList(),
                Participants = participants,
                Change = change,
                MismatchedCorePolicy = schedulerEvent.MismatchedCorePolicy.ToString()
            }, cancellationToken);
            if (!result.Success)
            {
                logger.LogWarning("Scheduler: {Participant} did not take over event {Guid}: {Error}", next.Participant.Name, schedulerEvent.EventGuid, result.Message);
                // The refusal is kept on that participant's row. It is saved whether a later
                // candidate accepts or all of them refuse.
                next.Row.LastError = $"could not take over the event: {result.Message}";
                continue;
            }

            // From here the event counts as remote-origin, owned by the participant that accepted.
            schedulerEvent.HandedOverToSchedulerParticipantModelId = next.Participant.Id;
            schedulerEvent.IsRemoteOrigin = true;
            schedulerEvent.OriginSchedulerParticipantModelId = next.Participant.Id!.Value;
            schedulerEvent.Status = SchedulerEventStatus.HandedOver;
            // First throws if the local participant has no row for this event.
            SchedulerEventParticipantModel localRow = rows.First(x => x.Participant.IsLocal).Row;
            localRow.InviteStatus = SchedulerParticipantInviteStatus.Left;
            localRow.RespondedAtUtcMs = Now();
            next.Row.InviteStatus = SchedulerParticipantInviteStatus.Administrator;
            next.Row.LastError = null;
            // The change is recorded before saving, so the activity entry and the row and event
            // edits go into the same SaveChangesAsync call.
            await SchedulerActivity.Ingest(db, schedulerEvent, [change], local.Name, cancellationToken);

            await db.SaveChangesAsync(cancellationToken);
            logger.LogInformation("Scheduler: handed event {Guid} to {Participant} and left it", schedulerEvent.EventGuid, next.Participant.Name);
            // rig may be null. It is nudged only after the save has succeeded.
            rig?.Nudge();
            return SchedulerEventResult.Ok(eventId);
        }

        // Reached only when every candidate refused. This save keeps their LastError messages.
        await db.SaveChangesAsync(cancellationToken);
        return null;
    }
}
