/*
 * Shapes configuration-validation results for the web server. ConfigurationProblemDto.From copies
 * a service-layer ConfigurationProblem field by field, and ConfigurationValidationDto groups such
 * problems under one configuration id with error and warning counts.
 */
using ValbeLia.Services;

namespace ValbeLia.WebServer.DataTransferObjects;

public class ConfigurationProblemDto
{
    public ConfigurationProblemSeverity Severity { get; set; }
    public long? InstanceId { get; set; }
    public string? Core { get; set; }
    public string? Item { get; set; }
    /// <summary>
    /// Defaults to an empty string, so a problem built without a message holds a string rather than
    /// null.
    /// </summary>
    public string Message { get; set; } = "";

    public static ConfigurationProblemDto From(ConfigurationProblem problem) => new()
    {
        Severity = problem.Severity,
        InstanceId = problem.InstanceId,
        Core = problem.Core,
        Item = problem.Item,
        Message = problem.Message,
    };
}

public class ConfigurationValidationDto
{
    public long ConfigurationId { get; set; }
    public int Errors { get; set; }
    public int Warnings { get; set; }
    public List<ConfigurationProblemDto> Problems { get; set; } = new();
}
