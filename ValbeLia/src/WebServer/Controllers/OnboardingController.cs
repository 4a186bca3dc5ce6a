using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Services;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class OnboardingController : ControllerBase
{
	private AppDbContext _context;
	private readonly IWebHostEnvironment _environment;

	/* The well-known default local admin credentials. A system with 'admin' still using
	   this password has not been secured. */
	public const string DefaultAdminUser = "admin";
	public const string DefaultAdminPassword = "admin";

	public OnboardingController(AppDbContext context, IWebHostEnvironment environment)
	{
		_context = context;
		_environment = environment;
	}

	/* Onboarding state and the checklist results. Any signed-in user can read it; only a
	   system settings writer can complete or skip it. */
	[Authorize]
	[HttpGet]
	public async Task<ActionResult<OnboardingStatusDto>> Status()
	{
		// With no configuration row, onboarding reads as required and not skipped.
		var configuration = await _context.SystemConfiguration.AsNoTracking().FirstOrDefaultAsync();
		var instanceCount = await _context.AtherInstance.CountAsync();

		var completed = configuration?.OnboardingCompletedAt != null;
		var status = new OnboardingStatusDto
		{
			Required = !completed,
			Completed = completed,
			Skipped = configuration?.OnboardingSkipped ?? false,
			InstanceCount = instanceCount
		};

		status.DefaultPasswordInUse = await DefaultPasswordInUse();
		status.HttpsEnabled = await HttpsEnabled();
		status.IsLocalUser = User.FindFirst("quamenia:kind")?.Value == nameof(AdminUserKind.Local);

		return status;
	}

	/* Marks onboarding finished and records whether it was skipped. */
	[Authorize(Policy = "SystemSettings_Write")]
	[HttpPost]
	public async Task<ActionResult<OnboardingStatusDto>> Complete([FromBody] OnboardingCompleteRequestDto request)
	{
		var configuration = await _context.SystemConfiguration.FirstOrDefaultAsync();
		if (configuration == null)
		{
			configuration = new SystemConfiguration { Id = null, UseLdap = false };
			_context.SystemConfiguration.Add(configuration);
		}

		configuration.OnboardingCompletedAt = DateTimeOffset.UtcNow;
		configuration.OnboardingSkipped = request.Skipped;
		await _context.SaveChangesAsync();

		// The status is re-read after saving, so the reply reflects the stored row.
		return await Status();
	}

	/* True when the local admin account still uses the well-known default password. */
	private async Task<bool> DefaultPasswordInUse()
	{
		var admin = await _context.AdminUser.AsNoTracking()
			.FirstOrDefaultAsync(u => u.Kind == AdminUserKind.Local && u.UserName == DefaultAdminUser);
		// With no local 'admin' account, or one without a password hash, the default password is
		// reported as not in use.
		if (admin?.PasswordHash == null)
			return false;

		var result = new PasswordHasher<AdminUserModel>().VerifyHashedPassword(admin, admin.PasswordHash, DefaultAdminPassword);
		// Any result other than Failed counts as a match, so a hash that verifies but needs
		// rehashing still reports the default password as in use.
		return result != PasswordVerificationResult.Failed;
	}

	/* True when a non-loopback HTTPS endpoint is configured and enabled. */
	private async Task<bool> HttpsEnabled()
	{
		var basePath = AppDataPaths.BasePath;
		var file = new KestrelSettingsFile(
			Path.Join(basePath, "appsettings.json"),
			Path.Join(basePath, "certificates"),
			_environment.ContentRootPath);

		try
		{
			var configuration = await file.LoadAsync();
			return configuration.Endpoints.Any(e =>
				e.Enabled
				&& e.Url != null
				&& e.Url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
				&& !IsLoopbackOnly(e.Url));
		}
		catch (System.Text.Json.JsonException)
		{
			// An unreadable or malformed settings file reports HTTPS as off instead of failing the
			// whole status request.
			return false;
		}
		catch (IOException)
		{
			return false;
		}
	}

	/* Whether the host portion of an endpoint URL is a loopback-only address. */
	private static bool IsLoopbackOnly(string url)
	{
		var hostPort = url[(url.IndexOf("://", StringComparison.Ordinal) + 3)..];
		var host = hostPort.StartsWith('[') ? hostPort[1..hostPort.IndexOf(']')] : hostPort.Split(':', '/')[0];
		return host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || host == "127.0.0.1" || host == "::1";
	}
}
