using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Compatibility;
using ValbeLia.Models;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// Manages Ather Core instances over gRPC, using the instance's <see cref="AudioEngineGrpcClient"/>.
/// </summary>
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
        var client = _atherInstanceManager.GetClient(id);
        if (client is null)
            return NotFound();

        // The catch order matters: Unimplemented is filtered first, other gRPC errors go through
        // GrpcAuthError, and anything else is logged as a 502.
        try
        {
            var partners = await client.ListStreamPartners(cancellationToken);
            return partners.Select(ToStreamPartnerDto).ToList();
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            return StatusCode(StatusCodes.Status501NotImplemented,
                "This core can't hold stream partner certificates. Update Ather Core.");
        }
        catch (RpcException ex)
        {
            return StatusCode(StatusCodes.Status502BadGateway, GrpcAuthError(ex));
        }
        catch (Exception ex)
        {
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
            // An empty list is still sent, for example when every entry was blank.
            var response = await client.SetStreamPartners(pems, cancellationToken);

            var success = response.Status == AudioActionStatus.Success;
            if (success)
                _logger.LogInformation("Set {Count} stream partner certificates on instance {Id}", response.Partners.Count, id);

            // On failure the core's own error is used when it has one, otherwise a default
            // message.
            return new StreamPartnersResultDto
            {
                Success = success,
                Error = success ? null : string.IsNullOrEmpty(response.Error) ? "The core refused the partner certificates." : response.Error,
                Partners = response.Partners.Select(ToStreamPartnerDto).ToList()
            };
        }
        catch (RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // Here gRPC failures come back as a normal result with Success false, unlike the list
            // action; only non-gRPC failures give a 502.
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
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }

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
        var client = _atherInstanceManager.GetClient(id);
        if (client is null)
            return NotFound();

        // A blank reason is replaced by one naming the signed-in user, or "an unknown user" when
        // there is no name.
        var reason = string.IsNullOrWhiteSpace(request.Reason) ? $"Requested from Admin by {User.Identity?.Name ?? "an unknown user"}" : request.Reason.Trim();

        try
        {
            var requested = await client.RequestRestart(reason, cancellationToken);
            // A success without a token still counts as a refusal, because the confirm step needs
            // that token.
            if (requested.Status != AudioActionStatus.Success || string.IsNullOrEmpty(requested.Token))
            {
                return new RestartCoreResultDto
                {
                    Success = false,
                    Error = string.IsNullOrEmpty(requested.Error) ? "The core refused to restart." : requested.Error
                };
            }

            // The restart only happens on this second call, which hands back the token from the
            // request step.
            var confirmed = await client.ConfirmRestart(requested.Token, cancellationToken);
            var success = confirmed.Status == AudioActionStatus.Success;
            if (success)
                _logger.LogInformation("Instance {Id} is restarting: {Reason}", id, reason);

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
            return new RestartCoreResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Restart failed for instance {Id}", id);
            return StatusCode(StatusCodes.Status502BadGateway, "Could not reach the instance");
        }
    }
    #endregion

    /// <summary>
    /// The Auth view of one core: its controller, the trusted CAs, and which of them belong to this Admin.
    /// </summary>
    async Task<CoreAuthStatusDto> GrpcAuthStatus(AtherInstanceModel instance, CancellationToken cancellationToken)
    {
        // The instance must have an id, because Value throws on a null one.
        var client = _atherInstanceManager.GetClient(instance.Id!.Value);

        CoreAuthStatusDto dto;
        try
        {
            // With no client, no call is made and the core is reported as unreachable.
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
            // Any other failure, including other gRPC errors, marks the core unreachable with the
            // exception's message.
            dto = new CoreAuthStatusDto { Reachable = false, Error = ex.Message };
        }

        // The admin record is read whatever the outcome above, so the ownership flags are always
        // set.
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

        dto.ThisAdminId = admin.Id;

        // The core has refused this Admin's calls; say so.
        if (_coreAccess.Get(instance.Id!.Value) is { } denied)
        {
            dto.AccessDenied = true;

            // The denial's own read of the core fills in what this read lacks.
            dto.Mode = denied.Mode;
            // The controller from this read wins; the denial's controller fills in only when none
            // was read.
            dto.Controller ??= denied.Controller;
            // The CAs are replaced only when this read returned none; the spread copies them into
            // a new list.
            if (dto.TrustedCas.Count == 0)
                dto.TrustedCas = [.. denied.TrustedCas];
        }

        // Who owns what, read from the directory.
        var directory = _adminDirectory.Cached();
        // This runs after the denial merge, so a controller or CAs taken from the denial get
        // ownership data too.
        CaOwnership.Enrich(dto.Controller, directory);
        CaOwnership.Annotate(dto.TrustedCas, admin, dto.Controller, directory);

        // Which admin key this connection is set up with.
        dto.AdminKeyConfigured = instance.GrpcApiKeyConfigured;
        dto.AdminKeyId = instance.GrpcApiKeyId;
        // This is evaluated on the finished dto, after the merge with any recorded denial.
        dto.AdminKeyAccepted = CoreGrpcAuthService.IsAdminKey(dto, instance.GrpcApiKeyId);
        return dto;
    }

    #region Control

    /// <summary>Makes this Admin the core's controller.</summary>
    /// <param name="id">Instance id</param>
    /// <param name="force">Take control off the current controller.</param>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<GrpcAuthActionResultDto>> ClaimControl(long id, [FromQuery] bool force, CancellationToken cancellationToken)
    {
        // This is a read-only load, used only to build the status view.
        var instance = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        if (instance is null)
            return NotFound();

        // The status is read after the claim, so it shows the result even when the claim failed.
        var result = await _coreController.ClaimAsync(id, force, cancellationToken);

        return new GrpcAuthActionResultDto
        {
            Success = result.Success,
            Error = result.Success ? null : result.Error,
            Status = await GrpcAuthStatus(instance, cancellationToken)
        };
    }

    /// <summary>This Admin giving the controller away.</summary>
    /// <param name="id">Instance id</param>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<GrpcAuthActionResultDto>> ClearControl(long id, CancellationToken cancellationToken)
    {
        var instance = await _context.AtherInstance.AsNoTracking().FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        if (instance is null)
            return NotFound();

        var result = await _coreController.ClearAsync(id, cancellationToken);

        return new GrpcAuthActionResultDto
        {
            Success = result.Success,
            Error = result.Success ? null : result.Error,
            Status = await GrpcAuthStatus(instance, cancellationToken)
        };
    }
    #endregion

    /// <summary>
    /// Saves an admin API key for an instance, once the core has accepted it as an admin key.
    /// </summary>
    /// <param name="id">Instance id</param>
    /// <param name="request">The pasted key.</param>
    /// <param name="cancellationToken">Cancels the call.</param>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<GrpcAuthActionResultDto>> UseApiKey(long id, [FromBody] UseGrpcApiKeyDto request,
        CancellationToken cancellationToken)
    {
        // This read is tracked, unlike the read-only ones, because the instance is changed and
        // saved below.
        var instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        if (instance is null)
            return NotFound();

        // A null key becomes empty, which then fails the prefix check below.
        var key = (request.ApiKey ?? "").Trim();
        // The key must start with "ak_" and have a '.' at index 4 or later, so at least one
        // character sits between the prefix and the dot. "ak_x.rest" passes with the dot at 4,
        // "ak_.rest" fails with it at 3, and a key with no dot gets -1 and fails.
        if (!key.StartsWith("ak_", StringComparison.Ordinal) || key.IndexOf('.') < 4)
        {
            return new GrpcAuthActionResultDto
            {
                Success = false,
                Error = "That isn't an Ather Core API key. Keys start with ak_."
            };
        }

        // Try the key against the core before keeping it.
        var result = await CoreProbe.ProbeAsync(instance.GrpcUri, instance.TlsCaCertificatePem, key, CoreProbe.DefaultTimeout, cancellationToken);
        // A null status means the probe never got an auth answer from the core.
        if (result.Status is null)
            return new GrpcAuthActionResultDto { Success = false, Error = result.Error ?? "Admin couldn't reach the core." };

        var caller = result.Status.Caller;
        // Only a caller the core identified by an API key counts as acceptance of this key.
        if (caller is null || caller.Kind != AuthPrincipalKind.ApiKey)
        {
            return new GrpcAuthActionResultDto
            {
                Success = false,
                Error = "The core didn't accept that key. It may have been revoked, or belong to another core."
            };
        }

        if (caller.Role != AuthRole.Admin)
        {
            return new GrpcAuthActionResultDto
            {
                Success = false,
                Error = "That key isn't an admin key. Admin needs an admin key to manage the core."
            };
        }

        instance.GrpcApiKey = key;
        // The key id is taken from the core's answer, not parsed from the pasted key.
        instance.GrpcApiKeyId = caller.Id;

        // The probe reached the core over TLS, so a plain http address is switched to match.
        var switchedToTls = result.Tls && instance.GrpcUri.StartsWith("http://", StringComparison.OrdinalIgnoreCase);
        if (switchedToTls)
            instance.GrpcUri = "https://" + instance.GrpcUri["http://".Length..];

        // If saving throws, the trust entry, the recorded refusal and the workers are left
        // untouched, because all of those come after this line.
        await _context.SaveChangesAsync(cancellationToken);

        CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);

        // A recorded refusal belongs to the old key.
        _coreAccess.Forget(id);
        // Workers are told only after the row is saved and the refusal is cleared.
        await NotifyWorkers(CrudOperation.Update, instance);

        // The Tls placeholder is empty unless the address was switched.
        _logger.LogInformation("Using a pasted admin API key {KeyId} for instance {Id}{Tls}", caller.Id, id,
            switchedToTls ? ", now over TLS" : "");

        return new GrpcAuthActionResultDto
        {
            Success = true,
            // Tell the operator the address changed.
            Error = switchedToTls ? $"The key works. The core only accepts TLS, so Admin now reaches it at {instance.GrpcUri}." : null,
            Status = await GrpcAuthStatus(instance, cancellationToken)
        };
    }
}
