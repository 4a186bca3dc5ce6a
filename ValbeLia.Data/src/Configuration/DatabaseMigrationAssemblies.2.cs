namespace ValbeLia.Configuration;

/// <summary>
/// MigrationsAssembly names of the three provider-specific migration assemblies,
/// shared by the application and DesignTime/AppDbContextFactory so the
/// provider→assembly mapping cannot drift apart.
/// </summary>
public static class DatabaseMigrationAssemblies
{
    /// <summary>
    /// These must match the migrations project assembly names exactly; EF looks them up by name.
    /// </summary>
    public const string Sqlite = "ValbeLia.Migrations.Sqlite";
    public const string SqlServer = "ValbeLia.Migrations.SqlServer";
    public const string MySql = "ValbeLia.Migrations.MySql";
}
