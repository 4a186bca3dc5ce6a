using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using ValbeLia.Security;

namespace ValbeLia.Tests;

// The panel user, web panel and network topology routes as the started program serves them over an
// empty data folder: a blank panel user name is refused and a named one listed, no web panel has
// issues, and the network report answers for all configurations and 404 for an unknown one.
[Collection(nameof(StartServerTests))]
public sealed class MeshHttpTests : IDisposable
{
    private static readonly string[] Variables = [AppDataPaths.DataDirectoryOverrideVariable, "Workers__Enabled", "Updates__AutoCheck"];
    private readonly string _data = Directory.CreateTempSubdirectory("server-").FullName;
    private readonly WebApplicationFactory<Program> _server;

    public MeshHttpTests()
    {
        // The variables are set before the factory builds the server, so the started program reads
        // this data folder with workers and update checks off.
        Environment.SetEnvironmentVariable(Variables[0], _data);
        Environment.SetEnvironmentVariable(Variables[1], "false");
        Environment.SetEnvironmentVariable(Variables[2], "false");
        // The policy cache is static and outlives one server, so it is cleared on both sides of
        // each test.
        AdminPolicyCache.Invalidate();
        _server = new WebApplicationFactory<Program>();
    }

    public void Dispose()
    {
        _server.Dispose();
        foreach (var variable in Variables) Environment.SetEnvironmentVariable(variable, null);
        AdminPolicyCache.Invalidate();
        // Pooled SQLite connections keep the database file open; they are released after the
        // server stops and before the folder is deleted.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_data, true);
    }

    [Fact]
    public async Task PanelUsersWebPanelsAndTheNetworkReportAnswerOverTheApi()
    {
        // Cookies are sent by hand: each Set-Cookie is cut to its name=value part and joined into
        // one header.
        var admin = _server.CreateClient(new WebApplicationFactoryClientOptions { HandleCookies = false });
        var login = await admin.PostAsJsonAsync("/api/Authentication/Login", new { Username = "admin", Password = "admin", Domain = "local" });
        admin.DefaultRequestHeaders.Add("Cookie", string.Join("; ", login.Headers.GetValues("Set-Cookie").Select(c => c.Split(';')[0])));

        // A whitespace-only name is refused, and the error names the Username field.
        var blank = await admin.PostAsJsonAsync("/api/PanelUser/Create", new { Username = " ", DisplayName = "Anna" });
        Assert.Equal(HttpStatusCode.BadRequest, blank.StatusCode);
        Assert.Contains("Username", await blank.Content.ReadAsStringAsync());
        (await admin.PostAsJsonAsync("/api/PanelUser/Create", new { Username = "anna", DisplayName = "Anna" })).EnsureSuccessStatusCode();
        var users = await admin.GetFromJsonAsync<JsonElement>("/api/PanelUser/GetItems");
        // Only the created user is listed; the admin login is not a panel user.
        Assert.Equal("anna", Assert.Single(users.EnumerateArray()).GetProperty("Username").GetString());

        Assert.Empty((await admin.GetFromJsonAsync<JsonElement>("/api/WebPanel/GetIssues")).EnumerateArray());
        var report = await admin.GetFromJsonAsync<JsonElement>("/api/Network/Report?refresh=true");
        Assert.Empty(report.GetProperty("Topology").GetProperty("Cores").EnumerateArray());
        // An empty data folder has no configuration 999.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/Network/Topology?configId=999")).StatusCode);
    }
}
