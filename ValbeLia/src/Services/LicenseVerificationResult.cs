namespace ValbeLia.Services;

/// <summary>The verdict of checking a signed licence payload: whether it verified, and why not.</summary>
public sealed class LicenseVerificationResult
{
    public bool Success { get; init; }
    public string? FailureReason { get; init; }
}
