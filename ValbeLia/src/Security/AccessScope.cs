/*
 * Decides, per HTTP request, which partitions, instances, configurations and entities the caller
 * may see or write. AccessScope reads the user from the current HttpContext. Administrators and
 * authenticated callers carrying neither a user nor an API key claim get full access without
 * consulting any grants. Everyone else is judged by an AdminAuthorizationService that is built
 * from AdminPolicyCache and kept in _service. UnrestrictedAccessScope grants everything and
 * touches the database only to list ids, and Access chooses between the registered scope and that
 * fallback.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using ValbeLia.Data;
using ValbeLia.Models;
using System.Security.Claims;

namespace ValbeLia.Security
{
    /// <summary>
    /// What the caller of the current HTTP request may see and change. Administrators, and
    /// authenticated callers that are neither a user nor an API key, are unrestricted.
    /// </summary>
    public class AccessScope : IAccessScope
    {
        public const string AdministratorRole = "LocalAdministrator";
        public const string AdministratorPolicy = "Administrators";

        private readonly AppDbContext _context;
        private readonly IHttpContextAccessor _accessor;
        /// <summary>
        /// Filled by the first ServiceAsync call and returned by every later call on this instance,
        /// so the policy is loaded at most once per AccessScope.
        /// </summary>
        private AdminAuthorizationService? _service;

        public AccessScope(AppDbContext context, IHttpContextAccessor accessor)
        {
            _context = context;
            _accessor = accessor;
        }

        private ClaimsPrincipal? User => _accessor.HttpContext?.User;

        public bool IsAdministrator => User?.IsInRole(AdministratorRole) ?? false;

        /// <summary>
        /// Claims are re-parsed on every read, and the result is null when the request is not
        /// authenticated.
        /// </summary>
        public AdminPrincipal? Principal => AdminPrincipal.From(User);

        /// <summary>Built once per scope and reused afterwards.</summary>
        public async Task<AdminAuthorizationService> ServiceAsync(CancellationToken ct = default)
            => _service ??= new(await AdminPolicyCache.GetAsync(_context, ct));

        /// <summary>An authenticated caller that is neither a user nor an API key and not an administrator.</summary>
        private bool Legacy
        {
            get
            {
                var principal = Principal;
                // The property pattern also rejects a null principal. A token holding only group
                // claims therefore counts as Legacy unless it has the administrator role.
                return principal is { UserId: null, ApiKeyId: null }
                       && User?.Identity?.IsAuthenticated == true
                       && !IsAdministrator;
            }
        }

        public async Task<IReadOnlySet<long>> VisiblePartitionIdsAsync(CancellationToken ct = default)
        {
            // Unlike the other checks, the service is fetched before the shortcut, because even
            // unrestricted callers take their id list from its policy.
            var service = await ServiceAsync(ct);
            // Full access here means every id in the policy snapshot's PartitionIds, regardless of
            // grants.
            if (IsAdministrator || Legacy) return service.Policy.PartitionIds.ToHashSet();
            return service.VisiblePartitions(Principal);
        }

        public async Task<bool> CanWritePartitionAsync(long partitionId, string section, CancellationToken ct = default)
        {
            if (IsAdministrator || Legacy) return true;

            var service = await ServiceAsync(ct);
            var principal = Principal;
            // An unauthenticated caller can never write.
            if (principal is null) return false;

            var level = service.PartitionLevel(principal, partitionId, section);
            // The partition's level is passed through Capped under entity type "Partition", keyed
            // by the id as text. Writing is allowed only if the result still compares at or above
            // Write; for example, Write capped down to Read returns false.
            return service.Capped(principal, "Partition", partitionId.ToString(), level) >= AccessLevels.Write;
        }

        public async Task<IReadOnlySet<long>> VisibleInstanceIdsAsync(CancellationToken ct = default)
        {
            // All non-null instance ids are loaded before the role check, because both branches
            // need them. Restricted callers then filter this list in memory, one CanSeeInstance
            // call per id.
            var all = await _context.AtherInstance.AsNoTracking().Where(i => i.Id != null).Select(i => i.Id!.Value).ToListAsync(ct);
            if (IsAdministrator || Legacy) return all.ToHashSet();

            var service = await ServiceAsync(ct);
            var principal = Principal;
            // Principal may be null here and is handed to the service unchanged.
            return all.Where(id => service.CanSeeInstance(principal, id)).ToHashSet();
        }

        public async Task<AccessLevels> ConfigurationLevelAsync(long configurationId, string section, CancellationToken ct = default)
        {
            if (IsAdministrator || Legacy) return AccessLevels.Write;

            var service = await ServiceAsync(ct);
            // A null Principal is passed through, so the service decides the anonymous case.
            return service.ConfigurationLevel(Principal, configurationId, section);
        }

        public async Task<AccessLevels> EntityLevelAsync(string entityType, string entityKey, AccessLevels level, CancellationToken ct = default)
        {
            // Unrestricted callers receive exactly the level they asked for, never more.
            if (IsAdministrator || Legacy) return level;

            var principal = Principal;
            // Anonymous callers get None before the policy is even loaded.
            if (principal is null) return AccessLevels.None;

            var service = await ServiceAsync(ct);
            return service.Capped(principal, entityType, entityKey, level);
        }
    }

    /// <summary>
    /// Unrestricted stand-in for code paths with no HTTP request behind them.
    /// </summary>
    public sealed class UnrestrictedAccessScope : IAccessScope
    {
        private readonly AppDbContext _context;

        public UnrestrictedAccessScope(AppDbContext context)
        {
            _context = context;
        }

        public bool IsAdministrator => true;

        public AdminPrincipal? Principal => null;

        /// <summary>
        /// Nothing is cached here, so each call reads the cache and builds a new service.
        /// </summary>
        public async Task<AdminAuthorizationService> ServiceAsync(CancellationToken ct = default)
            => new(await AdminPolicyCache.GetAsync(_context, ct));

        /// <summary>
        /// Every partition id in the table, read without change tracking.
        /// </summary>
        public async Task<IReadOnlySet<long>> VisiblePartitionIdsAsync(CancellationToken ct = default)
            => (await _context.Partition.AsNoTracking().Select(p => p.Id!.Value).ToListAsync(ct)).ToHashSet();

        public Task<bool> CanWritePartitionAsync(long partitionId, string section, CancellationToken ct = default)
            => Task.FromResult(true);

        /// <summary>
        /// Same query AccessScope uses for its unrestricted callers.
        /// </summary>
        public async Task<IReadOnlySet<long>> VisibleInstanceIdsAsync(CancellationToken ct = default)
            => (await _context.AtherInstance.AsNoTracking().Where(i => i.Id != null).Select(i => i.Id!.Value).ToListAsync(ct)).ToHashSet();

        public Task<AccessLevels> ConfigurationLevelAsync(long configurationId, string section, CancellationToken ct = default)
            => Task.FromResult(AccessLevels.Write);

        /// <summary>
        /// Echoes the requested level, matching AccessScope's behaviour for administrators.
        /// </summary>
        public Task<AccessLevels> EntityLevelAsync(string entityType, string entityKey, AccessLevels level, CancellationToken ct = default)
            => Task.FromResult(level);
    }

    public static class AccessScopeExtensions
    {
        /// <summary>Falls back to unrestricted when DI had no scope, so a controller that was never wired keeps working instead of 500ing.</summary>
        public static IAccessScope Access(this ControllerBase controller, AppDbContext context)
            => controller.HttpContext?.RequestServices?.GetService<IAccessScope>()
               ?? new UnrestrictedAccessScope(context);
    }
}
