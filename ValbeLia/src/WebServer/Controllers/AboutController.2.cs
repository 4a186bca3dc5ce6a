using System.Runtime.InteropServices;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

using ValbeLia.Services.Licensing;
using ValbeLia.Versioning;

namespace ValbeLia.WebServer.Controllers;

/// <summary>Version and platform facts shown on the About Ather panel.</summary>
public class AboutDto
{
    public string AdminVersion { get; set; } = "";
    /// <summary>
    /// Null on a development build, since no Core version is paired with it.
    /// </summary>
    public string? CompatibleCoreVersion { get; set; }

    /// <summary>True when this Admin is built for the development LicenseSpring account.</summary>
    public bool IsDevelopmentBuild { get; set; }

    /// <summary>
    /// The .NET runtime description, as the framework reports it.
    /// </summary>
    public string Runtime { get; set; } = "";
    /// <summary>
    /// Operating system plus architecture, for example a Linux description followed by (X64).
    /// </summary>
    public string Platform { get; set; } = "";

    /// <summary>The account id this Admin is built for.</summary>
    public string LicenseSpringAccount { get; set; } = "";

    /// <summary>
    /// The product code actually in effect, which may differ from the account's built-in product.
    /// </summary>
    public string ProductCode { get; set; } = "";

    /// <summary>The product's display name, or its code when the names differ.</summary>
    public string ProductName { get; set; } = "";

    /// <summary>The product code inside the last accepted licence; null before one has been verified.</summary>
    public string? LicensedProductCode { get; set; }

    /// <summary>True when the last accepted licence was issued for a different product than this Admin is built for.</summary>
    public bool LicenseProductMismatch { get; set; }
}

/// <summary>About Ather panel data.</summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class AboutController : ControllerBase
{
    private readonly IOptions<LicenseSpringOptions> _licenseSpringOptions;
    private readonly LastGoodLicenseStore _lastGoodLicense;

    /// <summary>
    /// Both dependencies come from dependency injection.
    /// </summary>
    public AboutController(IOptions<LicenseSpringOptions> licenseSpringOptions, LastGoodLicenseStore lastGoodLicense)
    {
        _licenseSpringOptions = licenseSpringOptions;
        _lastGoodLicense = lastGoodLicense;
    }

    [Authorize]
    [HttpGet]
    public ActionResult<AboutDto> Get()
    {
        var adminVersion = AdminVersion.Current;
        // Version 0.0 with Build and Revision not above zero counts as a development build. Unset
        // Build and Revision read as -1, which is why they are tested with greater than zero.
        var isReleaseBuild = adminVersion.Major != 0 || adminVersion.Minor != 0 || adminVersion.Build > 0 || adminVersion.Revision > 0;

        var product = LicenseSpringAccount.Product;
        var effectiveProductCode = _licenseSpringOptions.Value.EffectiveProductCode;
        // A blank or whitespace code is treated as no licence, so a blank code never reports a
        // mismatch.
        var licensedProductCode = string.IsNullOrWhiteSpace(_lastGoodLicense.Current?.License.ProductCode)
            ? null
            : _lastGoodLicense.Current!.License.ProductCode!.Trim();

        // Comparisons below ignore case, so a code that differs only in case still counts as the
        // same product.
        return new AboutDto
        {
            AdminVersion = isReleaseBuild
                ? $"{adminVersion.Major}.{adminVersion.Minor}.{Math.Max(adminVersion.Build, 0)}.{Math.Max(adminVersion.Revision, 0)}"
                : "development build",
            CompatibleCoreVersion = isReleaseBuild ? CoreVersionEvaluator.ExpectedCoreVersion(adminVersion) : null,
            Runtime = RuntimeInformation.FrameworkDescription,
            Platform = $"{RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture})",
            IsDevelopmentBuild = product.Account == "dev",
            LicenseSpringAccount = product.Account,
            ProductCode = effectiveProductCode,
            ProductName = string.Equals(effectiveProductCode, product.ProductCode, StringComparison.OrdinalIgnoreCase)
                ? product.DisplayName
                : effectiveProductCode,
            LicensedProductCode = licensedProductCode,
            LicenseProductMismatch = licensedProductCode != null
                && !string.Equals(licensedProductCode, effectiveProductCode, StringComparison.OrdinalIgnoreCase),
        };
    }
}
