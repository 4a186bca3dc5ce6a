using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using ValbeLia.Services.WebPanel;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.Tests;

// The Let's Encrypt steps of the web panel, with the certificate authority's directory set to a
// loopback port where nothing answers: the failure is refused and kept as the panel's last error,
// and no order is left pending.
public class WebPanelAcmeTests
{
    [Fact]
    public async Task AnUnreachableAuthorityIsReportedAndKeptAndLeavesNoOrder()
    {
        // The account key is stored encrypted, as the program does with its data folder's key ring.
        SecretColumns.Cipher ??= new Security.DataProtectionSecretCipher(Directory.CreateTempSubdirectory().FullName);
        using var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        var services = new ServiceCollection().AddLogging()
            .AddDbContext<AppDbContext>(o => o.UseSqlite(connection))
            .BuildServiceProvider();
        using (var scope = services.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            context.Database.EnsureCreated();
            context.AtherInstance.Add(MeshCoresTests.Instance(1, "http://127.0.0.1:50051"));
            await context.SaveChangesAsync();
        }
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["WebPanel:AcmeDirectory"] = $"http://127.0.0.1:{GrpcCoreTests.FreeLoopbackPort()}/directory"
        }).Build();
        var webPanels = new WebPanelService(services.GetRequiredService<IServiceScopeFactory>(),
            new AtherInstanceManager(NullLogger<AtherInstanceManager>.Instance), NullLogger<WebPanelService>.Instance, configuration);

        await Assert.ThrowsAsync<ArgumentException>(() =>
            webPanels.StartLetsEncryptAsync(1, new StartLetsEncryptDto { Hostname = "not a name" }, CancellationToken.None));
        var refused = await Assert.ThrowsAsync<InvalidOperationException>(() =>
            webPanels.StartLetsEncryptAsync(1, new StartLetsEncryptDto { Hostname = "panel.example.com" }, CancellationToken.None));

        Assert.StartsWith("Admin couldn't reach Let's Encrypt", refused.Message);
        var state = (await webPanels.GetAsync(1, CancellationToken.None)).LetsEncrypt;
        Assert.Equal(refused.Message, state.LastError);
        Assert.Null(state.Pending);
        Assert.False((await webPanels.CompleteLetsEncryptAsync(1, CancellationToken.None)).Success);
    }
}
