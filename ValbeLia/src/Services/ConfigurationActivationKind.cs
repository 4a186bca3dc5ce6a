namespace ValbeLia.Services;

/// <summary>
/// How an activation (loading a configuration onto its cores) ended.
/// </summary>
public enum ConfigurationActivationKind
{
    Success,
    NotFound,
    Refused,
    Forbidden,
    NoInstances
}
