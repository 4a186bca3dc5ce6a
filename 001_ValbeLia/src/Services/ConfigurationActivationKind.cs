namespace ValbeLia.Services;

/// <summary>
/// How an activation (loading a configuration onto its cores) ended.
/// </summary>
public enum ConfigurationActivationKind
{
    Loaded,
    NotFound,
    Refused,
    Forbidden,
    NoInstances
}
