using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

/// <summary>
/// One licence allocation drawn from a master licence, optionally bound to an Ather instance.
/// </summary>
public class AssignedLicenseModel
{
 [JsonRequired]
 public required long? Id { get; set; }
  [Required]
  public required string LICENSE_ID { get; set; }
  [Required]
  public required Int32 NUMBER_OF_CONNECTIONS { get; set; }
  [Required]
  public required Int32 ALLOWED_BROWSER_CONNECTIONS { get; set; }
/// <summary>
/// Raw licence bytes; nullable, so a row may exist without them.
/// </summary>
public byte[]? LICENSE_BLOB { get; set; }
  public string? CAPABILITIES { get; set; }      // JSON map of capability -> enabled
  /// <summary>
  /// Capped at 1000 characters, unlike the capabilities column.
  /// </summary>
  [MaxLength(1000)]
  public string? QUANTITIES { get; set; }        // JSON map of quantity -> int count

  /// <summary>
  /// The master license this allocation is drawn from.
  /// </summary>
  public long MasterLicenseModelId { get; set; }

  /// <summary>
  /// Null while the allocation is not bound to an instance.
  /// </summary>
  public long? AtherInstanceModelId { get; set; }

  public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.UtcNow;
}
