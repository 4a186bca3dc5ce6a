/*
 * Groups a role scope with its web users and roles into one record.
 */
using ValbeLia.Data;
using ValbeLia.Protos;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.Services.PanelUsers
{
    public sealed record PanelUserSnapshotResult(
        PanelRoleScope Scope,
        List<WebUser> Users,
        List<WebRole> Roles);
}
