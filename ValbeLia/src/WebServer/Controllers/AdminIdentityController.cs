/*
 * Serves the admin identity over HTTP. Two anonymous reads return the public identity and check
 * whether a given CA fingerprint belongs to it. Policy-guarded endpoints read or change the
 * settings, create a new identity, or keep the current one. Each endpoint reads or changes the
 * identity through AdminIdentityService and builds its response from the returned snapshot. After
 * a successful settings update, and only when both optional services were injected, the controller
 * asks the core controller service to reconcile each instance the instance manager marks true.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class AdminIdentityController : ControllerBase
{
    private readonly AdminIdentityService identityService;
    /// <summary>
    /// Optional dependency; if either this or instances is null, UpdateSettings skips reconciling
    /// entirely.
    /// </summary>
    private readonly CoreControllerService? coreController;
    private readonly AtherInstanceManager? instances;
    /// <summary>
    /// Policy names for the Authorize attributes: SettingsRead guards GetSettings, and
    /// SettingsWrite guards the three endpoints that change the identity.
    /// </summary>
    private const string SettingsRead = "SystemSettings_Read";
    private const string SettingsWrite = "SystemSettings_Write";

    /// <summary>
    /// The two trailing services default to null, so the controller can be constructed with only
    /// the identity service.
    /// </summary>
    public AdminIdentityController(AdminIdentityService identity,
        CoreControllerService? coreController = null,
        AtherInstanceManager? instances = null)
    {
        identityService = identity;
        this.coreController = coreController;
        this.instances = instances;
    }

    [AllowAnonymous]
    [HttpGet]
    public async Task<PublicAdminIdentityDto> GetPublic(CancellationToken cancellationToken)
    {
        // Unlike ToSettings, this view leaves out AnnounceOnNetwork, HardwareIdAvailable and
        // PossibleCopy, and adds the application version.
        AdminIdentitySnapshot current = await identityService.GetAsync(cancellationToken);
        return new PublicAdminIdentityDto
        {
            Id = current.Id,
            Urn = current.Urn,
            Name = current.Name,
            Url = current.Url,
            Contact = current.Contact,
            Version = ApplicationVersion(),
            CaFingerprints = current.CaFingerprints.ToList()
        };
    }

    [AllowAnonymous]
    [HttpGet]
    public async Task<ActionResult<AdminCaOwnershipDto>> OwnsCa(
        [FromQuery] string sha256,
        CancellationToken cancellationToken)
    {
        // A missing query value becomes an empty string before normalizing; an empty normalized
        // result is rejected with 400 rather than reported as not owned.
        string fingerprint = AdminIdentityService.NormalizeFingerprint(sha256 ?? "");
        if (fingerprint.Length == 0)
            return BadRequest("sha256 must be a SHA-256 fingerprint.");

        AdminIdentitySnapshot current = await identityService.GetAsync(cancellationToken);
        // The lookup is ordinal, so it matches only when the normalized input equals a stored
        // fingerprint exactly.
        return new AdminCaOwnershipDto
        {
            Owned = current.CaFingerprints.Contains(fingerprint, StringComparer.Ordinal),
            Id = current.Id,
            Name = current.Name
        };
    }

    [Authorize(Policy = SettingsRead)]
    [HttpGet]
    public async Task<AdminIdentitySettingsDto> GetSettings(CancellationToken cancellationToken)
    {
        AdminIdentitySnapshot current = await identityService.GetAsync(cancellationToken);
        return ToSettings(current);
    }

    [Authorize(Policy = SettingsWrite)]
    [HttpPut]
    public async Task<AdminIdentityActionResultDto> UpdateSettings(
        [FromBody] UpdateAdminIdentityDto request,
        CancellationToken cancellationToken)
    {
        var result = await identityService.UpdateAsync(new(
            request.Name,
            request.Url,
            request.Contact,
            request.AnnounceOnNetwork), cancellationToken);
        // Reconciling runs only after a successful update, which is signalled by a non-null
        // Snapshot.
        if (result.Snapshot != null && coreController != null && instances != null)
        {
            // Statuses are key/value pairs; only entries whose value is true are reconciled, by
            // key.
            var active = instances.GetStatuses().Where(s => s.Value);
            foreach (var item in active)
            {
                // A failure on one instance is swallowed, so the remaining instances are still
                // reconciled and the update still reports success. Cancellation is not caught and
                // ends the request.
                try { await coreController.ReconcileAsync(item.Key, cancellationToken); }
                catch (Exception ex) when (ex is not OperationCanceledException) { }
            }
        }
        // Success is decided solely by a non-null Snapshot; otherwise the service's Error is
        // passed back to the caller.
        return result.Snapshot != null
            ? new AdminIdentityActionResultDto
            {
                Success = true,
                Identity = ToSettings(result.Snapshot)
            }
            : new AdminIdentityActionResultDto
            {
                Success = false,
                Error = result.Error
            };
    }

    [Authorize(Policy = SettingsWrite)]
    [HttpPost]
    public async Task<AdminIdentityActionResultDto> MakeNewIdentity(
        CancellationToken cancellationToken)
    {
        // This and KeepIdentity always report success; a failure in the service reaches the caller
        // as an exception, not as Error.
        AdminIdentitySnapshot replacement =
            await identityService.MakeNewIdentityAsync(cancellationToken);
        return new AdminIdentityActionResultDto
        {
            Success = true,
            Identity = ToSettings(replacement)
        };
    }

    [Authorize(Policy = SettingsWrite)]
    [HttpPost]
    public async Task<AdminIdentityActionResultDto> KeepIdentity(CancellationToken cancellationToken)
    {
        AdminIdentitySnapshot kept = await identityService.KeepIdentityAsync(cancellationToken);
        return new AdminIdentityActionResultDto
        {
            Success = true,
            Identity = ToSettings(kept)
        };
    }

    /// <summary>
    /// Shared by GetSettings and the three write endpoints; fingerprints are copied into a new
    /// list.
    /// </summary>
    private static AdminIdentitySettingsDto ToSettings(AdminIdentitySnapshot current)
    {
        return new AdminIdentitySettingsDto
        {
            Id = current.Id,
            Urn = current.Urn,
            Name = current.Name,
            Url = current.Url,
            Contact = current.Contact,
            AnnounceOnNetwork = current.AnnounceOnNetwork,
            CaFingerprints = current.CaFingerprints.ToList(),
            HardwareIdAvailable = current.HardwareIdAvailable,
            PossibleCopy = current.PossibleCopy
        };
    }

    private static string ApplicationVersion()
    {
        Assembly assembly = typeof(AdminIdentityController).Assembly;
        string? informational = assembly
            .GetCustomAttribute<AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion;
        if (!string.IsNullOrEmpty(informational))
        {
            int metadata = informational.IndexOf('+');
            return metadata < 0 ? informational : informational[..metadata];
        }
        return assembly.GetName().Version?.ToString() ?? "0.0.0.0";
    }
}
