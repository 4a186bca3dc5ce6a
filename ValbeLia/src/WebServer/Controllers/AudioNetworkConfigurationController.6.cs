/*
 * Exposes audio network configurations over a REST API, together with the junction rows that link
 * instances to a configuration, the Intramesh on/off toggle, and duplication. The route template
 * includes the action name, so each method below answers at its own path. Every action reads or
 * writes through the injected AppDbContext and requires either the read or the write policy.
 * Removing a link or turning Intramesh off also calls the cluster services, so that cluster
 * membership does not outlive the junction rows it was built on.
 */
using System.Security.Cryptography;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Server.Extensions;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public partial class AudioNetworkConfigurationController : ControllerBase
{
	#region Constructors

	/// <summary>
	/// Dependencies arrive through dependency injection and are kept in the private fields at the
	/// end of the class for the actions to use.
	/// </summary>
	public AudioNetworkConfigurationController(AppDbContext context, ILogger<AudioNetworkConfigurationController> logger, AtherInstanceManager atherInstanceManager, GrpcWorker grpcWorker, WebsocketsService websockets, LicenseProfileService profiles, IntrameshClusterService clusters, RedundancyClusterService redundancy)
	{
		this.Context = context;
		this.Logger = logger;
		this.AtherInstanceManager = atherInstanceManager;
		this.GrpcWorker = grpcWorker;
		this.Websockets = websockets;
		this.Profiles = profiles;
		this.Clusters = clusters;
		this.Redundancy = redundancy;
	}

	#endregion

	#region Methods

	[Authorize(Policy = "AudioNetworkConfigurations_Read")]
	[HttpGet]
	public async Task<ActionResult<IEnumerable<AudioNetworkConfigurationModel>>> GetItems()
	{
		// The visible partition ids are loaded into memory first, so the Contains below becomes a
		// SQL IN list; an empty set yields an empty list, not an error.
		var visible = await this.Access(this.Context).VisiblePartitionIdsAsync();
		return await this.Context.AudioNetworkConfiguration
			.Where(config => visible.Contains(config.PartitionId))
			.ToListAsync();
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Read")]
	[HttpGet("{id:long}")]
	public async Task<ActionResult<AudioNetworkConfigurationModel>> GetItem(long id)
	{
		// The lookup is by primary key only; when no row matches the action answers 404, otherwise
		// the model converts implicitly into the ActionResult.
		var audioNetworkConfigurationModel = await this.Context.AudioNetworkConfiguration
			.FirstOrDefaultAsync(config => config.Id == id);

		if (audioNetworkConfigurationModel == null)
		{
			return NotFound();
		}

		return audioNetworkConfigurationModel;
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Read")]
	[HttpGet("{audioNetworkConfigId:long}")]
	public async Task<ActionResult<IEnumerable<AtherInstanceModel>>> GetAssociatedInstances(long audioNetworkConfigId)
	{
		// Each junction row is projected onto its instance; an unknown configuration id gives an
		// empty list with 200, not 404.
		var associatedInstances = await this.Context.AtherInstanceAudioNetworkConfiguration
			.Where(junction => junction.AudioNetworkConfigurationModelId == audioNetworkConfigId)
			.Include(junction => junction.AtherInstance)
			.Select(junction => junction.AtherInstance)
			.ToListAsync();

		return Ok(associatedInstances);
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Read")]
	[HttpGet("{audioNetworkConfigId:long}")]
	public async Task<ActionResult<IEnumerable<AddressSuggestionDto>>> GetAddressSuggestions(long audioNetworkConfigId, CancellationToken cancellationToken)
	{
		// The request's cancellation token is passed through, so a client that aborts stops the
		// suggestion build.
		var suggestions = await AddressSuggestionBuilder.BuildAsync(this.Context, audioNetworkConfigId, cancellationToken);
		return Ok(suggestions);
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Read")]
	[HttpGet("{audioNetworkConfigId:long}")]
	public async Task<ActionResult<IEnumerable<AtherInstanceModel>>> GetAvailableInstances(long audioNetworkConfigId)
	{
		// This is a two-step anti-join: first collect the linked instance ids, then return every
		// instance whose id is not among them. For example, with instances 1, 2 and 3 and only 2
		// linked to this configuration, the result is 1 and 3; an unknown configuration returns
		// all instances.
		var associatedInstanceIds = await this.Context.AtherInstanceAudioNetworkConfiguration
			.Where(junction => junction.AudioNetworkConfigurationModelId == audioNetworkConfigId)
			.Select(junction => junction.AtherInstanceModelId)
			.ToListAsync();

		var availableInstances = await this.Context.AtherInstance
			.Where(instance => !associatedInstanceIds.Contains(instance.Id.Value))
			.ToListAsync();

		return Ok(availableInstances);
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Write")]
	[HttpPost("{audioNetworkConfigId:long}/{atherInstanceId:long}")]
	public async Task<IActionResult> AssociateInstance(long audioNetworkConfigId, long atherInstanceId)
	{
		var existingAssociation = await this.Context.AtherInstanceAudioNetworkConfiguration
			.FirstOrDefaultAsync(junction =>
				junction.AudioNetworkConfigurationModelId == audioNetworkConfigId &&
				junction.AtherInstanceModelId == atherInstanceId);

		// The duplicate check runs before the existence checks, so an existing pair answers 409
		// even before the two rows are loaded.
		if (existingAssociation != null)
		{
			return Conflict("Instance is already associated with this configuration");
		}

		var audioNetworkConfig = await this.Context.AudioNetworkConfiguration.FindAsync(audioNetworkConfigId);
		var atherInstance = await this.Context.AtherInstance.FindAsync(atherInstanceId);

		if (audioNetworkConfig == null)
		{
			return NotFound("Audio Network Configuration not found");
		}

		if (atherInstance == null)
		{
			return NotFound("Ather Instance not found");
		}

		// Id is left null so the database assigns the key; after SaveChangesAsync the returned
		// association carries that generated id.
		var association = new AtherInstanceAudioNetworkConfigurationModel
		{
			Id = null,
			AudioNetworkConfigurationModelId = audioNetworkConfigId,
			AtherInstanceModelId = atherInstanceId,
		};

		this.Context.AtherInstanceAudioNetworkConfiguration.Add(association);
		await this.Context.SaveChangesAsync();

		return Ok(association);
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Write")]
	[HttpDelete("{audioNetworkConfigId:long}/{atherInstanceId:long}")]
	public async Task<IActionResult> DisassociateInstance(long audioNetworkConfigId, long atherInstanceId)
	{
		var association = await this.Context.AtherInstanceAudioNetworkConfiguration
			.FirstOrDefaultAsync(junction =>
				junction.AudioNetworkConfigurationModelId == audioNetworkConfigId &&
				junction.AtherInstanceModelId == atherInstanceId);

		if (association == null)
		{
			return NotFound("Association not found");
		}

		// The junction delete is saved first, and then both cluster services remove this instance
		// from their clusters for the same configuration, using the same context.
		this.Context.AtherInstanceAudioNetworkConfiguration.Remove(association);
		await this.Context.SaveChangesAsync();
		await IntrameshClusterService.RemoveCoreAsync(this.Context, audioNetworkConfigId, atherInstanceId);
		await RedundancyClusterService.RemoveCoreAsync(this.Context, audioNetworkConfigId, atherInstanceId);

		return NoContent();
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Read")]
	[HttpGet("{audioNetworkConfigId:long}/{atherInstanceId:long}")]
	public async Task<ActionResult<long>> GetJunctionId(long audioNetworkConfigId, long atherInstanceId)
	{
		var association = await this.Context.AtherInstanceAudioNetworkConfiguration
			.FirstOrDefaultAsync(junction =>
				junction.AudioNetworkConfigurationModelId == audioNetworkConfigId &&
				junction.AtherInstanceModelId == atherInstanceId);

		if (association == null)
		{
			return NotFound("Association not found");
		}

		// The result is the junction row's own primary key, not either of the two ids in the
		// route.
		return Ok(association.Id);
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Write")]
	[HttpPost]
	public async Task<ActionResult<AudioNetworkConfigurationModel>> PostItem([FromBody] AudioNetworkConfigurationModel audioNetworkConfigurationModel)
	{
		// Pin the new configuration to the default license profile when the caller didn't pick
		// one, or picked one that doesn't exist. The default row is seeded on demand.
		long profileId = audioNetworkConfigurationModel.LicenseProfileModelId.GetValueOrDefault();
		// Because of the short-circuit, the profile query runs only when an id was supplied. For
		// example, a body with LicenseProfileModelId 5 and no profile 5 is rewritten to the
		// default profile's id, and so is a body with no id at all.
		if (!audioNetworkConfigurationModel.LicenseProfileModelId.HasValue
			|| !await this.Context.LicenseProfile.AnyAsync(p => p.Id == profileId))
		{
			audioNetworkConfigurationModel.LicenseProfileModelId = (await LicenseProfileService.EnsureDefaultAsync(this.Context)).Id;
		}

		this.Context.AudioNetworkConfiguration.Add(audioNetworkConfigurationModel);
		await this.Context.SaveChangesAsync();

		// The Location value points at PostItem with the new id, which the database filled in
		// during the save.
		return CreatedAtAction(nameof(PostItem), new { id = audioNetworkConfigurationModel.Id }, audioNetworkConfigurationModel);
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Write")]
	[HttpPut("{id}")]
	public async Task<IActionResult> PutItem(long id, [FromBody] AudioNetworkConfigurationModel audioNetworkConfigurationModel)
	{
		// The id in the route must match the id in the body; a mismatch answers 400 before
		// anything is attached.
		if (id != audioNetworkConfigurationModel.Id)
		{
			return BadRequest();
		}

		// Marking the whole entity Modified makes the save overwrite every column with the body's
		// values, except the two columns excluded just below.
		this.Context.Entry(audioNetworkConfigurationModel).State = EntityState.Modified;

		// IntrameshEnabled now comes from the dedicated
		// /api/AudioNetworkConfiguration/SetIntrameshEnabled endpoint;
		// ignore whatever the general-update body carries in that
		// field so a stray PUT can't bypass the cluster-content gate.
		this.Context.Entry(audioNetworkConfigurationModel).Property(x => x.IntrameshEnabled).IsModified = false;
		// The license profile is also excluded from the update, so a PUT never changes which
		// profile a configuration is pinned to.
		this.Context.Entry(audioNetworkConfigurationModel).Property(x => x.LicenseProfileModelId).IsModified = false;

		try
		{
			await this.Context.SaveChangesAsync();
		}

		catch (DbUpdateConcurrencyException)
		{
			// A concurrency failure becomes 404 when the row no longer exists; any other
			// concurrency failure is rethrown to the caller.
			if (!AudioNetworkConfigurationItemExists(id))
			{
				return NotFound();
			}

			else
			{
				throw;
			}
		}

		return NoContent();
	}

	/// <summary>
	/// Toggle Intramesh for a configuration. On `false` the
	/// IntrameshClusterModel rows for this config are removed (the DB
	/// CASCADE takes their membership rows with them) and the flag is
	/// resynced. On `true` a default cluster spanning every core in the
	/// configuration is created when none exists yet.
	/// </summary>
	[Authorize(Policy = "AudioNetworkConfigurations_Write")]
	[HttpPost("{id:long}")]
	public async Task<IActionResult> SetIntrameshEnabled(long id, [FromBody] IntrameshEnabledDto dto)
	{
		var config = await this.Context.AudioNetworkConfiguration.FindAsync(id);
		if (config == null)
		{
			return NotFound();
		}

		// Refuse to disable while any panel role is still
		// configuration-wide. The user must pin those roles to a
		// core (or remove them) before the toggle is allowed to undo
		// intramesh-enabled state.
		if (!dto.Enabled)
		{
			// A role is configuration-wide when its per-core junction id is null; one such role is
			// enough to block disabling.
			var hasConfigWideState = await this.Context.WebPanelRole.AnyAsync(r => r.AudioNetworkConfigurationModelId == id && r.AtherInstanceAudioNetworkConfigurationModelId == null);
			if (hasConfigWideState)
			{
				return Conflict("This configuration has configuration-wide panel roles. Delete them, or move their users to per-core roles, before turning Intramesh off.");
			}
		}

		// The clusters are loaded once and serve both branches: they are the rows removed on
		// disable, and their count decides whether a default cluster is made on enable.
		var clusters = await this.Context.IntrameshCluster
			.Where(c => c.AudioNetworkConfigurationModelId == id)
			.ToListAsync();

		if (!dto.Enabled)
		{
			// CASCADE on the FK takes the membership rows with it.
			this.Context.IntrameshCluster.RemoveRange(clusters);
			await this.Context.SaveChangesAsync();
			// The flag is resynced only after the removal is saved, so the sync sees the
			// configuration with no clusters.
			await IntrameshClusterService.SyncFlagAsync(this.Context, id);
			return NoContent();
		}

		// Toggling on with zero existing clusters: auto-create a default
		// cluster spanning every core in the configuration.
		if (clusters.Count == 0)
		{
			// Distinct keeps an instance from being listed twice, so the default cluster "Mesh"
			// gets each linked core once.
			var memberIds = await this.Context.AtherInstanceAudioNetworkConfiguration
				.Where(j => j.AudioNetworkConfigurationModelId == id)
				.Select(j => j.AtherInstanceModelId)
				.Distinct()
				.ToListAsync();

			try
			{
				await this.Clusters.SaveAsync(id, null, "Mesh", memberIds);
			}

			catch (IntrameshClusterException ex)
			{
				// A rule failure reported by the cluster service becomes a 400 carrying the
				// service's message.
				return BadRequest(ex.Message);
			}
		}

		// Enabling when clusters already exist leaves them untouched and simply answers 204.
		return NoContent();
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Write")]
	[HttpDelete("{id:long}")]
	public async Task<IActionResult> DeleteItem(long id)
	{
		// A missing configuration answers 404 before any dependent rows are staged for removal.
		var audioNetworkConfigurationModel = await this.Context.AudioNetworkConfiguration.FindAsync(id);
		if (audioNetworkConfigurationModel == null)
		{
			return NotFound();
		}

		// User records are configuration-wide. Take them out with
		// the config row so no user is left pointing at a config
		// that no longer exists.
		this.Context.WebPanelUser.RemoveRange(this.Context.WebPanelUser.Where(u => u.AudioNetworkConfigurationModelId == id));

		// Configuration-wide role rows (AtherInstanceAudioNetworkConfigurationModelId
		// == null) can't survive on their own once the parent config
		// is gone — take them out alongside the config. Per-core
		// roles ride the per-core config's CASCADE DELETE.
		this.Context.WebPanelRole.RemoveRange(this.Context.WebPanelRole.Where(r => r.AudioNetworkConfigurationModelId == id && r.AtherInstanceAudioNetworkConfigurationModelId == null));

		// Users, configuration-wide roles and the configuration are all staged before the single
		// SaveChangesAsync, so they are written in one save.
		this.Context.AudioNetworkConfiguration.Remove(audioNetworkConfigurationModel);
		await this.Context.SaveChangesAsync();

		return NoContent();
	}

	[Authorize(Policy = "AudioNetworkConfigurations_Write")]
	[HttpPost("{id:long}/duplicate")]
	public async Task<ActionResult<AudioNetworkConfigurationModel>> DuplicateItem(long id)
	{
		var sourceConfig = await this.Context.AudioNetworkConfiguration.FindAsync(id);
		if (sourceConfig == null)
		{
			return NotFound("Audio Network Configuration not found");
		}

		// An explicit transaction wraps the copy, so every row CopyConfigurationAsync writes is
		// committed or rolled back together.
		using var transaction = await this.Context.Database.BeginTransactionAsync();
		try
		{
				// The copy keeps the source's license profile and takes the source name with "
				// (Copy)" appended; for example, "Studio A" becomes "Studio A (Copy)".
				var newConfig = await CopyConfigurationAsync(this.Context, sourceConfig, sourceConfig.Name + " (Copy)", sourceConfig.LicenseProfileModelId);
			await transaction.CommitAsync();
			// The Location value points at GetItem for the new id, unlike PostItem, which points
			// at itself.
			return CreatedAtAction(nameof(GetItem), new { id = newConfig.Id }, newConfig);
		}

		catch (Exception ex)
		{
			// The rollback runs before logging, and the exception is rethrown so the client still
			// receives an error response.
			await transaction.RollbackAsync();
			this.Logger.LogError(ex, "Failed to duplicate Audio Network Configuration {Id}", id);
			throw;
		}
	}

	#endregion

	#region Fields

	/// <summary>
	/// This is the one context shared by every action and by the static cluster cleanup calls made
	/// from them.
	/// </summary>
	private AppDbContext Context;

	private ILogger<AudioNetworkConfigurationController> Logger;

	private AtherInstanceManager AtherInstanceManager;

	private GrpcWorker GrpcWorker;

	private WebsocketsService Websockets;

	private LicenseProfileService Profiles;

	/// <summary>
	/// This is the cluster service instance that SetIntrameshEnabled uses to create the default
	/// cluster.
	/// </summary>
	private IntrameshClusterService Clusters;

	private RedundancyClusterService Redundancy;

	#endregion
}
