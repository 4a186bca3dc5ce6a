/*
 * Serves the scheduler's HTTP API, with each action reached at api/Scheduler/ plus its action name
 * and guarded by a read or write authorization policy. It covers the local participant, the
 * participant list, the refresh of one peer, the sites, and the groups. Participant and site rows
 * are read and written straight through the EF context. Peer refreshes go to the federation
 * client, and group and resource work goes to the site service. Site responses are rebuilt after
 * each save by passing SiteQuery results through Licensed, so reads and writes return the same
 * shape.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models.Scheduler;
using ValbeLia.Services;
using ValbeLia.Services.Licensing;
using ValbeLia.Services.Scheduler;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public partial class SchedulerController : ControllerBase
{
    private readonly AppDbContext _context;
    private readonly SchedulerEventService _events;
    private readonly SchedulerSiteService _sites;
    private readonly SchedulerFirewallService _firewall;
    private readonly AtherInstanceManager _instanceManager;
    private readonly SchedulerFederationClient _federation;
    private readonly ActiveCoreResolver _activeCores;

    /// <summary>
    /// Dependencies come from dependency injection; the actions shown here use the context, the
    /// site service and the federation client.
    /// </summary>
    public SchedulerController(AppDbContext context,
        SchedulerEventService events,
        SchedulerSiteService sites,
        SchedulerFirewallService firewall,
        AtherInstanceManager instanceManager,
        SchedulerFederationClient federation,
        ActiveCoreResolver activeCores)
    {
        _context = context;
        _events = events;
        _sites = sites;
        _firewall = firewall;
        _instanceManager = instanceManager;
        _federation = federation;
        _activeCores = activeCores;
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<SchedulerLocalParticipantDto>> GetLocalParticipant(CancellationToken cancellationToken)
    {
        // Takes the first participant flagged IsLocal; the write action below updates that same
        // row.
        var local = await _context.SchedulerParticipant.FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
        // When nothing is configured yet, the action answers Ok(null) instead of NotFound, so
        // callers don't treat an empty setup as an error.
        if (local == null) return Ok(null);

        return Ok(new SchedulerLocalParticipantDto
        {
            Id = local.Id,
            Name = local.Name,
            Abbreviation = local.Abbreviation,
            BaseUrl = local.BaseUrl ?? string.Empty,
        });
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<SchedulerLocalParticipantDto>> SetLocalParticipant([FromBody] SchedulerLocalParticipantDto dto, CancellationToken cancellationToken)
    {
        // Both text checks run before any database access, so a bad request never touches the
        // context.
        if (string.IsNullOrWhiteSpace(dto.Name) || string.IsNullOrWhiteSpace(dto.Abbreviation))
        {
            return BadRequest("a participant needs a name and an abbreviation");
        }
        if (string.IsNullOrWhiteSpace(dto.BaseUrl))
        {
            return BadRequest("a participant needs the address peers should reach it on");
        }

        // Works as an upsert: it updates the first IsLocal row, or creates one if none exists.
        var participant = await _context.SchedulerParticipant
            .FirstOrDefaultAsync(s => s.IsLocal, cancellationToken);
        if (participant == null)
        {
            participant = new SchedulerParticipantModel
            {
                Name = dto.Name.Trim(),
                Abbreviation = dto.Abbreviation.Trim().ToUpperInvariant(),
                IsLocal = true,
                BaseUrl = dto.BaseUrl.Trim().TrimEnd('/'),
            };
            _context.SchedulerParticipant.Add(participant);
        }
        else
        {
            participant.Name = dto.Name.Trim();
            participant.Abbreviation = dto.Abbreviation.Trim().ToUpperInvariant();
            participant.BaseUrl = dto.BaseUrl.Trim().TrimEnd('/');
        }
        // For a new participant, EF fills in the generated Id during this save, so the response
        // below carries the real key.
        await _context.SaveChangesAsync(cancellationToken);

        return Ok(new SchedulerLocalParticipantDto
        {
            Id = participant.Id,
            Name = participant.Name,
            Abbreviation = participant.Abbreviation,
            BaseUrl = participant.BaseUrl,
        });
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<SchedulerParticipantDto>>> GetParticipants(CancellationToken cancellationToken)
    {
        // OrderByDescending on a bool sorts true first, so the local participant heads the list
        // and peers follow by name.
        var participants = await _context.SchedulerParticipant
            .AsNoTracking()
            .OrderByDescending(p => p.IsLocal)
            .ThenBy(p => p.Name)
            .ToListAsync(cancellationToken);

        return Ok(participants.Select(p => new SchedulerParticipantDto
        {
            Id = p.Id!.Value,
            Name = p.Name,
            Abbreviation = p.Abbreviation,
            IsLocal = p.IsLocal,
            BaseUrl = p.BaseUrl,
            LastSeenAtUtcMs = p.LastSeenAtUtcMs,
            NameConfirmedAtUtcMs = p.NameConfirmedAtUtcMs,
            AdminId = p.AdminId,
            CaFingerprint = p.CaFingerprint,
            AdminVersion = p.AdminVersion,
        }));
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<SchedulerParticipantDto>> RefreshParticipant([FromQuery] long participantId,
        CancellationToken cancellationToken)
    {
        var participant = await _context.SchedulerParticipant.FirstOrDefaultAsync(p => p.Id == participantId, cancellationToken);
        if (participant == null) return NotFound();
        // Only a peer with an address can be refreshed; the local participant and peers without an
        // address get a 400.
        if (participant.IsLocal || string.IsNullOrWhiteSpace(participant.BaseUrl))
        {
            return BadRequest("Only a peer participant with an address can be refreshed.");
        }

        // The participant is tracked, so the changes RefreshPeer reports are saved by the
        // SaveChangesAsync call below; when it reports no change, the save is skipped.
        var changed = await _federation.RefreshPeer(participant, cancellationToken);
        if (changed)
        {
            await _context.SaveChangesAsync(cancellationToken);
        }

        // The response is built from the tracked entity, so it shows the refreshed values whether
        // or not a save ran.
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
            CaFingerprint = participant.CaFingerprint,
            AdminVersion = participant.AdminVersion,
        });
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<SchedulerSiteDto>>> GetSites(CancellationToken cancellationToken)
    {
        var sites = await SiteQuery().ToListAsync(cancellationToken);
        // Licensed takes the loaded list and returns the DTOs that are sent to the client.
        return Ok(await Licensed(sites, cancellationToken));
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<SchedulerSiteDto>> CreateSite([FromBody] SchedulerSiteDto dto, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(dto.Name) || string.IsNullOrWhiteSpace(dto.Code))
        {
            return BadRequest("a site needs a name and a code");
        }

        // Sites can be attached only to the participant marked local, checked against the stored
        // row rather than the dto.
        var participant = await _context.SchedulerParticipant.FirstOrDefaultAsync(s => s.Id == dto.SchedulerParticipantModelId, cancellationToken);
        if (participant == null) return BadRequest("no such participant");
        if (!participant.IsLocal) return BadRequest("sites can only be created at the local participant");

        // ConfigurationProblem returns a message or null; its message becomes the 400 body.
        var problem = await ConfigurationProblem(dto, cancellationToken);
        if (problem != null) return BadRequest(problem);

        var site = new SchedulerSiteModel
        {
            SchedulerParticipantModelId = dto.SchedulerParticipantModelId,
            Name = dto.Name.Trim(),
            Code = dto.Code.Trim(),
            AtherInstanceModelId = dto.AtherInstanceModelId,
            AtherInstanceAudioNetworkConfigurationModelId = dto.AtherInstanceAudioNetworkConfigurationModelId,
        };
        // Audio settings are checked after the entity is built but before it is added to the
        // context, so a rejected request adds nothing.
        var settingsProblem = ApplySiteSettings(site, dto);
        if (settingsProblem != null) return BadRequest(settingsProblem);

        _context.SchedulerSite.Add(site);
        await _context.SaveChangesAsync(cancellationToken);

        // The site is read back through SiteQuery so the response matches GetSites. It is wrapped
        // in a one-item list because Licensed works on lists, and [0] unwraps it.
        var created = new List<SchedulerSiteDto> { await SiteQuery().FirstAsync(r => r.Id == site.Id, cancellationToken) };
        return Ok((await Licensed(created, cancellationToken))[0]);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerSiteDto>> UpdateSite(long id, [FromBody] SchedulerSiteDto dto, CancellationToken cancellationToken)
    {
        var site = await _context.SchedulerSite.FirstOrDefaultAsync(r => r.Id == id, cancellationToken);
        if (site == null) return NotFound();

        // Here the configuration check runs before the name and code check, so a request failing
        // both gets the configuration message.
        var problem = await ConfigurationProblem(dto, cancellationToken);
        if (problem != null) return BadRequest(problem);

        if (string.IsNullOrWhiteSpace(dto.Name) || string.IsNullOrWhiteSpace(dto.Code))
        {
            return BadRequest("a site needs a name and a code");
        }

        site.Name = dto.Name.Trim();
        site.Code = dto.Code.Trim();
        site.AtherInstanceModelId = dto.AtherInstanceModelId;
        site.AtherInstanceAudioNetworkConfigurationModelId = dto.AtherInstanceAudioNetworkConfigurationModelId;
        // The site is tracked and has already been changed. A rejection here returns before
        // SaveChangesAsync, so this request stores none of those edits.
        var settingsProblem = ApplySiteSettings(site, dto);
        if (settingsProblem != null) return BadRequest(settingsProblem);
        await _context.SaveChangesAsync(cancellationToken);

        var updated = new List<SchedulerSiteDto> { await SiteQuery().FirstAsync(r => r.Id == id, cancellationToken) };
        return Ok((await Licensed(updated, cancellationToken))[0]);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpDelete("{id:long}")]
    public async Task<IActionResult> DeleteSite(long id, CancellationToken cancellationToken)
    {
        var site = await _context.SchedulerSite.FirstOrDefaultAsync(r => r.Id == id, cancellationToken);
        if (site == null) return NotFound();

        // A site still referenced by an event booking is refused with 400, and nothing is removed.
        var booked = await _context.SchedulerEventSite.AnyAsync(r => r.SchedulerSiteModelId == id, cancellationToken);
        if (booked) return BadRequest("this site is booked by an event; remove it from the event first");

        // Group ids are loaded into a list first, so the query is finished before each DeleteGroup
        // call uses the context.
        var groupIds = await _context.SchedulerGroup
            .Where(g => g.SchedulerSiteModelId == id)
            .Select(g => g.Id!.Value)
            .ToListAsync(cancellationToken);
        foreach (var groupId in groupIds)
        {
            await _sites.DeleteGroup(groupId, true, cancellationToken);
        }

        // Passing an empty resource set through the site service clears the site's resources
        // before the site row itself is removed.
        await _sites.SetResources(id, Array.Empty<SchedulerSiteResourceDto>(), true, cancellationToken);

        _context.SchedulerSite.Remove(site);
        await _context.SaveChangesAsync(cancellationToken);
        return NoContent();
    }

    /// <summary>
    /// Validates and copies a site's audio settings.
    /// </summary>
    private static string? ApplySiteSettings(SchedulerSiteModel site, SchedulerSiteDto dto)
    {
        // A blank or whitespace description is stored as null; any other description is trimmed.
        site.Description = string.IsNullOrWhiteSpace(dto.Description) ? null : dto.Description.Trim();

        // The stream format check of events is reused by wrapping the dto's codec, sample rate and
        // packet time in a temporary event model; its other members get fixed empty or zero values
        // and it is never saved.
        var formatProblem = SchedulerEventService.ValidateStreamFormat(new SchedulerEventModel
        {
            EventGuid = string.Empty,
            Name = string.Empty,
            Status = default,
            StartUtcMs = 0L,
            EndUtcMs = 0L,
            IsRecurring = false,
            OriginSchedulerParticipantModelId = 0L,
            IsRemoteOrigin = false,
            CreatedAtUtcMs = 0L,
            StreamCodec = dto.StreamCodec,
            StreamSampleRate = dto.StreamSampleRate,
            StreamPacketTimeMicroseconds = dto.StreamPacketTimeMicroseconds,
        });
        if (formatProblem != null) return formatProblem;

        // Complexity must be 0 to 10, expected loss 0 to 100 (both inclusive), and bitrate not
        // negative. So complexity 10 passes, 11 fails, and a loss of -1 fails.
        if (dto.OpusComplexity is < 0 or > 10
            || dto.OpusExpectedLossPercent is < 0 or > 100
            || dto.OpusBitrate is < 0)
        {
            return "the Opus settings are out of range";
        }

        // The settings are copied only after both checks pass; on rejection the description is the
        // only field that was changed.
        site.StreamCodec = dto.StreamCodec;
        site.StreamSampleRate = dto.StreamSampleRate;
        site.StreamPacketTimeMicroseconds = dto.StreamPacketTimeMicroseconds;
        site.OpusBitrate = dto.OpusBitrate;
        site.OpusFec = dto.OpusFec;
        site.OpusExpectedLossPercent = dto.OpusExpectedLossPercent;
        site.OpusComplexity = dto.OpusComplexity;
        return null;
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<SchedulerGroupDto>>> GetGroups([FromQuery] long? siteId, CancellationToken cancellationToken)
    {
        // The optional siteId is passed to the site service unchanged, including when it is null.
        return Ok(await _sites.Groups(siteId, cancellationToken));
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<SchedulerGroupDto>> CreateGroup([FromBody] SchedulerGroupDto dto, CancellationToken cancellationToken)
    {
        // A null id asks SaveGroup to create a group. When it returns no group, its problem text
        // becomes the 400 body.
        var (group, problem) = await _sites.SaveGroup(null, dto, cancellationToken);
        return group == null ? BadRequest(problem) : Ok(group);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SchedulerGroupDto>> UpdateGroup(long id, [FromBody] SchedulerGroupDto dto, CancellationToken cancellationToken)
    {
        // Same call as CreateGroup but with the route id, so the service updates that group; a
        // null group result again becomes a 400 with the problem text.
        var (group, problem) = await _sites.SaveGroup(id, dto, cancellationToken);
        return group == null ? BadRequest(problem) : Ok(group);
    }
}
