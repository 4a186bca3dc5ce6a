using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// One row of a user listing: the username and the group identifier it belongs to.
/// </summary>
public class UserListDto
{
    /// <summary>
    /// Gets or sets the username of the user.
    /// </summary>
    [Required]
    public required string Username { get; set; }

    /// <summary>
    /// Gets or sets the group identifier of the user.
    /// </summary>
    [Required]
    public required int GroupId { get; set; }
}
