/*
 * HTTP endpoints for one configuration, all working through the shared _context. They switch
 * Intramesh on or off, delete a configuration with its dependent rows, duplicate it inside a
 * database transaction, and pass activation to an activation service. Turning Intramesh off runs
 * three refusal checks in order before any cluster row is removed, and the flag is synced only
 * after that removal is saved. Private helpers rewrite the SessionId of panel or party-line audio
 * entities from an old id to a new one, and copy input and output device audio rows from one
 * junction to another, each saving its own changes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AudioNetworkConfigurationController : ControllerBase
    {
        /// <summary>
        /// Turns Intramesh on or off for the whole configuration. Turning it off is refused while global
        /// panel roles, global panel users or global party lines still exist.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}")]
        public async Task<IActionResult> SetIntrameshEnabled(long id, [FromBody] IntrameshEnabledDto dto)
        {
            // An unknown id maps to 404 before any check runs, so a request to turn Intramesh off
            // on a missing configuration is reported as not found rather than as a conflict.
            var config = await _context.AudioNetworkConfiguration.FindAsync(id);
            if (config is null)
                return NotFound();

            // A role with no junction id counts as global here. While any such role exists the
            // request gets 409 and nothing changes. When enabling, !dto.Enabled short-circuits, so
            // this query is skipped.
            if (!dto.Enabled && await _context.WebPanelRole
                .AnyAsync(r => r.AudioNetworkConfigurationModelId == id && r.AtherInstanceAudioNetworkConfigurationModelId == null))
            {
                return Conflict("This configuration has global panel roles. Delete them, or move their users to per-core roles, before turning Intramesh off.");
            }

            // Panel users bound to a cluster count as global here, and any one of them blocks
            // turning Intramesh off.
            if (!dto.Enabled &&
                await _context.ConfigurationPanelUser.AnyAsync(u => u.AudioNetworkConfigurationModelId == id && u.IntrameshClusterModelId != null))
            {
                return Conflict("This configuration has global panel users. Make them local to one core, or remove them, before turning Intramesh off.");
            }

            // Used in both directions. When disabling, it supplies the cluster ids for the
            // party-line check and the rows to remove. When enabling, a non-empty list means a
            // cluster already exists and nothing new is created.
            var existing = await _context.IntrameshCluster.Where(c => c.AudioNetworkConfigurationModelId == id).ToListAsync();

            if (!dto.Enabled)
            {
                // The labels are joined into the conflict message, so two lines A and B read as
                // "(A, B)".
                var lineLabels = await IntrameshClusterService.GlobalLineLabelsAsync(_context, existing.Select(c => c.Id!.Value));
                if (lineLabels.Count > 0)
                    return Conflict($"This configuration has global party lines ({string.Join(", ", lineLabels)}). Delete them, or make them local to one core, before turning Intramesh off.");

                // Clusters are removed only after all three checks pass. SaveChangesAsync runs
                // before SyncFlagAsync, so the removal is already stored when the flag is synced.
                _context.IntrameshCluster.RemoveRange(existing);
                await _context.SaveChangesAsync();
                await IntrameshClusterService.SyncFlagAsync(_context, id);
                return NoContent();
            }

            // Passive redundant partners are never cluster members, so they are left out of the new cluster.
            if (existing.Count == 0)
            {
                var passive = await RedundancyClusterService.PassiveMembersAsync(_context, id);
                // Member ids come from this configuration's junction rows. Distinct lists an
                // instance once even if it has several junctions.
                var allMemberIds = await _context.AtherInstanceAudioNetworkConfiguration
                    .Where(j => j.AudioNetworkConfigurationModelId == id)
                    .Select(j => j.AtherInstanceModelId)
                    .Distinct()
                    .ToListAsync();
                // Example: members {1, 2, 3} with passive {3} give {1, 2}.
                var membersAfter = allMemberIds.Where(c => !passive.Contains(c)).ToList();
                try
                {
                    // A failure raised as IntrameshClusterException becomes a 400 carrying its
                    // message. Any other exception propagates.
                    await _clusters.SaveAsync(id, null, "Mesh", membersAfter);
                }
                catch (IntrameshClusterException ex)
                {
                    return BadRequest(ex.Message);
                }
            }

            // Enabling when a cluster already exists changes nothing and still returns 204.
            return NoContent();
        }

        /// <summary>
        /// Deletes an Audio Network Configuration together with its global party lines, the entity
        /// ownership of its member junctions, its panel users and its global panel roles.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id)
        {
            var audioNetworkConfigurationItem = await _context.AudioNetworkConfiguration
                .FindAsync(id);

            if (audioNetworkConfigurationItem is null)
                return NotFound();

            // Global party lines go first. Ownership entries for every junction of this
            // configuration are removed next, with the junction ids passed as a query.
            await IntrameshClusterService.DeleteGlobalLinesAsync(_context, id);

            await AudioEntityOwnership.RemoveForJunctionsAsync(_context, _context.AtherInstanceAudioNetworkConfiguration
                .Where(j => j.AudioNetworkConfigurationModelId == id)
                .Select(j => j.Id!.Value));

            // RemoveRange enumerates these queries to load and mark the rows. Only panel roles
            // with no junction id are removed by the second call; roles bound to a junction are
            // not touched here.
            _context.ConfigurationPanelUser.RemoveRange(_context.ConfigurationPanelUser
                .Where(u => u.AudioNetworkConfigurationModelId == id));
            _context.WebPanelRole.RemoveRange(_context.WebPanelRole
                .Where(r => r.AudioNetworkConfigurationModelId == id && r.AtherInstanceAudioNetworkConfigurationModelId == null));

            // The configuration removal and the staged removals above are written by this single
            // SaveChangesAsync call.
            _context.AudioNetworkConfiguration.Remove(audioNetworkConfigurationItem);
            await _context.SaveChangesAsync();

            return NoContent();
        }

        /// <summary>
        /// Creates a new Audio Network Configuration by copying an existing one, under the same
        /// license profile and with " (Copy)" appended to its name.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{id:long}/duplicate")]
        public async Task<ActionResult<AudioNetworkConfigurationModel>> DuplicateItem(long id)
        {
            var sourceConfig = await _context.AudioNetworkConfiguration.FindAsync(id);
            if (sourceConfig is null)
                return NotFound("Audio Network Configuration not found");

            // The transaction covers the whole copy, so a failure inside CopyConfigurationAsync
            // rolls back every row it saved. await using disposes the transaction when the method
            // exits.
            await using var transaction = await _context.Database.BeginTransactionAsync();
            try
            {
                // The copy keeps the source's license profile. For example, a configuration named
                // Studio becomes "Studio (Copy)".
                var newConfig = await CopyConfigurationAsync(
                    _context, sourceConfig, $"{sourceConfig.Name} (Copy)", sourceConfig.LicenseProfileModelId);

                await transaction.CommitAsync();

                // The commit happens before the 201 response is built. The response points at
                // GetItem with the new id.
                return CreatedAtAction(nameof(GetItem), new { id = newConfig.Id }, newConfig);
            }
            catch (Exception ex)
            {
                // The work is rolled back and logged with the source id. Then throw; rethrows the
                // exception with its stack trace, so the caller still sees the failure.
                await transaction.RollbackAsync();
                _logger.LogError(ex, "Failed to duplicate Audio Network Configuration {Id}", id);
                throw;
            }
        }

        /// <summary>
        /// Finds panel audio entities on one junction whose SessionId equals oldPanelId and sets
        /// them to newPanelId, casting both long ids to uint to match SessionId. If no rows match,
        /// the save still runs and writes nothing.
        /// </summary>
        private static async Task RenumberPanelEntityAsync(AppDbContext ctx, long junctionId, long oldPanelId, long newPanelId)
        {
            var oldSession = (uint)oldPanelId;
            var entities = await ctx.AudioEntity
                .Where(e => e.AtherInstanceAudioNetworkConfigurationModelId == junctionId
                    && e.EntityType == EntityType.Panel
                    && e.SessionId == oldSession)
                .ToListAsync();

            foreach (var entity in entities)
                entity.SessionId = (uint)newPanelId;

            await ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Does the same renumbering for party-line entities, but across a list of junctions.
        /// Contains on the list becomes an IN filter in the query, so an empty list matches
        /// nothing.
        /// </summary>
        private static async Task RenumberLineEntitiesAsync(AppDbContext ctx, List<long> junctionIds, long oldLineId, long newLineId)
        {
            var oldSession = (uint)oldLineId;
            var entities = await ctx.AudioEntity
                .Where(e => junctionIds.Contains(e.AtherInstanceAudioNetworkConfigurationModelId)
                    && e.EntityType == EntityType.PartyLine
                    && e.SessionId == oldSession)
                .ToListAsync();

            foreach (var entity in entities)
                entity.SessionId = (uint)newLineId;

            await ctx.SaveChangesAsync();
        }

        /// <summary>
        /// For each input stream on the old junction, adds a new row pointing at the new junction,
        /// copying every other listed field including the direct-out settings. Id is null, so the
        /// row is added as new instead of being matched to the source. The source rows are left as
        /// they are.
        /// </summary>
        private static async Task CopyInputDeviceAudioStreams(AppDbContext ctx, long oldJunctionId, long newJunctionId)
        {
            var streams = await ctx.InputDeviceAudioStream
                .Where(e => e.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId)
                .ToListAsync();

            foreach (var stream in streams)
            {
                ctx.InputDeviceAudioStream.Add(new InputDeviceAudioStreamModel
                {
                    Id = null,
                    AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                    StreamName = stream.StreamName,
                    SessionId = stream.SessionId,
                    DeviceId = stream.DeviceId,
                    DeviceUid = stream.DeviceUid,
                    DeviceName = stream.DeviceName,
                    SampleRate = stream.SampleRate,
                    ProvisionedAt = stream.ProvisionedAt,
                    DirectOutEnabled = stream.DirectOutEnabled,
                    DirectOutSessionId = stream.DirectOutSessionId,
                    DirectOutCodec = stream.DirectOutCodec,
                    DirectOutPacketTimeMicroseconds = stream.DirectOutPacketTimeMicroseconds,
                    DirectOutDestinationsJson = stream.DirectOutDestinationsJson
                });
            }

            await ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Copies output device audio in the same way. These rows have no direct-out fields, so
        /// only the stream, device, sample-rate and provisioning values carry across.
        /// </summary>
        private static async Task CopyOutputDeviceAudio(AppDbContext ctx, long oldJunctionId, long newJunctionId)
        {
            var outputs = await ctx.OutputDeviceAudio
                .Where(e => e.AtherInstanceAudioNetworkConfigurationModelId == oldJunctionId)
                .ToListAsync();

            foreach (var output in outputs)
            {
                ctx.OutputDeviceAudio.Add(new OutputDeviceAudioModel
                {
                    Id = null,
                    AtherInstanceAudioNetworkConfigurationModelId = newJunctionId,
                    StreamName = output.StreamName,
                    SessionId = output.SessionId,
                    DeviceId = output.DeviceId,
                    DeviceUid = output.DeviceUid,
                    DeviceName = output.DeviceName,
                    SampleRate = output.SampleRate,
                    ProvisionedAt = output.ProvisionedAt
                });
            }

            await ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Activates an Audio Network Configuration, checking write access to each partition involved.
        /// </summary>
        [Authorize(Policy = "AudioNetworkConfigurations_Write")]
        [HttpPost("{audioNetworkConfigId:long}/load")]
        public async Task<ActionResult<LoadConfigurationResponseDto>> LoadConfiguration(long audioNetworkConfigId)
        {
            // The lambda runs the write-access check for each partition against this request's
            // context and user.
            var result = await _activation.ActivateAsync(audioNetworkConfigId,
                partitionId => this.Access(_context).CanWritePartitionAsync(partitionId, "AudioNetworkConfigurations"));

            // Each listed outcome kind maps to an HTTP status. Any other kind, including success,
            // returns 200 with result.Response.
            switch (result.Kind)
            {
                case ConfigurationActivationKind.NotFound:
                    return NotFound(result.Message);
                case ConfigurationActivationKind.Refused:
                    return Conflict(result.Message);
                case ConfigurationActivationKind.Forbidden:
                    // Forbid returns 403 without a message, unlike the other failures.
                    return Forbid();
                case ConfigurationActivationKind.NoInstances:
                    return BadRequest(result.Message);
                default:
                    return Ok(result.Response);
            }
        }
    }
}
