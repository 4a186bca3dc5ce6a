/*
 * Exposes HTTP endpoints that read and write the Kestrel endpoint settings kept in an
 * appsettings.json under the application data folder, and that add, list and delete the TLS
 * certificates those endpoints use. Each action goes through a KestrelSettingsFile built in the
 * constructor. Its KestrelSettingsException codes become 400 or 404 responses, and its JSON read
 * errors become plain 400 messages. Uploaded and generated certificates both end up as an
 * X509Certificate2 plus PFX bytes handed to InstallAsync, and the stored result is returned as a
 * DTO. Reading needs the read permission policy, and every change needs the write policy.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.Models;
using ValbeLia.WebServer.Authorization;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class KestrelConfigurationController : ControllerBase
{
    /// <summary>
    /// Points at the settings file, the certificates folder and the content root. ASP.NET Core
    /// creates a new controller for each request, so this is rebuilt every time and holds no state
    /// between requests.
    /// </summary>
    private readonly KestrelSettingsFile _settings;

    public KestrelConfigurationController(IWebHostEnvironment environment)
    {
        var base_path = AppDataPaths.BasePath;
        _settings = new KestrelSettingsFile(
            Path.Join(base_path, "appsettings.json"),
            Path.Join(base_path, "certificates"),
            environment.ContentRootPath
        );
    }

    [Authorize(Policy = Permissions.SystemConfiguration.Read)]
    [HttpGet]
    public async Task<ActionResult<KestrelConfigurationDto>> GetConfiguration()
    {
        try
        {
            var config = await _settings.LoadAsync();
            return Ok(config.ToDto());
        }
        catch (JsonException _)
        {
            // A malformed appsettings.json surfaces as JsonException, and the parser's message
            // goes back as a plain-text 400 rather than as a KestrelSettingsErrorDto.
            return BadRequest($"appsettings.json couldn't be read: {_.Message}");
        }
    }

    [Authorize(Policy = Permissions.SystemConfiguration.Write)]
    [HttpPost]
    [ProducesResponseType(typeof(KestrelSettingsErrorDto), StatusCodes.Status400BadRequest)]
    public async Task<ActionResult> UpdateConfiguration([FromBody] KestrelConfigurationDto configDto)
    {
        try
        {
            var model = configDto.ToModel();
            // The stored password is never sent out, so an endpoint that comes back without one and
            // with its certificate unchanged keeps the stored password.
            var stored = (await _settings.LoadAsync()).Endpoints;
            // A match needs the stored Name to equal the endpoint's OriginalName, so a renamed
            // endpoint still finds its old entry, and it also needs the thumbprint to match, both
            // ignoring case. For example, OriginalName "https" with thumbprint "ab12" picks up the
            // password stored for "Https"/"AB12", but if the thumbprint differs or no entry
            // matches, the password stays null.
            foreach (var endpoint in model.Endpoints.Where(e => e.CertificatePassword == null))
                endpoint.CertificatePassword = stored.FirstOrDefault(s =>
                    string.Equals(s.Name, endpoint.OriginalName, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(s.CertificateThumbprint, endpoint.CertificateThumbprint, StringComparison.OrdinalIgnoreCase))?.CertificatePassword;
            // Failures from SaveAsync come back as KestrelSettingsException, whose Code, Message
            // and Endpoint fill the error DTO below.
            await _settings.SaveAsync(model);
            return Ok(new { message = "Configuration updated successfully. Server restart required to apply changes." });
        }
        catch (KestrelSettingsException ex)
        {
            return BadRequest(new KestrelSettingsErrorDto
            {
                Code = ex.Code,
                Message = ex.Message,
                Endpoint = ex.Endpoint
            });
        }
        catch (JsonException _)
        {
            return BadRequest($"appsettings.json couldn't be read: {_.Message}");
        }
    }

    [Authorize(Policy = Permissions.SystemConfiguration.Write)]
    [HttpPost]
    public async Task<ActionResult<CertificateInfoDto>> UploadCertificate([FromBody] UploadCertificateRequestDto request)
    {
        // Checked before decoding, so a missing or empty payload gets its own message.
        if (string.IsNullOrEmpty(request.Base64Content))
        {
            return BadRequest("Certificate content is required");
        }

        try
        {
            // Text that is not valid Base64 throws FormatException, which is caught below.
            var raw = Convert.FromBase64String(request.Base64Content);

            // An empty password is passed as null so that a PFX without a password still opens,
            // and Exportable keeps the loaded private key exportable. A wrong password or
            // unreadable data raises CryptographicException.
            using var certificate = new X509Certificate2(
                raw,
                string.IsNullOrEmpty(request.Password) ? null : request.Password,
                X509KeyStorageFlags.Exportable
            );

            // Without the key Kestrel could not use the certificate to decrypt client hellos,
            // which would manifest as every TLS connection failing at runtime.
            if (!certificate.HasPrivateKey)
            {
                return BadRequest("The file has no private key. Upload a .pfx or .p12 that includes it.");
            }

            // The certificate is rejected before InstallAsync when its description is not IsValid,
            // so nothing is written for it.
            if (!KestrelSettingsFile.Describe(certificate).IsValid)
            {
                return BadRequest("Certificate is not valid or has expired");
            }

            // Both the loaded certificate and the uploaded bytes exactly as sent are handed to
            // InstallAsync.
            var stored = await _settings.InstallAsync(certificate, raw);
            return Ok(stored.ToDto());
        }
        catch (FormatException)
        {
            return BadRequest("The file couldn't be read.");
        }
        catch (CryptographicException ex)
        {
            return BadRequest($"Failed to upload certificate: {ex.Message}");
        }
    }

    [Authorize(Policy = Permissions.SystemConfiguration.Write)]
    [HttpPost]
    public async Task<ActionResult<CertificateInfoDto>> GenerateSelfSignedCertificate([FromBody] GenerateCertificateRequestDto request)
    {
        try
        {
            // An empty password becomes null, so the generated PFX is exported and reloaded
            // without one.
            var password = string.IsNullOrEmpty(request.Password) ? null : request.Password;

            var names = request.SubjectAlternativeNames?.Where(n => !string.IsNullOrWhiteSpace(n)).ToArray();
            using var certificate = GenerateSelfSignedCert(
                request.CommonName,
                names is { Length: > 0 } ? names : ["localhost", "127.0.0.1"],
                request.ValidityDays,
                password
            );

            // Exporting to PFX gives InstallAsync the same pair of inputs an upload does, and it
            // relies on the exportable key that GenerateSelfSignedCert sets up.
            var raw = certificate.Export(X509ContentType.Pfx, password);
            var stored = await _settings.InstallAsync(certificate, raw);
            return Ok(stored.ToDto());
        }
        catch (Exception ex) when (ex is CryptographicException or ArgumentException)
        {
            // ArgumentException covers inputs the certificate APIs refuse, such as a negative
            // ValidityDays, which puts the end date before the start date.
            return BadRequest($"Failed to generate certificate: {ex.Message}");
        }
    }

    [Authorize(Policy = Permissions.SystemConfiguration.Read)]
    [HttpGet]
    public ActionResult<List<CertificateInfoDto>> GetInstalledCertificates()
    {
        var certs = _settings.InstalledCertificates()
            .Select(c => c.ToDto())
            .ToList();
        return Ok(certs);
    }

    [Authorize(Policy = Permissions.SystemConfiguration.Write)]
    [HttpDelete("{thumbprint}")]
    [ProducesResponseType(typeof(KestrelSettingsErrorDto), StatusCodes.Status400BadRequest)]
    public async Task<ActionResult> DeleteCertificate(string thumbprint)
    {
        try
        {
            await _settings.DeleteAsync(thumbprint);
            return Ok(new { message = "Certificate deleted successfully" });
        }
        catch (KestrelSettingsException ex) when (ex.Code == KestrelSettingsError.CertificateNotFound)
        {
            // The filtered catch is tried first, so only the not-found code becomes a 404. Every
            // other code falls through to the next catch as a 400 carrying the error DTO.
            return NotFound("Certificate not found");
        }
        catch (KestrelSettingsException ex)
        {
            return BadRequest(new KestrelSettingsErrorDto
            {
                Code = ex.Code,
                Message = ex.Message,
                Endpoint = ex.Endpoint
            });
        }
    }

    [Authorize(Policy = Permissions.SystemConfiguration.Write)]
    [HttpPost]
    public ActionResult RestartServer()
    {
        // Ends the process at once with exit code 0.
        Environment.Exit(0);
        return Ok(new { message = "Server restart initiated" });
    }

    /// <summary>
    /// Builds a 2048-bit RSA certificate signed with SHA-256 and PKCS#1 padding, valid from now for
    /// validityDays days, with the given names as its subject alternative names.
    /// </summary>
    private static X509Certificate2 GenerateSelfSignedCert(
        string commonName,
        string[] subjectAlternativeNames,
        int validityDays,
        string? password
    )
    {
        using var rsa = System.Security.Cryptography.RSA.Create(2048);
        var request = new CertificateRequest(
            $"CN={commonName}",
            rsa,
            System.Security.Cryptography.HashAlgorithmName.SHA256,
            System.Security.Cryptography.RSASignaturePadding.Pkcs1
        );

        var sanBuilder = new SubjectAlternativeNameBuilder();
        foreach (var name in subjectAlternativeNames)
        {
            if (System.Net.IPAddress.TryParse(name, out _))
            {
                sanBuilder.AddIpAddress(System.Net.IPAddress.Parse(name));
            }
            else
            {
                sanBuilder.AddDnsName(name);
            }
        }
        request.CertificateExtensions.Add(sanBuilder.Build());

        // Key usage allows key encipherment and digital signatures, and like the extended key
        // usage below it is marked non-critical.
        request.CertificateExtensions.Add(new X509KeyUsageExtension(
            X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DigitalSignature,
            false
        ));

        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
            [new System.Security.Cryptography.Oid("1.3.6.1.5.5.7.3.1")],
            false
        ));

        using var certificate = request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(validityDays));
        // Round-trips through PFX so the returned certificate holds its own key under the
        // Exportable flag, separate from the RSA object that is disposed when this method returns.
        return new X509Certificate2(certificate.Export(X509ContentType.Pfx, password), password, X509KeyStorageFlags.Exportable);
    }
}
