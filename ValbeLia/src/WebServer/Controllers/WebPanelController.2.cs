/*
 * Maps HTTP endpoints for an instance's web panel onto the injected WebPanelService, one action
 * per operation, each addressed by controller, action name and a long instance id. Reading
 * endpoints require the Read policy and changing ones the Write policy. All actions sit under the
 * class-wide RequiresOperableCore filter, and the issue list, exposure and most Let's Encrypt
 * steps also carry AllowDisabledCore. Actions returning WebPanelActionResultDto pass the service's
 * result through unchanged. The others turn a null result into 404 and certain service exceptions
 * into 400 or 404.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services.WebPanel;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// Controller für die Core-WebPanel-Verwaltung.
/// </summary>
/// <remarks>
/// Status, Meldungen, Einstellungen, Zugriffsart, Zertifikatserstellung/-installation,
/// Zertifikate aus der Admin-CA sowie Let's-Encrypt-Anforderungen.
/// </remarks>
[ApiController]
[Route("api/[controller]/[Action]")]
[RequiresOperableCore]
public class WebPanelController: ControllerBase
{
    /// <summary>
    /// Assigned only in the constructor and shared by every action, so all request handling goes
    /// through this one service instance.
    /// </summary>
    private WebPanelService webPanels;
    public WebPanelController(WebPanelService webPanels)
    {
        this.webPanels = webPanels;
    }

    [HttpGet("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Read")]
    public async Task<ActionResult<WebPanelDto>> Get(long id, CancellationToken cancellationToken)
    {
        // The empty property pattern matches any non-null DTO, which is returned as the body; a
        // null result from the service becomes 404.
        return await webPanels.GetAsync(id, cancellationToken) is { } webPanel ? webPanel : NotFound();
    }

    /// <summary>
    /// Returns the service's Issues property synchronously, with no id and no filtering, so the
    /// response covers every instance the service reports.
    /// </summary>
    [HttpGet]
    [Authorize(Policy = "QuameniaInstances_Read")]
    [AllowDisabledCore]
    public ActionResult<IEnumerable<InstanceWebPanelIssuesDto>> GetIssues()
        => Ok(webPanels.Issues);

    /// <summary>
    /// Unlike Get, there is no null-to-404 mapping here; whatever WebPanelActionResultDto the
    /// service produces is sent as the body.
    /// </summary>
    [HttpPut("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    public Task<WebPanelActionResultDto> SaveSettings(long id, [FromBody] WebPanelSettingsDto settings, CancellationToken cancellationToken)
        => webPanels.SaveSettingsAsync(id, settings, cancellationToken);

    /// <summary>
    /// Only the Enabled flag of the request body is forwarded; the rest of the DTO is not read
    /// here.
    /// </summary>
    [HttpPost("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    public Task<WebPanelActionResultDto> SetEnabled(long id, [FromBody] SetWebPanelEnabledDto request, CancellationToken cancellationToken)
        => webPanels.SetEnabledAsync(id, request.Enabled, cancellationToken);

    /// <summary>
    /// Speichert die Zugriffsart der Instanz.
    /// </summary>
    [HttpPut("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    [AllowDisabledCore]
    public async Task<ActionResult<WebPanelExposureDto>> SaveExposure(
        long id, [FromBody] WebPanelExposureDto exposure, CancellationToken cancellationToken)
    {
        try
        {
            // Null means the service found nothing for the id and becomes 404; a non-null result
            // echoes the stored exposure back.
            return await webPanels.SaveExposureAsync(id, exposure, cancellationToken) is { } result
                ? result : NotFound();
        }
        catch (ArgumentException e)
        {
            // The exception message is sent to the client as the 400 body, so service messages for
            // invalid exposure values are user-visible.
            return BadRequest(e.Message);
        }
    }

    [HttpPost("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    public Task<WebPanelActionResultDto> GenerateCertificate(long id, [FromBody] GenerateCertificatesDto request, CancellationToken cancellationToken)
        => webPanels.GenerateCertificateAsync(id, request, cancellationToken);

    [HttpPost("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    public Task<WebPanelActionResultDto> InstallCertificate(long id, [FromBody] InstallCertificatesDto request, CancellationToken cancellationToken)
        => webPanels.InstallCertificateAsync(id, request, cancellationToken);

    /// <summary>
    /// Stellt ein Zertifikat aus der Admin-CA aus.
    /// </summary>
    [HttpPost("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    public Task<WebPanelActionResultDto> IssueFromAdminCa(long id, [FromBody] IssueWebPanelCertificateDto request, CancellationToken cancellationToken)
        => webPanels.IssueFromAdminCaAsync(id, request, cancellationToken);

    /// <summary>
    /// Takes no body; the id alone selects the instance to switch to the core certificate.
    /// </summary>
    [HttpPost("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    public Task<WebPanelActionResultDto> UseCoreCertificate(long id, CancellationToken cancellationToken)
        => webPanels.UseCoreCertificateAsync(id, cancellationToken);

    /// <summary>
    /// Startet die Let's-Encrypt-Zertifikatsanforderung.
    /// </summary>
    [HttpPost("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    [AllowDisabledCore]
    public async Task<ActionResult<LetsEncryptStateDto>> StartLetsEncrypt(
        long id, [FromBody] StartLetsEncryptDto request, CancellationToken cancellationToken)
    {
        try
        {
            // No null check here; a missing instance is signalled by exception instead and handled
            // below.
            return await webPanels.StartLetsEncryptAsync(id, request, cancellationToken);
        }
        catch (KeyNotFoundException)
        {
            // KeyNotFoundException from the service is the not-found path for this action and maps
            // to 404.
            return NotFound();
        }
        catch (Exception e) when (e is ArgumentException or InvalidOperationException)
        {
            // The exception filter catches both ArgumentException, including derived types such as
            // ArgumentNullException, and InvalidOperationException as 400 with the message. Any
            // other exception is not caught here and propagates.
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Prüft den DNS-Eintrag für die Let's-Encrypt-Anforderung.
    /// </summary>
    [HttpPost("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    [AllowDisabledCore]
    public async Task<ActionResult<LetsEncryptDnsCheckDto>> CheckLetsEncryptDns(
        long id, CancellationToken cancellationToken)
        => await webPanels.CheckLetsEncryptDnsAsync(id, cancellationToken) is { } result
            ? result : NotFound();

    /// <summary>
    /// Schließt die Let's-Encrypt-Anforderung ab.
    /// </summary>
    [HttpPost("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    public Task<WebPanelActionResultDto> CompleteLetsEncrypt(long id, CancellationToken cancellationToken)
        => webPanels.CompleteLetsEncryptAsync(id, cancellationToken);

    /// <summary>
    /// Bricht die Let's-Encrypt-Anforderung ab.
    /// </summary>
    [HttpPost("{id:long}")]
    [Authorize(Policy = "QuameniaInstances_Write")]
    [AllowDisabledCore]
    public async Task<IActionResult> CancelLetsEncrypt(long id, CancellationToken cancellationToken)
        => await webPanels.CancelLetsEncryptAsync(id, cancellationToken)
            ? NoContent() : NotFound();
}
