/*
 * Lists every scheduler participant as a DTO at api/Scheduler/Participants, with local rows first
 * and then ordered by name. For local rows, the admin version is taken from the controller's
 * LocalAdminVersion rather than the stored column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

using WebDto = ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public partial class SchedulerController : ControllerBase
    {
        #region GET

        // === LIST Participants ===
        [HttpGet]
        public async Task<ActionResult<IEnumerable<WebDto.SchedulerParticipantDto>>> Participants(CancellationToken cancellationToken)
        {
            // Because the value sits in a local variable, EF Core sends it into the query as a
            // parameter, so every local row gets the same value.
            var localAdminVersion = LocalAdminVersion; // captured once per request

            // Sorting IsLocal in descending order puts true before false. The Select projection is
            // translated to SQL, so only these columns are read.
            var list = await _dbContext.SchedulerParticipant
                .OrderByDescending(s => s.IsLocal)
                .ThenBy(s => s.Name)
                .Select(s => new WebDto.SchedulerParticipantDto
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

                    AdminVersion = s.IsLocal
                        ? localAdminVersion
                        : s.AdminVersion
                })
                .ToListAsync(cancellationToken);

            // An empty table still gives 200 with an empty list.
            return Ok(list);
        }

        #endregion
    }
}
