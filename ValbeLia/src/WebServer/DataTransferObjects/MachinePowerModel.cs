namespace ValbeLia.WebServer.DataTransferObjects;

// Admin UI's Power controls page types. ResetToDefault uses a two-step
// confirm-token model.

/// <summary>First call: request the reset (optional Reason).</summary>
public class RequestResetToDefaultDto
{
    public string? Reason { get; set; }

    /// <summary>
    /// Whether the reset also covers the license.
    /// </summary>
    public bool IncludeLicense { get; set; }
}

/// <summary>The server's confirm challenge.</summary>
public class RequestResetToDefaultResultDto
{
    public ValbeLia.Protos.SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
    public string? Token { get; set; }
    /// <summary>
    /// Expiry of Token, in milliseconds since the Unix epoch, not seconds.
    /// </summary>
    public long ExpiresUnixMs { get; set; }
}

/// <summary>Second call: confirm with the token.</summary>
public class ConfirmResetToDefaultDto
{
    /// <summary>
    /// Carries back the Token from the first call's result.
    /// </summary>
    public string Token { get; set; } = "";
}

public class CoreActionResultDto
{
    public ValbeLia.Protos.SystemActionStatus Status { get; set; }
    public string? Error { get; set; }
}
