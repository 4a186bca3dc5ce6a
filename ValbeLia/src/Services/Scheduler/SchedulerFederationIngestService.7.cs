using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler
{
	public partial class SchedulerFederationIngestService
	{
		/// <summary>
		/// Reconsiders a participant against the core versions it now reports.
		/// </summary>
		/// <remarks>
		/// If they now match, the recorded mismatch is cleared. Otherwise the event's
		/// policy decides: the participant is admitted despite the mismatch, asks the
		/// event admin for approval while the mesh is still open, or is declined.
		/// </remarks>
		private async Task<SchedulerFederationAckDto> ReevaluateMismatchAsync(
			SchedulerEventModel schedulerEvent, SchedulerParticipantModel peerParticipant,
			SchedulerEventParticipantModel eventParticipant,
			SchedulerFederationResponseDto response,
			SchedulerParticipantInviteStatus previous,
			string contributedBefore,
			CancellationToken cancellationToken)
		{
			// What the peer reported.
			var theirs = response.Cores.Select(c => c.CoreVersion).ToList();

			// Only cores bound to an instance are compared; the rest are left out of both version
			// lists.
			var ours = (await _context.SchedulerEventCore
				.Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value && c.AtherInstanceModelId != null)
				.Select(c => c.AtherInstanceModelId).ToListAsync(cancellationToken))
				.Select(id => SchedulerCoreVersions.OfLocalCore(_instanceManager, id)).ToList();

			if (!SchedulerCoreVersions.Differ(ours, theirs))
			{
				// They have caught up: the recorded difference is gone, so it is cleared.
				eventParticipant.MismatchedCoreVersions = null;
				// Cleared so that a later mismatch is asked afresh rather than taken as already
				// admitted.
				eventParticipant.AdmittedDespiteMismatch = false;
				return null;
			}

			var version = SchedulerCoreVersions.Join(theirs);
			// Once the mesh is frozen or the start time has passed, an approval request can no
			// longer be held open, so the participant is declined instead.
			var frozen = schedulerEvent.MeshFrozenAtUtcMs != null || Now() >= schedulerEvent.StartUtcMs;

			// Same version as last time: the answer already given still stands.
			var sameQuestion = eventParticipant.MismatchedCoreVersions == version;
			var outcome = $"{peerParticipant.Name}'s cores run Quamenia Core {Readable(version)}, "
						  + $"this event's run {Readable(SchedulerCoreVersions.Join(ours))}";

			if (sameQuestion && eventParticipant.AdmittedDespiteMismatch)
			{
				// Already admitted despite this very mismatch.
				return null;
			}

			if (sameQuestion && eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Rejected)
			{
				// A decline of this very mismatch stands.
				return SchedulerFederationAckDto.Declined($"not admitted: {outcome}");
			}

			// A pending request whose event has since frozen falls through and is declined below.
			if (sameQuestion && eventParticipant.InviteStatus == SchedulerParticipantInviteStatus.Pending
				&& !frozen
				&& schedulerEvent.MismatchedCorePolicy == SchedulerMismatchedCorePolicy.AskForApproval)
			{
				// Already awaiting an answer and nothing changed since.
				return SchedulerFederationAckDto.AwaitingApproval($"waiting for the event admin to decide: {outcome}");
			}

			// Recording the reported versions makes the next report of the same versions the same
			// question, answered by the checks above.
			eventParticipant.MismatchedCoreVersions = version;
			eventParticipant.AdmittedDespiteMismatch = false;

			if (schedulerEvent.MismatchedCorePolicy == SchedulerMismatchedCorePolicy.AdmitMismatches)
			{
				eventParticipant.AdmittedDespiteMismatch = true;
				SchedulerActivity.Notify(
					_context, schedulerEvent, SchedulerEventChangeType.ConfigurationReopened,
					peerParticipant.Name,
					$"{outcome}. Admitted, as this event admits mismatched core versions.");
				return null;
			}

			var awaitingApproval = schedulerEvent.MismatchedCorePolicy == SchedulerMismatchedCorePolicy.AskForApproval
				&& !frozen;
			eventParticipant.InviteStatus = awaitingApproval
				? SchedulerParticipantInviteStatus.Pending
				: SchedulerParticipantInviteStatus.Rejected;
			eventParticipant.LastError = null;

			// The response time is stamped only on a status change, so repeating a pending request
			// keeps its original time.
			if (previous != eventParticipant.InviteStatus)
			{
				eventParticipant.RespondedAtUtcMs = Now();
			}

			// Cores are removed whether the participant is held for approval or declined.
			await RemoveCoresOf(eventParticipant, cancellationToken);

			// Its feeds and bindings follow its cores.
			if (await routing.RemoveFeedsOf(schedulerEvent.Id!.Value, peerParticipant.Id!.Value, cancellationToken))
			{
				// Bindings are rebuilt only when feeds were actually removed.
				await routing.RebuildBindings(schedulerEvent, redistribute: false, cancellationToken);
			}

			// The roster changes only when an admitted participant drops out.
			if (previous == SchedulerParticipantInviteStatus.Admitted)
			{
				RosterChanged(schedulerEvent);
			}

			// The mesh is redistributed only when the participant had contributed before;
			// contributedBefore must not be null.
			if (contributedBefore.Length > 0)
			{
				RedistributeMesh(schedulerEvent, $"{peerParticipant.Name} was held out for its core versions");
			}

			var outcomeText = awaitingApproval
				? "It asks to join: admit or decline it."
				: schedulerEvent.MismatchedCorePolicy == SchedulerMismatchedCorePolicy.DeclineMismatches
					? "Declined, as this event declines mismatched core versions."
					: "Not admitted: the event started before anyone decided.";

			SchedulerActivity.Notify(
				_context, schedulerEvent, SchedulerEventChangeType.ConfigurationReopened,
				peerParticipant.Name,
				$"{outcome}. {outcomeText}");

			await _context.SaveChangesAsync(cancellationToken);
			_agreement?.Nudge();

			_logger.LogInformation(
				"Scheduler: event {Guid}: {Participant} accepted with core version(s) {Theirs}; {Outcome}",
				schedulerEvent.EventGuid, peerParticipant.Name, version,
				awaitingApproval ? "waiting for the operator" : "not admitted");

			return awaitingApproval
				? SchedulerFederationAckDto.AwaitingApproval($"waiting for the event admin to decide: {outcome}")
				: SchedulerFederationAckDto.Declined($"not admitted: {outcome}");
		}

		/// <summary>
		/// Flags every core of the event whose port window now overlaps ports that are
		/// already held for something else.
		/// </summary>
		private async Task FlagHeldPortOverlapsAsync(
			SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
		{
			// Without an event service there is nothing to check against, so no core is flagged.
			if (_eventService == null)
			{
				return;
			}

			var block = SchedulerPortMath.BlockSize(schedulerEvent.ReservedPortSlots);

			var cores = await _context.SchedulerEventCore
				.Where(c => c.SchedulerEventModelId == schedulerEvent.Id && c.AtherInstanceModelId != null)
				.ToListAsync(cancellationToken);

			foreach (var core in cores)
			{
				var held = await _eventService.HeldPortBlocks(core.AtherInstanceModelId!.Value, schedulerEvent, cancellationToken);
				foreach (var (portBlock, holder) in held)
				{
					// The core's window runs from PortBase to PortBase + block - 1; with PortBase
					// 5000 and block 10 that is 5000-5009.
					if (SchedulerPortMath.BlocksOverlap(core.PortBase, block, portBlock.PortBase, portBlock.Size))
					{
						core.LastError =
							$"its new window puts this core's ports {core.PortBase}-{core.PortBase + block - 1} up against '{holder}'";
						_logger.LogWarning(
							"Scheduler: event {Guid} was moved by its publisher onto ports core {Core} is already using for '{Other}'",
							schedulerEvent.EventGuid, core.DisplayName, holder);
						// Only the first overlapping holder is recorded; a core with no overlap
						// keeps its existing LastError.
						break;
					}
				}
			}
		}
	}
}
