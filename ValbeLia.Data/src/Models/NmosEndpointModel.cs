/*
 * Stores an NMOS endpoint's label, base URL and kind, plus an optional bearer token.
 */
namespace ValbeLia.Models;

using ValbeLia.Models.Enums;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

// One NMOS endpoint.
public class NmosEndpointModel
{
    [JsonRequired]
    public long? Id { get; set; }

    [Required]
    [MaxLength(200)]
    public required string Label { get; set; }

    [Required]
    [MaxLength(500)]
    public required string BaseUrl { get; set; }

    [Required]
    public required NmosEndpointKind Kind { get; set; }

    /// <summary>
    /// JsonIgnore applies both ways, so API JSON neither shows nor sets the token.
    /// </summary>
    [JsonIgnore]
    [MaxLength(4000)]
    public string? BearerToken { get; set; }
}
