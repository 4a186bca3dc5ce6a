/*
 * Grades a web panel issue, from Alert down to Notice.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public enum WebPanelIssueLevel
{
    Alert,
    Warning,
    Notice
}
