using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using ValbeLia.Services.Licensing;
using System.Runtime.InteropServices;
using ValbeLia.Versioning;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Who this Silverfishstick server is, for the operator's About box:
    ///
    /// <list type="bullet">
    /// <item>the admin version and, from that, the Core version it is built for;</item>
    /// <item>the runtime and platform it is running on;</item>
    /// <item>the LicenseSpring account, the product it activates as and the product of the most
    ///       recently verified licence.</item>
    /// </list>
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class AboutController : ControllerBase
    {
        private readonly IOptions<LicenseSpringOptions> licenseSpringOptions;
        private readonly LastGoodLicenseStore lastGoodLicense;

        public AboutController(IOptions<LicenseSpringOptions> licenseSpringOptions, LastGoodLicenseStore lastGoodLicense)
        {
            this.licenseSpringOptions = licenseSpringOptions;
            this.lastGoodLicense = lastGoodLicense;
        }

        /// <summary>
        /// Only authenticated callers reach this.
        /// </summary>
        [Authorize]
        [HttpGet]
        public ActionResult<AboutDto> Get()
        {
            Version version = AdminVersion.Current;
            /* A development build stamps nothing, so every component reads back as 0. Say so plainly
               rather than reporting "0.0.0.0" as though it were a release. */
            bool isReleaseBuild = version.Major != 0 || version.Minor != 0 || version.Build > 0 || version.Revision > 0;
            // IsDevelopmentBuild comes from the account, not from the version. A stamped release
            // on the "dev" account still reports true, and a development build on another account
            // reports false.
            LicenseSpringAccountProduct product = LicenseSpringAccount.Product;

            /* The product this server is configured to activate as. */
            string productCode = licenseSpringOptions.Value.EffectiveProductCode;

            /* The product the most recently verified licence was issued for. It can differ from the
               product the server is configured to activate against. */
            string? licensedProductCode = string.IsNullOrWhiteSpace(lastGoodLicense.Current?.License.ProductCode)
                ? null
                : lastGoodLicense.Current!.License.ProductCode.Trim();

            // Product codes are compared without regard to case. A missing or whitespace-only
            // licence code becomes null, which keeps LicenseProductMismatch false when no licence
            // has been verified. ProductName falls back to the configured code when it is not the
            // account's own product.
            return Ok(new AboutDto
            {
                AdminVersion = isReleaseBuild
                    ? $"{version.Major}.{version.Minor}.{Math.Max(version.Build, 0)}.{Math.Max(version.Revision, 0)}"
                    : "development build",
                CompatibleCoreVersion = isReleaseBuild ? CoreVersionEvaluator.ExpectedCoreVersion(version) : null,
                Runtime = RuntimeInformation.FrameworkDescription,
                Platform = $"{RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture})",
                IsDevelopmentBuild = product.Account == "dev",
                LicenseSpringAccount = product.Account,
                ProductCode = productCode,
                ProductName = string.Equals(productCode, product.ProductCode, StringComparison.OrdinalIgnoreCase)
                    ? product.DisplayName
                    : productCode,
                LicensedProductCode = licensedProductCode,
                LicenseProductMismatch = licensedProductCode != null
                    && !string.Equals(licensedProductCode, productCode, StringComparison.OrdinalIgnoreCase),
            });
        }
    }

    /// <summary>
    /// AdminVersion and CompatibleCoreVersion come from the same release test, so
    /// CompatibleCoreVersion is null exactly when AdminVersion reads "development build".
    /// </summary>
    public class AboutDto
    {
        /* The version of this Silverfishstick Server, or "development build". */
        public string AdminVersion { get; set; } = "";

        /* The Core this server is built for. Null for a development build, which stamps no version and
           therefore has no Core of its own. */
        public string? CompatibleCoreVersion { get; set; }

        /* The .NET runtime the server is running on. */
        public string Runtime { get; set; } = "";

        /* The operating system and its architecture, such as "Microsoft Windows 10.0.26200 (X64)". */
        public string Platform { get; set; } = "";

        /* The LicenseSpring account this server is configured to activate against. */
        public string LicenseSpringAccount { get; set; } = "";

        /* The product this server is configured to activate as. */
        public string ProductCode { get; set; } = "";

        /* The account product's display name when it is the configured product; otherwise the
           product code. */
        public string ProductName { get; set; } = "";

        /* The product the most recently verified licence was issued for, or null when there is none. */
        public string? LicensedProductCode { get; set; }

        /* True when the cached licence belongs to a different product than the one the server is now
           configured to activate against. */
        public bool LicenseProductMismatch { get; set; }

        /* True for the dev account. */
        public bool IsDevelopmentBuild { get; set; }
    }
}
