using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Admin's licensing API. The route ends in the action name, so AssignLicense is served at
    /// api/Licensing/AssignLicense, and renaming a method changes its URL. Two kinds of licence
    /// meet here: the device's LicenseSpring activation, reached through ILicensingProvider, and
    /// the MasterLicense rows from which capacity is sliced out to Quamenia instances. Operations
    /// that change the activation refresh the runtime state store afterwards. On success they also
    /// sync the snapshot into the master and propagate it, and a failure in that follow-up is
    /// logged without changing the SDK's result.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class LicensingController : ControllerBase
    {
        private AppDbContext _db;
        private readonly ILogger<LicensingController> _logger;
        private readonly ILicensingProvider _licensing;
        private readonly LicensingRuntimeStateStore _licensingStateStore;
        private readonly IOptions<LicenseSpringOptions> _licenseSpringOptions;
        private readonly IOptions<LicensingOptions> _licensingOptions;
        private readonly LicenseKeyStore _licenseKeyStore;
        private readonly LastGoodLicenseStore _lastGoodLicense;
        private readonly AtherInstanceManager _quameniaInstanceManager;
        private readonly LicenseAllocationService _licenseAllocation;
        private readonly AirGapSelectionStore _airGapSelection;
        private readonly MasterLicenseSyncService _masterSync;
        private readonly LicensePropagationService _propagation;
        private readonly BuiltInLicenseService _builtInLicense;
        /// <summary>
        /// The file extension of a policy file (<c>.lic</c>).
        /// </summary>
        private const string PolicyFileExtension = ".lic";
        /// <summary>
        /// The largest policy file accepted, in bytes. Generous for any real policy, small enough to
        /// bound what a malformed upload can cost.
        /// </summary>
        private const long MaxPolicyFileBytes = 256 * 1024;

        public LicensingController(AppDbContext context, ILogger<LicensingController> logger, ILicensingProvider licensing, LicensingRuntimeStateStore licensingStateStore, IOptions<LicenseSpringOptions> licenseSpringOptions, IOptions<LicensingOptions> licensingOptions, LicenseKeyStore licenseKeyStore, LastGoodLicenseStore lastGoodLicense, AtherInstanceManager quameniaInstanceManager, LicenseAllocationService licenseAllocation, AirGapSelectionStore airGapSelection, MasterLicenseSyncService masterSync, LicensePropagationService propagation, BuiltInLicenseService builtInLicense)
        {
            _db = context;
            _logger = logger;
            _licensing = licensing;
            _licensingStateStore = licensingStateStore;
            _licenseSpringOptions = licenseSpringOptions;
            _licensingOptions = licensingOptions;
            _licenseKeyStore = licenseKeyStore;
            _lastGoodLicense = lastGoodLicense;
            _quameniaInstanceManager = quameniaInstanceManager;
            _licenseAllocation = licenseAllocation;
            _airGapSelection = airGapSelection;
            _masterSync = masterSync;
            _propagation = propagation;
            _builtInLicense = builtInLicense;
        }

        /// <summary>
        /// Restores the built-in capacity after a licence is removed. The floor exists so losing a
        /// licence never leaves the suite with no capacity at all.
        /// </summary>
        /// <remarks>
        /// A no-op when no built-in licence is available.  Never throws: a failure to refresh the floor
        /// must not fail the deactivation that already succeeded.
        /// </remarks>
        private async Task RestoreBuiltInCapacityAsync(string reason, CancellationToken cancellationToken)
        {
            if (!_builtInLicense.IsAvailable)
            {
                return;
            }

            try
            {
                var master = await _builtInLicense.ApplyAsync(_db, force: true, cancellationToken);
                // A null master means nothing was applied, and nothing is logged.
                if (master != null)
                {
                    _logger.LogInformation(
                        "Restored the built-in capacity [{Quantities}] after {Reason}.",
                        LicenseItems.Serialize(LicenseItems.Of(master)),
                        reason);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to restore the built-in license capacity after {Reason}.", reason);
            }
        }

        /// <summary>
        /// Whether the licence is gone as far as LicenseSpring is concerned, so the built-in floor
        /// should take over.
        ///
        /// Any status other than <see cref="LicensingStatus.Success"/> counts. The runtime state store
        /// is refreshed too, because it still reports the old status until the background service
        /// next checks.
        /// </summary>
        private async Task<bool> LicenseIsGoneAsync(CancellationToken cancellationToken)
        {
            try
            {
                // A local check, not forced online, so the answer reflects what the SDK holds
                // right after the deactivation.
                var result = await _licensing.CheckAsync(forceOnline: false, cancellationToken);
                _licensingStateStore.Update(_licensing, result, DateTimeOffset.UtcNow);
                return result.Status != LicensingStatus.Success;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to re-check the license after a deactivation.");
                // The check could not run, so the licence is treated as gone rather than left in
                // place on an unconfirmed basis.
                return true;
            }
        }

        // ----- Master license CRUD -----

        [HttpGet]
        public async Task<ActionResult<MasterLicenseModel>> GetMaster([FromQuery] long? quameniaInstanceId = null)
        {
            // A null quameniaInstanceId is compared against a null column, so without the query
            // parameter this returns the global master. When several masters match, the most
            // recently updated one wins.
            var master = await _db.MasterLicense
                .Where(m => m.AtherInstanceModelId == quameniaInstanceId)
                .OrderByDescending(m => m.UpdatedAt)
                .FirstOrDefaultAsync();

            if (master == null) return NotFound();
            return Ok(master);
        }

        /// <summary>
        /// Returns the installation id the webserver registered its LicenseSpring device under.
        /// </summary>
        [HttpGet]
        public ActionResult<InstallationIdDto> InstallationId()
        {
            // The LicenseSpring hardware id is used whenever the provider has one. The derived id
            // below is returned only while it is blank.
            var hw = _licensing.HardwareId;
            if (!string.IsNullOrWhiteSpace(hw)) return Ok(new InstallationIdDto { InstallationId = hw });

            // A stable id derived from the machine name.
            var machineName = Environment.MachineName ?? "unknown";
            // Fallback id: the SHA-256 of the UTF-8 machine name, in base64url without padding.
            // The 32-byte hash is 44 base64 characters ending in one '=', so the id is 43
            // characters from the URL-safe alphabet. It stays the same across restarts but changes
            // when the machine is renamed, and two machines with the same name get the same id.
            var bytes = Encoding.UTF8.GetBytes(machineName);
            using var sha = SHA256.Create();
            var hash = sha.ComputeHash(bytes);
            var base64 = Convert.ToBase64String(hash).Replace("=", "").Replace('+', '-').Replace('/', '_');
            return Ok(new InstallationIdDto { InstallationId = base64 });
        }

        /// <summary>
        /// Upsert keyed on KeyVersion. Uploading an existing version overwrites its PEM and
        /// algorithm, marks it active again and resets CreatedAt to now, so CreatedAt records the
        /// latest upload rather than the first. The PEM text is stored as sent; nothing here parses
        /// it.
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<ActionResult<PublicKeyModel>> UploadPublicKey([FromBody] UploadPublicKeyDto dto)
        {
            if (dto == null || string.IsNullOrWhiteSpace(dto.KeyVersion) || string.IsNullOrWhiteSpace(dto.PublicKeyPem))
                return BadRequest("KeyVersion and PublicKeyPem are required");

            var existing = await _db.PublicKey.FirstOrDefaultAsync(p => p.KeyVersion == dto.KeyVersion);
            if (existing != null)
            {
                existing.PublicKeyPem = dto.PublicKeyPem;
                existing.Algorithm = dto.Algorithm;
                existing.IsActive = true;
                existing.CreatedAt = DateTimeOffset.UtcNow;
            }
            else
            {
                var model = new PublicKeyModel { KeyVersion = dto.KeyVersion, PublicKeyPem = dto.PublicKeyPem, Algorithm = dto.Algorithm };
                _db.PublicKey.Add(model);
                existing = model;
            }

            await _db.SaveChangesAsync();
            return Ok(existing);
        }

        // ----- Upload / Push license -----

        /// <summary>
        /// Parses an uploaded <c>.lic</c> file into a master licence. A new master replaces every
        /// existing master together with its assignments; a master matching the file's id is updated
        /// in place.
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<ActionResult<MasterLicenseModel>> UpsertMaster([FromForm] UpsertMasterRequest request)
        {
            // Stays null only when no file was posted, which the check below turns into a 400.
            MasterLicenseModel? parsed = null;
            if (request.File != null)
            {
                using var sr = new StreamReader(request.File.OpenReadStream());
                var content = await sr.ReadToEndAsync();
                try
                {
                    // Each key is matched case-insensitively and only its first occurrence is
                    // used. A key that is absent, or whose digits overflow int so TryParse fails,
                    // leaves its count at 0. An expiry that does not parse leaves
                    // DATE_TIME_OF_EXPIRY unset. A file holding none of these keys still produces
                    // a master with zero capacity.
                    var maxMatch = Regex.Match(content, @"NUMBER_OF_CONNECTIONS_MAX\s*=\s*(\d+)", RegexOptions.IgnoreCase);
                    var browserMatch = Regex.Match(content, @"ALLOWED_BROWSER_CONNECTIONS_MAX\s*=\s*(\d+)", RegexOptions.IgnoreCase);
                    var dateMatch = Regex.Match(content, @"DATE_TIME_OF_EXPIRY\s*=\s*([\dT:\-\+\.Z ]+)", RegexOptions.IgnoreCase);

                    parsed = new MasterLicenseModel
                    {
                        Id = null,
                        NUMBER_OF_CONNECTIONS_MAX = 0,
                        ALLOWED_BROWSER_CONNECTIONS_MAX = 0
                    };

                    if (maxMatch.Success && int.TryParse(maxMatch.Groups[1].Value, out var max)) parsed.NUMBER_OF_CONNECTIONS_MAX = max;
                    if (browserMatch.Success && int.TryParse(browserMatch.Groups[1].Value, out var br)) parsed.ALLOWED_BROWSER_CONNECTIONS_MAX = br;
                    if (dateMatch.Success && DateTimeOffset.TryParse(dateMatch.Groups[1].Value, out var exp)) parsed.DATE_TIME_OF_EXPIRY = exp;

                    // Extract LICENSE_ID from the .lic file if present
                    var licMatch = Regex.Match(content, @"(?:LICENSE_ID)\s*=\s*""?([^""\r\n]+)""?", RegexOptions.IgnoreCase);
                    
                    // The value may be quoted or bare. It runs to the closing quote or the end of
                    // the line and is trimmed, so LICENSE_ID = "ABC-1" and LICENSE_ID=ABC-1 both
                    // give ABC-1.
                    if (licMatch.Success)
                    {
                        parsed.LICENSE_ID = licMatch.Groups[1].Value.Trim();
                    }
                }
                catch
                {
                    throw new Exception("Failed to parse .lic file");
                }
            }

            if (parsed == null) return BadRequest("license.lic type of file is required");

            // If the id in the file exists, suggest update; else create
            MasterLicenseModel? existing = null;
            if (parsed.Id.HasValue)
            {
                existing = await _db.MasterLicense.FindAsync(parsed.Id.Value);
            }

            // Creating a master replaces all of them. Every master row, and every assignment
            // pointing at one, is deleted in the same SaveChanges that inserts the new master, so
            // capacity assigned from the old licence does not carry over. No instance is contacted
            // from here.
            if (existing == null)
            {
                // Wipe all existing global licenses and local assignments
                var allMasters = await _db.MasterLicense.ToListAsync();
                if (allMasters.Any())
                {
                    var allMasterIds = allMasters.Where(m => m.Id.HasValue).Select(m => m.Id!.Value).ToList();
                    if (allMasterIds.Any())
                    {
                        var globalAssigns = await _db.AssignedLicense.Where(a => allMasterIds.Contains(a.MasterLicenseModelId)).ToListAsync();
                        if (globalAssigns.Any())
                        {
                            _db.AssignedLicense.RemoveRange(globalAssigns);
                        }
                    }
                    _db.MasterLicense.RemoveRange(allMasters);
                }

                parsed.CreatedAt = DateTimeOffset.UtcNow;
                parsed.UpdatedAt = DateTimeOffset.UtcNow;
                _db.MasterLicense.Add(parsed);
                await _db.SaveChangesAsync();
                // The new master never gets an instance id here, so the Location header points at
                // GetMaster for the global master.
                return CreatedAtAction(nameof(GetMaster), new { quameniaInstanceId = parsed.AtherInstanceModelId }, parsed);
            }
            else
            {
                existing.NUMBER_OF_CONNECTIONS_MAX = parsed.NUMBER_OF_CONNECTIONS_MAX;
                existing.ALLOWED_BROWSER_CONNECTIONS_MAX = parsed.ALLOWED_BROWSER_CONNECTIONS_MAX;
                existing.DATE_TIME_OF_EXPIRY = parsed.DATE_TIME_OF_EXPIRY;
                existing.UpdatedAt = DateTimeOffset.UtcNow;
                await _db.SaveChangesAsync();
                return Ok(existing);
            }
        }

        [HttpGet]
        public async Task<ActionResult<RemainingQuotaDto>> GetRemaining(long masterId)
        {
            var master = await _db.MasterLicense.FindAsync(masterId);
            if (master == null) return NotFound();
            var assigned = await _db.AssignedLicense.Where(a => a.MasterLicenseModelId == masterId).ToListAsync();
            var licensed = LicenseItems.Of(master);
            var used = LicenseItems.Sum(assigned.Select(a => LicenseItems.Of(master, a)));

            // Remaining is clamped at zero per item. With 10 licensed and 12 assigned it reports
            // 0, not -2, so an over-assigned master shows as used up; Licensed and Assigned still
            // show the excess.
            return Ok(new RemainingQuotaDto
            {
                Licensed = licensed,
                Assigned = used,
                Remaining = LicenseItems.All.ToDictionary(k => k, k => Math.Max(0, LicenseItems.Get(licensed, k) - LicenseItems.Get(used, k)))
            });
        }


        // ----- Assign a capacity to an Quamenia instance -----

        /// <summary>
        /// Assigns a capacity sliced from a master licence to an Quamenia instance, and — when that
        /// instance is reachable over gRPC — pushes the assigned allocation down to it.
        /// <para>
        /// The <c>AssignedLicenseModel</c> record is upserted (one row per instance and master), with
        /// the allocation stored in <c>QUANTITIES</c>. For instances with a configured
        /// <c>GrpcUri</c>, the push carries a signed authorization
        /// (<see cref="LicenseAllocationService.SignAsync"/>) and is read back to confirm the core
        /// applied it.
        /// </para>
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<ActionResult<AssignLicenseResultDto>> AssignLicense([FromBody] AssignLicenseRequestDto dto)
        {
            if (dto == null) return BadRequest();
            var master = await _db.MasterLicense.FindAsync(dto.MasterLicenseId);
            if (master == null) return NotFound("Master license not found");

            // An unknown key would otherwise be dropped silently, so a typo or a capability this
            // Admin does not yet know about would assign nothing while reporting success.
            var unknownKeys = dto.QUANTITIES.Keys.Where(k => !LicenseItems.IsKnown(LicenseItems.Normalize(k))).ToList();
            if (unknownKeys.Count > 0)
            {
                return BadRequest("Unknown license item(s): " + string.Join(", ", unknownKeys) + ".");
            }

            // From here on only the cleaned allocation is used. The overage check, the stored
            // QUANTITIES, the profile row, the push and the read-back comparison all work from
            // requested.
            var requested = LicenseItems.CleanAllocation(dto.QUANTITIES);

            // Capacity is shared, so an item is checked on its own against what is left of the master.
            // The row being replaced is excluded, which makes a re-assignment to the same instance
            // net out to zero rather than count twice.
            var otherAssignments = await _db.AssignedLicense
                .Where(a => a.MasterLicenseModelId == dto.MasterLicenseId &&
                            (!dto.AtherInstanceModelId.HasValue || a.AtherInstanceModelId != dto.AtherInstanceModelId))
                .ToListAsync();

            // Worked example: the master licenses 10 of an item, other instances hold 6, and 5 are
            // requested, so 11 are needed and the request is refused. Raising an instance that
            // holds 4 to 5 while the others hold 5 needs 10 and passes, because that instance's
            // own row is left out of the sum. A request with no instance id counts against every
            // existing assignment on the master.
            var overage = LicenseItems.Over(
                LicenseItems.Of(master),
                LicenseItems.Sum(otherAssignments.Select(a => LicenseItems.Of(master, a)).Append(requested)));

            if (overage.Count > 0)
            {
                return BadRequest("Requested license exceeds what is left on the license: "
                    + LicenseItems.Describe(overage) + ".");
            }

            // Find existing assign by InstanceId
            AssignedLicenseModel? existing = null;
            // Without an instance id no existing row is looked up, so each such request adds
            // another row.
            if (dto.AtherInstanceModelId.HasValue)
            {
                existing = await _db.AssignedLicense
                    .FirstOrDefaultAsync(a => a.AtherInstanceModelId == dto.AtherInstanceModelId && a.MasterLicenseModelId == dto.MasterLicenseId);
            }

            var quantities = LicenseItems.Serialize(requested);

            AssignedLicenseModel assigned;
            if (existing != null)
            {
                assigned = existing;
                assigned.LICENSE_ID = dto.LICENSE_ID;
                assigned.QUANTITIES = quantities;
                assigned.LICENSE_BLOB = dto.LICENSE_BLOB;
                _db.AssignedLicense.Update(assigned);
            }
            else
            {
                // A new row carries its allocation only in QUANTITIES; the two connection counters
                // are written as 0.
                assigned = new AssignedLicenseModel
                {
                    Id = null,
                    LICENSE_ID = dto.LICENSE_ID,
                    NUMBER_OF_CONNECTIONS = 0,
                    ALLOWED_BROWSER_CONNECTIONS = 0,
                    QUANTITIES = quantities,
                    LICENSE_BLOB = dto.LICENSE_BLOB,
                    MasterLicenseModelId = dto.MasterLicenseId,
                    AtherInstanceModelId = dto.AtherInstanceModelId
                };
                _db.AssignedLicense.Add(assigned);
            }

            // The assignment is committed here, before the profile row and before any push. Every
            // later failure therefore returns with the row already saved.
            await _db.SaveChangesAsync();

            // Pin the freshly saved allocation into the device's active profile, so the per-device
            // view reads back the same numbers that were assigned.
            if (dto.AtherInstanceModelId.HasValue)
            {
                var targetInstance = dto.AtherInstanceModelId.Value;
                // The profile row goes through a second SaveChanges. If that throws, the request
                // fails while the assignment above stays saved.
                var activeProfile = await LicenseProfileService.EnsureDefaultAsync(_db);
                var profileRow = await _db.LicenseProfileAllocation.FirstOrDefaultAsync(a =>
                    a.LicenseProfileModelId == activeProfile.Id && a.AtherInstanceModelId == targetInstance);
                if (profileRow == null)
                {
                    _db.LicenseProfileAllocation.Add(new LicenseProfileAllocationModel
                    {
                        Id = null,
                        LicenseProfileModelId = activeProfile.Id!.Value,
                        AtherInstanceModelId = targetInstance,
                        QUANTITIES = quantities
                    });
                }
                else
                {
                    profileRow.QUANTITIES = quantities;
                }
                await _db.SaveChangesAsync();
            }

            var result = new AssignLicenseResultDto { Assigned = assigned };

            // Push the capacity to the instance over gRPC when it is reachable. The row is saved
            // above whatever the push does.
            if (dto.AtherInstanceModelId.HasValue)
            {
                var instance = await _db.AtherInstance.FindAsync(dto.AtherInstanceModelId.Value);
                if (instance != null)
                {
                    result.PushAttempted = true;
                    // A core the instance manager marks inoperable is not contacted. That outcome
                    // is a 200 with PushAttempted reset to false and the reason in Warning, unlike
                    // the push failures below, which return 502.
                    if (!_quameniaInstanceManager.IsOperable(dto.AtherInstanceModelId.Value))
                    {
                        var block = _quameniaInstanceManager.GetAssessment(dto.AtherInstanceModelId.Value)?.Reason
                                    ?? "core is disabled due to a version mismatch with Admin";
                        _logger.LogWarning("Skipped license push to QuameniaInstance {Id}: core disabled (version mismatch)", dto.AtherInstanceModelId.Value);
                        result.PushAttempted = false;
                        result.Warning = "License assigned but not pushed — " + block;
                        return Ok(result);
                    }
                    try
                    {
                        var address = instance.GrpcUri;
                        // This returns before any channel is opened. The 502 body still carries
                        // the saved assignment.
                        if (string.IsNullOrWhiteSpace(address))
                        {
                            _logger.LogError("QuameniaInstance {Id} has no gRPC URI configured so cannot push license", dto.AtherInstanceModelId.Value);
                            result.PushSucceeded = false;
                            result.PushError = "This instance has no gRPC URI configured, so the license could not be pushed. Set the instance's gRPC address, then push again.";
                            return StatusCode(502, result);
                        }

                        using var channel = Utilities.CreateGrpcChannel(address);
                        var grpcClient = new LicenseService.LicenseServiceClient(channel);
                        var pushReq = new PushLicenseRequest
                        {
                            LICENSEBLOB = Google.Protobuf.ByteString.CopyFrom(dto.LICENSE_BLOB ?? Array.Empty<byte>()),
                            LICENSEINFO = new LicenseInfo
                            {
                                LICENSEID = dto.LICENSE_ID,
                                DATETIMEOFEXPIRY = master.DATE_TIME_OF_EXPIRY?.ToUniversalTime().ToString("o") ?? string.Empty,
                                QUANTITIES = LicenseItems.ToProto(requested)
                            }
                        };
                        // Signed once pushReq is fully built and before it is sent. The 30-second
                        // value is the deadline handed to the signer. The request's abort token is
                        // used when there is an HttpContext, otherwise none.
                        await _licenseAllocation.SignAsync(channel, pushReq,
                            DateTime.UtcNow.AddSeconds(30), HttpContext?.RequestAborted ?? default);
                        await grpcClient.PushLicenseAsync(pushReq);
                        result.PushSucceeded = true;

                        // A push that returns is not the same as a push that applied, so read back
                        // what the core now holds and compare it with what was requested.
                        try
                        {
                            // The read-back has its own 5-second deadline. It asks for the
                            // assignment's LICENSE_ID, or an empty id when none was sent.
                            var appliedReply = await grpcClient.GetLicenseByIdAsync(new GetLicenseByIdRequest
                            {
                                LICENSEID = dto.LICENSE_ID ?? string.Empty
                            }, deadline: DateTime.UtcNow.AddSeconds(5));

                            var applied = appliedReply;
                            // A reply with no quantities is compared as an empty allocation rather
                            // than failing the read-back.
                            var reported = LicenseItems.FromProto(applied) ?? new Dictionary<string, int>();

                            // Every known item takes part in the comparison, not only those in the
                            // request.
                            var mismatch = LicenseItems.All
                                .Where(k => LicenseItems.Get(reported, k) != LicenseItems.Get(requested, k))
                                .ToList();
                            if (mismatch.Count > 0)
                            {
                                var detail = string.Join(", ", mismatch.Select(k =>
                                    $"{LicenseItems.Label(k)} {LicenseItems.Get(reported, k)} (expected {LicenseItems.Get(requested, k)})"));
                                _logger.LogError("License read-back mismatch for QuameniaInstance {Id}: {Detail}",
                                    dto.AtherInstanceModelId.Value, detail);
                                result.PushSucceeded = false;
                                result.PushError = "The license was sent but the core did not apply it. It reports "
                                    + detail + ". The assignment is saved in Admin but the core is out of sync "
                                    + "so push again.";
                                // A mismatch returns before the capability release below, so Admin
                                // keeps its own hold while the core is out of sync.
                                return StatusCode(502, result);
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogWarning(ex, "License pushed to QuameniaInstance {Id} but Admin could not read it back to confirm",
                                dto.AtherInstanceModelId.Value);
                            // A read-back that throws only downgrades the outcome to a warning.
                            // PushSucceeded stays true and the release below still runs.
                            result.Warning = "License pushed, but Admin could not read it back to confirm the instance applied it.";
                        }

                        // The push succeeded, so the instance now holds this capacity itself; release
                        // Admin's own hold on it.
                        var enforcer = HttpContext.RequestServices.GetRequiredService<LicenseCapabilityEnforcer>();
                        // Reached only after a push that returned and a read-back that either
                        // matched or could not run.
                        await enforcer.ReleaseAsync(dto.AtherInstanceModelId.Value, HttpContext.RequestAborted);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Failed to push license to QuameniaInstance {Id}", dto.AtherInstanceModelId.Value);
                        result.PushSucceeded = false;
                        result.PushError = "Failed to push the license to the target instance. " +
                            "The assignment is saved in Admin but the core has not received it so push again once the instance is reachable.";
                        result.Warning = result.PushError;
                        // Any exception from opening the channel, signing, pushing or releasing
                        // ends up here. The row is already saved, so the response is a 502 that
                        // carries it.
                        return StatusCode(502, result);
                    }
                }
            }

            return Ok(result);
        }

        /// <summary>
        /// Lists every Quamenia instance, each with the capacities currently assigned to it.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<List<InstanceLicenseDto>>> GetInstancesForLicensing()
        {
            var instances = await _db.AtherInstance
                .Select(a => new { a.Id, a.Name, a.GrpcUri })
                .ToListAsync();

            // Sorted in memory after loading, newest first, so each instance's AssignedLicenses
            // list comes out newest first.
            var assigned = (await _db.AssignedLicense
                    .Where(al => al.AtherInstanceModelId != null)
                    .ToListAsync())
                .OrderByDescending(al => al.CreatedAt)
                .ToList();

            // Instances without any assignment still appear, with an empty list.
            var result = instances.Select(a => new InstanceLicenseDto
            {
                InstanceId = a.Id,
                Name = a.Name,
                GrpcUri = a.GrpcUri,
                AssignedLicenses = assigned
                    .Where(al => al.AtherInstanceModelId == a.Id)
                    .Select(al => new AssignedLicenseDto
                    {
                        Id = al.Id,
                        LICENSE_ID = al.LICENSE_ID,
                        QUANTITIES = LicenseItems.Of(al),
                        CreatedAt = al.CreatedAt
                    })
                    .ToList()
            }).ToList();

            return Ok(result);
        }

        /// <summary>
        /// Reports, per instance, the core enforcement mode reported by that instance's own licensing
        /// service.
        /// Instances with no client available, or whose licensing service is unreachable, are
        /// reported as <c>reachable: false</c> rather than guessed, so the UI can show an unknown
        /// state instead of a fabricated "licensed"/"demo".
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<List<InstanceLicenseModeDto>>> GetInstanceLicenseModes(CancellationToken cancellationToken = default)
        {
            var instances = await _db.AtherInstance
                .Select(a => new { a.Id, a.Name })
                .ToListAsync();

            // Instances and assignments are loaded before the fan-out below. The per-instance
            // lambdas run concurrently and only read these lists, so none of them touches the
            // DbContext, which does not support concurrent operations.
            var assigned = await _db.AssignedLicense.ToListAsync();

            var tasks = instances.Select(async instance =>
            {
                // Only the first assignment found for the instance is used, both for
                // AssignedQuantities and for the LICENSE_ID the core is asked about. An instance
                // with no assignment is queried with an empty id.
                var assignment = assigned.FirstOrDefault(al => al.AtherInstanceModelId == instance.Id);
                var dto = new InstanceLicenseModeDto
                {
                    InstanceId = instance.Id,
                    Name = instance.Name,
                    AssignedQuantities = assignment == null ? null : LicenseItems.Of(assignment)
                };

                var client = instance.Id != null ? _quameniaInstanceManager.GetClient(instance.Id.Value) : null;
                if (client == null) return dto; // unreachable or not configured: leaves Reachable=false

                try
                {
                    var info = await client.GetCoreLicenseInfo(assignment?.LICENSE_ID ?? string.Empty, cancellationToken);
                    dto.Reachable = true;
                    dto.Mode = info.LICENSEMODE switch
                    {
                        LicenseMode.Licensed => "licensed",
                        LicenseMode.Expired => "expired",
                        _ => "demo"   // DEMO and any unrecognised value
                    };
                    dto.Quantities = LicenseItems.FromProto(info);
                    dto.ExpiresAt = string.IsNullOrWhiteSpace(info.DATETIMEOFEXPIRY) ? null : info.DATETIMEOFEXPIRY;
                    dto.LicenseId = string.IsNullOrWhiteSpace(info.LICENSEID) ? null : info.LICENSEID;
                }
                catch (RpcException ex)
                {
                    // UNAVAILABLE is the usual "core isn't listening" case and DEADLINE_EXCEEDED the
                    // "core isn't reachable from here" case; neither means the core reported demo, so
                    // report the instance unreachable rather than guess on the panel's behalf.
                    _logger.LogInformation(
                        "Instance {InstanceId} did not report its licence ({StatusCode}), so its mode is unknown",
                        instance.Id, ex.StatusCode);
                }
                catch (OperationCanceledException) { throw; }
                catch (Exception ex)
                {
                    // A reachable core whose reply cannot be read is reported as unreachable too.
                    // Left as "demo" it would be a confident statement about the live licence that
                    // the service cannot back up.
                    _logger.LogWarning(ex,
                        "Unexpected failure reading the licence from instance {InstanceId}, so its mode is unknown",
                        instance.Id);
                }
                return dto;
            });

            // Each lambda rethrows cancellation instead of reporting the instance unreachable, so
            // a cancelled request ends here with OperationCanceledException. The results keep the
            // order of the instance list.
            var result = await Task.WhenAll(tasks);
            return Ok(result.ToList());
        }


        /// <summary>
        /// Marks the most recent global MasterLicense invalid when LicenseSpring reports a fail-hard
        /// status. Returns that master (also when it was already invalid), or null when the status does
        /// not call for it or no global master exists.
        /// </summary>
        private async Task<MasterLicenseModel?> InvalidateMasterAsync(LicensingStatus status, CancellationToken ct)
        {
            // Only the fail-hard statuses invalidate the master.
            if (status != LicensingStatus.Expired
                && status != LicensingStatus.Suspended
                && status != LicensingStatus.RevokedNonRenewable
                && status != LicensingStatus.NotFound)
            {
                return null;
            }

            // Only global masters, those with no instance id, are considered, and only the most
            // recently updated one.
            var master = await _db.MasterLicense
                .Where(m => m.AtherInstanceModelId == null)
                .OrderByDescending(m => m.UpdatedAt)
                .FirstOrDefaultAsync(ct);

            if (master == null) return null;
            // An already invalid master is returned untouched, so repeated events keep the first
            // RevokedAt and save nothing.
            if (!master.IsValid) return master;

            master.IsValid = false;
            master.RevokedAt = DateTimeOffset.UtcNow;
            master.UpdatedAt = DateTimeOffset.UtcNow;
            await _db.SaveChangesAsync(ct);

            _logger.LogWarning(
                "Marked global MasterLicense {Id} invalid: LicenseSpring reported status {Status} after a license event.",
                master.Id, status);

            return master;
        }

        /// <summary>
        /// Loads the assignments on the given master that belong to an Quamenia instance. Returns an
        /// empty list when the master has no id.
        /// </summary>
        private async Task<List<AssignedLicenseModel>> LoadInstanceAssignmentsAsync(
            MasterLicenseModel master,
            CancellationToken ct)
        {
            // master is read through ?., so a null argument also yields the empty list.
            // Assignments with no instance are left out.
            var masterId = master?.Id;
            if (masterId is null)
            {
                return [];
            }

            return await _db.AssignedLicense
                .Where(a => a.MasterLicenseModelId == masterId && a.AtherInstanceModelId != null)
                .ToListAsync(ct);
        }

        /// <summary>
        /// Pushes the refreshed master to the instances assigned on it. Returns a message for the
        /// caller to show, or null when there was nothing to push or no instance was attempted.
        /// </summary>
        private async Task<string?> PropagateLicenseToInstancesAsync(
            MasterLicenseModel master,
            CancellationToken ct)
        {
            var assigned = await LoadInstanceAssignmentsAsync(master, ct);
            if (assigned.Count == 0) return null;

            var state = await _licenseAllocation.EnforceAsync(ct);

            // Instances holding more than the refreshed licence allows are marked expired by the
            // enforcement above, and a push would lift them back off, so the push is skipped.
            if (state.InstancesMarkedExpired)
            {
                _logger.LogWarning("Skipped pushing the refreshed license: the assigned allocation still exceeds the quota and the instances hold an expired license.");
                return "Instances hold an expired license because of over-allocation; the refreshed license was not pushed.";
            }

            // Same call as the revocation path, with no timestamp where that path passes
            // LicenseAllocationService.ExpiredPushTimestamp().
            var outcome = await _licenseAllocation.PushAssignmentsAsync(master, assigned, null, ct);
            if (outcome.Attempted == 0) return null;

            _logger.LogInformation(
                "Pushed the refreshed license to {Delivered} of {Attempted} Quamenia instance(s) after a license event.",
                outcome.Delivered, outcome.Attempted);

            return $"Pushed the refreshed license to {outcome.Delivered} of {outcome.Attempted} reachable instance(s).";
        }

        /// <summary>
        /// Pushes an expired license to every Quamenia instance holding an assignment on the given master
        /// after LicenseSpring revoked it, so the instances stop treating the master licensed.
        /// </summary>
        private async Task<string?> RevokeLicenseOnInstancesAsync(MasterLicenseModel master, CancellationToken ct)
        {
            // No enforcement pass runs first here, so the expired push goes out even to instances
            // that are over-allocated.
            var assigned = await LoadInstanceAssignmentsAsync(master, ct);
            if (assigned.Count == 0) return null;

            var outcome = await _licenseAllocation.PushAssignmentsAsync(master, assigned,
                LicenseAllocationService.ExpiredPushTimestamp(), ct);
            if (outcome.Attempted == 0) return null;

            _logger.LogWarning(
                "Pushed an expired license to {Delivered} of {Attempted} Quamenia instance(s) after the platform revoked the license.",
                outcome.Delivered, outcome.Attempted);

            return $"Pushed an expired license to {outcome.Delivered} of {outcome.Attempted} reachable instance(s).";
        }

        // ----- LicenseSpring integration -----

        private static JsonElement TryParseJson(string rawText)
        {
            // Blank or malformed text gives default(JsonElement), whose ValueKind is Undefined.
            // TryGetJsonString turns that into null, so bad input reaches callers as a missing
            // value rather than an exception.
            if (string.IsNullOrWhiteSpace(rawText))
            {
                return default;
            }

            try
            {
                using var document = JsonDocument.Parse(rawText);
                // Clone is needed because the element has to outlive the JsonDocument disposed at
                // the end of the using. Without it, reading the returned element would fail.
                return document.RootElement.Clone();
            }
            catch (JsonException)
            {
                return default;
            }
        }

        /// <summary>
        /// Returns the first listed property that is a JSON string or number. A number comes back
        /// as its raw JSON text, so 12.50 stays "12.50". A property holding an object, array,
        /// boolean or null is skipped and the next name is tried. An empty string is returned as
        /// found. Anything but a JSON object yields null, which includes the default element
        /// TryParseJson returns on bad input.
        /// </summary>
        private static string? TryGetJsonString(JsonElement payload, params string[] names)
        {
            if (payload.ValueKind != JsonValueKind.Object)
            {
                return null;
            }

            foreach (var name in names)
            {
                if (payload.TryGetProperty(name, out var value))
                {
                    if (value.ValueKind == JsonValueKind.String)
                    {
                        return value.GetString();
                    }

                    if (value.ValueKind == JsonValueKind.Number)
                    {
                        return value.ToString();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// This overload also skips blank strings. It is only reached with a List or another
        /// IReadOnlyList. A string[] argument binds to the params overload above instead, because
        /// an array matches string[] exactly, and that overload can return a blank string. Each
        /// name is passed on singly, which also resolves to the params overload, so this method
        /// does not call itself.
        /// </summary>
        private static string? TryGetJsonString(JsonElement payload, IReadOnlyList<string> names)
        {
            foreach (var name in names)
            {
                var value = TryGetJsonString(payload, name);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps a <see cref="LicensingResult"/> to an HTTP response. Success is reported as
        /// <c>200 OK</c> with the full result body; failures use <c>400</c>/<c>403</c>/<c>404</c>/
        /// <c>500</c>/<c>501</c> so clients can branch on the status code alone.
        /// </summary>
        private ActionResult<LicensingResult> MapLicensingResult(LicensingResult result)
        {
            // Statuses not listed here, including Expired, Suspended and RevokedNonRenewable, fall
            // through to 200. For those a client has to read Status from the body.
            return result.Status switch
            {
                LicensingStatus.Success => Ok(result),
                LicensingStatus.NotSupported => StatusCode(StatusCodes.Status501NotImplemented, result),
                LicensingStatus.Error => StatusCode(StatusCodes.Status500InternalServerError, result),
                LicensingStatus.NotActivated or LicensingStatus.NotFound => NotFound(result),
                LicensingStatus.Invalid => BadRequest(result),
                LicensingStatus.VmNotAllowed => StatusCode(StatusCodes.Status403Forbidden, result),
                _ => Ok(result)
            };
        }

        /// <summary>
        /// Generates an offline activation request (.req) for use on an air-gapped machine.
        /// Returns the request as a binary file download.
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<IActionResult> CreateOfflineActivationRequest([FromBody] ActivateLicenseRequestDto dto, CancellationToken cancellationToken)
        {
            // A blank supplied key falls back to the stored one. The request is refused only when
            // both are blank.
            var licenseKey = ResolveLicenseKey(dto?.LicenseKey);
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                return BadRequest("LicenseKey is required (none supplied and none configured in appsettings).");
            }

            var result = await _licensing.CreateOfflineActivationRequestAsync(new ActivationRequest
            {
                LicenseKey = licenseKey,
                // Falls back to the appsettings ProductCode when no product key is supplied.
                ProductKey = ResolveProductKey(dto?.ProductKey)
            }, cancellationToken);

            // A Success without a file is treated as a failure and falls through to the 500
            // branch.
            if (result.Status != LicensingStatus.Success || result.RequestFile == null)
            {
                var message = result.Message ?? "Failed to generate the offline activation request.";
                return result.Status switch
                {
                    LicensingStatus.Invalid => BadRequest(message),
                    LicensingStatus.NotSupported => StatusCode(StatusCodes.Status501NotImplemented, message),
                    _ => StatusCode(StatusCodes.Status500InternalServerError, message)
                };
            }

            return File(result.RequestFile, "application/octet-stream", result.FileName ?? "offline_activation_request.req");
        }

        /// <summary>
        /// Completes offline activation using an activation response file (.res).
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<ActionResult<LicensingResult>> ActivateOffline(IFormFile responseFile, CancellationToken cancellationToken)
        {
            // Zero-length uploads are refused before the SDK sees them. Anything else is buffered
            // whole in memory.
            if (responseFile == null || responseFile.Length == 0)
            {
                return BadRequest("An offline activation response file is required.");
            }

            using var ms = new MemoryStream();
            await responseFile.CopyToAsync(ms, cancellationToken);

            var raw = await _licensing.ActivateOfflineAsync(new OfflineActivationResponse
            {
                ResponseFile = ms.ToArray()
            }, cancellationToken);

            // ApplyOfflineResultAsync refreshes the runtime state whether or not the activation
            // succeeded.
            var result = await ApplyOfflineResultAsync(raw, "offline activation", cancellationToken);
            return MapLicensingResult(result);
        }

        /// <summary>
        /// Accepts any offline response file (.res) and applies it: an activation response when no
        /// license is installed, otherwise an update. The update attempt falls back to an activation
        /// when the file happens to be an activation response.
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<ActionResult<LicensingResult>> ImportOfflineResponse(IFormFile responseFile, CancellationToken cancellationToken)
        {
            if (responseFile == null || responseFile.Length == 0)
            {
                return BadRequest("An offline response file is required.");
            }

            using var ms = new MemoryStream();
            await responseFile.CopyToAsync(ms, cancellationToken);
            var bytes = ms.ToArray();

            var kind = "offline activation";
            LicensingResult result;
            if (!await HasLocalLicenseAsync(cancellationToken))
            {
                // Nothing installed for this product on this machine, so a response file here can only
                // be an activation response.
                result = await _licensing.ActivateOfflineAsync(new OfflineActivationResponse
                {
                    ResponseFile = bytes
                }, cancellationToken);
            }
            else
            {
                kind = "offline update";
                result = await _licensing.RefreshOfflineAsync(new OfflineActivationResponse
                {
                    ResponseFile = bytes
                }, cancellationToken);

                // The fallback runs on any non-success of the update, because the same bytes may
                // be an activation response.
                if (result.Status != LicensingStatus.Success)
                {
                    _logger.LogInformation(
                        "Offline update did not apply ({Status}); retrying the same file as an activation response.",
                        result.Status);
                    var activation = await _licensing.ActivateOfflineAsync(new OfflineActivationResponse
                    {
                        ResponseFile = bytes
                    }, cancellationToken);
                    // If the activation attempt fails too, the update's result and the "offline
                    // update" kind are kept, so the reported failure is the update's.
                    if (activation.Status == LicensingStatus.Success)
                    {
                        result = activation;
                        kind = "offline activation";
                    }
                }
            }

            var applied = await ApplyOfflineResultAsync(result, kind, cancellationToken);
            return MapLicensingResult(applied);
        }

        /// <summary>
        /// Whether the SDK currently holds a license for this product — decides whether an imported
        /// offline response is an activation or an update. NotSupported resolves to false, so the
        /// file simply becomes an activation response.
        /// </summary>
        private async Task<bool> HasLocalLicenseAsync(CancellationToken cancellationToken)
        {
            try
            {
                var check = await _licensing.CheckAsync(false, cancellationToken);
                // Every other status, including Expired, Suspended and Error, counts as installed
                // and sends the import down the update path first.
                return check.Status is not LicensingStatus.NotActivated
                    and not LicensingStatus.NotFound
                    and not LicensingStatus.NotSupported;
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Could not determine whether a license is installed; treating the import as an activation.");
                return false;
            }
        }

        /// <summary>
        /// Shared tail for the offline flows: refresh the runtime state store, and on success
        /// sync the master capacity and propagate it to the assigned instances.
        /// </summary>
        private async Task<LicensingResult> ApplyOfflineResultAsync(LicensingResult result, string kind, CancellationToken cancellationToken)
        {
            // Runs before the success check, so a failed import also leaves the store showing the
            // SDK's current state.
            await RefreshRuntimeStateAsync(cancellationToken);

            if (result.Status == LicensingStatus.Success)
            {
                try
                {
                    // A sync or propagation failure is logged and swallowed. The SDK result is
                    // still returned as it came, so a successful import reports success even when
                    // the master was not updated.
                    var masterSync = await _masterSync.SyncMasterFromSnapshotAsync(result.License, cancellationToken);
                    // Over-allocation is flagged on the result instead of failing it.
                    if (masterSync.OverAllocatedMessage != null)
                    {
                        result.OverAllocated = true;
                        result.OverAllocatedMessage = masterSync.OverAllocatedMessage;
                    }

                    await _propagation.PropagateIfChangedAsync($"offline {kind}", cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to sync MasterLicense from LicenseSpring snapshot after {Kind}.", kind);
                }
            }

            return result;
        }

        /// <summary>
        /// Generates an offline deactivation request (.req) to return the license remotely.
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<IActionResult> CreateOfflineDeactivationRequest(CancellationToken cancellationToken)
        {
            var result = await _licensing.CreateOfflineDeactivationRequestAsync(cancellationToken);

            if (result.Status != LicensingStatus.Success || result.RequestFile == null)
            {
                var message = result.Message ?? "Failed to generate the offline deactivation request.";
                return result.Status switch
                {
                    LicensingStatus.NotActivated => NotFound(message),
                    LicensingStatus.NotSupported => StatusCode(StatusCodes.Status501NotImplemented, message),
                    _ => StatusCode(StatusCodes.Status500InternalServerError, message)
                };
            }

            // Propagation state and the last-good snapshot are dropped as soon as the request file
            // exists, before that file has been used anywhere.
            _propagation.Invalidate("offline deactivation");
            _lastGoodLicense.Clear("offline deactivation");

            // The built-in floor takes over only when a fresh check no longer reports Success. A
            // restore failure is logged inside, and the file is still returned.
            if (await LicenseIsGoneAsync(cancellationToken))
            {
                await RestoreBuiltInCapacityAsync("offline deactivation", cancellationToken);
            }

            return File(result.RequestFile, "application/octet-stream", result.FileName ?? "offline_deactivation_request.req");
        }

        /// <summary>
        /// Applies an offline update response (.res) to the installed license.
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<ActionResult<LicensingResult>> RefreshOffline(IFormFile responseFile, CancellationToken cancellationToken)
        {
            if (responseFile == null || responseFile.Length == 0)
            {
                return BadRequest("An offline update response file is required.");
            }

            using var ms = new MemoryStream();
            await responseFile.CopyToAsync(ms, cancellationToken);

            var raw = await _licensing.RefreshOfflineAsync(new OfflineActivationResponse
            {
                ResponseFile = ms.ToArray()
            }, cancellationToken);

            var result = await ApplyOfflineResultAsync(raw, "offline refresh", cancellationToken);
            return MapLicensingResult(result);
        }

        /// <summary>
        /// Returns the current device's LicenseSpring hardware id.
        /// </summary>
        [HttpGet]
        [Authorize]
        public ActionResult<HardwareIdDto> HardwareId()
        {
            return Ok(new HardwareIdDto { HardwareId = _licensing.HardwareId });
        }

        /// <summary>
        /// Returns the device facts the license notice shows: the hardware id, the device id
        /// algorithm and the virtual-machine detection state and policy.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public ActionResult<DeviceInfoDto> DeviceInfo()
        {
            var info = _licensing.GetDeviceInfo();
            return Ok(new DeviceInfoDto
            {
                HardwareId = info.HardwareId,
                DeviceIdAlgorithm = info.DeviceIdAlgorithm,
                VmDetectionEnabled = info.VmDetectionEnabled,
                IsVirtualMachine = info.IsVirtualMachine,
                HypervisorName = info.HypervisorName,
                ConfiguredVmPolicy = info.ConfiguredVmPolicy.ToString()
            });
        }

        /// <summary>
        /// Re-links the device to its existing LicenseSpring activation and, on success, syncs the
        /// master capacity and propagates it.
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<ActionResult<LicensingResult>> Relink(
            [FromBody] RelinkLicenseRequestDto dto,
            CancellationToken cancellationToken)
        {
            var result = await _licensing.RelinkAsync(
                dto?.DeviceIdAlgorithm, dto?.UserPassword, cancellationToken);

            // Refreshed before the success check, so a failed re-link also updates the store.
            await RefreshRuntimeStateAsync(cancellationToken);

            if (result.Status == LicensingStatus.Success)
            {
                try
                {
                    // A relink returns a fresh snapshot - same uses as a Check, so the same
                    // handling belongs here.
                    await _masterSync.SyncMasterFromSnapshotAsync(result.License, cancellationToken);
                    // Unlike Activate, an over-allocation message from the sync is not copied onto
                    // this result.
                    await _propagation.PropagateIfChangedAsync("re-link", cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to sync MasterLicense after re-link.");
                }
            }

            return MapLicensingResult(result);
        }

        /// <summary>
        /// Air-gap flow: the settings the UI needs to start an air-gap activation - the policy id,
        /// the bundled policy files and the default one, whether an air-gap public key is configured,
        /// the confirmation code length and the support address.
        /// </summary>
        [HttpGet]
        [Authorize]
        public ActionResult<AirGapSettingsDto> AirGapSettings()
        {
            var options = _licenseSpringOptions.Value;

            // The product whose code matches the effective product code, else the first configured one.
            var product = _licensingOptions.Value.Products
                .FirstOrDefault(p => string.Equals(p.ProductCode, options.EffectiveProductCode, StringComparison.OrdinalIgnoreCase))
                ?? _licensingOptions.Value.Products.FirstOrDefault();

            var policyDirectory = AirGapPolicyResolver.ResolvePolicyDirectory(options.AirGapPolicyPath);

            // What is on disk, not what is configured.
            var bundled = AirGapPolicyResolver.EnumeratePolicyFiles(policyDirectory);
            // Only file names, never paths, go to the UI. The saved choice is matched against them
            // case-insensitively.
            var bundledNames = bundled
                .Select(Path.GetFileName)
                .Where(n => n != null)
                .Select(n => n!)
                .ToList();

            // The operator's own choice wins when it still matches a file that is there.
            var saved = _airGapSelection.PolicyFileName;
            var defaultFile = !string.IsNullOrWhiteSpace(saved)
                && bundledNames.Contains(saved!, StringComparer.OrdinalIgnoreCase)
                    ? saved
                    : Path.GetFileName(AirGapPolicyResolver.ResolveBundledPolicyFile(policyDirectory));

            // ConfirmationCodeLength is sent only when configured above zero; zero, negative or
            // unset gives null. The support address is trimmed, and a blank one becomes null.
            return Ok(new AirGapSettingsDto
            {
                PolicyId = _airGapSelection.PolicyId ?? AirGapPolicyResolver.ResolvePolicyId(product),
                BundledPolicyFiles = bundledNames,
                DefaultPolicyFile = defaultFile,
                HasAirGapPublicKey = !string.IsNullOrWhiteSpace(options.AirGapPublicKey),
                ConfirmationCodeLength = options.AirGapConfirmationCodeLength is > 0
                    ? options.AirGapConfirmationCodeLength
                    : null,
                SupportEmail = string.IsNullOrWhiteSpace(options.AirGapSupportEmail)
                    ? null
                    : options.AirGapSupportEmail.Trim()
            });
        }

        [HttpPost]
        [Authorize]
        public async Task<ActionResult<AirGapActivationCodeResult>> GenerateAirGapActivationCode([FromBody] AirGapActivationRequestDto dto, CancellationToken cancellationToken)
        {
            // dto is known to be non-null past this check, because a null dto makes
            // dto?.InitializationCode null.
            var licenseKey = ResolveLicenseKey(dto?.LicenseKey);
            if (string.IsNullOrWhiteSpace(licenseKey) || string.IsNullOrWhiteSpace(dto?.InitializationCode))
            {
                return BadRequest("LicenseKey (supplied or configured) and InitializationCode are required.");
            }

            var result = await _licensing.GenerateAirGapActivationCodeAsync(
                licenseKey, dto.InitializationCode, cancellationToken);

            return result.Status switch
            {
                LicensingStatus.Success => Ok(result),
                LicensingStatus.NotSupported => StatusCode(StatusCodes.Status501NotImplemented, result),
                LicensingStatus.Invalid => BadRequest(result),
                _ => StatusCode(StatusCodes.Status500InternalServerError, result)
            };
        }

        [HttpPost]
        [Authorize]
        public async Task<ActionResult<AirGapActivationCodeResult>> GenerateAirGapDeactivationCode([FromBody] AirGapDeactivationRequestDto dto, CancellationToken cancellationToken)
        {
            // dto is known to be non-null past this check, for the same reason.
            if (string.IsNullOrWhiteSpace(dto?.InitializationCode))
            {
                return BadRequest("InitializationCode is required.");
            }

            var result = await _licensing.GenerateAirGapDeactivationCodeAsync(dto.InitializationCode, cancellationToken);

            return result.Status switch
            {
                LicensingStatus.Success => Ok(result),
                LicensingStatus.NotSupported => StatusCode(StatusCodes.Status501NotImplemented, result),
                LicensingStatus.NotActivated => NotFound(result),
                LicensingStatus.Invalid => BadRequest(result),
                _ => StatusCode(StatusCodes.Status500InternalServerError, result)
            };
        }

        [HttpPost]
        [Authorize]
        public async Task<ActionResult<LicensingResult>> ConfirmAirGapDeactivation([FromBody] AirGapDeactivationRequestDto dto, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(dto?.ConfirmationCode))
            {
                return BadRequest("ConfirmationCode is required.");
            }

            var result = await _licensing.ConfirmAirGapDeactivationAsync(dto.ConfirmationCode, cancellationToken);
            // Invalidation and clearing happen only when the confirmation succeeded.
            if (result.Status == LicensingStatus.Success)
            {
                _propagation.Invalidate("air-gap deactivation");
                _lastGoodLicense.Clear("air-gap deactivation");
            }

            // This runs even when the confirmation failed. The floor is restored whenever the
            // licence no longer checks out, whatever this call returned.
            if (await LicenseIsGoneAsync(cancellationToken))
            {
                await RestoreBuiltInCapacityAsync("air-gap deactivation", cancellationToken);
            }

            return MapLicensingResult(result);
        }

        [HttpPost]
        [Authorize]
        public async Task<ActionResult<LicensingResult>> ConfirmAirGapActivation(
            [FromForm] string? licenseKey,
            [FromForm] string confirmationCode,
            [FromForm] uint? policyId,
            [FromForm] string? bundledPolicyFileName,
            IFormFile? policyFile,
            CancellationToken cancellationToken)
        {
            var resolvedKey = ResolveLicenseKey(licenseKey);
            if (string.IsNullOrWhiteSpace(resolvedKey) || string.IsNullOrWhiteSpace(confirmationCode))
            {
                return BadRequest("licenseKey (supplied or configured) and confirmationCode are required.");
            }

            // The confirmation code may carry an entitlement override appended to its end. Split it back
            // out before it reaches the SDK, which would otherwise reject the whole thing.
            var parts = EntitlementOverrideCode.TrySplit(confirmationCode, out var stripped, out var entitlementOverride);
            if (parts != OverrideCodeError.None)
            {
                // Say why, so a mangled transcription can be told apart from an override that does
                // not verify.
                return BadRequest("The characters after the confirmation code are not a valid entitlement override: "
                    + EntitlementOverrideCode.Describe(parts) + ".");
            }

            if (entitlementOverride != null)
            {
                _logger.LogInformation("Air-gap confirmation carries an entitlement override: {Items}.",
                    entitlementOverride.Describe());
            }

            // From here the SDK sees only the code without the override. The parsed override
            // travels separately into the master sync.
            confirmationCode = stripped;

            // Optional policy file, passed on as bytes; it is never written to disk here.
            byte[]? policyFileBytes = null;
            if (policyFile != null && policyFile.Length > 0)
            {
                // Path.GetFileName drops any directory part of the client-supplied name. The
                // extension check looks at that name, not at the file's content.
                var fileName = Path.GetFileName(policyFile.FileName);
                if (!string.Equals(Path.GetExtension(fileName), PolicyFileExtension, StringComparison.OrdinalIgnoreCase))
                {
                    return BadRequest($"The policy file must be a {PolicyFileExtension} file.");
                }

                // Length is checked before copying, so at most 262,144 bytes (256 * 1024) are ever
                // buffered. The message divides by 1024 and reads 256 KB.
                if (policyFile.Length > MaxPolicyFileBytes)
                {
                    return BadRequest($"The policy file must be smaller than {MaxPolicyFileBytes / 1024} KB.");
                }

                using var ms = new MemoryStream();
                await policyFile.CopyToAsync(ms, cancellationToken);
                policyFileBytes = ms.ToArray();
            }

            // A missing policyId is sent as 0. PolicyFileName is the name exactly as the client
            // sent it, not the one reduced by GetFileName above.
            var result = await _licensing.ConfirmAirGapActivationAsync(new AirGapConfirmation
            {
                LicenseKey = resolvedKey,
                ConfirmationCode = confirmationCode,
                PolicyId = policyId ?? 0,
                PolicyFile = policyFileBytes,
                PolicyFileName = policyFile?.FileName,
                BundledPolicyFileName = bundledPolicyFileName
            }, cancellationToken);

            await RefreshRuntimeStateAsync(cancellationToken);

            // Only a successful confirmation saves the policy selection, so a failed attempt never
            // overwrites the operator's earlier choice.
            if (result.Status == LicensingStatus.Success)
            {
                // Remember the chosen policy selection so this form's next render uses the same choice.
                _airGapSelection.Save(policyId, bundledPolicyFileName);

                try
                {
                    // A successful confirmation here is the same "we applied a fresh license" moment as
                    // a Check, so the master-level sync belongs here too.
                    var confirmSync = await _masterSync.SyncMasterFromSnapshotAsync(result.License, cancellationToken, entitlementOverride);
                    if (confirmSync.OverAllocatedMessage != null)
                    {
                        result.OverAllocated = true;
                        result.OverAllocatedMessage = confirmSync.OverAllocatedMessage;
                    }

                    await _propagation.PropagateIfChangedAsync("air-gap activation", cancellationToken);

                    if (entitlementOverride != null)
                    {
                        // The result is rebuilt only after sync and propagation succeed, so a
                        // failed sync leaves the SDK's message without the override note. A null
                        // Message leaves a leading space that Trim removes, so " Entitlement
                        // override applied: …" becomes "Entitlement override applied: …".
                        result = LicensingResult.Success(result.License,
                            (result.Message + " Entitlement override applied: " + entitlementOverride.Describe() + ".").Trim());
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to sync MasterLicense from LicenseSpring snapshot after air-gap activation.");
                }
            }

            return MapLicensingResult(result);
        }

        /// <summary>
        /// Activates the device with LicenseSpring and, on success, syncs the returned snapshot into
        /// the master licence and propagates it.
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<ActionResult<LicensingResult>> Activate([FromBody] ActivateLicenseRequestDto dto, CancellationToken cancellationToken)
        {
            var licenseKey = ResolveLicenseKey(dto?.LicenseKey);
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                return BadRequest("LicenseKey is required (none supplied and none configured in appsettings).");
            }

            var result = await _licensing.ActivateAsync(new ActivationRequest
            {
                LicenseKey = licenseKey,
                // Falls back to the appsettings ProductCode when no product key is supplied.
                ProductKey = ResolveProductKey(dto?.ProductKey)
            }, cancellationToken);

            // The store is refreshed after every attempt, failed or not.
            await RefreshRuntimeStateAsync(cancellationToken);

            if (result.Status == LicensingStatus.Success)
            {
                // Sync the activation's snapshot into MasterLicense immediately instead of waiting
                // for the background validation refresh.
                try
                {
                    var activationSync =
                        await _masterSync.SyncMasterFromSnapshotAsync(result.License, cancellationToken);

                    if (activationSync.OverAllocatedMessage != null)
                    {
                        result.OverAllocated = true;
                        result.OverAllocatedMessage = activationSync.OverAllocatedMessage;
                    }

                    await _propagation.PropagateIfChangedAsync("activation", cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to sync MasterLicense from LicenseSpring snapshot after activation.");
                }
            }

            return MapLicensingResult(result);
        }

        /// <summary>
        /// Returns the configured license key (masked by default) so a saved key can be shown to and
        /// re-used by the user.
        /// </summary>
        [HttpGet]
        [Authorize]
        public ActionResult<ConfiguredLicenseKeyDto> ConfiguredLicenseKey(bool reveal = false)
        {
            return Ok(BuildConfiguredLicenseKeyDto(reveal));
        }

        /// <summary>
        /// Saves (or, with a blank value, clears) a license key and product key as operator-managed,
        /// overriding what appsettings.json holds.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult<ConfiguredLicenseKeyDto> SetLicenseKey([FromBody] ActivateLicenseRequestDto dto)
        {
            _licenseKeyStore.Set(dto?.LicenseKey);
            _licenseKeyStore.SetProductKey(dto?.ProductKey);
            return Ok(BuildConfiguredLicenseKeyDto(reveal: false));
        }

        /// <summary>
        /// Key is filled only when reveal is requested and a key exists. ProductKey goes through
        /// the same fallback chain as activation, so it can show the appsettings ProductCode.
        /// </summary>
        private ConfiguredLicenseKeyDto BuildConfiguredLicenseKeyDto(bool reveal)
        {
            var key = _licenseKeyStore.Current;
            var hasKey = !string.IsNullOrWhiteSpace(key);
            var product = ResolveProductKey(supplied: null);

            return new ConfiguredLicenseKeyDto
            {
                HasKey = hasKey,
                MaskedKey = hasKey ? MaskKey(key!) : null,
                Key = hasKey && reveal ? key : null,
                // Falls back to the appsettings ProductCode when none is operator-managed.
                ProductKey = string.IsNullOrWhiteSpace(product) ? null : product
            };
        }

        /// <summary>
        /// The mask is always eight bullets whatever the key length, so it does not give the length
        /// away. "ABCD-EFGH-1234" shows as ••••••••1234. A key of four characters or fewer is shown
        /// whole after the bullets.
        /// </summary>
        private static string MaskKey(string key)
        {
            var tail = key.Length <= 4 ? key : key[^4..];
            return "••••••••" + tail;
        }

        /// <summary>
        /// Uses a supplied license key when present, otherwise falls back to the configured
        /// operator-managed key. Returns null when nothing is available.
        /// </summary>
        private string? ResolveLicenseKey(string? supplied)
        {
            // A supplied value that is only whitespace counts as not supplied.
            return string.IsNullOrWhiteSpace(supplied) ? _licenseKeyStore.Current : supplied;
        }

        /// <summary>
        /// Uses a supplied product key when present, otherwise falls back to the configured
        /// operator-managed product key, then the appsettings ProductCode.
        /// </summary>
        private string? ResolveProductKey(string? supplied)
        {
            // Three levels: the supplied key, then the stored one, then the appsettings
            // EffectiveProductCode. Each blank value falls through to the next.
            if (!string.IsNullOrWhiteSpace(supplied)) return supplied;
            var stored = _licenseKeyStore.CurrentProductKey;
            if (!string.IsNullOrWhiteSpace(stored)) return stored;
            return _licenseSpringOptions.Value.EffectiveProductCode;
        }

        [HttpPost]
        [Authorize]
        public async Task<ActionResult<LicensingResult>> Deactivate(bool removeLocalData = false, CancellationToken cancellationToken = default)
        {
            var result = await _licensing.DeactivateAsync(removeLocalData, cancellationToken);
            // Invalidation and clearing happen only when the deactivation succeeded.
            if (result.Status == LicensingStatus.Success)
            {
                _propagation.Invalidate("deactivation");
                _lastGoodLicense.Clear("deactivation");
            }

            // Checked whatever the deactivation returned. The floor is restored whenever the
            // licence no longer checks out.
            if (await LicenseIsGoneAsync(cancellationToken))
            {
                await RestoreBuiltInCapacityAsync("deactivation", cancellationToken);
            }

            return MapLicensingResult(result);
        }

        /// <summary>
        /// Best-effort: a failed check is logged and the store keeps its previous state, so the
        /// caller still returns its own result.
        /// </summary>
        private async Task RefreshRuntimeStateAsync(CancellationToken cancellationToken)
        {
            try
            {
                var check = await _licensing.CheckAsync(forceOnline: false, cancellationToken);
                _licensingStateStore.Update(_licensing, check, DateTimeOffset.UtcNow);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to refresh licensing runtime state after an operation.");
            }
        }

        /// <summary>
        /// Checks the license (online when requested) and updates the runtime state store.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<LicensingResult>> Check(bool forceOnline = false, CancellationToken cancellationToken = default)
        {
            // The store is updated with every result, failures included.
            var result = await _licensing.CheckAsync(forceOnline, cancellationToken);
            _licensingStateStore.Update(_licensing, result, DateTimeOffset.UtcNow);
            return MapLicensingResult(result);
        }

        /// <summary>
        /// Evaluates whether the local license entitles the client to use the specified
        /// feature.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<FeatureCheckResult>> CheckFeature(string featureCode, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(featureCode))
            {
                return BadRequest("featureCode is required.");
            }

            var result = await _licensing.CheckFeatureAsync(featureCode, cancellationToken);
            return Ok(result);
        }

        /// <summary>
        /// Deactivates and then activates again with the stored license key.
        /// <para>
        /// A deactivation that does not succeed is logged and the activation is attempted anyway. When
        /// the activation fails, the device is left unlicensed and the result says so.
        /// </para>
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<ActionResult<LicensingResult>> ReactivateLicense(CancellationToken cancellationToken = default)
        {
            var key = _licenseKeyStore.Current;
            if (string.IsNullOrWhiteSpace(key))
            {
                return BadRequest("No license key is configured; set one before reactivating.");
            }

            var deactivate = await _licensing.DeactivateAsync(removeLocalData: false, cancellationToken);
            if (deactivate.Status != LicensingStatus.Success)
            {
                _logger.LogWarning(
                    "Reactivation could not deactivate first ({Status}: {Message}); attempting the activation anyway.",
                    deactivate.Status, deactivate.Message);
            }

            var result = await _licensing.ActivateAsync(new ActivationRequest
            {
                LicenseKey = key,
                ProductKey = _licenseKeyStore.CurrentProductKey
            }, cancellationToken);

            // The store is updated before the outcome is inspected, so it reflects the state after
            // both steps, whichever way they went.
            _licensingStateStore.Update(_licensing, await _licensing.CheckAsync(forceOnline: false, cancellationToken), DateTimeOffset.UtcNow);

            if (result.Status != LicensingStatus.Success)
            {
                _logger.LogError(
                    "Reactivation failed after the license was deactivated ({Status}: {Message}); this device is now unlicensed.",
                    result.Status, result.Message);
                // On failure the device has lost its activation, so the last-good snapshot and
                // propagation state are dropped before returning.
                _lastGoodLicense.Clear("failed reactivation");
                _propagation.Invalidate("failed reactivation");

                // The SDK's message is extended so the caller learns that the earlier deactivation
                // left the device unlicensed.
                return MapLicensingResult(LicensingResult.Failure(result.Status,
                    result.Message + " The license was deactivated first, so this device is now unlicensed — activate it again from the Activation card."));
            }

            try
            {
                var reactivationSync = await _masterSync.SyncMasterFromSnapshotAsync(result.License, cancellationToken);
                if (reactivationSync.OverAllocatedMessage != null)
                {
                    result.OverAllocated = true;
                    result.OverAllocatedMessage = reactivationSync.OverAllocatedMessage;
                }

                // The fresh activation may differ from the last-good snapshot, so invalidate before
                // propagating.
                _propagation.Invalidate("reactivation");
                await _propagation.PropagateIfChangedAsync("reactivation", cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to sync MasterLicense after reactivation.");
            }

            return MapLicensingResult(result);
        }

        /// <summary>
        /// The current license propagation state - the API behind the licensing screen's fetch and
        /// push indicators.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public ActionResult<LicensePropagationState> Propagation()
        {
            return Ok(_propagation.Current);
        }

        /// <summary>
        /// Queues a push of the stored license out to the instances now, rather than waiting for the
        /// set of assignments to change.
        /// </summary>
        [HttpPost]
        [Authorize]
        public ActionResult<LicensePropagationState> Repropagate()
        {
            // Returns the state right after queuing; the push itself runs later.
            return Ok(_propagation.QueuePropagation("manual re-push"));
        }

        /// <summary>
        /// Returns the runtime licensing state together with the per-instance allocation. A failed
        /// allocation evaluation is logged and the state is returned without it.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public async Task<ActionResult<LicensingRuntimeState>> Status(CancellationToken cancellationToken = default)
        {
            // Starts from the cached state. When evaluation fails, the cached state is returned
            // with whatever Allocation it already held.
            var runtimeState = _licensingStateStore.Current;

            try
            {
                // with makes a copy, so adding the allocation never changes the state held in the
                // store.
                runtimeState = runtimeState with
                {
                    Allocation = await _licenseAllocation.EvaluateAsync(cancellationToken)
                };
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to evaluate per-instance allocation for the licensing status.");
            }

            return Ok(runtimeState);
        }

        /// <summary>
        /// Returns the per-instance allocation summary and local enforcement decisions.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public async Task<ActionResult<LicenseAllocationState>> Allocation(CancellationToken cancellationToken = default)
        {
            var allocation = await _licenseAllocation.EvaluateAsync(cancellationToken);
            return Ok(allocation);
        }

        /// <summary>
        /// Forces an online check with LicenseSpring, updates the runtime state and returns it. When
        /// the check calls for it, the master licence is synced and propagated.
        /// </summary>
        [HttpPost]
        [Authorize]
        public async Task<ActionResult<LicensingRuntimeState>> RefreshStatus(CancellationToken cancellationToken = default)
        {
            // Forced online, unlike the local checks used elsewhere in this controller.
            var check = await _licensing.CheckAsync(forceOnline: true, cancellationToken);
            var runtimeState = _licensingStateStore.Update(_licensing, check, DateTimeOffset.UtcNow);
            // The same gate the background service uses decides whether to sync, so a manual
            // refresh and a scheduled one treat a given result alike. The returned state is the
            // one built before any sync.
            if (LicensingBackgroundService.ShouldSyncAndPropagate(check))
            {
                try
                {
                    await _masterSync.SyncMasterFromSnapshotAsync(check.License, cancellationToken);
                    await _propagation.PropagateIfChangedAsync("manual refresh", cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to sync MasterLicense from LicenseSpring snapshot during refresh.");
                }
            }

            return Ok(runtimeState);
        }
    }
}
