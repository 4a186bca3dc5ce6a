/*
 * Declares the web user and role operations carried out on a core: listing users and roles,
 * creating, deleting, resetting and updating users, setting and removing roles, and reading and
 * writing directory configuration. Each change returns a WebUserActionStatus paired with an error
 * text, so callers read the outcome from that tuple.
 */
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Protos;

namespace ValbeLia.Services;

public interface IWebUserCore
{
    Task<IReadOnlyList<WebUser>> GetUsers(CancellationToken cancellationToken);

    Task<IReadOnlyList<WebRole>> GetRoles(CancellationToken cancellationToken);

    Task<(WebUserActionStatus Status, string Error)> CreateUser(string userId,
        CancellationToken cancellationToken);

    Task<(WebUserActionStatus Status, string Error)> DeleteUser(string userId,
        CancellationToken cancellationToken);

    Task<(WebUserActionStatus Status, string Error)> ResetUser(string userId,
        CancellationToken cancellationToken);

    Task<(WebUserActionStatus Status, string Error)> UpdateUser(DesiredWebUser user,
        CancellationToken cancellationToken);

    Task<(WebUserActionStatus Status, string Error)> SetRoles(IReadOnlyList<WebRole> roles,
        CancellationToken cancellationToken);

    /// <summary>
    /// Removal takes only the numeric role ids, while SetRoles takes whole WebRole values.
    /// </summary>
    Task<(WebUserActionStatus Status, string Error)> RemoveRoles(IReadOnlyList<uint> roleIds,
        CancellationToken cancellationToken);

    Task<DirectoryConfig> GetDirectoryConfig(CancellationToken cancellationToken);

    Task<(WebUserActionStatus Status, string Error)> SetDirectoryConfig(DirectoryConfig config,
        CancellationToken cancellationToken);
}
