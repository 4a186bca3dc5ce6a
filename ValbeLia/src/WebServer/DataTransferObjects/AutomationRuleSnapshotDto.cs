/*
 * Flattens a protobuf AutomationRule into a DTO. The DTO keeps the rule's id, name and enabled
 * flag, and also holds the whole rule rendered as protobuf JSON.
 */
using Google.Protobuf;
using ValbeLia.Protos;

namespace ValbeLia.WebServer.DataTransferObjects;

public class AutomationRuleSnapshotDto
{
    public uint RuleId { get; set; }
    public string RuleName { get; set; } = "";
    public bool Enabled { get; set; }
    public string Json { get; set; } = "";
}

public static class AutomationRuleSnapshotDtoExtensions
{
    public static AutomationRuleSnapshotDto ToSnapshotDto(this AutomationRule rule)
    {
        return new AutomationRuleSnapshotDto
        {
            RuleId = rule.RuleId,
            RuleName = rule.RuleName ?? "",
            Enabled = rule.Enabled,
            Json = JsonFormatter.Default.Format(rule)
        };
    }
}
