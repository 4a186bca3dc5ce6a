/*
 * Signs administrators in and out through a cookie, either with a local account whose password
 * hash is kept in the database, with a password checked by a directory server, or with a Microsoft
 * Entra redirect flow. Login sends local-domain requests that name no directory to LoginLocal and
 * all others to LoginDirectory. Directory and Entra sign-ins both finish in SignInDirectoryUser,
 * which creates or updates the account row before SignIn writes the claims cookie. The Entra flow
 * is split over two requests: EntraSignIn stores state, verifier, directory id and return path in
 * the session, and EntraCallback reads them back to redeem the code. Every path refuses a sign-in
 * that the cached admin policy maps to no group.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers;

/// <summary>
/// Actions are reached as api/Authentication/{action name}; EntraSignIn adds the directory id as an
/// extra path segment.
/// </summary>
[ApiController]
[Route("api/[controller]/[Action]")]
public class AuthenticationController : ControllerBase
{
    private readonly AppDbContext context;
    private readonly ILogger<AuthenticationController> logger;

    /// <summary>
    /// The directory for accounts that sign in here.
    /// </summary>
    public const string LocalDomain = "local";

    /// <summary>
    /// The Response value every successful LoginResponseDto carries.
    /// </summary>
    private const string Success = "success";

    /// <summary>
    /// Where a half-finished Entra sign-in resumes.
    /// </summary>
    private const string EntraState = "entra:state";
    /// <summary>
    /// Session key for the verifier returned with the authorize URL; the callback needs it to
    /// redeem the code.
    /// </summary>
    private const string EntraVerifier = "entra:verifier";
    /// <summary>
    /// Session key for the directory id, which tells the callback which server to redeem against.
    /// </summary>
    private const string EntraDirectory = "entra:directory";
    /// <summary>
    /// Session key for the return path, already passed through SafeReturn before it is stored.
    /// </summary>
    private const string EntraReturn = "entra:return";

    public AuthenticationController(AppDbContext context, ILogger<AuthenticationController> logger)
    {
        this.context = context;
        this.logger = logger;
    }

    /// <summary>
    /// What the login page offers: local sign-in plus each directory enabled for Quamenia
    /// Admin.
    /// </summary>
    [AllowAnonymous]
    [HttpGet]
    public async Task<ActionResult<SignInOptionsDto>> GetSignInOptions(CancellationToken ct)
    {
        // Feature names checked here are "entra" and "ldap"; a hidden feature takes its
        // directories off the page.
        var hidden = await FeatureVisibility.HiddenAsync(context, ct);

        // Only enabled servers marked for admin use are offered, ordered by SortOrder and then by
        // name.
        var servers = await context.DirectoryServer
            .AsNoTracking()
            .Where(s => s.Enabled && s.UseForAdmin)
            .OrderBy(s => s.SortOrder)
            .ThenBy(s => s.Name)
            .ToListAsync(ct);

        // Entra servers depend on the "entra" feature and every other kind depends on "ldap". Id!
        // assumes each listed server is a stored row.
        return new SignInOptionsDto
        {
            Directories = servers
                .Where(s => s.Kind == DirectoryServerKind.Entra
                    ? !hidden.Contains("entra")
                    : !hidden.Contains("ldap"))
                .Select(s => new SignInDirectoryDto
                {
                    Id = s.Id!.Value,
                    Name = s.Name,
                    Domain = s.Domain,
                    IsEntra = s.Kind == DirectoryServerKind.Entra,
                })
                .ToList(),
        };
    }

    /// <summary>
    /// Anonymous entry point for password sign-in; the result sets the cookie as a side effect.
    /// </summary>
    [AllowAnonymous]
    [HttpPost]
    public async Task<ActionResult<LoginResponseDto>> Login([FromBody] LoginRequestDto loginRequest, CancellationToken ct)
    {
        // Requests for the local domain that name no directory verify against our accounts.
        // Everything else goes to a directory.
        if (loginRequest.DirectoryServerId is null && string.Equals(loginRequest.Domain, LocalDomain, StringComparison.OrdinalIgnoreCase))
        {
            return await LoginLocal(loginRequest, ct);
        }

        // A request that names a directory id always goes here, even when its domain is the local
        // one.
        return await LoginDirectory(loginRequest, ct);
    }

    [Authorize]
    [HttpGet]
    public async Task<ActionResult<MeResponseDto>> Me(CancellationToken ct)
    {
        // A principal that AdminPrincipal.From cannot build gets 401.
        var principal = AdminPrincipal.From(User);

        if (principal is null)
        {
            return Unauthorized();
        }

        // The policy is read from the cache, so a change made elsewhere shows up once the cache is
        // refreshed or invalidated.
        var policy = await AdminPolicyCache.GetAsync(context, ct);

        // A disabled account may still hold an unexpired cookie. Refuse it.
        if (principal.UserId is { } enabledId && policy.DisabledUsers.Contains(enabledId))
        {
            return Unauthorized();
        }

        var authorization = new AdminAuthorizationService(policy);

        // True when the principal carries neither a user id nor an api-key id; such a principal
        // has no account to work out permissions from.
        var apiKey = principal.UserId is null && principal.ApiKeyId is null;

        Dictionary<string, string> permissions;
        if (apiKey)
        {
            // Without a user, the permissions are read from the principal's policy claims.
            permissions = AuthorizationPolicies.Policies
                .Select(policyName => (Policy: policyName, Access: User.FindAll(policyName).Select(c => Enum.TryParse<AccessLevels>(c.Value, out var a) ? a : AccessLevels.None).DefaultIfEmpty().Max()))
                .Where(x => x.Access > 0)
                .ToDictionary(x => x.Policy, x => x.Access.ToString());
        }
        else
        {
            // For an account, permissions come from the policy's grants, and levels of zero are
            // left out.
            permissions = authorization.EffectivePermissions(principal)
                .Where(p => p.Value > 0)
                .ToDictionary(p => p.Key, p => p.Value.ToString());
        }

        // An account with no permission at all is refused, while the branch with no account is let
        // through even with an empty map.
        if (!apiKey && permissions.Count == 0)
        {
            return Unauthorized();
        }

        var isAdministrator = User.IsInRole("LocalAdministrator");

        // The row is only loaded for display name, kind and password capability; a principal
        // without a user id leaves it null.
        AdminUserModel? user = principal.UserId is { } id
            ? await context.AdminUser
                .AsNoTracking()
                .FirstOrDefaultAsync(u => u.Id == id, ct)
            : null;

        // Kind falls back to "Local" when no row was loaded. An administrator, or a principal
        // without an account, sees every partition in the policy; the list is sorted either way.
        return new MeResponseDto
        {
            Username = User.Identity?.Name ?? string.Empty,
            DisplayName = user?.DisplayName,
            Kind = user?.Kind.ToString() ?? "Local",
            Roles = User.FindAll(ClaimTypes.Role).Select(c => c.Value).Distinct().ToArray(),
            // What this principal may actually do, so the UI hides what leads nowhere.
            Permissions = permissions,
            IsAdministrator = isAdministrator,
            // The partitions the session may see, for the picker that chooses among them.
            PartitionIds = (!apiKey && !isAdministrator
                ? authorization.VisiblePartitions(principal)
                : policy.PartitionIds.AsEnumerable()).OrderBy(p => p).ToList(),
            // Local accounts own a password our database verifies. An identity-provider
            // account's password lives at that provider - there is nothing here to change.
            CanChangePassword = user is not null && user.Kind == AdminUserKind.Local,
        };
    }

    [Authorize]
    [HttpPost]
    public async Task<ActionResult<LoginResponseDto>> Logout()
    {
        // Only the cookie scheme is signed out; the session keys used by the Entra flow are left
        // as they are.
        await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);

        return new LoginResponseDto
        {
            Response = Success,
        };
    }

    /// <summary>
    /// Changes the caller's own local password. Directory and identity-provider accounts
    /// own theirs at the provider, so there is nothing to change here.
    /// </summary>
    [Authorize]
    [HttpPost]
    public async Task<ActionResult> ChangePassword([FromBody] ChangePasswordRequestDto request)
    {
        // The caller's id comes from the cookie, so only their own row can be changed.
        var id = AdminPrincipal.From(User)?.UserId;

        var user = id is null
            ? null
            : await context.AdminUser.FirstOrDefaultAsync(u => u.Id == id, CancellationToken.None);

        if (user is null)
        {
            return Unauthorized();
        }

        if (user.Kind != AdminUserKind.Local)
        {
            return BadRequest("Only local accounts can change their password here.");
        }

        var hasher = new PasswordHasher<AdminUserModel>();

        // The current password is checked before the new one is looked at, so an unknown current
        // password gets only this message. A row without a hash cannot pass.
        if (user.PasswordHash is null || hasher.VerifyHashedPassword(user, user.PasswordHash, request.CurrentPassword) == PasswordVerificationResult.Failed)
        {
            return BadRequest("The current password is incorrect.");
        }

        if (request.NewPassword != request.ConfirmPassword)
        {
            return BadRequest("The new passwords don't match.");
        }

        // Length is counted in UTF-16 characters, so "abcdefgh" is the shortest that passes.
        if (request.NewPassword.Length < 8)
        {
            return BadRequest("The new password must be at least 8 characters.");
        }

        // Also refuses the literal "admin", though the message speaks only of the current
        // password.
        if (request.NewPassword == request.CurrentPassword || request.NewPassword == "admin")
        {
            return BadRequest("Choose a password that differs from the current one.");
        }

        // The new hash is written to the tracked row and saved below; the existing cookie stays
        // valid.
        user.PasswordHash = hasher.HashPassword(user, request.NewPassword);
        await context.SaveChangesAsync(CancellationToken.None);

        logger.LogWarning("Local user {User} changed their password at {Time}", user.UserName, DateTime.UtcNow);

        return Ok();
    }

    /// <summary>
    /// Starts a Microsoft Entra sign-in at one directory. The login page links here from
    /// its Entra button.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("{directoryServerId:long}")]
    public async Task<IActionResult> EntraSignIn(long directoryServerId, [FromQuery] string? returnUrl, CancellationToken ct)
    {
        // The directory must be enabled, marked for admin use and of Entra kind, or the sign-in is
        // refused.
        var server = await context.DirectoryServer
            .AsNoTracking()
            .FirstOrDefaultAsync(s => s.Id == directoryServerId && s.Enabled && s.UseForAdmin && s.Kind == DirectoryServerKind.Entra, ct);

        // Problem returns a message when the server's Entra settings cannot start a sign-in.
        if (server is null || EntraAdminSignIn.Problem(server) is not null)
        {
            return Redirect(LoginPage("This Microsoft Entra sign-in is not set up."));
        }

        if (!await FeatureVisibility.IsShownAsync(context, "entra", ct))
        {
            return Redirect(LoginPage("Microsoft Entra sign-in is turned off."));
        }

        // 24 random bytes become a 48-character hex state that the callback must see echoed back.
        var state = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(24));
        // The redirect URI must equal the one sent when redeeming, so both steps build it with
        // CallbackUri.
        var (url, verifier) = await EntraAdminSignIn.AuthorizeUrlAsync(server, CallbackUri(), state, ct);

        // These four keys are the only link between this request and the callback.
        HttpContext.Session.SetString(EntraState, state);
        HttpContext.Session.SetString(EntraVerifier, verifier);
        HttpContext.Session.SetString(EntraDirectory, directoryServerId.ToString());
        HttpContext.Session.SetString(EntraReturn, SafeReturn(returnUrl));

        return Redirect(url.ToString());
    }

    /// <summary>
    /// Where Entra sends the browser back, with the authorization code. The task that
    /// started the sign-in is long gone - everything needed to finish it was left in
    /// the session, including the directory, so Entra only ever returns to this route.
    /// </summary>
    [AllowAnonymous]
    [HttpGet]
    public async Task<IActionResult> EntraCallback([FromQuery] string? code, [FromQuery] string? state, [FromQuery] string? error, [FromQuery(Name = "error_description")] string? errorDescription, CancellationToken ct)
    {
        // The session is read before anything else so that every outcome below works from the same
        // values.
        var expected = HttpContext.Session.GetString(EntraState);
        var verifier = HttpContext.Session.GetString(EntraVerifier);
        // A missing or unparsable directory id becomes null and fails the check below.
        var directory = long.TryParse(HttpContext.Session.GetString(EntraDirectory), out var d) ? d : (long?)null;
        var returnUrl = HttpContext.Session.GetString(EntraReturn) ?? "/";

        // State and verifier are removed at once, so a replayed callback finds nothing and is told
        // the sign-in expired.
        HttpContext.Session.Remove(EntraState);
        HttpContext.Session.Remove(EntraVerifier);

        // An error reported by Entra is shown as given, preferring its description.
        if (!string.IsNullOrEmpty(error))
        {
            return Redirect(LoginPage(errorDescription ?? error));
        }

        // The byte compare takes equal time for equal-length input and returns false when the
        // lengths differ; a missing state is compared as empty.
        if (string.IsNullOrEmpty(code) || expected is null || verifier is null || directory is null ||
            !System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(
                System.Text.Encoding.UTF8.GetBytes(expected), System.Text.Encoding.UTF8.GetBytes(state ?? string.Empty)))
        {
            return Redirect(LoginPage("The sign-in expired. Try again."));
        }

        // Only the id and kind are matched here.
        var server = await context.DirectoryServer
            .AsNoTracking()
            .FirstOrDefaultAsync(s => s.Id == directory && s.Kind == DirectoryServerKind.Entra, ct);

        if (server is null)
        {
            return Redirect(LoginPage("This Microsoft Entra sign-in is not set up."));
        }

        EntraIdentity identity;

        try
        {
            // Redeeming the code yields the user's name, object id, groups and app roles.
            identity = await EntraAdminSignIn.RedeemAsync(server, CallbackUri(), code, verifier, ct);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            logger.LogWarning(ex, "Microsoft Entra sign-in through {Directory} failed.", server.Name);
            return Redirect(LoginPage("Microsoft Entra did not accept the sign-in."));
        }

        // Entra accounts are matched by Entra's object id - a renamed user keeps
        // their grants. An account created by hand has none yet, so the first
        // encounter matches it by name and adopts the id.
        var user = await context.AdminUser
            .FirstOrDefaultAsync(u => u.Kind == AdminUserKind.Entra && u.DirectoryServerId == server.Id && u.ExternalId == identity.ObjectId, ct)
            ?? await context.AdminUser
                .FirstOrDefaultAsync(u => u.Kind == AdminUserKind.Entra && u.DirectoryServerId == server.Id && u.ExternalId == null && u.UserName == identity.UserName, ct);

        // Groups and app roles both match the same external-group grants a directory user's do.
        var failure = await SignInDirectoryUser(user, AdminUserKind.Entra, server,
            identity.UserName, identity.DisplayName, identity.ObjectId,
            identity.Groups.Concat(identity.Roles).ToList(), ct);

        // When Entra left the groups out of the token for being too many, that cause replaces the
        // group message.
        if (failure is not null)
        {
            return Redirect(LoginPage(identity.GroupOverage
                ? "You're in too many Entra groups for them to be sent with the sign-in. Ask an administrator to map app roles instead."
                : failure));
        }

        // The return path was checked before it was stored, so it is always a path on this host.
        return Redirect(returnUrl);
    }

    /// <summary>
    /// Entra's redirect_uri.
    /// </summary>
    private string CallbackUri()
    {
        // Built from the incoming scheme and host, so it changes when the site is reached under
        // another host name.
        return $"{Request.Scheme}://{Request.Host}/api/Authentication/EntraCallback";
    }

    private static string LoginPage(string message)
    {
        // The message is escaped so spaces and symbols survive in the query string.
        return "/login?error=" + Uri.EscapeDataString(message);
    }

    /// <summary>
    /// Only a path on this host, never an absolute or protocol-relative URL.
    /// </summary>
    private static string SafeReturn(string? returnUrl)
    {
        return !string.IsNullOrEmpty(returnUrl) && returnUrl.StartsWith('/') &&
            !returnUrl.StartsWith("//", StringComparison.Ordinal) && !returnUrl.StartsWith("/\\", StringComparison.Ordinal)
            ? returnUrl
            : "/";
    }

    /// <summary>
    /// Verifies a local account's password and writes the cookie.
    /// </summary>
    private async Task<ActionResult<LoginResponseDto>> LoginLocal(LoginRequestDto loginRequest, CancellationToken ct)
    {
        var user = await context.AdminUser
            .FirstOrDefaultAsync(u => u.Kind == AdminUserKind.Local && u.UserName == loginRequest.Username, ct);

        // An unknown name, a row without a hash and a disabled account all get the same 401.
        if (user?.PasswordHash is null || user.Disabled)
        {
            return Unauthorized();
        }

        var hasher = new PasswordHasher<AdminUserModel>();

        var result = hasher.VerifyHashedPassword(user, user.PasswordHash, loginRequest.Password);

        if (result == PasswordVerificationResult.Failed)
        {
            return Unauthorized();
        }

        // A hash in an older format is replaced with a fresh one; the save below stores it with
        // LastSignInAt.
        if (result == PasswordVerificationResult.SuccessRehashNeeded)
        {
            user.PasswordHash = hasher.HashPassword(user, loginRequest.Password);
        }

        user.LastSignInAt = DateTimeOffset.UtcNow;
        await context.SaveChangesAsync(ct);

        var policy = await AdminPolicyCache.GetAsync(context, ct);
        // Local accounts have no directory and no external groups, so only grants on the user id
        // can place them in a group.
        var groups = policy.GroupsFor(PrincipalKind.User, user.Id!.Value, null, []);

        // Valid credentials, but in no group that may use the console.
        if (groups.Count == 0)
        {
            // The save above has already run, so LastSignInAt is updated even when sign-in is
            // refused here.
            return Unauthorized();
        }

        // The cookie carries no external-group claims for a local account.
        await SignIn(user, []);

        logger.LogWarning("Local user {User} signed in at {Time}", user.UserName, DateTime.UtcNow);

        // Each group id is shown by name, or as its id when the policy has no name for it.
        return new LoginResponseDto
        {
            Response = Success,
            Domain = LocalDomain,
            Username = user.UserName,
            Roles = groups
                .Select(g => policy.GroupNames.GetValueOrDefault(g) ?? g.ToString())
                .ToArray(),
        };
    }

    private async Task<ActionResult<LoginResponseDto>> LoginDirectory(LoginRequestDto loginRequest, CancellationToken ct)
    {
        // The directory is chosen by its login domain or by id. Entra cannot authenticate
        // a plain username, so it is filtered out here.
        if (!await FeatureVisibility.IsShownAsync(context, "ldap", ct))
        {
            // Directory password sign-in is refused entirely while "ldap" is hidden.
            return Unauthorized();
        }

        // The filter only builds a query; nothing is read until one of the lookups below runs.
        var servers = context.DirectoryServer.Where(s => s.Enabled && s.UseForAdmin && s.Kind != DirectoryServerKind.Entra);

        // Without an id, the domain typed on the form is matched against either the server's
        // domain or its name.
        var server = loginRequest.DirectoryServerId is { } id
            ? await servers.FirstOrDefaultAsync(s => s.Id == id, ct)
            : await servers.FirstOrDefaultAsync(s => s.Domain == loginRequest.Domain || s.Name == loginRequest.Domain, ct);

        if (server is null)
        {
            return Unauthorized();
        }

        // The directory checks the password and returns display name, DN and group names.
        var result = AdminDirectorySignIn.SignIn(server, loginRequest.Username, loginRequest.Password);

        if (!result.Success)
        {
            logger.LogInformation("Directory sign-in for {User} through {Directory} failed: {Error}",
                loginRequest.Username, server.Name, result.Error);
            return Unauthorized();
        }

        // Directory accounts are found by kind, server and exact user name.
        var user = await context.AdminUser
            .FirstOrDefaultAsync(u => u.Kind == AdminUserKind.Ldap && u.DirectoryServerId == server.Id && u.UserName == loginRequest.Username, ct);

        // The DN goes in as the external id, which SignInDirectoryUser stores only for Entra
        // accounts.
        var failure = await SignInDirectoryUser(user, AdminUserKind.Ldap, server, loginRequest.Username,
            result.DisplayName, result.UserDn, result.Groups, ct);

        if (failure is not null)
        {
            // The failure message is not passed on; the caller sees only 401.
            return Unauthorized();
        }

        var policy = await AdminPolicyCache.GetAsync(context, ct);

        // Read again because the row may have just been created; the save inside
        // SignInDirectoryUser means FirstAsync finds it.
        var signedIn = await context.AdminUser.AsNoTracking()
            .FirstAsync(u => u.Kind == AdminUserKind.Ldap && u.DirectoryServerId == server.Id && u.UserName == loginRequest.Username, ct);
        // Unlike the local path, external groups and the server id also count toward group
        // membership.
        var groups = policy.GroupsFor(PrincipalKind.User, signedIn.Id!.Value, server.Id, result.Groups);

        logger.LogInformation("Directory user {User} signed in through {Directory} at {Time}", loginRequest.Username, server.Name, DateTime.UtcNow);

        return new LoginResponseDto
        {
            Response = Success,
            Domain = server.Domain,
            Username = loginRequest.Username,
            Roles = groups
                .Select(g => policy.GroupNames.GetValueOrDefault(g) ?? g.ToString())
                .ToArray(),
        };
    }

    /// <summary>
    /// Signs in an account whose password a directory verified, creating it on first
    /// use. The account only exists if it is in at least one group that may use the
    /// console, which the directory is the source of.
    /// </summary>
    private async Task<string?> SignInDirectoryUser(AdminUserModel? user, AdminUserKind kind, DirectoryServerModel server,
        string userName, string? displayName, string externalId, IReadOnlyList<string> externalGroups, CancellationToken ct)
    {
        // Returns null on success and a user-facing message on refusal; a disabled account is
        // refused before any group lookup.
        if (user is not null && user.Disabled)
        {
            return "This account is disabled.";
        }

        var policy = await AdminPolicyCache.GetAsync(context, ct);
        // A new account has no id yet, so -1 is passed in its place and its groups can come only
        // from grants on its server and external groups.
        var groups = policy.GroupsFor(PrincipalKind.User, user?.Id ?? -1, server.Id, externalGroups);

        if (groups.Count == 0)
        {
            return "You're not in any group that may use BradaVik.";
        }

        // The row is created only after the group check above, so a refused sign-in never leaves
        // an account behind.
        if (user is null)
        {
            // The id is assigned when the row is saved, which SignIn relies on.
            user = new AdminUserModel
            {
                Id = null,
                Kind = kind,
                DirectoryServerId = server.Id,
                UserName = userName,
                CreatedAt = DateTimeOffset.UtcNow,
            };
            context.AdminUser.Add(user);
        }

        // A null display name keeps the stored one.
        user.DisplayName = displayName ?? user.DisplayName;
        if (kind == AdminUserKind.Entra)
        {
            user.ExternalId = externalId;
        }
        // Overwriting the name keeps an Entra user's row in step with a rename found through the
        // object id.
        user.UserName = userName;
        user.LastSignInAt = DateTimeOffset.UtcNow;

        await context.SaveChangesAsync(ct);
        // Invalidated after the save so the next cached policy includes a new or changed account.
        AdminPolicyCache.Invalidate();

        await SignIn(user, externalGroups);
        return null;
    }

    /// <summary>
    /// Writes the cookie from the account row; the row must already be saved, as Id! is read.
    /// </summary>
    private async Task SignIn(AdminUserModel user, IEnumerable<string> externalGroups)
    {
        var claims = new List<Claim>
        {
            new(ClaimTypes.Name, user.UserName),
            new("quamenia:user", user.Id!.Value.ToString()),
            new("quamenia:kind", user.Kind.ToString()),
        };

        // Directory accounts also carry their server id.
        if (user.DirectoryServerId is { } directory)
        {
            claims.Add(new Claim("quamenia:directory", directory.ToString()));
        }

        // Repeats are dropped and the count is capped, as the cookie has a size limit.
        claims.AddRange(externalGroups
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Take(500)
            .Select(g => new Claim("quamenia:ext", g)));

        // Default properties leave the cookie non-persistent, so it normally ends with the browser
        // session.
        await HttpContext.SignInAsync(
            CookieAuthenticationDefaults.AuthenticationScheme,
            new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme)),
            new AuthenticationProperties());
    }
}
