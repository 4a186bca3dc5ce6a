using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using DTOs = ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AtherInstanceController
    {
        [HttpGet]
        [Route("/api/AtherInstance/CoreProbe")]
        // Asks a core whether it can be reached at all, whether its TLS verifies, what it reports, and which controller and CAs it trusts.
        public async Task<ActionResult<DTOs.CoreProbeDto>> CoreProbe(string uri, CancellationToken cancellationToken)
        {
            // A missing uri is passed on as an empty string rather than null.
            var result = await Security.CoreProbe.ProbeAsync(uri ?? "", null, null, Security.CoreProbe.DefaultTimeout, cancellationToken);

            // Not reachable is a fact worth reporting, not a fault to raise: this is asked precisely to hear it.
            if (result.Status is null)
                return new DTOs.CoreProbeDto { Reached = false, Error = result.Error };

            var admins = await _adminIdentity.GetAsync(cancellationToken);
            var probe = new DTOs.CoreProbeDto
            {
                Reached = true,
                Tls = result.Tls,
                Verified = result.Verified,
                Mode = (ValbeLia.Models.Enums.GrpcAuthMode)result.Status.Mode,
                CoreId = result.Status.CoreId,
                Controller = CoreAccessMonitor.Controller(result.Status, admins),
                TrustedCas = CoreAccessMonitor.TrustedCas(result.Status, admins),
            };
            // The controller and the trusted CAs are matched against the CAs held here.
            var ownership = _adminDirectory.Cached();
            // The controller is enriched before it is passed to Annotate along with the trusted
            // CAs.
            CaOwnership.Enrich(probe.Controller, ownership);
            CaOwnership.Annotate(probe.TrustedCas, admins, probe.Controller, ownership);
            return probe;
        }

        // The API keys an instance holds, each with the owner of the local credential stored under it.
        [HttpGet]
        [Route("/api/AtherInstance/CoreControllers")]
        public async Task<ActionResult<List<DTOs.GrpcApiKeyInfoDto>>> GetCoreControllers(long id, CancellationToken cancellationToken)
        {
            var instance = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            var service = _atherInstanceManager.GetClient(id);
            // An instance that exists but has no cached client is also answered with 404.
            if (instance is null || service is null)
                return NotFound();

            try
            {
                var keys = await service.ListApiKeys(cancellationToken);
                var credentialAccess = from access in _context.GrpcCredentialAccess.AsNoTracking()
                                       join credential in _context.GrpcCredential.AsNoTracking() on access.GrpcCredentialModelId equals credential.Id
                                       where access.AtherInstanceModelId == id && access.ApiKeyId != null
                                       select new { access.ApiKeyId, credential.OwnerName };
                // Built as a dictionary keyed by API key id, so two access rows with the same key
                // id for this instance make this throw, and the general catch below reports that
                // as a 502.
                var credentialKeys = await credentialAccess.ToDictionaryAsync(k => k.ApiKeyId!, k => k.OwnerName, cancellationToken);
                // Every key the instance reports is returned, and a key with no stored credential
                // gets a null owner.
                return keys.Select(key => { var dto = key.ToDto(instance.GrpcApiKeyId); dto.CredentialOwner = credentialKeys.GetValueOrDefault(key.Id); return dto; }).ToList();
            }
            catch (RpcException rpc)
            {
                // gRPC failures are returned with their detail and are not logged. Any other
                // failure is logged below and given a fixed message.
                return StatusCode(StatusCodes.Status502BadGateway, GrpcAuthError(rpc));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "ListApiKeys failed for instance {Id}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }
        }

        // Hands the stored connection details of the instance with the given id to the core trust, so the core can be reached with them;
        // a standby or witness also gets its primary's key and CA to fall back on.
        private async Task RestoreCoreTrustAsync(long id)
        {
            var link = await _context.AtherInstance.AsNoTracking()
                .Where(i => i.Id == id)
                .Select(i => new { i.GrpcUri, i.TlsCaCertificatePem, i.GrpcTlsActive, i.GrpcApiKey })
                .FirstOrDefaultAsync();
            // An unknown id leaves the trust store unchanged.
            if (link != null)
            {
                CoreTrust.Set(id, link.GrpcUri, link.TlsCaCertificatePem, link.GrpcTlsActive, link.GrpcApiKey);
                await RedundancyClusterService.RestoreInheritedAccessAsync(_context, id);
            }
        }
    }
}
