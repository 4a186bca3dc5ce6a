/*
 * Exposes the license signing key over HTTP, with one action that reads it and one that rotates
 * it. Both actions build their response from the key's info together with the signer's current
 * enabled flag.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public sealed class LicenseSigningController : ControllerBase
{
    private readonly LicenseSigner _signer;

    public LicenseSigningController(LicenseSigner signer)
    {
        _signer = signer;
    }

    [Authorize(Policy = "SystemSettings_Read")]
    [HttpGet]
    public async Task<ActionResult<LicenseSigningKeyDto>> GetKey(CancellationToken cancellationToken)
    {
        var key = await _signer.GetAsync(cancellationToken);
        return LicenseSigningKeyDto.From(key.Info, _signer.Enabled);
    }

    /// <summary>
    /// Rotating needs the write policy, while reading the key needs only the read policy.
    /// </summary>
    [Authorize(Policy = "SystemSettings_Write")]
    [HttpPost]
    public async Task<ActionResult<LicenseSigningKeyDto>> Rotate(CancellationToken cancellationToken)
    {
        try
        {
            var key = await _signer.RotateAsync(cancellationToken);
            return LicenseSigningKeyDto.From(key.Info, _signer.Enabled);
        }
        catch (InvalidOperationException ex)
        {
            return Conflict(new ProblemDetails { Title = ex.Message });
        }
    }
}
