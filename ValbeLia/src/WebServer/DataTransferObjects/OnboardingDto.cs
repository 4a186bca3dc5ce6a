/*
 * Reports onboarding state to the client, including completion, skip, default-password, HTTPS and
 * instance-count details, and accepts a completion request that says whether onboarding was
 * skipped.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class OnboardingStatusDto
{
    public bool Required { get; set; }
    public bool Completed { get; set; }
    public bool Skipped { get; set; }
    public bool DefaultPasswordInUse { get; set; }
    public bool HttpsEnabled { get; set; }
    public bool IsLocalUser { get; set; }
    /// <summary>
    /// Number of audio instances configured.
    /// </summary>
    public int InstanceCount { get; set; }
}

public class OnboardingCompleteRequestDto
{
    public bool Skipped { get; set; }
}
