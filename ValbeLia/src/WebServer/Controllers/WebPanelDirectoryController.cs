/*
 * Serves the web panel's directory group mappings for one audio network configuration: it reads
 * them, replaces them, tests a directory sign-in on a connected core, and reports which sign-in
 * sources are usable. Get and Save both end in Load, which gathers the configuration's roles, the
 * core name for each role, and the stored group rows, then folds the rows back into one entry per
 * group name. Save checks every mapping against the configuration's own roles, deletes and re-adds
 * the rows for both sources, triggers a user sync to all instances, and clears the change tracker
 * before reloading. Test picks a running core with a live client and forwards the credentials over
 * gRPC.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{

    /// <summary>
    /// The action name is part of the path, so Get and Sources, which are both GETs taking a
    /// configId segment, get separate routes.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class WebPanelDirectoryController : ControllerBase
    {
        private AppDbContext _context;
        private GrpcWorker _gRPC;
        /// <summary>
        /// Maps a core's instance id to its live client; Test treats a null client as a core that
        /// is not connected.
        /// </summary>
        private AtherInstanceManager _atherInstanceManager;


        public WebPanelDirectoryController(
            AppDbContext context,
            GrpcWorker grpcWorker,
            AtherInstanceManager atherInstanceManager
        )
        {
            _context = context;
            _gRPC = grpcWorker;
            _atherInstanceManager = atherInstanceManager;
        }


        /// <summary>
        /// Trả về các nhóm directory mà vai trò của bộ cấu hình này match
        /// </summary>
        /// 
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{configId:long}")]
        public async Task<ActionResult<WebPanelDirectoryGroupsDto>> Get(long configId)
        {
            // Without this check an unknown id would reach Load and come back as an empty result
            // instead of a 404.
            var exists = await _context.AudioNetworkConfiguration
                .AnyAsync(c => c.Id == configId);

            if (!exists)
                return NotFound("The configuration doesn't exist");

            return await Load(configId);
        }


        /// <summary>
        /// Thay thế toàn bộ nhóm directory của bộ cấu hình này.
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut("{configId:long}")]
        public async Task<ActionResult<WebPanelDirectoryGroupsDto>> Save(long configId, [FromBody] WebPanelDirectoryGroupsDto dto)
        {
            if (dto == null)
                return BadRequest("Invalid request");

            var exists = await _context.AudioNetworkConfiguration
                .AnyAsync(c => c.Id == configId);

            if (!exists)
                return NotFound("The configuration doesn't exist");

            // Một nhóm chỉ gắn được vai trò của chính bộ cấu hình này
            var roleIds = await _context.WebPanelRole
                .Where(r => r.AudioNetworkConfigurationModelId == configId)
                .Select(r => r.Id)
                .ToListAsync();

            // Both lists are checked before anything is deleted, so one bad group rejects the
            // whole request and leaves the stored rows untouched.
            foreach (var group in dto.Groups.Concat(dto.EntraGroups))
            {
                if (string.IsNullOrWhiteSpace(group.GroupName))
                    return BadRequest("Every group mapping needs a group name.");

                // AddGroups writes one row per role, so a group with no roles would save no rows
                // and disappear without any error.
                if (group.RoleIds.Count == 0)
                    return BadRequest($"Choose at least one role for {group.GroupName.Trim()}.");

                // For example, if this configuration owns roles {3, 4}, a group mapped to [4, 9]
                // is rejected.
                if (group.RoleIds.Any(id => !roleIds.Contains(id)))
                    return BadRequest("A group is mapped to a role that isn't in this configuration.");
            }

            // Thay thế nguyên bộ, ở hai nguồn mỗi lần
            _context.WebPanelDirectoryGroup.RemoveRange(
                _context.WebPanelDirectoryGroup.Where(g => roleIds.Contains(g.WebPanelRoleId)));

            // Only rows whose role belongs to this configuration were removed, so other
            // configurations keep their mappings. Rows for both sources are rebuilt from the
            // request, which means any group left out of the request is deleted.
            AddGroups(dto.Groups, WebPanelDirectoryGroupSource.Ldap);
            AddGroups(dto.EntraGroups, WebPanelDirectoryGroupSource.Entra);

            // The removals and the new rows are written in this single call.
            await _context.SaveChangesAsync();

            // The sync runs only after the rows are saved. Its result does not undo the save; what
            // Warning() returns is passed back to the client in SyncWarning.
            var syncResult = await _gRPC.SyncWebPanelUsersToAllInstancesNow();

            // Drops the entities tracked during the save, so the reload starts with an empty
            // tracker.
            _context.ChangeTracker.Clear();

            var result = await Load(configId);
            result.SyncWarning = syncResult.Warning();

            return result;
        }


        /// <summary>
        /// Gửi tên và mật khẩu lên core để nó hỏi chính cái directory nó đang dùng để đăng nhập.
        /// Chạy ngay lập tức, nên phải là core đó đang chạy bộ cấu hình này: core ngoại tuyến test sao được
        /// </summary>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost("{configId:long}")]
        public async Task<ActionResult<WebPanelDirectoryTestResultDto>> Test(long configId, [FromBody] WebPanelDirectoryTestRequestDto dto)
        {
            if (dto == null)
                return BadRequest("Invalid request");

            // Returns the instances that WebPanelSyncScope counts as running this configuration.
            var running = await CoresRunning(configId);

            if (dto.InstanceId.HasValue && !running.Contains(dto.InstanceId.Value))
                return BadRequest("That core doesn't run this configuration");

            // An explicit instance narrows the choice to that core; otherwise any running core may
            // be used.
            var instanceIds = dto.InstanceId.HasValue
                ? [dto.InstanceId.Value]
                : (IReadOnlyCollection<long>)running;

            // FirstOrDefault yields 0 when no core has a client, and 0 is then treated as "none".
            // For example, running [7, 12] with only 12 connected selects 12.
            var instanceId = instanceIds.FirstOrDefault(id => _atherInstanceManager.GetClient(id) != null);
            var client = instanceId == 0 ? null : _atherInstanceManager.GetClient(instanceId);

            if (client == null)
                return Conflict("No connected core runs this configuration, so there is nowhere to test the sign-in from.");

            // Read before the call so the error results below can also name the core. It stays
            // null if the instance row is missing.
            var coreName = await _context.AtherInstance
                .Where(i => i.Id == instanceId)
                .Select(i => i.Name)
                .FirstOrDefaultAsync();

            try
            {
                // Only the user id is trimmed; the password goes as typed. The request's abort
                // token is passed so the call is tied to the HTTP request.
                var result = await client.WebUsers.TestDirectorySignIn(
                    dto.UserId.Trim(),
                    dto.Password,
                    HttpContext.RequestAborted);

                // Ids from the reply are cast to long to match WebPanelRole.Id. The name lookup is
                // not limited to this configuration, and ids with no matching role are simply left
                // out.
                var wireIds = result.RoleIds.Select(id => (long)id).ToList();

                var roleNames = await _context.WebPanelRole
                    .Where(r => wireIds.Contains(r.Id))
                    .OrderBy(r => r.Name)
                    .Select(r => r.Name)
                    .ToListAsync();

                // Blank error and DN strings become null, so the client only has to check for
                // null.
                return new WebPanelDirectoryTestResultDto
                {
                    Ok = result.Status == Protos.WebUserActionStatus.Success,
                    Error = string.IsNullOrWhiteSpace(result.Error) ? null : result.Error,
                    CoreName = coreName,
                    UserDn = string.IsNullOrWhiteSpace(result.UserDn) ? null : result.UserDn,
                    Groups = result.Groups.ToList(),
                    RoleNames = roleNames,
                };
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
            {
                // Unimplemented means the core does not offer this call. The failure is returned
                // as a normal result body instead of an error status.
                return new WebPanelDirectoryTestResultDto
                {
                    Ok = false,
                    CoreName = coreName,
                    Error = "This core doesn't support directory sign-in. Update the core.",
                };
            }
            catch (Grpc.Core.RpcException ex)
            {
                // Every other gRPC failure is reported the same way, with its status code and
                // detail.
                return new WebPanelDirectoryTestResultDto
                {
                    Ok = false,
                    CoreName = coreName,
                    Error = $"The core couldn't run the test ({ex.StatusCode}: {ex.Status.Detail})",
                };
            }
        }


        /// <summary>
        /// Còn directory hay Entra nào dùng được để đăng nhập không, cộng tên core nếu có,
        /// để client khỏi tự đoán.
        /// </summary>
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet("{configId:long}")]
        public async Task<ActionResult<WebPanelSignInSourcesDto>> Sources(long configId, [FromQuery] long? junctionId)
        {
            var exists = await _context.AudioNetworkConfiguration
                .AnyAsync(c => c.Id == configId);

            if (!exists)
                return NotFound("The configuration doesn't exist");

            // Every directory server row is read, not only rows for this configuration. A source
            // counts as available when it is not hidden and at least one server passes its
            // usability check.
            var servers = await _context.DirectoryServer.AsNoTracking().ToListAsync();
            var hidden = await FeatureVisibility.HiddenAsync(_context);

            // Tên core lấy ở đây, để client không phải kéo cả roster chỉ vì một nhãn.
            string? coreName = null;

            // The junction must belong to this configuration; an id that is unknown or belongs to
            // another configuration leaves coreName null.
            if (junctionId.HasValue)
            {
                var junction = await _context.AtherInstanceAudioNetworkConfiguration
                    .AsNoTracking()
                    .Where(j => j.Id == junctionId && j.AudioNetworkConfigurationModelId == configId)
                    .Select(j => new { j.AtherInstance.Name })
                    .FirstOrDefaultAsync();

                coreName = junction?.Name;
            }

            // Nguồn bị ẩn thì tắt, dù cấu hình máy chủ vẫn còn.
            return new WebPanelSignInSourcesDto
            {
                Directory = !hidden.Contains("ldap")
                    && servers.Any(WebPanelDirectorySync.LdapUsable),
                Entra = !hidden.Contains("entra")
                    && servers.Any(WebPanelDirectorySync.EntraUsable),
                CoreName = coreName,
            };
        }


        /// <summary>
        /// Adds one row per distinct role, with the group name trimmed. For example, "Ops" with
        /// roles [2, 2, 5] adds (Ops, 2) and (Ops, 5). Rows that share a name are not merged here;
        /// Fold merges them when they are read back.
        /// </summary>
        private void AddGroups(IEnumerable<WebPanelDirectoryGroupDto> groups, WebPanelDirectoryGroupSource source)
        {
            foreach (var group in groups)
            {
                foreach (var roleId in group.RoleIds.Distinct())
                {
                    _context.WebPanelDirectoryGroup.Add(new WebPanelDirectoryGroupModel
                    {
                        WebPanelRoleId = roleId,
                        Source = source,
                        GroupName = group.GroupName.Trim(),
                    });
                }
            }
        }


        /// <summary>
        /// Used for both Get and Save responses, so the client receives the same shape after saving
        /// as after loading.
        /// </summary>
        private async Task<WebPanelDirectoryGroupsDto> Load(long configId)
        {
            var roles = await _context.WebPanelRole
                .Where(r => r.AudioNetworkConfigurationModelId == configId)
                .Select(r => new
                {
                    r.Id,
                    r.Name,
                    r.AtherInstanceAudioNetworkConfigurationModelId,
                })
                .ToListAsync();

            // Only roles tied to a core have a junction id; roles with no core get a null
            // CoreName.
            var junctionIds = roles
                .Where(r => r.AtherInstanceAudioNetworkConfigurationModelId.HasValue)
                .Select(r => r.AtherInstanceAudioNetworkConfigurationModelId!.Value)
                .Distinct()
                .ToList();

            // The dictionary maps junction id to core name. A junction that is not found makes
            // GetValueOrDefault return null for that role.
            var coreNames = await _context.AtherInstanceAudioNetworkConfiguration
                .Where(j => j.Id != null && junctionIds.Contains(j.Id.Value))
                .Select(j => new { Id = j.Id.Value, j.AtherInstance.Name })
                .ToDictionaryAsync(j => j.Id, j => j.Name);

            var roleIds = roles.Select(r => r.Id).ToList();

            var groups = await _context.WebPanelDirectoryGroup
                .AsNoTracking()
                .Where(g => roleIds.Contains(g.WebPanelRoleId))
                .ToListAsync();

            var servers = await _context.DirectoryServer.AsNoTracking().ToListAsync();
            var hidden = await FeatureVisibility.HiddenAsync(_context);

            // OrderBy(CoreName != null) sorts false before true, so roles without a core come
            // first, then roles by core name, then by role name.
            return new WebPanelDirectoryGroupsDto
            {
                Groups = Fold(groups.Where(g => g.Source == WebPanelDirectoryGroupSource.Ldap)),
                EntraGroups = Fold(groups.Where(g => g.Source == WebPanelDirectoryGroupSource.Entra)),
                Roles = roles.Select(r => new WebPanelDirectoryRoleDto
                {
                    Id = r.Id,
                    Name = r.Name,
                    CoreName = r.AtherInstanceAudioNetworkConfigurationModelId.HasValue
                        ? coreNames.GetValueOrDefault(r.AtherInstanceAudioNetworkConfigurationModelId.Value)
                        : null,
                })
                    .OrderBy(r => r.CoreName != null)
                    .ThenBy(r => r.CoreName)
                    .ThenBy(r => r.Name)
                    .ToList(),
                DirectoryOn = !hidden.Contains("ldap")
                    && servers.Any(WebPanelDirectorySync.LdapUsable),
                EntraOn = !hidden.Contains("entra")
                    && servers.Any(WebPanelDirectorySync.EntraUsable),
            };
        }


        /// <summary>
        /// Groups rows by name, ignoring case, and keeps the spelling of the first row. For
        /// example, ("ops", 3) and ("Ops", 1) become one entry with role ids [1, 3].
        /// </summary>
        private static List<WebPanelDirectoryGroupDto> Fold(IEnumerable<WebPanelDirectoryGroupModel> groups)
        {
            return [.. groups
                .GroupBy(g => g.GroupName, StringComparer.OrdinalIgnoreCase)
                .OrderBy(g => g.Key, StringComparer.OrdinalIgnoreCase)
                .Select(g => new WebPanelDirectoryGroupDto
                {
                    GroupName = g.First().GroupName,
                    RoleIds = [.. g.Select(x => x.WebPanelRoleId).Distinct().OrderBy(x => x)],
                })];
        }


        /// <summary>
        /// InstanceIds đang chạy bộ cấu hình này
        /// </summary>
        private async Task<List<long>> CoresRunning(long configId)
        {
            // The second query loads every junction of those instances, including ones for other
            // configurations, so WebPanelSyncScope can judge each instance against all of its
            // configurations.
            var instanceIds = await _context.AtherInstanceAudioNetworkConfiguration
                .Where(j => j.AudioNetworkConfigurationModelId == configId)
                .Select(j => j.AtherInstanceModelId)
                .ToListAsync();

            var junctions = await _context.AtherInstanceAudioNetworkConfiguration
                .Where(j => instanceIds.Contains(j.AtherInstanceModelId))
                .ToListAsync();

            return WebPanelSyncScope.CoresRunning(junctions, configId);
        }
    }
}
