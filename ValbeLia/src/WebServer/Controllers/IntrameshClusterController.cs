/*
 * Builds the intramesh cluster view of one audio network configuration and passes cluster
 * creation, update and deletion to the injected cluster service. The GET endpoint runs several
 * no-tracking queries (the configuration's instances, license allocations, clusters with members,
 * redundancy clusters, and counts of panel users, roles and party lines per cluster) and joins
 * them in memory through two local helpers. Create and update share Save, which rereads the saved
 * members to build its reply. Cluster exceptions from the service become 400 responses, and
 * conflicts on delete become 409.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
	/// <summary>
	/// Reads go straight to the database context, while every change goes through the cluster
	/// service.
	/// </summary>
	[ApiController]
	[Route("api/[controller]")]
	public class IntrameshClusterController : ControllerBase
	{
		AppDbContext context;
		IntrameshClusterService clusters;

		public IntrameshClusterController(AppDbContext context, IntrameshClusterService clusters)
		{
			this.context = context;
			this.clusters = clusters;
		}

		/// <summary>
		/// Intramesh clusters of an Audio Network Configuration, each core carrying
		/// its licensing, the redundancy-derived ClusterId, and its redundancy context;
		/// the redundancy clusters with their members so the UI can tell a
		/// witness's cluster (its active's) and gate encryption on witnesses.
		/// </summary>
		[Authorize(Policy = "AudioNetworkConfigurations_Read")]
		[HttpGet("{configId:long}")]
		public async Task<ActionResult<IntrameshClustersDto>> GetClusters(long configId, CancellationToken cancellationToken)
		{
			AudioNetworkConfigurationModel config = await context.AudioNetworkConfiguration.AsNoTracking()
				.FirstOrDefaultAsync(c => c.Id == configId, cancellationToken);
			// Returning 404 here means no later query runs for an unknown configuration.
			if (config == null)
				return NotFound();

			List<(long AtherInstanceModelId, string Name)> instances = await context.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
				.Where(j => j.AudioNetworkConfigurationModelId == configId)
				.Select(j => new ValueTuple<long, string>(j.AtherInstanceModelId, j.AtherInstance.Name))
				.ToListAsync(cancellationToken);
			// Maps each instance id to its quantities string. Without a license profile the map
			// stays empty, and the Licensed check below then short-circuits to true.
			Dictionary<long, string> allocations = config.LicenseProfileModelId.HasValue
				? await context.LicenseProfileAllocation.AsNoTracking()
					.Where(a => a.LicenseProfileModelId == config.LicenseProfileModelId.Value)
					.ToDictionaryAsync(a => a.AtherInstanceModelId, a => a.QUANTITIES, cancellationToken)
				: new Dictionary<long, string>();

			List<IntrameshClusterModel> list = await context.IntrameshCluster.AsNoTracking()
				.Include(c => c.Members)
				.Where(c => c.AudioNetworkConfigurationModelId == configId)
				.OrderBy(c => c.Name)
				.ToListAsync(cancellationToken);
			// Id is taken as set for loaded rows. The list scopes the three count queries to
			// clusters of this configuration only.
			List<long> clusterIds = list.Select(c => c.Id!.Value).ToList();
			// resolve the members' red pairs to the LIVE composition
			List<RedundancyClusterModel> redundancy = await context.RedundancyCluster.AsNoTracking()
				.Where(c => c.AudioNetworkConfigurationModelId == configId)
				.OrderBy(c => c.Name)
				.ToListAsync(cancellationToken);
			// Takes the first name-ordered redundancy cluster whose members include the instance.
			// If an instance sat in two, the alphabetically first would win.
			RedundancyClusterModel? redOf(long instanceId)
				=> redundancy.FirstOrDefault(r => RedundancyClusterService.MembersOf(r).Contains(instanceId));
			long? activeClusterOf(long instanceId)
			{
				// Standbys and witnesses resolve through their active instance, and an instance
				// outside redundancy resolves to itself. For example, a standby 7 whose active is
				// 5 gets the id of the cluster with member 5, or null if none has it.
				long active = redOf(instanceId)?.ActiveInstanceId ?? instanceId;
				return list.FirstOrDefault(cl => (cl.Members ?? new List<IntrameshClusterMemberModel>()).Any(m => m.AtherInstanceModelId == active))?.Id;
			}

			// users/roles rooted on a cluster in THIS configuration, keyed by cluster id
			Dictionary<long, int> globalUsers = (await context.ConfigurationPanelUser.AsNoTracking()
				.Where(l => l.IntrameshClusterModelId != null && clusterIds.Contains(l.IntrameshClusterModelId.Value))
				.Select(l => l.IntrameshClusterModelId.Value)
				.ToListAsync(cancellationToken))
				.GroupBy(id => id).ToDictionary(g => g.Key, g => g.Count());
			// Only roles with no instance-configuration link are counted, so the count covers
			// roles rooted on the cluster itself and not per-instance ones.
			Dictionary<long, int> globalRoles = (await context.WebPanelRole.AsNoTracking()
				.Where(r => r.AtherInstanceAudioNetworkConfigurationModelId == null && r.IntrameshClusterModelId != null
					&& clusterIds.Contains(r.IntrameshClusterModelId.Value))
				.Select(r => r.IntrameshClusterModelId.Value)
				.ToListAsync(cancellationToken))
				.GroupBy(id => id).ToDictionary(g => g.Key, g => g.Count());

			// party lines rooted on a cluster in THIS configuration, keyed by cluster
			Dictionary<long, int> globalLines = (await context.PartyLine.AsNoTracking()
				.Where(pl => pl.IntrameshClusterModelId != null && clusterIds.Contains(pl.IntrameshClusterModelId.Value))
				.Select(pl => pl.IntrameshClusterModelId.Value)
				.ToListAsync(cancellationToken))
				.GroupBy(id => id).ToDictionary(g => g.Key, g => g.Count());

			// Each collection is projected separately; cores are ordered by name after projection,
			// clusters and redundancy clusters keep their query order.
			return Ok(new IntrameshClustersDto
			{
				ConfigurationId = configId,
				Cores = instances.Select(i => {
					// Licensing uses the active's allocation for every member of a redundancy
					// cluster. A witness with no allocation of its own is licensed when its active
					// has a positive intramesh_cores quantity.
					var r = redOf(i.AtherInstanceModelId);
					long identity = r?.ActiveInstanceId ?? i.AtherInstanceModelId;
					// Only instances outside redundancy, or the active of their redundancy
					// cluster, are marked Selectable, so standbys and witnesses follow their
					// active's cluster.
					return new IntrameshClusterCoreDto
					{
						InstanceId = i.AtherInstanceModelId,
						Name = i.Name,
						Licensed = !config.LicenseProfileModelId.HasValue
							|| LicenseItems.Get(LicenseItems.Parse(allocations.GetValueOrDefault(identity)), "intramesh_cores") > 0,
						EncryptionLicensed = IntrameshClusterService.EncryptionLicensed(config.LicenseProfileModelId, allocations, identity),
						ClusterId = activeClusterOf(i.AtherInstanceModelId),
						RedundancyClusterId = r?.Id,
						RedundancyClusterName = r?.Name,
						RedundancyRole = RedundancyRoleFor(r, i.AtherInstanceModelId),
						Selectable = r == null || r.ActiveInstanceId == i.AtherInstanceModelId
					};
				}).OrderBy(c => c.Name).ToList(),
				Clusters = list.Select(c => new IntrameshClusterDto
				{
					Id = c.Id!.Value,
					Name = c.Name,
					InstanceIds = (c.Members ?? new List<IntrameshClusterMemberModel>()).Select(m => m.AtherInstanceModelId).ToList(),
					RedundancyClusterIds = (c.Members ?? new List<IntrameshClusterMemberModel>())
						.Where(m => m.RedundancyClusterModelId.HasValue)
						.Select(m => m.RedundancyClusterModelId!.Value).ToList(),
					AudioEncryption = c.AudioEncryption,
					EncryptionAvailable = (c.Members ?? new List<IntrameshClusterMemberModel>())
						.All(m => IntrameshClusterService.EncryptionLicensed(config.LicenseProfileModelId, allocations, m.AtherInstanceModelId)),
					GlobalPartyLineCount = globalLines.GetValueOrDefault(c.Id!.Value, 0),
					GlobalPanelUserCount = globalUsers.GetValueOrDefault(c.Id!.Value, 0),
					GlobalRoleCount = globalRoles.GetValueOrDefault(c.Id!.Value, 0)
				}).ToList(),
				RedundancyClusters = redundancy.Select(r => new IntrameshRedundancyMemberDto
				{
					Id = r.Id!.Value, Name = r.Name, ActiveInstanceId = r.ActiveInstanceId,
					StandbyInstanceId = r.StandbyInstanceId, WitnessInstanceId = r.WitnessInstanceId,
					ClusterId = activeClusterOf(r.ActiveInstanceId)
				}).ToList()
			});
		}

		[Authorize(Policy = "AudioNetworkConfigurations_Write")]
		[HttpPost("{configId:long}")]
		public async Task<ActionResult<IntrameshClusterDto>> CreateCluster(long configId, [FromBody] SaveIntrameshClusterDto dto, CancellationToken cancellationToken)
			=> await Save(configId, null, dto, cancellationToken);

		[Authorize(Policy = "AudioNetworkConfigurations_Write")]
		[HttpPut("{configId:long}/{clusterId:long}")]
		public async Task<ActionResult<IntrameshClusterDto>> UpdateCluster(long configId, long clusterId, [FromBody] SaveIntrameshClusterDto dto, CancellationToken cancellationToken)
			=> await Save(configId, clusterId, dto, cancellationToken);

		[Authorize(Policy = "AudioNetworkConfigurations_Write")]
		[HttpDelete("{configId:long}/{clusterId:long}")]
		public async Task<IActionResult> DeleteCluster(long configId, long clusterId, CancellationToken cancellationToken)
		{
			// The service does the checks before removal; its conflict exception must be caught
			// before the base cluster exception or it would be reported as 400.
			try
			{
				await clusters.DeleteAsync(configId, clusterId, cancellationToken);
				return NoContent();
			}
			catch (IntrameshClusterConflictException ex)
			{
				return Conflict(ex.Message);
			}
			catch (IntrameshClusterException ex)
			{
				return BadRequest(ex.Message);
			}
		}

		/// <summary>
		/// A null clusterId creates and a value updates. Null name and lists become empty values so
		/// the service sees them and can reject them. Members are reread from the database so the
		/// reply shows the stored membership, but the reply leaves the count and availability
		/// fields at their defaults.
		/// </summary>
		async Task<ActionResult<IntrameshClusterDto>> Save(long configId, long? clusterId, SaveIntrameshClusterDto dto, CancellationToken cancellationToken)
		{
			try
			{
				IntrameshClusterModel saved = await clusters.SaveAsync(configId, clusterId, dto.Name ?? string.Empty,
					dto.InstanceIds ?? new List<long>(), dto.RedundancyClusterIds ?? new List<long>(), dto.AudioEncryption, cancellationToken);
				List<IntrameshClusterMemberModel> members = await context.IntrameshClusterMember.AsNoTracking()
					.Where(m => m.IntrameshClusterModelId == saved.Id).ToListAsync(cancellationToken);
				return Ok(new IntrameshClusterDto
				{
					Id = saved.Id!.Value,
					Name = saved.Name,
					InstanceIds = members.Select(m => m.AtherInstanceModelId).ToList(),
					RedundancyClusterIds = members.Where(m => m.RedundancyClusterModelId.HasValue).Select(m => m.RedundancyClusterModelId!.Value).ToList(),
					AudioEncryption = saved.AudioEncryption
				});
			}
			catch (IntrameshClusterException ex)
			{
				return BadRequest(ex.Message);
			}
		}

		/// <summary>
		/// Returns null outside redundancy. Any instance that is neither active nor standby is
		/// labelled Witness without checking WitnessInstanceId, so the cluster passed should be the
		/// one redOf found for that instance.
		/// </summary>
		internal static string? RedundancyRoleFor(RedundancyClusterModel? r, long instanceId)
		{
			if (r == null) return null;
			return r.ActiveInstanceId == instanceId ? "Active"
				: r.StandbyInstanceId == instanceId ? "Standby" : "Witness";
		}
	}
}
