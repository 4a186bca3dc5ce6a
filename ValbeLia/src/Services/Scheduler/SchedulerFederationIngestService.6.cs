using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
///     Ingests federated scheduler data that an authorized peer pushed to this machine.
/// </summary>
public partial class SchedulerFederationIngestService
{
    /// <summary>
    ///     Applies the roster carried on a federated invite. Listed invitees are added or get their
    ///     invite status updated, and invitees no longer listed are dropped. Returns true when anything
    ///     was written.
    /// </summary>
    public async Task<bool> ApplyInboundParticipation(SchedulerEventModel schedulerEvent, SchedulerParticipantModel? localParticipant, List<SchedulerFederationRosterEntryDto>? roster, CancellationToken cancellationToken)
    {
        // A null roster changes nothing, but an empty one drops every invitee other than the local
        // and host rows.
        if (roster == null)
            return false;

        var existing = await _context.SchedulerEventParticipant.Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value).ToListAsync(cancellationToken);
        var hostId = schedulerEvent.OriginSchedulerParticipantModelId;
        var hostParticipant = await _context.SchedulerParticipant.FirstOrDefaultAsync(p => p.Id == hostId, cancellationToken);
        var hostUrl = SchedulerAdministration.Normalize(hostParticipant?.BaseUrl);
        // localParticipant must not be null here.
        var localUrl = SchedulerAdministration.Normalize(localParticipant!.BaseUrl);
        var changed = false;
        var listed = new HashSet<long>();

        foreach (var entry in roster)
        {
            if (string.IsNullOrWhiteSpace(entry.Participant.BaseUrl))
                continue;

            var peerUrl = SchedulerAdministration.Normalize(entry.Participant.BaseUrl);

            // This machine's own listing only updates its presence.
            if (peerUrl == localUrl)
            {
                ApplyInboundPresence(existing.FirstOrDefault(s => s.SchedulerParticipantModelId == localParticipant.Id), entry.InviteOrder);
                continue;
            }

            // The host's listing only updates its presence, so it is never taken for an invitee.
            if (peerUrl == hostUrl)
            {
                ApplyInboundPresence(existing.FirstOrDefault(s => s.SchedulerParticipantModelId == hostId), entry.InviteOrder);
                continue;
            }

            // Entries skipped here or above never reach listed, so a stored invitee with another
            // status or a blank URL is removed below.
            if (entry.Status != SchedulerParticipantInviteStatus.Invited && entry.Status != SchedulerParticipantInviteStatus.Accepted)
                continue;

            var peer = await ResolvePeerParticipant(entry.Participant, cancellationToken);

            // A newly resolved peer has no Id until saved. This save also commits every change
            // tracked so far, not just the peer.
            if (peer.Id == null)
            {
                await _context.SaveChangesAsync(cancellationToken);
            }

            var inviteId = peer.Id!.Value;

            if (!peer.IsLocal && inviteId != hostId)
            {
                listed.Add(inviteId);
                var participant = existing.FirstOrDefault(s => s.SchedulerParticipantModelId == inviteId);

                if (participant == null)
                {
                    participant = NewEventParticipant(schedulerEvent, peer, entry.Status);
                    _context.SchedulerEventParticipant.Add(participant);
                    // Tracking the new row means a repeated roster entry for the same peer updates
                    // it instead of adding a second row.
                    existing.Add(participant);
                    changed = true;
                }
                else if (participant.InviteStatus != entry.Status)
                {
                    participant.InviteStatus = entry.Status;
                    changed = true;
                }

                // Presence updates alone never set changed; only additions, status changes and
                // removals do.
                ApplyInboundPresence(participant, entry.InviteOrder);
            }
        }

        // Drop departed invitees so the invite list still reflects the current roster.
        var removed = existing.Where(s => !s.IsLocal && s.SchedulerParticipantModelId != hostId && !listed.Contains(s.SchedulerParticipantModelId)).ToList();

        // Local and host rows are never removed, even when unlisted.
        if (removed.Count > 0)
        {
            _context.SchedulerEventParticipant.RemoveRange(removed);
            changed = true;
        }

        return changed;
    }
}
