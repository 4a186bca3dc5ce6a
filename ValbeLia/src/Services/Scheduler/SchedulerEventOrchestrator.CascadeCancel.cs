namespace ValbeLia.Services.Scheduler;

using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Enums;
using ValbeLia.Models.Scheduler;
using ValbeLia.Security;

public partial class SchedulerEventOrchestrator
{
	// ── Cascade cancel ────────────────────────────────────────────────────────

	/// <summary>
	/// Cancels the event on every instance whose outbox row is not yet
	/// cancelled. Resolves the gRPC client by AtherInstanceModelId and fires
	/// CancelEvent on it.
	/// </summary>
	public async Task CascadeCancelAsync(SchedulerEventModel schedulerEvent, CancellationToken cancellationToken)
	{
		using (GrpcCaller.AsAdmin())
		{
			// Rows without an instance id have no client to call, so they are excluded here.
			var pending = await context.SchedulerEventCore
				.Where(c => c.SchedulerEventModelId == schedulerEvent.Id!.Value
					&& c.AtherInstanceModelId != null
					&& (int)c.PushState != (int)SchedulerCorePushState.Cancelled)
				.ToListAsync(cancellationToken);

			foreach (var outbox in pending)
			{
				var client = instanceManager
					.GetClient(outbox.AtherInstanceModelId!.Value);

				// An instance with no resolvable client is skipped without recording an error, so
				// its row stays pending and is picked up by the next cascade.
				if (client is null)
					continue;

				var result = await client.CancelEvent(schedulerEvent.EventGuid, cancellationToken);
				if (result.Success)
				{
					outbox.PushState = SchedulerCorePushState.Cancelled;
					outbox.LastError = null;
				}
				else
				{
					// Push state is left unchanged on failure so the row remains eligible for
					// retry.
					outbox.LastError = result.Message;
				}
			}

			// One save after the loop keeps every instance's outcome in a single batch; if the
			// save throws, none of the updated push states or errors from this call are stored.
			await context.SaveChangesAsync(cancellationToken);
		}
	}

}
