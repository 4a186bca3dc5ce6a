using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Configuration;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.WebServer.Controllers;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Tests;

// Sign-in and section access on a freshly migrated SQLite database, through the controller, the
// claims transformation and the section handler the server registers.
public sealed class StartSignInTests : IDisposable
{
    private readonly string _file = Path.Combine(Path.GetTempPath(), $"signin-{Guid.NewGuid():N}.db");
    private readonly ServiceProvider _services;

    public StartSignInTests()
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddDbContext<AppDbContext>(o => o.UseSqlite($"Data Source={_file};Pooling=False",
            b => b.MigrationsAssembly(DatabaseMigrationAssemblies.Sqlite)));
        services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie();
        services.AddSectionPolicies();
        _services = services.BuildServiceProvider();
        using var scope = _services.CreateScope();
        scope.ServiceProvider.GetRequiredService<AppDbContext>().Database.Migrate();
        AdminPolicyCache.Invalidate();
    }

    public void Dispose()
    {
        _services.Dispose();
        AdminPolicyCache.Invalidate();
        File.Delete(_file);
    }

    private AuthenticationController Controller(IServiceScope scope, ClaimsPrincipal? user = null) =>
        new(scope.ServiceProvider.GetRequiredService<AppDbContext>(), NullLogger<AuthenticationController>.Instance)
        {
            ControllerContext = new ControllerContext
            {
                HttpContext = new DefaultHttpContext { RequestServices = scope.ServiceProvider, User = user ?? new ClaimsPrincipal() }
            }
        };

    private static LoginRequestDto Local(string user, string password) =>
        new() { Username = user, Password = password, Domain = "local" };

    [Fact]
    public async Task AdminSignsInWithTheDefaultPasswordAndAWrongOneIsRefused()
    {
        using var scope = _services.CreateScope();
        var controller = Controller(scope);

        var result = await controller.Login(Local("admin", "admin"), CancellationToken.None);

        Assert.Equal("admin", result.Value!.Username);
        Assert.Contains(".AspNetCore.Cookies", controller.Response.Headers.SetCookie.ToString());
        Assert.IsType<UnauthorizedResult>((await Controller(scope).Login(Local("admin", "wrong"), CancellationToken.None)).Result);
    }

    [Fact]
    public async Task ChangePasswordRefusesAdminAndKeepsANewOne()
    {
        using var scope = _services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var admin = db.AdminUser.Single(u => u.UserName == "admin");
        var user = new ClaimsPrincipal(new ClaimsIdentity(
            [new Claim(ClaimTypes.Name, "admin"), new Claim("quamenia:user", admin.Id!.Value.ToString())], "test"));

        var refused = await Controller(scope, user).ChangePassword(
            new ChangePasswordRequestDto { CurrentPassword = "admin", NewPassword = "admin", ConfirmPassword = "admin" });
        var changed = await Controller(scope, user).ChangePassword(
            new ChangePasswordRequestDto { CurrentPassword = "admin", NewPassword = "s3cret-pass", ConfirmPassword = "s3cret-pass" });

        Assert.IsType<BadRequestObjectResult>(refused);
        Assert.IsType<OkResult>(changed);
        Assert.IsType<UnauthorizedResult>((await Controller(scope).Login(Local("admin", "admin"), CancellationToken.None)).Result);
        Assert.Equal("admin", (await Controller(scope).Login(Local("admin", "s3cret-pass"), CancellationToken.None)).Value!.Username);
    }

    [Fact]
    public async Task AGroupWithoutSystemSettingsIsRefusedWhereAnAdministratorPasses()
    {
        long operatorId;
        using (var scope = _services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var group = new AdminGroupModel { Id = null, Name = "Operators" };
            db.AdminGroup.Add(group);
            var user = new AdminUserModel
            {
                Id = null, Kind = AdminUserKind.Local, UserName = "operator",
                PasswordHash = new PasswordHasher<AdminUserModel>().HashPassword(null!, "operator-pass")
            };
            db.AdminUser.Add(user);
            db.SaveChanges();
            db.AdminGroupPermission.Add(new AdminGroupPermissionModel
                { Id = null, AdminGroupId = group.Id!.Value, Section = "EventLog", AccessLevel = AccessLevels.Read });
            db.AdminGroupMember.Add(new AdminGroupMemberModel
                { Id = null, AdminGroupId = group.Id!.Value, PrincipalKind = PrincipalKind.User, PrincipalId = user.Id!.Value });
            db.SaveChanges();
            operatorId = user.Id!.Value;
        }
        AdminPolicyCache.Invalidate();

        var adminId = _services.CreateScope().ServiceProvider.GetRequiredService<AppDbContext>()
            .AdminUser.Single(u => u.UserName == "admin").Id!.Value;

        Assert.False(await Allowed(operatorId, "SystemSettings_Read"));
        Assert.True(await Allowed(operatorId, "EventLog_Read"));
        Assert.True(await Allowed(adminId, "SystemSettings_Read"));
    }

    private async Task<bool> Allowed(long userId, string policy)
    {
        var signedIn = new ClaimsPrincipal(new ClaimsIdentity(
            [new Claim(ClaimTypes.Name, "u"), new Claim("quamenia:user", userId.ToString())], "test"));
        var transformed = await _services.GetRequiredService<IClaimsTransformation>().TransformAsync(signedIn);
        return (await _services.GetRequiredService<IAuthorizationService>().AuthorizeAsync(transformed, policy)).Succeeded;
    }
}
