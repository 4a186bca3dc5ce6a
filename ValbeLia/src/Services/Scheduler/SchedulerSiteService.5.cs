/*
 * Lists the scheduler events linked to one instance that are neither failed nor cancelled and have
 * not yet ended, ordered by start time, as usage DTOs flagged as running once started.
 */
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Base;
using ValbeLia.Models.Enums.Scheduler;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler.Site.SchedulerSite;

namespace ValbeLia.Services.Scheduler
{
  public partial class SchedulerSiteService
  {
    /// <summary>
    /// Events are matched to the instance through their core rows, joined on SchedulerEventModelId.
    /// </summary>
    public async Task<List<SchedulerResourceUsageDto>> GetActiveResourceUsageAsync(
        long atherInstanceId, CancellationToken cancellationToken)
    {
      // Read once so the end filter and the Running flag use the same instant.
      var now = Now();

      // For example, if now is 150, an event spanning 100 to 200 is returned with Running true; if
      // now is 200, it is excluded.
      var rows = await _db.SchedulerEventCore
          .Where(c => c.AtherInstanceModelId == atherInstanceId)
          .Join(_db.SchedulerEvent,
              c => c.SchedulerEventModelId,
              e => e.Id,
              (c, e) => e)
          .Where(e => e.Status != AtherScheduleTaskStates.FAILED
                   && e.Status != AtherScheduleTaskStates.CANCELLED
                   && e.EndUtcMs > now)                   // skip events that have already ended
          .OrderBy(e => e.StartUtcMs)
          .Select(e => new SchedulerResourceUsageDto
          {
            EventId = e.Id.Value,
            EventName = e.Name,
            StartUtcMs = e.StartUtcMs,
            EndUtcMs = e.EndUtcMs,
            Running = now >= e.StartUtcMs,
            Usage = string.Empty
          })
          .ToListAsync(cancellationToken);

      return rows;
    }
  }
}
