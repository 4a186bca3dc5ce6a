/*
 * Exposes two HTTP endpoints over an injected LicenseSigner, each under its own authorization
 * policy: a read that fetches the current key and a write that rotates it. Both map the key's Info
 * together with the signer's Enabled flag into the same DTO shape.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Services.Licensing;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

// Lets an admin view and rotate the signing key used to issue licenses.
// A rotation that the signer refuses is reported as a conflict.
[ApiController]
[Route("api/[controller]/[Action]")]
public sealed class LicenseSigningController : ControllerBase
{
    private readonly LicenseSigner signer;

    public LicenseSigningController(LicenseSigner signer)
    {
        this.signer = signer;
    }

    [Authorize(Policy = "SystemSettings_Read")]
    [HttpGet]
    public async Task<ActionResult<LicenseSigningKeyDto>> GetKey(CancellationToken cancellationToken)
    {
        LicenseSigningKey key = await signer
            .GetAsync(cancellationToken);

        return LicenseSigningKeyDto.From(key.Info, signer.Enabled);
    }

    [Authorize(Policy = "SystemSettings_Write")]
    [HttpPost]
    public async Task<ActionResult<LicenseSigningKeyDto>> Rotate(CancellationToken cancellationToken)
    {
        try
        {
            LicenseSigningKey rotated = await signer
                .RotateAsync(cancellationToken);

            return LicenseSigningKeyDto.From(rotated.Info, signer.Enabled);
        }
        catch (InvalidOperationException ex)
        {
            // Only InvalidOperationException becomes a 409 whose problem title is its message; any
            // other exception, including cancellation, escapes this handler.
            return this.Conflict(new ProblemDetails { Title = ex.Message });
        }
    }
}
