/*
 * Reads configuration, PTP, network, media-clock, audio-buffer and panel-key state from running
 * Ather instances over gRPC, and edits outbound stream crosspoints on them. Two endpoints copy a
 * remote settings message field by field onto an AtherInstance row: one saves that row through the
 * shared database context, and the other only returns it. Read endpoints take the gRPC client from
 * _atherInstanceManager by the requested row id. Crosspoint and panel-key endpoints first pass the
 * id through _activeCores.CurrentActiveAsync. Most failures are logged through _logger and turned
 * into 5xx responses, but a failed panel-key read still answers 200.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Compatibility;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Services;
using ValbeLia.Startup;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using System.Threading;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AtherInstanceController : ControllerBase
    {
        /// <summary>
        /// An unknown id returns 404 before any gRPC call is made. The settings are copied onto the
        /// row that FindAsync returned, and that row is tracked, so the single SaveChangesAsync at
        /// the end persists every assignment. A throw at any step, including inside the helper
        /// calls, jumps to the catch before the save, so the database is not touched and the caller
        /// gets 500.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost]
        public async Task<ActionResult<AtherInstanceModel>> RetrieveConfiguration(long id)
        {
            var AtherInstanceItem = await _context.AtherInstance.FindAsync(id);
            if (AtherInstanceItem == null)
            {
                return NotFound();
            }

            try
            {
                var settings = await GetConfigurationFromGrpcServer(AtherInstanceItem.GrpcUri);
                AtherInstanceItem.AudioDriftPackets = (int)settings.AudioDriftPackets;
                AtherInstanceItem.AudioInterfaceAddress = settings.AudioInterfaceAddress;
                AtherInstanceItem.AudioProvider = RetiredAudioProviders.Normalize(settings.AudioProvider);
                AtherInstanceItem.IgnoreMasterClock = settings.IgnoreMasterClock;
                AtherInstanceItem.LogFile = settings.LogFile;
                AtherInstanceItem.LogLevel = settings.LogLevel;
                AtherInstanceItem.MulticastTtl = (int)settings.MulticastTtl;
                AtherInstanceItem.PtpDomain = (int)settings.Domain;
                AtherInstanceItem.PtpInterfaceAddress = settings.PtpInterfaceAddress;
                AtherInstanceItem.RpcPort = (int)settings.RpcPort;
                // The panel mode comes from the row's panel capabilities, looked up by the row Id,
                // together with the remote settings. ReadLegacyPanelSettings then fills the row
                // according to that mode, so the mode must be worked out from the same settings
                // object before the copy.
                WebPanelSupport.ReadLegacyPanelSettings(
                    WebPanelSupport.ModeOf(PanelCapabilities(AtherInstanceItem.Id), settings),
                    AtherInstanceItem,
                    settings);
                AtherInstanceItem.SyncInterval = (int)settings.SyncInterval;
                AtherInstanceItem.SdpAddress = settings.SdpAddress;
                AtherInstanceItem.SdpPort = (int)settings.SdpPort;
                ApplyCoreNmosSettings(AtherInstanceItem, settings);
                ApplyCorePersistence(AtherInstanceItem, settings);
                ReadSchedulerPortRange(settings, AtherInstanceItem);
                // intoFlowSettings is true here and false in GetRemoteConfiguration. Apart from
                // the secret below and the save, this flag is the only difference between the two
                // copy sequences, so edits to one sequence likely belong in the other too.
                ApplyCorePlayoutSettings(AtherInstanceItem, settings, intoFlowSettings: true);
                ReadDscp(settings, AtherInstanceItem);
                // A null or empty remote secret leaves the stored secret as it is, so a remote
                // that reports no secret does not blank the saved value. GetRemoteConfiguration
                // never copies this field at all.
                if (!string.IsNullOrEmpty(settings.NmosAuthSecret))
                    AtherInstanceItem.NmosAuthSecret = settings.NmosAuthSecret;

                // Runs only after every field above has been assigned, so the row is saved as a
                // whole and never half-updated.
                await _context.SaveChangesAsync();
                return Ok(AtherInstanceItem);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not get the system settings from endpoint");
                return StatusCode(500, "Failed to retrieve configuration from instance");
            }
        }

        /// <summary>
        /// Builds the same merged view as RetrieveConfiguration, but on a copy loaded with
        /// AsNoTracking and never saved. The caller therefore sees the remote values laid over the
        /// stored row without the database changing. The returned row keeps its stored
        /// NmosAuthSecret rather than the remote one.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet]
        public async Task<ActionResult<AtherInstanceModel>> GetRemoteConfiguration(long id)
        {
            var AtherInstanceItem = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(instance => instance.Id == id);
            if (AtherInstanceItem == null)
            {
                return NotFound();
            }

            try
            {
                var settings = await GetConfigurationFromGrpcServer(AtherInstanceItem.GrpcUri);
                AtherInstanceItem.AudioDriftPackets = (int)settings.AudioDriftPackets;
                AtherInstanceItem.AudioInterfaceAddress = settings.AudioInterfaceAddress;
                AtherInstanceItem.AudioProvider = RetiredAudioProviders.Normalize(settings.AudioProvider);
                AtherInstanceItem.IgnoreMasterClock = settings.IgnoreMasterClock;
                AtherInstanceItem.LogFile = settings.LogFile;
                AtherInstanceItem.LogLevel = settings.LogLevel;
                AtherInstanceItem.MulticastTtl = (int)settings.MulticastTtl;
                AtherInstanceItem.PtpDomain = (int)settings.Domain;
                AtherInstanceItem.PtpInterfaceAddress = settings.PtpInterfaceAddress;
                AtherInstanceItem.RpcPort = (int)settings.RpcPort;
                WebPanelSupport.ReadLegacyPanelSettings(
                    WebPanelSupport.ModeOf(PanelCapabilities(AtherInstanceItem.Id), settings),
                    AtherInstanceItem,
                    settings);
                AtherInstanceItem.SyncInterval = (int)settings.SyncInterval;
                AtherInstanceItem.SdpAddress = settings.SdpAddress;
                AtherInstanceItem.SdpPort = (int)settings.SdpPort;
                ApplyCoreNmosSettings(AtherInstanceItem, settings);
                ApplyCorePersistence(AtherInstanceItem, settings);
                ReadSchedulerPortRange(settings, AtherInstanceItem);
                ApplyCorePlayoutSettings(AtherInstanceItem, settings, intoFlowSettings: false);
                ReadDscp(settings, AtherInstanceItem);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not get the system settings from endpoint");
                return StatusCode(500, "Failed to retrieve configuration from instance");
            }

            return Ok(AtherInstanceItem);
        }

        /// <summary>
        /// Three checks run in order: a missing row gives 404, a missing client gives 503, and
        /// three gRPC status codes map to 504, 503 and 499. Any other RpcException, and any
        /// non-gRPC exception, is not caught here and leaves the method. The cancellationToken
        /// reaches both the database lookup and the gRPC call, so an aborted request can end in the
        /// Cancelled branch.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<FullConfigurationDto>> GetFullConfiguration(long id, CancellationToken cancellationToken)
        {
            // Look up the instance by its stable id, like the other lookups in this controller.
            var instance = await _context.AtherInstance.FindAsync(new object[] { id }, cancellationToken);
            if (instance == null)
            {
                return NotFound();
            }

            // Resolve the client through AtherInstanceManager by the row id.
            var client = _atherInstanceManager.GetClient(id);
            if (client == null)
            {
                return StatusCode(503, "Unable to retrieve configuration from Ather instance");
            }

            try
            {
                var response = await client.GetFullConfiguration(cancellationToken);
                // The DTO is returned directly, and ActionResult<T> turns it into a 200 response
                // without an explicit Ok.
                return response.ToDto();
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.DeadlineExceeded)
            {
                // This warning is logged without the exception object, unlike the Unavailable
                // branch below.
                _logger.LogWarning("GetFullConfiguration timed out for instance {Id}", id);
                return StatusCode(504, "Ather instance did not respond in time");
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unavailable)
            {
                _logger.LogWarning(ex, "GetFullConfiguration unavailable for instance {Id}", id);
                return StatusCode(503, "Ather instance is unreachable");
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Cancelled)
            {
                // A cancelled request is not an error.
                return StatusCode(499, "Request cancelled");
            }
        }

        /// <summary>
        /// Here a missing client gives 404, where GetFullConfiguration gives 503. Every exception,
        /// whatever its gRPC status, becomes a 500. The long id is cast to int when the reply is
        /// mapped to the WebSocket DTO.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<InstancePtpStatusWebSocketDto>> GetPtpStatusSnapshot(long id)
        {
            // Read endpoints look up the client by the row id directly. The routing and panel-key
            // endpoints go through _activeCores.CurrentActiveAsync first.
            var atherInstanceClient = _atherInstanceManager.GetClient(id);
            if (atherInstanceClient == null)
            {
                return NotFound();
            }
            
            try
            {
                var response = await atherInstanceClient.GetPtpStatus();
                return Ok(response.ToWebSocketDto((int)id));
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
            // Follows the same pattern as the PTP snapshot. Only the reply's Interfaces collection
            // is mapped to snapshot DTOs for the body.
            var atherInstanceClient = _atherInstanceManager.GetClient(id);
            if (atherInstanceClient == null)
            {
                return NotFound();
            }
            
            try
            {
                var response = await atherInstanceClient.GetNetworkInterfaces();
                return Ok(response.Interfaces.ToSnapshotDtoList());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting network interfaces for instance {Id}", id);
                return StatusCode(500, "Error retrieving network interfaces");
            }
        }

        /// <summary>
        /// The association list is converted with ToProto and sent in one gRPC call. The 200 body
        /// is the list of action statuses the instance returns, mapped to DTOs. RequestAborted is
        /// passed only to CurrentActiveAsync, so an aborted request does not cancel the gRPC call
        /// itself.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AddOutboundStreamCrosspoints(long id, [FromBody] List<AudioStreamChannelAssociationDto> associations)
        {
            // The client comes from the id returned by _activeCores.CurrentActiveAsync, not from id itself,
            // so the change can land on a different row's client. A null client gives 404 whatever
            // the cause. The log below still records the requested id.
            var atherInstanceClient = _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (atherInstanceClient == null)
            {
                return NotFound();
            }
            
            try
            {
                var response = await atherInstanceClient.AddSourceChannelsToOutboundAudioStream(associations.ToProto());
                return Ok(response.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error adding outbound crosspoints for instance {Id}", id);
                return StatusCode(500, "Error adding crosspoints");
            }
        }

        /// <summary>
        /// Uses the same active-instance resolution and the same 404/500 mapping as
        /// AddOutboundStreamCrosspoints. The association list arrives in the body of a DELETE
        /// request.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpDelete("{id:long}")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> RemoveOutboundStreamCrosspoints(long id, [FromBody] List<AudioStreamChannelAssociationDto> associations)
        {
            var atherInstanceClient = _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (atherInstanceClient == null)
            {
                return NotFound();
            }
            
            try
            {
                var response = await atherInstanceClient.RemoveSourceChannelsFromOutboundAudioStream(associations.ToProto());
                return Ok(response.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error removing outbound crosspoints for instance {Id}", id);
                return StatusCode(500, "Error removing crosspoints");
            }
        }

        /// <summary>
        /// Reuses the association list shape of add and remove, but is sent as PATCH. The client
        /// resolution through _activeCores and the error mapping match those endpoints.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPatch("{id:long}")]
        public async Task<ActionResult<List<AudioActionStatusDto>>> AdjustOutboundStreamCrosspointGain(long id, [FromBody] List<AudioStreamChannelAssociationDto> associations)
        {
            var atherInstanceClient = _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
            if (atherInstanceClient == null)
            {
                return NotFound();
            }
            
            try
            {
                var response = await atherInstanceClient.AdjustLevelOfSourceChannelsToOutboundAudioStream(associations.ToProto());
                return Ok(response.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error adjusting outbound crosspoint gain for instance {Id}", id);
                return StatusCode(500, "Error adjusting crosspoint gain");
            }
        }

        /// <summary>
        /// As a read endpoint, this takes the client for the requested row id directly, with no
        /// active-instance resolution.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        public async Task<ActionResult<List<MediaClockDto>>> GetCurrentMediaClocks(long id)
        {
            var atherInstanceClient = _atherInstanceManager.GetClient(id);
            if (atherInstanceClient == null)
            {
                return NotFound();
            }
            
            try
            {
                var response = await atherInstanceClient.GetCurrentMediaClocks();
                return Ok(response.ToDto());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting media clocks for instance {Id}", id);
                return StatusCode(500, "Error retrieving media clocks");
            }
        }

        /// <summary>
        /// The client check runs before the entity type check, so a bad entityType on an unknown id
        /// still answers 404. The route channelId becomes ChannelIndex, and the query sessionId is
        /// passed unchanged. For example, GET .../5/channel/3?sessionId=7 asks instance 5 for
        /// channel index 3 in session 7.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}/channel/{channelId:int}")]
        public async Task<ActionResult<byte[]>> GetAudioChannelBuffer(
            long id,
            int channelId,
            [FromQuery] uint sessionId,
            [FromQuery] ValbeLia.Models.Enums.EntityType entityType)
        {
            var atherInstanceClient = _atherInstanceManager.GetClient(id);
            if (atherInstanceClient == null)
            {
                return NotFound();
            }

            // Reject entity types that have no audio engine equivalent.
            if (!Utilities.TryEntityTypeToProtoEntityType(entityType, out var coreEntityType))
                return BadRequest($"Entity type {entityType} has no audio engine equivalent.");

            try
            {
                var request = new AudioChannel
                {
                    ChannelIndex = channelId,
                    SessionId = sessionId,
                    EntityType = coreEntityType
                };

                var buffer = await atherInstanceClient.GetAudioChannelBuffer(request);
                // The byte array from the instance is handed to Ok unchanged, and the configured
                // output formatters decide how it is written to the response.
                return Ok(buffer);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting audio channel buffer for instance {Id}, channel {ChannelId}", id, channelId);
                return StatusCode(500, "Error retrieving audio channel buffer");
            }
        }

        /// <summary>
        /// A null, empty or whitespace-only userId is rejected with 400 before any instance or
        /// database lookup. Such a request therefore never reaches the 404 for a missing client.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}/web-panel-users/keys")]
        public async Task<ActionResult<LivePanelUserKeysDto>> GetLivePanelUserKeys(long id, [FromQuery] string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
                return BadRequest("Name the panel user.");

            // Same active-instance resolution as the crosspoint endpoints, so keys are read from
            // the client of the id _activeCores.CurrentActiveAsync returns.
            var client = _atherInstanceManager.GetClient(await _activeCores.CurrentActiveAsync(id, HttpContext.RequestAborted));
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

            // reply stays null when the gRPC call throws. The error is only logged and the
            // endpoint still answers 200, leaving LivePanelKeysMapping.ToDto to build the DTO from
            // a null reply.
            ValbeLia.Protos.GetPanelKeyStatesResponse? reply = null;
            try
            {
                // Unlike the crosspoint calls, this call receives RequestAborted, so a dropped
                // connection cancels it. That cancellation is then caught below and logged as an
                // error like any other failure.
                reply = await client.WebUsers.GetPanelKeyStates(userId, HttpContext.RequestAborted);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting panel key states of {UserId} on instance {Id}", userId, id);
            }

            return Ok(LivePanelKeysMapping.ToDto(reply, userId, displayName));
        }
    }
}
