/*
 * Carries a version string, which is empty rather than null when unset.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class ApplicationVersionDto
{
    public string Version { get; set; } = "";
}
