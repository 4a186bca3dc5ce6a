/*
 * Carries one automation rule run for an instance: rule id and name, timestamp, success flag, a
 * result string per action, and condition details.
 */
namespace ValbeLia.WebServer.DataTransferObjects;

public class AutomationEventWebSocketDto
{
    public int AtherInstanceId { get; set; }
    public uint RuleId { get; set; }
    public string RuleName { get; set; } = "";
    public long Timestamp { get; set; }
    public bool Success { get; set; }
    public List<string> ActionResults { get; set; } = new();
    public string ConditionDetails { get; set; } = "";
}
