/*
 * Serves stored system events as a filtered, paginated feed, and the monitor's live active
 * conditions grouped per instance, each labelled with an instance name. Every request loads a
 * fresh id-to-name map through InstanceNames. Events with no instance id are labelled "Admin", and
 * the live snapshot uses key 0 for the same group.
 */
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.WebServer.Controllers
{
    // GET /api/SystemEvent/GetEvents plus the active-condition snapshot.
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class SystemEventController : ControllerBase
    {
        private readonly AppDbContext _dbContext;
        private readonly SystemEventMonitor _systemEventMonitor;

        /// <summary>
        /// Requests above this size are clamped rather than rejected.
        /// </summary>
        private const int MaxPageSize = 500;

        public SystemEventController(AppDbContext context, SystemEventMonitor systemEventMonitor)
        {
            _dbContext = context;
            _systemEventMonitor = systemEventMonitor;
        }

        /// <summary>
        /// Stored events, newest first, paginated. Active conditions are not part of this
        /// feed — see <see cref="GetActiveConditions"/>.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public async Task<ActionResult<SystemEventPageDto>> GetEvents(
            [FromQuery] long? instanceId,
            [FromQuery] SystemEventSeverity? minSeverity,
            [FromQuery] SystemEventCategory? category,
            [FromQuery] string? search,
            [FromQuery] long? fromUnixMs,
            [FromQuery] long? toUnixMs,
            [FromQuery] int page = 1,
            [FromQuery] int pageSize = 50,
            CancellationToken cancellationToken = default)
        {
            // A page below 1 becomes 1. pageSize is clamped to 1..500, so 0 becomes 1 and 2000
            // becomes 500.
            page = Math.Max(1, page);
            pageSize = Math.Clamp(pageSize, 1, MaxPageSize);

            var query = _dbContext.SystemEvent.AsNoTracking();

            // 0 selects events with no instance, any other value selects that instance, and
            // omitting it returns events for all instances.
            if (instanceId == 0)
                query = query.Where(e => e.AtherInstanceModelId == null);
            else if (instanceId.HasValue)
                query = query.Where(e => e.AtherInstanceModelId == instanceId);

            // Severity is compared by its integer value, so the filter keeps the given level and
            // every level numerically above it.
            if (minSeverity.HasValue)
                query = query.Where(e => (int)e.Severity >= (int)minSeverity);

            if (category.HasValue)
                query = query.Where(e => (int)e.Category == (int)category);

            // Both bounds are inclusive Unix milliseconds, and either may be given alone.
            if (fromUnixMs.HasValue)
                query = query.Where(e => e.TimestampUnixMs >= fromUnixMs);
            if (toUnixMs.HasValue)
                query = query.Where(e => e.TimestampUnixMs <= toUnixMs);

            if (!string.IsNullOrWhiteSpace(search))
            {
                // The trimmed term is matched as a substring of Title, Detail or ConditionId. Null
                // Detail or ConditionId values are skipped.
                var term = search.Trim();
                query = query.Where(e =>
                    e.Title.Contains(term) ||
                    (e.Detail != null && e.Detail.Contains(term)) ||
                    (e.ConditionId != null && e.ConditionId.Contains(term)));
            }

            // Counted before Skip/Take, so Total covers every matching event and not just this
            // page.
            var total = await query.CountAsync(cancellationToken);
            // Id breaks ties between equal timestamps, keeping the order stable across pages. For
            // example, page 3 with pageSize 50 skips 100 rows.
            var pageEvents = await query
                .OrderByDescending(e => e.TimestampUnixMs)
                .ThenByDescending(e => e.Id)
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync(cancellationToken);

            var names = await InstanceNames(cancellationToken);
            return new SystemEventPageDto
            {
                Items = pageEvents.Select(e => e.ToDto(e.AtherInstanceModelId is long id ? names.GetValueOrDefault(id) : "Admin")).ToList(),
                Total = total
            };
        }

        /// <summary>
        /// Live active conditions from the monitor, per instance. 0 = Admin.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public async Task<ActionResult<List<InstanceActiveConditionsDto>>> GetActiveConditions(CancellationToken cancellationToken)
        {
            var names = await InstanceNames(cancellationToken);

            // Groups are sorted by display name, with key 0 shown as "Admin".
            return _systemEventMonitor.GetAllActiveConditions()
                .Select(pair => new InstanceActiveConditionsDto
                {
                    QuameniaInstanceId = pair.Key,
                    QuameniaInstanceName = pair.Key == 0 ? "Admin" : names.GetValueOrDefault(pair.Key),
                    Conditions = pair.Value.ToList()
                })
                .OrderBy(dto => dto.QuameniaInstanceName)
                .ToList();
        }

        private async Task<Dictionary<long, string>> InstanceNames(CancellationToken cancellationToken)
        {
            // Rows with a null Id are excluded because dictionary keys need a value.
            return await _dbContext.AtherInstance
                .Where(instance => instance.Id != null)
                .ToDictionaryAsync(instance => instance.Id!.Value, instance => instance.Name, cancellationToken);
        }
    }
}
