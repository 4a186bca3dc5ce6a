/*
 * Reads a scheduler event's remote participants for federation and queues audit entries for the
 * event. Roster joins the event's participant links to non-local participants that have a base
 * URL, maps each invite status through RosterStatus, and wraps the result in DTOs built by
 * Describe. AcceptedPeerParticipants loads only remote participants whose invite is ACCEPTED.
 * AddChange only adds a change row to the context, so nothing is written until that context is
 * saved.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Audit;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler
{
    public partial class SchedulerEventOrchestrator
    {
        public static readonly TimeSpan PushLead = TimeSpan.FromMinutes(2);

        private async Task<List<SchedulerFederationRosterEntryDto>> Roster(
            SchedulerEventModel schedulerEvent,
            CancellationToken cancellationToken)
        {
            // The event must already have an Id, because Id.Value throws when it has none; the
            // local and null-URL filters run in the database.
            var rows = await (
                from link in context.SchedulerEventParticipant
                where link.SchedulerEventModelId == schedulerEvent.Id.Value
                join participant in context.SchedulerParticipant on link.SchedulerParticipantModelId equals participant.Id
                where !participant.IsLocal && participant.BaseUrl != null
                select new
                {
                    Participant = participant,
                    InviteStatus = link.InviteStatus
                })
                .ToListAsync(cancellationToken);

            // Empty or whitespace URLs pass the null check, so they are dropped here. DistinctBy
            // keeps whichever row comes first for a participant linked more than once, and its
            // status wins.
            return rows
                .Where(x => !string.IsNullOrWhiteSpace(x.Participant.BaseUrl))
                .Select(x => (x.Participant, RosterStatus(x.InviteStatus)))
                .Where(x => x.Item2.HasValue)
                .DistinctBy(x => x.Participant.Id)
                .Select(x => new SchedulerFederationRosterEntryDto
                {
                    Participant = Describe(x.Participant),
                    Status = x.Item2.Value
                })
                .ToList();
        }

        /// <summary>
        /// NEEDSACTION and ACCEPTED gather on the roster so the backend's
        /// acceptance gate reaches the invitee while it is still pending
        /// </summary>
        private static SchedulerParticipantInviteStatus? RosterStatus(
            SchedulerParticipantInviteStatus status)
        {
            if (status == SchedulerParticipantInviteStatus.NEEDSACTION) return SchedulerParticipantInviteStatus.NEEDSACTION;
            if (status == SchedulerParticipantInviteStatus.ACCEPTED) return SchedulerParticipantInviteStatus.ACCEPTED;
            // TENTATIVE and PROPOSED both show as TENTATIVE; any other status returns null, and
            // Roster then leaves the participant out.
            if (status == SchedulerParticipantInviteStatus.TENTATIVE || status == SchedulerParticipantInviteStatus.PROPOSED) return SchedulerParticipantInviteStatus.TENTATIVE;
            return null;
        }

        private async Task<List<SchedulerParticipantModel>> AcceptedPeerParticipants(
            SchedulerEventModel schedulerEvent,
            CancellationToken cancellationToken)
        {
            // Unlike Roster, the rows come back as loaded, with no whitespace-URL or duplicate
            // pass.
            List<SchedulerParticipantModel> rows = await (
                from link in context.SchedulerEventParticipant
                where link.SchedulerEventModelId == schedulerEvent.Id.Value
                    && link.InviteStatus == SchedulerParticipantInviteStatus.ACCEPTED
                join participant in context.SchedulerParticipant on link.SchedulerParticipantModelId equals participant.Id
                where !participant.IsLocal && participant.BaseUrl != null
                select participant)
                .ToListAsync(cancellationToken);

            return rows;
        }

        private void AddChange(
            SchedulerEventModel schedulerEvent,
            SchedulerEventChangeType type,
            string userName,
            string note)
        {
            // The row is timestamped in milliseconds from Now(), and it is saved only when the
            // caller saves this context.
            context.SchedulerEventChange.Add(new SchedulerEventChangeModel
            {
                SchedulerEventModelId = schedulerEvent.Id.Value,
                ChangeType = type,
                UserName = userName,
                AtUtcMs = Now(),
                Note = note
            });
        }
    }
}
