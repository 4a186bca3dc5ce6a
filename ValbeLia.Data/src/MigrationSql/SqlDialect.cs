/*
 * SQL dialects, numbered the same as DatabaseProvider: Sqlite 0, SqlServer 1, MySql 2.
 */
namespace ValbeLia.MigrationSql;

public enum SqlDialect
{
    Sqlite = 0,
    SqlServer = 1,
    MySql = 2
}
