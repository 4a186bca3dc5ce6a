/*
 * Keys each local login by its user name, with a password and a group id.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;

// User table for local login.
public class LoginModel
{
    [Required]
    [Key]
    [MaxLength(100)]
    public required string UserName { get; set; }
    
    /// <summary>
    /// DataType is display metadata only; it neither hashes nor changes the stored value.
    /// </summary>
    [Required]
    [DataType(DataType.Password)]
    [MaxLength(100)]
    public required string Password { get; set; }

    public int GroupId { get; set; }
}
