namespace ValbeLia.MigrationSql;

/// <summary>
/// Shared Up/Down SQL for the global-party-line migrations, so the
/// per-provider migrations run identical statements rather than each
/// carrying its own copy.
/// </summary>
public static class GlobalPartyLinesSql
{
    /// <summary>
    /// This is the EntityType given to entities created by the member insert, and the value its
    /// rerun check looks for.
    /// </summary>
    private const int PartyLineEntity = 4;
    /// <summary>
    /// This is the AudioDirection stored on those entities.
    /// </summary>
    private const int DuplexDirection = 2;
    /// <summary>
    /// Pairs each cluster with the junctions of its member instances on the cluster's own audio
    /// network configuration. The fragment ends inside the WHERE, so callers append further
    /// conditions with AND.
    /// </summary>
    private const string MemberJunctionsOfCluster =
        "FROM IntrameshCluster c, IntrameshClusterMember m, AtherInstanceAudioNetworkConfiguration j " +
        "WHERE m.IntrameshClusterModelId = c.Id AND j.AtherInstanceModelId = m.AtherInstanceModelId " +
        "AND j.AudioNetworkConfigurationModelId = c.AudioNetworkConfigurationModelId";
    private const string Columns =
        "\"Id\", \"AtherInstanceAudioNetworkConfigurationModelId\", \"Enabled\", \"IntrameshClusterModelId\", " +
        "\"Label\", \"Page\", \"TranscriptionEnabled\", \"TranscriptionFileFormats\", \"TranscriptionHotwords\", " +
        "\"TranscriptionLanguage\", \"TranscriptionMinConfidence\", \"TranscriptionModelId\", " +
        "\"TranscriptionPartialResults\", \"TranscriptionRetentionDays\", \"TranscriptionSaveToDisk\", \"Uuid\"";

    /// <summary>
    /// The expression is evaluated per row in an UPDATE, so every line gets its own value. The
    /// SQLite form joins 4, 2, 2, 2 and 6 random bytes as hex, giving the 8-4-4-4-12 digit
    /// grouping.
    /// </summary>
    private static string NewGuid(SqlDialect dialect) => dialect switch
    {
        SqlDialect.SqlServer => "NEWID()",
        SqlDialect.MySql => "UUID()",
        _ => "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))",
    };

    /// <summary>SQLite has no ALTER path to change these columns, so this is the full table rebuild.</summary>
    public static (string Sql, bool IsTransactionalSuppressed)[] SqliteRebuild() =>
    [
        ("CREATE TABLE \"ef_temp_PartyLine\" (\"Id\" INTEGER NOT NULL CONSTRAINT \"PK_PartyLine\" PRIMARY KEY AUTOINCREMENT, \"AtherInstanceAudioNetworkConfigurationModelId\" INTEGER NULL, \"Enabled\" INTEGER NOT NULL, \"IntrameshClusterModelId\" INTEGER NULL, \"Label\" TEXT NOT NULL, \"Page\" TEXT NULL, \"TranscriptionEnabled\" INTEGER NOT NULL, \"TranscriptionFileFormats\" TEXT NOT NULL, \"TranscriptionHotwords\" TEXT NOT NULL, \"TranscriptionLanguage\" TEXT NOT NULL, \"TranscriptionMinConfidence\" REAL NOT NULL, \"TranscriptionModelId\" TEXT NOT NULL, \"TranscriptionPartialResults\" INTEGER NOT NULL, \"TranscriptionRetentionDays\" INTEGER NOT NULL, \"TranscriptionSaveToDisk\" INTEGER NOT NULL, \"Uuid\" TEXT NOT NULL, CONSTRAINT \"FK_PartyLine_IntrameshCluster_IntrameshClusterModelId\" FOREIGN KEY (\"IntrameshClusterModelId\") REFERENCES \"IntrameshCluster\" (\"Id\") ON DELETE RESTRICT)", false),
        // The junction is stale once a row belongs to a cluster, so the
        // copy never carries it across for those rows.
        ("INSERT INTO \"ef_temp_PartyLine\" (\"Id\", \"AtherInstanceAudioNetworkConfigurationModelId\", \"Enabled\", \"IntrameshClusterModelId\", \"Label\", \"Page\", \"TranscriptionEnabled\", \"TranscriptionFileFormats\", \"TranscriptionHotwords\", \"TranscriptionLanguage\", \"TranscriptionMinConfidence\", \"TranscriptionModelId\", \"TranscriptionPartialResults\", \"TranscriptionRetentionDays\", \"TranscriptionSaveToDisk\", \"Uuid\") SELECT \"Id\", CASE WHEN \"IntrameshClusterModelId\" IS NULL THEN \"AtherInstanceAudioNetworkConfigurationModelId\" END, \"Enabled\", \"IntrameshClusterModelId\", \"Label\", \"Page\", \"TranscriptionEnabled\", \"TranscriptionFileFormats\", \"TranscriptionHotwords\", \"TranscriptionLanguage\", \"TranscriptionMinConfidence\", \"TranscriptionModelId\", \"TranscriptionPartialResults\", \"TranscriptionRetentionDays\", \"TranscriptionSaveToDisk\", \"Uuid\" FROM \"PartyLine\"", false),
        ("PRAGMA foreign_keys = 0", true),
        ("DROP TABLE \"PartyLine\"", false),
        ("ALTER TABLE \"ef_temp_PartyLine\" RENAME TO \"PartyLine\"", false),
        ("PRAGMA foreign_keys = 1", true),
    ];

    /// <summary>
    /// Order matters here. Cluster ownership is read from the junction, so the junction may only be
    /// cleared afterwards, and the member insert finds lines by their cluster. On SQLite these
    /// statements run before SqliteRebuild, whose new table has no IntrameshGlobal column.
    /// </summary>
    public static string[] Up(SqlDialect dialect)
    {
        // Every existing line gets a fresh Uuid. A global line whose junction sits in no cluster
        // gets NULL from the subquery and keeps its junction. Example: junction 7 in clusters 3
        // and 5 gives cluster 3.
        var sql = new List<string>
        {
            "UPDATE PartyLine SET Uuid = " + NewGuid(dialect),
            // MIN(Id): one owner each, the lowest-id cluster the junction
            // belongs to.
            "UPDATE PartyLine SET IntrameshClusterModelId = (SELECT MIN(c.Id) " + MemberJunctionsOfCluster + " AND j.Id = PartyLine.AtherInstanceAudioNetworkConfigurationModelId) WHERE IntrameshGlobal = 1",
        };
        // SQLite drops the junction of cluster rows in its table rebuild.
        if (dialect != SqlDialect.Sqlite)
            sql.Add("UPDATE PartyLine SET AtherInstanceAudioNetworkConfigurationModelId = NULL WHERE IntrameshClusterModelId IS NOT NULL");
        sql.AddRange(Members());
        return [.. sql];
    }

    /// <summary>
    /// The insert must come before the update. The other way round, the listen side would already
    /// be cleared and nothing would be copied. Associations where either entity has a NULL junction
    /// compare as unknown under &lt;&gt; and are left whole.
    /// </summary>
    private static string[] Members() =>
    [
        // An association whose talk and listen entities sit on different
        // junctions gets its listen side copied into a listen-only row...
        $"INSERT INTO PartyLineChannelAssociation (PartyLineModelId, TalkAudioEntityModelId, ListenAudioEntityModelId, ListenDbLevel) SELECT a.PartyLineModelId, NULL, a.ListenAudioEntityModelId, a.ListenDbLevel FROM PartyLineChannelAssociation a, AudioEntity t, AudioEntity l WHERE t.Id = a.TalkAudioEntityModelId AND l.Id = a.ListenAudioEntityModelId AND t.AtherInstanceAudioNetworkConfigurationModelId <> l.AtherInstanceAudioNetworkConfigurationModelId",
        // ...and the original row keeps only its talk side.
        "UPDATE PartyLineChannelAssociation SET ListenAudioEntityModelId = NULL, ListenDbLevel = NULL WHERE TalkAudioEntityModelId IS NOT NULL AND ListenAudioEntityModelId IS NOT NULL AND (SELECT t.AtherInstanceAudioNetworkConfigurationModelId FROM AudioEntity t WHERE t.Id = PartyLineChannelAssociation.TalkAudioEntityModelId) <> (SELECT l.AtherInstanceAudioNetworkConfigurationModelId FROM AudioEntity l WHERE l.Id = PartyLineChannelAssociation.ListenAudioEntityModelId)",
        // Each member junction of a line's cluster gets one party-line
        // entity for it; the NOT EXISTS keeps a rerun from adding
        // duplicates.
        "INSERT INTO AudioEntity (AtherInstanceAudioNetworkConfigurationModelId, Label, EntityType, SessionId, ChannelIndex, AudioDirection) "
            + $"SELECT j.Id, p.Label, {PartyLineEntity}, p.Id, 0, {DuplexDirection} "
            + "FROM PartyLine p, IntrameshCluster c, IntrameshClusterMember m, AtherInstanceAudioNetworkConfiguration j "
            + $"WHERE p.IntrameshClusterModelId = c.Id AND m.IntrameshClusterModelId = c.Id AND j.AtherInstanceModelId = m.AtherInstanceModelId AND j.AudioNetworkConfigurationModelId = c.AudioNetworkConfigurationModelId AND NOT EXISTS (SELECT 1 FROM AudioEntity e WHERE e.AtherInstanceAudioNetworkConfigurationModelId = j.Id "
            + $"AND e.EntityType = {PartyLineEntity} AND e.SessionId = p.Id)",
    ];

    /// <summary>
    /// Only cluster-owned lines are touched. Example: a line whose first association has no talk
    /// entity and a listen entity on junction 9 gets junction 9. A line with no associations takes
    /// the lowest member junction, and a line with neither gets 0.
    /// </summary>
    public static string[] Down(SqlDialect dialect) =>
    [
        // MIN(Id) breaks ties: the junction of the line's first
        // association, else the lowest member junction of its cluster.
        "UPDATE PartyLine SET IntrameshGlobal = 1, "
            + "AtherInstanceAudioNetworkConfigurationModelId = COALESCE("
            + "(SELECT e.AtherInstanceAudioNetworkConfigurationModelId FROM PartyLineChannelAssociation a, AudioEntity e WHERE a.Id = (SELECT MIN(f.Id) FROM PartyLineChannelAssociation f WHERE f.PartyLineModelId = PartyLine.Id) AND e.Id = COALESCE(a.TalkAudioEntityModelId, a.ListenAudioEntityModelId)), "
            + "(SELECT MIN(j.Id) " + MemberJunctionsOfCluster + " AND c.Id = PartyLine.IntrameshClusterModelId), 0) "
            + "WHERE IntrameshClusterModelId IS NOT NULL",
    ];
}
