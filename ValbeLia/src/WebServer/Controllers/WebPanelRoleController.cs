/*
 * Serves the HTTP API for web panel roles. It lists roles by core junction, by configuration or by
 * Intramesh cluster, returns one role's details, and edits its media, RMK, encryption and video
 * settings. It also creates, renames, duplicates and deletes roles, and replaces their party line
 * and user assignments and forced pins. A role's scope comes from which keys it holds: a junction
 * id makes it core-scoped; no junction with a cluster id makes it global to that cluster; neither
 * makes it configuration-wide. Every write except Create saves through the shared AppDbContext
 * first and then calls SyncWebPanelUsersToAllInstancesNow, so the push runs only after the change
 * is stored. Create makes only core-scoped or cluster-scoped roles; configuration-wide roles are
 * listed and edited here but never created.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;
using ValbeLia.Services.PanelUsers;
using ValbeLia.Seeding;
using ValbeLia.Services.WebPanel;
using ValbeLia.WebServer.DataTransferObjects;
using System.Text.Json;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The route template turns each action's method name into a path segment, so a request reaches
    /// GetItems at api/WebPanelRole/GetItems/5, where 5 is the junction id.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class WebPanelRoleController : ControllerBase
    {
        /// <summary>
        /// The context is the one store every action reads and writes; the logger records each
        /// change, and the gRPC worker pushes role and user state to the instances after every
        /// stored change except a create.
        /// </summary>
        private AppDbContext _context;
        private ILogger<WebPanelRoleController> _logger;
        private GrpcWorker _grpcWorker;

        public WebPanelRoleController(AppDbContext context, ILogger<WebPanelRoleController> logger, GrpcWorker grpcWorker)
        {
            _context = context;
            _logger = logger;
            _grpcWorker = grpcWorker;
        }

        /// <summary>
        /// Scope flags are derived from the foreign keys rather than stored. IsConfigurationWide
        /// tests only the junction key, so it is true for cluster-scoped roles too.
        /// IntrameshClusterId is reported only when no junction is set. For example, a role with
        /// junction null and cluster 2 gives IsConfigurationWide true and IntrameshClusterId 2,
        /// while a role on junction 8 gives IntrameshClusterId null even if its cluster key were
        /// set.
        /// </summary>
        private static WebPanelRoleDto ToDto(WebPanelRoleModel r) => new()
        {
            Id = r.Id,
            Name = r.Name,
            IsAdmin = r.IsAdmin,
            IsConfigurationWide = r.AtherInstanceAudioNetworkConfigurationModelId == null,
            IsGlobal = PanelUserScope.IsGlobal(r),
            IntrameshClusterId = r.AtherInstanceAudioNetworkConfigurationModelId == null
                ? r.IntrameshClusterModelId : null
        };

        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{junctionId}")]
        public async Task<ActionResult<IEnumerable<WebPanelRoleDto>>> GetItems(long junctionId)
        {
            // The route id is a junction (core-in-configuration) id, not a role id, and it is
            // first resolved to the configuration that junction belongs to.
            var configId = await _context.AtherInstanceAudioNetworkConfiguration
                .Where(j => j.Id == junctionId)
                .Select(j => j.AudioNetworkConfigurationModelId)
                .FirstOrDefaultAsync();
            // A configuration id of 0 counts as no match, so an unknown junction returns an empty
            // list instead of a 404. In the query below, false sorts before true, so rows without
            // a junction come first, then admin roles, then names in order.
            if (configId == 0)
                return Ok(Array.Empty<WebPanelRoleDto>());
            // Roles on this core, plus the configuration-wide ones, which every core
            // shares. Cluster-scoped roles aren't saved on a core at all.
            var roles = await _context.WebPanelRole
                .Where(r => r.AtherInstanceAudioNetworkConfigurationModelId == junctionId
                    || r.AtherInstanceAudioNetworkConfigurationModelId == null
                        && r.AudioNetworkConfigurationModelId == configId)
                .OrderBy(r => r.AtherInstanceAudioNetworkConfigurationModelId != null)
                .ThenBy(r => !r.IsAdmin)
                .ThenBy(r => r.Name)
                .ToListAsync();
            return Ok(roles.Select(ToDto));
        }

        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{configId:long}")]
        public async Task<ActionResult<IEnumerable<WebPanelRoleDto>>> GetConfigurationRoles(long configId)
        {
            // Only roles with neither a junction nor a cluster are returned, so this lists the
            // configuration-wide roles alone; OrderByDescending on IsAdmin puts admin roles first,
            // then orders by name.
            var roles = await _context.WebPanelRole
                .Where(r => r.AudioNetworkConfigurationModelId == configId
                    && r.AtherInstanceAudioNetworkConfigurationModelId == null
                    && r.IntrameshClusterModelId == null)
                .OrderByDescending(r => r.IsAdmin)
                .ThenBy(r => r.Name)
                .ToListAsync();
            return Ok(roles.Select(ToDto));
        }

        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{clusterId:long}")]
        public async Task<ActionResult<IEnumerable<WebPanelRoleDto>>> GetClusterRoles(long clusterId)
        {
            // Roles that exist in every core that is, or becomes, part of the cluster.
            var roles = await _context.WebPanelRole
                .Where(r => r.IntrameshClusterModelId == clusterId)
                .OrderByDescending(r => r.IsAdmin)
                .ThenBy(r => r.Name)
                .ToListAsync();
            // No check is made that the cluster exists, so an unknown cluster id simply yields an
            // empty list.
            return Ok(roles.Select(ToDto));
        }

        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{id}")]
        public async Task<ActionResult<WebPanelRoleDetailDto>> GetItem(long id)
        {
            // FindAsync looks the role up by primary key, and a missing role returns 404 before
            // any of the related tables are queried.
            var role = await _context.WebPanelRole.FindAsync(id);
            if (role == null)
                return NotFound("Role not found");

            // Members are projected through the link row to the global PanelUser id. UserId is
            // therefore the account id, not the ConfigurationPanelUser link that the membership
            // row actually references.
            var members = await _context.WebPanelUserRole
                .Where(ur => ur.WebPanelRoleId == id)
                .Select(ur => new WebPanelRoleMemberDto
                {
                    UserId = ur.ConfigurationPanelUser.PanelUserId,
                    IsForced = ur.IsForced,
                    IsDefault = ur.IsDefault
                })
                .ToListAsync();
            // The assigned party lines come back in database order, while the RMK lines below are
            // sorted by id and the RMK users by their row id.
            var partyLineIds = await _context.WebPanelRolePartyLine
                .Where(rpl => rpl.WebPanelRoleId == id)
                .Select(rpl => rpl.PartyLineModelId)
                .ToListAsync();

            var rmkLineIds = await _context.WebPanelRoleRmkPartyLine
                .Where(x => x.WebPanelRoleId == id).Select(x => x.PartyLineModelId)
                .OrderBy(x => x).ToListAsync();
            List<Guid> rmkUserIds = await _context.WebPanelRoleRmkUser
                .Where(x => x.WebPanelRoleId == id).OrderBy(x => x.Id)
                .Select(x => x.PanelUserId).ToListAsync();

            // The stored JSON columns are parsed on the way out. Video sources come from
            // VideoSourcesJson, which SetRoleVideo leaves null when the role has no sources. The
            // audio and video profiles come from their own JSON columns, and SetRoleMedia logs a
            // null profile as inherited.
            return Ok(new WebPanelRoleDetailDto
            {
                Id = role.Id,
                Name = role.Name,
                IsAdmin = role.IsAdmin,
                Members = members,
                PartyLineIds = partyLineIds,
                Video = new WebPanelRoleVideoDto
                {
                    AllowCameraShare = role.AllowCameraShare,
                    MaxVideoWindows = role.MaxVideoWindows,
                    MaxVideoKbps = role.MaxVideoKbps,
                    Sources = WebPanelSyncScope.ReadVideoSources(role.VideoSourcesJson),
                },
                PanelEncryption = role.PanelEncryption,
                Rmk = new WebPanelRoleRmkDto
                {
                    Permission = role.RmkPermission,
                    PartyLineIds = rmkLineIds,
                    PanelUserIds = rmkUserIds
                },
                Media = new PanelMediaProfileDto
                {
                    Audio = PanelMediaProfiles.Read<PanelAudioProfileDto>(role.AudioProfileJson),
                    Video = PanelMediaProfiles.Read<PanelVideoProfileDto>(role.VideoProfileJson)
                }
            });
        }

        /// <summary>
        /// Replaces both media profiles in one request, so sending only Audio sets Video from a
        /// null value.
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut("{roleId:long}")]
        public async Task<IActionResult> SetRoleMedia(long roleId,
            [FromBody] PanelMediaProfileDto dto)
        {
            if (dto == null)
                return BadRequest("Invalid request");
            // PanelMediaProfiles.Problem returns an error text or null. It runs before the role
            // lookup, so a malformed body is rejected with 400 even when the role id does not
            // exist.
            var problem = PanelMediaProfiles.Problem(dto);
            if (problem != null)
                return BadRequest(problem);

            var role = await _context.WebPanelRole.FindAsync(roleId);
            if (role == null)
                return NotFound("Role not found");

            // Both profiles are written back together through PanelMediaProfiles.Write, and the
            // log records a null side as inherited and a present side as own.
            role.AudioProfileJson = PanelMediaProfiles.Write(dto.Audio);
            role.VideoProfileJson = PanelMediaProfiles.Write(dto.Video);
            await _context.SaveChangesAsync();
            _logger.LogInformation("Set the audio ({Audio}) and video ({Video}) settings of web panel role '{Name}'",
                dto.Audio == null ? "inherited" : "own",
                dto.Video == null ? "inherited" : "own",
                role.Name);
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
            return Ok();
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut("{roleId:long}")]
        public async Task<IActionResult> SetRoleRmk(long roleId,
            [FromBody] WebPanelRoleRmkDto dto)
        {
            if (dto == null)
                return BadRequest("Invalid request");
            var role = await _context.WebPanelRole.FindAsync(roleId);
            if (role == null)
                return NotFound("Role not found");

            // Null lists count as empty and duplicates are dropped before validation. The same
            // cleaned lists go to ValidateAsync and SaveAsync, and the logged counts are distinct
            // ids. For example, lines [3, 3, 7] become [3, 7] and are logged as 2 party lines.
            var lines = (dto.PartyLineIds ?? new List<long>()).Distinct().ToList();
            var users = (dto.PanelUserIds ?? new List<Guid>()).Distinct().ToList();
            // RoleRmkScope checks the permission, lines and users against the role and returns an
            // error text or null; nothing is saved unless it returns null.
            var problem = await RoleRmkScope.ValidateAsync(_context, role, dto.Permission, lines, users);
            if (problem != null)
                return BadRequest(problem);

            await RoleRmkScope.SaveAsync(_context, role, dto.Permission, lines, users);
            _logger.LogInformation("Set RMK for web panel role '{Name}' to {Permission}: {Lines} party line(s), {Users} user(s)",
                role.Name, role.RmkPermission, lines.Count, users.Count);
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
            return Ok();
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<IActionResult> SetRoleSecurity([FromBody] WebPanelRoleSecurityUpdateDto dto)
        {
            if (dto == null)
                return BadRequest("Invalid request");
            // JSON can bind any integer to an enum property, so Enum.IsDefined rejects numbers
            // that name no PanelEncryption member before the role is touched.
            if (!Enum.IsDefined(dto.PanelEncryption))
                return BadRequest("That encryption setting isn't valid");

            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            if (role == null)
                return NotFound("Role not found");

            role.PanelEncryption = dto.PanelEncryption;
            await _context.SaveChangesAsync();
            _logger.LogInformation("Set ML-KEM for web panel role '{Name}' to {Encryption}",
                role.Name, role.PanelEncryption);
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
            return Ok();
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<IActionResult> SetRoleVideo([FromBody] WebPanelRoleVideoUpdateDto dto)
        {
            // A missing body and a body without a Video section are both rejected with the same
            // 400.
            if (dto?.Video == null)
                return BadRequest("Invalid request");
            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            if (role == null)
                return NotFound("Role not found");

            // Every check below runs before any role field is assigned. A request that fails at
            // any source therefore leaves the stored role entirely unchanged.
            var video = dto.Video;
            // Zero means the default, so only an explicit figure gets checked.
            if (video.MaxVideoWindows is < 0 or > 16)
                return BadRequest("Choose up to 16 video windows, or 0 for the default of 4.");
            // Zero passes as the default, and any other bitrate must fall within 100–20000. For
            // example, 50 is rejected, while 0, 100 and 20000 are accepted.
            if (video.MaxVideoKbps != 0 &&
                video.MaxVideoKbps is < 100 or > 20000)
                return BadRequest("Choose a bitrate from 100 to 20000 kbit/s, or 0 for the default of 1500.");

            // The cap of 20 applies to the raw list before duplicates are dropped, so 21 entries
            // are rejected even if only 10 of them are distinct.
            if (video.Sources.Count > 20)
                return BadRequest("A role can show up to 20 video sources.");
            // Validate and normalise as we go, so what's stored is what a viewer will
            // be able to ask for.
            var sources = new List<WebPanelRoleVideoSourceDto>();
            foreach (var source in video.Sources)
            {
                // The kind is matched without regard to case, and the spelling from
                // VideoSourceKinds is what gets stored, so differently cased requests normalise to
                // one stored form.
                var kind = WebPanelSyncScope.VideoSourceKinds
                    .FirstOrDefault(k => string.Equals(k, source.Kind, StringComparison.OrdinalIgnoreCase));
                if (kind == null)
                    return BadRequest(
                        "A role can show webcams, video inbound streams and video files.");
                // Session ids must fit an unsigned 32-bit value and cannot be zero: 1 through
                // uint.MaxValue pass, and 0, negatives and larger values are rejected.
                if (source.SessionId is <= 0 or > uint.MaxValue)
                    return BadRequest("Choose the video to show.");

                // Duplicates are matched on the normalised kind plus session id, and the first
                // occurrence wins. A repeat is skipped before its label is checked, so an
                // over-long label on a duplicate is ignored rather than rejected.
                var exists = sources.Any(s => s.Kind == kind && s.SessionId == source.SessionId);
                if (exists)
                    continue;

                // A null label is treated as empty and then trimmed. Only the trimmed length
                // counts against the 100 limit, and a blank label is stored as null.
                var label = (source.Label ?? string.Empty).Trim();
                if (label.Length > 100)
                    return BadRequest("Video labels are at most 100 characters.");
                sources.Add(new WebPanelRoleVideoSourceDto
                {
                    Kind = kind,
                    SessionId = source.SessionId,
                    Label = label.Length == 0 ? null : label
                });
            }

            role.AllowCameraShare = video.AllowCameraShare;
            role.MaxVideoWindows = video.MaxVideoWindows;
            role.MaxVideoKbps = video.MaxVideoKbps;
            // An empty source list is stored as null rather than as an empty JSON array, which is
            // the value GetItem passes to ReadVideoSources for a role without sources.
            role.VideoSourcesJson = sources.Count == 0
                ? null : JsonSerializer.Serialize(sources);
            await _context.SaveChangesAsync();
            _logger.LogInformation("Set video for web panel role '{Name}': camera sharing {Share}, {Count} source(s)",
                role.Name, role.AllowCameraShare, sources.Count);
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
            return Ok();
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<WebPanelRoleDto>> Create([FromBody] WebPanelRoleCreateDto dto)
        {
            if (dto == null)
                return BadRequest("Invalid request");

            // The name is trimmed once and that form is used both for the uniqueness check and for
            // the stored role.
            var name = dto.Name.Trim();
            WebPanelRoleModel role;

            // When the request carries a junction id, that branch wins even if a configuration id
            // is also present, and the role becomes core-scoped with its configuration copied from
            // the junction.
            if (dto.QuameniaInstanceAudioNetworkConfigurationModelId is long junctionId)
            {
                var junction = await _context.AtherInstanceAudioNetworkConfiguration.FirstOrDefaultAsync(j => j.Id == junctionId);
                if (junction == null)
                    return BadRequest("This core isn't in the configuration");

                // On a core, names must be unique only among roles with the same junction id.
                var taken = await _context.WebPanelRole.AnyAsync(r =>
                    r.AtherInstanceAudioNetworkConfigurationModelId == junctionId && r.Name == name);
                if (taken)
                    return BadRequest("A role with this name already exists on this core");

                role = new WebPanelRoleModel
                {
                    AudioNetworkConfigurationModelId = junction.AudioNetworkConfigurationModelId,
                    AtherInstanceAudioNetworkConfigurationModelId = junctionId,
                    Name = name
                };
            }
            else if (dto.AudioNetworkConfigurationModelId is long configId)
            {
                // A global role: it spans every core of one Intramesh cluster.
                var config = await _context.AudioNetworkConfiguration.FindAsync(configId);
                if (config == null)
                    return BadRequest("The configuration doesn't exist");
                // The cluster ids are read first so that a chosen cluster can be checked against
                // them and a lone cluster can be picked automatically.
                var clusterIds = await _context.IntrameshCluster
                    .Where(c => c.AudioNetworkConfigurationModelId == configId)
                    .Select(c => c.Id!.Value).ToListAsync();
                if (clusterIds.Count == 0)
                    return BadRequest("Global roles need an Intramesh cluster in this configuration");
                long clusterId;
                // An explicit cluster must belong to this configuration. With no choice made, a
                // single cluster is used; with two or more, the request is rejected and a choice
                // is required.
                if (dto.IntrameshClusterModelId is long chosenCluster)
                {
                    if (!clusterIds.Contains(chosenCluster))
                        return BadRequest("The Intramesh cluster isn't in this configuration");
                    clusterId = chosenCluster;
                }
                else if (clusterIds.Count == 1)
                    clusterId = clusterIds[0];
                else
                    return BadRequest("Choose the Intramesh cluster the role is global to");

                // Global role names must be unique only among junction-less roles of the same
                // configuration and cluster, so one name can exist once per cluster.
                var taken = await _context.WebPanelRole.AnyAsync(r =>
                    r.AudioNetworkConfigurationModelId == configId
                    && r.AtherInstanceAudioNetworkConfigurationModelId == null
                    && r.IntrameshClusterModelId == clusterId
                    && r.Name == name);
                if (taken)
                    return BadRequest("A global role with this name already exists in this cluster");

                role = new WebPanelRoleModel
                {
                    AudioNetworkConfigurationModelId = configId,
                    IntrameshClusterModelId = clusterId,
                    Name = name
                };
            }
            else
                return BadRequest("Choose the core the role is on, or a configuration for a global role");

            // The role is saved before seeding because EnsureFirstPageAsync needs the
            // database-assigned role.Id.
            _context.WebPanelRole.Add(role);
            await _context.SaveChangesAsync();
            await WebPanelRoleKeySeeder.EnsureFirstPageAsync(_context, role.Id);
            _logger.LogInformation("Created web panel role '{Name}' (configuration {ConfigId}, core junction {JunctionId})",
                name, role.AudioNetworkConfigurationModelId, role.AtherInstanceAudioNetworkConfigurationModelId);
            return Ok(ToDto(role));
        }

        /// <summary>
        /// Checks for a name clash within a role's own scope: same configuration and same junction,
        /// plus the same cluster when the role has no junction. exceptId leaves one role out of the
        /// check. For example, renaming role 7 on junction 3 to "Ops" clashes only with another
        /// role on junction 3 named "Ops", never with role 7 itself.
        /// </summary>
        private Task<bool> NameTakenAsync(WebPanelRoleModel scope, string name, long? exceptId)
            => _context.WebPanelRole.AnyAsync(r =>
                r.AudioNetworkConfigurationModelId == scope.AudioNetworkConfigurationModelId
                && r.AtherInstanceAudioNetworkConfigurationModelId == scope.AtherInstanceAudioNetworkConfigurationModelId
                && (scope.AtherInstanceAudioNetworkConfigurationModelId != null
                    || r.IntrameshClusterModelId == scope.IntrameshClusterModelId)
                && r.Name == name
                && (exceptId == null || r.Id != exceptId));

        /// <summary>
        /// Picks the core wording when the role has a junction; every junction-less role gets the
        /// cluster wording.
        /// </summary>
        private static string NameTakenMessage(WebPanelRoleModel scope)
            => scope.AtherInstanceAudioNetworkConfigurationModelId != null
                ? "A role with this name already exists on this core"
                : "A global role with this name already exists in this cluster";

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut("{id}")]
        public async Task<ActionResult<WebPanelRoleDto>> Rename(long id, [FromBody] WebPanelRoleNameDto dto)
        {
            // Null and whitespace-only names both trim to empty or null and are rejected.
            var name = dto?.Name?.Trim();
            if (string.IsNullOrEmpty(name))
                return BadRequest("A role name is required");

            var role = await _context.WebPanelRole.FindAsync(id);
            if (role == null)
                return NotFound("Role not found");
            // Renaming to the current name returns at once without saving, logging or a sync.
            if (role.Name == name)
                return Ok(ToDto(role));

            if (await NameTakenAsync(role, name, role.Id))
                return BadRequest(NameTakenMessage(role));

            var previous = role.Name;
            role.Name = name;
            await _context.SaveChangesAsync();
            _logger.LogInformation("Renamed web panel role {RoleId} from '{Previous}' to '{Name}'", role.Id, previous, name);
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
            return Ok(ToDto(role));
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost("{id}")]
        public async Task<ActionResult<WebPanelRoleDto>> Duplicate(long id, [FromBody] WebPanelRoleNameDto dto)
        {
            var name = dto?.Name?.Trim();
            if (string.IsNullOrEmpty(name))
                return BadRequest("A role name is required");

            // The source is read without tracking, so it stays detached from the context and only
            // the new rows are inserted.
            var source = await _context.WebPanelRole.AsNoTracking().FirstOrDefaultAsync(r => r.Id == id);
            if (source == null)
                return NotFound("Role not found");
            // The source role is passed as the scope with no exception id, so the new name must be
            // free in the source's own scope.
            if (await NameTakenAsync(source, name, null))
                return BadRequest(NameTakenMessage(source));

            // Carry over the whole screen layout and which party lines the role touches,
            // so the copy starts off as a working starting point rather than an alert screen.
            var pages = await _context.WebPanelRolePage.AsNoTracking().Where(p => p.WebPanelRoleId == id).ToListAsync();
            // Keys are loaded with their Targets so that each target can be copied as a new row
            // below.
            var keys = await _context.WebPanelRoleKey.AsNoTracking().Include(k => k.Targets)
                .Where(k => k.WebPanelRoleId == id).ToListAsync();
            var partyLineIds = await _context.WebPanelRolePartyLine.AsNoTracking()
                .Where(p => p.WebPanelRoleId == id).Select(p => p.PartyLineModelId).ToListAsync();
            // RMK presets and user directory filters are part of the role too — the
            // operator reviews who may share which room on the copy, just like the
            // keys it was duplicated from, and copying a role that's restricted to
            // named rooms without its lines would silently widen that to every room
            // of the cluster.
            var groups = await _context.WebPanelDirectoryGroup.AsNoTracking()
                .Where(g => g.WebPanelRoleId == id).ToListAsync();
            var rmkLineIds = await _context.WebPanelRoleRmkPartyLine.AsNoTracking()
                .Where(x => x.WebPanelRoleId == id).Select(x => x.PartyLineModelId).ToListAsync();
            var rmkUserIds = await _context.WebPanelRoleRmkUser.AsNoTracking()
                .Where(x => x.WebPanelRoleId == id).Select(x => x.PanelUserId).ToListAsync();

            // The copy needs three saves, because the role id is needed for its pages and the page
            // ids for the keys. The transaction ensures that a failure partway through leaves no
            // half-made copy, since an uncommitted transaction is rolled back when it is disposed.
            await using var transaction = await _context.Database.BeginTransactionAsync();

            // Scope keys, flags and settings are copied. Memberships are not, so the copy starts
            // with no users assigned.
            var copy = new WebPanelRoleModel
            {
                AudioNetworkConfigurationModelId = source.AudioNetworkConfigurationModelId,
                AtherInstanceAudioNetworkConfigurationModelId = source.AtherInstanceAudioNetworkConfigurationModelId,
                IntrameshClusterModelId = source.IntrameshClusterModelId,
                Name = name,
                IsAdmin = source.IsAdmin,
                PanelEncryption = source.PanelEncryption,
                RmkPermission = source.RmkPermission,
                // Video codec preferences carry over too, so the copy doesn't silently
                // ride on the configuration's video profile when the one being
                // duplicated was tuned away from it.
                AudioProfileJson = source.AudioProfileJson,
                VideoProfileJson = source.VideoProfileJson,
                AllowCameraShare = source.AllowCameraShare,
                MaxVideoWindows = source.MaxVideoWindows,
                MaxVideoKbps = source.MaxVideoKbps,
                VideoSourcesJson = source.VideoSourcesJson
            };
            _context.WebPanelRole.Add(copy);
            await _context.SaveChangesAsync();

            // Maps each old page id to its new unsaved page. Once the save below assigns the ids,
            // keys can be pointed at newPage.Id.
            var pageMap = new Dictionary<long, WebPanelRolePageModel>();
            foreach (var page in pages)
            {
                var newPage = new WebPanelRolePageModel
                {
                    WebPanelRoleId = copy.Id,
                    Name = page.Name,
                    Position = page.Position
                };
                _context.WebPanelRolePage.Add(newPage);
                pageMap[page.Id] = newPage;
            }
            await _context.SaveChangesAsync();

            foreach (var key in keys)
            {
                // A key whose page is not one of the source role's loaded pages is skipped instead
                // of being copied without a page.
                if (!pageMap.TryGetValue(key.WebPanelRolePageId, out var newPage))
                    continue;
                _context.WebPanelRoleKey.Add(new WebPanelRoleKeyModel
                {
                    WebPanelRoleId = copy.Id,
                    WebPanelRolePageId = newPage.Id,
                    Position = key.Position,
                    Label = key.Label,
                    Tags = key.Tags,
                    AllowCallSignal = key.AllowCallSignal,
                    Priority = key.Priority,
                    TextMessaging = key.TextMessaging,
                    Rmk = key.Rmk,
                    Targets = key.Targets.Select(t => new WebPanelRoleKeyTargetModel
                    {
                        Direction = t.Direction,
                        Kind = t.Kind,
                        PartyLineModelId = t.PartyLineModelId,
                        PanelUserId = t.PanelUserId,
                        AudioEntityModelId = t.AudioEntityModelId
                    }).ToList()
                });
            }

            // Party lines, RMK lines and RMK users are de-duplicated so the copy gets one row per
            // id even if the source held repeats.
            foreach (var plId in partyLineIds.Distinct())
                _context.WebPanelRolePartyLine.Add(new WebPanelRolePartyLineModel { WebPanelRoleId = copy.Id, PartyLineModelId = plId });

            foreach (var group in groups)
            {
                _context.WebPanelDirectoryGroup.Add(new WebPanelDirectoryGroupModel
                {
                    WebPanelRoleId = copy.Id,
                    Source = group.Source,
                    GroupName = group.GroupName,
                });
            }

            foreach (var lineId in rmkLineIds.Distinct())
                _context.WebPanelRoleRmkPartyLine.Add(new WebPanelRoleRmkPartyLineModel
                    { WebPanelRoleId = copy.Id, PartyLineModelId = lineId });
            foreach (var userId in rmkUserIds.Distinct())
                _context.WebPanelRoleRmkUser.Add(new WebPanelRoleRmkUserModel
                    { WebPanelRoleId = copy.Id, PanelUserId = userId });

            await _context.SaveChangesAsync();
            await transaction.CommitAsync();

            // ensureFirstPage creates a fill-in first page when a role has none
            if (pages.Count == 0)
                await WebPanelRoleKeySeeder.EnsureFirstPageAsync(_context, copy.Id);

            // The party line count logged here is taken before de-duplication, so it can exceed
            // the number of rows actually added.
            _logger.LogInformation("Duplicated web panel role '{Source}' ({SourceId}) as '{Name}' ({Id}): {Pages} page(s), {Keys} key(s), {PartyLines} party line(s)",
                source.Name, source.Id, name, copy.Id, pages.Count, keys.Count, partyLineIds.Count);
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
            return Ok(ToDto(copy));
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(long id)
        {
            var role = await _context.WebPanelRole.FindAsync(id);
            if (role == null)
                return NotFound("Role not found");

            _context.WebPanelRole.Remove(role);
            await _context.SaveChangesAsync();
            // The name is still readable after removal because the entity stays in memory after
            // SaveChangesAsync.
            _logger.LogInformation("Deleted web panel role '{Name}'", role.Name);
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
            return Ok();
        }

        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{roleId}")]
        public async Task<ActionResult<List<long>>> GetRolePartyLines(long roleId)
        {
            // No check is made that the role exists, so an unknown role id returns an empty list
            // rather than a 404.
            var plIds = await _context.WebPanelRolePartyLine
                .Where(rpl => rpl.WebPanelRoleId == roleId)
                .Select(rpl => rpl.PartyLineModelId)
                .ToListAsync();
            return Ok(plIds);
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<IActionResult> AssignRolePartyLines([FromBody] WebPanelRolePartyLineAssignDto dto)
        {
            if (dto == null)
                return BadRequest("Invalid request");
            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            if (role == null)
                return NotFound("Role not found");

            // A core-scoped role sees the lines of its own core. A configuration-wide
            // role spans every core, and a cluster-wide one every core of the cluster.
            HashSet<long> validJunctions;
            // The set of acceptable junctions follows the role's scope: its single junction, every
            // junction of its cluster, or every junction of its configuration that has an id.
            if (role.AtherInstanceAudioNetworkConfigurationModelId is long junctionId)
                validJunctions = new HashSet<long> { junctionId };
            else if (role.IntrameshClusterModelId is long clusterId)
                validJunctions = (await PartyLineScope.JunctionsOfCluster(_context, clusterId)
                        .ToListAsync())
                    .ToHashSet();
            else
                validJunctions = (await _context.AtherInstanceAudioNetworkConfiguration
                        .Where(j => j.AudioNetworkConfigurationModelId == role.AudioNetworkConfigurationModelId
                            && j.Id != null)
                        .Select(j => j.Id!.Value).ToListAsync())
                    .ToHashSet();
            // Every line is checked before anything changes, and the first unknown or out-of-scope
            // line returns 400 with the stored assignments left intact. A line passes if any of
            // its junctions is in the valid set.
            foreach (var plId in dto.PartyLineIds)
            {
                var pl = await _context.PartyLine.FirstOrDefaultAsync(p => p.Id == plId);
                if (pl == null)
                    return BadRequest($"Party line {plId} not found");
                // Party lines on the core, or on another core of the role's cluster.
                var plJunctions = await PartyLineScope.JunctionsOfAsync(_context, pl);
                if (!plJunctions.Any(validJunctions.Contains))
                    return BadRequest(role.AtherInstanceAudioNetworkConfigurationModelId != null
                        ? $"Party line {plId} does not belong to this role's core"
                        : $"Party line {plId} isn't on a core in this role's configuration");
            }

            // The whole assignment is replaced. All existing rows are removed and the distinct
            // requested ids are added in the same save, so an empty list clears the role's party
            // lines.
            var existing = _context.WebPanelRolePartyLine.Where(rpl => rpl.WebPanelRoleId == dto.RoleId);
            _context.WebPanelRolePartyLine.RemoveRange(existing);
            foreach (var plId in dto.PartyLineIds.Distinct())
                _context.WebPanelRolePartyLine.Add(new WebPanelRolePartyLineModel { WebPanelRoleId = dto.RoleId, PartyLineModelId = plId });
            await _context.SaveChangesAsync();
            // The logged count is the raw request count, taken before duplicates are removed.
            _logger.LogInformation("Assigned {Count} party line(s) to role {RoleId}", dto.PartyLineIds.Count, dto.RoleId);
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
            return Ok();
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<IActionResult> AssignRoleUsers([FromBody] WebPanelRoleUserAssignDto dto)
        {
            if (dto == null)
                return BadRequest("Invalid request");
            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            if (role == null)
                return NotFound("Role not found");

            // Duplicates collapse into a set, and that set drives the lookup, the validation and
            // the diff below.
            var desired = dto.UserIds.Distinct().ToHashSet();
            // Every directory, not just the local one: a user's account lives in its
            // portal's core directory, so on a clustered role most of these users
            // aren't local users at all.
            var users = await _context.PanelUser.Where(u => desired.Contains(u.Id)).ToListAsync();

            // Candidate links are gathered from every junction the role reaches, restricted to the
            // role's configuration and the requested users.
            var junctionIds = await PanelUserScope.JunctionsOfRoleAsync(_context, role);
            // PanelUser.Id is global, so the user's link on the role's own core (or
            // cluster) is preferred over the links made on the other cores. The
            // selected link carries the role assignment.
            var candidates = new List<ConfigurationPanelUserModel>();
            foreach (var junctionId in junctionIds)
                candidates.AddRange(await PanelUserScope.ForJunction(_context, junctionId)
                    .Where(l => l.AudioNetworkConfigurationModelId == role.AudioNetworkConfigurationModelId
                        && desired.Contains(l.PanelUserId))
                    .ToListAsync());
            // Each user gets one link. The preferred link sits on the role's junction, or in the
            // role's cluster for a junction-less role, and ties go to the lowest link id. For
            // example, a user with link 12 on junction 4 and link 9 on junction 5, assigned to a
            // role on junction 4, scores 0 and 1, so link 12 is chosen.
            var links = candidates
                .GroupBy(l => l.PanelUserId)
                .ToDictionary(g => g.Key, g => g.OrderBy(l =>
                    role.AtherInstanceAudioNetworkConfigurationModelId != null
                        ? l.AtherInstanceAudioNetworkConfigurationModelId != role.AtherInstanceAudioNetworkConfigurationModelId ? 1 : 0
                        : l.IntrameshClusterModelId != role.IntrameshClusterModelId ? 1 : 0)
                    .ThenBy(l => l.Id).First());
            // Every user must exist and have a usable link. Any failure returns 400 before a
            // single membership changes.
            foreach (var userId in desired)
            {
                var user = users.FirstOrDefault(u => u.Id == userId);
                if (user == null)
                    return BadRequest($"User {userId} not found");
                if (!links.ContainsKey(userId))
                    return BadRequest($"User {user.Username} can't sign in to this role's cores");
            }

            var existing = await _context.WebPanelUserRole
                .Include(ur => ur.ConfigurationPanelUser)
                .Where(ur => ur.WebPanelRoleId == dto.RoleId)
                .ToListAsync();
            // Memberships are compared by global user id, not by link id, so a user already in the
            // role keeps their existing membership row and its IsForced and IsDefault flags even
            // when a different link would be chosen now.
            var existingUserIds = existing.Select(ur => ur.ConfigurationPanelUser.PanelUserId).ToHashSet();

            // Remove users that are no longer in the list
            var toRemove = existing.Where(ur => !desired.Contains(ur.ConfigurationPanelUser.PanelUserId)).ToList();
            // Memberships of users missing from the request are removed; an empty request removes
            // every membership.
            _context.WebPanelUserRole.RemoveRange(toRemove);

            // Add new user assignments
            foreach (var userId in desired.Where(uid => !existingUserIds.Contains(uid)))
            {
                // New memberships point at the chosen link's id, not at the PanelUser id.
                _context.WebPanelUserRole.Add(new WebPanelUserRoleModel
                {
                    ConfigurationPanelUserId = links[userId].Id,
                    WebPanelRoleId = dto.RoleId
                });
            }

            await _context.SaveChangesAsync();
            _logger.LogInformation("Assigned {Count} user(s) to role {RoleId}", desired.Count, dto.RoleId);
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
            return Ok();
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<IActionResult> SetRoleUserForced([FromBody] WebPanelRoleUserForcedDto dto)
        {
            if (dto == null)
                return BadRequest("Invalid request");
            var role = await _context.WebPanelRole.FindAsync(dto.RoleId);
            if (role == null)
                return NotFound("Role not found");

            // The membership is found through the link's global user id, so the request names the
            // account rather than the link.
            var membership = await _context.WebPanelUserRole
                .FirstOrDefaultAsync(ur => ur.WebPanelRoleId == dto.RoleId
                    && ur.ConfigurationPanelUser.PanelUserId == dto.UserId);
            if (dto.Forced)
            {
                if (membership == null)
                    return BadRequest("Cannot pin a user to a role they are not a member of");

                // At most one forced role per user per configuration
                var siblings = await _context.WebPanelUserRole
                    .Join(_context.WebPanelRole, ur => ur.WebPanelRoleId, r => r.Id, (ur, r) => new { ur, r })
                    .Where(x => x.ur.ConfigurationPanelUserId == membership.ConfigurationPanelUserId
                        && x.r.AudioNetworkConfigurationModelId == role.AudioNetworkConfigurationModelId
                        && x.r.AtherInstanceAudioNetworkConfigurationModelId == role.AtherInstanceAudioNetworkConfigurationModelId
                        && x.r.IntrameshClusterModelId == role.IntrameshClusterModelId
                        && x.ur.IsForced && x.ur.WebPanelRoleId != dto.RoleId)
                    .Select(x => x.ur)
                    .ToListAsync();
                foreach (var sibling in siblings)
                    sibling.IsForced = false;
                membership.IsForced = true;
            }
            else if (membership != null)
                membership.IsForced = false;

            await _context.SaveChangesAsync();
            _logger.LogInformation("Set pin={Forced} for user {UserId} on role {RoleId}", dto.Forced, dto.UserId, dto.RoleId);
            await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();
            return Ok();
        }
    }
}
