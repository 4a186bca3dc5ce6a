namespace ValbeLia.WebServer.DataTransferObjects;

// The "What's shown" settings of SystemConfigurationController.

public class HiddenFeaturesDto
{
    public string? HiddenFeatures { get; set; }
}

public class HiddenFeaturesUpdateDto
{
    /// <summary>The features to hide, e.g. "entra", "ldap", "partitions".</summary>
    public List<string>? Hidden { get; set; }
}

/// <summary>Features that are in use and can't be hidden.</summary>
public class HiddenFeaturesConflictDto
{
    public string Message { get; set; } = string.Empty;
    public List<string> Features { get; set; } = new();
}
