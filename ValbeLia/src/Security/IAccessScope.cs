using ValbeLia.Models;

namespace ValbeLia.Security;

/// <summary>
/// What the caller behind the current scope may see and change: <see cref="AccessScope"/> for an
/// HTTP request, <see cref="UnrestrictedAccessScope"/> where no request stands behind the call.
/// </summary>
public interface IAccessScope
{
    bool IsAdministrator { get; }

    AdminPrincipal? Principal { get; }

    Task<AdminAuthorizationService> ServiceAsync(CancellationToken ct = default);

    Task<IReadOnlySet<long>> VisiblePartitionIdsAsync(CancellationToken ct = default);

    Task<bool> CanWritePartitionAsync(long partitionId, string section, CancellationToken ct = default);

    Task<IReadOnlySet<long>> VisibleInstanceIdsAsync(CancellationToken ct = default);

    Task<AccessLevels> ConfigurationLevelAsync(long configurationId, string section, CancellationToken ct = default);

    Task<AccessLevels> EntityLevelAsync(string entityType, string entityKey, AccessLevels level, CancellationToken ct = default);
}
