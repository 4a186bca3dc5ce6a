/*
 * Serves the admin directory kept by AdminDirectoryService, mapping each entry to a KnownAdminDto.
 * The refresh query flag and the request's cancellation token go straight to the service.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class AdminDirectoryController : ControllerBase
{
    private readonly AdminDirectoryService _directory;

    public AdminDirectoryController(AdminDirectoryService directory)
    {
        _directory = directory;
    }

    /// <summary>
    /// Returns the admin directory.
    /// </summary>
    [Authorize(Policy = "QuameniaInstances_Read")]
    [HttpGet]
    public async Task<List<KnownAdminDto>> GetAdmins([FromQuery] bool refresh, CancellationToken cancellationToken)
    {
        var snapshot = await _directory.GetAsync(refresh, cancellationToken);
        // ToList copies the fingerprints into a new list for each DTO. LastSeen is sent as Unix
        // milliseconds, so one second after the epoch becomes 1000.
        return snapshot.Select(a => new KnownAdminDto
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
