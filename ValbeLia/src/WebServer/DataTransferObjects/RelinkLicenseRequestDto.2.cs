namespace ValbeLia.WebServer.DataTransferObjects;

/// <summary>
/// Body for relinking the license: the account password and, optionally, the device id
/// algorithm.
/// </summary>
public sealed class RelinkLicenseRequestDto
{
    /// <summary>
    /// Both fields may be null; a missing algorithm leaves the choice to the handler.
    /// </summary>
    public string? DeviceIdAlgorithm { get; set; }
    public string? UserPassword { get; set; }
}
