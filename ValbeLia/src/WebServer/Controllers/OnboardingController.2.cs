/*
 * Reports and updates the server's first-run setup state through two authenticated endpoints.
 * Status reads the configuration row and the instance count, then adds two live checks: whether
 * the admin login still matches the default password, and whether the Kestrel settings file
 * declares an enabled HTTPS endpoint outside loopback. Complete stamps the completion time and
 * skip flag, creating the configuration row if none exists, saves, and returns the fresh report by
 * calling Status.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;
using System.Text.Json;

namespace ValbeLia.WebServer.Controllers
{
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class OnboardingController : ControllerBase
    {
        /// <summary>
        /// Default administrator credentials.
        /// </summary>
        public const string DefaultAdminUser = "admin";
        public const string DefaultAdminPassword = "admin";

        private AppDbContext _context;
        private readonly IWebHostEnvironment _environment;

        public OnboardingController(AppDbContext context, IWebHostEnvironment environment)
        {
            _context = context;
            _environment = environment;
        }
        /// <summary>
        /// Returns the onboarding status. Authenticated.
        /// </summary>
        /// <response code="200">Onboarding status data transfer object returned.</response>
        /// <response code="401">User is not authenticated.</response>
        /// <returns>
        /// A <see cref="OnboardingStatusDto"/> representing the state of the onboarding process.
        /// </returns>
        [Authorize]
        [HttpGet]
        public async Task<ActionResult<OnboardingStatusDto>> Status()
        {
            var configuration = await _context.SystemConfiguration
                .AsNoTracking()
                .FirstOrDefaultAsync();

            var instanceCount = await _context.AtherInstance.CountAsync();

            // Onboarding counts as completed only once a timestamp is stored; with no
            // configuration row at all, Required is true and Completed false.
            var completed = configuration?.OnboardingCompletedAt is not null;

            return new OnboardingStatusDto
            {
                Required = !completed,
                Completed = completed,
                Skipped = configuration?.OnboardingSkipped ?? false,
                DefaultPasswordInUse = await DefaultPasswordInUse(),
                HttpsEnabled = await HttpsEnabled(),
                IsLocalUser = HttpContext.Session.GetString("Domain") == "local",
                InstanceCount = instanceCount
            };
        }

        /// <summary>
        /// Marks onboarding as completed or skipped.
        /// </summary>
        [Authorize(Policy = "SystemSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<OnboardingStatusDto>> Complete([FromBody] OnboardingCompleteRequestDto request)
        {
            // Queried with tracking, unlike in Status, so the assignments below are picked up by
            // SaveChangesAsync.
            var configuration = await _context.SystemConfiguration.FirstOrDefaultAsync();

            if (configuration is null)
            {
                // A newly added row and the two assignments below are written by the same single
                // save.
                configuration = new SystemConfiguration { UseLdap = false };
                _context.SystemConfiguration.Add(configuration);
            }

            configuration.OnboardingCompletedAt = DateTimeOffset.UtcNow;
            configuration.OnboardingSkipped = request.Skipped;

            await _context.SaveChangesAsync();

            // Status queries again with AsNoTracking, so the report reflects the values just
            // saved.
            return await Status(); // Returns updated status
        }

        /// <summary>
        /// Checks if default admin password is still in use.
        /// </summary>
        /// <returns>True if default password is detected.</returns>
        private async Task<bool> DefaultPasswordInUse()
        {
            var user = await _context.Login
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.UserName == DefaultAdminUser);

            if (user is null)
            {
                return false;
            }

            var hasher = new PasswordHasher<LoginModel>();
            // Both Success and SuccessRehashNeeded mean the default password matched; only Failed
            // counts as not in use.
            var result = hasher.VerifyHashedPassword(user, user.Password, DefaultAdminPassword);

            return result != PasswordVerificationResult.Failed;
        }
        /// <summary>
        /// Checks if an enabled HTTPS endpoint that is not loopback-only is configured.
        /// </summary>
        /// <returns>True if such an HTTPS endpoint is configured.</returns>
        private async Task<bool> HttpsEnabled()
        {
            var basePath = AppDataPaths.BasePath;
            // The settings file and the certificates folder are both resolved under the
            // application data base path.
            var settingsFile = new KestrelSettingsFile(
                Path.Join(basePath, "appsettings.json"),
                Path.Join(basePath, "certificates"),
                _environment.ContentRootPath);

            // An unreadable or malformed settings file is reported as HTTPS disabled; any other
            // exception propagates out of Status.
            try
            {
                var configuration = await settingsFile.LoadAsync();
                return configuration.Endpoints.Any(e =>
                    e.Enabled == true &&
                    e.Url != null &&
                    e.Url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) &&
                    !IsLoopbackOnly(e.Url));
            }
            catch (JsonException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks whether the URL's host is a loopback address (localhost, 127.0.0.1, ::1).
        /// </summary>
        private static bool IsLoopbackOnly(string url)
        {
            var authority = url.Substring(url.IndexOf("://", StringComparison.Ordinal) + 3);
            var host = authority.StartsWith('[')
                ? authority.Substring(1, authority.IndexOf(']') - 1)
                : authority.Split([':', '/'])[0];

            return host.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                || host == "127.0.0.1"
                || host == "::1";
        }
    }
}
