using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ValbeLia.Models;

//A reusable network audio setting that defines the number of channels, sample rates, etc, that test or prod Athers want, which we attach to a model and ultimately a Mesh instance
public class AudioNetworkConfigurationModel
{
    /// <summary>
    /// A reusable named network audio configuration that links to instances through
    /// AtherInstanceAudioNetworkConfigurationModel rows.
    /// </summary>
    [JsonRequired]
    public required long? Id { get; set; }

    [Required]
    [MaxLength(200)]
    public required string Name { get; set; }

    /// <summary>
    /// Defaults to false when absent from the payload.
    /// </summary>
    public bool IntrameshEnabled { get; set; }

    /// <summary>
    /// Optional pointer to a LicenseProfileModel that this network
    /// configuration should be licensed under when its instances get
    /// onboarded to the mesh. Nullable — unset configurations onboard
    /// without an attached license profile, preserving the pre-license
    /// behaviour of gRPC client creation. ApplyModelForInitializeNodeAsync
    /// projects the target license model's fields (ProductLicenceProfile,
    /// RequestDurationDays, WarningThresholdDays) onto the
    /// AtherMeshCreateClientReq it sends with each create request using
    /// these columns.
    /// </summary>
    public long? LicenseProfileModelId { get; set; }
 
    /// <summary>
    /// The link rows to instances. The model does not initialize this collection, so it is null
    /// unless loaded or assigned.
    /// </summary>
    public ICollection<AtherInstanceAudioNetworkConfigurationModel>? AtherInstances { get; set; }
}
