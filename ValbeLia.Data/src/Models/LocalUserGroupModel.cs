/*
 * Maps a numeric group id, the entity key, to a group name.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;

public class LocalUserGroupModel
{
    [Required]
    [Key]
    public required int GroupId { get; set; }

    [Required]
    [MaxLength(100)]
    public required string GroupName { get; set; }
}
