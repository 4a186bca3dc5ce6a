/*
 * Rewrites configuration-scoped panel roles and panel user links as cluster-scoped rows, and
 * undoes that. Up pins each such role to its configuration's lowest cluster Id and then copies it
 * onto the other clusters. CopyPair then pairs each pinned original with its copies, so page, key
 * and target rows can follow. Links are expanded and their role assignments carried over before
 * the old assignments and links are deleted. Down removes the copies and keeps one link per
 * configuration and panel user.
 */
namespace ValbeLia.MigrationSql;

/// <summary>
/// WebPanelRole and ConfigurationPanelUser: configuration-scoped rows are
/// expanded onto every cluster of their configuration. Copied roles are
/// matched to their originals by name, pages by name and position, and keys
/// by position and label.
/// </summary>
public static class PanelUserScopeSql
{
    private const string OldLink =
        "o.AtherInstanceAudioNetworkConfigurationModelId IS NULL " +
        "AND o.IntrameshClusterModelId IS NULL";
    private const string MirroringJunction =
        "EXISTS (SELECT 1 FROM RedundancyCluster rc WHERE " +
        "rc.AudioNetworkConfigurationModelId = j.AudioNetworkConfigurationModelId AND " +
        "(rc.StandbyInstanceId = j.AtherInstanceModelId OR rc.WitnessInstanceId = j.AtherInstanceModelId))";
    private const string ClusteredJunction =
        "EXISTS (SELECT 1 FROM IntrameshClusterMember m, IntrameshCluster c WHERE " +
        "m.IntrameshClusterModelId = c.Id AND c.AudioNetworkConfigurationModelId = j.AudioNetworkConfigurationModelId AND " +
        "m.AtherInstanceModelId = j.AtherInstanceModelId)";
    /// <summary>
    /// Pairs a pinned original o with a copy n: neither has an instance link, o sits on its
    /// configuration's lowest cluster Id, and n sits on another cluster of the same configuration
    /// with the same name. With clusters 3 and 5 in configuration 7, a role named Ops on cluster 3
    /// pairs with the Ops row on cluster 5.
    /// </summary>
    private const string CopyPair =
        "o.AtherInstanceAudioNetworkConfigurationModelId IS NULL AND n.AtherInstanceAudioNetworkConfigurationModelId IS NULL AND " +
        "o.IntrameshClusterModelId = (SELECT MIN(c.Id) FROM IntrameshCluster c WHERE " +
        "c.AudioNetworkConfigurationModelId = o.AudioNetworkConfigurationModelId) AND n.IntrameshClusterModelId <> o.IntrameshClusterModelId AND " +
        "n.AudioNetworkConfigurationModelId = o.AudioNetworkConfigurationModelId AND n.Name = o.Name";

    /// <summary>
    /// Copies are found through c.Id &lt;&gt; r.IntrameshClusterModelId, so pinning must run first;
    /// a configuration without clusters leaves the cluster NULL and gets no copies. Pages are
    /// copied before keys, which find their new page by Position and Name, and keys before targets,
    /// which match on Position and Label. An instance-scoped role stays on an expanded link for
    /// that instance, or for a cluster holding it. A pinned role is swapped for the same-named role
    /// on the link's cluster; instance links have no cluster, so they take none. Assignments are
    /// deleted before their links.
    /// </summary>
    public static string[] Up() =>
    [
        // Pin configuration-scoped roles onto their configuration's first cluster.
        "UPDATE WebPanelRole SET IntrameshClusterModelId = " +
        "(SELECT MIN(c.Id) FROM IntrameshCluster c WHERE c.AudioNetworkConfigurationModelId = WebPanelRole.AudioNetworkConfigurationModelId) " +
        "WHERE AtherInstanceAudioNetworkConfigurationModelId IS NULL",
        // Copy each configuration-scoped role onto its configuration's other clusters.
        "INSERT INTO WebPanelRole (AudioNetworkConfigurationModelId, " +
        "AtherInstanceAudioNetworkConfigurationModelId, IntrameshClusterModelId, Name, IsAdmin, " +
        "AllowCameraShare, MaxVideoWindows, MaxVideoKbps, VideoSourcesJson, PanelEncryption) " +
        "SELECT r.AudioNetworkConfigurationModelId, NULL, c.Id, r.Name, r.IsAdmin, " +
        "r.AllowCameraShare, r.MaxVideoWindows, r.MaxVideoKbps, r.VideoSourcesJson, r.PanelEncryption " +
        "FROM WebPanelRole r, IntrameshCluster c " +
        "WHERE r.AtherInstanceAudioNetworkConfigurationModelId IS NULL AND r.IntrameshClusterModelId IS NOT NULL AND " +
        "c.AudioNetworkConfigurationModelId = r.AudioNetworkConfigurationModelId AND c.Id <> r.IntrameshClusterModelId",

        // The copied rows' children, through the original to copy pairing.
        "INSERT INTO WebPanelRolePartyLine (WebPanelRoleId, PartyLineModelId) " +
        "SELECT n.Id, x.PartyLineModelId " + CopiesOf("WebPanelRolePartyLine"),
        "INSERT INTO WebPanelDirectoryGroup (WebPanelRoleId, Source, GroupName) " +
        "SELECT n.Id, x.Source, x.GroupName " + CopiesOf("WebPanelDirectoryGroup"),
        "INSERT INTO WebPanelRolePage (WebPanelRoleId, Name, Position) " +
        "SELECT n.Id, x.Name, x.Position " + CopiesOf("WebPanelRolePage"),
        "INSERT INTO WebPanelRoleKey (WebPanelRoleId, WebPanelRolePageId, Position, Label, Tags, " +
        "AllowCallSignal, Priority, TextMessaging) " +
        "SELECT np.WebPanelRoleId, np.Id, k.Position, k.Label, k.Tags, k.AllowCallSignal, k.Priority, k.TextMessaging FROM " +
        "WebPanelRoleKey k, WebPanelRolePage op, WebPanelRolePage np, WebPanelRole o, WebPanelRole n WHERE " +
        "op.Id = k.WebPanelRolePageId AND o.Id = op.WebPanelRoleId AND " + CopyPair +
        " AND np.WebPanelRoleId = n.Id AND np.Position = op.Position AND np.Name = op.Name",
        "INSERT INTO WebPanelRoleKeyTarget (WebPanelRoleKeyId, Direction, Kind, PartyLineModelId, " +
        "PanelUserId, AudioEntityModelId) " +
        "SELECT nk.Id, t.Direction, t.Kind, t.PartyLineModelId, t.PanelUserId, t.AudioEntityModelId FROM " +
        "WebPanelRoleKeyTarget t, WebPanelRoleKey ok, WebPanelRolePage op, WebPanelRolePage np, WebPanelRoleKey nk, WebPanelRole o, WebPanelRole n WHERE " +
        "ok.Id = t.WebPanelRoleKeyId AND op.Id = ok.WebPanelRolePageId AND o.Id = op.WebPanelRoleId AND " + CopyPair +
        " AND np.WebPanelRoleId = n.Id AND np.Position = op.Position AND np.Name = op.Name AND " +
        "nk.WebPanelRolePageId = np.Id AND nk.Position = ok.Position AND nk.Label = ok.Label",

        // A configuration-wide panel user link is expanded into one link per
        // cluster of the configuration and one per instance link whose
        // instance sits in neither an intramesh cluster nor as standby or
        // witness of a redundancy cluster.
        "INSERT INTO ConfigurationPanelUser (AudioNetworkConfigurationModelId, PanelUserId, " +
        "AtherInstanceAudioNetworkConfigurationModelId, IntrameshClusterModelId) " +
        "SELECT o.AudioNetworkConfigurationModelId, o.PanelUserId, NULL, c.Id " +
        "FROM ConfigurationPanelUser o, IntrameshCluster c WHERE " +
        "o.AtherInstanceAudioNetworkConfigurationModelId IS NULL AND o.IntrameshClusterModelId IS NULL AND " +
        "c.AudioNetworkConfigurationModelId = o.AudioNetworkConfigurationModelId",
        "INSERT INTO ConfigurationPanelUser (AudioNetworkConfigurationModelId, PanelUserId, " +
        "AtherInstanceAudioNetworkConfigurationModelId, IntrameshClusterModelId) " +
        "SELECT o.AudioNetworkConfigurationModelId, o.PanelUserId, j.Id, NULL " +
        "FROM ConfigurationPanelUser o, AtherInstanceAudioNetworkConfiguration j WHERE " +
        "o.AtherInstanceAudioNetworkConfigurationModelId IS NULL AND o.IntrameshClusterModelId IS NULL AND " +
        "j.AudioNetworkConfigurationModelId = o.AudioNetworkConfigurationModelId AND NOT EXISTS (SELECT 1 FROM IntrameshClusterMember m, IntrameshCluster c WHERE " +
        "m.IntrameshClusterModelId = c.Id AND c.AudioNetworkConfigurationModelId = j.AudioNetworkConfigurationModelId AND " +
        "m.AtherInstanceModelId = j.AtherInstanceModelId) AND NOT EXISTS (SELECT 1 FROM RedundancyCluster rc WHERE " +
        "rc.AudioNetworkConfigurationModelId = j.AudioNetworkConfigurationModelId AND (rc.StandbyInstanceId = j.AtherInstanceModelId OR rc.WitnessInstanceId = j.AtherInstanceModelId))",

        // The roles of a configuration-wide link, onto its expanded links.
        "INSERT INTO WebPanelUserRole (ConfigurationPanelUserId, WebPanelRoleId, IsForced, IsDefault) " +
        "SELECT n.Id, r2.Id, a.IsForced, a.IsDefault FROM " +
        "WebPanelUserRole a, ConfigurationPanelUser o, ConfigurationPanelUser n, WebPanelRole r, WebPanelRole r2 WHERE " +
        "a.ConfigurationPanelUserId = o.Id AND o.AtherInstanceAudioNetworkConfigurationModelId IS NULL AND " +
        "o.IntrameshClusterModelId IS NULL AND n.AudioNetworkConfigurationModelId = o.AudioNetworkConfigurationModelId AND n.PanelUserId = o.PanelUserId AND " +
        "(n.AtherInstanceAudioNetworkConfigurationModelId IS NOT NULL OR n.IntrameshClusterModelId IS NOT NULL) AND " +
        "r.Id = a.WebPanelRoleId AND ((r.AtherInstanceAudioNetworkConfigurationModelId IS NOT NULL AND r2.Id = r.Id AND " +
        "(n.AtherInstanceAudioNetworkConfigurationModelId = r.AtherInstanceAudioNetworkConfigurationModelId OR " +
        "EXISTS (SELECT 1 FROM IntrameshClusterMember m, AtherInstanceAudioNetworkConfiguration rj WHERE " +
        "rj.Id = r.AtherInstanceAudioNetworkConfigurationModelId AND " +
        "m.IntrameshClusterModelId = n.IntrameshClusterModelId AND m.AtherInstanceModelId = rj.AtherInstanceModelId))) OR " +
        "(r.AtherInstanceAudioNetworkConfigurationModelId IS NULL AND r.IntrameshClusterModelId IS NOT NULL AND r2.AtherInstanceAudioNetworkConfigurationModelId IS NULL AND " +
        "r2.AudioNetworkConfigurationModelId = r.AudioNetworkConfigurationModelId AND r2.Name = r.Name AND " +
        "r2.IntrameshClusterModelId = n.IntrameshClusterModelId))",
        "DELETE FROM WebPanelUserRole WHERE ConfigurationPanelUserId IN " +
        "(SELECT o.Id FROM ConfigurationPanelUser o WHERE " +
        "o.AtherInstanceAudioNetworkConfigurationModelId IS NULL AND o.IntrameshClusterModelId IS NULL)",
        "DELETE FROM ConfigurationPanelUser WHERE " +
        "AtherInstanceAudioNetworkConfigurationModelId IS NULL AND IntrameshClusterModelId IS NULL"
    ];

    /// <summary>
    /// Completes a SELECT over the child table aliased x, whose WebPanelRoleId names the original,
    /// joined to each of its copies n; callers select n.Id in place of the original role Id.
    /// </summary>
    private static string CopiesOf(string table) =>
        "FROM " + table + " x, WebPanelRole o, WebPanelRole n WHERE x.WebPanelRoleId = o.Id AND " + CopyPair;

    /// <summary>
    /// The first delete removes every role without an instance link that is not on its
    /// configuration's lowest cluster Id, which is each copy Up made. Then only the lowest-Id link
    /// per configuration and panel user stays, and its siblings' assignments go first. The last
    /// delete reads those Ids through the derived table k because MySQL rejects a DELETE whose
    /// subquery reads the target table directly.
    /// </summary>
    public static string[] Down() =>
    [
        // Copied roles go first, together with their cascade children.
        "DELETE FROM WebPanelRole WHERE AtherInstanceAudioNetworkConfigurationModelId IS NULL AND " +
        "IntrameshClusterModelId IS NOT NULL AND " +
        "IntrameshClusterModelId <> (SELECT MIN(c.Id) FROM IntrameshCluster c WHERE " +
        "c.AudioNetworkConfigurationModelId = WebPanelRole.AudioNetworkConfigurationModelId)",
        // Only the first link per configuration and panel user is kept.
        "DELETE FROM WebPanelUserRole WHERE ConfigurationPanelUserId IN " +
        "(SELECT l.Id FROM ConfigurationPanelUser l WHERE l.Id <> (SELECT MIN(f.Id) FROM ConfigurationPanelUser f " +
        "WHERE f.AudioNetworkConfigurationModelId = l.AudioNetworkConfigurationModelId AND f.PanelUserId = l.PanelUserId))",
        "DELETE FROM ConfigurationPanelUser WHERE Id NOT IN " +
        "(SELECT k.Id FROM (SELECT MIN(f.Id) AS Id FROM ConfigurationPanelUser f GROUP BY f.AudioNetworkConfigurationModelId, f.PanelUserId) k)"
    ];
}
