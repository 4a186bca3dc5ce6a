using ValbeLia.Data;
using ValbeLia.Models;
using ValbeLia.WebServer;

namespace ValbeLia.Security;

/// <summary>
/// How far a panel principal's grants reach into a section, the levels at one partition,
/// one instance and one configuration, and which tags deny or cap them.
///
/// - The highest level any applicable grant gives wins.
/// - Members of an administrator group have every level everywhere.
/// - Security tags reduce a level: a matching deny rule removes access, send rules cap
///   it at the highest level the principal's own send rules give.
/// </summary>
public sealed class AdminAuthorizationService
{
    private readonly AdminPolicySnapshot _policy;

    public AdminAuthorizationService(AdminPolicySnapshot policy) => _policy = policy;

    public AdminPolicySnapshot Policy => _policy;

    /// <summary>
    /// Null gives false. Membership in any one administrator group is enough.
    /// </summary>
    public bool IsAdministrator(AdminPrincipal principal)
        => principal is not null && principal.GroupIds.Any(_policy.AdministratorGroups.Contains);

    /// <summary>
    /// The level a principal's groups give a section: the highest level any of its
    /// groups' permissions gives.
    /// </summary>
    public AccessLevels BaseLevel(AdminPrincipal principal, string section)
    {
        var level = AccessLevels.None;
        foreach (var group in principal.GroupIds) {
            if (_policy.GroupPermissions.TryGetValue(group, out var permissions)
                && permissions.TryGetValue(section, out var given) && given > level) {
                level = given;
            }
        }
        return level;
    }

    private IEnumerable<AdminGrant> GrantsOf(AdminPrincipal principal, IEnumerable<AdminGrant> grants)
        => grants.Where(g => principal.Matches(g.Kind, g.PrincipalId));

    /// <summary> An overriding grant gives the level it names for the section, or none;
    /// any other grant gives the level the principal's groups have. </summary>
    private AccessLevels GrantLevel(AdminPrincipal principal, AdminGrant grant, string section)
    {
        return grant.Override
            ? grant.Permissions.TryGetValue(section, out var level) ? level : AccessLevels.None
            : BaseLevel(principal, section);
    }

    /// <summary>The partitions a principal sees.</summary>
    public IReadOnlySet<long> VisiblePartitions(AdminPrincipal principal)
    {
        if (principal is null) return new HashSet<long>();
        if (IsAdministrator(principal)) return _policy.PartitionIds.ToHashSet();

        // Any grant on a partition makes it visible, even an override grant that gives None for
        // every section.
        var visible = GrantsOf(principal, _policy.PartitionGrants).Select(g => g.TargetId).ToHashSet();

        // While partitions are not shown, the default partition is visible to everyone.
        if (!_policy.PartitionsShown) visible.Add(_policy.DefaultPartitionId);
        // Drops grant targets and the default id that are not among the policy's partitions.
        visible.IntersectWith(_policy.PartitionIds);
        return visible;
    }

    /// <summary>The level a principal has in one partition.</summary>
    public AccessLevels PartitionLevel(AdminPrincipal principal, long partitionId, string section)
    {
        if (principal is null) return AccessLevels.None;
        if (IsAdministrator(principal)) return AccessLevels.Write;

        var grants = GrantsOf(principal, _policy.PartitionGrants).Where(g => g.TargetId == partitionId).ToList();
        if (grants.Count == 0) {
            // No named grant: only the default partition, while partitions are not shown,
            // carries the group's defaults.
            return _policy.PartitionsShown || partitionId != _policy.DefaultPartitionId
                ? AccessLevels.None
                : BaseLevel(principal, section);
        }
        // With several grants on one partition the highest wins. For example, an override giving
        // View plus a plain grant where the groups give Edit yields Edit.
        return grants.Max(g => GrantLevel(principal, g, section));
    }

    /// <summary>
    /// The highest level from every partition the instance is in and from the principal's
    /// grants on the instance itself, capped by the instance's tags.
    /// </summary>
    public AccessLevels InstanceLevel(AdminPrincipal principal, long instanceId, string section)
    {
        if (principal is null) return AccessLevels.None;
        if (IsAdministrator(principal)) return AccessLevels.Write;

        var level = AccessLevels.None;
        // Partition tags are not applied here; only the instance's own tags cap the result, after
        // the best level is found.
        var partitions = PartitionsOfInstance(instanceId);
        foreach (var partition in partitions) {
            var granted = PartitionLevel(principal, partition, section);
            if (granted > level) level = granted;
        }
        foreach (var grant in GrantsOf(principal, _policy.InstanceGrants).Where(g => g.TargetId == instanceId)) {
            var granted = GrantLevel(principal, grant, section);
            if (granted > level) level = granted;
        }
        return Capped(principal, TagEntityTypes.Instance, instanceId.ToString(), level);
    }

    /// <summary>The partitions an instance is in. An instance without an entry is in the
    /// default partition while partitions are not shown, otherwise in none.</summary>
    public IReadOnlySet<long> PartitionsOfInstance(long instanceId)
    {
        return _policy.InstancePartitions.TryGetValue(instanceId, out var folders)
            ? folders
            : !_policy.PartitionsShown ? new HashSet<long> { _policy.DefaultPartitionId } : new HashSet<long>();
    }

    /// <summary>Whether a principal may see an instance: not denied by its tags, and in a
    /// visible partition or granted directly.</summary>
    public bool CanSeeInstance(AdminPrincipal principal, long instanceId)
    {
        if (principal is null) return false;
        if (IsAdministrator(principal)) return true;
        // Checked first, so a deny overrides both a visible partition and a direct grant.
        if (TagDenied(principal, TagEntityTypes.Instance, instanceId.ToString())) return false;
        var visible = VisiblePartitions(principal);
        return PartitionsOfInstance(instanceId).Any(visible.Contains)
            || GrantsOf(principal, _policy.InstanceGrants).Any(g => g.TargetId == instanceId);
    }

    /// <summary>The level for one configuration: that of the partition it is in, capped
    /// by the partition's and the configuration's own tags.</summary>
    public AccessLevels ConfigurationLevel(AdminPrincipal principal, long configurationId, string section)
    {
        if (principal is null) return AccessLevels.None;
        if (IsAdministrator(principal)) return AccessLevels.Write;

        // A configuration without an entry falls into the default partition even while partitions
        // are shown, unlike an instance.
        var partitionId = _policy.ConfigurationPartition.TryGetValue(configurationId, out var folder)
            ? folder : _policy.DefaultPartitionId;
        var level = PartitionLevel(principal, partitionId, section);
        // Each cap only lowers the level, so applying partition and configuration tags in either
        // order gives the same result.
        level = Capped(principal, TagEntityTypes.Partition, partitionId.ToString(), level);
        return Capped(principal, TagEntityTypes.Configuration, configurationId.ToString(), level);
    }

    /// <summary>The highest level a principal has in a section anywhere: its group
    /// defaults and every partition or instance grant. Used where the object itself is
    /// not known.</summary>
    public AccessLevels SectionLevelAnywhere(AdminPrincipal principal, string section)
    {
        if (principal is null) return AccessLevels.None;
        if (IsAdministrator(principal)) return AccessLevels.Write;

        var level = BaseLevel(principal, section);
        // No tags are applied, because no entity is known. The result can exceed the level on any
        // single tagged object.
        foreach (var grant in GrantsOf(principal, _policy.PartitionGrants).Concat(GrantsOf(principal, _policy.InstanceGrants))) {
            var given = GrantLevel(principal, grant, section);
            if (given > level) level = given;
        }
        return level;
    }

    public Dictionary<string, AccessLevels> EffectivePermissions(AdminPrincipal principal)
        => AuthorizationPolicies.Policies.ToDictionary(s => s, s => SectionLevelAnywhere(principal, s), StringComparer.OrdinalIgnoreCase);

    /// <summary>Whether the tags on an entity reduce this principal to nothing.</summary>
    public bool TagDenied(AdminPrincipal principal, string entityType, string entityKey)
        => Capped(principal, entityType, entityKey, AccessLevels.Write) is AccessLevels.None;

    /// <summary> Reduces a level by the security tags on an entity. Administrators are
    /// not reduced. </summary>
    public AccessLevels Capped(AdminPrincipal principal, string entityType, string entityKey, AccessLevels level)
    {
        // None stays None, and administrators skip tags altogether.
        if (level is AccessLevels.None || IsAdministrator(principal)) return level;
        // The type is normalized but the key is used as given. Callers pass the id's decimal
        // string.
        if (!_policy.SecurityTagsByEntity.TryGetValue((TagEntityTypes.Normalize(entityType), entityKey), out var tagIds))
            return level;

        foreach (var tagId in tagIds) {
            if (!_policy.SecurityTagRules.TryGetValue(tagId, out var rules)) continue;
            var mine = rules.Where(r => principal.Matches(r.Kind, r.PrincipalId)).ToList();
            // A matching deny rule ends the check at once, whatever the other tags give.
            if (mine.Any(r => r.Effect is TagRuleEffect.Deny)) return AccessLevels.None;
            // A tag that has any send rule caps everyone, not only the principals it names. The
            // cap is the highest level among the principal's own send rules, or None if it has
            // none. Example: send rules give View to group A and Edit to user B; a member of A
            // alone is capped at View.
            var send = rules.Where(r => r.Effect is TagRuleEffect.Allow).ToList();
            if (send.Count > 0) {
                var restricted = mine.Where(r => r.Effect is TagRuleEffect.Allow).Select(r => r.Level).DefaultIfEmpty(AccessLevels.None).Max();
                if (restricted < level) level = restricted;
                if (level is AccessLevels.None) return level;
            }
        }
        return level;
    }
}
