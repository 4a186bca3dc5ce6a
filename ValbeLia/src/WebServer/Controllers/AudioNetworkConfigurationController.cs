/*
 * Serves HTTP endpoints that read, create, update and validate audio network configurations and
 * manage their links to instances through a junction table. Reads treat a configuration whose
 * partition is not among the caller's visible partition ids as missing and answer NotFound. Writes
 * check CanWritePartitionAsync on the configuration's partition and answer Forbid. Associating
 * requires the instance to be in the configuration's partition. Disassociating removes cluster
 * membership and ownership rows around deleting the junction row.
 */
using Microsoft.AspNetCore.Authorization;
#pragma warning disable

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Models;
using Microsoft.EntityFrameworkCore;
using ValbeLia.WebServer.Services;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public partial class AudioNetworkConfigurationController : ControllerBase
{
    /// <summary>
    /// Database context that every action queries and saves through.
    /// </summary>
    private AppDbContext _context;
    private ILogger<AudioNetworkConfigurationController> _logger;
    private AtherInstanceManager _atherInstanceManager;
    private GrpcWorker _grpcWorker;
    private WebsocketsService _websockets;
    private LicenseProfileService _profiles;
    private IntrameshClusterService _clusters;
    private RedundancyClusterService _redundancy;
    private ConfigurationValidationService _validation;
    private ConfigurationActivationService _activation;

    /// <summary>
    /// Each dependency arrives through dependency injection and is stored as is.
    /// </summary>
    public AudioNetworkConfigurationController(AppDbContext context, ILogger<AudioNetworkConfigurationController> logger, AtherInstanceManager atherInstanceManager, GrpcWorker grpcWorker, WebsocketsService websockets, LicenseProfileService profiles, IntrameshClusterService clusters, RedundancyClusterService redundancy, ConfigurationValidationService validation, ConfigurationActivationService activation)
    {
        _context = context;
        _logger = logger;
        _atherInstanceManager = atherInstanceManager;
        _grpcWorker = grpcWorker;
        _websockets = websockets;
        _profiles = profiles;
        _clusters = clusters;
        _redundancy = redundancy;
        _validation = validation;
        _activation = activation;
    }

    /// <summary>
    /// Returns false both when no configuration has this id and when its partition is not visible,
    /// so callers answer NotFound in both cases and the caller cannot tell them apart. The row is
    /// read without tracking, so it cannot collide with an entity attached later in the same
    /// request.
    /// </summary>
    private async Task<bool> IsConfigurationVisibleAsync(long id, CancellationToken cancellationToken = default)
    {
        var config = await _context.AudioNetworkConfiguration.AsNoTracking().FirstOrDefaultAsync(c => c.Id == id, cancellationToken);
        // The && short-circuits, so the visible-partition query runs only when the configuration
        // was found.
        return config is not null && (await this.Access(_context).VisiblePartitionIdsAsync()).Contains(config.PartitionId);
    }

    // Evaluates the configuration and returns every problem so the editor can flag a broken config.
    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<ConfigurationValidationDto>> Validate(long id, CancellationToken cancellationToken)
    {
        // Visibility is checked before validation runs, so a hidden configuration is never
        // evaluated.
        var exists = await IsConfigurationVisibleAsync(id, cancellationToken);
        if (!exists)
        {
            return NotFound();
        }

        // The problems are materialized once, so both counts and the returned list share the same
        // items. For example, two errors and one warning give Errors 2 and Warnings 1; a problem
        // with any other severity appears in Problems but in neither count.
        var problems = (await _validation.ValidateAsync(id, cancellationToken))
            .Select(ConfigurationProblemDto.From)
            .ToList();
        return Ok(new ConfigurationValidationDto
        {
            ConfigurationId = id,
            Errors = problems.Count(p => p.Severity == ConfigurationProblemSeverity.Error),
            Warnings = problems.Count(p => p.Severity == ConfigurationProblemSeverity.Warning),
            Problems = problems,
        });
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{id:long}")]
    public async Task<ActionResult<AudioNetworkConfigurationModel>> GetItem(long id)
    {
        // Loads the entity with tracking and applies the same visibility rule inline rather than
        // through IsConfigurationVisibleAsync.
        var audioNetworkConfigurationItem = await _context.AudioNetworkConfiguration.FirstOrDefaultAsync((config) => config.Id == id);
        if (audioNetworkConfigurationItem is null || !(await this.Access(_context).VisiblePartitionIdsAsync()).Contains(audioNetworkConfigurationItem.PartitionId))
        {
            return NotFound();
        }
        // The model converts implicitly to ActionResult, which produces a 200 response with the
        // entity as body.
        return audioNetworkConfigurationItem;
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{audioNetworkConfigId:long}")]
    public async Task<ActionResult<IEnumerable<AtherInstanceModel>>> GetAssociatedInstances(long audioNetworkConfigId)
    {
        if (!await IsConfigurationVisibleAsync(audioNetworkConfigId))
        {
            return NotFound();
        }
        // Walks the junction rows for this configuration and projects each one to its instance, so
        // an instance appears once per junction row; no order is imposed.
        var list = await _context.AtherInstanceAudioNetworkConfiguration
        .Where(junction => junction.AudioNetworkConfigurationModelId == audioNetworkConfigId)
        .Include(junction => junction.AtherInstance)
        .Select(junction => junction.AtherInstance!)
        .ToListAsync();
        return Ok(list);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{audioNetworkConfigId:long}")]
    public async Task<ActionResult<IEnumerable<AddressSuggestionDto>>> GetAddressSuggestions(long audioNetworkConfigId, CancellationToken cancellationToken)
    {
        if (!await IsConfigurationVisibleAsync(audioNetworkConfigId, cancellationToken))
        {
            return NotFound();
        }
        // The builder reads what it needs from the context for this configuration id.
        var suggestions = await AddressSuggestionBuilder.BuildAsync(_context, audioNetworkConfigId, cancellationToken);
        return Ok(suggestions);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{audioNetworkConfigId:long}")]
    public async Task<ActionResult<IEnumerable<AtherInstanceModel>>> GetAvailableInstances(long audioNetworkConfigId)
    {
        if (!await IsConfigurationVisibleAsync(audioNetworkConfigId))
        {
            return NotFound();
        }

        // Instances already associated with this config can't be associated again...
        var associatedInstanceIds = await _context.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == audioNetworkConfigId)
            .Select(j => j.AtherInstanceModelId)
            .ToListAsync();

        // ...and the candidates are limited to the config's own partition, so a user can't wire
        // their config into instances outside it.
        var partitionId = await _context.AudioNetworkConfiguration
            .Where(c => c.Id == audioNetworkConfigId)
            .Select(c => c.PartitionId)
            .FirstOrDefaultAsync();

        // The configuration passed the visibility check, so the partition lookup above finds a
        // row; the result is the set of instance ids counted as belonging to that partition.
        var inPartition = await Partitions.EffectiveInstancesOfAsync(_context, partitionId);

        // Keeps instances in the partition that are not already linked. For example, linked ids
        // {1, 2} and partition ids {2, 3, 4} return instances 3 and 4. Id is nullable on the
        // model, hence the !.Value.
        var unassociated = await _context.AtherInstance
            .Where(instance => !associatedInstanceIds.Contains(instance.Id!.Value) && inPartition.Contains(instance.Id.Value))
            .ToListAsync();

        return Ok(unassociated);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost("{audioNetworkConfigId:long}/{atherInstanceId:long}")]
    public async Task<IActionResult> AssociateInstance(long audioNetworkConfigId, long atherInstanceId)
    {
        // The duplicate check comes first, so an existing pair answers 409 before the
        // configuration, instance or permission checks run.
        var exists = await _context.AtherInstanceAudioNetworkConfiguration
            .FirstOrDefaultAsync(junction => junction.AudioNetworkConfigurationModelId == audioNetworkConfigId && junction.AtherInstanceModelId == atherInstanceId);

        if (exists is not null)
        {
            return Conflict("Instance is already associated with this configuration");
        }

        // FindAsync returns an entity already tracked by the context when there is one, otherwise
        // it queries by key.
        var audioNetworkConfig = await _context.AudioNetworkConfiguration.FindAsync(audioNetworkConfigId);
        var atherInstance = await _context.AtherInstance.FindAsync(atherInstanceId);

        if (audioNetworkConfig is null)
        {
            return NotFound("Audio Network Configuration not found");
        }

        if (atherInstance is null)
        {
            return NotFound("Ather Instance not found");
        }

        // Permission is judged on the configuration's partition; the second argument names the
        // area being written.
        if (!await this.Access(_context).CanWritePartitionAsync(audioNetworkConfig.PartitionId, "AudioNetworkConfigurations"))
        {
            return Forbid();
        }

        // The instance must belong to this configuration's partition.
        var partitionInstances = await Partitions.EffectiveInstancesOfAsync(_context, audioNetworkConfig.PartitionId);
        // An instance outside the partition is refused with 409 and a message telling the user
        // where to add it.
        if (!partitionInstances.Contains(atherInstanceId))
        {
            return Conflict($"\"{atherInstance.Name}\" is not in this configuration's partition. Add it to the partition on the Instances page first.");
        }

        // A null Id lets the database assign the key, which is filled in on save and appears in
        // the returned association.
        var association = new AtherInstanceAudioNetworkConfigurationModel
        {
            Id = null,
            AudioNetworkConfigurationModelId = audioNetworkConfigId,
            AtherInstanceModelId = atherInstanceId
        };

        _context.AtherInstanceAudioNetworkConfiguration.Add(association);
        await _context.SaveChangesAsync();
        return Ok(association);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpDelete("{audioNetworkConfigId:long}/{atherInstanceId:long}")]
    public async Task<IActionResult> DisassociateInstance(long audioNetworkConfigId, long atherInstanceId)
    {
        // The junction row is looked up before any permission check, so a missing pair answers 404
        // regardless of the caller's rights.
        var junction = await _context.AtherInstanceAudioNetworkConfiguration
               .FirstOrDefaultAsync(junction => junction.AudioNetworkConfigurationModelId == audioNetworkConfigId && junction.AtherInstanceModelId == atherInstanceId);

        var association = junction;
        if (association is null)
        {
            return NotFound("Association not found");
        }

        // If no configuration row exists, FirstOrDefaultAsync yields the type's default value, and
        // the permission check runs against that.
        var configPartitionId = await _context.AudioNetworkConfiguration
            .Where(c => c.Id == audioNetworkConfigId)
            .Select(c => c.PartitionId)
            .FirstOrDefaultAsync();
        if (!await this.Access(_context).CanWritePartitionAsync(configPartitionId, "AudioNetworkConfigurations"))
        {
            return Forbid();
        }

        // Drop this instance from the configuration's intramesh cluster.
        await IntrameshClusterService.RemoveCoreAsync(_context, audioNetworkConfigId, atherInstanceId);

        // Ownership rows inside the junction go with it.
        await AudioEntityOwnership.RemoveForJunctionsAsync(_context, _context.AtherInstanceAudioNetworkConfiguration.Where(j => j.Id == association.Id).Select(j => j.Id!.Value));

        // Intramesh membership and ownership rows are cleared before the junction is removed and
        // saved. The redundancy removal below runs only after this save succeeds.
        _context.AtherInstanceAudioNetworkConfiguration.Remove(association);
        await _context.SaveChangesAsync();

        // Leaving the configuration also takes the instance out of its redundancy cluster.
        await RedundancyClusterService.RemoveCoreAsync(_context, audioNetworkConfigId, atherInstanceId);

        // 204 with no body once both cluster removals and the delete have run.
        return NoContent();
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Read")]
    [HttpGet("{audioNetworkConfigId:long}/{atherInstanceId:long}")]
    public async Task<ActionResult<long>> GetJunctionId(long audioNetworkConfigId, long atherInstanceId)
    {
        // Returns the junction row's key for a configuration and instance pair, or 404 when the
        // two are not linked.
        var junction = await _context.AtherInstanceAudioNetworkConfiguration
                  .FirstOrDefaultAsync(junction => junction.AudioNetworkConfigurationModelId == audioNetworkConfigId && junction.AtherInstanceModelId == atherInstanceId);

        var association = junction;
        if (association is null)
        {
            return NotFound("Association not found");
        }

        return Ok(association.Id);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPost]
    public async Task<ActionResult<AudioNetworkConfigurationModel>> PostItem([FromBody] AudioNetworkConfigurationModel audioNetworkConfigurationModel)
    {
        // A profile is mandatory: fall back to the default profile when none (or a stale one) is supplied.
        if (audioNetworkConfigurationModel.LicenseProfileModelId is not { } profileId
            || !await _context.LicenseProfile.AnyAsync(p => p.Id == profileId))
        {
            // Covers both a missing profile id and one that no longer matches a row, replacing it
            // with the default profile's id.
            audioNetworkConfigurationModel.LicenseProfileModelId = (await LicenseProfileService.EnsureDefaultAsync(_context)).Id;
        }

        // Every configuration belongs to a partition. Fall back to the default partition when none
        // (or an unknown one) is supplied.
        if (audioNetworkConfigurationModel.PartitionId <= 0 || !await _context.Partition.AnyAsync(p => p.Id == audioNetworkConfigurationModel.PartitionId))
        {
            // A non-positive or unknown partition id is replaced by the default partition's id, so
            // the permission check below always sees the partition the row will be saved with.
            audioNetworkConfigurationModel.PartitionId = (await Partitions.EnsureDefaultAsync(_context)).Id!.Value;
        }

        // The check runs after the defaults are resolved, so a request without a partition is
        // judged against the default partition.
        if (!await this.Access(_context).CanWritePartitionAsync(audioNetworkConfigurationModel.PartitionId, "AudioNetworkConfigurations"))
        {
            return Forbid();
        }

        // Saving assigns the new Id, which goes into the route values and the response body of the
        // 201.
        _context.AudioNetworkConfiguration.Add(audioNetworkConfigurationModel);
        await _context.SaveChangesAsync();
        return CreatedAtAction("PostItem", new { audioNetworkConfigurationModel.Id }, audioNetworkConfigurationModel);
    }

    [Authorize(Policy = "AudioNetworkConfigurations_Write")]
    [HttpPut("{id}")]
    public async Task<IActionResult> PutItem(long id, [FromBody] AudioNetworkConfigurationModel audioNetworkConfigurationModel)
    {
        // The route id must match the body's id; a mismatch is rejected before any database
        // access.
        if (id != audioNetworkConfigurationModel.Id)
        {
            return BadRequest();
        }

        // Read without tracking so that the client's model, which has the same key, can be
        // attached below without a conflicting tracked instance.
        var stored = await _context.AudioNetworkConfiguration.AsNoTracking().FirstOrDefaultAsync(c => c.Id == id);
        if (stored is null)
        {
            return NotFound();
        }

        // Permission is judged on the stored partition, not on whatever partition the body
        // carries.
        if (!await this.Access(_context).CanWritePartitionAsync(stored.PartitionId, "AudioNetworkConfigurations"))
        {
            return Forbid();
        }

        // Marks every property as modified, so each column is overwritten from the request body
        // except the three excluded here.
        _context.Entry(audioNetworkConfigurationModel).State = EntityState.Modified;
        // The Intramesh toggle is not editable here, so a save from the common config editor must
        // never change it; any incoming value for it is ignored.
        _context.Entry(audioNetworkConfigurationModel).Property(x => x.IntrameshEnabled).IsModified = false;

        // The license profile and the partition are not editable through this common config
        // editor, so ignore any value the client sends.
        _context.Entry(audioNetworkConfigurationModel).Property(x => x.LicenseProfileModelId).IsModified = false;
        _context.Entry(audioNetworkConfigurationModel).Property(x => x.PartitionId).IsModified = false;

        try
        {
            // A concurrency failure becomes 404 only when the row no longer exists; otherwise the
            // filter is false and the exception propagates.
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException) when (!AudioNetworkConfigurationItemExists(id))
        {
            return NotFound();
        }

        return NoContent();
    }
}
