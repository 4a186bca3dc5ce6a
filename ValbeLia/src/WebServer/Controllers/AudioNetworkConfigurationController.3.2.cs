/*
 * Pushes one audio network configuration to one instance that is linked to it, and reports the
 * result. The checks run in a fixed order: the configuration exists, the junction row exists, the
 * license refuse reason, the per-instance budget, then online status, operable status and license
 * capacity, and only then the gRPC load. The first checks end with 404 or 409. Every later failure
 * returns 200 with Success false and a single InstanceLoadStatus, so the caller reads the failure
 * reason from the body. A static helper builds the over-budget text, and a synchronous query tests
 * whether a configuration id exists.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AudioNetworkConfigurationController : ControllerBase
    {
        /// <summary>
        /// Loads an audio network configuration to a specific instance.
        /// </summary>
        /// <param name="audioNetworkConfigId">The ID of the audio network configuration to load</param>
        /// <param name="atherInstanceId">The ID of the instance to load the configuration to</param>
        /// <returns>Result indicating success or failure for the instance</returns>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{audioNetworkConfigId:long}/{atherInstanceId:long}/load")]
        public async Task<ActionResult<LoadConfigurationResponseDto>> LoadConfigurationForInstance(long audioNetworkConfigId, long atherInstanceId)
        {
            // Verify configuration exists
            var audioNetworkConfig = await _context.AudioNetworkConfiguration.FindAsync(audioNetworkConfigId);
            // FindAsync looks the configuration up by primary key, so a missing id returns 404
            // before any license or network work is done.
            if (audioNetworkConfig == null)
            {
                return NotFound("Audio Network Configuration not found");
            }

            // Verify the instance is associated with this configuration
            var association = await _context.AtherInstanceAudioNetworkConfiguration
                .Where(junction => junction.AudioNetworkConfigurationModelId == audioNetworkConfigId 
                                   && junction.AtherInstanceModelId == atherInstanceId)
                .Include(junction => junction.AtherInstance)
                .FirstOrDefaultAsync();

            // The query matches both ids on the junction table, so an instance and a configuration
            // that both exist but are not linked still get 404; the Include is what fills
            // association.AtherInstance for the next line.
            if (association == null)
            {
                return NotFound("This AtherInstance is not associated with this Audio Network Configuration");
            }

            var instance = association.AtherInstance;

            // Refuse a configuration whose assignments don't fit the shared license. A plain rejection (not
            // over-budget) — another configuration's temporary load is usually what's over the limit.
            var refuseReason = await _licenseProfiles.RefuseLoadReasonAsync(audioNetworkConfigId, true);
            // Any non-null reason becomes the 409 body as is; a null reason means the check passed
            // and the code moves on.
            if (refuseReason != null)
            {
                return Conflict(refuseReason);
            }

            // Refuse a configuration that doesn't fit the license, so a durable one can't be persisted over.
            var overBudget = (await _licenseProfiles.BudgetAsync(audioNetworkConfigId))
                .Where(c => c.InstanceId == atherInstanceId && c.Over).ToList();
            // BudgetAsync reports entries across the whole configuration, but only entries for
            // this instance that are flagged Over count here. For example, if two cores have
            // budget entries and only the other core is over, the list is empty and the load goes
            // ahead.
            if (overBudget.Count > 0)
            {
                // Each over entry becomes its name followed by its over items. A core named A with
                // 5 used against 4 allocated gives "A: 5 <label> (4 allocated)", and entries are
                // joined with "; ".
                return Conflict(OverBudgetMessage(overBudget));
            }

            // Get online status for all instances
            await _grpcWorker.RecheckDisconnectedInstances();
            // The reconnect attempt is awaited first so that the status snapshot includes
            // instances that just came back; the statuses are then copied into a dictionary keyed
            // by instance id.
            var statuses = _instanceManager.GetStatuses();
            var onlineStatuses = statuses.ToDictionary(s => s.Key, s => s.Value);

            // Both flags start false. An instance missing from the status map reads as offline
            // through GetValueOrDefault, and each early exit below fills in ErrorMessage and
            // FailureReason itself.
            var instanceStatus = new InstanceLoadStatus
            {
                InstanceId = instance.Id!.Value,
                InstanceName = instance.Name ?? "",
                IsOnline = onlineStatuses.GetValueOrDefault(instance.Id!.Value, false),
                LoadAttempted = false,
                LoadSuccessful = false
            };

            // Check online status
            if (!instanceStatus.IsOnline)
            {
                instanceStatus.ErrorMessage = "Instance is offline";
                instanceStatus.FailureReason = LoadFailureReason.Offline;
                var response = new LoadConfigurationResponseDto
                {
                    Success = false,
                    Message = $"Could not load configuration - instance {instance.Name} is offline",
                    InstanceStatuses = new List<InstanceLoadStatus> { instanceStatus },
                    PartialLoad = false
                };
                // Offline is reported as a 200 response with Success false, not as an HTTP error,
                // and PartialLoad is false because only one instance is involved.
                return Ok(response);
            }

            // Check operable status: a disabled core rejects the push,
            // leaving it with a stale configuration, so don't attempt the load at all
            if (!_instanceManager.IsOperable(instance.Id!.Value))
            {
                // The reason text comes from the instance's assessment; the fixed version-mismatch
                // text is used when the assessment or its Reason is null.
                instanceStatus.ErrorMessage = _instanceManager.GetAssessment(instance.Id!.Value)?.Reason
                    ?? "Core is disabled due to a version mismatch with Admin.";
                instanceStatus.FailureReason = LoadFailureReason.VersionMismatch;
                _logger.LogWarning(
                    "Refused to load configuration for instance {InstanceName} ({InstanceId}) due to the core being disabled (version mismatch)",
                    instance.Name, instance.Id);
                var response = new LoadConfigurationResponseDto
                {
                    Success = false,
                    Message = $"Could not load configuration to core {instance.Name} as it is disabled due to a version mismatch with Admin",
                    InstanceStatuses = new List<InstanceLoadStatus> { instanceStatus },
                    PartialLoad = false
                };
                return Ok(response);
            }

            // The license is shared, so the instance's assigned items have to fit it — otherwise the load would
            // just be rejected by the core with a cryptic message.
            if (await IsBlockedByLicenseCapacityAsync(instance, association.Id!.Value, instanceStatus))
            {
                // This branch sets no error fields of its own, so any ErrorMessage or
                // FailureReason on instanceStatus comes from the capacity check it was passed to.
                var response = new LoadConfigurationResponseDto
                {
                    Success = false,
                    Message = $"Could not load configuration because {instance.Name} does not have enough license capacity",
                    InstanceStatuses = new List<InstanceLoadStatus> { instanceStatus },
                    PartialLoad = false
                };
                return Ok(response);
            }

            // Load configuration to the instance
            instanceStatus.LoadAttempted = true;
            // LoadAttempted is set before the try, so a success, a rejection and an exception all
            // report that a push was tried.
            try
            {
                // The load is keyed by the junction row's id, not the configuration id, and its
                // result is an outcome enum rather than a boolean.
                var loadOutcome = await AudioEngineGrpcClient.LoadConfiguration(_context, association.Id!.Value, _webSocket);
                var success = loadOutcome == LoadConfigurationOutcome.Success;
                instanceStatus.LoadSuccessful = success;

                string message;
                if (success)
                {
                    message = "Configuration loaded successfully";
                    _logger.LogInformation(
                        "Successfully loaded configuration for instance {InstanceName} ({InstanceId})",
                        instance.Name, instance.Id);
                }
                else if (loadOutcome == LoadConfigurationOutcome.Unlicensed)
                {
                    // Unlicensed is kept apart from a generic failure because it means the core's
                    // own license check disagreed with Admin even though the earlier budget and
                    // capacity checks passed.
                    instanceStatus.FailureReason = LoadFailureReason.InsufficientLicenseCapacity;
                    message = "The core rejected the configuration for insufficient license capacity. Its licensed capacity may differ from what Admin has on record so re-push the license to this instance and try again.";
                    instanceStatus.ErrorMessage = message;
                    _logger.LogWarning(
                        "Core rejected configuration (unlicensed) for instance {InstanceName} ({InstanceId})",
                        instance.Name, instance.Id);
                }
                else
                {
                    // Any outcome other than Success or Unlicensed is treated as a plain
                    // LoadFailed.
                    message = "Failed to load configuration";
                    instanceStatus.ErrorMessage = message;
                    instanceStatus.FailureReason = LoadFailureReason.LoadFailed;
                    _logger.LogWarning(
                        "Failed to load configuration for instance {InstanceName} ({InstanceId})",
                        instance.Name, instance.Id);
                }

                // Success follows the outcome directly, so the same response shape serves all
                // three branches.
                var singleInstanceResponse = new LoadConfigurationResponseDto
                {
                    Success = success,
                    Message = message,
                    InstanceStatuses = new List<InstanceLoadStatus> { instanceStatus },
                    PartialLoad = false
                };
                return Ok(singleInstanceResponse);
            }
            catch (Exception ex)
            {
                // The exception text goes into both the instance status and the top-level message,
                // and the full exception is logged.
                instanceStatus.ErrorMessage = $"Error loading configuration: {ex.Message}";
                instanceStatus.FailureReason = LoadFailureReason.LoadFailed;
                _logger.LogError(ex, "Error loading configuration for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);
                
                var errorResponse = new LoadConfigurationResponseDto
                {
                    Success = false,
                    Message = $"Error loading configuration: {ex.Message}",
                    InstanceStatuses = new List<InstanceLoadStatus> { instanceStatus },
                    PartialLoad = false
                };
                // A thrown error is still answered with 200, in the same response shape as the
                // other failures.
                return Ok(errorResponse);
            }
        }

        /// <summary>
        /// Describes the first over-limit item per instance, for refusing an over-budget configuration.
        /// </summary>
        private static string OverBudgetMessage(IEnumerable<LicenseBudgetCore> cores)
            => "Too many items are assigned for the license, so this configuration can't be loaded until it fits: "
               + string.Join("; ", cores.Select(c => c.Name + ": "
                   + string.Join(", ", c.Items.Where(i => i.Over)
                       .Select(i => $"{i.Used} {LicenseItems.Label(i.Item)} ({i.Allocated} allocated)")))) + ". Disable or remove items, or change the allocation.";

        /// <summary>
        /// Runs a synchronous Any query and is true only when a configuration row with this id
        /// exists.
        /// </summary>
        private bool AudioNetworkConfigurationItemExists(long id)
        {
            return _context.AudioNetworkConfiguration.Any(e => e.Id == id);
        }
    }
}
