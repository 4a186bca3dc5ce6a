/*
 * Exposes HTTP actions that read and change one Ather core's gRPC security state: its auth mode,
 * API keys, signing requests, revoked certificates, stream partner certificates, open streams and
 * restarts. Each action first gets the instance's live client from `_atherInstanceManager` and
 * returns 404 when there is none, then makes one or two RPCs and maps the reply into a DTO. Errors
 * follow one ladder: `RpcException` with `Unimplemented` becomes an "update the core" message, any
 * other `RpcException` goes through `GrpcAuthError`, and everything else is logged and returned as
 * a fixed 502. `GrpcAuthStatus` merges the core's auth reply with this Admin's identity,
 * capability reports, recorded access denials and the admin directory. `SetGrpcAuthMode` calls it
 * both before and after changing the mode.
 */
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
using ValbeLia.Compatibility;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.Models;

namespace ValbeLia.WebServer.Controllers;

// Endpoints for a core's gRPC access: its auth mode, API keys and certificates.
public partial class AtherInstanceController : ControllerBase
{
    #region List stream partners
    /// <summary>
    /// Lists the stream partner certificates the core is holding.
    /// </summary>
    /// <param name="id">The instance ID.</param>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<List<StreamPartnerDto>>> ListStreamPartners(long id, CancellationToken cancellationToken)
    {
        // A null client means there is no connection to call through, so the action stops with 404
        // before any RPC is attempted.
        var client = _atherInstanceManager.GetClient(id);
        if (client is null)
            return NotFound();

        // The filtered `Unimplemented` clause is tried before the general `RpcException` one, so
        // an older core gets a 501 with advice rather than the generic 502.
        try
        {
            var partners = await client.ListStreamPartners(cancellationToken);
            // Each certificate is mapped by `ToStreamPartnerDto`; if the core holds none, the
            // result is an empty list with status 200.
            return partners.Select(ToStreamPartnerDto).ToList();
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // Read endpoints report this case as an HTTP status code, whereas `SetStreamPartners`
            // reports it as a 200 result with `Success` false.
            return StatusCode(StatusCodes.Status501NotImplemented,
                "This core can't hold stream partner certificates. Update Ather Core.");
        }
        catch (RpcException ex)
        {
            // Any other gRPC failure becomes a 502 whose body is the text `GrpcAuthError` builds
            // from the exception.
            return StatusCode(StatusCodes.Status502BadGateway, GrpcAuthError(ex));
        }
        catch (Exception ex)
        {
            // Non-gRPC failures are logged with the full exception, while the caller sees only the
            // fixed message below.
            _logger.LogError(ex, "ListStreamPartners failed for instance {Id}", id);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }
    #endregion

    #region Set stream partners
    /// <summary>
    /// Replaces the set of stream partner certificates the core is holding with this list.
    /// </summary>
    /// <param name="id">The instance ID.</param>
    /// <param name="request">The certificate chains, in PEM, that make up the replacement set.</param>
    /// <param name="cancellationToken">Cancels the gRPC call.</param>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<StreamPartnersResultDto>> SetStreamPartners(long id,
        [FromBody] SetStreamPartnersDto request,
        CancellationToken cancellationToken)
    {
        var client = _atherInstanceManager.GetClient(id);
        if (client is null)
            return NotFound();

        // Blanks are stripped before sending.
        var pems = request.CertificatePems.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()).ToList();

        try
        {
            // Trace: `["  A\n", "", " "]` becomes `["A"]`. A request made only of blanks still
            // sends an empty list to the core.
            var response = await client.SetStreamPartners(pems, cancellationToken);

            // Only `AudioActionStatus.Success` counts as success. The logged count is the number
            // of partners the core reports back, not the number of PEMs sent.
            var success = response.Status == AudioActionStatus.Success;
            if (success)
                _logger.LogInformation("Set {Count} stream partner certificates on instance {Id}", response.Partners.Count, id);

            // `Partners` is filled from the response in both outcomes, so a refusal still shows
            // the core's current set. `Error` is null on success, otherwise the core's own text,
            // or a fallback when that text is empty.
            return new StreamPartnersResultDto
            {
                Success = success,
                Error = success ? null : string.IsNullOrEmpty(response.Error) ? "The core refused the partner certificates." : response.Error,
                Partners = response.Partners.Select(ToStreamPartnerDto).ToList()
            };
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // `Partners` stays at its DTO default here, because no response exists to copy from.
            return new StreamPartnersResultDto
            {
                Success = false,
                Error = "This core can't hold stream partner certificates. Update Ather Core."
            };
        }
        catch (RpcException ex)
        {
            return new StreamPartnersResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "SetStreamPartners failed for instance {Id}", id);
            // Only non-gRPC failures leave this action as an HTTP error; every gRPC outcome is a
            // 200 result.
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }

    /// <summary>
    /// Copies four fields one by one. It serves both the list and the set actions, so any new DTO
    /// field must be added here.
    /// </summary>
    static StreamPartnerDto ToStreamPartnerDto(StreamPartnerCertificate partner) => new()
    {
        Fingerprint = partner.Fingerprint,
        Subject = partner.Subject,
        NotAfter = partner.NotAfter,
        Pem = partner.Pem
    };
    #endregion

    #region Restart
    /// <summary>
    /// Restarts the core: asks it for a restart token, then confirms the restart with that token.
    /// </summary>
    /// <param name="id">The instance ID.</param>
    /// <param name="request">Why the core is restarting.</param>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<RestartCoreResultDto>> RestartCore(long id, [FromBody] RestartCoreDto request, CancellationToken cancellationToken)
    {
        // The instance row isn't loaded here; only a live client is needed.
        var client = _atherInstanceManager.GetClient(id);
        if (client is null)
            return NotFound();

        // A blank or whitespace-only reason is replaced. For a signed-in user "ops" it becomes
        // "Requested from Admin by ops", and with no identity name it names "an unknown user". A
        // non-blank reason is only trimmed.
        var reason = string.IsNullOrWhiteSpace(request.Reason) ? $"Requested from Admin by {User.Identity?.Name ?? "an unknown user"}" : request.Reason.Trim();

        try
        {
            // Restarting takes two steps. The token from `RequestRestart` is what `ConfirmRestart`
            // needs. A success status that arrives without a token is treated as a refusal, so
            // `ConfirmRestart` is never called with an empty token.
            var requested = await client.RequestRestart(reason, cancellationToken);
            if (requested.Status != AudioActionStatus.Success || string.IsNullOrEmpty(requested.Token))
            {
                return new RestartCoreResultDto
                {
                    Success = false,
                    Error = string.IsNullOrEmpty(requested.Error) ? "The core refused to restart." : requested.Error
                };
            }

            // The restart is logged with its reason only after the confirm step succeeds, not
            // after the request step.
            var confirmed = await client.ConfirmRestart(requested.Token, cancellationToken);
            var success = confirmed.Status == AudioActionStatus.Success;
            if (success)
                _logger.LogInformation("Instance {Id} is restarting: {Reason}", id, reason);

            // The error comes from the confirm reply, falling back to a fixed text when the core
            // sent none.
            return new RestartCoreResultDto
            {
                Success = success,
                Error = success ? null : string.IsNullOrEmpty(confirmed.Error) ? "The core refused to restart." : confirmed.Error
            };
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // A core that predates restart RPCs.
            return new RestartCoreResultDto { Success = false, Error = "This core can't be restarted from Admin. Update Ather Core, or restart it on the box." };
        }
        catch (RpcException ex)
        {
            // Failures on either RPC land here, and which step failed isn't reported.
            return new RestartCoreResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Restart failed for instance {Id}", id);
            // Logged and returned as 502, as in the other actions.
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }
    #endregion

    /// <summary>
    /// The Auth view of one core: its controller, the trusted CAs, and which of them belong to this Admin.
    /// </summary>
    async Task<CoreAuthStatusDto> GrpcAuthStatus(AtherInstanceModel instance, CancellationToken cancellationToken)
    {
        // Requires a stored instance: `Id` must have a value, or `.Value` throws
        // `InvalidOperationException`.
        var client = _atherInstanceManager.GetClient(instance.Id!.Value);

        // `dto` always ends up assigned: core failures are captured into it rather than thrown, so
        // the marking steps below run even for an unreachable core.
        CoreAuthStatusDto dto;
        try
        {
            dto = client is null
                ? new CoreAuthStatusDto { Reachable = false, Error = "The instance isn't connected" }
                : (await client.GetAuthStatus(cancellationToken)).ToDto();
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // A core without the auth service: reachable, but there's nothing to show.
            dto = new CoreAuthStatusDto { Reachable = true, Supported = false };
        }
        catch (Exception ex)
        {
            // The exception's message is passed to the caller as the error text.
            dto = new CoreAuthStatusDto { Reachable = false, Error = ex.Message };
        }

        // The identity is loaded whatever the read gave. Its `Id` marks the controller, and its CA
        // fingerprints are matched with ordinal comparison, so letter case must agree.
        // `ControllerSupported` is false whenever `Supported` is false. When reflection is
        // available, it also needs `SetController` to be listed.
        var admin = await _adminIdentity.GetAsync(cancellationToken);

        // Which of these is us.
        if (dto.Controller is not null)
            dto.Controller.IsThisAdmin = dto.Controller.AdminId == admin.Id;

        // And which of these CAs we created.
        foreach (var ca in dto.TrustedCas)
            ca.OwnedByThisAdmin = admin.CaFingerprints.Contains(ca.Sha256, StringComparer.Ordinal);

        // Whether this core lets its controller be set. Without reflection the call is assumed to be there.
        dto.ControllerSupported = dto.Supported
            && (_coreCapabilities.Get(instance.Id!.Value) is not { ReflectionAvailable: true } report
                || report.Supports("audio_worker.AuthService/SetController"));

        // Returned so the UI can compare ids itself.
        dto.ThisAdminId = admin.Id;

        // The core has refused this Admin's calls; say so.
        if (_coreAccess.Get(instance.Id!.Value) is { } denied)
        {
            // Set only when `_coreAccess` holds a recorded denial for this instance.
            dto.AccessDenied = true;

            // The denial's own read of the core fills in what this read lacks.
            dto.Mode = denied.Mode;
            // `Mode` above is replaced outright, while `Controller` and the CA list only fill
            // gaps: a CA list this read returned is kept even when the denial has a different one.
            dto.Controller ??= denied.Controller;
            if (dto.TrustedCas.Count == 0)
                dto.TrustedCas = [.. denied.TrustedCas];
        }

        // Who owns what, read from the directory.
        var directory = _adminDirectory.Cached();
        // This runs after the denial merge, so a controller and CAs filled in from the denial are
        // enriched and annotated too.
        CaOwnership.Enrich(dto.Controller, directory);
        CaOwnership.Annotate(dto.TrustedCas, admin, dto.Controller, directory);

        // Which admin key this connection is set up with.
        dto.AdminKeyConfigured = instance.GrpcApiKeyConfigured;
        // These come from the stored instance, not from the core.
        dto.AdminKeyId = instance.GrpcApiKeyId;
        // Computed last, from the finished `dto`, so it sees the merged controller and CAs.
        // `SetGrpcAuthMode` relies on this flag to decide whether keys may be required.
        dto.AdminKeyAccepted = CoreGrpcAuthService.IsAdminKey(dto, instance.GrpcApiKeyId);
        return dto;
    }


    // Sets the core's gRPC auth mode.
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    [RedundancyPrimaryOnly("id")]
    public async Task<ActionResult<GrpcAuthActionResultDto>> SetGrpcAuthMode(
        long id,
        [FromBody] SetGrpcAuthModeDto request,
        [FromServices] ValbeLia.Services.CoreGrpcAuthService grpcAuth,
        CancellationToken cancellationToken)
    {
        // A read-only load: nothing on the instance is changed or saved here. Both the row and a
        // live client are required.
        var instance = await _context.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        var client = _atherInstanceManager.GetClient(id);
        if (instance is null || client is null)
        {
            return NotFound();
        }

        // Requiring keys without Admin's own key being accepted would lose Admin its
        // access to the core.
        if (request.Mode != ValbeLia.Models.Enums.GrpcAuthMode.Off)
        {
            // The check runs only for modes other than `Off`, so turning auth off never needs a
            // status read. A refusal returns the status so the UI can show why.
            var status = await GrpcAuthStatus(instance, cancellationToken);
            if (!status.AdminKeyAccepted)
            {
                return new GrpcAuthActionResultDto
                {
                    Success = false,
                    Error = "Enrol an API key for Admin on this core first. Without one, Admin " +
                            "would lose access once the core requires keys.",
                    Status = status
                };
            }
        }

        // The service is taken per request through `[FromServices]`, and its `Success` and `Error`
        // are passed through unchanged.
        ValbeLia.Services.CoreGrpcAuthResult result;
        try
        {
            result = await grpcAuth.SetModeAsync(
                id, request.Mode, request.AllowAllCredentials, cancellationToken);
        }
        catch (RpcException ex)
        {
            // The status code and detail are logged without the exception object. The caller gets
            // the `GrpcAuthError` text.
            _logger.LogError("SetAuthMode failed for instance {Id}: {Status} {Detail}",
                id, ex.StatusCode, ex.Status.Detail);
            return new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "SetAuthMode failed for instance {Id}", id);
            // Non-gRPC failures still become a 502 here.
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }

        // The status is read again so the response shows the core's state after the call, even
        // when `result.Success` is false. `GrpcAuthStatus` captures core errors in its DTO instead
        // of throwing them.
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
        // Loaded with tracking, because its key fields are cleared and saved below.
        var instance = await _context.AtherInstance
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        if (instance is null)
        {
            return NotFound();
        }

        // Revoking is tried only when a key id is stored and a client is connected. Without a
        // client the key is only forgotten locally.
        if (!string.IsNullOrEmpty(instance.GrpcApiKeyId))
        {
            var client = _atherInstanceManager.GetClient(id);
            if (client is not null)
            {
                try
                {
                    // The response status is not checked; only a thrown exception is noticed, and
                    // it is logged as a warning.
                    await client.RevokeApiKey(instance.GrpcApiKeyId, cancellationToken);
                }
                catch (Exception ex)
                {
                    // The key may already be gone on the core; forgetting it here still
                    // matters, so carry on.
                    _logger.LogWarning(ex, "Could not revoke Admin's gRPC API key {KeyId} on " +
                        "instance {Id} while forgetting it", instance.GrpcApiKeyId, id);
                }
            }
        }

        // Both the key and its id are cleared, and they are saved before the trust update.
        instance.GrpcApiKey = null;
        instance.GrpcApiKeyId = null;
        await _context.SaveChangesAsync(cancellationToken);
        // Called with the instance's URI and TLS fields and null as its last argument. It runs
        // only after a successful save.
        Security.CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem,
            instance.GrpcTlsActive, null);
        // 204 is returned even when revoking on the core failed.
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
        // Read-only load; the stored key id is used only for comparison.
        var instance = await _context.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        var client = _atherInstanceManager.GetClient(id);
        if (instance is null || client is null)
        {
            return NotFound();
        }

        // Admin's own key is refused here, so only `ForgetGrpcApiKey` can drop it.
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
        var credentialed = await _context.GrpcCredentialAccess.AnyAsync(
            a => a.AtherInstanceModelId == id && a.ApiKeyId == request.Id, cancellationToken);
        // Any `GrpcCredentialAccess` row for this instance that records the same key id blocks the
        // revoke.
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
            // A refusal gets a fixed message; the core's error text isn't read here.
            var response = await client.RevokeApiKey(request.Id, cancellationToken);
            var ok = response.Status == AudioActionStatus.Success;
            if (ok)
            {
                _logger.LogInformation(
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
            // gRPC failures are returned as a 200 result carrying the `GrpcAuthError` text.
            return new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "RevokeApiKey failed for instance {Id}", id);
            // Only non-gRPC failures become 502.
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
        // The instance row is needed for its `GrpcUri`.
        var instance = await _context.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        var client = _atherInstanceManager.GetClient(id);
        if (instance is null || client is null)
        {
            return NotFound();
        }

        // Entries are trimmed and blanks are dropped, so `[" a.example ", ""]` becomes
        // `["a.example"]`.
        var dnsNames = request.DnsNames.Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
        var ips = request.IpAddresses.Select(n => n.Trim()).Where(n => n.Length > 0).ToList();

        // The host from the core's URI goes in as an IP address or a DNS name, whichever
        // it is.
        if (Uri.TryCreate(instance.GrpcUri, UriKind.Absolute, out var coreUri))
        {
            var host = ValbeLia.Services.Networking.HostAddress.CertificateHost(coreUri);
            (IPAddress.TryParse(host, out _) ? ips : dnsNames).Add(host);
        }

        try
        {
            // `Distinct` drops repeats such as the host also typed by the user. It compares
            // case-sensitively, so "Core.local" and "core.local" are both kept. A null common name
            // is sent as an empty string.
            var response = await client.CreateSigningRequest(
                request.CommonName?.Trim() ?? "",
                dnsNames.Distinct(), ips.Distinct(), cancellationToken);

            // Success needs both a success status and a non-empty CSR. `CoreUri` is returned
            // whenever the core sent one, even on failure.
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
            // Reported as a 200 result that suggests the alternative of uploading a certificate.
            return new SigningRequestResultDto
            {
                Success = false,
                Error = "This core can't create signing requests. Update Ather Core, or upload a " +
                        "certificate with its key."
            };
        }
        catch (RpcException ex)
        {
            // Other gRPC failures carry the `GrpcAuthError` text.
            return new SigningRequestResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "CreateSigningRequest failed for instance {Id}", id);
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
        // Only a live client is needed; no instance row is read.
        var client = _atherInstanceManager.GetClient(id);
        if (client is null)
        {
            return NotFound();
        }

        try
        {
            // There is no `Unimplemented` case here, so a core without this RPC shows up as a 502
            // with the `GrpcAuthError` text.
            var certificates = await client.ListRevokedCertificates(cancellationToken);
            return certificates.Select(c => c.ToDto()).ToList();
        }
        catch (RpcException ex)
        {
            return StatusCode(StatusCodes.Status502BadGateway, GrpcAuthError(ex));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ListRevokedCertificates failed for instance {Id}", id);
            // Fixed message, with the exception in the log.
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
        // Same client lookup as the other read endpoints.
        var client = _atherInstanceManager.GetClient(id);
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
            // Unlike the revoked-certificate list, a missing RPC here is a 200 with `Supported`
            // false.
            return new ActiveGrpcStreamsDto
            {
                Supported = false,
                Error = "This core can't list its gRPC streams. Update the core."
            };
        }
        catch (RpcException ex)
        {
            // Other gRPC failures are a 502.
            return StatusCode(StatusCodes.Status502BadGateway, GrpcAuthError(ex));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ListActiveGrpcStreams failed for instance {Id}", id);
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
        // Only a live client is needed.
        var client = _atherInstanceManager.GetClient(id);
        if (client is null)
        {
            return NotFound();
        }

        // A space or a colon among the digits doesn't change what the serial is.
        var serial = new string(request.Serial.Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
        // Every non-hex character is dropped: "0a:1B 2c" becomes "0A1B2C", and "0x1F" becomes
        // "01F" because the x is dropped. Input with no hex digits, such as "xyz", ends up empty
        // and is refused without contacting the core.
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
            // The normalized serial is what is sent and logged. A null note is sent as an empty
            // string.
            var response = await client.RevokeCertificate(
                serial, request.Note?.Trim() ?? "", cancellationToken);
            var ok = response.Status == AudioActionStatus.Success;
            if (ok)
            {
                _logger.LogInformation(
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
            // gRPC failures are a 200 result carrying the `GrpcAuthError` text.
            return new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "RevokeCertificate failed for instance {Id}", id);
            // Only non-gRPC failures become 502.
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }
}
