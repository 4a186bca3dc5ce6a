/*
 * Returns the partner admin servers known to AdminDirectoryService, mapped to DTOs, to callers
 * allowed by the AtherInstances_Read policy.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The admin servers this one exchanges with.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class AdminDirectoryController : ControllerBase
    {
        private AdminDirectoryService _directory;

        public AdminDirectoryController(AdminDirectoryService directory)
        {
            _directory = directory;
        }

        /// <summary>
        /// The known partners, optionally refreshed first.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public async Task<List<KnownAdminDto>> GetAdmins([FromQuery] bool refresh, CancellationToken cancellationToken)
        {
            // The refresh flag is passed straight to the service, which decides whether to fetch
            // before answering.
            var admins = await _directory.GetAsync(refresh, cancellationToken);
            // CaFingerprints is copied into a new list, and LastSeen is converted to Unix
            // milliseconds for the client.
            return admins.Select(a => new KnownAdminDto
            {
                Id = a.Id,
                Name = a.Name,
                Url = a.Url,
                Contact = a.Contact,
                CaFingerprints = a.CaFingerprints.ToList(),
                Address = a.Address,
                Version = a.Version,
                LastSeenUnixMs = a.LastSeen.ToUnixTimeMilliseconds(),
            }).ToList();
        }
    }
}
