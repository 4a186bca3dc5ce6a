/*
 * Serves the tag endpoints: autocomplete suggestions, reading and replacing the tags of records of
 * one type, and administrator upkeep of the tag catalogue with its per-principal rules. Each
 * request builds an access scope from the shared context. Non-administrators are checked against a
 * section right chosen by SectionFor from the record type, and then against a per-record level.
 * Catalogue writes go through ApplyAsync, which saves the tag, then promotes or demotes it,
 * replaces its rules and invalidates the policy cache. Create and update answer by rebuilding the
 * catalogue with GetTags, so the response shows the saved state.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.Services;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// The tag catalogue and per-record assignments (§23). Reads follow the caller's own rights;
    /// writes change a record's tags or, for administrators, the catalogue itself.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class TagController : ControllerBase
    {
        /// <summary>
        /// One context for every action and for ApplyAsync, which may call SaveChangesAsync more
        /// than once in a single request.
        /// </summary>
        private readonly AppDbContext db;

        public TagController(AppDbContext context)
        {
            db = context;
        }

        /// <summary>The design section whose right applies to tags on this record type.</summary>
        public static string SectionFor(string entityType)
        {
            // The type is normalized first, so aliases map to the same section. Any type not
            // listed, unknown ones included, falls to "AudioNetworkConfigurations". For example,
            // "AdminApiKey" gives "UserSettings".
            return TagEntityTypes.Normalize(entityType) switch
            {
                "Partition" or TagEntityTypes.Instance => "AtherInstances",
                "PanelUser" or "AdminUser" or "AdminGroup"
                    or "AdminApiKey" or "DirectoryServer"
                    or "GrpcCredential" or "CertificateAuthority" => "UserSettings",
                "LicenseProfile" => "SystemSettings",
                _ => "AudioNetworkConfigurations",
            };
        }

        // ------------------------------------------------------------------
        // Suggestions, for whoever is building a tag list
        // ------------------------------------------------------------------

        /// <summary>Names matching what's been typed, for the autocomplete.</summary>
        [Authorize]
        [HttpGet]
        public async Task<ActionResult<List<TagSuggestionDto>>> Suggest([FromQuery] string? q, CancellationToken ct)
        {
            IAccessScope scope = this.Access(db);
            AdminAuthorizationService service = await scope.ServiceAsync(ct);
            AdminPrincipal? principal = scope.Principal;
            bool admin = scope.IsAdministrator;

            // Suggestions are restricted to records the caller can already see.
            IReadOnlySet<long> visiblePartitions = await scope.VisiblePartitionIdsAsync(ct);
            IReadOnlySet<long> visibleInstances = await scope.VisibleInstanceIdsAsync(ct);
            // The lambda decides, for a record type and key, whether that tagged record may count.
            // It is synchronous, so it relies on the visible sets and the service loaded above.
            var rows = await EntityTagService.SuggestAsync(db, q, admin, (type, key) =>
            {
                if (admin) return true;
                // A tag denial is checked before visibility by type, so a deny wins even for a
                // record the caller can see.
                if (principal is not null && service.TagDenied(principal, type, key)) return false;
                switch (TagEntityTypes.Normalize(type))
                {
                    case "Partition":
                        // A key that doesn't parse as a number is treated as not visible.
                        return long.TryParse(key, out long pid) && visiblePartitions.Contains(pid);
                    case TagEntityTypes.Instance:
                        return long.TryParse(key, out long iid) && visibleInstances.Contains(iid);
                    case "AudioNetworkConfiguration":
                        // A configuration is visible only through its partition. A configuration
                        // id missing from the policy map gives false.
                        return long.TryParse(key, out long cid) && service.Policy.ConfigurationPartition.TryGetValue(cid, out long partition) && visiblePartitions.Contains(partition);
                    default:
                        // With no principal, other types are let through.
                        if (principal is null) return true;
                        // Other types depend on the caller holding at least Read on the type's
                        // section anywhere.
                        var tagSecLevel = service.SectionLevelAnywhere(principal, SectionFor(type));
                        return tagSecLevel >= AccessLevels.Read;
                }
            }, ct);
            // The tuple items become the name, the security flag and the colour, in that order.
            return rows.Select(r => new TagSuggestionDto { Name = r.Item1, IsSecurity = r.Item2, Color = r.Item3 }).ToList();
        }

        // ------------------------------------------------------------------
        // One record's tags
        // ------------------------------------------------------------------

        [Authorize]
        [HttpGet("{entityType}")]
        public async Task<ActionResult<Dictionary<string, List<string>>>> GetEntityTags(
            string entityType, [FromQuery] List<string> keys, CancellationToken ct)
        {
            // An unknown type is rejected before any access lookup.
            if (!TagEntityTypes.IsValid(entityType)) return BadRequest("Unknown record type.");
            IAccessScope scope = this.Access(db);
            AdminAuthorizationService service = await scope.ServiceAsync(ct);
            AccessLevels level = service.SectionLevelAnywhere(scope.Principal, SectionFor(entityType));
            // Forbid applies only to a principal with a user id that lacks Read on the section. A
            // null principal, or one without a UserId, skips this gate and is filtered record by
            // record below.
            if (!scope.IsAdministrator && scope.Principal is not null && scope.Principal.UserId.HasValue && (level < AccessLevels.Read))
                return Forbid();

            // At most 1000 keys are considered; any further keys are dropped without an error.
            IEnumerable<string> requested = keys.Take(1000);
            if (!scope.IsAdministrator)
            {
                // Only the records the caller can see on their own.
                AccessLevels section = scope.Principal is null ? AccessLevels.Write : level;
                // A null principal passes Write as the section argument instead of a looked-up
                // level.
                var visible = new List<string>();
                foreach (string key in requested)
                {
                    // One awaited level check runs per key, one after another, so up to 1000
                    // lookups.
                    if (await scope.EntityLevelAsync(entityType, key, section, ct) >= AccessLevels.Read)
                        visible.Add(key);
                }
                requested = visible;
            }

            // Non-administrators reach this call with only the keys that passed the check above.
            return await EntityTagService.TagsForAsync(db, entityType, requested, scope.IsAdministrator, ct);
        }

        /// <summary>Replace a record's own tags. Needs Manage of that record (§23).</summary>
        [Authorize]
        [HttpPut("{entityType}/{entityKey}")]
        public async Task<ActionResult<EntityTagsDto>> SetEntityTags(
            string entityType, string entityKey, [FromBody] EntityTagsDto dto, CancellationToken ct)
        {
            if (!TagEntityTypes.IsValid(entityType)) return BadRequest("Unknown record type.");
            IAccessScope scope = this.Access(db);
            if (!scope.IsAdministrator)
            {
                AdminAuthorizationService service = await scope.ServiceAsync(ct);
                AdminPrincipal? principal = scope.Principal;
                // The section level is derived the same way as in GetEntityTags, but the record
                // itself must reach Write, not Read.
                AccessLevels section = principal is null ? AccessLevels.Write : service.SectionLevelAnywhere(principal, SectionFor(entityType));
                AccessLevels level = await scope.EntityLevelAsync(entityType, entityKey, section, ct);
                if (level < AccessLevels.Write) return Forbid();
            }

            try
            {
                // A TagException becomes a 400 carrying its message. Any other exception
                // propagates.
                var saved = await EntityTagService.SetAsync(db, entityType, entityKey, dto.Tags, scope.IsAdministrator, ct);
                return new EntityTagsDto { Tags = saved };
            }
            catch (TagException ex) { return BadRequest(ex.Message); }
        }

        // ------------------------------------------------------------------
        // The catalogue (administrators)
        // ------------------------------------------------------------------

        [Authorize(Policy = "Administrators")]
        [HttpGet]
        public async Task<ActionResult<List<TagDto>>> GetTags(CancellationToken ct)
        {
            // Security tags come first, then the rest by name.
            var tags = await db.Tag.AsNoTracking().OrderByDescending(t => t.IsSecurity).ThenBy(t => t.Name).ToListAsync(ct);
            // Counts are grouped in the database. A tag with no assignments has no group and shows
            // 0 below.
            var usage = await db.EntityTag.AsNoTracking().GroupBy(e => e.TagId).Select(g => new { g.Key, Count = g.Count() }).ToListAsync(ct);
            var rules = await db.TagRule.AsNoTracking().ToListAsync(ct);
            // Names are keyed by (kind, id). A rule whose principal isn't found is shown as "#"
            // plus its id, e.g. "#7".
            var names = await AdminAccessController.PrincipalNamesAsync(db, ct);
            return tags.Select(t => new TagDto
            {
                Id = t.Id!.Value,
                Name = t.Name,
                IsSecurity = t.IsSecurity,
                Color = t.Color,
                Description = t.Description,
                UsageCount = usage.FirstOrDefault(u => u.Key == t.Id)?.Count ?? 0,
                Rules = rules.Where(r => r.TagId == t.Id).Select(r => new TagRuleDto
                {
                    Id = r.Id!.Value,
                    PrincipalKind = r.PrincipalKind,
                    PrincipalId = r.PrincipalId,
                    PrincipalName = names.GetValueOrDefault((r.PrincipalKind, r.PrincipalId)) ?? $"#{r.PrincipalId}",
                    Effect = r.Effect,
                    AccessLevel = r.AccessLevel,
                }).ToList(),
            }).ToList();
        }

        [Authorize(Policy = "Administrators")]
        [HttpPost]
        public async Task<ActionResult<TagDto>> CreateTag([FromBody] TagSaveDto dto, CancellationToken ct)
        {
            // Works as an upsert on the normalized name: posting a name that matches an existing
            // tag updates that tag instead of adding a duplicate.
            string normalized = EntityTagService.Normalize(dto.Name ?? "");
            TagModel? existing = await db.Tag.FirstOrDefaultAsync(t => t.NormalizedName == normalized, ct);
            bool created = existing is null;
            // A new placeholder entity is tracked with an empty name and a null Id; ApplyAsync
            // fills it in and saving assigns the Id.
            existing ??= db.Tag.Add(new TagModel { Id = null, Name = "" }).Entity;

            string? error = await ApplyAsync(existing, dto, ct);
            if (error is not null)
            {
                // ApplyAsync returns errors before any save, so removing the placeholder keeps a
                // later save from inserting it.
                if (created) db.Tag.Remove(existing);
                return BadRequest(error);
            }
            // The whole catalogue is rebuilt only to return this one entry, found by the Id the
            // save produced.
            return (await GetTags(ct)).Value!.First(t => t.Id == existing.Id);
        }

        [Authorize(Policy = "Administrators")]
        [HttpPut("{id:long}")]
        public async Task<ActionResult<TagDto>> UpdateTag(long id, [FromBody] TagSaveDto dto, CancellationToken ct)
        {
            TagModel? tag = await db.Tag.FirstOrDefaultAsync(t => t.Id == id, ct);
            if (tag is null) return NotFound();
            string? error = await ApplyAsync(tag, dto, ct);
            if (error is not null) return BadRequest(error);
            return (await GetTags(ct)).Value!.First(t => t.Id == id);
        }

        /// <summary>
        /// Delete a tag. A security tag is demoted to an ordinary one and loses its rules
        /// rather than being deleted; an ordinary tag is removed outright.
        /// </summary>
        [Authorize(Policy = "Administrators")]
        [HttpDelete("{id:long}")]
        public async Task<IActionResult> DeleteTag(long id, CancellationToken ct)
        {
            TagModel? tag = await db.Tag.FirstOrDefaultAsync(t => t.Id == id, ct);
            if (tag is null) return NotFound();

            // A security tag is first saved as ordinary with its rules removed, and only then
            // handed to DemoteAsync.
            if (tag.IsSecurity)
            {
                tag.IsSecurity = false;
                db.TagRule.RemoveRange(db.TagRule.Where(r => r.TagId == id));
                await db.SaveChangesAsync(ct);
                await EntityTagService.DemoteAsync(db, tag, ct);
            }
            else
            {
                db.Tag.Remove(tag);
                await db.SaveChangesAsync(ct);
            }
            // The cache is invalidated on both branches, since either one changes what rules
            // apply.
            AdminPolicyCache.Invalidate();
            return NoContent();
        }

        /// <summary>
        /// Validate, apply and (for a newly-secured tag) promote. Returns an error to show, or
        /// <c>null</c> on success.
        /// </summary>
        private async Task<string?> ApplyAsync(TagModel tag, TagSaveDto dto, CancellationToken ct)
        {
            // The name is trimmed before the length check, so a name made only of spaces counts as
            // empty.
            string name = dto.Name?.Trim() ?? "";
            if (name.Length == 0 || name.Length > 100)
                return "Give the tag a name of at most 100 characters.";
            string normalized = EntityTagService.Normalize(name);
            // The tag itself is excluded from the duplicate check, so renaming it to another
            // spelling with the same normalized form succeeds.
            if (await db.Tag.AnyAsync(t => t.Id != tag.Id && t.NormalizedName == normalized, ct))
                return $"A tag named \"{name}\" already exists.";
            // The colour length is checked before trimming, so surrounding spaces count toward the
            // 20.
            if (dto.Color is { Length: > 20 }) return "Colours are at most 20 characters.";

            // A new tag (null Id) counts as not having been a security tag, so creating one as
            // security triggers promotion.
            bool wasSecurity = tag.Id is not null && tag.IsSecurity;
            tag.Name = name;
            tag.NormalizedName = normalized;
            tag.IsSecurity = dto.IsSecurity;
            tag.Color = string.IsNullOrWhiteSpace(dto.Color) ? null : dto.Color.Trim();
            tag.Description = string.IsNullOrWhiteSpace(dto.Description) ? null : dto.Description.Trim();

            // Saving here gives a new tag its Id before promotion and before rule rows reference
            // tag.Id.
            await db.SaveChangesAsync(ct);

            if (tag.IsSecurity && !wasSecurity) await EntityTagService.PromoteAsync(db, tag, ct);
            if (!tag.IsSecurity && wasSecurity) await EntityTagService.DemoteAsync(db, tag, ct);

            // Rules are always replaced as a whole. A tag that is not a security tag ends up with
            // none.
            db.TagRule.RemoveRange(db.TagRule.Where(r => r.TagId == tag.Id));
            if (tag.IsSecurity)
            {
                // When several rules name the same principal, only the first is kept.
                foreach (TagRuleDto rule in dto.Rules.DistinctBy(r => (r.PrincipalKind, r.PrincipalId)))
                    db.TagRule.Add(new TagRuleModel
                    {
                        Id = null,
                        TagId = tag.Id!.Value,
                        PrincipalKind = rule.PrincipalKind,
                        PrincipalId = rule.PrincipalId,
                        Effect = rule.Effect,
                        AccessLevel = rule.Effect == TagRuleEffect.Deny
                            ? AccessLevels.None
                            : rule.AccessLevel == AccessLevels.None ? AccessLevels.Read : rule.AccessLevel,
                    });
            }
            // The second save commits the rule changes, and the cache is cleared afterwards so
            // policy is reloaded.
            await db.SaveChangesAsync(ct);
            AdminPolicyCache.Invalidate();
            return null;
        }
    }
}
