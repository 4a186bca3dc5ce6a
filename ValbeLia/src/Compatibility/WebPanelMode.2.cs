namespace ValbeLia.Compatibility;

/// <summary>
/// Which update mechanism serves a given port's web panel.
/// </summary>
public enum WebPanelMode
{
    /// <summary>
    /// Zero is the default when the mode cannot be determined.
    /// </summary>
    Unknown = 0,
    Legacy = 1,
    SelfHosted = 2
}
