/*
 * Account request and listing shapes checked by data annotations, with every string capped at 100
 * characters; creating needs all fields, while editing leaves Password and ConfirmPassword
 * optional.
 */
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.WebServer.DataTransferObjects;

public class UserCreateDto
{
    [Required]
    [MaxLength(100)]
    public required string Username { get; set; }

    [Required]
    [MaxLength(100)]
    public required string Password { get; set; }

    [Required]
    [MaxLength(100)]
    public required string ConfirmPassword { get; set; }

    [Required]
    public required int GroupId { get; set; }
}

public class UserEditDto
{
    [Required]
    [MaxLength(100)]
    public required string Username { get; set; }

    [MaxLength(100)]
    public string? Password { get; set; }

    [MaxLength(100)]
    public string? ConfirmPassword { get; set; }

    /// <summary>
    /// Without the required modifier, an omitted GroupId arrives as 0, which [Required] accepts
    /// because an int is never null.
    /// </summary>
    [Required]
    public int GroupId { get; set; }
}

public class UserListDto
{
    [Required]
    public required string Username { get; set; }

    [Required]
    public required int GroupId { get; set; }
}
