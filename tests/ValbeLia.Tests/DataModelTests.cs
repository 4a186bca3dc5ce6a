using Microsoft.EntityFrameworkCore;
using ValbeLia.DesignTime;

namespace ValbeLia.Tests;

public class DataModelTests
{
    // The model is built and validated on SQLite as the design-time factory configures it, then
    // its schema is created in memory, so an invalid model or mapping fails here.
    [Fact]
    public void ModelBuildsAndCreatesOnSqlite()
    {
        Environment.SetEnvironmentVariable("DATABASE_PROVIDER", null);
        Environment.SetEnvironmentVariable("DOTNET_CONNECTION_STRING", "Data Source=:memory:");
        using var context = new AppDbContextFactory().CreateDbContext([]);

        context.Database.OpenConnection();
        Assert.True(context.Database.EnsureCreated());
        Assert.Empty(context.AtherInstance.ToList());
    }
}
