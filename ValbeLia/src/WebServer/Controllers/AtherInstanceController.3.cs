/*
 * Controller actions that manage registered cores through the database and gRPC. They share admin
 * access by creating an admin API key on the core, store an NMOS auth secret, move a core's gRPC
 * port (and optionally its stored address), delete a core along with its licences and audio entity
 * ownership, set or clear a version-mismatch acknowledgement, reinitialize a core, and push
 * database-owned settings into it. Each action first looks up the row by id and returns 404 if it
 * is missing. Some actions then use the pooled client from _instances; others open a short-lived
 * channel to the stored GrpcUri. In SetRpcPort, the row is changed only after the core reports
 * success, and a changed address triggers a trust refresh and a worker notification.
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
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.Versioning;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AtherInstanceController : ControllerBase
    {
        // ---- Admin other access ------------------------------------------

        /// <summary>
        /// Creates a second Admin access to this core - an extra admin API key named for the other
        /// Admin. The returned key is handed back in the result.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [WebServer.Filters.GrpcAsAdmin]
        [WebServer.Filters.RedundancyPrimaryOnly("id")]
        public async Task<ActionResult<CreateGrpcApiKeyResultDto>> ShareAccess(
            long id, [FromBody] ShareGrpcAccessDto request, CancellationToken cancellationToken)
        {
            // The action needs both a pooled client and a database row. If either is missing, the
            // answer is 404, so a stale client for a deleted core is not used.
            var client = _instances.GetClient(id);
            if (client is null || !await _context.AtherInstance.AnyAsync(i => i.Id == id, cancellationToken))
            {
                return NotFound();
            }

            // A null name becomes empty and fails the length check. Padding is trimmed before
            // measuring, so "  Jo " becomes "Jo". Control characters such as a newline are
            // refused, which keeps the key name on one line.
            var adminName = (request.AdminName ?? "").Trim();
            if (adminName.Length == 0 || adminName.Length > 100 ||
                adminName.Any(char.IsControl))
            {
                // Validation failures come back as a 200 result with Success false and an Error
                // text, not as a 400, so the panel reads every outcome the same way.
                return new CreateGrpcApiKeyResultDto
                {
                    Success = false,
                    Error = $"Name the other Admin in one line of at most {100} characters."
                };
            }

            // The identity is optional - local Admin shares have none, and their keys are named
            // by name alone.
            var adminId = request.AdminId?.Trim().ToLowerInvariant();
            // The identity is trimmed and lowercased before the check, so 32 uppercase hex
            // characters are accepted and used in lowercase. An identity of only whitespace trims
            // to empty and counts as absent.
            if (!string.IsNullOrEmpty(adminId) && (adminId.Length != 32 || !adminId.All(char.IsAsciiHexDigit)))
            {
                return new CreateGrpcApiKeyResultDto
                {
                    Success = false,
                    Error = "An Admin identity is 32 hexadecimal characters."
                };
            }

            // Example: name "Jo" without an identity gives "admin Jo". With an identity it gives
            // "admin:" followed by the 32 lowercase hex characters, a space and "Jo".
            var keyName = string.IsNullOrEmpty(adminId) ? $"admin {adminName}" : $"admin:{adminId} {adminName}";

            try
            {
                // The key is created with the Admin role, so the other Admin gets an admin key,
                // not a narrower one.
                var response = await client.CreateApiKey(
                    keyName, AuthRole.Admin, expiresAtUnix: 0, cancellationToken: cancellationToken);

                // A Success status without a key still counts as a failure, because there would be
                // nothing to return. The core's own error text is used when it sends one.
                if (response.Status != AudioActionStatus.Success || string.IsNullOrEmpty(response.ApiKey))
                {
                    return new CreateGrpcApiKeyResultDto
                    {
                        Success = false,
                        Error = string.IsNullOrEmpty(response.Error) ? "The core didn't create a key." : response.Error
                    };
                }

                // Only the key name and the key's id are logged. The secret key value appears only
                // in the returned result.
                _log.LogInformation(
                    "Shared admin access to instance {Id} with {Name} (key {KeyId})",
                    id, keyName, response.Info?.Id);

                return new CreateGrpcApiKeyResultDto
                {
                    Success = true,
                    ApiKey = response.ApiKey,
                    Info = response.Info?.ToDto()
                };
            }
            catch (RpcException ex)
            {
                // Only RpcException is turned into a failure result here. Any other exception
                // propagates out of the action.
                return new CreateGrpcApiKeyResultDto { Success = false, Error = GrpcAuthError(ex) };
            }
        }

        /// <summary>
        /// Turns a gRPC call the core rejected into a message for the panel.
        /// </summary>
        private static string GrpcAuthError(RpcException ex) => ex.StatusCode switch
        {
            Grpc.Core.StatusCode.PermissionDenied =>
                "The core needs an admin key for this. Admin's key on this core isn't an admin key.",
            Grpc.Core.StatusCode.Unimplemented => "This core doesn't support gRPC authentication. Update the core.",
            Grpc.Core.StatusCode.Unauthenticated =>
                "The core refused Admin's credentials. Enrol an API key for Admin, or change the mode from the core's local socket.",
            _ => "The core returned an error: " + ex.Status.Detail
        };

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> SetNmosAuthSecret(long id, [FromBody] NmosAuthSecretDto dto)
        {
            var row = await _context.AtherInstance.FindAsync(id);
            if (row == null)
            {
                return NotFound();
            }

            // Blank or whitespace-only input clears the stored secret to null; anything else is
            // stored trimmed. Only the database row changes: the core is not called and workers
            // are not notified.
            row.NmosAuthSecret = string.IsNullOrWhiteSpace(dto.Secret) ? null : dto.Secret.Trim();
            await _context.SaveChangesAsync();

            return NoContent();
        }

        // ---- Core RPC port ------------------------------------------------

        /// <summary>
        /// Moves a connected core's gRPC server to a new port, and - on request - the Admin
        /// address with it.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SetRpcPortResultDto>> SetRpcPort(
            long id, [FromBody] SetRpcPortRequestDto dto, CancellationToken cancellationToken)
        {
            // The range is checked before the database lookup, so an out-of-range port gets 400
            // even for an unknown id.
            if (dto.RpcPort is < 1 or > 65535)
            {
                return BadRequest("The RPC port must be between 1 and 65535.");
            }

            var instance = await _context.AtherInstance.FindAsync([id], cancellationToken);
            if (instance == null)
            {
                return NotFound();
            }

            // Resolve the Admin address up front, so a core whose address can't carry a port is
            // refused before it's told to move and strand.
            var newGrpcUri = instance.GrpcUri;
            if (dto.UpdateGrpcUri)
            {
                // WithPort returns null when it cannot put a port into the stored address. That
                // case is refused here, before the core is asked to move.
                newGrpcUri = GrpcAddress.WithPort(instance.GrpcUri, dto.RpcPort);
                if (newGrpcUri == null)
                {
                    return BadRequest(
                        $"Admin can't put a port into the gRPC address '{instance.GrpcUri}'. Fix the address first, or leave it unchanged.");
                }

                // The duplicate check runs only when the address actually changes. The comparison
                // ignores case, but the query uses the database's own equality, so a row differing
                // only in case may not be found.
                if (!string.Equals(newGrpcUri, instance.GrpcUri, StringComparison.OrdinalIgnoreCase) &&
                    await _context.AtherInstance.AnyAsync(
                        i => i.Id != id && i.GrpcUri == newGrpcUri, cancellationToken))
                {
                    return Conflict($"Another core is already registered at {newGrpcUri}.");
                }
            }

            // Connectivity is checked only after the address is validated, so an unusable address
            // gets 400 even when the core is offline.
            var client = _instances.GetClient(id);
            if (client == null || !client.IsAlive)
            {
                return StatusCode(StatusCodes.Status503ServiceUnavailable,
                    "The core is not connected, so its RPC port can't be changed.");
            }

            // A core that predates port moves doesn't have the method; its capability catalogue
            // says so without a call.
            var capabilities = _capabilities.Get(id);
            // The capability catalogue decides only when reflection is available. Without
            // reflection the call is tried, and an Unimplemented answer is caught below with the
            // same 409.
            if (capabilities is { ReflectionAvailable: true } && !capabilities.Supports(SetRpcPortRpc))
            {
                return Conflict(SetRpcPortUnsupported);
            }

            SetRpcPortResponse response;
            try
            {
                // Call failures map to distinct statuses: Unimplemented becomes 409,
                // PermissionDenied or Unauthenticated becomes 403 with the GrpcAuthError text, and
                // any other RPC error is logged and becomes 502.
                response = await client.SetRpcPort(dto.RpcPort, cancellationToken);
            }
            catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
            {
                return Conflict(SetRpcPortUnsupported);
            }
            catch (RpcException ex) when (ex.StatusCode is Grpc.Core.StatusCode.PermissionDenied or Grpc.Core.StatusCode.Unauthenticated)
            {
                return StatusCode(StatusCodes.Status403Forbidden, GrpcAuthError(ex));
            }
            catch (RpcException ex)
            {
                _log.LogWarning(ex, "SetRpcPort to {Port} failed for instance {InstanceId}", dto.RpcPort, id);
                return StatusCode(StatusCodes.Status502BadGateway,
                    $"The core didn't answer the port change ({ex.StatusCode}: {ex.Status.Detail}).");
            }

            // The result starts from the stored address. Its port is the core's reported port when
            // that is above zero, otherwise the stored one, so a refusal still shows a sensible
            // port.
            var result = new SetRpcPortResultDto
            {
                Status = response.Status,
                Error = string.IsNullOrWhiteSpace(response.Error) ? null : response.Error,
                RpcPort = response.RpcPort > 0 ? (int)response.RpcPort : instance.RpcPort,
                GrpcUri = instance.GrpcUri,
            };

            // A refused change returns 200 with the core's own status and error, and the database
            // is left untouched.
            if (response.Status != SystemActionStatus.Success)
            {
                _log.LogInformation(
                    "Instance {InstanceId} refused RPC port {Port}: {Status} {Error}",
                    id, dto.RpcPort, response.Status, response.Error);
                return Ok(result);
            }

            // What the core is now actually on - by construction the one asked for, but trust the
            // answer rather than assume it.
            var appliedPort = response.RpcPort > 0 ? (int)response.RpcPort : dto.RpcPort;
            // If the core reports a port other than the one asked for, the address is rebuilt with
            // the reported port. Example: asked 5001, answered 5002, so the address gets 5002. If
            // that rebuild returns null, the earlier address for the requested port is kept.
            if (dto.UpdateGrpcUri && appliedPort != dto.RpcPort)
            {
                newGrpcUri = GrpcAddress.WithPort(instance.GrpcUri, appliedPort) ?? newGrpcUri;
            }

            // The change flag is computed before GrpcUri is overwritten, because after the
            // assignment the comparison would always be equal.
            var uriChanged = !string.Equals(newGrpcUri, instance.GrpcUri, StringComparison.OrdinalIgnoreCase);
            instance.RpcPort = appliedPort;
            instance.GrpcUri = newGrpcUri;
            // CancellationToken.None is used because the core has already moved by this point.
            // Cancelling here would leave the row pointing at the old port.
            await _context.SaveChangesAsync(CancellationToken.None);

            _log.LogInformation(
                "Instance {InstanceId} moved its gRPC server to port {Port}; Admin address {Uri}",
                id, appliedPort, instance.GrpcUri);

            // A new address needs the core's trust read again and the workers told.
            if (uriChanged)
            {
                // The trust refresh and worker notification run only when the address changed. A
                // port move with UpdateGrpcUri false saves RpcPort without either.
                await RefreshCoreTrust(id);
                await NotifyWorkers(CrudOperation.Update, instance);
            }

            result.RpcPort = appliedPort;
            result.GrpcUri = instance.GrpcUri;
            result.GrpcUriChanged = uriChanged;
            return Ok(result);
        }

        /// <summary>
        /// True when a new, non-empty audio provider differs from the previous one.
        /// </summary>
        internal static bool AudioProviderChanged(string? before, string? after) =>
            !string.IsNullOrEmpty(after) && !string.Equals(before ?? "", after, StringComparison.Ordinal);

        /// <summary>
        /// Re-reads both device lists off the core after it switched its audio provider, and
        /// records in the result whether that worked.
        /// </summary>
        private async Task RefreshAudioDevicesAfterProviderChange(long id, GrpcChannel channel,
            AtherInstanceApplyResultDto result)
        {
            // The attempt is flagged before any call, so the result shows an attempt even when the
            // first read throws.
            result.AudioDevicesRefreshAttempted = true;
            try
            {
                // The input list is read first. If it throws, the output list is not read and
                // AudioDevicesRefreshed stays unset. The exception is recorded in the result
                // instead of being rethrown.
                await _inventory.RefreshInputAudioDevicesAsync(_context, id, channel, false, CancellationToken.None);
                await _inventory.RefreshOutputAudioDevicesAsync(_context, id, channel, false, CancellationToken.None);
                result.AudioDevicesRefreshed = true;
            }
            catch (Exception ex)
            {
                _log.LogWarning(ex,
                    "Instance {InstanceId} changed its audio provider but its sound cards couldn't be read again",
                    id);
                // RPC failures are reported as their status code and detail; other exceptions as
                // their message.
                result.AudioDevicesRefreshError = ex is RpcException rpc
                    ? $"{rpc.StatusCode}: {rpc.Status.Detail}"
                    : ex.Message;
            }
        }

        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}")]
        [WebServer.Filters.AllowDisabledCore]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var AtherInstanceItem = await _context.AtherInstance.FindAsync(id);
            if (AtherInstanceItem == null)
            {
                return NotFound();
            }
            
            // Licence assignments are removed in the same unit of work as the row, and are saved
            // together by the SaveChangesAsync below.
            var licensesAssignedToAtherInstance =
                await _context.AssignedLicense.Where(a => a.AtherInstanceModelId == id).ToListAsync();
            if (licensesAssignedToAtherInstance.Any())
            {
                _context.AssignedLicense.RemoveRange(licensesAssignedToAtherInstance);
            }

            // Release the audio entities owned by this instance's configurations.
            await AudioEntityOwnership.RemoveForJunctionsAsync(_context,
                _context.AtherInstanceAudioNetworkConfiguration.IgnoreQueryFilters()
                    .Where(j => j.AtherInstanceModelId == id).Select(j => j.Id!.Value));

            // Audio ownership is released just above. Junctions are read with query filters
            // ignored, so filtered-out configurations of this instance are included before the row
            // is removed.
            _context.AtherInstance.Remove(AtherInstanceItem);
            await _context.SaveChangesAsync();

            // Workers are notified only after the save succeeds, and are given the removed entity.
            await NotifyWorkers(CrudOperation.Destroy, AtherInstanceItem);

            return NoContent();
        }

        /// <summary>
        /// Puts a disabled core back in service after the operator accepted the incompatible version pair.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [WebServer.Filters.AllowDisabledCore]
        public async Task<IActionResult> EnableDespiteVersionMismatch(long id)
        {
            var instance = await _context.AtherInstance.FindAsync(id);
            if (instance == null)
            {
                return NotFound();
            }

            // Only a core assessed as Incompatible can be enabled this way. A missing assessment
            // or any other compatibility value gets 409.
            var assessment = _instances.GetAssessment(id);
            if (assessment is not { Compatibility: VersionCompatibility.Incompatible })
            {
                return Conflict(new { code = "core_not_disabled",
                    message = "This core is not disabled for a version mismatch." });
            }

            var adminVersion = ValbeLia.Versioning.AdminVersion.Current.ToString();

            // The acknowledgement stores the exact pair, meaning the core version the core
            // reported and the running admin version, so a later change to either produces a
            // different pair.
            instance.AcknowledgedCoreVersion = assessment.ReportedCoreVersion;
            instance.AcknowledgedAdminVersion = adminVersion;
            await _context.SaveChangesAsync();

            // The in-memory override is set after the database save, so a failed save leaves the
            // core still disabled in memory.
            _instances.SetOverride(id, assessment.ReportedCoreVersion, adminVersion);

            _log.LogWarning(
                "Operator enabled core {InstanceId} despite version mismatch (core {Core}, admin {Admin}).",
                id, assessment.ReportedCoreVersion, adminVersion);

            return NoContent();
        }

        /// <summary>
        /// Clears a prior 'enable despite mismatch' acknowledgement so a later version change is
        /// gated again.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [WebServer.Filters.AllowDisabledCore]
        public async Task<IActionResult> ClearVersionMismatchOverride(long id)
        {
            var instance = await _context.AtherInstance.FindAsync(id);
            if (instance == null)
            {
                return NotFound();
            }

            // The database is written only when something was set. The in-memory override is
            // cleared either way, so memory and database end up matching.
            if (instance.AcknowledgedCoreVersion != null || instance.AcknowledgedAdminVersion != null)
            {
                instance.AcknowledgedCoreVersion = null;
                instance.AcknowledgedAdminVersion = null;
                await _context.SaveChangesAsync();
            }

            _instances.SetOverride(id, null, null);
            return NoContent();
        }

        /// <summary>
        /// Reinitialize a core from its config file
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<IActionResult> ReinitializeInstance(long id)
        {
            var newSystem = await _context.AtherInstance.FindAsync(id);
            if (newSystem == null)
            {
                return NotFound();
            }

            // A fresh channel to the stored address is used rather than the pooled client. Any
            // exception, including the 30-second deadline expiring, ends as 502.
            using var grpcChannel = Utilities.CreateGrpcChannel(newSystem.GrpcUri);
            var client = new global::ValbeLia.Protos.SystemService.SystemServiceClient(grpcChannel);
            var response = new Empty();
            try
            {
                var systemReinitialized = await client.ReinitializeSystemAsync(response, deadline: DateTime.UtcNow.AddSeconds(30));
                if (systemReinitialized.Status != SystemActionStatus.Success)
                {
                    return StatusCode(StatusCodes.Status502BadGateway, "The instance could not stop everything");
                }
            }
            catch (Exception e)
            {
                _log.LogError(e, "Could not stop everything on instance {InstanceId}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }

            return NoContent();
        }
        
        /// <summary>
        /// Reads a core's settings over a short-lived channel with UserData 0 and no deadline.
        /// Exceptions reach the caller unchanged, and the channel is disposed on return.
        /// </summary>
        internal static async Task<SystemSettings> GetConfigurationFromGrpcServer(string grpcUri)
        {
            using var grpcChannel = Utilities.CreateGrpcChannel(grpcUri);
            var client = new global::ValbeLia.Protos.SystemService.SystemServiceClient(grpcChannel);

            var response = new global::ValbeLia.Protos.GetSystemSettingsRequest()
            {
                UserData = 0
            };
            try
            {
                return (await client.GetSystemSettingsAsync(response)).SystemSettings;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the audio configuration given in the DB into the core.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<IActionResult> LoadConfiguration(long id)
        {
            var AtherInstanceItem = await _context.AtherInstance.FindAsync(id);
            if (AtherInstanceItem == null)
            {
                return NotFound();
            }

            using var grpcChannel = Utilities.CreateGrpcChannel(AtherInstanceItem.GrpcUri);
            var client = new global::ValbeLia.Protos.SystemService.SystemServiceClient(grpcChannel);

            try
            {
                // One deadline is shared by both the get and the set call, so together they get 10
                // seconds, not 10 each.
                var deadline = DateTime.UtcNow.AddSeconds(10);

                // Start from the core's own settings, not a fresh object, so the set below keeps
                // what is already there.
                var current = await client.GetSystemSettingsAsync(
                    new global::ValbeLia.Protos.GetSystemSettingsRequest() { UserData = 0 }, deadline: deadline);
                var merged = current.SystemSettings;

                // The provider is captured before the admin-owned fields are applied, so a switch
                // made by those fields can be detected afterwards.
                var providerBefore = merged.AudioProvider;
                ApplyAdminOwnedSettings(merged, AtherInstanceItem,
                    WebPanelSupport.ModeOf(PanelCapabilities(AtherInstanceItem.Id), current.SystemSettings));

                var response = await client.SetSystemSettingsAsync(
                    new global::ValbeLia.Protos.SetSystemSettingsRequest() { UserData = 0, SystemSettings = merged },
                    deadline: deadline);
                if (response.Status != SystemActionStatus.Success)
                {
                    return StatusCode(StatusCodes.Status502BadGateway, "The instance did not apply the settings");
                }

                // After a provider switch, re-read the sound cards from the new audio system.
                if (AudioProviderChanged(providerBefore, merged.AudioProvider))
                {
                    // The result object is thrown away, so a failed device refresh is only logged
                    // inside the helper and the action still returns 204.
                    await RefreshAudioDevicesAfterProviderChange(id, grpcChannel, new AtherInstanceApplyResultDto());
                }
            }
            catch (Exception ex)
            {
                // This catch covers the get and set calls. A non-Success set status returns 502
                // earlier with its own message.
                _log.LogError(ex, "Could not execute the system settings");
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }

            // A failed get or set call ends as 502 above; otherwise 204 is returned.
            return NoContent();
        }
    }
}
