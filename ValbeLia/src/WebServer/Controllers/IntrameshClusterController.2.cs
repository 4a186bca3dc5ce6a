/*
 * Serves HTTP endpoints for reading and editing the intramesh clusters of one audio network
 * configuration. The GET action loads the configuration, its linked instances ("cores"), their
 * license allocations and its clusters with members, then joins them in memory into one response.
 * Create and update share the private Save, which passes a null cluster id for create; delete goes
 * straight to the service. Cluster rules are enforced by IntrameshClusterService, and an
 * IntrameshClusterException it throws becomes a 400 response carrying its message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class IntrameshClusterController : ControllerBase
    {
        private readonly AppDbContext context;
        private readonly IntrameshClusterService clusters;

        public IntrameshClusterController(AppDbContext context, IntrameshClusterService clusters)
        {
            this.context = context;
            this.clusters = clusters;
        }

        [Authorize(Policy = "AudioNetworkConfigurations_Read")]
        [HttpGet("{configId:long}")]
        public async Task<ActionResult<IntrameshClustersDto>> GetClusters(long configId, CancellationToken cancellationToken)
        {
            // Read-only lookups use AsNoTracking. A missing configuration yields 404 before any
            // other query runs.
            var configuration = await context.AudioNetworkConfiguration.AsNoTracking().FirstOrDefaultAsync(c => c.Id == configId, cancellationToken);
            if (configuration == null)
                return NotFound();

            var cores = await context.QuameniaInstanceAudioNetworkConfiguration.AsNoTracking()
                .Where(j => j.AudioNetworkConfigurationModelId == configId)
                .Select(j => new { j.QuameniaInstanceModelId, Name = j.QuameniaInstance.Name })
                .ToListAsync(cancellationToken);

            // Allocation strings are keyed by instance id and loaded only when the configuration
            // has a license profile. Otherwise an empty dictionary is used. ToDictionaryAsync
            // throws if one profile holds two rows for the same instance.
            var allocations = configuration.LicenseProfileModelId.HasValue
                ? await context.LicenseProfileAllocation.AsNoTracking()
                    .Where(a => a.LicenseProfileModelId == configuration.LicenseProfileModelId.Value)
                    .ToDictionaryAsync(a => a.QuameniaInstanceModelId, a => a.QUANTITIES, cancellationToken)
                : new Dictionary<long, string>();

            // Members are included so that each core can be matched to the cluster containing it.
            // Name order also decides which cluster wins if an instance appears in more than one.
            var list = await context.IntrameshCluster.AsNoTracking()
                .Include(c => c.Members)
                .Where(c => c.AudioNetworkConfigurationModelId == configId)
                .OrderBy(c => c.Name)
                .ToListAsync(cancellationToken);

            // A core counts as licensed when the configuration has no license profile, or when its
            // parsed allocation gives "intramesh_cores" above zero. An instance without an
            // allocation passes null to Parse. ClusterId is the first name-ordered cluster listing
            // the instance, or null when none does.
            return Ok(new IntrameshClustersDto
            {
                ConfigurationId = configId,
                Cores = cores
                    .Select(c => new IntrameshClusterCoreDto
                    {
                        InstanceId = c.QuameniaInstanceModelId,
                        Name = c.Name,
                        Licensed = !configuration.LicenseProfileModelId.HasValue
                            || LicenseItems.Get(LicenseItems.Parse(allocations.GetValueOrDefault(c.QuameniaInstanceModelId)), "intramesh_cores") > 0,
                        ClusterId = list.FirstOrDefault(cl => cl.Members?.Any(m => m.QuameniaInstanceModelId == c.QuameniaInstanceModelId) == true)?.Id
                    })
                    .OrderBy(c => c.Name)
                    .ToList(),
                Clusters = list
                    .Select(c => new IntrameshClusterDto
                    {
                        Id = c.Id!.Value,
                        Name = c.Name,
                        InstanceIds = c.Members?.Select(m => m.QuameniaInstanceModelId).ToList() ?? new List<long>()
                    })
                    .ToList()
            });
        }

        /// <summary>
        /// Creation is an update with no cluster id, so the service decides whether to insert.
        /// </summary>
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
            // Only IntrameshClusterException is mapped to 400; any other exception propagates.
            try
            {
                await clusters.DeleteAsync(configId, clusterId, cancellationToken);
                return NoContent();
            }
            catch (IntrameshClusterException ex)
            {
                return BadRequest(ex.Message);
            }
        }

        private async Task<ActionResult<IntrameshClusterDto>> Save(long configId, long? clusterId, SaveIntrameshClusterDto dto, CancellationToken cancellationToken)
        {
            try
            {
                // A null name becomes an empty string and null ids become an empty list, so the
                // service never receives nulls from the request body.
                var model = await clusters.SaveAsync(configId, clusterId, dto.Name ?? string.Empty, dto.InstanceIds ?? new List<long>(), cancellationToken);
                // The returned ids come from the request with duplicates removed, not from the
                // saved model. For example, [3, 3, 5] returns [3, 5]. Id is dereferenced with "!",
                // so the service must return a model with its id set.
                return Ok(new IntrameshClusterDto
                {
                    Id = model.Id!.Value,
                    Name = model.Name,
                    InstanceIds = (dto.InstanceIds ?? new List<long>()).Distinct().ToList()
                });
            }
            catch (IntrameshClusterException ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}
