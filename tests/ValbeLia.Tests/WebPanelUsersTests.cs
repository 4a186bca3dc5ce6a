using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.WebServer.Controllers;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Tests;

// Panel users: a blank name is refused before anything is stored, a name is taken once, and a new
// password user starts in setup.
public class WebPanelUsersTests
{
    [Fact]
    public async Task BlankNameIsRefusedAndANameIsTakenOnce()
    {
        // The cipher is static and shared, so it is only set if no earlier test has set it.
        SecretColumns.Cipher ??= new Security.DataProtectionSecretCipher(Directory.CreateTempSubdirectory().FullName);
        var options = new DbContextOptionsBuilder<AppDbContext>().UseSqlite("Data Source=:memory:").Options;
        await using var context = new AppDbContext(options, Microsoft.Extensions.Logging.Abstractions.NullLogger<AppDbContext>.Instance);
        // An in-memory SQLite database lives only while its connection is open, so the connection
        // is held open before the schema is created.
        await context.Database.OpenConnectionAsync();
        await context.Database.EnsureCreatedAsync();
        var users = new PanelUserController(context);

        var blank = await users.Create(new PanelUserSaveDto { Username = "  ", DisplayName = "Anna" });
        Assert.Equal("A Username is required", Assert.IsType<BadRequestObjectResult>(blank.Result).Value);
        Assert.Empty(context.PanelUser);

        var created = (await users.Create(new PanelUserSaveDto { Username = "anna", DisplayName = "Anna" })).Value!;
        Assert.True(created.NeedsSetup);
        // The same username conflicts even with a different display name.
        Assert.IsType<ConflictObjectResult>((await users.Create(new PanelUserSaveDto { Username = "anna", DisplayName = "A" })).Result);
    }
}
