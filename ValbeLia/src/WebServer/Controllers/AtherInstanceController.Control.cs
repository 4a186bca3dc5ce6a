/*
 * Exposes HTTP actions that change how this server controls one registered core instance over
 * gRPC. They can claim or release control, adopt a pasted API key, issue a new admin key for
 * another person, store a registration secret, move the core's RPC port, and delete the record.
 * Most actions load the instance row by id and return 404 if it is absent, then call the core or a
 * service. Core-side outcomes come back inside a DTO with Success and Error rather than as an HTTP
 * error, except in SetRpcPort, which maps failures to 409, 403, 502 or 503. When the stored key or
 * address changes, the row is saved first, and only then are trust settings refreshed and workers
 * notified. RpcException status codes are turned into readable text by GrpcAuthError.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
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

public partial class AtherInstanceController : ControllerBase
{
    /// <summary>
    /// Take control of a core which another administrator is using, or make this the only
    /// administrator.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<GrpcAuthActionResultDto>> ClaimControl(long id, [FromQuery] bool force, CancellationToken cancellationToken)
    {
        // Read with AsNoTracking because the row is only passed to GrpcAuthStatus, never modified,
        // and a missing id returns 404 before the core is contacted.
        var instance = await _context.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        if (instance == null)
        {
            return NotFound();
        }
        // The force flag is passed through unchanged, and a failed claim still yields a 200
        // response with Success false and the service's error.
        var result = await _coreController.ClaimAsync(id, force, cancellationToken);
        // Status is computed after the claim attempt, so it shows the state the attempt left
        // behind.
        return new GrpcAuthActionResultDto
        {
            Success = result.Success,
            Error = result.Success ? null : result.Error,
            Status = await GrpcAuthStatus(instance, cancellationToken)
        };
    }

    /// <summary>Put the core back as it was before it was claimed.</summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<GrpcAuthActionResultDto>> ClearControl(long id, CancellationToken cancellationToken)
    {
        var instance = await _context.AtherInstance.AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        if (instance == null)
        {
            return NotFound();
        }
        // Same shape as ClaimControl: a failed clear is reported inside the DTO, and the status is
        // read afterwards.
        var result = await _coreController.ClearAsync(id, cancellationToken);
        return new GrpcAuthActionResultDto
        {
            Success = result.Success,
            Error = result.Success ? null : result.Error,
            Status = await GrpcAuthStatus(instance, cancellationToken)
        };
    }

    /// <summary>
    /// Use someone else's key for this core - typically an Admin key another person has created
    /// with Admin > Share access.
    ///
    /// The key is checked against the core, which has to accept it as an admin key.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<GrpcAuthActionResultDto>> UseApiKey(long id, [FromBody] UseGrpcApiKeyDto request, CancellationToken cancellationToken)
    {
        // Tracked, unlike the lookups above, because GrpcApiKey, GrpcApiKeyId and possibly GrpcUri
        // are changed and saved below.
        var instance = await _context.AtherInstance.FirstOrDefaultAsync(i => i.Id == id, cancellationToken);
        if (instance == null)
        {
            return NotFound();
        }

        // A null key becomes empty, so it fails the format check below instead of throwing.
        var key = (request.ApiKey ?? "").Trim();
        // The key must start with "ak_" and contain a dot at index 4 or later. For example,
        // "ak_x.y" has its dot at 4 and passes, "ak_.y" has it at 3 and is rejected, and a key
        // with no dot gives -1 and is rejected.
        if (!key.StartsWith("ak_", StringComparison.Ordinal) || key.IndexOf('.') < 4)
        {
            return new GrpcAuthActionResultDto { Success = false, Error = "That isn't an Quamenia Core API key. Keys start with ak_." };
        }

        // Asked of the core rather than composed from the key's own characters.
        var probeResult = await Security.CoreProbe.ProbeAsync(instance.GrpcUri, instance.TlsCaCertificatePem, key, Security.CoreProbe.DefaultTimeout, cancellationToken);
        // A null Status means the probe got no answer, and the probe's own error is preferred when
        // it supplied one.
        if (probeResult.Status == null)
        {
            return new GrpcAuthActionResultDto { Success = false, Error = probeResult.Error ?? "Admin couldn't reach the core." };
        }
        var caller = probeResult.Status.Caller;
        // The core must identify the caller as an API-key principal, otherwise the key is treated
        // as not accepted.
        if (caller == null || caller.Kind != AuthPrincipalKind.ApiKey)
        {
            return new GrpcAuthActionResultDto { Success = false, Error = "The core didn't accept that key. It may have been revoked, or belong to another core." };
        }
        // A user key would authenticate, but Admin needs a role it can use to change the core.
        if (caller.Role != AuthRole.Admin)
        {
            return new GrpcAuthActionResultDto { Success = false, Error = "That key isn't an admin key. Admin needs an admin key to manage the core." };
        }

        // Written only after all three checks pass, and GrpcApiKeyId stores the id the core
        // reported for this key.
        instance.GrpcApiKey = key;
        instance.GrpcApiKeyId = caller.Id;
        var switchedToTls = probeResult.Tls && instance.GrpcUri.StartsWith("http://", StringComparison.OrdinalIgnoreCase);
        if (switchedToTls)
        {
            instance.GrpcUri = "https://" + instance.GrpcUri["http://".Length..];
        }
        // The row is saved before CoreTrust.Set, _coreAccess.Forget and NotifyWorkers run, and
        // CoreTrust.Set receives the values just stored.
        await _context.SaveChangesAsync(cancellationToken);
        CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);
        _coreAccess.Forget(id);
        await NotifyWorkers(CrudOperation.Update, instance);
        _logger.LogInformation("Using a pasted admin API key {KeyId} for instance {Id}{Tls}", caller.Id, id, switchedToTls ? ", now over TLS" : "");

        // After a TLS switch, Error carries an informational message even though Success is true,
        // so a non-null Error alone doesn't mean failure.
        return new GrpcAuthActionResultDto
        {
            Success = true,
            Error = switchedToTls ? $"The key works. The core only accepts TLS, so Admin now reaches it at {instance.GrpcUri}." : null,
            // Read again, so the status section reflects that this key is now what's used.
            Status = await GrpcAuthStatus(instance, cancellationToken)
        };
    }

    /// <summary>
    /// Give someone else with Admin the same control of this core.
    ///
    /// They receive an API key of their own, with the Admin role, named after them.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    [GrpcAsAdmin]
    public async Task<ActionResult<CreateGrpcApiKeyResultDto>> ShareAccess(long id, [FromBody] ShareGrpcAccessDto request, CancellationToken cancellationToken)
    {
        // Both a client from the manager and a database row are required, and either missing gives
        // 404.
        var client = _atherInstanceManager.GetClient(id);
        if (client == null || !await _context.AtherInstance.AnyAsync(i => i.Id == id, cancellationToken))
        {
            return NotFound();
        }
        var adminName = (request.AdminName ?? "").Trim();
        // After trimming, the name must be 1 to 100 characters with no control characters, which
        // also rules out line breaks.
        if (adminName.Length == 0 || adminName.Length > 100 || adminName.Any(char.IsControl))
        {
            return new CreateGrpcApiKeyResultDto { Success = false, Error = $"Name the other Admin in one line of at most {100} characters." };
        }
        // AdminId is optional. When given, it is trimmed and lowercased before the check, so
        // uppercase hex is accepted, but it must be exactly 32 hex digits.
        var adminId = request.AdminId?.Trim().ToLowerInvariant();
        if (!string.IsNullOrEmpty(adminId) && (adminId.Length != 32 || !adminId.All(Uri.IsHexDigit)))
        {
            return new CreateGrpcApiKeyResultDto { Success = false, Error = "An Admin identity is 32 hexadecimal characters." };
        }

        // Enough to know afterwards which Admin this key belongs to.
        var keyName = string.IsNullOrEmpty(adminId) ? $"admin {adminName}" : $"admin:{adminId} {adminName}";
        try
        {
            // The key is requested with the Admin role, and success requires both a Success status
            // and a non-empty key.
            var response = await client.CreateApiKey(keyName, AuthRole.Admin, 0, cancellationToken: cancellationToken);
            if (response.Status != AudioActionStatus.Success || string.IsNullOrEmpty(response.ApiKey))
            {
                return new CreateGrpcApiKeyResultDto { Success = false, Error = string.IsNullOrEmpty(response.Error) ? "The core didn't create a key." : response.Error };
            }
            // Only the key name and the id the core returned are logged, while the key itself goes
            // only into the response.
            _logger.LogInformation("Shared admin access to instance {Id} with {Name} (key {KeyId})", id, keyName, response.Info?.Id);
            return new CreateGrpcApiKeyResultDto
            {
                Success = true,
                ApiKey = response.ApiKey,
                Info = response.Info?.ToDto(null)
            };
        }
        catch (Grpc.Core.RpcException ex)
        {
            // RpcException is translated by GrpcAuthError, and any other exception propagates out
            // of the action.
            return new CreateGrpcApiKeyResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
    }

    private static string GrpcAuthError(Grpc.Core.RpcException ex)
    {
        // The three mapped codes get fixed guidance text, and any other code falls back to the
        // core's own detail string.
        return ex.StatusCode switch
        {
            Grpc.Core.StatusCode.PermissionDenied => "The core needs an admin key for this. Admin's key on this core isn't an admin key.",
            Grpc.Core.StatusCode.Unimplemented => "This core doesn't support gRPC authentication. Update the core.",
            Grpc.Core.StatusCode.Unauthenticated => "The core refused Admin's credentials. Enrol an API key for Admin, or change the mode from the core's local socket.",
            _ => "The core returned an error: " + ex.Status.Detail
        };
    }

    /// <summary>
    /// Tell Admin the secret the core's NMOS Registration API accepts from nodes.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<IActionResult> SetNmosAuthSecret(long id, [FromBody] NmosAuthSecretDto dto)
    {
        // No cancellation token is used here, and the row is tracked so the change below is saved.
        var instance = await _context.AtherInstance.FindAsync(id);
        if (instance == null)
        {
            return NotFound();
        }
        // A null, empty or whitespace secret clears the stored value to null, otherwise the
        // trimmed secret is stored. The core is not contacted.
        instance.NmosAuthSecret = string.IsNullOrWhiteSpace(dto.Secret) ? null : dto.Secret.Trim();
        await _context.SaveChangesAsync();
        return NoContent();
    }

    /// <summary>
    /// Move the core's gRPC server to another port, optionally keeping Admin's address for the
    /// core in step with it.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")]
    public async Task<ActionResult<SetRpcPortResultDto>> SetRpcPort(
        long id, [FromBody] SetRpcPortRequestDto dto, CancellationToken cancellationToken)
    {
        // Out-of-range ports give 400 before the database or core is touched.
        if (dto.RpcPort is < 1 or > 65535)
        {
            return BadRequest("The RPC port must be between 1 and 65535.");
        }
        var instance = await _context.AtherInstance.FindAsync([id], cancellationToken);
        if (instance == null)
        {
            return NotFound();
        }

        // The new address, checked before the core is asked.
        var newGrpcUri = instance.GrpcUri;
        // Without UpdateGrpcUri, newGrpcUri stays equal to the stored address, so grpcUriChanged
        // later comes out false.
        if (dto.UpdateGrpcUri)
        {
            newGrpcUri = GrpcAddress.WithPort(instance.GrpcUri, dto.RpcPort);
            if (newGrpcUri == null)
            {
                return BadRequest($"Admin can't put a port into the gRPC address '{instance.GrpcUri}'. Fix the address first, or leave it unchanged.");
            }
            // The duplicate check runs only when the address actually changes, ignoring case, and
            // it excludes this instance's own row.
            if (!string.Equals(newGrpcUri, instance.GrpcUri, StringComparison.OrdinalIgnoreCase)
                && await _context.AtherInstance.AnyAsync(i => i.Id != id && i.GrpcUri == newGrpcUri, cancellationToken))
            {
                return Conflict($"Another core is already registered at {newGrpcUri}.");
            }
        }

        var client = _atherInstanceManager.GetClient(id);
        // A missing or dead client gives 503 before anything is sent to the core.
        if (client == null || !client.IsAlive)
        {
            return StatusCode(StatusCodes.Status503ServiceUnavailable, "The core is not connected, so its RPC port can't be changed.");
        }

        // Refused here when the core's reported capabilities say it can't do this.
        var capability = _coreCapabilities.Get(id);
        // The report gates the call only when reflection data is available. With no report, or
        // ReflectionAvailable false, the call proceeds and relies on an Unimplemented reply
        // instead.
        if (capability is { ReflectionAvailable: true } c && !c.Supports(SetRpcPortRpc))
        {
            return Conflict(SetRpcPortUnsupported);
        }

        SetRpcPortResponse reply;
        try
        {
            reply = await client.SetRpcPort(dto.RpcPort, cancellationToken);
        }
        catch (Grpc.Core.RpcException ex) when (ex.StatusCode == Grpc.Core.StatusCode.Unimplemented)
        {
            // The gate above trusted a stale report; the core's answer is the final word.
            return Conflict(SetRpcPortUnsupported);
        }
        catch (Grpc.Core.RpcException ex) when (ex.StatusCode is Grpc.Core.StatusCode.Unauthenticated or Grpc.Core.StatusCode.PermissionDenied)
        {
            return StatusCode(StatusCodes.Status403Forbidden, GrpcAuthError(ex));
        }
        catch (Grpc.Core.RpcException ex)
        {
            // Any other RpcException is logged with the requested port and becomes 502 with the
            // code and detail.
            _logger.LogWarning(ex, "SetRpcPort to {Port} failed for instance {InstanceId}", dto.RpcPort, id);
            return StatusCode(StatusCodes.Status502BadGateway,
                $"The core didn't answer the port change ({ex.StatusCode}: {ex.Status.Detail}).");
        }

        // Prefilled with stored values, so a refusal reports the core's port if it gave one above
        // 0, otherwise the stored port, together with the unchanged address.
        var result = new SetRpcPortResultDto
        {
            Status = reply.Status,
            Error = string.IsNullOrWhiteSpace(reply.Error) ? null : reply.Error,
            RpcPort = reply.RpcPort > 0 ? (int)reply.RpcPort : instance.RpcPort,
            GrpcUri = instance.GrpcUri
        };
        // A refusal by the core still returns 200, and nothing is written to the database.
        if (reply.Status != SystemActionStatus.Success)
        {
            _logger.LogInformation("Instance {InstanceId} refused RPC port {Port}: {Status} {Error}",
                id, dto.RpcPort, reply.Status, reply.Error);
            return Ok(result);
        }

        // If the request was 6000 and the core reports 6001, appliedPort is 6001 and the address
        // is rebuilt with 6001. A reported 0 keeps 6000, and a null from WithPort keeps the
        // address built for 6000.
        var appliedPort = reply.RpcPort > 0 ? (int)reply.RpcPort : dto.RpcPort;
        if (dto.UpdateGrpcUri && appliedPort != dto.RpcPort)
        {
            // The core applied a different port than asked for - make Admin's address match it.
            newGrpcUri = GrpcAddress.WithPort(instance.GrpcUri, appliedPort) ?? newGrpcUri;
        }
        // Computed before GrpcUri is overwritten, otherwise it would always compare equal.
        var grpcUriChanged = !string.Equals(newGrpcUri, instance.GrpcUri, StringComparison.OrdinalIgnoreCase);
        instance.RpcPort = appliedPort;
        instance.GrpcUri = newGrpcUri;
        // Saved even if the request is cancelled now, since the core has already moved.
        await _context.SaveChangesAsync(CancellationToken.None);
        _logger.LogInformation("Instance {InstanceId} moved its gRPC server to port {Port}; Admin address {Uri}",
            id, appliedPort, instance.GrpcUri);

        // Trust is restored and workers are notified only when the address changed, so a port
        // change with UpdateGrpcUri false just saves the new port.
        if (grpcUriChanged)
        {
            await RestoreCoreTrustAsync(id);
            await NotifyWorkers(CrudOperation.Update, instance);
        }

        // Overwrites the prefilled values with the port and address actually stored.
        result.RpcPort = appliedPort;
        result.GrpcUri = instance.GrpcUri;
        result.GrpcUriChanged = grpcUriChanged;
        return Ok(result);
    }

    /// <summary>
    /// Removes the instance row and its license assignments from the database. The core itself is
    /// not called.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpDelete("{id:long}")]
    [AllowDisabledCore]
    public async Task<IActionResult> DeleteItem(long id)
    {
        // Tracked so that Remove below can delete it.
        var AtherInstanceItem = await _context.AtherInstance.FindAsync(id);
        if (AtherInstanceItem == null)
        {
            return NotFound();
        }
        // Remove any licenses assigned to this instance
        var assignedLicenses = await _context.AssignedLicense
            .Where(a => a.AtherInstanceModelId == id)
            .ToListAsync();
        // The license rows are removed in the same SaveChangesAsync as the instance, and Entity
        // Framework Core wraps that call in one transaction.
        if (assignedLicenses.Any())
        {
            _context.AssignedLicense.RemoveRange(assignedLicenses);
        }
        _context.AtherInstance.Remove(AtherInstanceItem);
        await _context.SaveChangesAsync();
        // Workers are notified only after the delete is saved, and receive the entity object still
        // held in memory.
        await NotifyWorkers(CrudOperation.Destroy, AtherInstanceItem);
        return NoContent();
    }
}
