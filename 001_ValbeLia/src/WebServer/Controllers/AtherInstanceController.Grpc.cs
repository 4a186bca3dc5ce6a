using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using System.Net;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers;

// Endpoints for a core's gRPC access: its auth mode, API keys and certificates.
public partial class AtherInstanceController : ControllerBase
{
    // Sets the core's gRPC auth mode.
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    [RedundancyPrimaryOnly("id")]
    public async Task<ActionResult<GrpcAuthActionResultDto>> SetGrpcAuthMode(
        long id,
        [FromBody] SetGrpcAuthModeDto request,
        [FromServices] Services.CoreGrpcAuthService grpcAuth,
        CancellationToken cancellationToken)
    {
        // Read without tracking because nothing on the record is changed here.
        var instance = await glq.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        var client = glt.GetClient(id);
        if (instance is null || client is null)
        {
            return NotFound();
        }

        // Requiring keys without Admin's own key being accepted would lose Admin its
        // access to the core.
        if (request.Mode != GrpcAuthMode.Off)
        {
            // The check runs only when turning keys on. Switching to Off is never blocked, since
            // that cannot shut Admin out.
            var status = await GrpcAuthStatus(instance, cancellationToken);
            if (!status.AdminKeyAccepted)
            {
                // A refusal is returned as a normal result with Success false, not an error
                // status. The status comes with it so the caller can see why.
                return new GrpcAuthActionResultDto
                {
                    Success = false,
                    Error = "Enrol an API key for Admin on this core first. Without one, Admin " +
                            "would lose access once the core requires keys.",
                    Status = status
                };
            }
        }

        Services.CoreGrpcAuthResult result;
        try
        {
            // An RpcException means the core answered with a gRPC status, which is reported in the
            // body. Any other exception means the core could not be reached, so the caller gets a
            // 502.
            result = await grpcAuth.SetModeAsync(
                id, request.Mode, request.AllowAllCredentials, cancellationToken);
        }
        catch (RpcException ex)
        {
            gls.LogError("SetAuthMode failed for instance {Id}: {Status} {Detail}",
                id, ex.StatusCode, ex.Status.Detail);
            return new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            gls.LogError(ex, "SetAuthMode failed for instance {Id}", id);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }

        // The status is read again from the core after the change, so it reflects the new mode
        // rather than the one checked above.
        return new GrpcAuthActionResultDto
        {
            Success = result.Success,
            Error = result.Error,
            Status = await GrpcAuthStatus(instance, cancellationToken)
        };
    }

    // Forget a core's admin key: revoke it on the core if possible and remove it here.
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    [RedundancyPrimaryOnly("id")]
    public async Task<IActionResult> ForgetGrpcApiKey(long id, CancellationToken cancellationToken)
    {
        // Tracked, unlike the other lookups, because the key fields are cleared and saved below.
        var instance = await glq.AtherInstance
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        if (instance is null)
        {
            return NotFound();
        }

        if (!string.IsNullOrEmpty(instance.GrpcApiKeyId))
        {
            // With no client, the core is not contacted at all. The key is still forgotten here.
            var client = glt.GetClient(id);
            if (client is not null)
            {
                try
                {
                    await client.RevokeApiKey(instance.GrpcApiKeyId, cancellationToken);
                }
                catch (Exception ex)
                {
                    // The key may already be gone on the core; forgetting it here still
                    // matters, so carry on.
                    gls.LogWarning(ex, "Could not revoke Admin's gRPC API key {KeyId} on " +
                        "instance {Id} while forgetting it", instance.GrpcApiKeyId, id);
                }
            }
        }

        // Both fields are cleared together, so a key is never kept without its id or the reverse.
        instance.GrpcApiKey = null;
        instance.GrpcApiKeyId = null;
        await glq.SaveChangesAsync(cancellationToken);
        // Runs only after the save succeeds. If SaveChangesAsync throws, this is skipped.
        Security.CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem,
            instance.GrpcTlsActive);
        return NoContent();
    }

    // Revoke a key on the core. Admin's own key can't be revoked this way, and nor can a
    // key that belongs to a user's credential.
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    [RedundancyPrimaryOnly("id")]
    public async Task<ActionResult<GrpcAuthActionResultDto>> RevokeGrpcApiKey(
        long id,
        [FromBody] RevokeGrpcApiKeyDto request,
        CancellationToken cancellationToken)
    {
        var instance = await glq.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        var client = glt.GetClient(id);
        if (instance is null || client is null)
        {
            return NotFound();
        }

        // These checks run before the core is contacted, so Admin's own key is never sent to
        // RevokeApiKey from here.
        if (request.Id == instance.GrpcApiKeyId)
        {
            return new GrpcAuthActionResultDto
            {
                Success = false,
                Error = "This is the key Admin uses for this core. Enrol a new key to replace " +
                        "it, or forget it."
            };
        }
        // A key recorded in a credential's access on this core belongs to that credential.
        var credentialed = await glq.GrpcCredentialAccess.AnyAsync(
            a => a.AtherInstanceModelId == id && a.ApiKeyId == request.Id, cancellationToken);
        if (credentialed)
        {
            return new GrpcAuthActionResultDto
            {
                Success = false,
                Error = "This key belongs to a user's credential. Deny that credential on this " +
                        "core under Certificates → Access instead."
            };
        }

        try
        {
            var response = await client.RevokeApiKey(request.Id, cancellationToken);
            // Any status other than Success counts as failure. The core's reason is not passed on,
            // only a fixed message.
            var ok = response.Status == AudioActionStatus.Success;
            if (ok)
            {
                gls.LogInformation(
                    "Revoked gRPC API key {KeyId} on instance {Id}", request.Id, id);
            }
            return new GrpcAuthActionResultDto
            {
                Success = ok,
                Error = ok ? null : "The core couldn't revoke that key."
            };
        }
        catch (RpcException ex)
        {
            return new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            gls.LogError(ex, "RevokeApiKey failed for instance {Id}", id);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }

    // Ask the core for a certificate signing request. The host Admin connects to is
    // added to the requested names.
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<SigningRequestResultDto>> CreateSigningRequest(
        long id,
        [FromBody] CreateSigningRequestDto request,
        CancellationToken cancellationToken)
    {
        var instance = await glq.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        var client = glt.GetClient(id);
        if (instance is null || client is null)
        {
            return NotFound();
        }

        // Blank entries are dropped after trimming, so "  " adds nothing. Duplicates are removed
        // only when the lists are passed on below.
        var dnsNames = request.DnsNames.Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
        var ips = request.IpAddresses.Select(n => n.Trim()).Where(n => n.Length > 0).ToList();

        // The host from the core's URI goes in as an IP address or a DNS name, whichever
        // it is.
        if (Uri.TryCreate(instance.GrpcUri, UriKind.Absolute, out var coreUri))
        {
            // If GrpcUri is not an absolute URI, no host is added and only the names the operator
            // gave are requested.
            var host = Services.Networking.HostAddress.CertificateHost(coreUri);
            (IPAddress.TryParse(host, out _) ? ips : dnsNames).Add(host);
        }

        try
        {
            // A missing common name is sent as an empty string, not null. Distinct also removes
            // the core's host if the operator had typed it already.
            var response = await client.CreateSigningRequest(
                request.CommonName?.Trim() ?? "",
                dnsNames.Distinct(), ips.Distinct(), cancellationToken);

            // A Success status with an empty CSR still counts as failure, so a CSR is only
            // returned when there is one.
            var ok = response.Status == AudioActionStatus.Success && !string.IsNullOrEmpty(response.CsrPem);
            return new SigningRequestResultDto
            {
                Success = ok,
                Error = ok ? null : string.IsNullOrEmpty(response.Error)
                    ? "The core didn't create a signing request."
                    : response.Error,
                CsrPem = ok ? response.CsrPem : null,
                CoreUri = string.IsNullOrEmpty(response.CoreUri) ? null : response.CoreUri
            };
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // This filtered catch must stay above the unfiltered RpcException catch, which would
            // otherwise take Unimplemented as well.
            return new SigningRequestResultDto
            {
                Success = false,
                Error = "This core can't create signing requests. Update Ather Core, or upload a " +
                        "certificate with its key."
            };
        }
        catch (RpcException ex)
        {
            return new SigningRequestResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            gls.LogError(ex, "CreateSigningRequest failed for instance {Id}", id);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }

    // The certificates the core has revoked.
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<List<RevokedCertificateDto>>> ListRevokedCertificates(
        long id, CancellationToken cancellationToken)
    {
        // Only the client is needed here. The stored instance is not looked up.
        var client = glt.GetClient(id);
        if (client is null)
        {
            return NotFound();
        }

        try
        {
            var certificates = await client.ListRevokedCertificates(cancellationToken);
            return certificates.Select(c => c.ToDto()).ToList();
        }
        catch (RpcException ex)
        {
            // Read endpoints return data rather than a Success flag, so a gRPC error becomes a 502
            // carrying its message.
            return StatusCode(StatusCodes.Status502BadGateway, GrpcAuthError(ex));
        }
        catch (Exception ex)
        {
            gls.LogError(ex, "ListRevokedCertificates failed for instance {Id}", id);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }

    // The gRPC streams currently open on the core.
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<ActiveGrpcStreamsDto>> ListActiveGrpcStreams(
        long id, CancellationToken cancellationToken)
    {
        var client = glt.GetClient(id);
        if (client is null)
        {
            return NotFound();
        }

        try
        {
            var response = await client.ListActiveRpcStreams(cancellationToken);
            return response.ToDto();
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // Supported false lets the caller tell a core without this call apart from a failed
            // one.
            return new ActiveGrpcStreamsDto
            {
                Supported = false,
                Error = "This core can't list its gRPC streams. Update the core."
            };
        }
        catch (RpcException ex)
        {
            return StatusCode(StatusCodes.Status502BadGateway, GrpcAuthError(ex));
        }
        catch (Exception ex)
        {
            gls.LogError(ex, "ListActiveGrpcStreams failed for instance {Id}", id);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }

    // Revoke a certificate on the core by its serial number.
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    [RedundancyPrimaryOnly("id")]
    public async Task<ActionResult<GrpcAuthActionResultDto>> RevokeCoreCertificate(
        long id,
        [FromBody] RevokeCoreCertificateDto request,
        CancellationToken cancellationToken)
    {
        var client = glt.GetClient(id);
        if (client is null)
        {
            return NotFound();
        }

        // A space or a colon among the digits doesn't change what the serial is.
        var serial = new string(request.Serial.Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
        // For example, "0a:1b 2c" becomes "0A1B2C". Input with no hex digits, such as "::", is
        // empty by now.
        if (serial.Length == 0)
        {
            return new GrpcAuthActionResultDto
            {
                Success = false,
                Error = "Enter the certificate's serial number in hex."
            };
        }

        try
        {
            // A missing note is sent as an empty string.
            var response = await client.RevokeCertificate(
                serial, request.Note?.Trim() ?? "", cancellationToken);
            var ok = response.Status == AudioActionStatus.Success;
            if (ok)
            {
                gls.LogInformation(
                    "Revoked certificate {Serial} on instance {Id}", serial, id);
            }
            return new GrpcAuthActionResultDto
            {
                Success = ok,
                Error = ok ? null : string.IsNullOrEmpty(response.Error)
                    ? "The core couldn't revoke that certificate."
                    : response.Error
            };
        }
        catch (RpcException ex)
        {
            return new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            gls.LogError(ex, "RevokeCertificate failed for instance {Id}", id);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }
}
