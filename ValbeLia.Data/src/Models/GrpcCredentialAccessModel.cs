/*
 * Holds per-node access state for one gRPC credential: an allow flag, an issued API key with its
 * id, the provisioning time and the last error. ApiKey is JsonIgnore, so JSON neither emits nor
 * accepts it.
 */
namespace ValbeLia.Models;

using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

// Per-node access of one gRPC credential (one row per credential x node).
public class GrpcCredentialAccessModel
{
    public long? Id { get; set; }

    public long GrpcCredentialModelId { get; set; }

    public long AtherInstanceModelId { get; set; }

    public bool Allowed { get; set; } = true;

    [MaxLength(1000)]
    [JsonIgnore]
    public string? ApiKey { get; set; }

    [MaxLength(100)]
    public string? ApiKeyId { get; set; }

    public long? ProvisionedUnixMs { get; set; }

    [MaxLength(1000)]
    public string? LastError { get; set; }
}
