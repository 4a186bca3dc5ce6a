/*
 * Serves the scheduler's HTTP API for participants, sites and groups, with separate read and write
 * authorization policies. Participant endpoints read and write SchedulerParticipant rows directly,
 * and RefreshParticipant hands a peer to the federation client, saving only when that call
 * succeeds. Site endpoints validate the request, save the row, then re-read it through SiteQuery
 * and pass it through Licensed, so create, update and list responses are built the same way. Group
 * endpoints and the group and resource cleanup during site deletion are delegated to the site
 * service.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models.Enums;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services.Scheduler;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public partial class SchedulerController : ControllerBase
{
    /// <summary>
    /// Constructor-injected collaborators. _events, _firewall and _instanceManager are not read by
    /// any method here.
    /// </summary>
    private AppDbContext _context;
    private SchedulerEventService _events;
    private SchedulerSiteService _sites;
    private SchedulerFirewallService _firewall;
    private AtherInstanceManager _instanceManager;
    private SchedulerFederationClient _federation;

    public SchedulerController(AppDbContext context, SchedulerEventService events, SchedulerSiteService sites, SchedulerFirewallService firewall,
        AtherInstanceManager instanceManager, SchedulerFederationClient federation)
    {
        _context = context;
        _events = events;
        _sites = sites;
        _firewall = firewall;
        _instanceManager = instanceManager;
        _federation = federation;
    }

    #region Participants
    /// <summary>The participant this administration is -- null until one has been chosen.</summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<SchedulerLocalParticipantDto?>> GetLocalParticipant(CancellationToken cancellationToken)
    {
        // Takes the first row flagged IsLocal. SetLocalParticipant only adds such a row when none
        // is found, so one row normally holds this flag.
        SchedulerParticipantModel? local = await _context.SchedulerParticipant.FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
        // An unset local participant is answered with 200 and a null body, so callers must treat
        // null as "not chosen yet" rather than as a failure.
        if (local == null)
            return Ok(null);
        // A stored null BaseUrl is reported as an empty string.
        return Ok(new SchedulerLocalParticipantDto { Id = local.Id, Name = local.Name, Abbreviation = local.Abbreviation, BaseUrl = local.BaseUrl ?? string.Empty });
    }

    /// <summary>
    /// Names this administration as a participant, creating it the first time -- and thereafter just renaming it.
    /// </summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<SchedulerLocalParticipantDto>> SetLocalParticipant([FromBody] SchedulerLocalParticipantDto dto, CancellationToken cancellationToken)
    {
        // Name and abbreviation are checked before the address, so a request missing both gets the
        // name/abbreviation message.
        if (string.IsNullOrWhiteSpace(dto.Name) || string.IsNullOrWhiteSpace(dto.Abbreviation))
            return BadRequest("a participant needs a name and an abbreviation");
        if (string.IsNullOrWhiteSpace(dto.BaseUrl))
            return BadRequest("a participant needs the address peers should reach it on");
        // The same IsLocal lookup decides between creating the row and renaming it, which keeps
        // this endpoint idempotent across repeated calls.
        SchedulerParticipantModel? participant = await _context.SchedulerParticipant.FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
        if (participant == null)
        {
            // Inputs are normalised. An abbreviation " ab " becomes "AB", and a base URL " x// "
            // becomes "x", because TrimEnd strips every trailing slash, not just one.
            participant = new SchedulerParticipantModel
            {
                Name = dto.Name.Trim(),
                Abbreviation = dto.Abbreviation.Trim().ToUpperInvariant(),
                IsLocal = true,
                BaseUrl = dto.BaseUrl.Trim().TrimEnd('/')
            };
            _context.SchedulerParticipant.Add(participant);
        }
        else
        {
            // Only the three editable columns change. Id and the peer-tracking columns such as
            // LastSeenAtUtcMs keep their stored values.
            participant.Name = dto.Name.Trim();
            participant.Abbreviation = dto.Abbreviation.Trim().ToUpperInvariant();
            participant.BaseUrl = dto.BaseUrl.Trim().TrimEnd('/');
        }
        // For a newly added row, saving is what fills in the generated Id used in the response.
        await _context.SaveChangesAsync(cancellationToken);

        // BaseUrl was assigned a non-empty value on both branches above, so the null-forgiving
        // operator holds here.
        return Ok(new SchedulerLocalParticipantDto { Id = participant.Id, Name = participant.Name, Abbreviation = participant.Abbreviation, BaseUrl = participant.BaseUrl! });
    }

    /// <summary>Every participant the scheduler knows -- this administration first, then the others by name.</summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<SchedulerParticipantDto>>> GetParticipants(CancellationToken cancellationToken)
    {
        // Ordering by IsLocal descending puts true before false, so the local row comes first. The
        // remaining rows are sorted by name, and the projection runs in the database query.
        return Ok(await _context.SchedulerParticipant.OrderByDescending(s => s.IsLocal).ThenBy(s => s.Name)
            .Select(s => new SchedulerParticipantDto
            {
                Id = s.Id!.Value,
                Name = s.Name,
                Abbreviation = s.Abbreviation,
                IsLocal = s.IsLocal,
                BaseUrl = s.BaseUrl,
                LastSeenAtUtcMs = s.LastSeenAtUtcMs,
                NameConfirmedAtUtcMs = s.NameConfirmedAtUtcMs,
                AdminId = s.AdminId,
                CaFingerprint = s.CaFingerprint
            }).ToListAsync(cancellationToken));
    }

    /// <summary>Refreshes a peer participant through the federation client and saves what it learned.</summary>
    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<SchedulerParticipantDto>> RefreshParticipant([FromQuery] long participantId, CancellationToken cancellationToken)
    {
        SchedulerParticipantModel? participant = await _context.SchedulerParticipant.FirstOrDefaultAsync(p => p.Id == participantId, cancellationToken);
        if (participant == null)
            return NotFound();
        // The local participant, or a peer without an address, has nothing to contact, so the
        // request is rejected with 400.
        if (participant.IsLocal || string.IsNullOrWhiteSpace(participant.BaseUrl))
            return BadRequest("Only a peer participant with an address can be refreshed.");
        // Nothing is saved when RefreshPeer returns false. The response is still built from the
        // tracked object, so it reflects whatever values that object holds in memory.
        bool ok = await _federation.RefreshPeer(participant, cancellationToken);
        if (ok)
            await _context.SaveChangesAsync(cancellationToken);
        return Ok(new SchedulerParticipantDto
        {
            Id = participant.Id!.Value,
            Name = participant.Name,
            Abbreviation = participant.Abbreviation,
            IsLocal = participant.IsLocal,
            BaseUrl = participant.BaseUrl,
            LastSeenAtUtcMs = participant.LastSeenAtUtcMs,
            NameConfirmedAtUtcMs = participant.NameConfirmedAtUtcMs,
            AdminId = participant.AdminId,
            CaFingerprint = participant.CaFingerprint
        });
    }

    #endregion

    #region Sites

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<SchedulerSiteDto>>> GetSites(CancellationToken cancellationToken)
    {
        // Every list, create and update response goes through SiteQuery and then Licensed, and the
        // Licensed result is what gets returned.
        List<SchedulerSiteDto> sites = await SiteQuery().ToListAsync(cancellationToken);
        List<SchedulerSiteDto> licensed = await Licensed(sites, cancellationToken);
        return Ok(licensed);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<SchedulerSiteDto>> CreateSite([FromBody] SchedulerSiteDto dto, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(dto.Name) || string.IsNullOrWhiteSpace(dto.Code))
            return BadRequest("a site needs a name and a code");
        // The owner must exist and must be the local participant. Sites belonging to peers cannot
        // be created here.
        SchedulerParticipantModel? owner = await _context.SchedulerParticipant.FirstOrDefaultAsync(s => s.Id == dto.SchedulerParticipantModelId, cancellationToken);
        if (owner == null)
            return BadRequest("no such participant");
        if (!owner.IsLocal)
            return BadRequest("sites can only be created at the local participant");
        // ConfigurationProblem runs before the entity is built. Any non-null message it returns
        // becomes a 400 response and nothing is added.
        string? problem = await ConfigurationProblem(dto, cancellationToken);
        if (problem != null)
            return BadRequest(problem);
        SchedulerSiteModel site = new SchedulerSiteModel
        {
            SchedulerParticipantModelId = dto.SchedulerParticipantModelId,
            Name = dto.Name.Trim(),
            Code = dto.Code.Trim(),
            AtherInstanceModelId = dto.AtherInstanceModelId,
            AtherInstanceAudioNetworkConfigurationModelId = dto.AtherInstanceAudioNetworkConfigurationModelId
        };
        // A settings rejection happens before Add, so a rejected create leaves no row behind.
        string? settingsProblem = ApplySiteSettings(site, dto);
        if (settingsProblem != null)
            return BadRequest(settingsProblem);
        _context.SchedulerSite.Add(site);
        await _context.SaveChangesAsync(cancellationToken);
        // The row is re-read after saving, using the Id that SaveChangesAsync assigned, so the
        // response has the same shape as GetSites.
        List<SchedulerSiteDto> created = new List<SchedulerSiteDto>(1) { await SiteQuery().FirstAsync(r => r.Id == site.Id, cancellationToken) };
        List<SchedulerSiteDto> licensed = await Licensed(created, cancellationToken);
        return Ok(licensed[0]);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerSiteDto>> UpdateSite(long id, [FromBody] SchedulerSiteDto dto, CancellationToken cancellationToken)
    {
        // The tracked entity is modified in place. If ApplySiteSettings rejects the request
        // afterwards, the method returns before SaveChangesAsync, so this request writes nothing.
        SchedulerSiteModel? site = await _context.SchedulerSite.FirstOrDefaultAsync(r => r.Id == id, cancellationToken);
        if (site == null)
            return NotFound();
        string? problem = await ConfigurationProblem(dto, cancellationToken);
        if (problem != null)
            return BadRequest(problem);
        site.Name = dto.Name.Trim();
        site.Code = dto.Code.Trim();
        site.AtherInstanceModelId = dto.AtherInstanceModelId;
        site.AtherInstanceAudioNetworkConfigurationModelId = dto.AtherInstanceAudioNetworkConfigurationModelId;
        string? settingsProblem = ApplySiteSettings(site, dto);
        if (settingsProblem != null)
            return BadRequest(settingsProblem);
        await _context.SaveChangesAsync(cancellationToken);
        List<SchedulerSiteDto> updated = new List<SchedulerSiteDto>(1) { await SiteQuery().FirstAsync(r => r.Id == id, cancellationToken) };
        List<SchedulerSiteDto> licensed = await Licensed(updated, cancellationToken);
        return Ok(licensed[0]);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteSite(long id, CancellationToken cancellationToken)
    {
        SchedulerSiteModel? site = await _context.SchedulerSite.FirstOrDefaultAsync(r => r.Id == id, cancellationToken);
        if (site == null)
            return NotFound();
        // Any SchedulerEventSite row pointing at the site blocks deletion outright. No groups or
        // resources are touched in that case.
        bool booked = await _context.SchedulerEventSite.AnyAsync(r => r.SchedulerSiteModelId == id, cancellationToken);
        if (booked)
            return BadRequest("this site is booked by an event; remove it from the event first");
        // The site's groups and resources are cleared before the site itself goes.
        List<long> groups = await _context.SchedulerGroup.Where(g => g.SchedulerSiteModelId == id).Select(g => g.Id!.Value).ToListAsync(cancellationToken);
        // Each group is removed individually through the site service, with true passed as its
        // second argument.
        foreach (long groupId in groups)
            await _sites.DeleteGroup(groupId, true, cancellationToken);
        // Passing an empty resource list to SetResources leaves the site with no resources before
        // the site row itself is removed.
        await _sites.SetResources(id, Array.Empty<SchedulerSiteResourceDto>(), true, cancellationToken);
        _context.SchedulerSite.Remove(site);
        await _context.SaveChangesAsync(cancellationToken);
        return NoContent();
    }

    /// <summary>
    /// Returns null after copying the stream and Opus settings onto the site, or returns an error
    /// message on failure. Description is written before any check runs, so it is already changed
    /// on the entity even when a message is returned.
    /// </summary>
    private static string? ApplySiteSettings(SchedulerSiteModel site, SchedulerSiteDto dto)
    {
        // A blank or whitespace-only description is stored as null rather than as an empty string.
        site.Description = string.IsNullOrWhiteSpace(dto.Description) ? null : dto.Description.Trim();
        // Borrowing the event validation keeps one definition of what a valid format is.
        SchedulerEventModel format = new SchedulerEventModel
        {
            EventGuid = string.Empty, Name = string.Empty, Status = SchedulerEventStatus.Scheduled, StartUtcMs = 0, EndUtcMs = 0,
            IsRecurring = false, OriginSchedulerParticipantModelId = 0, IsRemoteOrigin = false, CreatedAtUtcMs = 0,
            StreamCodec = dto.StreamCodec, StreamSampleRate = dto.StreamSampleRate, StreamPacketTimeMicroseconds = dto.StreamPacketTimeMicroseconds
        };
        // Only the three stream values in this throwaway event come from the request; every other
        // member holds a fixed value. The returned message, if any, is passed straight to the
        // caller.
        string? problem = SchedulerEventService.ValidateStreamFormat(format);
        if (problem != null)
            return problem;
        // Allowed ranges are complexity 0 to 10, expected loss 0 to 100, and a bitrate of at least
        // 0. For example, complexity 11 or loss 101 is rejected, while 10 and 100 pass.
        if ((dto.OpusComplexity is < 0 or > 10) || (dto.OpusExpectedLossPercent is < 0 or > 100) || dto.OpusBitrate is < 0)
            return "the Opus settings are out of range";
        // Fields are copied only after both checks pass, so a rejected request leaves the site's
        // existing stream and Opus values untouched.
        site.StreamCodec = dto.StreamCodec;
        site.StreamSampleRate = dto.StreamSampleRate;
        site.StreamPacketTimeMicroseconds = dto.StreamPacketTimeMicroseconds;
        site.OpusBitrate = dto.OpusBitrate;
        site.OpusFec = dto.OpusFec;
        site.OpusExpectedLossPercent = dto.OpusExpectedLossPercent;
        site.OpusComplexity = dto.OpusComplexity;
        return null;
    }
    #endregion

    #region Groups

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<SchedulerGroupDto>>> GetGroups([FromQuery] long? siteId, CancellationToken cancellationToken)
    {
        // The optional siteId is passed to the service unchanged. The returned list is sent back
        // as-is, without going through Licensed.
        List<SchedulerGroupDto> groups = await _sites.Groups(siteId, cancellationToken);
        return Ok(groups);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<SchedulerGroupDto>> CreateGroup([FromBody] SchedulerGroupDto dto, CancellationToken cancellationToken)
    {
        (SchedulerGroupDto? saved, string? error) = await _sites.SaveGroup(null, dto, cancellationToken);
        // A null id tells SaveGroup to create a group. When it returns no group, its error string
        // becomes the 400 body.
        return saved == null ? BadRequest(error) : Ok(saved);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerGroupDto>> UpdateGroup(long id, [FromBody] SchedulerGroupDto dto, CancellationToken cancellationToken)
    {
        (SchedulerGroupDto? saved, string? error) = await _sites.SaveGroup(id, dto, cancellationToken);
        // Same contract as CreateGroup, with the route id selecting the group to update.
        return saved == null ? BadRequest(error) : Ok(saved);
    }

    #endregion
}
