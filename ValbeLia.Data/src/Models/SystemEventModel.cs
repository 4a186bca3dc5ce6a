using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using ValbeLia.Models.Enums;

namespace ValbeLia.Models;

/// <summary>
/// One durable, bounded, deduplicated condition or transition emitted by a
/// storage-free network service and reduced by the live Configurator.
/// </summary>
public class SystemEventModel
{
    /// <summary>
    /// Null until the row is saved. JsonRequired still demands that the property appear in incoming
    /// JSON, even with a null value.
    /// </summary>
    [JsonRequired]
    public long? Id { get; set; }

    /// <summary>
    /// required together with nullable means every creator must set this explicitly, but null is an
    /// accepted value.
    /// </summary>
    public required long? AtherInstanceModelId { get; set; }

    [Required, MaxLength(64)]
    public required string BootId { get; set; }

    public long Sequence { get; set; }

    public SystemEventKind Kind { get; set; }

    /// <summary>Stored numeric rank.</summary>
    public SystemEventSeverity Severity { get; set; }

    public SystemEventCategory Category { get; set; }

    [MaxLength(200)]
    public string? ConditionId { get; set; }

    [Required, MaxLength(500)]
    public required string Title { get; set; }

    [MaxLength(2000)]
    public string? Detail { get; set; }

    public long TimestampUnixMs { get; set; }

    public long RaisedAtUnixMs { get; set; }

    public EntityType EntityType { get; set; }

    public long SessionId { get; set; }

    /// <summary>Diagnostic-only UTC receive time.</summary>
    public long ReceivedAtUnixMs { get; set; }
}
