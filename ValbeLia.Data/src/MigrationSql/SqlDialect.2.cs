/*
 * Dialects for raw migration SQL; MySql adds FROM DUAL to table-less selects.
 */
namespace ValbeLia.MigrationSql;

public enum SqlDialect
{
    Sqlite,
    SqlServer,
    MySql,
}
