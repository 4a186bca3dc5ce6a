using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using ValbeLia.Models;
using ValbeLia.WebServer;

namespace ValbeLia.Security;

/// Registers a read and a write policy for every section, the handler that
/// checks them, and the claims transformation that adds admin groups and roles.
public static class SectionAuthorizationRegistration
{
    public static void AddSectionPolicies(this IServiceCollection services)
    {
        // This handler is a singleton, so it must not hold the scoped AppDbContext. Each check
        // opens its own scope instead.
        services.AddSingleton<IAuthorizationHandler, SectionAuthorizationHandler>();
        services.AddTransient<IClaimsTransformation, AdminClaimsTransformation>();

        var builder = services.AddAuthorizationBuilder();
        // Example: section Users gives policies Users_Read and Users_Write.
        foreach (var section in AuthorizationPolicies.Policies)
        {
            // _Read is the section at Read or ReadWrite; _Write at ReadWrite
            // only.  A Read-only role fails _Write.
            builder.AddPolicy(section + "_Read", policy => policy
                .RequireAuthenticatedUser()
                .AddRequirements(new SectionRequirement(section, AccessLevels.Read)));
            builder.AddPolicy(section + "_Write", policy => policy
                .RequireAuthenticatedUser()
                .AddRequirements(new SectionRequirement(section, AccessLevels.Write)));
        }
        // Only the LocalAdministrator role meets this, and AdminClaimsTransformation adds that
        // role for administrator-group members.
        builder.AddPolicy("Administrators", policy => policy
            .RequireRole("LocalAdministrator"));
    }
}

public sealed class SectionRequirement(string section, AccessLevels level) : IAuthorizationRequirement
{
    public string Section { get; } = section;
    public AccessLevels Level { get; } = level;
}

public sealed class SectionAuthorizationHandler(IServiceProvider services)
    : AuthorizationHandler<SectionRequirement>
{
    protected override async Task HandleRequirementAsync(
        AuthorizationHandlerContext context, SectionRequirement requirement)
    {
        if (context.User?.Identity?.IsAuthenticated != true)
        {
            return;
        }

        // A claim named after the section that carries a high enough level is
        // enough on its own.
        {
            // Unparseable values count as None, and DefaultIfEmpty keeps Max from throwing when no
            // claim is present. The highest of duplicate claims wins.
            var claimed = context.User
                .FindAll(requirement.Section)
                .Select(static c => Enum.TryParse(c.Value, out AccessLevels l) ? l : AccessLevels.None)
                .DefaultIfEmpty(AccessLevels.None)
                .Max();
            // The >= comparisons rely on AccessLevels ordering None below Read below Write.
            if (claimed >= requirement.Level)
            {
                context.Succeed(requirement);
                return;
            }
        }

        var principal = AdminPrincipal.From(context.User);
        // There is nothing to look up, so the database is skipped, and returning without Succeed
        // leaves the requirement unmet.
        if (principal is null || (principal.UserId is null && principal.ApiKeyId is null && principal.GroupIds.Count == 0))
        {
            return;
        }

        using var scope = services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var policy = await AdminPolicyCache.GetAsync(db);

        // A disabled user is refused here whatever its groups grant.
        if (principal.UserId is { } userId && policy.DisabledUsers.Contains(userId))
        {
            return;
        }

        var level = new AdminAuthorizationService(policy).SectionLevelAnywhere(principal, requirement.Section);
        if (level < requirement.Level)
        {
            return;
        }

        context.Succeed(requirement);
    }
}

/// Adds a principal's admin groups, the names of those groups as roles, and
/// the LocalAdministrator role for members of an administrator group, once
/// per principal.
public sealed class AdminClaimsTransformation(IServiceProvider services) : IClaimsTransformation
{
    /// Present once the groups have been added.
    private const string Marker    = "quamenia:resolved";

    public const string ExternalGroup = "quamenia:ext";

    public async Task<ClaimsPrincipal> TransformAsync(ClaimsPrincipal principal)
    {
        if (principal.Identity is not ClaimsIdentity { IsAuthenticated: true })
        {
            return principal;
        }
        // TransformAsync can run more than once per request, and the marker stops group and role
        // claims being added twice.
        if (principal.HasClaim(static c => c.Type == Marker))
        {
            return principal;
        }

        // An API key id is used before a user id.
        var kind = principal.FindFirst("quamenia:apikey") is { } keyRef && long.TryParse(keyRef.Value, out var keyId)
            ? (PrincipalKind.ApiKey, keyId)
            : principal.FindFirst("quamenia:user") is { } userRef && long.TryParse(userRef.Value, out var userId)
            ? (PrincipalKind.User, userId)
            : ((PrincipalKind Kind, long Id)?)null;
        // With no numeric API key or user claim, the principal is returned unchanged and unmarked,
        // so later calls try again.
        if (kind is not { } resolved)
        {
            return principal;
        }

        using var scope = services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var policy = await AdminPolicyCache.GetAsync(db);

        // A missing or non-numeric directory claim gives null.
        var directoryId = long.TryParse(principal.FindFirst("quamenia:directory")?.Value, out var d) ? d : (long?)null;
        var external = principal.FindAll(ExternalGroup).Select(static c => c.Value);

        var groupIds = policy.GroupsFor(resolved.Kind, resolved.Id, directoryId, external);

        // This identity has no authentication type, so it is unauthenticated, and Identity still
        // returns the original one.
        var claims = new ClaimsIdentity();
        claims.AddClaim(new Claim(Marker, "1"));

        foreach (var gid in groupIds)
        {
            claims.AddClaim(new Claim("quamenia:group", gid.ToString()));
            // Groups missing from GroupNames get a group claim but no role.
            if (policy.GroupNames.TryGetValue(gid, out var name))
            {
                claims.AddClaim(new Claim(ClaimTypes.Role, name));
            }
        }

        // Membership in any administrator group grants the LocalAdministrator role once.
        if (groupIds.Any(policy.AdministratorGroups.Contains))
        {
            claims.AddClaim(new Claim(ClaimTypes.Role, "LocalAdministrator"));
        }

        // This works on a copy so the principal passed in stays unchanged.
        var result = principal.Clone();
        result.AddIdentity(claims);
        return result;
    }
}
