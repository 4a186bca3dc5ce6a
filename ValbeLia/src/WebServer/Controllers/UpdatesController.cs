using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ValbeLia.Services.Updates;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The "Updates" half of System → Updates: release-catalog awareness
    /// and the manual apply controls for the two deployment
    /// surfaces Admin can act on itself — Core (behind on a card →
    /// per-card "Update") and Admin (the banner test button).
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class UpdatesController : ControllerBase
    {
        private readonly ReleaseCatalog Catalog;
        private readonly CoreUpdateOrchestrator Cores;
        private readonly AdminSelfUpdater Admin;
        private readonly ILogger<UpdatesController> _logger;

        /// <summary>Hard ceiling on an uploaded update bundle (the
        /// attribute refuses a larger request before buffering).</summary>
        private const long MaxBundleBytes = 4L * 1024L * 1024L * 1024L;

        public UpdatesController(
            ReleaseCatalog catalog,
            CoreUpdateOrchestrator cores,
            AdminSelfUpdater admin,
            ILogger<UpdatesController> logger)
        {
            Catalog = catalog;
            Cores = cores;
            Admin = admin;
            _logger = logger;
        }

        /// <summary>
        /// The whole Updates card in one round-trip: the last cached
        /// releases, the admin and core release summaries, and the
        /// active progress for each surface.
        /// <see cref="UpdatesOverviewDto.LastError"/> carries the why of a failed refresh.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public ActionResult<UpdatesOverviewDto> Overview() => BuildOverview();

        /// <summary>"Check Now": refresh the catalog and return
        /// the fresh overview.</summary>
        [Authorize(Policy = "SystemConfiguration_Write")]
        [HttpPost]
        public async Task<ActionResult<UpdatesOverviewDto>> Check(CancellationToken cancellationToken)
        {
            await Catalog.RefreshAsync(cancellationToken);
            return BuildOverview();
        }

        /// <summary>
        /// "Import bundle" — the air-gapped path.
        /// One uploaded zip carries any mix of manifests and
        /// packages; the catalog imports it and reports which
        /// manifests and packages were taken and which were skipped.
        /// </summary>
        [Authorize(Policy = "SystemConfiguration_Write")]
        [HttpPost]
        [RequestSizeLimit(MaxBundleBytes)]
        [RequestFormLimits(MultipartBodyLengthLimit = MaxBundleBytes)]
        public async Task<ActionResult<BundleImportResultDto>> ImportBundle(
            Microsoft.AspNetCore.Http.IFormFile file,
            CancellationToken cancellationToken)
        {
            // A missing part and an empty part are both refused before the catalog is touched, so
            // an empty upload never reaches the importer.
            if (file is null || file.Length == 0)
            {
                return BadRequest("Choose an update bundle (.zip).");
            }

            // Only invalid-operation, invalid-data and I/O failures become 400 with their message;
            // any other exception propagates out of the action.
            try
            {
                await using var stream = file.OpenReadStream();
                var result = await Catalog.ImportBundleAsync(stream, cancellationToken);

                // Logged at warning level so every bundle import leaves a trace naming the file
                // and the signed-in user, even where informational logs are filtered out.
                _logger.LogWarning(
                    "Update bundle {File} imported by {User}: {Imported} imported, {Rejected} rejected",
                    file.FileName, User.Identity?.Name, result.Imported.Count, result.Rejected.Count);

                return new BundleImportResultDto
                {
                    Manifests = result.Imported.Where(n => n.StartsWith("manifest-", StringComparison.Ordinal)).ToList(),
                    Packages = result.Imported.Where(n => !n.StartsWith("manifest-", StringComparison.Ordinal)).ToList(),
                    Skipped = result.Rejected.Concat(result.Ignored).ToList(),
                };
            }
            catch (Exception exception) when (
                exception is InvalidOperationException
                or InvalidDataException
                or IOException)
            {
                return BadRequest(exception.Message);
            }
        }

        // ---- Core ("behind" on a card → "Update") --------------------

        /// <summary>The card's **Update** button. 
        /// 
        /// Apply to an explicit version or latest
        /// stable; a refused start comes back 409 with the reason.</summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        public ActionResult<UpdateProgressDto> UpdateCore(long id, [FromBody] UpdateCoreRequestDto dto)
        {
            // A non-null return is the refusal reason and nothing was started; null means a
            // progress entry now exists for this id, which the dereference below relies on.
            var error = Cores.Start(id, dto.Version, dto.AllowDowngrade, User.Identity?.Name);
            if (error is not null)
            {
                return Conflict(error);
            }

            return ToDto(Cores.Get(id)!);
        }

        // ---- Bulk actions --------------------------------------------

        /// <summary
        /// >"Update All Cores" — starts an
        /// update for every behind Core in one click.
        /// Per-instance refusals are reported in the result.</summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public ActionResult<UpdateStartResultDto[]> UpdateAllCores()
        {
            var results = new List<UpdateStartResultDto>();

            // Each behind Core is started on its own against latest stable with downgrade off, and
            // a refusal for one id does not stop the loop.
            foreach (var id in Cores.CoresBehind())
            {
                var error = Cores.Start(
                    id, null, false, User.Identity?.Name);

                results.Add(new UpdateStartResultDto
                {
                    InstanceId = id,
                    Error = error,
                });
            }

            // Ids whose start succeeded carry a null Error; an empty array means no Core was
            // behind.
            return results.ToArray();
        }
      
        /// <summary>Progress for one Core (poll)</summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        public ActionResult<UpdateProgressDto> CoreStatus(long id)
        {
            // No progress entry for this id answers 204 rather than 404, so a poller can treat it
            // as "nothing running".
            var progress = Cores.Get(id);
            return progress is null ? NoContent() : ToDto(progress);
        }

        // ---- Admin (the banner test button) --------------------------

        /// <summary
        /// >The banner/per-page test button: start an update of
        /// Admin itself. Returns the refreshed overview; a refused
        /// start answers 409 with the reason.</summary>
        [Authorize(Policy = "SystemConfiguration_Write")]
        [HttpPost]
        public ActionResult<UpdatesOverviewDto> UpdateAdmin([FromBody] UpdateAdminRequestDto dto)
        {
            // A null version is passed through as given; a non-null result is the refusal reason
            // and the overview is not rebuilt.
            var error = Admin.Start(dto.Version, User.Identity?.Name);
            if (error is not null)
            {
                return Conflict(error);
            }

            return BuildOverview();
        }

        private UpdatesOverviewDto BuildOverview()
        {
            // With no expected Core version the Core release summary and Core image are both null,
            // even when the catalog holds Core manifests.
            var expectedCore = CoreUpdateOrchestrator.ExpectedCoreVersion();

            // Admin availability is judged only on the configured channel; a newer release on
            // another channel does not set AdminUpdateAvailable.
            var adminManifest = Catalog.Get("admin")?.Latest(Catalog.Options.Channel);

            var expectedCoreRelease = expectedCore is null
                ? null
                : Catalog.Get("core")?.FindRelease(expectedCore);

            // Progress is read once into a local so every field below describes the same snapshot;
            // Active is derived as "not finished yet".
            var capability = Admin.Capability();
            var progress = Admin.Progress;
            return new UpdatesOverviewDto
            {
                AdminVersion = AdminSelfUpdater.CurrentVersion,
                ExpectedCoreVersion = expectedCore,
                Channel = Catalog.Options.Channel,
                ManifestBaseUrl = Catalog.Options.ManifestBaseUrl,
                LastChecked = Catalog.LastChecked,
                LastError = Catalog.LastError,
                LastSource = Catalog.LastSource,
                LatestAdmin = Summary(adminManifest, Catalog.Get("admin")?.Document.Channel),
                AdminUpdateAvailable = adminManifest is not null &&
                    ReleaseVersions.Compare(
                        adminManifest.Version, AdminSelfUpdater.CurrentVersion) > 0,
                AdminCapability = new AdminUpdateCapabilityDto
                {
                    Platform = capability.Platform,
                    Kind = capability.Kind,
                    CanSelfUpdate = capability.CanSelfUpdate,
                    InDocker = capability.InDocker,
                    Reason = capability.Reason,
                },
                AdminProgress = progress is null ? null : new UpdateProgressDto
                {
                    State = progress.State,
                    Active = progress.FinishedAt is null,
                    Message = progress.Message,
                    TargetVersion = progress.TargetVersion,
                    BytesDone = progress.BytesDone,
                    BytesTotal = progress.BytesTotal,
                    DockerImage = progress.DockerImage,
                    StartedAt = progress.StartedAt,
                    FinishedAt = progress.FinishedAt,
                },
                CoreRelease = Summary(expectedCoreRelease, Catalog.Get("core")?.Document.Channel),
                CoreDockerImage = expectedCoreRelease is null
                    ? null : $"atheraudio/athercore:v{expectedCoreRelease.Version}",
                AdminDockerImage = adminManifest is null
                    ? null : $"atheraudio/bradavik:v{adminManifest.Version}",
                CoresBehind = Cores.CoresBehind().ToList(),
                Cores = Cores.All.Select(ToDto).ToList(),
            };
        }

        /// <summary>
        /// Null in gives null out, so a missing manifest shows as an absent summary rather than
        /// empty fields.
        /// </summary>
        private static ReleaseSummaryDto? Summary(ManifestRelease? release, string? channel) =>
            release is null ? null : new ReleaseSummaryDto
            {
                Version = release.Version ?? "",
                Channel = channel ?? "",
                Released = release.PublishedAt?.ToString("O"),
                NotesUrl = release.ChangelogUrl,
            };

        private static UpdateProgressDto ToDto(CoreUpdateProgress progress) => new()
        {
            InstanceId = progress.InstanceId,
            State = progress.State,
            Active = progress.Active,
            Message = progress.Message,
            TargetVersion = progress.TargetVersion,
            BytesDone = progress.BytesDone,
            BytesTotal = progress.BytesTotal,
            DockerImage = progress.DockerImage,
            StartedAt = progress.StartedAt,
            FinishedAt = progress.FinishedAt,
        };
    }
}
