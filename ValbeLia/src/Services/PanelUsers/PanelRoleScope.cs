using System.Collections.Generic;
using System.Linq;
using ValbeLia.Models;

namespace ValbeLia.Services.PanelUsers;

/// <summary>
/// Snapshot of how a session's role keys apply to the request's target, computed once so each
/// action looks rows up instead of querying itself.
/// </summary>
public sealed record PanelRoleScope(
    long? ConfigurationId,
    long? JunctionId,
    bool Intramesh,
    List<WebPanelRoleModel> Roles)
{
    /// <summary>
    /// Built once from Roles at construction. Later changes to the Roles list are not reflected
    /// here.
    /// </summary>
    public HashSet<long> RoleIds { get; } = Roles.Select(r => r.Id).ToHashSet();

    /// <summary>
    /// Not part of the positional constructor. Set it with an initializer, or it stays null.
    /// </summary>
    public long? ClusterId { get; init; }
}
