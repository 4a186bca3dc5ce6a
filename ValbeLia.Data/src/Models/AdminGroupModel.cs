using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// An admin group. The built-in <c>Administrators</c> group (<see cref="AdministratorsId"/>) always has full
/// access; custom groups may grant any subset of sections and may map directory groups by server.
/// </summary>
public class AdminGroupModel
{
    /// <summary>The built-in Administrators group.</summary>
    public const long AdministratorsId = 1;
    /// <summary>
    /// Name of the group whose id is AdministratorsId. Both are constants, so code can locate the
    /// built-in group by either one.
    /// </summary>
    public const string AdministratorsName = "Administrators";

    [JsonRequired]
    public required long? Id { get; set; }

    [Required, MaxLength(200)]
    public required string Name { get; set; }

    [MaxLength(1000)]
    public string? Description { get; set; }

    /// <summary>Read-only: true for the built-in Administrators group.</summary>
    public bool IsAdministrators { get; set; }
}
