/*
 * Serves the server's admin identity over HTTP, through four kinds of action. An anonymous public
 * view returns the identity along with the application version. An anonymous check reports whether
 * a given CA fingerprint belongs to this identity. Settings read, update, regenerate and keep
 * actions are guarded by the SystemSettings policies. Every action reads or changes the identity
 * through the injected AdminIdentityService and maps the returned snapshot to a DTO, and the
 * settings-facing actions share ToSettings so they report the same fields.
 */
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class AdminIdentityController(AdminIdentityService identity) : ControllerBase
{
    /// <summary>
    /// Policy names used by the Authorize attributes below: the read policy guards GetSettings, and
    /// the write policy guards the three actions that change the identity.
    /// </summary>
    private const string SettingsRead  = "SystemSettings_Read";
    private const string SettingsWrite = "SystemSettings_Write";

    [AllowAnonymous, HttpGet]
    public async Task<PublicAdminIdentityDto> GetPublic(CancellationToken cancellationToken)
    {
        var c = await identity.GetAsync(cancellationToken);

        // The public view leaves out AnnounceOnNetwork, HardwareIdAvailable and PossibleCopy,
        // which only the settings DTO behind SettingsRead carries.
        return new PublicAdminIdentityDto
        {
            Id               = c.Id,
            Urn              = c.Urn,
            Name             = c.Name,
            Url              = c.Url,
            Contact          = c.Contact,
            Version          = ApplicationVersion(),
            CaFingerprints   = c.CaFingerprints.ToList()
        };
    }

    [AllowAnonymous, HttpGet]
    public async Task<ActionResult<AdminCaOwnershipDto>> OwnsCa(
        [FromQuery] string sha256,
        CancellationToken cancellationToken)
    {
        // A missing query value becomes an empty string, so normalization never receives null; an
        // empty normalized result counts as an invalid fingerprint and gets a 400 response.
        var fingerprint = AdminIdentityService.NormalizeFingerprint(sha256 ?? "");
        if (fingerprint.Length == 0)
            return BadRequest("sha256 must be a SHA-256 fingerprint.");

        var c = await identity.GetAsync(cancellationToken);
        return new AdminCaOwnershipDto
        {
            Owned = c.CaFingerprints.Contains(fingerprint, StringComparer.Ordinal),
            Id    = c.Id,
            Name  = c.Name
        };
    }

    [Authorize(Policy = SettingsRead), HttpGet]
    public async Task<AdminIdentitySettingsDto> GetSettings(CancellationToken cancellationToken)
    {
        var cur = await identity.GetAsync(cancellationToken);
        return ToSettings(cur);
    }

    [Authorize(Policy = SettingsWrite), HttpPut]
    public async Task<AdminIdentityActionResultDto> UpdateSettings(
        [FromBody] UpdateAdminIdentityDto request,
        CancellationToken cancellationToken)
    {
        var (regenerated, error) = await identity.UpdateAsync(
            new AdminIdentityUpdate(request.Name, request.Url, request.Contact, request.AnnounceOnNetwork),
            cancellationToken);

        // A null snapshot signals failure, but the response is still an ordinary body with Success
        // false and the service's error text rather than an error status.
        return regenerated != null
            ? new AdminIdentityActionResultDto { Success = true, Identity = ToSettings(regenerated) }
            : new AdminIdentityActionResultDto { Success = false, Error = error };
    }

    [Authorize(Policy = SettingsWrite), HttpPost]
    public async Task<AdminIdentityActionResultDto> MakeNewIdentity(CancellationToken cancellationToken)
    {
        var c = await identity.MakeNewIdentityAsync(cancellationToken);
        return new AdminIdentityActionResultDto { Success = true, Identity = ToSettings(c) };
    }

    [Authorize(Policy = SettingsWrite), HttpPost]
    public async Task<AdminIdentityActionResultDto> KeepIdentity(CancellationToken cancellationToken)
    {
        var c = await identity.KeepIdentityAsync(cancellationToken);
        return new AdminIdentityActionResultDto { Success = true, Identity = ToSettings(c) };
    }

    private static AdminIdentitySettingsDto ToSettings(AdminIdentitySnapshot current) => new()
    {
        Id                 = current.Id,
        Urn                = current.Urn,
        Name               = current.Name,
        Url                = current.Url,
        Contact            = current.Contact,
        AnnounceOnNetwork  = current.AnnounceOnNetwork,
        CaFingerprints     = current.CaFingerprints.ToList(),
        HardwareIdAvailable = current.HardwareIdAvailable,
        PossibleCopy       = current.PossibleCopy
    };

    private static string ApplicationVersion()
    {
        var assembly = typeof(AdminIdentityController).Assembly;
        var product = assembly.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion;

        if (!string.IsNullOrEmpty(product))
            return product.Split('+', 2)[0];

        return assembly.GetName().Version?.ToString() ?? "0.0.0.0";
    }
}
