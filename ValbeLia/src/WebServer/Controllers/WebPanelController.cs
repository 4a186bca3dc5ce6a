using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services.WebPanel;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Filters;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
///     The instance's own browser panel — how it's reached, over what route, for what.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
[RequiresOperableCore]
public class WebPanelController : ControllerBase
{
    private readonly WebPanelService webPanels;

    /// <summary>
    ///     All constructor parameters should be injected with Dependency Injection (DI) from the client.
    /// </summary>
    public WebPanelController(WebPanelService webPanels)
    {
        this.webPanels = webPanels;
    }

    /// <summary>
    ///     The web-panel settings for one instance.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")] // GET api/WebPanel/Get/{id}
    public async Task<ActionResult<WebPanelDto>> Get(long id, CancellationToken cancellationToken)
    {
        // A null from the service is answered as 404.
        return await webPanels.GetAsync(id, cancellationToken) is { } settings
            ? settings
            : NotFound();
    }

    /// <summary>Which instances' web panels are switched on but can't serve.</summary>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet] // GET api/WebPanel/GetIssues
    [AllowDisabledCore]
    public ActionResult<IEnumerable<InstanceWebPanelIssuesDto>> GetIssues()
    {
        // Marked AllowDisabledCore and takes no id, so it answers even while cores are disabled.
        return Ok(webPanels.Issues);
    }

    /// <summary>
    ///     Saves the port, the bind address and the kinds of page the panel serves.
    /// </summary>
    /// <remarks>
    ///     Sits with the instance's other settings: only someone who can change how
    ///     the instance is run can change how its panel is reached.
    /// </remarks>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}")] // PUT api/WebPanel/SaveSettings/{id}
    public Task<WebPanelActionResultDto> SaveSettings(long id, [FromBody] WebPanelSettingsDto settings, CancellationToken cancellationToken)
    {
        // The service's result DTO is returned as is, and this action maps no failure to an HTTP
        // status.
        return webPanels.SaveSettingsAsync(id, settings, cancellationToken);
    }

    /// <summary>
    ///     The instance's panel background pictures as they currently stand.
    /// </summary>
    /// <remarks>
    ///     Served even while the instance's core is disabled, so the pictures
    ///     load all the same.
    /// </remarks>
    [Authorize(Policy = "AtherInstances_Read")]
    [HttpGet("{id:long}")] // GET api/WebPanel/GetMedia/{id}
    [AllowDisabledCore]
    public async Task<ActionResult<InstancePanelMediaDto>> GetMedia(
        long id, [FromServices] AppDbContext context, CancellationToken cancellationToken)
    {
        // A null from the media lookup is answered as 404.
        return await InstancePanelMedia.GetAsync(context, id, cancellationToken) is { } media
            ? media
            : NotFound();
    }

    /// <summary>
    ///     The background pictures every profile of a configuration can show,
    ///     looked up by which configuration rather than by instance.
    /// </summary>
    [Authorize(Policy = "UserSettings_Read")]
    [HttpGet("{configId:long}")] // GET api/WebPanel/GetConfigurationMedia/{configId}
    [AllowDisabledCore]
    public Task<List<InstancePanelMediaDto>> GetConfigurationMedia(
        long configId, [FromServices] AppDbContext context, CancellationToken cancellationToken)
    {
        // Keyed by configuration, so it sits under UserSettings_Read, and no 404 is produced here.
        // The helper's list is returned as it comes.
        return InstancePanelMedia.ForConfigurationAsync(context, configId, cancellationToken);
    }

    /// <summary>Saves the instance's panel background pictures.</summary>
    /// <remarks>
    ///     Sits with the instance's panel settings: only someone who can change
    ///     how the instance is run can change how its panel looks. Accepted
    ///     while the instance's core is disabled, so the operator's pictures can
    ///     be arranged before the core ever comes up.
    /// </remarks>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}")] // PUT api/WebPanel/SaveMedia/{id}
    [AllowDisabledCore]
    [RedundancyPrimaryOnly]
    public async Task<ActionResult<InstancePanelMediaSaveResultDto>> SaveMedia(
        long id, [FromBody] PanelMediaProfileDto media, CancellationToken cancellationToken)
    {
        // A missing body is rejected before the service is called.
        if (media == null)
            return BadRequest("Invalid request");
        try
        {
            // Null from the service becomes 404. An ArgumentException is taken as bad input and
            // its message returned as 400.
            return await webPanels.SaveMediaAsync(id, media, cancellationToken) is { } result
                ? result
                : NotFound();
        }
        catch (ArgumentException e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    ///     Switches the web panel on or off.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")] // POST api/WebPanel/SetEnabled/{id}
    public Task<WebPanelActionResultDto> SetEnabled(long id, [FromBody] SetWebPanelEnabledDto request, CancellationToken cancellationToken)
    {
        return webPanels.SetEnabledAsync(id, request.Enabled, cancellationToken);
    }

    /// <summary>
    ///     Saves which interface and port the panel sits on, and its URL.
    /// </summary>
    /// <remarks>
    ///     Accepted while the instance's core is disabled: the core owner is
    ///     offline by design until they've turned their core on, and the
    ///     configured address still has to reach their machine.
    /// </remarks>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPut("{id:long}")] // PUT api/WebPanel/SaveExposure/{id}
    [AllowDisabledCore]
    public async Task<ActionResult<WebPanelExposureDto>> SaveExposure(
        long id, [FromBody] WebPanelExposureDto exposure, CancellationToken cancellationToken)
    {
        try
        {
            // Same mapping as SaveMedia: null is 404, and an ArgumentException's message becomes a
            // 400.
            return await webPanels.SaveExposureAsync(id, exposure, cancellationToken) is { } saved
                ? saved
                : NotFound();
        }
        catch (ArgumentException ex)
        {
            return BadRequest(ex.Message);
        }
    }

    /// <summary>
    ///     Generates a self-signed HTTPS certificate on the core, drawn to the instance.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")] // POST api/WebPanel/GenerateCertificate/{id}
    [RedundancyPrimaryOnly]
    public Task<WebPanelActionResultDto> GenerateCertificate(long id, [FromBody] GenerateCertificatesDto request, CancellationToken cancellationToken)
    {
        // Marked RedundancyPrimaryOnly, as are the other certificate changes and SaveMedia. The
        // class-wide RequiresOperableCore filter still applies here, since AllowDisabledCore is
        // absent.
        return webPanels.GenerateCertificateAsync(id, request, cancellationToken);
    }

    /// <summary>
    ///     Replaces the certificate with one the operator already has.
    /// </summary>
    /// <remarks>
    ///     Hand over the whole chain — the server's certificate, any intermediates,
    ///     and any root certificate the server doesn't already hold — followed by
    ///     the private key, all in PEM.
    /// </remarks>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")] // POST api/WebPanel/InstallCertificate/{id}
    [RedundancyPrimaryOnly]
    public Task<WebPanelActionResultDto> InstallCertificate(long id, [FromBody] InstallCertificatesDto request, CancellationToken cancellationToken)
    {
        return webPanels.InstallCertificateAsync(id, request, cancellationToken);
    }

    /// <summary>
    ///     Has Admin issue the certificate and install it on the core, off its
    ///     own cached CA.
    /// </summary>
    /// <remarks>
    ///     Write rights on a domain are exactly what issuing a certificate for
    ///     that name amounts to: anyone who can point the panel at a name could
    ///     otherwise have Admin mint one for them.
    /// </remarks>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")] // POST api/WebPanel/IssueFromAdminCa/{id}
    [RedundancyPrimaryOnly]
    public Task<WebPanelActionResultDto> IssueFromAdminCa(long id, [FromBody] IssueWebPanelCertificateDto request, CancellationToken cancellationToken)
    {
        // As with the other certificate actions, the service's DTO is passed straight through, and
        // no HTTP status is mapped here.
        return webPanels.IssueFromAdminCaAsync(id, request, cancellationToken);
    }

    /// <summary>
    ///     Serves the HTTPS port from the instance's own configured core certificate.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")] // POST api/WebPanel/UseCoreCertificate/{id}
    [RedundancyPrimaryOnly]
    public Task<WebPanelActionResultDto> UseCoreCertificate(long id, CancellationToken cancellationToken) =>
        webPanels.UseCoreCertificateAsync(id, cancellationToken);

    /// <summary>
    ///     Starts (or restarts) one instance domain's Let's Encrypt order.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")] // POST api/WebPanel/StartLetsEncrypt/{id}
    [AllowDisabledCore]
    [RedundancyPrimaryOnly]
    public async Task<ActionResult<LetsEncryptStateDto>> StartLetsEncrypt(
        long id, [FromBody] StartLetsEncryptDto request, CancellationToken cancellationToken)
    {
        try
        {
            // KeyNotFoundException is caught first as 404. ArgumentException and
            // InvalidOperationException become 400 with their message, and any other exception
            // propagates.
            return await webPanels.StartLetsEncryptAsync(id, request, cancellationToken);
        }
        catch (KeyNotFoundException)
        {
            return NotFound();
        }
        catch (Exception ex) when (ex is ArgumentException or InvalidOperationException)
        {
            return BadRequest(ex.Message);
        }
    }

    /// <summary>
    ///     Resolves the instance's active Let's Encrypt DNS domains once more.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")] // POST api/WebPanel/CheckLetsEncryptDns/{id}
    [AllowDisabledCore]
    public async Task<ActionResult<LetsEncryptDnsCheckDto>> CheckLetsEncryptDns(
        long id, CancellationToken cancellationToken)
    {
        // A null check result is answered as 404.
        return await webPanels.CheckLetsEncryptDnsAsync(id, cancellationToken) is { } check
            ? check
            : NotFound();
    }

    /// <summary>
    ///     Installs the completed Let's Encrypt certificate for this instance's domain.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")] // POST api/WebPanel/CompleteLetsEncrypt/{id}
    [RedundancyPrimaryOnly]
    public Task<WebPanelActionResultDto> CompleteLetsEncrypt(long id, CancellationToken cancellationToken)
    {
        // Unlike start, check and cancel, this step lacks AllowDisabledCore, so the class-wide
        // RequiresOperableCore filter applies.
        return webPanels.CompleteLetsEncryptAsync(id, cancellationToken);
    }

    /// <summary>
    ///     Abandons the in-progress Let's Encrypt pass for this instance's domain.
    /// </summary>
    [Authorize(Policy = "AtherInstances_Write")]
    [HttpPost("{id:long}")] // POST api/WebPanel/CancelLetsEncrypt/{id}
    [AllowDisabledCore]
    public async Task<IActionResult> CancelLetsEncrypt(long id, CancellationToken cancellationToken)
    {
        // False from the service is answered as 404. Success has no body, so it is 204.
        return await webPanels.CancelLetsEncryptAsync(id, cancellationToken) ? NoContent() : NotFound();
    }
}
