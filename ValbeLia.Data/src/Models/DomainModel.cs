/*
 * Stores a domain name with an LDAP server IP, port and base distinguished name; its Id, unlike
 * most models here, is not nullable.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

public class DomainModel
{
    [JsonRequired]
    public long Id { get; set; }
    [Required]
    [MaxLength(100)]
    public required string Domain { get; set; }
    [Required]
    [MaxLength(100)]
    public required string LdapServerIp { get; set; }
    [Required]
    public required int LdapServerPort { get; set; }
    [Required]
    [MaxLength(100)]
    public required string BaseDn { get; set; }
}
