/*
 * Names of the per-provider assemblies that hold EF Core migrations, passed to MigrationsAssembly.
 */
namespace ValbeLia.Configuration;

public static class DatabaseMigrationAssemblies
{
    public const string Sqlite = "ValbeLia.Migrations.Sqlite";
    public const string SqlServer = "ValbeLia.Migrations.SqlServer";
    public const string MySql = "ValbeLia.Migrations.MySql";
}
