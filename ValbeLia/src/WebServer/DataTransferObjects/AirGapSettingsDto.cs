namespace ValbeLia.WebServer.DataTransferObjects;

public sealed class AirGapSettingsDto
{
    /// <summary>
    /// Null means no policy is set.
    /// </summary>
    public uint? PolicyId { get; set; }
    public List<string> BundledPolicyFiles { get; set; } = [];
    public string? DefaultPolicyFile { get; set; }
    public bool HasAirGapPublicKey { get; set; }

    /// <summary>
    /// Length of the confirmation code expected during deactivation, if known.
    /// </summary>
    public int? ConfirmationCodeLength { get; set; }

    /// <summary>
    /// Product support email address, if provided.
    /// </summary>
    public string? SupportEmail { get; set; }
}
