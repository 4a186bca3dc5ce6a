namespace ValbeLia.MigrationSql;

/// <summary>
/// The single partition and its instance membership, with the active licence
/// configuration moved onto the partition.
/// </summary>
public static class PartitionsSql
{
    /// <summary>
    /// The table name is quoted in each dialect's own style.
    /// </summary>
    private static string Partition(SqlDialect dialect) => dialect switch
    {
        SqlDialect.SqlServer => "[Partition]",
        SqlDialect.MySql => "`Partition`",
        _ => "\"Partition\""
    };

    private static string True(SqlDialect dialect) => dialect == SqlDialect.MySql ? "TRUE" : "1";

    /// <summary>
    /// Puts "partitions" and "entra" at the front of the hidden-features list,
    /// or makes them the whole list where it is empty.
    /// </summary>
    private static string PrependHidden(SqlDialect dialect) => dialect switch
    {
        SqlDialect.SqlServer =>
            "UPDATE SystemConfiguration SET HiddenFeatures = CASE WHEN HiddenFeatures IS NULL OR LTRIM(RTRIM(HiddenFeatures)) IN ('', '[]') " +
            "THEN '[\"partitions\",\"entra\"]' ELSE '[\"partitions\",\"entra\",' + SUBSTRING(LTRIM(HiddenFeatures), 2, LEN(LTRIM(HiddenFeatures))) END",
        SqlDialect.MySql =>
            "UPDATE SystemConfiguration SET HiddenFeatures = CASE WHEN HiddenFeatures IS NULL OR TRIM(HiddenFeatures) IN ('', '[]') " +
            "THEN '[\"partitions\",\"entra\"]' ELSE CONCAT('[\"partitions\",\"entra\",', SUBSTRING(TRIM(HiddenFeatures), 2)) END",
        _ =>
            "UPDATE SystemConfiguration SET HiddenFeatures = CASE WHEN HiddenFeatures IS NULL OR TRIM(HiddenFeatures) IN ('', '[]') " +
            "THEN '[\"partitions\",\"entra\"]' ELSE '[\"partitions\",\"entra\",' || substr(TRIM(HiddenFeatures), 2) END"
    };

    /// <summary>
    /// Partition 1 must exist; every instance joins it. With several active profiles, the two MAX
    /// values are taken separately and may come from different profiles. ActivatedAt is set only
    /// when a configuration was found. The hidden-features step expects a JSON array: ["x"] becomes
    /// ["partitions","entra","x"].
    /// </summary>
    public static string[] Up(SqlDialect dialect)
    {
        var partition = Partition(dialect);
        return new[]
        {
            "INSERT INTO PartitionInstance (PartitionId, AtherInstanceModelId) SELECT 1, Id FROM AtherInstance",
            $"UPDATE {partition} SET ActiveConfigurationId = " +
                $"(SELECT MAX(l.ActiveConfigurationId) FROM LicenseProfile l WHERE l.IsActive = {True(dialect)}) WHERE Id = 1",
            $"UPDATE {partition} SET ActivatedAt = " +
                $"(SELECT MAX(l.ActivatedAt) FROM LicenseProfile l WHERE l.IsActive = {True(dialect)}) WHERE Id = 1 AND ActiveConfigurationId IS NOT NULL",
            PrependHidden(dialect)
        };
    }

    /// <summary>
    /// The partition's licence configuration is copied back onto the active
    /// licence profile, then cleared on the partition.
    /// </summary>
    public static string[] Down(SqlDialect dialect)
    {
        // Every active profile receives partition 1's configuration. The clearing step runs second
        // and affects every partition.
        var partition = Partition(dialect);
        return new[]
        {
            $"UPDATE LicenseProfile SET ActiveConfigurationId = " +
                $"(SELECT p.ActiveConfigurationId FROM {partition} p WHERE p.Id = 1) WHERE IsActive = {True(dialect)}",

            $"UPDATE {partition} SET ActiveConfigurationId = NULL"
        };
    }
}
