/*
 * Admin-only HTTP endpoints list, create, reveal, revoke and delete API keys stored through the EF
 * Core context. Listing builds each key's view from several tables: group memberships and
 * partition grants filtered to principal kind ApiKey, group names and entity tags. Status is
 * derived from the revocation and expiry times. Create saves the key first so that its generated
 * Id can be used by the membership and grant rows in a second save. Create and DeleteItem clear
 * AdminPolicyCache after saving, and every change is audited through SystemEventMonitor when that
 * service is registered.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// API keys for programmatic access. A key gets the permissions of the groups it is a
    /// member of, optionally narrowed to certain partitions, and can expire.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    [Authorize(Policy = "Administrators")]
    public class AdminApiKeyController : ControllerBase
    {
        private AppDbContext _db;

        /// <summary>
        /// Create rejects any expiry more than this many days after the current time.
        /// </summary>
        public const int MaxDays = 3650;

        public AdminApiKeyController(AppDbContext context)
        {
            _db = context;
        }

        [HttpGet]
        public async Task<ActionResult<List<AdminApiKeyDto>>> GetItems(CancellationToken ct)
        {
            // Keys are loaded in full and then sorted in memory, newest CreatedAt first, and the
            // returned list keeps this order.
            var keys = (await _db.AdminApiKey.AsNoTracking().ToListAsync(ct))
                .OrderByDescending(k => k.CreatedAt)
                .ToList();

            // Memberships and grants for all API keys are loaded once here and matched to each key
            // in memory below, so there is no query per key.
            var members = await _db.AdminGroupMember.AsNoTracking()
                .Where(m => m.PrincipalKind == PrincipalKind.ApiKey).ToListAsync(ct);
            var grants = await _db.PartitionGrant.AsNoTracking()
                .Where(g => g.PrincipalKind == PrincipalKind.ApiKey).ToListAsync(ct);
            // This maps group Id to name. A membership whose group is absent from this map shows
            // its numeric id in place of a name.
            var groups = await _db.AdminGroup.AsNoTracking()
                .ToDictionaryAsync(g => g.Id!.Value, g => g.Name, ct);

            // Tags are keyed by the key Id as a string, which is the same form DeleteItem uses for
            // EntityKey.
            var tags = await EntityTagService.TagsForAsync(_db, "AdminApiKey", keys.Select(k => k.Id!.Value.ToString()), true, ct);
            var now = DateTimeOffset.UtcNow;

            return keys.Select(k =>
            {
                var groupIds = members.Where(m => m.PrincipalId == k.Id).Select(m => m.AdminGroupId).ToList();
                // MaskedKey exposes only the prefix, followed by twelve asterisks, and never the
                // secret. For status, revocation is checked before expiry, so a revoked key whose
                // expiry has passed shows "Revoked". An ExpiresAt exactly equal to now counts as
                // "Expired".
                return new AdminApiKeyDto
                {
                    Id = k.Id!.Value,
                    Name = k.Name,
                    Prefix = k.Prefix,
                    MaskedKey = "aak_" + k.Prefix + "." + new string('*', 12),
                    CreatedAt = k.CreatedAt,
                    CreatedBy = k.CreatedBy,
                    ExpiresAt = k.ExpiresAt,
                    LastUsedAt = k.LastUsedAt,
                    RevokedAt = k.RevokedAt,
                    // Computed, not stored, so the state cannot drift away from the clock.
                    Status = k.RevokedAt is not null ? "Revoked"
                        : k.ExpiresAt is { } e && e <= now ? "Expired"
                        : "Active",
                    GroupIds = groupIds,
                    GroupNames = groupIds.Select(g => groups.GetValueOrDefault(g) ?? g.ToString()).OrderBy(n => n).ToList(),
                    PartitionIds = grants.Where(g => g.PrincipalId == k.Id).Select(g => g.PartitionId)
                        .OrderBy(p => p).ToList(),
                    Tags = tags.GetValueOrDefault(k.Id!.Value.ToString()) ?? new List<string>(),
                };
            }).ToList();
        }

        [HttpPost]
        public async Task<ActionResult<AdminApiKeyCreatedDto>> Create([FromBody] AdminApiKeyCreateDto dto, CancellationToken ct)
        {
            // A null name becomes empty, and the name is trimmed before the length check, so a
            // name of only spaces is rejected.
            var name = dto.Name?.Trim() ?? string.Empty;
            if (name.Length == 0 || name.Length > 200)
            {
                return BadRequest("Give the key a name of at most 200 characters.");
            }

            // The expiry is optional, and null means the key never expires. Each bound is compared
            // against its own UtcNow reading.
            if (dto.ExpiresAt is { } exp && (exp <= DateTimeOffset.UtcNow || exp > DateTimeOffset.UtcNow.AddDays(MaxDays)))
            {
                return BadRequest($"Choose an expiry in the future and within {MaxDays} days.");
            }

            // Only the count is checked here. Ids that match no existing group are skipped below,
            // so a list of only unknown ids yields a key with no memberships.
            if (dto.GroupIds.Count == 0)
            {
                return BadRequest("Choose at least one group. The key gets the groups' permissions.");
            }

            // Only the prefix and the secret are stored. The full token goes back to the caller in
            // this response, and Reveal rebuilds it later with Format.
            var (prefix, secret, token) = AdminApiKeys.Generate();
            var key = new AdminApiKeyModel
            {
                Id = null,
                Name = name,
                Prefix = prefix,
                Secret = secret,
                CreatedBy = User.Identity?.Name,
                ExpiresAt = dto.ExpiresAt,
            };
            _db.AdminApiKey.Add(key);
            // This first save assigns key.Id, which the membership and grant rows below need as
            // their PrincipalId.
            await _db.SaveChangesAsync(ct);

            var existingGroups = await _db.AdminGroup.AsNoTracking()
                .Where(g => dto.GroupIds.Contains(g.Id!.Value)).Select(g => g.Id!.Value).ToListAsync(ct);
            foreach (var groupId in existingGroups)
            {
                _db.AdminGroupMember.Add(new AdminGroupMemberModel
                {
                    Id = null,
                    AdminGroupId = groupId,
                    PrincipalKind = PrincipalKind.ApiKey,
                    PrincipalId = key.Id!.Value,
                });
            }

            // Partition ids are filtered to existing partitions in the same way. An empty
            // PartitionIds list adds no grants, so the key is not narrowed to any partition.
            var existingPartitions = await _db.Partition.AsNoTracking()
                .Where(p => dto.PartitionIds.Contains(p.Id!.Value)).Select(p => p.Id!.Value).ToListAsync(ct);
            foreach (var partitionId in existingPartitions)
            {
                _db.PartitionGrant.Add(new PartitionGrantModel
                {
                    Id = null,
                    PartitionId = partitionId,
                    PrincipalKind = PrincipalKind.ApiKey,
                    PrincipalId = key.Id!.Value,
                });
            }

            await _db.SaveChangesAsync(ct);
            // The cache is cleared only after the memberships and grants are saved, so cached
            // policy reflects the new key.
            AdminPolicyCache.Invalidate();
            await Audit($"API key \"{name}\" created", ct);

            // GetItems is reused so that the returned view has the same mask, status, group names
            // and tags as the list.
            var created = (await GetItems(ct)).Value!.First(k => k.Id == key.Id);
            return new AdminApiKeyCreatedDto { Key = created, Token = token };
        }

        /// <summary>Shows the full token again. Audited, because it is the same credential.</summary>
        [HttpPost("{id:long}")]
        public async Task<ActionResult<SecretValueDto>> Reveal(long id, CancellationToken ct)
        {
            var key = await _db.AdminApiKey.AsNoTracking().FirstOrDefaultAsync(k => k.Id == id, ct);
            if (key is null) return NotFound();

            await Audit($"API key \"{key.Name}\" was shown", ct);
            // The token is rebuilt from the stored prefix and secret, so it is the same credential
            // each time it is shown.
            return new SecretValueDto { Value = AdminApiKeys.Format(key.Prefix, key.Secret) };
        }

        /// <summary>
        /// Deactivates a key without losing its history. Revoking an already revoked key
        /// keeps the original revocation time.
        /// </summary>
        [HttpPost("{id:long}")]
        public async Task<IActionResult> Revoke(long id, CancellationToken ct)
        {
            var key = await _db.AdminApiKey.FirstOrDefaultAsync(k => k.Id == id, ct);
            if (key is null) return NotFound();

            if (key.RevokedAt is null)
            {
                key.RevokedAt = DateTimeOffset.UtcNow;
            }
            // The save and the audit run even for a key that is already revoked, so each repeated
            // revoke logs its own event.
            await _db.SaveChangesAsync(ct);
            await Audit($"API key \"{key.Name}\" revoked", ct);
            return NoContent();
        }

        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteItem(long id, CancellationToken ct)
        {
            var key = await _db.AdminApiKey.FirstOrDefaultAsync(k => k.Id == id, ct);
            if (key is null) return NotFound();

            // Everything the key was granted goes with it.
            _db.AdminGroupMember.RemoveRange(_db.AdminGroupMember
                .Where(m => m.PrincipalKind == PrincipalKind.ApiKey && m.PrincipalId == id));
            _db.PartitionGrant.RemoveRange(_db.PartitionGrant
                .Where(g => g.PrincipalKind == PrincipalKind.ApiKey && g.PrincipalId == id));
            _db.InstanceGrant.RemoveRange(_db.InstanceGrant
                .Where(g => g.PrincipalKind == PrincipalKind.ApiKey && g.PrincipalId == id));
            _db.TagRule.RemoveRange(_db.TagRule
                .Where(r => r.PrincipalKind == PrincipalKind.ApiKey && r.PrincipalId == id));
            // Tag rows are matched by the string form of the id, as in GetItems.
            _db.EntityTag.RemoveRange(_db.EntityTag
                .Where(e => e.EntityType == "AdminApiKey" && e.EntityKey == id.ToString()));

            _db.AdminApiKey.Remove(key);
            // One save removes the key and all its dependent rows together.
            await _db.SaveChangesAsync(ct);
            AdminPolicyCache.Invalidate();
            await Audit($"API key \"{key.Name}\" deleted", ct);
            return NoContent();
        }

        /// <summary>
        /// Nothing is recorded when there is no HttpContext or no SystemEventMonitor is registered.
        /// Otherwise an Info event in the Configuration category is recorded, with the acting
        /// user's name as its detail.
        /// </summary>
        private async Task Audit(string title, CancellationToken ct)
        {
            var monitor = HttpContext?.RequestServices?.GetService<SystemEventMonitor>();
            if (monitor is not null)
            {
                await monitor.RecordAdminEvent(
                    SystemEventSeverity.Info, SystemEventCategory.Configuration, title,
                    "By " + User.Identity?.Name, ct);
            }
        }
    }
}
