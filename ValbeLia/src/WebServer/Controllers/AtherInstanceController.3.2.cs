/*
 * Lets an operator manage a remote core's gRPC authentication over HTTP: revoking or forgetting
 * API keys, having the core build a certificate signing request, revoking certificates, listing
 * revoked certificates and open streams, restarting the core, and assembling an auth status view.
 * Each action gets the core's gRPC client from _instances by instance id and answers 404 when
 * there is none; the key actions also read the instance row from _context. An RpcException means
 * the core replied with a gRPC status, and GrpcAuthError turns it into text, sent in the result
 * body or with a 502 for the listing calls. Unimplemented, where caught separately, asks for a
 * newer core, and any other exception is logged and answered with 502. ForgetGrpcApiKey is the
 * only action here that saves to the database, and it then refreshes CoreTrust for that core.
 * GrpcAuthStatus merges the core's reply with this Admin's identity, the compatibility report, any
 * recorded access denial and the cached admin list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using ValbeLia.Compatibility;
using ValbeLia.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers
{
    public partial class AtherInstanceController : ControllerBase
    {
        // Revokes one of this core's gRPC API keys. Admin's own key is refused here.
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<GrpcAuthActionResultDto>> RevokeGrpcApiKey(long id, [FromBody] RevokeGrpcApiKeyDto request, CancellationToken cancellationToken)
        {
            // Read without tracking because nothing on this row is saved. Both the row and a
            // connected client must exist, or the request gets 404.
            var instance = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            var client = _instances.GetClient(id);
            if (instance == null || client == null)
            {
                return NotFound();
            }

            // Admin's own key is removed through ForgetGrpcApiKey, which also clears the stored
            // copy, so this action leaves it alone.
            if (request.Id == instance.GrpcApiKeyId)
            {
                return new GrpcAuthActionResultDto { Success = false, Error = "This is the key Admin uses for this core. Enrol a new key to replace it, or forget it." };
            }

            // A credential's own signed record names the key that backs its gRPC identity. Revoking that
            // key alone leaves the record advertising a live API key until Admin next signs the credential,
            // so refuse rather than leave the two out of step; deny the credential on this core instead.
            var backedByCredential = await _context.GrpcCredentialAccess
                .AnyAsync(a => a.AtherInstanceModelId == id && a.ApiKeyId == request.Id, cancellationToken);
            if (backedByCredential)
            {
                return new GrpcAuthActionResultDto { Success = false, Error = "This key belongs to a user's credential. Deny that credential on this core under Certificates → Access instead." };
            }

            try
            {
                // Only a Success status counts. Any other status gets a fixed message because the
                // reply's own error text isn't read here, and only a success is logged.
                var result = await client.RevokeApiKey(request.Id, cancellationToken);
                var ok = result.Status == AudioActionStatus.Success;
                if (ok) _logger.LogInformation("Revoked gRPC API key {KeyId} on instance {Id}", request.Id, id);

                return new GrpcAuthActionResultDto { Success = ok, Error = ok ? null : "The core couldn't revoke that key." };
            }
            catch (Grpc.Core.RpcException ex)
            {
                return new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "RevokeApiKey failed for instance {Id}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }
        }

        // Forgets Admin's own key for this core, revoking it on the core first where it can.
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [GrpcAsAdmin]
        public async Task<IActionResult> ForgetGrpcApiKey(long id, CancellationToken cancellationToken)
        {
            // Loaded with tracking because the key fields are cleared and saved below.
            var instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            if (instance == null)
            {
                return NotFound();
            }

            // Revoking on the core is best effort. It is skipped when no key id is stored or the
            // core isn't connected, and a thrown error is only logged, so the local key is
            // forgotten in every case.
            if (!string.IsNullOrEmpty(instance.GrpcApiKeyId))
            {
                var client = _instances.GetClient(id);
                if (client != null)
                {
                    try
                    {
                        await client.RevokeApiKey(instance.GrpcApiKeyId, cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogWarning(ex, "Could not revoke Admin's gRPC API key {KeyId} on instance {Id} while forgetting it",
                            instance.GrpcApiKeyId, id);
                    }
                }
            }

            // Clearing the id as well means GrpcAuthStatus will report AdminKeyAccepted as false
            // from now on.
            instance.GrpcApiKey = null;
            instance.GrpcApiKeyId = null;
            await _context.SaveChangesAsync(cancellationToken);

            // Runs after the save and refreshes the in-memory trust entry for this core from the
            // row's address, CA and TLS flag, passing null as the last argument now that the key
            // is gone.
            CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, null);
            return NoContent();
        }

        // Builds the signing request on the core rather than uploading a key.
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<SigningRequestResultDto>> CreateSigningRequest(long id, [FromBody] CreateSigningRequestDto request, CancellationToken cancellationToken)
        {
            var instance = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
            var client = _instances.GetClient(id);
            if (instance == null || client == null)
            {
                return NotFound();
            }

            // Entries are trimmed and blanks are dropped, so [" x ", "  "] becomes ["x"].
            var dnsNames = request.DnsNames.Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
            var ips = request.IpAddresses.Select(n => n.Trim()).Where(n => n.Length > 0).ToList();

            // The core's own address always goes into the names, as an IP address or a DNS name.
            if (Uri.TryCreate(instance.GrpcUri, UriKind.Absolute, out var coreUri))
            {
                // The host from the stored gRPC address goes into the IP list when it parses as an
                // IP address and into the DNS list otherwise. When the stored address isn't an
                // absolute URI, nothing is added.
                var list = IPAddress.TryParse(coreUri.Host, out _) ? ips : dnsNames;
                list.Add(coreUri.Host);
            }

            try
            {
                // Distinct drops repeats, such as a host the user already typed that matches the
                // core's own host. The comparison is exact and case-sensitive. A null common name
                // is sent as an empty string.
                var result = await client.CreateSigningRequest(
                    request.CommonName?.Trim() ?? "", dnsNames.Distinct(), ips.Distinct(), cancellationToken);
                // Success needs both a Success status and a non-empty PEM. CoreUri is passed back
                // whenever the core supplied one, even on failure.
                var ok = result.Status == AudioActionStatus.Success && !string.IsNullOrEmpty(result.CsrPem);

                return new SigningRequestResultDto
                {
                    Success = ok,
                    Error = ok ? null : string.IsNullOrEmpty(result.Error) ? "The core didn't create a signing request." : result.Error,
                    CsrPem = ok ? result.CsrPem : null,
                    CoreUri = string.IsNullOrEmpty(result.CoreUri) ? null : result.CoreUri
                };
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
            {
                // This filtered clause sits above the general RpcException clause and is tested
                // first, so an older core gets a specific message instead of the generic mapping.
                return new SigningRequestResultDto { Success = false, Error = "This core can't create signing requests. Update Ather Core, or upload a certificate with its key." };
            }
            catch (Grpc.Core.RpcException ex)
            {
                return new SigningRequestResultDto { Success = false, Error = GrpcAuthError(ex) };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "CreateSigningRequest failed for instance {Id}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }
        }

        /// <summary>
        /// Only the connected client is needed, not the database row. Because the response is a
        /// plain list with no error field, gRPC failures come back as a 502 carrying the mapped
        /// text.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<List<RevokedCertificateDto>>> ListRevokedCertificates(long id, CancellationToken cancellationToken)
        {
            var client = _instances.GetClient(id);
            if (client == null)
            {
                return NotFound();
            }

            try
            {
                var certificates = await client.ListRevokedCertificates(cancellationToken);
                return certificates.Select(c => c.ToDto()).ToList();
            }
            catch (Grpc.Core.RpcException ex)
            {
                return StatusCode(StatusCodes.Status502BadGateway, GrpcAuthError(ex));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "ListRevokedCertificates failed for instance {Id}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }
        }

        /// <summary>
        /// Returns the core's open gRPC streams. A core without the call yields a 200 with
        /// Supported false, so the caller can show a message instead of failing.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Read")]
        [HttpGet("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<ActiveGrpcStreamsDto>> ListActiveGrpcStreams(long id, CancellationToken cancellationToken)
        {
            var client = _instances.GetClient(id);
            if (client == null)
            {
                return NotFound();
            }

            try
            {
                var response = await client.ListActiveRpcStreams(cancellationToken);
                return response.ToDto();
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
            {
                return new ActiveGrpcStreamsDto { Supported = false, Error = "This core can't list its gRPC streams. Update the core." };
            }
            catch (Grpc.Core.RpcException ex)
            {
                return StatusCode(StatusCodes.Status502BadGateway, GrpcAuthError(ex));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "ListActiveGrpcStreams failed for instance {Id}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }
        }

        /// <summary>
        /// Asks the core to revoke one of its certificates by serial, with an optional note.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<GrpcAuthActionResultDto>> RevokeCoreCertificate(long id, [FromBody] RevokeCoreCertificateDto request, CancellationToken cancellationToken)
        {
            var client = _instances.GetClient(id);
            if (client == null)
            {
                return NotFound();
            }

            // Tolerate colons and spaces, which is how serials are usually quoted.
            var serial = new string(request.Serial.Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
            // Only hex digits are kept, then upper-cased, so "0a:1b 2C" becomes "0A1B2C". Input
            // with no hex digits ends up empty and is refused before any call is made. Other
            // letters such as 'g' are dropped without warning.
            if (serial.Length == 0)
            {
                return new GrpcAuthActionResultDto { Success = false, Error = "Enter the certificate's serial number in hex." };
            }

            try
            {
                // A null note is sent as an empty string.
                var result = await client.RevokeCertificate(serial, request.Note?.Trim() ?? "", cancellationToken);
                var ok = result.Status == AudioActionStatus.Success;
                if (ok) _logger.LogInformation("Revoked certificate {Serial} on instance {Id}", serial, id);

                // The core's own error text is preferred and the fixed message is used only when
                // that text is empty.
                return new GrpcAuthActionResultDto { Success = ok, Error = ok ? null : string.IsNullOrEmpty(result.Error) ? "The core couldn't revoke that certificate." : result.Error };
            }
            catch (Grpc.Core.RpcException ex)
            {
                return new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "RevokeCertificate failed for instance {Id}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }
        }

        /// <summary>
        /// Restarts the core through a two-step handshake: request a restart, then confirm it with
        /// the token the core returns.
        /// </summary>
        [Authorize(Policy = "AtherInstances_Write")]
        [HttpPost("{id:long}")]
        [GrpcAsAdmin]
        public async Task<ActionResult<RestartCoreResultDto>> RestartCore(long id, [FromBody] RestartCoreDto request, CancellationToken cancellationToken)
        {
            var client = _instances.GetClient(id);
            if (client == null)
            {
                return NotFound();
            }

            // A blank reason is replaced with one that names the signed-in user, so the core
            // always receives some reason.
            var reason = string.IsNullOrWhiteSpace(request.Reason)
                ? "Requested from Admin by " + (User.Identity?.Name ?? "an unknown user")
                : request.Reason.Trim();

            try
            {
                var request1 = await client.RequestRestart(reason, cancellationToken);
                // A missing token is treated as a refusal, so ConfirmRestart is never called with
                // an empty token.
                if (request1.Status != AudioActionStatus.Success || string.IsNullOrEmpty(request1.Token))
                {
                    return new RestartCoreResultDto { Success = false, Error = string.IsNullOrEmpty(request1.Error) ? "The core refused to restart." : request1.Error };
                }

                // The restart takes effect only once the token from the first reply is sent back
                // here.
                var confirmed = await client.ConfirmRestart(request1.Token, cancellationToken);
                var ok = confirmed.Status == AudioActionStatus.Success;
                if (ok) _logger.LogInformation("Instance {Id} is restarting: {Reason}", id, reason);

                return new RestartCoreResultDto { Success = ok, Error = ok ? null : string.IsNullOrEmpty(confirmed.Error) ? "The core refused to restart." : confirmed.Error };
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
            {
                return new RestartCoreResultDto { Success = false, Error = "This core can't be restarted from Admin. Update Ather Core, or restart it on the box." };
            }
            catch (Grpc.Core.RpcException ex)
            {
                return new RestartCoreResultDto { Success = false, Error = GrpcAuthError(ex) };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Restart failed for instance {Id}", id);
                return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
            }
        }

        /// <summary>
        /// Builds the auth view of one core. The instance must have an Id, because .Value on a null
        /// Nullable&lt;long&gt; throws.
        /// </summary>
        private async Task<CoreAuthStatusDto> GrpcAuthStatus(AtherInstanceModel instance, CancellationToken cancellationToken)
        {
            var client = _instances.GetClient(instance.Id!.Value);
            CoreAuthStatusDto dto;
            try
            {
                // A missing client, and any failure other than Unimplemented, gives Reachable
                // false; in the second case the exception message is shown.
                dto = client == null
                    ? new CoreAuthStatusDto { Reachable = false, Error = "The instance isn't connected" }
                    : (await client.GetAuthStatus(cancellationToken)).ToDto();
            }
            catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
            {
                // A core that predates the auth surface still serves the other calls this tab makes on it.
                dto = new CoreAuthStatusDto { Reachable = true, Supported = false };
            }
            catch (Exception ex)
            {
                dto = new CoreAuthStatusDto { Reachable = false, Error = ex.Message };
            }

            // Identity is fetched even when the core is unreachable, so the denial merge and
            // ownership marks below still apply.
            var identity = await _identity.GetAsync(cancellationToken);
            if (dto.Controller != null) dto.Controller.IsThisAdmin = dto.Controller.AdminId == identity.Id;
            // Fingerprints match only on exact, case-sensitive equality.
            foreach (var ca in dto.TrustedCas)
                ca.OwnedByThisAdmin = identity.CaFingerprints.Contains(ca.Sha256, StringComparer.Ordinal);

            // False whenever the auth service is unsupported. Otherwise it is true unless a report
            // with reflection available says the core lacks SetController, so a missing report, or
            // one without reflection, counts as supported.
            dto.ControllerSupported = dto.Supported
                && (_compatibility.Get(instance.Id!.Value) is not { ReflectionAvailable: true } report
                    || report.Supports("audio_worker.AuthService/SetController"));
            dto.ThisAdminId = identity.Id;

            // A recorded denial for this core always sets AccessDenied and Mode. The controller
            // and trusted CAs it holds fill in only where the core's reply left them empty, so
            // live data wins.
            var denial = _access.Get(instance.Id!.Value);
            if (denial != null)
            {
                dto.AccessDenied = true;
                dto.Mode = denial.Mode;
                dto.Controller ??= denial.Controller;
                if (dto.TrustedCas.Count == 0) dto.TrustedCas = denial.TrustedCas.ToList();
            }

            // Runs after the denial merge, so a controller or CAs taken from the denial are
            // enriched and annotated too.
            var admins = _admins.Cached();
            CaOwnership.Enrich(dto.Controller, admins);
            CaOwnership.Annotate(dto.TrustedCas, identity, dto.Controller, admins);

            // Admin only ever sends its own key, so this check reports whether that key is the one the core knows.
            dto.AdminKeyConfigured = instance.GrpcApiKeyConfigured;
            dto.AdminKeyId = instance.GrpcApiKeyId;
            // Accepted only when the core sees the caller as an API key with the ConnectAsAdmin
            // role and that key's id equals the stored one. With no stored id the result is false,
            // even if the core accepted some key.
            dto.AdminKeyAccepted = dto.Caller is { Kind: GrpcAuthPrincipalKind.ApiKey, Role: GrpcAuthRole.ConnectAsAdmin }
                && !string.IsNullOrEmpty(instance.GrpcApiKeyId) && dto.Caller.Id == instance.GrpcApiKeyId;

            return dto;
        }
    }
}
