/*
 * Serves an authorized HTTP API for license profiles: listing, creating, renaming and deleting
 * them, splitting licensed item quantities across Core instances, previewing and performing
 * activation, and reporting a configuration's license budget. Read-only views query the database
 * context directly with no tracking. Changes go through the injected profile service, which
 * reports domain failures as LicenseProfileException. Every action that calls a changing service
 * method catches that exception and turns it into 409 or 400 through Refuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>Gestión de perfiles de licencia y su asignación a los Cores (M5-bis).</summary>
    [ApiController]
    [Authorize]
    [Route("api/[controller]")]
    public class LicenseProfileController : ControllerBase
    {
        /// <summary>
        /// The context serves the display queries here, while the service performs the validated
        /// writes and the computed views such as allocations, run states and budgets.
        /// </summary>
        private readonly AppDbContext _context;
        private readonly LicenseProfileService _profiles;

        public LicenseProfileController(AppDbContext context, LicenseProfileService profiles)
        {
            _context = context;
            _profiles = profiles;
        }

        /// <summary>Traduce los fallos de dominio del servicio a respuestas HTTP.</summary>
        private ActionResult Refuse(LicenseProfileException ex) => ex.Conflict ? Conflict(ex.Message) : BadRequest(ex.Message);

        /// <summary>Lista los perfiles con la configuración que los referencia.</summary>
        [HttpGet]
        public async Task<ActionResult<List<LicenseProfileDto>>> GetProfiles(CancellationToken cancellationToken)
        {
            // This runs before anything is read and uses the same context, so whatever it ensures
            // is in place before the profiles below are queried.
            await LicenseProfileService.EnsureDefaultAsync(_context, cancellationToken);

            // Configurations are fetched once as a small id, name and profile-id projection and
            // matched to profiles in memory, rather than queried once per profile.
            List<LicenseProfileModel> profiles = await _context.LicenseProfile.AsNoTracking().OrderBy(p => p.Name).ToListAsync(cancellationToken);
            var configurations = await _context.AudioNetworkConfiguration.AsNoTracking()
                .Select(c => new { c.Id, c.Name, c.LicenseProfileModelId })
                .ToListAsync(cancellationToken);

            // Example: profile 1 whose ActiveConfigurationId is 7, with configurations {7 "Main",
            // profile 1} and {8 "Alt", profile 1}, yields ActiveConfigurationName "Main" and
            // ConfigurationCount 2. The name is null when no configuration matches, including when
            // ActiveConfigurationId is null.
            return Ok(profiles.Select(p => new LicenseProfileDto
            {
                Id = p.Id!.Value,
                Name = p.Name,
                IsActive = p.IsActive,
                ActiveConfigurationId = p.ActiveConfigurationId,
                ActiveConfigurationName = configurations.FirstOrDefault(c => c.Id == p.ActiveConfigurationId)?.Name,
                ConfigurationCount = configurations.Count(c => c.LicenseProfileModelId == p.Id),
                ActivatedAt = p.ActivatedAt,
                UpdatedAt = p.UpdatedAt
            }).ToList());
        }

        /// <summary>Crea un perfil, opcionalmente copiando la asignación de otro.</summary>
        [HttpPost]
        public async Task<ActionResult<LicenseProfileDto>> CreateProfile([FromBody] CreateLicenseProfileDto dto, CancellationToken cancellationToken)
        {
            try
            {
                // A missing name reaches the service as an empty string rather than null.
                LicenseProfileModel profile = await _profiles.CreateAsync(dto.Name ?? string.Empty, dto.CopyFromProfileId, cancellationToken);
                // The response carries only id, name, active flag and update time, so the
                // configuration fields keep their defaults.
                return Ok(new LicenseProfileDto { Id = profile.Id!.Value, Name = profile.Name, IsActive = profile.IsActive, UpdatedAt = profile.UpdatedAt });
            }
            catch (LicenseProfileException ex)
            {
                return Refuse(ex);
            }
        }

        /// <summary>Renombra un perfil.</summary>
        [HttpPut("{id:long}/name")]
        public async Task<IActionResult> RenameProfile(long id, [FromBody] RenameLicenseProfileDto dto, CancellationToken cancellationToken)
        {
            try
            {
                // A missing name is passed as an empty string, and success returns 204 with no
                // body.
                await _profiles.RenameAsync(id, dto.Name ?? string.Empty, cancellationToken);
                return NoContent();
            }
            catch (LicenseProfileException ex)
            {
                return Refuse(ex);
            }
        }

        /// <summary>Elimina un perfil.</summary>
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteProfile(long id, CancellationToken cancellationToken)
        {
            try
            {
                // Any refusal from the service arrives as LicenseProfileException and is mapped by
                // Refuse.
                await _profiles.DeleteAsync(id, cancellationToken);
                return NoContent();
            }
            catch (LicenseProfileException ex)
            {
                return Refuse(ex);
            }
        }

        /// <summary>
        /// Reparto elástico del perfil: qué tiene asignado cada Core y qué queda por repartir. (M5-bis V3)
        /// </summary>
        [HttpGet("{id:long}/allocations")]
        public async Task<ActionResult<LicenseProfileAllocationsDto>> GetAllocations(long id, CancellationToken cancellationToken)
        {
            // An unknown id returns 404 here rather than an empty allocation set.
            bool exists = await _context.LicenseProfile.AnyAsync(p => p.Id == id, cancellationToken);
            if (!exists)
                return NotFound();

            MasterLicenseModel? master = await LicenseProfileService.GlobalMasterAsync(_context, cancellationToken);
            // With no global master license, every item counts as unlicensed here.
            IReadOnlyDictionary<string, int> licensed = master != null ? LicenseItems.Of(master) : new Dictionary<string, int>();

            // Allocations are keyed by Core instance id, and each value maps item name to
            // quantity.
            IReadOnlyDictionary<long, IReadOnlyDictionary<string, int>> allocations = await _profiles.AllocationsAsync(id, cancellationToken);

            // Every Core with an id is listed, ordered by name, whether or not it has an
            // allocation in this profile.
            List<AtherInstanceModel> cores = await _context.AtherInstance
                .AsNoTracking().Where(i => i.Id != null).OrderBy(i => i.Name)
                .ToListAsync(cancellationToken);

            // Sums each item's quantity over all Cores. Example: 3 on one Core and 4 on another
            // give an assigned total of 7.
            IReadOnlyDictionary<string, int> assigned = LicenseItems.Sum(allocations.Values);

            // Remaining is computed for every item in LicenseItems.All, not only the licensed or
            // assigned ones. Example: 10 licensed minus 7 assigned leaves 3, and the value goes
            // negative when assignments exceed the license.
            return Ok(new LicenseProfileAllocationsDto
            {
                ProfileId = id,
                Licensed = licensed,
                Assigned = assigned,
                Remaining = LicenseItems.All.ToDictionary(k => k, k => LicenseItems.Get(licensed, k) - LicenseItems.Get(assigned, k)),
                Cores = cores.Select(i => new LicenseProfileCoreAllocationDto
                {
                    InstanceId = i.Id!.Value,
                    Name = i.Name,
                    GrpcUri = i.GrpcUri,
                    Quantities = allocations.GetValueOrDefault(i.Id!.Value) ?? new Dictionary<string, int>()
                }).ToList()
            });
        }

        /// <summary>
        /// Guarda el reparto elástico de cada Core.
        /// </summary>
        [HttpPut("{id:long}/allocations")]
        public async Task<ActionResult<LicensePushResultDto>> SaveAllocations(long id, [FromBody] List<LicenseProfileCoreAllocationDto> cores, CancellationToken cancellationToken)
        {
            // Keys are checked after normalization but reported as sent, each distinct key once.
            // The whole request is rejected before anything is saved.
            List<string> unknown = cores.SelectMany(c => c.Quantities.Keys).Where(k => !LicenseItems.IsKnown(LicenseItems.Normalize(k))).Distinct().ToList();
            if (unknown.Count > 0)
                return BadRequest($"Unknown license item(s): {string.Join(", ", unknown)}.");

            try
            {
                // Each InstanceId may appear only once in the body, because ToDictionary throws
                // ArgumentException on a duplicate key, and this catch handles only
                // LicenseProfileException.
                LicensePushOutcome outcome = await _profiles.SaveAllocationsAsync(
                    id, cores.ToDictionary(c => c.InstanceId, c => c.Quantities), cancellationToken);

                // The service's push outcome is turned into the response body by
                // LicensePushResultDto.From.
                return Ok(LicensePushResultDto.From(outcome));
            }
            catch (LicenseProfileException ex)
            {
                return Refuse(ex);
            }
        }

        /// <summary>Lo que pasará al activar el perfil (M5-bis V4).</summary>
        [HttpGet("{id:long}/activation-preview")]
        public async Task<ActionResult<LicenseProfileActivationPreviewDto>> ActivationPreview(long id, CancellationToken cancellationToken)
        {
            // The profile is read only for its name, and an unknown id gives 404.
            LicenseProfileModel? profile = await _context.LicenseProfile.AsNoTracking().FirstOrDefaultAsync(p => p.Id == id, cancellationToken);
            if (profile == null)
                return NotFound();

            IReadOnlyList<CoreRunState> states = await _profiles.RunStatesAsync(cancellationToken);
            // A Core may appear in Stopping and also in Offline or InFailover. Offline and
            // InFailover never overlap, since one requires the Core to be offline and the other
            // requires it to be online.
            return Ok(new LicenseProfileActivationPreviewDto
            {
                ProfileId = id,
                ProfileName = profile.Name,
                Stopping = states.Where(s => LicenseProfileService.ShouldClear(s, null)).Select(s => new LicenseProfileCoreStateDto { InstanceId = s.InstanceId, Name = s.Name, RunningConfigurationName = s.RunningConfigurationName }).ToList(),
                Offline = states.Where(s => !s.Online).Select(s => s.Name).ToList(),
                InFailover = states.Where(s => s.Online && s.InFailoverGroup).Select(s => s.Name).ToList()
            });
        }

        /// <summary>Activa un perfil.</summary>
        [HttpPost("{id:long}/activate")]
        public async Task<ActionResult<LicenseProfileActivationDto>> Activate(long id, CancellationToken cancellationToken)
        {
            try
            {
                // The outcome lists the Cores stopped and those that could not be stopped, along
                // with the result of pushing licenses.
                ProfileActivationOutcome outcome = await _profiles.ActivateProfileAsync(id, cancellationToken);
                return Ok(new LicenseProfileActivationDto
                {
                    Stopped = outcome.Stopped,
                    NotStopped = outcome.NotStopped.ToList(),
                    Push = LicensePushResultDto.From(outcome.Push)
                });
            }
            catch (LicenseProfileException ex)
            {
                return Refuse(ex);
            }
        }

        /// <summary>Presupuesto de licencia de una configuración (M5-bis V2, informativo).</summary>
        [HttpGet("budget/{configurationId:long}")]
        public async Task<ActionResult<LicenseBudgetDto>> GetBudget(long configurationId, CancellationToken cancellationToken)
        {
            // A missing configuration gives 404 before any profile or budget lookup.
            AudioNetworkConfigurationModel? configuration = await _context.AudioNetworkConfiguration.AsNoTracking().FirstOrDefaultAsync(c => c.Id == configurationId, cancellationToken);
            if (configuration == null)
                return NotFound();

            // The profile is null when no profile matches the configuration's profile id. Then
            // ProfileId and ProfileName are null and both active flags are false.
            LicenseProfileModel? profile = await _context.LicenseProfile.AsNoTracking().FirstOrDefaultAsync(p => p.Id == configuration.LicenseProfileModelId, cancellationToken);
            IReadOnlyList<LicenseBudgetCore> cores = await _profiles.BudgetAsync(configurationId, cancellationToken);

            // IsActiveConfiguration needs the profile to be active and to point at this
            // configuration. Example: an active profile whose ActiveConfigurationId is 7 gives
            // true only for configuration 7.
            return Ok(new LicenseBudgetDto
            {
                ConfigurationId = configurationId,
                ProfileId = profile?.Id,
                ProfileName = profile?.Name,
                IsActiveProfile = profile?.IsActive ?? false,
                IsActiveConfiguration = profile is { IsActive: true } && profile.ActiveConfigurationId == configurationId,
                Cores = cores.Select(c => new LicenseBudgetCoreDto
                {
                    InstanceId = c.InstanceId,
                    JunctionId = c.JunctionId,
                    Name = c.Name,
                    Over = c.Over,
                    Items = c.Items.Select(i => new LicenseBudgetItemDto { Item = i.Item, Allocated = i.Allocated, Used = i.Used, Remaining = i.Remaining, Over = i.Over }).ToList()
                }).ToList()
            });
        }
    }
}
