using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;
using Makaretu.Dns;
using ValbeLia.Services.Licensing;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AudioNetworkConfigurationController : ControllerBase
    {
        /// <summary>
        /// Loads an Audio Network Configuration to one specific QuameniaInstance by Id.
        /// This works on an instance that is offline as well as an instance that is online. If it is offline, then it will simply
        /// say that the load couldn't complete because it is offline, and we ask the user to try again when the instance is
        /// back online.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{audioNetworkConfigId:long}/{quameniaInstanceId:long}/load")]
        public async Task<ActionResult<LoadConfigurationResponseDto>> LoadConfigurationForInstance(long audioNetworkConfigId, long quameniaInstanceId)
        {
            var audioNetworkConfigurationModel = await _context.AudioNetworkConfiguration.FindAsync(audioNetworkConfigId);
            if (audioNetworkConfigurationModel == null)
            {
                return NotFound("Audio Network Configuration not found");
            }

            var association = await _context.AtherInstanceAudioNetworkConfiguration
                .Where(junction => junction.AudioNetworkConfigurationModelId == audioNetworkConfigId && junction.AtherInstanceModelId == quameniaInstanceId)
                .Include(junction => junction.AtherInstance)
                .FirstOrDefaultAsync();

            // Not associated means 404 even if both the configuration and the instance exist.
            if (association == null)
            {
                return NotFound("This QuameniaInstance is not associated with this Audio Network Configuration");
            }

            var configured = association.AtherInstance;

            // A redundant standby mirrors its cluster active core's configuration, so it isn't loaded directly.
            // Loading it here could choose to refuse or could load a different configuration than the cluster is actually running,
            // so point the user at the cluster's active core from the Redundancy page instead.
            var passiveMembers = await RedundancyClusterService.PassiveMembersAsync(_context, audioNetworkConfigId);
            // Keyed by the requested member's id, with the id of the core actually running its
            // cluster as the value. A member of a cluster that hasn't been activated has no entry.
            var currentActives = await _redundancy.CurrentActivesAsync(audioNetworkConfigId);
            // Only a passive member that isn't currently acting as its cluster's active core is
            // turned away. After a failover, a former standby appears in currentActives and
            // continues to the load below.
            if (passiveMembers.Contains(quameniaInstanceId) && !currentActives.ContainsKey(quameniaInstanceId))
            {
                return Ok(new LoadConfigurationResponseDto
                {
                    Success = false,
                    Message = configured.Name + " is a standby or witness in a redundancy cluster, so it isn't loaded directly: " +
                        "apply the cluster's active core instead.",
                    InstanceStatuses = new List<InstanceLoadStatus>
                    {
                        new InstanceLoadStatus
                        {
                            InstanceId = quameniaInstanceId, InstanceName = configured.Name, IsOnline = true,
                            ErrorMessage = "Mirrors its active core in a redundancy cluster, so it isn't loaded directly.",
                            FailureReason = LoadFailureReason.Mirrors
                        }
                    }
                });
            }

            // A redundancy cluster that's been activated runs on its active core rather than on the member named here, so load that core instead:
            // applying this configuration to a mirroring standby would restart it and disturb the running cluster.
            // If this instance isn't a member in an activated cluster, it loads as it always has.
            var instance = currentActives.TryGetValue(quameniaInstanceId, out var currentActive)
                ? await _context.AtherInstance.FirstAsync(i => i.Id == currentActive)
                : configured;
            // This check is configuration-wide, not per instance, so it returns 409 Conflict
            // instead of an OK body with an instance status.
            var refusal = await _profiles.RefuseLoadReasonAsync(audioNetworkConfigId, true);
            if (refusal != null)
            {
                return Conflict(refusal);
            }

            // the license budget doesn't fit
            var overBudget = (await _profiles.BudgetAsync(audioNetworkConfigId)).Where(c => c.InstanceId == quameniaInstanceId && c.Over).ToList();
            // Only this instance's budget line can block. Other instances being over budget
            // doesn't stop this load.
            if (overBudget.Count > 0)
            {
                return Conflict(ConfigurationActivationService.OverBudgetMessage(overBudget));
            }

            // Recheck any disconnected or disabled instances so their online state is up to date before we decide to load.
            // This way, if an instance came online in between CheckInstanceStatuses cycles, we can still attempt to load it now rather than refusing because Admin's view is stale.
            await _grpcWorker.RecheckDisconnectedInstances();
            var disconnectedStatuses = _atherInstanceManager.GetStatuses().ToDictionary(s => s.Key, s => s.Value);
            // The lookup uses the resolved instance's id. An instance missing from the status map
            // counts as offline, the same as one reported false.
            var isOnline = disconnectedStatuses.TryGetValue(instance.Id.Value, out var online) && online;

            // Built from the resolved instance. When the request was redirected to an active core,
            // this status line names that core, not the member in the URL.
            var instanceStatus = new InstanceLoadStatus
            {
                InstanceId = instance.Id.Value,
                InstanceName = instance.Name ?? "",
                IsOnline = isOnline,
                LoadAttempted = false,
                LoadSuccessful = false
            };

            // Offline, version and license refusals below all answer 200 OK with Success false, so
            // clients must read the body and not just the status code.
            if (!isOnline)
            {
                instanceStatus.ErrorMessage = "Instance is offline";
                instanceStatus.FailureReason = LoadFailureReason.Offline;
                return Ok(new LoadConfigurationResponseDto
                {
                    Success = false,
                    Message = "Could not load configuration - instance " + instance.Name + " is offline",
                    InstanceStatuses = new List<InstanceLoadStatus> { instanceStatus },
                    PartialLoad = false
                });
            }

            // Check if the core is disabled due to core–Admin version mismatch (knowing what fields the core supports because of its version)
            if (!_atherInstanceManager.IsOperable(instance.Id.Value))
            {
                // Prefer the assessment's own reason. The fixed text is used only when no
                // assessment or reason is available.
                instanceStatus.ErrorMessage = _atherInstanceManager.GetAssessment(instance.Id.Value)?.Reason ?? "Core is disabled due to a version mismatch with Admin.";
                instanceStatus.FailureReason = LoadFailureReason.VersionMismatch;
                _logger.LogWarning("Refused to load configuration for instance {InstanceName} ({InstanceId}) due to the core being disabled (version mismatch)", instance.Name, instance.Id);

                return Ok(new LoadConfigurationResponseDto
                {
                    Success = false,
                    Message = "Could not load configuration to core " + instance.Name + " as it is disabled due to a version mismatch with Admin",
                    InstanceStatuses = new List<InstanceLoadStatus> { instanceStatus },
                    PartialLoad = false
                });
            }

            // Check license capacity before attempting to load the configuration, so we can give a more specific error message if that's why it's refused.
            var blockedByLicense = await _activation.IsBlockedByLicenseCapacityAsync(instance, association.Id.Value, instanceStatus);
            if (blockedByLicense)
            {
                return Ok(new LoadConfigurationResponseDto
                {
                    Success = false,
                    Message = "Could not load configuration because " + instance.Name + " does not have enough license capacity",
                    InstanceStatuses = new List<InstanceLoadStatus> { instanceStatus },
                    PartialLoad = false
                });
            }

            // Set before the try so that the exception path also reports that a load was
            // attempted.
            instanceStatus.LoadAttempted = true;

            try
            {
                // The junction id comes from the requested member's association, even when the
                // instance passed in is the redirected active core.
                var load = await AudioEngineGrpcClient.LoadConfigurationDetailed(_context, association.Id.Value, _websockets, instance);
                var outcome = load.Outcome;
                var loadSuccessful = outcome == LoadConfigurationOutcome.Success;
                instanceStatus.LoadSuccessful = loadSuccessful;
                // Problems are copied to a list whether or not the load succeeded, so a successful
                // load can still carry warnings.
                instanceStatus.Problems = load.Problems.ToList();

                string message;
                if (loadSuccessful)
                {
                    message = "Configuration loaded successfully";
                    _logger.LogInformation("Successfully loaded configuration for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);
                }
                else if (outcome == LoadConfigurationOutcome.Unlicensed)
                {
                    // the core said the license is not enough, but we didn't think it was over budget
                    instanceStatus.FailureReason = LoadFailureReason.InsufficientLicenseCapacity;
                    message = "The core rejected the configuration for insufficient license capacity. " +
                        "Its licensed capacity may differ from what Admin has on record" +
                        " so re-push the license to this instance and try again.";
                    instanceStatus.ErrorMessage = message;
                    _logger.LogWarning("Core rejected configuration (unlicensed) for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);
                }
                else
                {
                    // The core refused the configuration.
                    // Surface its actual reason to the user and onto this instance's status line, instead of just saying "failed".
                    message = ConfigurationActivationService.RefusalMessage(load.Problems);
                    instanceStatus.ErrorMessage = message;
                    instanceStatus.FailureReason = LoadFailureReason.LoadFailed;
                    _logger.LogWarning("Failed to load configuration for instance {InstanceName} ({InstanceId}): {Problems}", instance.Name, instance.Id, message);
                }

                return Ok(new LoadConfigurationResponseDto
                {
                    Success = loadSuccessful,
                    Message = message,
                    InstanceStatuses = new List<InstanceLoadStatus> { instanceStatus },
                    PartialLoad = false,
                    Validation = (await _validation.ValidateAsync(audioNetworkConfigId))
                        .Where(p => p.InstanceId == null || p.InstanceId == quameniaInstanceId)
                        .Select(ConfigurationProblemDto.From).ToList()
                });
            }
            catch (Exception ex)
            {
                // The exception message is returned to the caller as is, both on the status line
                // and in the top-level message.
                instanceStatus.ErrorMessage = "Error loading configuration: " + ex.Message;
                instanceStatus.FailureReason = LoadFailureReason.LoadFailed;
                _logger.LogError(ex, "Error loading configuration for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);

                // Validation is left unset on this path because ValidateAsync is only reached
                // after a load call returns.
                return Ok(new LoadConfigurationResponseDto
                {
                    Success = false,
                    Message = "Error loading configuration: " + ex.Message,
                    InstanceStatuses = new List<InstanceLoadStatus> { instanceStatus },
                    PartialLoad = false
                });
            }
        }

        private bool AudioNetworkConfigurationItemExists(long id)
        {
            return _context.AudioNetworkConfiguration.Any(e => e.Id == id);
        }
    }
}
