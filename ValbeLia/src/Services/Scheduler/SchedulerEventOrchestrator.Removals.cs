using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// The producing side of a federated scheduler event: pushes changes for an event to its
/// remote participants.
/// </summary>
public partial class SchedulerEventOrchestrator
{
  /// <summary>
  /// Sends a removal notice to every remote participant of <paramref name="schedulerEvent"/>
  /// that was removed from it and has not yet had that removal delivered.
  /// </summary>
  public async Task DeliverPendingRemovalsAsync(
    SchedulerEventModel schedulerEvent,
    SchedulerParticipantModel localParticipant,
    CancellationToken cancellationToken)
  {
    // Loads tracked entities, so the field changes below are stored by the save at the end.
    var participants = await context.SchedulerEventParticipant
      .Where(s => s.SchedulerEventModelId == schedulerEvent.Id.Value
        && s.InviteStatus == SchedulerParticipantInviteStatus.Removed
        && s.CancelDeliveredAtUtcMs == null)
      .Join(
        context.SchedulerParticipant,
        s => s.SchedulerParticipantModelId,
        participant => participant.Id,
        (s, participant) => new { EventParticipant = s, Participant = participant })
      .Where(x => !x.Participant.IsLocal && x.Participant.BaseUrl != null)
      .ToListAsync(cancellationToken);

    foreach (var target in participants)
    {
      var result = await federation.SendCancel(
        target.Participant.BaseUrl,
        new SchedulerFederationCancelDto
        {
          EventGuid = schedulerEvent.EventGuid,
          OriginParticipant = Describe(localParticipant),
          Reason = target.EventParticipant.RejectReason,
          Removed = true,
        },
        cancellationToken);

      // Not reached, or the remote does not know us yet: leave it pending for a later pass.
      if (result.Unreachable || NotHeardOfUs(result, localParticipant))
      {
        // The delivery time stays null, which is what makes the next pass select this participant
        // again.
        target.EventParticipant.LastError = "removal not delivered yet: " + result.Message;
      }
      else
      {
        // A refusal also stamps the delivery time, so it counts as settled and the query above
        // never selects this participant again.
        target.EventParticipant.CancelDeliveredAtUtcMs = Now();
        target.EventParticipant.LastError = result.Success ? null : "refused the removal: " + result.Message;
        target.Participant.LastSeenAtUtcMs = Now();
      }
    }

    if (participants.Count > 0)
    {
      // One save after all sends: if a send throws or is cancelled, no outcome from this pass is
      // saved here, so notices already delivered may be sent again.
      await context.SaveChangesAsync(cancellationToken);
    }
  }
}
