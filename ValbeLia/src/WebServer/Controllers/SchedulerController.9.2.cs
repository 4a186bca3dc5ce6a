/*
 * Serves two read-only scheduler actions: one returns the participant list, and the other bundles
 * participants, sites, groups and event summaries for a time window into one response. Both sort
 * participants with local ones first, then by name, and map each row to a DTO inside the query.
 * The schedule action loads the overlapping events first, then awaits each remaining part of the
 * response in turn, all under the request's cancellation token.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Scheduler participant + schedule endpoints.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public partial class SchedulerController : ControllerBase
    {
        /// <summary>
        /// Participants list, ordered local-first then by <c>name</c> ascending.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<IEnumerable<SchedulerParticipantDto>>> GetParticipants(
            CancellationToken cancellationToken)
        {
            // Sorting a bool in descending order puts true before false, which is why local
            // participants come first. The projection runs as part of the database query, and
            // Id.Value unwraps the stored id.
            var rows = await context.SchedulerParticipant
                .OrderByDescending(s => s.IsLocal)
                .ThenBy(s => s.Name)
                .Select(s => new SchedulerParticipantDto
                {
                    Id = s.Id.Value,
                    Name = s.Name,
                    Abbreviation = s.Abbreviation,
                    IsLocal = s.IsLocal,
                    BaseUrl = s.BaseUrl,
                    LastSeenAtUtcMs = s.LastSeenAtUtcMs,
                    NameConfirmedAtUtcMs = s.NameConfirmedAtUtcMs,
                    AdminId = s.AdminId,
                    CaFingerprint = s.CaFingerprint,
                })
                .ToListAsync(cancellationToken);

            // An empty table still returns 200 with an empty list.
            return Ok(rows);
        }

        // -------------------------------------------------------
        // GET /api/Scheduler/GetSchedule — participants, licensed sites, groups, and event
        // summaries in one action. `fromUtcMs`/`toUtcMs` window defaults to [now-1d, now+7d].
        // -------------------------------------------------------
        [HttpGet]
        public async Task<ActionResult<SchedulerScheduleDto>> GetSchedule(
            long? fromUtcMs, long? toUtcMs, CancellationToken cancellationToken)
        {
            // The clock is read once, so both default bounds and ServerNowUtcMs use the same
            // instant.
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // With now = 1,000,000,000,000, the default from is 999,913,600,000, which is one day
            // (86,400,000 ms) earlier.
            long from = fromUtcMs ?? now - (long)TimeSpan.FromDays(1).TotalMilliseconds;
            // Each bound defaults on its own. The default to is 604,800,000 ms past now.
            long to = toUtcMs ?? now + (long)TimeSpan.FromDays(7).TotalMilliseconds;

            // The strict comparisons keep events that touch the window only at an edge out of the
            // result. For a window of 100 to 200, an event from 50 to 100 is excluded and one from
            // 150 to 250 is included.
            List<SchedulerEventModel> events = await context.SchedulerEvent
                .Where(e => e.StartUtcMs < to && e.EndUtcMs > from)
                .OrderBy(e => e.StartUtcMs)
                .ToListAsync(cancellationToken);

            // Object initializers run in order, so these awaits run one after another.
            return Ok(new SchedulerScheduleDto
            {
                Participants = await context.SchedulerParticipant
                    .OrderByDescending(s => s.IsLocal)
                    .ThenBy(s => s.Name)
                    .Select(s => new SchedulerParticipantDto
                    {
                        Id = s.Id.Value,
                        Name = s.Name,
                        Abbreviation = s.Abbreviation,
                        IsLocal = s.IsLocal,
                        BaseUrl = s.BaseUrl,
                        LastSeenAtUtcMs = s.LastSeenAtUtcMs,
                        NameConfirmedAtUtcMs = s.NameConfirmedAtUtcMs,
                        AdminId = s.AdminId,
                        CaFingerprint = s.CaFingerprint,
                    })
                    .ToListAsync(cancellationToken),
                Sites = await Licensed(await SiteQuery().ToListAsync(cancellationToken), cancellationToken),
                Groups = await siteService.Groups(null, cancellationToken),
                Events = await Summarize(events, cancellationToken),
                ServerNowUtcMs = now,
            });
        }
    }
}
