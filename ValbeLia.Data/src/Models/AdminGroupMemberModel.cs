using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// A member of an admin group: a <see cref="AdminUserModel"/> or another (possibly nested) <see cref="AdminGroupModel"/>.
/// </summary>
public class AdminGroupMemberModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    public long AdminGroupId { get; set; }

    /// <summary>
    /// Decides which table PrincipalId refers to; the id alone does not say whether it is a user or
    /// a group.
    /// </summary>
    public PrincipalKind PrincipalKind { get; set; }

    /// <summary>A user id for <see cref="PrincipalKind.User"/>, the child group's id for <see cref="PrincipalKind.Group"/>.</summary>
    public long PrincipalId { get; set; }
}
