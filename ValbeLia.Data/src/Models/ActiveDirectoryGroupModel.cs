/*
 * Entity record linking a directory group name and a section, each capped at 100 characters, to an
 * access level.
 */
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.Models;

public class ActiveDirectoryGroupModel
{
    public int? Id { get; set; }

    [MaxLength(100)]
    public required string GroupName { get; set; } = string.Empty;


    [MaxLength(100)]
    public required string Section { get; set; } = string.Empty;

    public required AccessLevels AccessLevel { get; set; }


}
