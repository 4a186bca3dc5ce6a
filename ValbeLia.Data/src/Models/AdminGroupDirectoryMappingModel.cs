using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// Maps a directory group DN or Entra object id onto an admin group. <see cref="DirectoryServerId"/> optionally
/// scopes the mapping to one directory.
/// </summary>
public class AdminGroupDirectoryMappingModel
{
    [JsonRequired]
    public required long? Id { get; set; }

    /// <summary>
    /// The admin group that ExternalGroup maps onto.
    /// </summary>
    public long AdminGroupId { get; set; }

    /// <summary>When null, the mapping is not scoped to a single directory.</summary>
    public long? DirectoryServerId { get; set; }

    /// <summary>Group DN or Entra directory object id.</summary>
    [Required, MaxLength(500)]
    public required string ExternalGroup { get; set; }
}
