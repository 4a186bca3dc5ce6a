/*
 * Serves HTTP endpoints for stored ATHER instances: listing them with their linked audio
 * configurations, interfaces and devices, listing the API keys a live instance reports over gRPC,
 * and probing a URI's registry. Instance rows come from the web server database, key data from a
 * gRPC client looked up by instance id, and probe results from the core probe runner using the
 * admin identity's credentials.
 */
using Grpc.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Security.CoreProbe;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    [RequiresOperableCore]
    public partial class AtherInstanceController : ControllerBase
    {
        [HttpGet]
        public async Task<ActionResult<IEnumerable<AtherInstanceModel>>> GetAll()
        {
            // ThenInclude reaches through the junction rows to the configuration itself; without
            // it only the junction entities would be loaded.
            var instances = await _webServerDb.AtherInstance
                .Include(instance => instance.AudioNetworkConfigurations)
                .ThenInclude(junction => junction.AudioNetworkConfiguration)
                .Include(instance => instance.NetworkInterfaces)
                .Include(instance => instance.InputAudioDevices)
                .Include(instance => instance.OutputAudioDevices)
            .ToListAsync();
            return instances;
        }

        // Asks the ATHER engine at this instance's URI which API keys it holds.
        // The engine returns only {ApiKeyId, Permissions}, so each record is
        // returned separately; the owner's name is looked up from this service's
        // own GrpcCredential via GrpcCredentialAccess.
        [HttpGet("{id}")]
        public async Task<ActionResult<List<GrpcApiKeyInfoDto>>> ListApiKeys(long id, CancellationToken cancellationToken)
        {
            var instance = await _webServerDb.AtherInstance
                .AsNoTracking()
                .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);

            // Either a missing database row or a missing gRPC client yields 404, so a stored
            // instance without a client also reads as not found.
            var grpcClient = _grpcChannelManager.GetClient(id);
            if (instance == null || grpcClient == null) return NotFound();

            try
            {
                var keys = await grpcClient.ListApiKeys(cancellationToken);

                // One query maps each key's audit marker back to its owner.
                var credentialKeys = await _webServerDb.GrpcCredentialAccess.AsNoTracking()
                    .Join(_webServerDb.GrpcCredential.AsNoTracking(),
                          access => access.GrpcCredentialModelId,
                          credential => credential.Id,
                          (access, credential) => new { access, credential })
                    .Where(j => j.access.AtherInstanceModelId == id && j.access.ApiKeyId != null)
                    .Select(j => new { j.access.ApiKeyId, j.credential.OwnerName })
                    .ToDictionaryAsync(k => k.ApiKeyId, k => k.OwnerName, cancellationToken);

                // Keys with no matching access row get a null OwnerName. If two access rows share
                // an ApiKeyId, building the dictionary throws, and the general catch below turns
                // that into a 502.
                return keys.Select(k =>
                    new GrpcApiKeyInfoDto
                    {
                        ApiKeyId = k.ApiKeyId,
                        Permissions = k.Permissions,
                        OwnerName = credentialKeys.GetValueOrDefault(k.ApiKeyId)
                    }).ToList();
            }
            catch (RpcException ex)
            {
                // gRPC failures from the engine become 502 with the body built by GrpcAuthError.
                return StatusCode(StatusCodes.Status502BadGateway, GrpcAuthError(ex));
            }
            catch (Exception ex)
            {
                // Any other failure is logged with the instance id, and the caller sees only a
                // fixed message.
                _logger.LogError(ex, "ListApiKeys failed for instance {Id}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }
        }

        // Runs the Security-library registry probe against a URI.
        [HttpGet]
        public async Task<ActionResult<CoreProbeDto>> ProbeRegistry(
            string uri, CancellationToken cancellationToken)
        {
            // The admin identity supplies the bearer key sent with the probe and the public key
            // echoed back as ClientPublicKeyPem.
            var adminIdentity = await _adminIdentityService.GetAllAdminIdentityAsync();
            var result = await _coreProbeRunner.ProbeAsync(new CoreProbeRequest
            {
                Uri = uri,
                AdminBearerKey = adminIdentity.ApiKey,
            }, cancellationToken);
            // Outcome and RegistryKind are sent as their enum names rather than numbers.
            return new CoreProbeDto
            {
                Outcome = result.Outcome.ToString(),
                Detail = result.Detail,
                RegistryKind = result.RegistryKind.ToString(),
                PublicKeyPem = result.PublicKeyPem,
                ClientPublicKeyPem = adminIdentity.PublicKeyPem,
            };
        }
    }
}
