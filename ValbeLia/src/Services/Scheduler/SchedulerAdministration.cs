using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.Services.Scheduler;

/// <summary>
/// Who is administering an event, and the transfer of that authority between participants.
/// </summary>
public static class SchedulerAdministration
{
	/// <summary>
	/// Whether this instance administers the event - it does unless the event's
	/// origin is remote.
	/// </summary>
	public static bool IsAdministrator(SchedulerEventModel schedulerEvent)
	{
		return !schedulerEvent.IsRemoteOrigin;
	}

	/// <summary>
	/// Whether this instance may change the event - administering it, or having
	/// accepted an event that is not locked.
	/// </summary>
	public static bool CanEdit(SchedulerEventModel schedulerEvent, SchedulerParticipantInviteStatus? localStatus)
	{
		// Only Accepted counts. A null status, meaning no local junction, never allows editing a
		// remote event.
		return IsAdministrator(schedulerEvent)
			|| (!schedulerEvent.IsLocked && localStatus == SchedulerParticipantInviteStatus.Accepted);
	}

	/// <summary>
	/// Move administration of the event to another participant.
	/// </summary>
	/// <remarks>
	/// The participant is found by its base URL. Returns false when it is unknown
	/// or is this instance; otherwise the event's origin and the two roster
	/// junctions are updated and staged, and the caller saves.
	/// </remarks>
	public static async Task<bool> Adopt(AppDbContext context, SchedulerEventModel schedulerEvent, SchedulerFederationParticipantDto newAdministrator, CancellationToken cancellationToken)
	{
		string address = Normalize(newAdministrator.BaseUrl);

		// Normalize cannot be translated to SQL, so every participant with a URL is loaded and
		// compared in memory.
		List<SchedulerParticipantModel> registered = await context.SchedulerParticipant.Where(p => p.BaseUrl != null).ToListAsync(cancellationToken);
		// If two rows normalize to the same address, the first one returned wins.
		SchedulerParticipantModel? participant = registered.FirstOrDefault(p => Normalize(p.BaseUrl) == address);

		// Ourselves - no transfer. Unknown - there is no row to address.
		if (participant is null || participant.IsLocal)
		{
			return false;
		}

		// When the event already names this participant, the call succeeds with nothing staged, so
		// a repeated transfer is harmless.
		if (schedulerEvent.OriginSchedulerParticipantModelId == participant.Id)
		{
			return true;
		}

		// The former id is captured before it is overwritten, because the junction lookup below
		// needs both ids.
		long formerId = schedulerEvent.OriginSchedulerParticipantModelId;
		schedulerEvent.OriginSchedulerParticipantModelId = participant.Id!.Value;

		// The former administrator is marked rejected, and the successor becomes
		// the remote origin.
		List<SchedulerEventParticipantModel> junctions = await context.SchedulerEventParticipant
			.Where(s => s.SchedulerEventModelId == schedulerEvent.Id!.Value && (s.SchedulerParticipantModelId == formerId || s.SchedulerParticipantModelId == participant.Id))
			.ToListAsync(cancellationToken);

		SchedulerEventParticipantModel? formerAdministrator = junctions.FirstOrDefault(s => s.SchedulerParticipantModelId == formerId);

		// If the former administrator has no junction, there is nothing to mark declined.
		if (formerAdministrator is not null)
		{
			formerAdministrator.InviteStatus = SchedulerParticipantInviteStatus.Rejected;
			formerAdministrator.RespondedAtUtcMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		SchedulerEventParticipantModel? successorJunction = junctions.FirstOrDefault(s => s.SchedulerParticipantModelId == participant.Id);

		if (successorJunction is not null)
		{
			successorJunction.InviteStatus = SchedulerParticipantInviteStatus.Host;
		}
		else
		{
			// The successor had no junction for this event, so one is created. No response time is
			// set on it.
			context.SchedulerEventParticipant.Add(new SchedulerEventParticipantModel
			{
				Id = null,
				SchedulerEventModelId = schedulerEvent.Id!.Value,
				SchedulerParticipantModelId = participant.Id!.Value,
				InviteStatus = SchedulerParticipantInviteStatus.Host
			});
		}

		return true;
	}

	/// <summary>
	/// The comparable form of a base URL - ignoring case, surrounding whitespace
	/// and a trailing slash.
	/// </summary>
	public static string Normalize(string? baseUrl)
	{
		return (baseUrl ?? string.Empty).Trim().TrimEnd('/').ToLowerInvariant();
	}
}
