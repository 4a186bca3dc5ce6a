/*
 * Serves two endpoints over stored Ather instance records. The listing narrows the instance table
 * to the ids that an access scope reports as visible, then loads each match with its related data
 * in one query. Key creation needs both a stored record and a live client for the id, checks the
 * request, calls the instance over gRPC and turns the outcome into a result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Grpc.Core;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// User-facing management of Ather instances (AtherInstance) this service runs.
    /// </summary>
    public partial class AtherInstanceController : ControllerBase
    {
        /// <summary>
        /// Lists the Ather instances (AtherInstance records) visible to the caller
        /// (<see cref="AccessScopeExtensions.Access"/>), each with its audio network
        /// configurations, network interfaces and audio devices.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<IEnumerable<AtherInstanceModel>>> GetAtherInstances()
        {
            var scope = this.Access(_context);
            var visible = await scope.VisibleInstanceIdsAsync();
            // The id filter runs in the query, so only visible rows are loaded; ThenInclude goes
            // through each junction row to the configuration it links to.
            var instances = await _context.AtherInstance
                .Where(instance => visible.Contains(instance.Id!.Value))
                .Include(instance => instance.AudioNetworkConfigurations)
                    .ThenInclude(junction => junction.AudioNetworkConfiguration)
                .Include(instance => instance.NetworkInterfaces)
                .Include(instance => instance.InputAudioDevices)
                .Include(instance => instance.OutputAudioDevices)
                .ToListAsync();
            return instances;
        }

        /// <summary>
        /// Creates an API key with a name, a role and a lifetime on the instance
        /// (<see cref="AudioEngineGrpcClient.CreateApiKey"/>). The response carries the new
        /// key when the core created one.
        /// </summary>
        [HttpPost("{id}")]
        public async Task<ActionResult<CreateGrpcApiKeyResultDto>> CreateApiKey(long id, CreateGrpcApiKeyDto request, CancellationToken cancellationToken)
        {
            var instance = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            var client = _atherInstanceManager.GetClient(id);
            // Either one missing gives 404: the client makes the call, and the stored row supplies
            // GrpcApiKeyId for the mapping at the end.
            if (instance is null || client is null)
            {
                return NotFound();
            }

            var name = request.Name.Trim();
            // Checked after trimming, so a name of only spaces is rejected, while a lifetime of 0
            // passes. These failures come back as a normal result with Success false, not as an
            // error status.
            if (name.Length == 0 || request.Role == GrpcAuthRole.Unspecified || request.LifetimeSeconds < 0)
            {
                return new CreateGrpcApiKeyResultDto { Success = false, Error = "Give the key a name, a role and a lifetime of 0 or more seconds." };
            }

            CreateApiKeyResponse response;
            try
            {
                // The role is cast by numeric value from the DTO enum to the gRPC enum.
                response = await client.CreateApiKey(name, (AuthRole)request.Role, request.LifetimeSeconds, cancellationToken);
            }
            catch (RpcException ex)
            {
                // GrpcAuthError turns gRPC status errors into a message for the caller; any other
                // exception is logged and answered with 502.
                return new CreateGrpcApiKeyResultDto { Success = false, Error = GrpcAuthError(ex) };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "CreateApiKey failed for instance {Id}", id);
                return StatusCode(502, "Could not reach the instance");
            }

            // A key counts as created only when the status is Success and a key string came back.
            // For example, Success with an empty key is reported as a failure carrying the core's
            // error or the default message.
            var created = response.Status == AudioActionStatus.Success && !string.IsNullOrEmpty(response.ApiKey);
            if (created)
            {
                _logger.LogInformation("Created gRPC API key {KeyId} ({Name}) on instance {Id}", response.Info?.Id, name, id);
            }

            // Info is mapped whenever the core sent it, even on failure.
            return new CreateGrpcApiKeyResultDto
            {
                Success = created,
                Error = created ? null : (string.IsNullOrEmpty(response.Error) ? "The core didn't create a key." : response.Error),
                ApiKey = created ? response.ApiKey : null,
                Info = response.Info?.ToDto(instance.GrpcApiKeyId)
            };
        }
    }
}
