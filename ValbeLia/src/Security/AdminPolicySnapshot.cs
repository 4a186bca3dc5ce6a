using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;
using System.Security.Claims;

namespace ValbeLia.Security
{
    /// <summary>
    /// The resolved identity behind a request — a user, an API key or a token that merely
    /// carries its groups as claims.
    /// </summary>
    public sealed record AdminPrincipal(long? UserId, long? ApiKeyId, IReadOnlySet<long> GroupIds, string Name)
    {
        public static AdminPrincipal? From(ClaimsPrincipal? user)
        {
            // Null for a missing or unauthenticated user.
            if (user?.Identity?.IsAuthenticated != true) return null;

            // A missing or non-numeric claim leaves the id null instead of failing.
            var userId = long.TryParse(user.FindFirst("quamenia:user")?.Value, out var u) ? u : (long?)null;
            var apiKeyId = long.TryParse(user.FindFirst("quamenia:apikey")?.Value, out var k) ? k : (long?)null;

            // Non-numeric group claims are dropped without error, and duplicates collapse into
            // one.
            var groups = user.FindAll("quamenia:group")
                .Select(c => long.TryParse(c.Value, out var g) ? g : (long?)null)
                .Where(g => g is not null)
                .Select(g => g!.Value)
                .ToHashSet();

            // Name is empty when the identity carries none.
            return new AdminPrincipal(userId, apiKeyId, groups, user.Identity.Name ?? string.Empty);
        }

        /// <summary>
        /// A user or API key matches by its own id; any other kind matches through GroupIds.
        /// </summary>
        public bool Matches(PrincipalKind kind, long id) => kind switch
        {
            PrincipalKind.User => UserId == id,
            PrincipalKind.ApiKey => ApiKeyId == id,
            _ => GroupIds.Contains(id),
        };
    }

    /// <summary>
    /// Permissions is keyed by section name.
    /// </summary>
    public sealed record AdminGrant(long TargetId, PrincipalKind Kind, long PrincipalId, bool Override, IReadOnlyDictionary<string, AccessLevels> Permissions);

    public sealed record AdminTagRule(PrincipalKind Kind, long PrincipalId, TagRuleEffect Effect, AccessLevels Level);

    /// <summary>
    /// Everything A(S, U, l, p, e) is allowed to depend on.
    /// </summary>
    public sealed class AdminPolicySnapshot
    {
        /// <summary>permission grid per group: section → level(A, Permission(section)).</summary>
        public required IReadOnlyDictionary<long, IReadOnlyDictionary<string, AccessLevels>> GroupPermissions { get; init; }

        public required IReadOnlySet<long> AdministratorGroups { get; init; }

        public required IReadOnlyList<AdminGrant> PartitionGrants { get; init; }
        public required IReadOnlyList<AdminGrant> InstanceGrants { get; init; }

        /// <summary>level term rows: security tag → rules.</summary>
        public required IReadOnlyDictionary<long, IReadOnlyList<AdminTagRule>> SecurityTagRules { get; init; }

        /// <summary>Security tags per (EntityType, EntityKey).</summary>
        public required IReadOnlyDictionary<(string EntityType, string EntityKey), IReadOnlyList<long>> SecurityTagsByEntity { get; init; }

        public required IReadOnlyList<long> PartitionIds { get; init; }

        public required long DefaultPartitionId { get; init; }

        public required bool PartitionsShown { get; init; }

        public required IReadOnlyDictionary<long, IReadOnlySet<long>> InstancePartitions { get; init; }

        public required IReadOnlyDictionary<long, long> ConfigurationPartition { get; init; }

        public required IReadOnlyDictionary<(PrincipalKind Kind, long Id), IReadOnlySet<long>> Memberships { get; init; }

        public required IReadOnlyList<(long? DirectoryServerId, string ExternalGroup, long LocalAccessGroupId)> DirectoryMappings { get; init; }

        public required IReadOnlyDictionary<long, string> GroupNames { get; init; }

        public required IReadOnlySet<long> DisabledUsers { get; init; }

        public IReadOnlySet<long> GroupsFor(PrincipalKind kind, long id, long? directoryServerId, IEnumerable<string> externalGroups)
        {
            // Copied so adding mapped groups never changes the snapshot's own sets; empty when the
            // principal has no direct memberships.
            var groups = Memberships.TryGetValue((kind, id), out var direct) ? direct.ToHashSet() : [];

            // External group names match regardless of case.
            var external = externalGroups.ToHashSet(StringComparer.OrdinalIgnoreCase);
            // A mapping with no DirectoryServerId applies to every server; one with a server id
            // applies only to that server. For example, a mapping for server 5 is skipped when
            // directoryServerId is 7 or null.
            foreach (var mapping in DirectoryMappings)
                if (mapping.DirectoryServerId is { } scope && scope != directoryServerId) continue;
                else if (external.Contains(mapping.ExternalGroup))
                    groups.Add(mapping.LocalAccessGroupId);

            // Only groups that still exist reach the result.
            groups.IntersectWith(GroupNames.Keys);
            // The result is a new set that the caller may modify.
            return groups;
        }
    }
}
