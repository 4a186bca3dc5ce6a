namespace ValbeLia.MigrationSql;

/// <summary>
/// Provider-neutral data movement for merging the legacy one-row-per-partyline
/// <c>PartyLineCategory</c> into the shared <c>Tag</c>/<c>EntityTag</c> model.
/// Tags are merged additively so legacy rows are never left behind when the old table is dropped.
/// </summary>
public static class PartyLineTagsSql
{
    /// <summary>
    /// SQLite has no LEFT, so this uses substr from position 1. Both forms keep the first length
    /// characters.
    /// </summary>
    private static string Left(SqlDialect dialect, string expression, int length)
    {
        return dialect switch
        {
            SqlDialect.Sqlite => $"substr({expression}, 1, {length})",
            _ => $"LEFT({expression}, {length})",
        };
    }

    /// <summary>
    /// Renders the integer partyline id as text so it fits EntityTag.EntityKey, which is a string
    /// column. The SQL Server cast width matches that column's 128-character limit.
    /// </summary>
    private static string Text(SqlDialect dialect, string expression) => dialect switch
    {
        SqlDialect.SqlServer => $"CAST({expression} AS nvarchar(128))",
        SqlDialect.MySql => $"CAST({expression} AS CHAR)",
        _ => $"CAST({expression} AS TEXT)",
    };

    /// <summary>
    /// Trims, lower-cases, then cuts to 100 characters. Both Up statements use this same
    /// expression, so the join finds the tags the first statement inserted; "  Crew " becomes
    /// "crew".
    /// </summary>
    private static string Normalized(SqlDialect dialect, string column)
        => Left(dialect, $"LOWER(TRIM({column}))", 100);

    /// <summary>Statements merging every non-blank legacy category into the shared tag assignment model, idempotently.</summary>
    public static string[] Up(SqlDialect dialect) =>
    [
        $"""
        INSERT INTO Tag (Name, NormalizedName, IsSecurity)
        SELECT MIN({Left(dialect, "TRIM(Category)", 100)}), {Normalized(dialect, "Category")}, 0
        FROM PartyLineCategory
        WHERE TRIM(Category) <> '' AND {Normalized(dialect, "Category")} NOT IN (SELECT NormalizedName FROM Tag)
        GROUP BY {Normalized(dialect, "Category")}
        """,
        $"""
        INSERT INTO EntityTag (TagId, EntityType, EntityKey)
        SELECT DISTINCT t.Id, 'PartyLine', {Text(dialect, "c.PartyLineModelId")}
        FROM PartyLineCategory c
        JOIN Tag t ON t.NormalizedName = {Normalized(dialect, "c.Category")}
        WHERE TRIM(c.Category) <> ''
        """,
    ];

    /// <summary>
    /// Statements restoring legacy categories from the partyline tag assignments of existing partylines,
    /// then removing those assignments.
    /// </summary>
    public static string[] Down(SqlDialect dialect) =>
    [
        $"""
        INSERT INTO PartyLineCategory (PartyLineModelId, Category)
        SELECT DISTINCT {Cast(dialect, "e.EntityKey")}, t.Name FROM EntityTag e JOIN Tag t ON t.Id = e.TagId
        WHERE e.EntityType = 'PartyLine' AND {Cast(dialect, "e.EntityKey")} IN (SELECT Id FROM PartyLine)
        """,
        "DELETE FROM EntityTag WHERE EntityType = 'PartyLine'",
    ];

    /// <summary>
    /// Turns EntityKey text back into an integer partyline id for Down. That statement then drops
    /// keys whose partyline no longer exists.
    /// </summary>
    private static string Cast(SqlDialect dialect, string expression) => dialect switch
    {
        SqlDialect.SqlServer => $"CAST({expression} AS bigint)",
        SqlDialect.MySql => $"CAST({expression} AS SIGNED)",
        _ => $"CAST({expression} AS INTEGER)",
    };
}
