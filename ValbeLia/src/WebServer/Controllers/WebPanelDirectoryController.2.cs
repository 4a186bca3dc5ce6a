/*
 * Serves the web panel's directory and Entra sign-in settings, both for a whole configuration and
 * for a single core, and lets an administrator try a sign-in through a connected core. Reads go
 * through Load or LoadInstance. These turn a settings row, or a default one when none is saved,
 * and its group-to-role rows into a DTO through ToDto and Fold. Writes first run Validate, then
 * Apply and ReplaceGroups on the same context, commit them with a single SaveChangesAsync, push
 * users to the cores through GrpcWorker, and reload the result. Group mappings are stored per
 * role, so the set of role ids a save may touch decides which mappings it replaces.
 */
using Ather_Admin.Services;
using Google.Protobuf.Collections;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// A configuration's directory sign-in settings, and a way to check them against the directory.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class WebPanelDirectoryController : ControllerBase
{
    /// <summary>
    /// Placeholder that every non-blank bind format and user filter must contain. Validate looks
    /// for it with an ordinal, case-sensitive search, so "{USER}" would not count.
    /// </summary>
    private const string UserFilterMarker = "{user}";

    /// <summary>
    /// Microsoft reserves these for multi-tenant applications, so none of them names a single tenant.
    /// </summary>
    private static readonly string[] SharedTenants = ["common", "organizations", "consumers"];

    private AppDbContext _db;
    private GrpcWorker _grpcWorker;
    private AtherInstanceManager _ather;

    public WebPanelDirectoryController(AppDbContext context, GrpcWorker grpcWorker, AtherInstanceManager atherInstanceManager)
    {
        _db = context;
        _grpcWorker = grpcWorker;
        _ather = atherInstanceManager;
    }

    /// <summary>
    /// Checks that the configuration exists before loading. Load falls back to a default settings
    /// object when none is saved, so without this check an unknown id would return an empty form
    /// instead of 404.
    /// </summary>
    [Authorize(Policy = "UserSettings_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<WebPanelDirectoryDto>> Get(long configId)
    {
        var exists = await _db.AudioNetworkConfiguration.AnyAsync(c => c.Id == configId);
        if (!exists)
        {
            return NotFound("The configuration doesn't exist");
        }

        var dto = await Load(configId);
        return dto;
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpPut("{configId:long}")]
    public async Task<ActionResult<WebPanelDirectoryDto>> Save(long configId, [FromBody] WebPanelDirectoryDto dto)
    {
        // Everything is checked before the context is changed, so a rejected request leaves
        // nothing pending to be saved.
        if (dto == null)
        {
            return BadRequest("Invalid request");
        }

        var exists = await _db.AudioNetworkConfiguration.AnyAsync(c => c.Id == configId);
        if (!exists)
        {
            return NotFound("The configuration doesn't exist");
        }

        // Only roles defined on this configuration may appear in its group mappings. This same
        // list also limits which existing mapping rows ReplaceGroups deletes.
        var roleIds = await _db.WebPanelRole
            .Where(r => r.AudioNetworkConfigurationModelId == configId)
            .Select(r => r.Id)
            .ToListAsync();

        var error = Validate(dto, roleIds.ToHashSet());
        if (error != null)
        {
            return BadRequest(error);
        }

        // The settings row is created on first save. Adding it to the context here means the
        // SaveChangesAsync below inserts it together with the group rows.
        var settings = await _db.WebPanelDirectory.FirstOrDefaultAsync(d => d.AudioNetworkConfigurationModelId == configId);
        if (settings == null)
        {
            settings = new WebPanelDirectoryModel { AudioNetworkConfigurationModelId = configId };
            _db.WebPanelDirectory.Add(settings);
        }
        Apply(settings, dto);

        // Groups are replaced on the same context as the settings, so one SaveChangesAsync commits
        // both or neither.
        ReplaceGroups(roleIds, dto);

        // The sync runs only after the commit, so the cores receive the settings and mappings that
        // were just stored.
        await _db.SaveChangesAsync();

        // Every core running this configuration gets its own copy, so update them all now
        var syncResult = await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

        // Detaches everything tracked during the save before the reload, so the response is
        // rebuilt from database reads rather than from entities left over from this request.
        _db.ChangeTracker.Clear();
        var saved = await Load(configId);
        // The save is already committed at this point. Any trouble the sync reported only adds a
        // warning to the returned settings; it does not turn the request into an error.
        saved.SyncWarning = WebPanelUserController.BuildSyncWarning(syncResult);
        return saved;
    }

    /// <summary>
    /// Signs an account in against a directory core within that configuration, exactly as a user
    /// signing in to webpanel would, so mappings and searches can be tested from Configs.
    /// </summary>
    [Authorize(Policy = "UserSettings_Write")]
    [HttpPost("{configId:long}")]
    public async Task<ActionResult<WebPanelDirectoryTestResultDto>> Test(long configId, [FromBody] WebPanelDirectoryTestRequestDto dto)
    {
        if (dto == null)
        {
            return BadRequest("Invalid request");
        }

        // Candidate cores for this configuration, as decided by WebPanelSyncScope.CoresRunning.
        var coresRunning = await CoresRunning(configId);

        // A core named in the request must be one of the candidates. This stops the test from
        // running on a core that does not run this configuration.
        if (dto.InstanceId is { } requested && !coresRunning.Contains(requested))
        {
            return BadRequest("That core doesn't run this configuration");
        }

        // Picks the first candidate that has a live client. If the request named a core, only that
        // core is tried. For example, with candidates [4, 7] where only 7 is connected, 7 is
        // chosen. When none is connected, FirstOrDefault yields 0, which the next line treats as
        // "no core".
        var instanceId = (dto.InstanceId is { } chosen ? [chosen] : coresRunning).FirstOrDefault(id => _ather.GetClient(id) != null);
        var client = instanceId == 0 ? null : _ather.GetClient(instanceId);

        if (client == null)
        {
            return Conflict("No connected core runs this configuration, so there is nowhere to test the sign-in from.");
        }

        // The name only labels the result; a missing row gives null, and the test still runs.
        var coreName = await _db.AtherInstance
            .Where(i => i.Id == instanceId)
            .Select(i => i.Name)
            .FirstOrDefaultAsync();

        return await RunTest(client, coreName, dto);
    }

    /// <summary>
    /// Signs an account in through that core, exactly as a user signing in to webpanel would,
    /// so mappings and searches can be tested.
    /// </summary>
    [Authorize(Policy = "UserSettings_Write")]
    [HttpPost("{instanceId:long}")]
    public async Task<ActionResult<WebPanelDirectoryTestResultDto>> TestInstance(long instanceId, [FromBody] WebPanelDirectoryTestRequestDto dto)
    {
        if (dto == null)
        {
            return BadRequest("Invalid request");
        }

        // Unlike Test, no configuration check is made here; any connected core can be tested
        // directly.
        var client = _ather.GetClient(instanceId);
        if (client == null)
        {
            return Conflict("The core isn't connected, so there is nowhere to test the sign-in from.");
        }

        var coreName = await _db.AtherInstance
            .Where(i => i.Id == instanceId)
            .Select(i => i.Name)
            .FirstOrDefaultAsync();

        return await RunTest(client, coreName, dto);
    }

    /// <summary>
    /// Which sign-in sources are switched on for a configuration, or for one core in it when
    /// that core keeps its own settings.
    /// </summary>
    [Authorize(Policy = "UserSettings_Read")]
    [HttpGet("{configId:long}")]
    public async Task<ActionResult<WebPanelSignInSourcesDto>> Sources(long configId, [FromQuery] long? junctionId)
    {
        // Loaded without tracking because this endpoint only reads.
        var config = await _db.AudioNetworkConfiguration.AsNoTracking()
            .FirstOrDefaultAsync(c => c.Id == configId);
        if (config == null)
        {
            return NotFound("The configuration doesn't exist");
        }

        // With no core given, or when IntrameshEnabled is set, the configuration-wide row answers.
        // The row may be null when nothing was saved, and it is passed to DirectoryOn and EntraOn
        // as is.
        if (!junctionId.HasValue || config.IntrameshEnabled)
        {
            var settings = await _db.WebPanelDirectory.AsNoTracking()
                .FirstOrDefaultAsync(d => d.AudioNetworkConfigurationModelId == configId);

            return new WebPanelSignInSourcesDto
            {
                Directory = WebPanelDirectoryScope.DirectoryOn(settings),
                Entra = WebPanelDirectoryScope.EntraOn(settings)
            };
        }

        // The junction must belong to this configuration; otherwise a junction id from another
        // configuration could be used to read that core's sources.
        var junction = await _db.AtherInstanceAudioNetworkConfiguration.AsNoTracking()
            .Where(j => j.Id == junctionId && j.AudioNetworkConfigurationModelId == configId)
            .Select(j => new { j.AtherInstanceModelId, j.AtherInstance.Name })
            .FirstOrDefaultAsync();
        if (junction == null)
        {
            return NotFound("The core isn't in this configuration");
        }

        // WebPanelDirectoryScope.Effective chooses which settings apply to the core. The request's
        // abort token is passed so the lookup stops if the caller goes away.
        var effective = await WebPanelDirectoryScope.Effective(_db, junction.AtherInstanceModelId, configId, false, HttpContext.RequestAborted);

        return new WebPanelSignInSourcesDto
        {
            Directory = WebPanelDirectoryScope.DirectoryOn(effective),
            Entra = WebPanelDirectoryScope.EntraOn(effective),
            CoreName = junction.Name
        };
    }

    /// <summary>
    /// Shared by Test and TestInstance once a client is found. It turns the core's answer, or a
    /// gRPC failure, into a result DTO instead of an HTTP error, so the page can always show what
    /// happened.
    /// </summary>
    private async Task<ActionResult<WebPanelDirectoryTestResultDto>> RunTest(
        AudioEngineGrpcClient client, string? coreName, WebPanelDirectoryTestRequestDto dto)
    {
        try
        {
            // Only the user id is trimmed. The password is sent unchanged, because spaces can be
            // part of it.
            var response = await client.WebUsers.TestDirectorySignIn(
                dto.UserId.Trim(), dto.Password, HttpContext.RequestAborted);

            // The core reports role ids in its own numeric type. They are widened to long to match
            // WebPanelRole.Id, then resolved to names sorted alphabetically. Ids with no matching
            // role are simply left out.
            var roleIds = response.RoleIds.Select(id => (long)id).ToList();
            var roleNames = await _db.WebPanelRole
                .Where(r => roleIds.Contains(r.Id))
                .OrderBy(r => r.Name)
                .Select(r => r.Name)
                .ToListAsync();

            // Ok is true only for Success. Blank Error and UserDn strings become null, so the
            // client can test for presence.
            return new WebPanelDirectoryTestResultDto
            {
                Ok = response.Status == WebUserActionStatus.Success,
                Error = string.IsNullOrWhiteSpace(response.Error) ? null : response.Error,
                CoreName = coreName,
                UserDn = string.IsNullOrWhiteSpace(response.UserDn) ? null : response.UserDn,
                Groups = [.. response.Groups],
                RoleNames = roleNames
            };
        }
        catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // A core that predates the directory feature has no such call
            return new WebPanelDirectoryTestResultDto
            {
                Ok = false,
                CoreName = coreName,
                Error = "This core doesn't support directory sign-in. Update the core."
            };
        }
        catch (Grpc.Core.RpcException ex)
        {
            // Any other gRPC failure is reported with its status code and detail. Exceptions other
            // than RpcException are not caught here.
            return new WebPanelDirectoryTestResultDto
            {
                Ok = false,
                CoreName = coreName,
                Error = $"The core couldn't run the test ({ex.StatusCode}: {ex.Status.Detail})"
            };
        }
    }

    /// <summary>
    /// Written against IWebPanelDirectorySettings so the configuration row and the per-core row are
    /// filled the same way. Required text is trimmed; optional text becomes null when blank, so "
    /// " and "" are stored alike.
    /// </summary>
    private static void Apply(IWebPanelDirectorySettings settings, WebPanelDirectoryDto dto)
    {
        settings.Enabled = dto.Enabled;
        settings.Kind = dto.Kind;
        settings.Domain = dto.Domain.Trim();
        settings.Host = dto.Host.Trim();
        settings.Port = dto.Port;
        settings.Transport = dto.Transport;
        settings.CaCertificatePem = string.IsNullOrWhiteSpace(dto.CaCertificatePem) ? null : dto.CaCertificatePem.Trim();
        settings.BaseDn = dto.BaseDn.Trim();
        settings.BindFormat = string.IsNullOrWhiteSpace(dto.BindFormat) ? null : dto.BindFormat.Trim();
        settings.UserFilter = string.IsNullOrWhiteSpace(dto.UserFilter) ? null : dto.UserFilter.Trim();
        settings.NestedGroups = dto.NestedGroups;
        settings.SessionHours = dto.SessionHours;

        settings.EntraEnabled = dto.EntraEnabled;
        settings.EntraTenantId = Blank(dto.EntraTenantId);
        settings.EntraClientId = Blank(dto.EntraClientId);
        // The authority host is also lowercased, so "Login.MicrosoftOnline.com" is stored as
        // "login.microsoftonline.com".
        settings.EntraAuthorityHost = Blank(dto.EntraAuthorityHost)?.ToLowerInvariant();
        settings.EntraSessionHours = dto.EntraSessionHours;
    }

    /// <summary>
    /// Deletes every mapping row, of both sources, that points at one of the given roles, then adds
    /// back the ones in the DTO. A mapping left out of the request is therefore removed.
    /// </summary>
    private void ReplaceGroups(IReadOnlyCollection<long> roleIds, WebPanelDirectoryDto dto)
    {
        _db.WebPanelDirectoryGroup.RemoveRange(_db.WebPanelDirectoryGroup.Where(g => roleIds.Contains(g.WebPanelRoleId)));

        // EntraGroups may be null and then counts as no Entra mappings, whereas Groups is read as
        // always present.
        var sources = new[]
        {
            (Source: WebPanelDirectoryGroupSource.Directory, Groups: dto.Groups),
            (Source: WebPanelDirectoryGroupSource.Entra, Groups: dto.EntraGroups ?? [])
        };

        foreach (var (source, groups) in sources)
        {
            // Flattens the mappings into one row per group and role, trimming names and dropping
            // duplicates case-insensitively while keeping the first spelling. For example,
            // "Admins"→[1] and "admins "→[1,2] give (Admins,1) and (admins,2).
            var pairs = groups
                .SelectMany(g => g.RoleIds.Select(r => (GroupName: g.GroupName.Trim(), RoleId: r)))
                .DistinctBy(x => (x.GroupName.ToUpperInvariant(), x.RoleId));

            foreach (var (name, roleId) in pairs)
            {
                _db.WebPanelDirectoryGroup.Add(new WebPanelDirectoryGroupModel
                {
                    WebPanelRoleId = roleId,
                    Source = source,
                    GroupName = name
                });
            }
        }
    }

    /// <summary>
    /// Finds every core linked to the configuration, then loads all junction rows of those cores,
    /// not only this configuration's. WebPanelSyncScope.CoresRunning makes the final choice from
    /// that full set.
    /// </summary>
    private async Task<List<long>> CoresRunning(long configId)
    {
        var instanceIds = await _db.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.AudioNetworkConfigurationModelId == configId)
            .Select(j => j.AtherInstanceModelId)
            .ToListAsync();

        var junctions = await _db.AtherInstanceAudioNetworkConfiguration
            .Where(j => instanceIds.Contains(j.AtherInstanceModelId))
            .ToListAsync();

        return WebPanelSyncScope.CoresRunning(junctions, configId);
    }

    /// <summary>
    /// A core's directory sign-in settings, and a way to check them against the directory.
    /// </summary>
    [Authorize(Policy = "UserSettings_Read")]
    [HttpGet("{instanceId:long}")]
    public async Task<ActionResult<WebPanelDirectoryDto>> GetInstance(long instanceId)
    {
        // Same existence check as Get: LoadInstance would otherwise return defaults for an unknown
        // core.
        var exists = await _db.AtherInstance.AnyAsync(i => i.Id == instanceId);
        if (!exists)
        {
            return NotFound("The core doesn't exist");
        }

        var dto = await LoadInstance(instanceId);
        return dto;
    }

    [Authorize(Policy = "UserSettings_Write")]
    [HttpPut("{instanceId:long}")]
    public async Task<ActionResult<WebPanelDirectoryDto>> SaveInstance(long instanceId, [FromBody] WebPanelDirectoryDto dto)
    {
        if (dto == null)
        {
            return BadRequest("Invalid request");
        }

        var exists = await _db.AtherInstance.AnyAsync(i => i.Id == instanceId);
        if (!exists)
        {
            return NotFound("The core doesn't exist");
        }

        // The roles a core's mappings may use are those attached to its own junctions, as listed
        // by InstanceRoles. These same ids bound what ReplaceGroups deletes.
        var roles = await InstanceRoles(instanceId);
        var roleIds = roles.Select(r => r.Id).ToList();

        var error = Validate(dto, roleIds.ToHashSet());
        if (error != null)
        {
            return BadRequest(error);
        }

        // Per-core settings live in their own table, keyed by the core rather than by a
        // configuration.
        var settings = await _db.WebPanelInstanceDirectory.FirstOrDefaultAsync(d => d.AtherInstanceModelId == instanceId);
        if (settings == null)
        {
            settings = new WebPanelInstanceDirectoryModel { AtherInstanceModelId = instanceId };
            _db.WebPanelInstanceDirectory.Add(settings);
        }
        Apply(settings, dto);

        ReplaceGroups(roleIds, dto);

        await _db.SaveChangesAsync();

        var syncResult = await _grpcWorker.SyncWebPanelUsersToAllInstancesNow();

        _db.ChangeTracker.Clear();
        var saved = await LoadInstance(instanceId);
        saved.SyncWarning = WebPanelUserController.BuildSyncWarning(syncResult);
        return saved;
    }

    /// <summary>
    /// The roles set on a core's configurations, each paired with the name of the configuration
    /// it belongs to.
    /// </summary>
    private async Task<List<(long Id, string Name, string? ConfigurationName)>> InstanceRoles(long instanceId)
    {
        // Junction rows with a null Id are skipped, so every key in the name map below is a real
        // id.
        var junctions = await _db.AtherInstanceAudioNetworkConfiguration
            .AsNoTracking()
            .Where(j => j.AtherInstanceModelId == instanceId && j.Id != null)
            .Select(j => new { Id = j.Id!.Value, j.AudioNetworkConfiguration.Name })
            .ToListAsync();

        var junctionIds = junctions.Select(j => j.Id).ToList();
        var names = junctions.ToDictionary(j => j.Id, j => j.Name);

        // Roles are matched by junction in the database, then paired with their configuration name
        // in memory. A junction missing from the map gives a null name.
        return (await _db.WebPanelRole
            .AsNoTracking()
            .Where(r => r.AtherInstanceAudioNetworkConfigurationModelId != null && junctionIds.Contains(r.AtherInstanceAudioNetworkConfigurationModelId!.Value))
            .Select(r => new { r.Id, r.Name, Junction = r.AtherInstanceAudioNetworkConfigurationModelId!.Value })
            .ToListAsync())
            .Select(r => (r.Id, r.Name, names.GetValueOrDefault(r.Junction)))
            .ToList();
    }

    private async Task<WebPanelDirectoryDto> LoadInstance(long instanceId)
    {
        // A default, unsaved row stands in when the core has no settings, so the form opens with
        // the model's defaults.
        var settings = await _db.WebPanelInstanceDirectory.AsNoTracking()
            .FirstOrDefaultAsync(d => d.AtherInstanceModelId == instanceId)
            ?? new WebPanelInstanceDirectoryModel { AtherInstanceModelId = instanceId };

        var roles = await InstanceRoles(instanceId);
        var roleIds = roles.Select(r => r.Id).ToList();

        var groups = await _db.WebPanelDirectoryGroup.AsNoTracking()
            .Where(g => roleIds.Contains(g.WebPanelRoleId))
            .ToListAsync();

        var dto = ToDto(settings, groups);

        // Roles are listed grouped by configuration name, then by role name.
        dto.Roles = roles
            .Select(r => new WebPanelDirectoryRoleDto { Id = r.Id, Name = r.Name, ConfigurationName = r.ConfigurationName })
            .OrderBy(r => r.ConfigurationName)
            .ThenBy(r => r.Name)
            .ToList();

        return dto;
    }

    /// <summary>
    /// Builds the configuration-level form: saved or default settings, the mappings for this
    /// configuration's roles, and each role with the core it is tied to, if any.
    /// </summary>
    private async Task<WebPanelDirectoryDto> Load(long configId)
    {
        var settings = await _db.WebPanelDirectory.AsNoTracking()
            .FirstOrDefaultAsync(d => d.AudioNetworkConfigurationModelId == configId)
            ?? new WebPanelDirectoryModel { AudioNetworkConfigurationModelId = configId };

        var roles = await _db.WebPanelRole
            .Where(r => r.AudioNetworkConfigurationModelId == configId)
            .Select(r => new { r.Id, r.Name, r.AtherInstanceAudioNetworkConfigurationModelId })
            .ToListAsync();

        // Only roles tied to a core need a name lookup; Distinct keeps the id list small when
        // several roles share a junction.
        var junctionIds = roles
            .Where(r => r.AtherInstanceAudioNetworkConfigurationModelId.HasValue)
            .Select(r => r.AtherInstanceAudioNetworkConfigurationModelId!.Value)
            .Distinct()
            .ToList();

        // Maps junction id to core name; a role whose junction is not found gets a null CoreName.
        var coreNames = await _db.AtherInstanceAudioNetworkConfiguration
            .Where(j => j.Id != null && junctionIds.Contains(j.Id.Value))
            .Select(j => new { Id = j.Id!.Value, j.AtherInstance.Name })
            .ToDictionaryAsync(j => j.Id, j => j.Name);

        var roleIds = roles.Select(r => r.Id).ToList();

        var groups = await _db.WebPanelDirectoryGroup.AsNoTracking()
            .Where(g => roleIds.Contains(g.WebPanelRoleId))
            .ToListAsync();

        var dto = ToDto(settings, groups);

        // OrderBy on CoreName != null puts roles with no core first, because false sorts before
        // true. Those are followed by core-bound roles ordered by core name, then by role name.
        // For example, "Viewer" (no core) comes before "Admin" on core "B".
        dto.Roles = roles
            .Select(r => new WebPanelDirectoryRoleDto
            {
                Id = r.Id,
                Name = r.Name,
                CoreName = r.AtherInstanceAudioNetworkConfigurationModelId is { } junction ? coreNames.GetValueOrDefault(junction) : null
            })
            .OrderBy(r => r.CoreName != null)
            .ThenBy(r => r.CoreName)
            .ThenBy(r => r.Name)
            .ToList();

        return dto;
    }

    /// <summary>
    /// Splits the stored mapping rows by source and folds each side back into one entry per group
    /// name.
    /// </summary>
    private static WebPanelDirectoryDto ToDto(IWebPanelDirectorySettings settings, List<WebPanelDirectoryGroupModel> allGroups)
    {
        return new WebPanelDirectoryDto
        {
            Enabled = settings.Enabled,
            Kind = settings.Kind,
            Domain = settings.Domain,
            Host = settings.Host,
            Port = settings.Port,
            Transport = settings.Transport,
            CaCertificatePem = settings.CaCertificatePem,
            BaseDn = settings.BaseDn,
            BindFormat = settings.BindFormat,
            UserFilter = settings.UserFilter,
            NestedGroups = settings.NestedGroups,
            SessionHours = settings.SessionHours,
            EntraEnabled = settings.EntraEnabled,
            EntraTenantId = settings.EntraTenantId,
            EntraClientId = settings.EntraClientId,
            EntraAuthorityHost = settings.EntraAuthorityHost,
            EntraSessionHours = settings.EntraSessionHours,
            EntraGroups = Fold(allGroups.Where(g => g.Source == WebPanelDirectoryGroupSource.Entra)),
            Groups = Fold(allGroups.Where(g => g.Source == WebPanelDirectoryGroupSource.Directory))
        };
    }

    /// <summary>
    /// Rebuilds one DTO entry per group name, ignoring case. The spelling of the first row in a
    /// group is kept, and its role ids are made distinct and sorted. For example, rows (Ops,3),
    /// (OPS,1) and (ops,3) give Ops→[1,3] when the Ops row comes first.
    /// </summary>
    private static List<WebPanelDirectoryGroupDto> Fold(IEnumerable<WebPanelDirectoryGroupModel> groups)
    {
        return groups
            .GroupBy(g => g.GroupName, StringComparer.OrdinalIgnoreCase)
            .OrderBy(g => g.Key, StringComparer.OrdinalIgnoreCase)
            .Select(g => new WebPanelDirectoryGroupDto
            {
                GroupName = g.First().GroupName,
                RoleIds = g.Select(x => x.WebPanelRoleId).Distinct().OrderBy(x => x).ToList()
            })
            .ToList();
    }

    /// <summary>
    /// Returns the first problem found as a user-facing message, or null when the DTO may be saved.
    /// Checks run in order, so only one message is reported at a time.
    /// </summary>
    public static string? Validate(WebPanelDirectoryDto dto, IReadOnlySet<long> roleIds)
    {
        // Negative values and values above 65535 are rejected; 0 passes this check.
        if (dto.Port is < 0 or > 65535)
        {
            return "The port must be between 1 and 65535, or blank for the default.";
        }

        // 24 * 7 is 168, the one-week upper limit.
        if (dto.SessionHours is < 1 or > 24 * 7)
        {
            return "Sessions must last between 1 and 168 hours.";
        }

        // A directory that is switched off is allowed to be half filled in. One that is on isn't,
        // because partially saving it would break every sign-in at once.
        if (dto.Enabled)
        {
            // Host, base DN and, for ActiveDirectory, the domain are required only while the
            // directory is on.
            if (string.IsNullOrWhiteSpace(dto.Host))
            {
                return "Enter the directory server's host name.";
            }
            if (string.IsNullOrWhiteSpace(dto.BaseDn))
            {
                return "Enter the base DN to search for users.";
            }
            if (dto.Kind == WebPanelDirectoryKind.ActiveDirectory && string.IsNullOrWhiteSpace(dto.Domain))
            {
                return "Enter the Active Directory domain, for example corp.example.com.";
            }
        }

        // The directory module rejects a filter without the marker silently, turning every
        // sign-in into a plain "not found" - catch it when the settings are saved instead
        foreach (var format in new[] { dto.BindFormat, dto.UserFilter })
        {
            // Runs whether or not the directory is enabled; a blank value is allowed, but a
            // non-blank one must contain the marker.
            if (!string.IsNullOrWhiteSpace(format) && !format.Contains(UserFilterMarker, StringComparison.Ordinal))
            {
                return $"The bind format and user filter must contain {UserFilterMarker}.";
            }
        }

        if (!string.IsNullOrWhiteSpace(dto.CaCertificatePem))
        {
            try
            {
                // ImportFromPem reads only certificate blocks. Text with no such block leaves the
                // collection empty rather than throwing, which is why the count is checked too.
                var certificates = new X509Certificate2Collection();
                certificates.ImportFromPem(dto.CaCertificatePem);

                if (certificates.Count == 0)
                {
                    return "The CA certificate isn't a PEM certificate.";
                }
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                // A malformed certificate block throws instead; both cases give the same message.
                return "The CA certificate isn't a PEM certificate.";
            }
        }

        // Directory and Entra mappings are checked together against the same allowed role set. A
        // null Entra list counts as empty.
        foreach (var group in dto.Groups.Concat(dto.EntraGroups ?? []))
        {
            if (string.IsNullOrWhiteSpace(group.GroupName))
            {
                return "Every group mapping needs a group name.";
            }
            if (group.RoleIds.Count == 0)
            {
                return $"Choose at least one role for {group.GroupName.Trim()}.";
            }
            if (group.RoleIds.Any(id => !roleIds.Contains(id)))
            {
                return "A group is mapped to a role that isn't in this configuration.";
            }
        }

        // The Entra checks run last, so directory errors are reported first.
        return ValidateEntra(dto);
    }

    /// <summary>
    /// The Microsoft settings. These have to refuse a bad value the same way <see cref="Validate"/>'s
    /// port and filter checks do, because a bad value saved here is not a failed sign-in but every
    /// Microsoft sign-in failing at once.
    /// </summary>
    public static string? ValidateEntra(WebPanelDirectoryDto dto)
    {
        // Same 1 to 168 hour range as directory sessions.
        if (dto.EntraSessionHours is < 1 or > 24 * 7)
        {
            return "Microsoft sign-in sessions must last between 1 and 168 hours.";
        }

        // Null values are treated as empty, so each shape check below applies only to a value that
        // was actually entered.
        var tenant = dto.EntraTenantId?.Trim() ?? string.Empty;
        var client = dto.EntraClientId?.Trim() ?? string.Empty;
        var authority = dto.EntraAuthorityHost?.Trim() ?? string.Empty;

        // The shared names are compared without regard to case, so "Common" is refused too.
        if (tenant.Length > 0 && SharedTenants.Contains(tenant, StringComparer.OrdinalIgnoreCase))
        {
            return "Enter your own tenant, not common, organizations or consumers.";
        }

        // A tenant id (GUID) or a verified domain are the only shapes Entra accepts as a tenant
        if (tenant.Length > 0 && !Guid.TryParse(tenant, out _) && Uri.CheckHostName(tenant) != UriHostNameType.Dns)
        {
            // Uri.CheckHostName returns Dns for "contoso.onmicrosoft.com" but not for text with
            // spaces or for an IP address, so those are refused unless they parse as a GUID.
            return "The tenant must be its ID (a GUID) or a domain such as contoso.onmicrosoft.com.";
        }

        if (client.Length > 0 && !Guid.TryParse(client, out _))
        {
            return "The application (client) ID is a GUID from the app registration.";
        }

        if (authority.Length > 0 && Uri.CheckHostName(authority) != UriHostNameType.Dns)
        {
            return "The sign-in host is a host name such as login.microsoftonline.com.";
        }

        // An enabled Microsoft sign-in needs the two identifiers, otherwise there is no
        // application to sign in against and every attempt fails only at the last step
        if (dto.EntraEnabled && (tenant.Length == 0 || client.Length == 0))
        {
            // While Entra sign-in is off, the tenant and client id may stay empty; they become
            // required only when it is switched on.
            return "Enter the tenant and the application (client) ID to turn on Microsoft sign-in.";
        }

        return null;
    }

    /// <summary>
    /// Trims a value and maps empty or whitespace-only text to null, so Apply never stores blank
    /// Entra fields.
    /// </summary>
    private static string? Blank(string? value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
