/*
 * Loads a stored audio network configuration onto every core instance linked to it, then reports
 * the outcome for each instance. The load is refused up front if the configuration clashes with a
 * core's license or is over its license budget. Otherwise the configuration is marked active,
 * license assignments are pushed, and redundancy and Intramesh clusters are applied, with failures
 * kept as notes. Each junction row is then put into exactly one case: passive mirror, offline,
 * inoperable core, blocked by license capacity, or an actual gRPC load. Cores outside the
 * configuration are cleared last, and the counts gathered in the loop decide the response flags
 * and message. The two copy helpers duplicate a junction's stream and device rows onto another
 * junction id.
 */
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Models;
using Microsoft.EntityFrameworkCore;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AudioNetworkConfigurationController : ControllerBase
    {
        /// <summary>
        /// Copies every input stream row of one instance-configuration junction onto another
        /// junction, keeping all stream fields and changing only the owning junction id
        /// </summary>
        private static async Task CopyInputDeviceAudioStreams(AppDbContext ctx, long oldJunctionId, long newJunctionId)
        {
            // The source rows are loaded in full before any copy is added, so the new rows never
            // appear in the query they come from
            var streams = await ctx.InputDeviceAudioStream
                .Where(e => e.QuameniaInstanceAudioNetworkConfigurationModelId == oldJunctionId)
                .ToListAsync();
            foreach (var s in streams)
            {
                // Id is set to null so each copy is added as a new row and does not reuse the key
                // of the row it was made from
                ctx.InputDeviceAudioStream.Add(new InputDeviceAudioStreamModel
                {
                    Id = null,
                    QuameniaInstanceAudioNetworkConfigurationModelId = newJunctionId,
                    StreamName = s.StreamName,
                    SessionId = s.SessionId,
                    DeviceId = s.DeviceId,
                    SampleRate = s.SampleRate,
                    ProvisionedAt = s.ProvisionedAt
                });
            }
            // One save for the whole batch, so the copies are written together after the loop
            // rather than one by one
            await ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Same copy as for input streams, applied to the output device rows of the junction
        /// </summary>
        private static async Task CopyOutputDeviceAudio(AppDbContext ctx, long oldJunctionId, long newJunctionId)
        {
            var devices = await ctx.OutputDeviceAudio
                .Where(e => e.QuameniaInstanceAudioNetworkConfigurationModelId == oldJunctionId)
                .ToListAsync();
            foreach (var d in devices)
            {
                ctx.OutputDeviceAudio.Add(new OutputDeviceAudioModel
                {
                    Id = null,
                    QuameniaInstanceAudioNetworkConfigurationModelId = newJunctionId,
                    StreamName = d.StreamName,
                    SessionId = d.SessionId,
                    DeviceId = d.DeviceId,
                    SampleRate = d.SampleRate,
                    ProvisionedAt = d.ProvisionedAt
                });
            }
            // As with the input streams, one save commits all the copied output rows
            await ctx.SaveChangesAsync();
        }

        // Json form of a license capacity result showing what was over and what the core really has
        private static LicenseCapacityDetail BuildCapacityDetail(ValbeLia.Services.LicenseCapacityResult capacity)
        {
            // Shortfall per item is assigned minus licensed, for example 10 assigned against 8
            // licensed gives 2; ToDictionary throws if two shortfalls share the same item
            return new LicenseCapacityDetail
            {
                Required = capacity.Required,
                Capacity = capacity.Capacity,
                Shortfall = capacity.Shortfalls.ToDictionary(s => s.Item, s => s.Assigned - s.Licensed),
                IsDemo = capacity.IsDemo
            };
        }

        // true when the instance exceeds its license capacity and so was not loaded
        private async Task<bool> IsBlockedByLicenseCapacityAsync(QuameniaInstanceModel instance, long associationId, InstanceLoadStatus instanceStatus)
        {
            // Declared outside the try so it stays usable after the catch, which returns early
            ValbeLia.Services.LicenseCapacityResult capacity;
            try
            {
                // A preflight that throws does not block the load; the exception is logged and the
                // instance is treated as within capacity
                capacity = await ValbeLia.Services.LicenseCapacityPreflight.EvaluateAsync(_context, _quameniaInstanceManager, instance, associationId, _logger);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "License capacity check failed for instance {InstanceName} ({InstanceId}) so loading anyway", instance.Name, instance.Id);
                return false;
            }

            // Checked before the insufficiency test, so an instance that is both mismatched and
            // short is reported as a mismatch. The status object passed in is filled here as a
            // side effect, and the caller reads it after a true result
            if (capacity.CapacityMismatch)
            {
                // The core and Admin disagree on the license capacity, so surface that instead of telling the operator
                // the instance cannot take the configuration
                instanceStatus.FailureReason = LoadFailureReason.LicenseMismatch;
                instanceStatus.ErrorMessage = capacity.BuildMismatchMessage();
                instanceStatus.LicenseCapacity = BuildCapacityDetail(capacity);
                _logger.LogWarning(
                    "Skipped loading configuration for instance {InstanceName} ({InstanceId}). Core and Admin disagree on [{Items}] so re-push is required",
                    instance.Name, instance.Id, string.Join(", ", capacity.MismatchedItems));
                return true;
            }

            // Enough capacity leaves the status untouched, and the caller goes on to the real load
            if (!capacity.IsInsufficient)
            {
                return false;
            }

            // Short on capacity: the failure reason, message and per-item shortfall detail are
            // written into the status the caller will return
            instanceStatus.FailureReason = LoadFailureReason.InsufficientLicenseCapacity;
            instanceStatus.ErrorMessage = capacity.BuildErrorMessage();
            instanceStatus.LicenseCapacity = BuildCapacityDetail(capacity);
            _logger.LogWarning(
                "Skipped loading configuration for instance {InstanceName} ({InstanceId}): {Shortfalls} ({CapacitySource})",
                instance.Name, instance.Id, ValbeLia.Services.Licensing.LicenseItems.Describe(capacity.Shortfalls), capacity.Source);
            return true;
        }

        /// <summary>
        /// Writes are required, and the route id must parse as a long or the route does not match
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{audioNetworkConfigId:long}/load")]
        public async Task<ActionResult<LoadConfigurationResponseDto>> LoadConfiguration(long audioNetworkConfigId)
        {
            // FindAsync looks up by primary key and gives null for an unknown id, which becomes a
            // 404 before anything is changed
            var audioNetworkConfig = await _context.AudioNetworkConfiguration.FindAsync(audioNetworkConfigId);
            if (audioNetworkConfig == null)
            {
                return NotFound("Audio Network Configuration not found");
            }

            // A core holds one license at a time so loading a configuration that belongs to a different license would
            // fail the whole push leaving the core with nothing and the instances in a mixed state
            var licenseConflict = await _licenseProfileService.RefuseLoadReasonAsync(audioNetworkConfigId, false);
            // A non-null reason is sent back as 409 unchanged; false is passed as the method's
            // second argument
            if (licenseConflict != null)
            {
                return Conflict(licenseConflict);
            }

            // One license per machine so the budget is checked across every instance the configuration loads onto
            var overBudget = (await _licenseProfileService.BudgetAsync(audioNetworkConfigId)).Where(c => c.Over).ToList();
            // Only entries flagged Over block the load, and every one of them goes into the
            // conflict message
            if (overBudget.Count > 0)
            {
                return Conflict(OverBudgetMessage(overBudget));
            }

            // mark it before telling the cores so their refresh sees this configuration as the active one
            await _licenseProfileService.MarkActiveConfigurationAsync(audioNetworkConfigId);

            // Licensing config is pushed first so a newly loading instance is already licensed for the incoming configurations
            // capacity the moment it applies that configuration
            var meshNotes = new List<string>();
            try
            {
                // If this push throws, the redundancy apply after it is skipped too, and the note
                // still names the redundancy clusters
                await _licenseProfileService.PushActiveAssignmentsAsync();
                // Each cluster apply returns notes that go back to the caller in MeshNotes rather
                // than failing the request
                var redundancyNotes = await _redundancy.ApplyAsync(audioNetworkConfigId);
                meshNotes.AddRange(redundancyNotes);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Could not apply the redundancy clusters of configuration {Configuration}", audioNetworkConfigId);
                meshNotes.Add("The redundancy clusters could not be applied: " + ex.Message);
            }

            // and one for the Intramesh clusters
            try
            {
                // Kept in its own try so Intramesh clusters are still applied when the redundancy
                // step failed
                var meshClusterNotes = await _intramesh.ApplyAsync(audioNetworkConfigId);
                meshNotes.AddRange(meshClusterNotes);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Could not apply the Intramesh clusters of configuration {Configuration}", audioNetworkConfigId);
                meshNotes.Add("The Intramesh clusters could not be applied: " + ex.Message);
            }

            // A redundancy cluster's passive core only mirrors its active core and is never loaded with this configuration directly.
            var passive = await ValbeLia.Services.RedundancyClusterService.PassiveMembersAsync(_context, audioNetworkConfigId);

            // Junction rows link this configuration to instances; the Include loads each row's
            // instance so its name and id can be read in the loop
            var associatedInstances = await _context.QuameniaInstanceAudioNetworkConfiguration
                .Where(junction => junction.AudioNetworkConfigurationModelId == audioNetworkConfigId)
                .Include(junction => junction.QuameniaInstance)
                .ToListAsync();

            // This check runs after the configuration has already been marked active and its
            // clusters applied
            if (!associatedInstances.Any())
            {
                return BadRequest("No QuameniaInstances are associated with this Audio Network Configuration");
            }

            // Ensure we have the latest connection state before checking
            await _grpcWorker.RecheckDisconnectedInstances();

            // Get current status of all instances
            var instanceStatuses = _quameniaInstanceManager.GetStatuses(); // instance id -> is connected
            // Copied into a dictionary for lookups by instance id inside the loop
            var statusDict = instanceStatuses.ToDictionary(s => s.Key, s => s.Value);

            var response = new LoadConfigurationResponseDto
            {
                InstanceStatuses = new List<InstanceLoadStatus>()
            };

            var offlineInstances = new List<string>();
            var licenseBlockedInstances = new List<string>();
            var successfulLoads = 0;
            // A redundancy cluster's passive core only mirrors its active core and is never loaded with this configuration directly.
            var totalInstances = associatedInstances.Count(a => !passive.Contains(a.QuameniaInstanceModelId));

            // Each junction gets exactly one branch below, and each one adds exactly one status to
            // the response
            foreach (var association in associatedInstances)
            {
                var instance = association.QuameniaInstance;
                // An instance missing from the status map counts as offline, the same as one
                // reported as disconnected
                var isOnline = statusDict.TryGetValue(instance.Id.Value, out var online) && online;

                var instanceStatus = new InstanceLoadStatus
                {
                    InstanceId = instance.Id.Value,
                    InstanceName = instance.Name,
                    IsOnline = isOnline,
                    LoadAttempted = false,
                    LoadSuccessful = false
                };

                // Passive members get a message but no failure reason, are not listed as offline,
                // and are left out of totalInstances
                if (passive.Contains(instance.Id.Value))
                {
                    instanceStatus.ErrorMessage = "Mirrors its active core in a redundancy cluster, so it isn't loaded directly.";
                }
                else if (!isOnline)
                {
                    offlineInstances.Add(instance.Name);
                    instanceStatus.ErrorMessage = "Instance is offline";
                    instanceStatus.FailureReason = LoadFailureReason.Offline;
                }
                else if (!_quameniaInstanceManager.IsOperable(instance.Id.Value))
                {
                    // Falls back to the version-mismatch text when the manager has no assessment
                    // or no reason for this core
                    instanceStatus.ErrorMessage = _quameniaInstanceManager.GetAssessment(instance.Id.Value)?.Reason
                        ?? "Core is disabled due to a version mismatch with Admin.";
                    instanceStatus.FailureReason = LoadFailureReason.VersionMismatch;
                    _logger.LogWarning("Skipped loading configuration for instance {InstanceName} ({InstanceId}). Core disabled (version mismatch)", instance.Name, instance.Id);
                }
                else if (await IsBlockedByLicenseCapacityAsync(instance, association.Id.Value, instanceStatus))
                {
                    // The instance is below what the configuration demands so loading it would leave the configuration unlicensed
                    licenseBlockedInstances.Add(instance.Name);
                }
                else
                {
                    // Set before the call so a thrown exception still shows the load was attempted
                    instanceStatus.LoadAttempted = true;

                    try
                    {
                        // The junction id, not the instance id, selects what is sent to the core
                        var outcome = await AudioEngineGrpcClient.LoadConfiguration(_context, association.Id.Value, _websocketsService);

                        if (outcome == LoadConfigurationOutcome.Success)
                        {
                            instanceStatus.LoadSuccessful = true;
                            successfulLoads++;
                            _logger.LogInformation("Successfully loaded configuration for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);
                        }
                        else if (outcome == LoadConfigurationOutcome.Unlicensed)
                        {
                            // The test above came back clean so this can only be the gRPC side rejecting a configuration that needs
                            // more than the instance holds.
                            licenseBlockedInstances.Add(instance.Name);
                            // Counted with the preflight blocks, so it also adds to the capacity
                            // note and to the all-blocked message
                            instanceStatus.FailureReason = LoadFailureReason.InsufficientLicenseCapacity;
                            instanceStatus.ErrorMessage = "The core rejected the configuration for insufficient license capacity. "
                                + "Its licensed capacity may differ from what Admin has on record so re-push the license to this instance and try again.";
                            _logger.LogWarning("Core rejected configuration (unlicensed) for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);
                        }
                        else
                        {
                            instanceStatus.ErrorMessage = "Failed to load configuration";
                            instanceStatus.FailureReason = LoadFailureReason.LoadFailed;
                            _logger.LogWarning("Failed to load configuration for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception is treated as a failed load for this instance only; the
                        // loop goes on with the next junction
                        instanceStatus.ErrorMessage = $"Error loading configuration: {ex.Message}";
                        instanceStatus.FailureReason = LoadFailureReason.LoadFailed;
                        _logger.LogError(ex, "Error loading configuration for instance {InstanceName} ({InstanceId})", instance.Name, instance.Id);
                    }
                }

                response.InstanceStatuses.Add(instanceStatus);
            }

            // Returns the cores whose previous configuration could not be stopped; these are only
            // logged and are not added to the response
            var notStopped = await _licenseProfileService.ClearNonMembersAsync(audioNetworkConfigId);
            if (notStopped.Count > 0)
            {
                _logger.LogWarning(
                    "Activated configuration {Configuration}, but could not stop the previous configuration on {Cores}",
                    audioNetworkConfig.Name, string.Join(", ", notStopped));
            }

            // The collected notes are copied into a new list for the response
            response.MeshNotes = meshNotes.ToList();
            response.Success = successfulLoads > 0;
            // Partial when any instance was offline or fewer loads succeeded than the non-passive
            // total, for example 2 of 3 loaded gives true
            response.PartialLoad = offlineInstances.Any() || successfulLoads < totalInstances;

            // What to say about instances blocked by license capacity
            var capacityNote = licenseBlockedInstances.Any()
                ? $" ({licenseBlockedInstances.Count} skipped for insufficient license capacity: {string.Join(", ", licenseBlockedInstances)})"
                : "";

            // Compared against the non-passive total, so passive mirrors never stop an
            // all-succeeded message
            if (successfulLoads == totalInstances)
            {
                response.Message = "Configuration loaded successfully to all instances";
            }
            else if (successfulLoads > 0)
            {
                // With 3 instances, 2 loaded and X offline this gives "Configuration loaded to 2/3
                // instances (1 instances offline: X)", plus the capacity note if any
                var offlineInfo = offlineInstances.Any() ? $" ({offlineInstances.Count} instances offline: {string.Join(", ", offlineInstances)})" : "";
                response.Message = $"Configuration loaded to {successfulLoads}/{totalInstances} instances{offlineInfo}{capacityNote}";
            }
            else if (licenseBlockedInstances.Count == totalInstances)
            {
                // Reached only when nothing loaded and every non-passive instance was blocked by
                // license capacity, in preflight or by the core
                response.Message = totalInstances == 1
                    ? "Could not load configuration - the instance does not have enough license capacity"
                    : $"Could not load configuration - none of the {totalInstances} instances have enough license capacity";
            }
            else
            {
                // Any offline instance here gives the all-offline wording, even when others failed
                // for other reasons
                response.Message = offlineInstances.Any()
                    ? $"Could not load configuration - all {totalInstances} instances are offline{capacityNote}"
                    : "Failed to load configuration to any instances" + capacityNote;
            }

            // Returned as 200 even when no instance loaded; callers read Success, PartialLoad and
            // the per-instance statuses
            return Ok(response);
        }
    }
}
