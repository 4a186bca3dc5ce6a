using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Data;
using ValbeLia.Models;

namespace ValbeLia.Services;

/// <summary>One account the desired configuration says should exist in an application's own user table.</summary>
public sealed record DesiredWebUser(
    string UserId,
    IReadOnlyList<uint> RoleIds,
    uint ForcedRoleId,
    bool AllowEmptyPassword,
    bool Reset,
    uint DefaultRoleId = 0,
    ValbeLia.Protos.WebUserAuthSource AuthSource = ValbeLia.Protos.WebUserAuthSource.Local);

/// <summary>
/// Users is what should be sent; Reset holds the user ids whose password is reset; any entry in
/// Errors makes Ok false.
/// </summary>
public sealed record WebPanelReconcileResult(
    IReadOnlyList<ValbeLia.Protos.WebUser> Users, IReadOnlySet<string> Reset, IReadOnlyList<string> Errors)
{
    /// <summary>True when reconciliation produced no errors.</summary>
    public bool Ok => Errors.Count == 0;
}
