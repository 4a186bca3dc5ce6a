/*
 * Serves HTTP endpoints that probe a gRPC core by URI, load a stored instance's connection details
 * into CoreTrust, and change a stored core's access mode. Probe adds the admin identity and cached
 * admin directory to the probe result to label this admin's CAs and the other trusted CAs.
 * SetGrpcAuthMode needs both a database row and a registry client, checks the admin key before
 * turning keys on, and calls the core. Only after the core confirms does it update the local
 * access registry, the credential setting, provisioning and the controller claim.
 */
using Grpc.Core;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
///     Registry of instances the admin gRPC client knows how to reach.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
[RequiresOperableCore]
public partial class AtherInstanceController(
    ApplicationDbContext context,
    IHostEnvironment env,
    ILogger<AtherInstanceController> logger,
    GrpcClientRegistry registry,
    GrpcCredentialProvisioner provisioner,
    AdminIdentityService adminIdentity,
    ControllerSetupService controllerSetup,
    GrpcTrustEnforcer enforcer,
    KnownAdminDirectory adminDirectory)
    : ControllerBase
{
    [HttpGet("{uri}")]
    public async Task<ActionResult<CoreProbeDto>> Probe(string uri, CancellationToken cancellationToken)
    {
        // A null uri becomes an empty string, and the probe uses the default timeout and the
        // caller's cancellation token.
        var probe = await CoreProbe.ProbeAsync(uri ?? "", timeout: CoreProbe.DefaultTimeout, cancellationToken: cancellationToken);
        // A null Status means the core wasn't reached, so the reply carries only the probe's
        // error.
        if (probe.Status == null)
            return new CoreProbeDto { Reached = false, Error = probe.Error };

        var admin = await adminIdentity.GetAsync(cancellationToken);
        var ownCas = CoreAccessMonitor.Controller(probe.Status, admin);
        var otherCas = CoreAccessMonitor.TrustedCas(probe.Status, admin);
        var directory = adminDirectory.Cached();
        // Own CAs are enriched first and then passed to Annotate when the other CAs are labelled.
        CaOwnership.Enrich(ownCas, directory);
        CaOwnership.Annotate(otherCas, admin, ownCas, directory);

        return new CoreProbeDto
        {
            Reached = true,
            Tls = probe.Tls,
            Verified = probe.Verified,
            Mode = probe.Status.Mode,
            CoreId = probe.Status.CoreId,
            Controller = ownCas,
            TrustedCas = otherCas,
        };
    }

    [HttpGet("{id}")]
    public async Task SetTrust(long id)
    {
        // Reads only the four connection columns, without tracking, for the given id.
        var instance = await context.AtherInstance
            .AsNoTracking()
            .Where(i => i.Id == id)
            .Select(i => new { i.GrpcUri, i.TlsCaCertificatePem, i.GrpcTlsActive, i.GrpcApiKey })
            .FirstOrDefaultAsync();

        // An unknown id does nothing and returns no body.
        if (instance != null)
            CoreTrust.Set(id, instance.GrpcUri, instance.TlsCaCertificatePem, instance.GrpcTlsActive, instance.GrpcApiKey);
    }

    /// <summary>
    ///     Moves a core's access mode.
    ///
    ///     Switching a key on is refused until an admin key is enrolled on the core. Without one, nothing
    ///     could prove Admin's identity afterwards and Admin would be locked out of its own companion.
    /// </summary>
    [HttpPost("{id}")]
    public async Task<ActionResult<GrpcAuthActionResultDto>> SetGrpcAuthMode(
        long id,
        SetGrpcAuthModeDto request,
        CancellationToken cancellationToken)
    {
        var instance = await context.AtherInstance
            .AsNoTracking()
            .FirstOrDefaultAsync(i => i.Id == id, cancellationToken);

        // The request is answered with 404 unless both a stored row and a registry client exist
        // for the id.
        var client = registry.GetClient(id);
        if (instance == null || client == null)
            return NotFound();

        // Only switching to a mode other than None checks the admin key, so turning keys off is
        // never blocked here.
        if (request.Mode != GrpcAuthMode.None)
        {
            var status = await GrpcAuthStatus(instance, cancellationToken);
            if (!status.AdminKeyAccepted)
            {
                return new GrpcAuthActionResultDto
                {
                    Success = false,
                    Error =
                        "Enrol an API key for Admin on this core first. Without one, Admin would lose access once the core "
                        + "requires keys.",
                    Status = status
                };
            }
        }

        SetAuthModeResponse result;
        try
        {
            // A gRPC error from the core becomes a normal reply with Success false. Any other
            // exception counts as unreachable and returns 502.
            result = await client.SetAuthMode(request.Mode, cancellationToken);
        }
        catch (RpcException ex)
        {
            logger.LogError("SetAuthMode failed for instance {Id}: {Status} {Detail}", id, ex.StatusCode, ex.Status.Detail);
            return new GrpcAuthActionResultDto { Success = false, Error = GrpcAuthError(ex) };
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "SetAuthMode failed for instance {Id}", id);
            return StatusCode(502, "Could not reach the instance");
        }

        // On failure the core's own error text is used, or a default message if it is empty.
        var success = result.Status == AudioActionStatus.Success;
        string? note = null;

        if (success)
        {
            logger.LogInformation("Set gRPC auth mode of instance {Id} to {Mode}", id, request.Mode);

            // The local registry changes only after the core confirms, so it never gets ahead of
            // the core.
            GrpcAccessRegistry.SetMode(id, request.Mode);

            // The allow-all credential setting is written only when the request carries a value.
            if (request.AllowAllCredentials is { } trustAll)
                await GrpcCredentialProvisioner.SetAllCredentialsAsync(context, id, allowAll: trustAll, cancellationToken);

            if (request.Mode != GrpcAuthMode.None)
            {
                // Failed key creation doesn't undo the mode change. It shows up as a note in Error
                // while Success stays true.
                var synced = await provisioner.SyncInstanceAsync(id, cancellationToken);
                if (synced.Failed > 0)
                    note = $"The mode changed, but {synced.Failed} credential key(s) couldn't be created on the core. See Certificates → Access.";

                await controllerSetup.ClaimAsync(id, promoteGating: false, cancellationToken);
            }
        }

        // Status is read again after the change, so the caller sees the core's state after the
        // switch.
        return new GrpcAuthActionResultDto
        {
            Success = success,
            Error = success ? note : string.IsNullOrEmpty(result.Error) ? "The core refused the change." : result.Error,
            Status = await GrpcAuthStatus(instance, cancellationToken)
        };
    }
}
