/*
 * Exposes HTTP endpoints for one managed core: acknowledging or clearing a version-mismatch
 * override, reinitializing the core, pushing and pulling its system settings, reading live status
 * and configuration, editing outbound stream crosspoints and listing web-panel users and key
 * states. Cores are reached in two ways. The settings endpoints open a short-lived gRPC channel to
 * the record's stored GrpcUri, while the live endpoints use the client cached by
 * _atherInstanceManager for the id. Records are read from and saved to _context, and the override
 * endpoints also update the manager's in-memory override so the change applies at once. Failures
 * are logged and mapped to status codes: 502 for settings pushes, 500 for reads and crosspoint
 * edits, and 503, 504 or 499 for specific gRPC statuses.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Compatibility;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Versioning;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AtherInstanceController : ControllerBase
    {
        // Operator-driven recovery for a core disabled for a version mismatch.
        // Acknowledges the current core/admin pair so the gate stays open for that pair.
        // Like a Stop, it deliberately works on a disabled core (hence AllowDisabled).
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [AllowDisabledCore]
        public async Task<IActionResult> EnableDespiteVersionMismatch(long id)
        {
            // FindAsync looks the record up by primary key, so an unknown id gives 404 before the
            // version gate is consulted at all.
            var instance = await _context.AtherInstance.FindAsync(id);
            if (instance is null)
            {
                return NotFound();
            }

            // A null assessment, meaning none is held for this id, and any compatibility other
            // than Incompatible both give 409. Only a core that is currently blocked can be
            // acknowledged.
            var assessment = _atherInstanceManager.GetAssessment(id);
            if (assessment == null || assessment.Compatibility != VersionCompatibility.Incompatible)
            {
                return Conflict(new
                {
                    code = "core_not_disabled",
                    message = "This core is not disabled for a version mismatch."
                });
            }

            // The admin version is captured once, so the saved acknowledgement and the in-memory
            // override carry exactly the same string.
            var adminVersion = AdminVersion.Current.ToString();

            // The record is saved before the override is set. If SaveChangesAsync throws, the
            // exception leaves the method and the in-memory override is never changed.
            instance.AcknowledgedCoreVersion = assessment.ReportedCoreVersion;
            instance.AcknowledgedAdminVersion = adminVersion;
            await _context.SaveChangesAsync();

            // Lift the gate at once.
            _atherInstanceManager.SetOverride(id, assessment.ReportedCoreVersion, adminVersion);

            // This is logged at warning level, with both versions, because it keeps a mismatched
            // pair running.
            _logger.LogWarning(
                "Operator enabled core {InstanceId} despite version mismatch (core {Core}, admin {Admin}).",
                id, assessment.ReportedCoreVersion, adminVersion);

            // Success returns 204 with no body; the caller learns nothing about the new gate state
            // from the response.
            return NoContent();
        }

        // Removes a version-mismatch override, returning the core to the standard gate.
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [AllowDisabledCore]
        public async Task<IActionResult> ClearVersionMismatchOverride(long id)
        {
            var instance = await _context.AtherInstance.FindAsync(id);
            if (instance is null)
            {
                return NotFound();
            }

            // The save only happens when an acknowledgement is actually stored, so clearing an
            // already-clear record costs no database write.
            if (instance.AcknowledgedCoreVersion is not null || instance.AcknowledgedAdminVersion is not null)
            {
                instance.AcknowledgedCoreVersion = null;
                instance.AcknowledgedAdminVersion = null;
                await _context.SaveChangesAsync();
            }

            // SetOverride is called with nulls unconditionally, even when nothing was stored in
            // the database, so an in-memory override is dropped either way.
            _atherInstanceManager.SetOverride(id, null, null);

            return NoContent();
        }

        /// <summary>
        /// Reinitializes a core over a dedicated channel to its stored GrpcUri rather than the
        /// manager's cached client. A status other than Success and any exception, including the
        /// 30-second deadline passing, both become 502.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<IActionResult> ReinitializeInstance(long id)
        {
            var AtherInstanceItem = await _context.AtherInstance.FindAsync(id);
            if (AtherInstanceItem is null)
            {
                return NotFound();
            }

            // The using declaration disposes the channel when the method returns, on every path
            // including the catch.
            using var channel = Utilities.CreateGrpcChannel(AtherInstanceItem.GrpcUri);
            var client = new SystemService.SystemServiceClient(channel);
            var emptyRequest = new Empty();

            try
            {
                // The deadline is an absolute UTC time, 30 seconds from now, after which the call
                // fails with an exception and lands in the catch.
                var reinitResult = await client.ReinitializeSystemAsync(emptyRequest, deadline: DateTime.UtcNow.AddSeconds(30));

                if (reinitResult.Status != SystemActionStatus.Success)
                {
                    return StatusCode(502, "The instance could not stop everything");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not stop everything on instance {InstanceId}", id);

                return StatusCode(502, "Could not reach the instance");
            }

            return NoContent();
        }

        /// <summary>
        /// Performs a read-modify-write of the core's settings. It fetches them, overlays only the
        /// panel-owned fields from the record, and writes the whole message back.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<IActionResult> LoadConfiguration(long id)
        {
            var AtherInstanceItem = await _context.AtherInstance.FindAsync(id);
            if (AtherInstanceItem is null)
            {
                return NotFound();
            }

            using var channel = Utilities.CreateGrpcChannel(AtherInstanceItem.GrpcUri);
            var client = new SystemService.SystemServiceClient(channel);

            var systemSettingsRequest = new GetSystemSettingsRequest
            {
                UserData = 0
            };

            try
            {
                // One deadline is computed once and shared by both the get and the set. The two
                // calls together must finish within 10 seconds, and the set only gets whatever
                // time the get left over.
                var deadline = DateTime.UtcNow.AddSeconds(10);
                var systemSettingsResponse = await client.GetSystemSettingsAsync(systemSettingsRequest, deadline: deadline);
                var systemSettings = systemSettingsResponse.SystemSettings;

                // Web-panel add-on: apply the panel-owned fields into the outgoing
                // SystemSettings, gated by the compatibility mode.
                ApplyAdminOwnedSettings(systemSettings, AtherInstanceItem, WebPanelSupport.ModeOf(PanelCapabilities(AtherInstanceItem.Id), systemSettingsResponse.SystemSettings));

                // The settings sent back are the core's own values with only the panel-owned
                // fields changed, so fields the panel does not own keep their values on the core.
                // A failure in either call is logged and answered with 502; a write the core
                // rejects is answered with 502 too.
                var systemSettingsUpdateResponse = await client.SetSystemSettingsAsync(new SetSystemSettingsRequest
                {
                    UserData = 0,
                    SystemSettings = systemSettings
                }, deadline: deadline);

                // The core can answer without throwing yet still refuse the write; any status but
                // Success is reported as 502.
                if (systemSettingsUpdateResponse.Status != SystemActionStatus.Success)
                {
                    return StatusCode(502, "The instance did not apply the settings");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not execute the system settings");

                return StatusCode(502, "Could not reach the instance");
            }

            return NoContent();
        }

        /// <summary>
        /// Fetches a core's SystemSettings over a fresh channel with no deadline, so the call waits
        /// as long as the channel allows. The catch rethrows unchanged, so every failure reaches
        /// the caller's own handler.
        /// </summary>
        internal static async Task<SystemSettings> GetConfigurationFromGrpcServer(string grpcUri)
        {
            using var channel = Utilities.CreateGrpcChannel(grpcUri);

            var client = new SystemService.SystemServiceClient(channel);

            var systemSettingsRequest = new GetSystemSettingsRequest
            {
                UserData = 0
            };

            try
            {
                var systemSettingsResponse = await client.GetSystemSettingsAsync(systemSettingsRequest);

                return systemSettingsResponse.SystemSettings;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<ActionResult<AtherInstanceModel>> RetrieveConfiguration(long id)
        {
            // FindAsync returns a tracked entity, so the assignments below are written by the
            // single SaveChangesAsync further down.
            var AtherInstanceItem = await _context.AtherInstance.FindAsync(id);
            if (AtherInstanceItem is null)
            {
                return NotFound();
            }

            try
            {
                var systemSettings = await GetConfigurationFromGrpcServer(AtherInstanceItem.GrpcUri);

                // The numeric settings are cast to int to fit the record's properties. This block
                // and its counterpart in GetRemoteConfiguration copy the same fields and must be
                // kept in step.
                AtherInstanceItem.AudioDriftPackets = (int)systemSettings.AudioDriftPackets;
                AtherInstanceItem.AudioInterfaceAddress = systemSettings.AudioInterfaceAddress;
                AtherInstanceItem.AudioProvider = systemSettings.AudioProvider;
                AtherInstanceItem.IgnoreMasterClock = systemSettings.IgnoreMasterClock;
                AtherInstanceItem.LogFile = systemSettings.LogFile;
                AtherInstanceItem.LogLevel = systemSettings.LogLevel;
                AtherInstanceItem.MulticastTtl = (int)systemSettings.MulticastTtl;
                AtherInstanceItem.PtpDomain = (int)systemSettings.Domain;
                AtherInstanceItem.PtpInterfaceAddress = systemSettings.PtpInterfaceAddress;
                AtherInstanceItem.RpcPort = (int)systemSettings.RpcPort;

                // Web-panel add-on: read the panel's legacy section out of the
                // SystemSettings message onto the record (gated by compatibility mode).
                WebPanelSupport.ReadLegacyPanelSettings(WebPanelSupport.ModeOf(PanelCapabilities(AtherInstanceItem.Id), systemSettings), AtherInstanceItem, systemSettings);

                AtherInstanceItem.SyncInterval = (int)systemSettings.SyncInterval;
                AtherInstanceItem.SdpAddress = systemSettings.SdpAddress;
                AtherInstanceItem.SdpPort = (int)systemSettings.SdpPort;

                // Pull the core's live settings onto the record so the admin view reflects
                // what the core is actually doing rather than what was last pushed.
                ApplyCoreNmosSettings(AtherInstanceItem, systemSettings);
                // The persistence and scheduler port-range helpers mutate the same tracked record,
                // so anything they set is saved along with the plain fields.
                ApplyCorePersistence(AtherInstanceItem, systemSettings);
                ReadSchedulerPortRange(systemSettings, AtherInstanceItem);

                // Here keepConfiguredPlayoutDelay is false, so admin-owned playout fields are overwritten from
                // the core and saved. GetRemoteConfiguration passes true for the same step.
                ApplyCorePlayoutSettings(AtherInstanceItem, systemSettings, keepConfiguredPlayoutDelay: false);

                // Only record a secret when the core returns one; an empty value keeps
                // the stored secret.
                if (!string.IsNullOrEmpty(systemSettings.NmosAuthSecret))
                {
                    AtherInstanceItem.NmosAuthSecret = systemSettings.NmosAuthSecret;
                }

                // One save persists every copied field and helper change together. If it throws,
                // the catch answers 500 and nothing is returned to the caller.
                await _context.SaveChangesAsync();

                // The returned body is the saved entity itself, so it shows the values just
                // written, including any stored secret.
                return Ok(AtherInstanceItem);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not get the system settings from endpoint");

                // Read failures here answer 500, unlike LoadConfiguration, which answers 502 for
                // an unreachable core.
                return StatusCode(500, "Failed to retrieve configuration from instance");
            }
        }

        // Reads the core's live settings onto an untracked copy of the record; nothing is saved.
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public async Task<ActionResult<AtherInstanceModel>> GetRemoteConfiguration(long id)
        {
            // AsNoTracking is used because FindAsync would attach the entity to the context; the
            // record is detached, so the changes below are never persisted.
            var AtherInstanceItem = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(instance => instance.Id == id);
            if (AtherInstanceItem is null)
            {
                return NotFound();
            }

            try
            {
                // Apart from the playout flag, the missing secret copy and the missing save, the
                // field mapping matches RetrieveConfiguration line for line.
                var systemSettings = await GetConfigurationFromGrpcServer(AtherInstanceItem.GrpcUri);

                AtherInstanceItem.AudioDriftPackets = (int)systemSettings.AudioDriftPackets;
                AtherInstanceItem.AudioInterfaceAddress = systemSettings.AudioInterfaceAddress;
                AtherInstanceItem.AudioProvider = systemSettings.AudioProvider;
                AtherInstanceItem.IgnoreMasterClock = systemSettings.IgnoreMasterClock;
                AtherInstanceItem.LogFile = systemSettings.LogFile;
                AtherInstanceItem.LogLevel = systemSettings.LogLevel;
                AtherInstanceItem.MulticastTtl = (int)systemSettings.MulticastTtl;
                AtherInstanceItem.PtpDomain = (int)systemSettings.Domain;
                AtherInstanceItem.PtpInterfaceAddress = systemSettings.PtpInterfaceAddress;
                AtherInstanceItem.RpcPort = (int)systemSettings.RpcPort;

                WebPanelSupport.ReadLegacyPanelSettings(WebPanelSupport.ModeOf(PanelCapabilities(AtherInstanceItem.Id), systemSettings), AtherInstanceItem, systemSettings);

                AtherInstanceItem.SyncInterval = (int)systemSettings.SyncInterval;
                AtherInstanceItem.SdpAddress = systemSettings.SdpAddress;
                AtherInstanceItem.SdpPort = (int)systemSettings.SdpPort;

                ApplyCoreNmosSettings(AtherInstanceItem, systemSettings);
                ApplyCorePersistence(AtherInstanceItem, systemSettings);
                ReadSchedulerPortRange(systemSettings, AtherInstanceItem);

                // Passing true leaves the admin-owned playout fields as stored, so the view mixes
                // live core values with the admin's own values for those fields. The secret is not
                // copied here either.
                ApplyCorePlayoutSettings(AtherInstanceItem, systemSettings, keepConfiguredPlayoutDelay: true);

                // Returns the detached copy; the database row keeps whatever values it had before
                // the request.
                return Ok(AtherInstanceItem);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not get the system settings from endpoint");

                return StatusCode(500, "Failed to retrieve configuration from instance");
            }
        }

        // Fetches the core's live effective configuration. Live over the gRPC client —
        // nothing persisted.
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<FullConfigurationDto>> GetFullConfiguration(long id, CancellationToken cancellationToken)
        {
            // The cancellation token flows into both the lookup and the gRPC call, so an aborted
            // request ends either step.
            var instance = await _context.AtherInstance.FindAsync([id], cancellationToken);
            if (instance is null)
            {
                return NotFound();
            }

            // A record that exists but has no client in the manager gives 503, which distinguishes
            // an unknown id (404) from a disconnected core.
            var client = _atherInstanceManager.GetClient(id);
            if (client is null)
            {
                return StatusCode(503, "Unable to retrieve configuration from Ather instance");
            }

            try
            {
                var response = await client.GetFullConfiguration(cancellationToken);
                return response.ToDto();
            }
            catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.DeadlineExceeded)
            {
                // Only DeadlineExceeded, Unavailable and Cancelled are caught. Other RpcException
                // statuses and all other exceptions propagate out of the action.
                _logger.LogWarning("GetFullConfiguration timed out for instance {Id}", id);
                return StatusCode(504, "Ather instance did not respond in time");
            }
            catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unavailable)
            {
                _logger.LogWarning(ex, "GetFullConfiguration unavailable for instance {Id}", id);
                return StatusCode(503, "Ather instance is unreachable");
            }
            // Browser navigated away / fetch aborted mid-flight. Nobody's listening.
            catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Cancelled)
            {
                // 499 is not a standard HTTP status; it only marks the aborted request in logs,
                // since the client is no longer listening.
                return StatusCode(499, "Request cancelled");
            }
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<InstancePtpStatusWebSocketDto>> GetPtpStatusSnapshot(long id)
        {
            // No database lookup is made here, so an unknown id and a core without a client both
            // give 404.
            var client = _atherInstanceManager.GetClient(id);

            if (client is null)
            {
                return NotFound();
            }

            try
            {
                var ptpStatusResponse = await client.GetPtpStatus();

                // The snapshot reuses the web-socket DTO shape, so a polled result looks the same
                // as a pushed update.
                return Ok(ptpStatusResponse.ToWebSocketDto((int)id));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting PTP status for instance {Id}", id);

                return StatusCode(500, "Error retrieving PTP status");
            }
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<List<NetworkInterfaceSnapshotDto>>> GetNetworkInterfaces(long id)
        {
            // As with the PTP snapshot, a missing client gives 404 and any exception from the call
            // gives a logged 500.
            var client = _atherInstanceManager.GetClient(id);

            if (client is null)
            {
                return NotFound();
            }

            try
            {
                var networkInterfacesResponse = await client.GetNetworkInterfaces();

                // Only the Interfaces collection of the response is mapped; the list is returned
                // with 200.
                return Ok(networkInterfacesResponse.Interfaces.ToSnapshotDtoList());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting network interfaces for instance {Id}", id);

                return StatusCode(500, "Error retrieving network interfaces");
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AddOutboundStreamCrosspoints(long id, [FromBody] List<AudioStreamChannelAssociationDto> associations)
        {
            // The associations are converted to proto and sent in one call. The core's per-item
            // results are returned with 200 as received, and only an exception gives 500.
            var client = _atherInstanceManager.GetClient(id);

            if (client is null)
            {
                return NotFound();
            }

            try
            {
                var results = await client.AddSourceChannelsToOutboundAudioStream(associations.ToProto());

                return Ok(results.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error adding outbound crosspoints for instance {Id}", id);

                return StatusCode(500, "Error adding crosspoints");
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveOutboundStreamCrosspoints(long id, [FromBody] List<AudioStreamChannelAssociationDto> associations)
        {
            // The body is read from a DELETE request. Apart from that, it follows the add
            // endpoint: one call, results passed back with 200, and an exception gives 500.
            var client = _atherInstanceManager.GetClient(id);

            if (client is null)
            {
                return NotFound();
            }

            try
            {
                var results = await client.RemoveSourceChannelsFromOutboundAudioStream(associations.ToProto());

                return Ok(results.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error removing outbound crosspoints for instance {Id}", id);

                return StatusCode(500, "Error removing crosspoints");
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPatch("{id:long}")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AdjustOutboundStreamCrosspointGain(long id, [FromBody] List<AudioStreamChannelAssociationDto> associations)
        {
            // Gain changes reuse the same association DTO list as add and remove. The results are
            // mapped the same way.
            var client = _atherInstanceManager.GetClient(id);

            if (client is null)
            {
                return NotFound();
            }

            try
            {
                var results = await client.AdjustLevelOfSourceChannelsToOutboundAudioStream(associations.ToProto());

                return Ok(results.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error adjusting outbound crosspoint gain for instance {Id}", id);

                return StatusCode(500, "Error adjusting crosspoint gain");
            }
        }

        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}/web-panel-users/keys")]
        public async Task<ActionResult<LivePanelUserKeysDto>> GetLivePanelUserKeys(long id, [FromQuery] string userId)
        {
            // A missing or whitespace user id is rejected with 400 before any core or database
            // work.
            if (string.IsNullOrWhiteSpace(userId))
                return BadRequest("Name the panel user.");

            // Same active-instance resolution as the crosspoint endpoints, so keys are read from
            // the client of the id _activeCores.CurrentActiveAsync returns.
            var client = _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
            // When the resolved id has no client, the answer is 404 and the database is not
            // queried.
            if (client == null)
            {
                return NotFound();
            }

            // Display names live on the PanelUser row, keyed by user name.
            var displayName = await _context.PanelUser
                .Where(u => u.Username == userId)
                .Select(u => u.DisplayName)
                .FirstOrDefaultAsync(HttpContext.RequestAborted)
                ?? userId;

            // The display name above falls back to userId when no PanelUser row matches or its
            // DisplayName is null. reply stays null if the core call throws; the error is logged
            // and the mapping still runs with null, so the caller gets 200 rather than an error
            // status.
            ValbeLia.Protos.GetPanelKeyStatesResponse? reply = null;
            try
            {
                reply = await client.WebUsers.GetPanelKeyStates(userId, HttpContext.RequestAborted);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting panel key states of {UserId} on instance {Id}", userId, id);
            }

            return Ok(LivePanelKeysMapping.ToDto(reply, userId, displayName));
        }

        // The core's panel users with their live sessions, from the core the active-instance
        // resolution picks. A failing user read answers an empty list; a failing session read
        // leaves the users listed without sessions.
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public async Task<ActionResult<List<LivePanelUserDto>>> GetPanelUsers(long id)
        {
            // The core is chosen by the same active-instance resolution as the key endpoint, and a
            // missing client gives 404.
            var client = _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (client is null)
                return NotFound();

            // This variable has no initializer, but every path that reaches the later code assigns
            // it, because the catch returns.
            GetWebUsersResponse users;
            try
            {
                users = await client.WebUsers.GetUsers(HttpContext.RequestAborted);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting web panel users for instance {Id}", id);
                // A failed user read answers 200 with an empty list, not an error status, so
                // callers cannot tell it from a core with no users.
                return Ok(new List<LivePanelUserDto>());
            }

            // The list starts empty, so a failed session read below leaves it empty and users are
            // still returned.
            List<WebPanelSessionDto> sessions = [];
            try
            {
                sessions = (await client.WebUsers.GetPanelSessions(HttpContext.RequestAborted)).Sessions.Select(s => s.ToDto()).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting web panel sessions for instance {Id}", id);
            }

            // Duplicate user entries are collapsed, keeping the latest LastLogin. For example,
            // entries for "u1" with 100 and 250 map to u1 → 250.
            var lastLogin = users.Users.GroupBy(u => u.UserId).ToDictionary(g => g.Key, g => g.Max(u => u.LastLogin));
            // The final list is the union of these keys and the session user ids, made distinct
            // with the default case-sensitive comparer and sorted ignoring case. Sessions are
            // matched to each user ignoring case, while the name and last-login lookups are exact.
            var userIds = lastLogin.Keys.ToList();
            // Display names come from PanelUser rows whose Username is in the list. Grouping keeps
            // the first name per username, so duplicate rows cannot make ToDictionary throw.
            var names = (await _context.PanelUser
                    .Where(u => userIds.Contains(u.Username))
                    .Select(u => new { u.Username, u.DisplayName })
                    .ToListAsync())
                .GroupBy(n => n.Username)
                .ToDictionary(g => g.Key, g => g.First().DisplayName);

            // Users who only have a live session are still listed, with no display name and a
            // LastLogin of 0.
            return Ok(userIds.Concat(sessions.Select(s => s.WebUserId))
                .Distinct()
                .OrderBy(u => u, StringComparer.CurrentCultureIgnoreCase)
                .Select(u => new LivePanelUserDto
                {
                    WebUserId = u,
                    DisplayName = names.GetValueOrDefault(u) ?? string.Empty,
                    LastLoginUnixSeconds = lastLogin.GetValueOrDefault(u),
                    Sessions = sessions.Where(s => string.Equals(s.WebUserId, u, StringComparison.OrdinalIgnoreCase)).ToList()
                })
                .ToList());
        }
    }
}
